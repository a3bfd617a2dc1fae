/*
 * Turns a message ID into a typed, localized message and shows it in a Windows Forms message box.
 * GetMessageByID reads the ID's last character (E, W, C or anything else) to pick both a type
 * string and a title key, and fetches the text from LanguageManager. ShowMessage then maps that
 * type string to buttons and an icon. The type strings made by the first method are exactly the
 * ones the second recognizes, so the two must change together. One shared instance is reached
 * through Singleton.
 */
using System;
using System.Windows.Forms;

using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Message;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility
{
    public class MessageUtility
    {
        /// <summary>
        /// Created once by the static initializer; the private constructor leaves Singleton as the
        /// only way to get an instance.
        /// </summary>
        private static readonly MessageUtility instance = new MessageUtility();

        private MessageUtility() 
        {
            MessageMap messageMap = new MessageMap();
        }

        public static MessageUtility Singleton 
        {
            get
            {
                return instance;
            }
        }

        public MessageEntity GetMessageByID(string msgID)
        {
            string msgType = "";
            // The suffix test is case-sensitive: "Msg_1E" gives ERROR, but "Msg_1e" falls through
            // to INFO. A null msgID throws here.
            if (msgID.EndsWith("E"))
            {
                msgType = "ERROR";
            }
            else if (msgID.EndsWith("W"))
            {
                msgType = "WARNING";
            }
            else if (msgID.EndsWith("C"))
            {
                msgType = "CONFIRM";
            }
            else
            {
                msgType = "INFO";
            }

            string msgText = LanguageManager.GetMessage(msgID);
            string msgTitle = "";

            msgTitle = LanguageManager.GetMessage("Msg_00319");
            // Repeats the suffix chain above, so a new suffix must be added to both chains.
            if (msgID.EndsWith("E"))
            {
                msgTitle = LanguageManager.GetMessage("Msg_00320");
            }
            else if (msgID.EndsWith("W"))
            {
                msgTitle = LanguageManager.GetMessage("Msg_00321");
            }
            else if (msgID.EndsWith("C"))
            {
                msgTitle = LanguageManager.GetMessage("Msg_00322");
            }
            else
            {
                msgTitle = LanguageManager.GetMessage("Msg_00323");
            }

            return new MessageEntity(msgTitle, msgText, msgType);
        }

        public DialogResult ShowMessage(string caption, string text, string type)
        {
            DialogResult result = DialogResult.None;
            // Only CONFIRM shows Yes and No buttons, so only it can return DialogResult.Yes or No;
            // the other known types show just OK.
            if (type == "INFO")
            {
                result = System.Windows.Forms.MessageBox.Show(text, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            else if (type == "ERROR")
            {
                result = System.Windows.Forms.MessageBox.Show(text, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            else if (type == "CONFIRM")
            {
                result = System.Windows.Forms.MessageBox.Show(text, caption, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
            }
            else if (type == "WARNING")
            {
                result = System.Windows.Forms.MessageBox.Show(text, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            else
            {
                // Any unrecognized type, including null or a lowercase spelling, shows a fixed
                // localized error box in place of the given caption and text.
                result = System.Windows.Forms.MessageBox.Show(LanguageManager.GetMessage("Msg_00324"), LanguageManager.GetMessage("Msg_00320"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            return result;
        }

        public DialogResult ShowMessage(MessageEntity msg)
        {
            // The entity's caption, text and type go straight to the overload above, so the same
            // type-string rules apply.
            return ShowMessage(msg.Caption, msg.Text, msg.Type);
        }
    }
}
