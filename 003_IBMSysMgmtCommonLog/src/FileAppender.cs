/*
 * Writes queued log events, one line each, to the file named by LogGlobalConfig.log_file_name. It
 * creates the folder and file when missing, then drains the queue under its SyncRoot, formatting
 * each event with the layout set by SetLayout.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections;

namespace IBM.SysMgmt.Common.Log
{
    class FileAppender : IAppender
    {
        /// <summary>
        /// Must be set through SetLayout before DoAppend; the daemon does this every round.
        /// </summary>
        private ILayout layout;
        private StreamWriter fs = null;

        public bool DoAppend(Queue e)
        {
            // A backslash or the system's own separator ends the folder part; a bare file name is
            // created in the current directory.
            int last_slash_pos = LogGlobalConfig.log_file_name.LastIndexOfAny(new char[] { '\\', Path.DirectorySeparatorChar });
            if (-1 != last_slash_pos)
            {
                string dir_name = LogGlobalConfig.log_file_name.Substring(0, last_slash_pos);
                if (!Directory.Exists(dir_name))
                { Directory.CreateDirectory(dir_name); }
            }
            if (!File.Exists(LogGlobalConfig.log_file_name))
            { FileStream tmp_stream = File.Create(LogGlobalConfig.log_file_name); tmp_stream.Close(); }


            // The second argument, true, opens the file in append mode, so earlier lines stay. The
            // file is reopened on every call.
            using (fs = new StreamWriter(LogGlobalConfig.log_file_name, true,System.Text.Encoding.Default))
            lock (e.SyncRoot)
            {
                // Drains until the queue is empty, so each event is dequeued and written only
                // once.
                while (e.Count > 0)
                {
                    string append_msg = this.layout.FormatLogMessage((LogEvent)e.Dequeue());
                    fs.WriteLine(append_msg);
                }
            }
            fs.Close();
            return true;
        }

        public void SetLayout(ILayout layout)
        {
            this.layout = layout;
        }

    }
}
