using System;
using System.IO;
using System.Collections;

namespace IBM.SystemUpdate.SUAP.Log
{
	/// <summary>
	/// Appender to file
	/// </summary>
	internal class FileAppender : IAppender
	{
        ILayout layout;
        StreamWriter fs;

        #region IAppender Members

        /// <summary>
        /// Implementation of IAppender.DoAppend().
        /// Core method of the appender. Append log (inside the event buffer)
        /// to file.
        /// </summary>
        /// <returns>
        /// True means this function is successfully executed.
        /// </returns>
        public bool DoAppend(Queue queue)
        {
            // Create directory if not exist
            int pos = LogGlobalConfig.log_file_name.LastIndexOf('\\');
            if (-1 != pos)
            {
                string path = LogGlobalConfig.log_file_name.Substring(0, pos);
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
            }

            // Create file if not exist
            if (!File.Exists(LogGlobalConfig.log_file_name))
            {
                FileStream fileStream = File.Create(LogGlobalConfig.log_file_name);
                fileStream.Close();
            }

            // Encoding.Default writes with the system ANSI code page.
            using (fs = new StreamWriter(LogGlobalConfig.log_file_name, true, System.Text.Encoding.Default))
			// The queue is locked while it is drained, so events pushed during the write wait for
			// the next call.
			lock(queue.SyncRoot)
			{
				while(queue.Count>0)
				{
					// SetLayout must have run first, or the layout is null and this call throws.
					String temp = layout.FormatLogMessage((LogEvent)queue.Dequeue());
					fs.WriteLine(temp);
				}
			}

			fs.Close();
            return true;
        }

        /// <summary>
        /// This method provide the choice of Layout module.
        /// </summary>
        /// <param name="layout">Reference of a ILayout implementation</param>
        public void SetLayout(ILayout layout)
        {
            this.layout = layout;
        }

        #endregion
	}
}
