namespace IBM.SystemUpdate.SUAP.Log
{
	/// <summary>
	/// Facility for formatting <see cref="LogEvent"/> objects.
	/// </summary>
	public interface ILayout
	{
        /// <summary>
        /// Format a log message, and could calculate statistic data
        /// </summary>
		string FormatLogMessage(LogEvent message);
	}
}
