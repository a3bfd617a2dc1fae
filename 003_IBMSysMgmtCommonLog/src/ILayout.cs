namespace IBM.SysMgmt.Common.Log
{
    /// <summary>
    /// Turns one LogEvent into the single line of text an appender writes.
    /// </summary>
    public interface ILayout
    {
        string FormatLogMessage(LogEvent message);
    }
}
