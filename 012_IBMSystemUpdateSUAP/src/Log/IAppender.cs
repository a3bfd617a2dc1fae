using System.Collections;

namespace IBM.SystemUpdate.SUAP.Log
{
    /// <summary>
    /// Define the interface for appender
    /// </summary>
	public interface IAppender
	{
        /// <summary>
        /// Append log message to medias
        /// </summary>
        bool DoAppend(Queue e);

        /// <summary>
        /// Set the layout of log messages
        /// </summary>
		void SetLayout(ILayout layout);
    }
}
