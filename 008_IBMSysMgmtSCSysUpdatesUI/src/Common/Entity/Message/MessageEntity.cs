/*
 * Immutable holder for a message's caption, text and type strings. The constructor sets them once,
 * and read-only properties expose them. Nothing here checks or interprets the values.
 */
using System;

namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Message
{
    /// <summary>
    /// Defines the messages sent to the UI.
    /// </summary>
    public class MessageEntity
    {
        private string _caption;
        private string _text;
        private string _type;

        public string Caption
        {
            get { return _caption; }
        }
        public string Text
        {
            get { return _text; }
        }
        public string Type
        {
            get { return _type; }
        }

        public MessageEntity(string caption, string text, string type)
        {
            _caption = caption;
            _text = text;
            _type = type;
        }
    }
}
