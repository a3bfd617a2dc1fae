/*
 * Writes a batch of queued log events to the file named in LogGlobalConfig.log_file_name, one
 * formatted line per event, appending to what is already there. The folder and file are created
 * first if missing. SetLayout must be called before DoAppend, because the layout field formats
 * each event.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;

namespace IBM.SystemUpdate.SUAP.Log
{
    class FileAppender : IAppender
    {
        public Boolean DoAppend(Queue e)
        {
            // The folder is the text before the last backslash; a bare file name has none, so no
            // folder is created and the file lands in the working directory.
            int index = LogGlobalConfig.log_file_name.LastIndexOf('\\');
            if (-1 != index)
            {
                string dir = LogGlobalConfig.log_file_name.Substring(0, index);//log folder path
                if (!Directory.Exists(dir))//create the folder if it doesn't exit.
                {
                    Directory.CreateDirectory(dir);
                }
            }

            if (!File.Exists(LogGlobalConfig.log_file_name))
            {
                FileStream fstream = File.Create(LogGlobalConfig.log_file_name);
                fstream.Close();
            }

            string msg;

            // Under the queue's lock the queue is emptied oldest first, so it comes back empty to
            // the caller; DoAppend returns true whenever no exception is thrown.
            using (fs = new StreamWriter(LogGlobalConfig.log_file_name, true, Encoding.Default))
            lock (e.SyncRoot)
            {
                while (e.Count > 0)
                {
                    msg = layout.FormatLogMessage((LogEvent)e.Dequeue());
                    fs.WriteLine(msg);
                }
            }
            fs.Close();

            return true;


        }

        public void SetLayout(ILayout layout)
        {
            this.layout = layout;
        }

        private ILayout layout;
        private StreamWriter fs;

    }
}
