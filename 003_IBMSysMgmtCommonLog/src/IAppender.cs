using System.Collections.Generic;

namespace IBM.SysMgmt.Common.Log
{
    /// <summary>
    /// Contract for a log sink: DoAppend receives a queue of LogEvent objects to write, and
    /// SetLayout supplies the formatter for each one.
    /// </summary>
    public interface IAppender
    {
        bool DoAppend(System.Collections.Queue e);
        void SetLayout(ILayout layout);
    }
}
