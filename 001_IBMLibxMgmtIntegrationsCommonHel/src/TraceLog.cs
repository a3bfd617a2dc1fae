/*
 * Routes leveled trace messages to one of four sinks chosen by a prefix in a target string:
 * nothing, the console, a file, or the Windows event log. LoggerCfg.LocateLogger splits that
 * string into a sink type and a remaining name, and TraceLog creates the matching LoggerAbstract
 * subclass by reflection, holds it with its config, and reuses or replaces it on ChangeLogger.
 * Each LogMsg or LogException call is filtered by level and passed down with a frame count that
 * grows by one per call level so the right caller name is found. LoggerAbstract.LogMsg then
 * formats context fields plus text, and the subclass's writeLogEntry writes it. Failures come back
 * as strings, and non-empty ones are echoed to the console by LogInternalError.
 */
using System;
using System.IO;
using System.Diagnostics;

using System.ComponentModel;
using System.Security.Principal;

using System.Runtime.InteropServices;
using System.Management;

namespace IBM.Lib.xMgmtIntegrations.CommonHelpers
{
   /// <summary>
   /// Pairs a target prefix with the LoggerAbstract subclass that serves it; the protected
   /// constructor limits instances to the four static ones.
   /// </summary>
   public class LoggerCfg
   {
      public readonly string LoggerName;
      public readonly Type LoggerType;

      protected LoggerCfg(string sLoggerName, Type tLoggerType)
      {
         LoggerName = sLoggerName;
         LoggerType = tLoggerType;
      }

      /// <summary>
      /// Each prefix includes the trailing ':' because LocateLogger compares against the text up to
      /// and including the first colon.
      /// </summary>
      public const string NullLoggerName = "NULL:";

      public const string ConsoleLoggerName = "CON:";

      public const string EventLogLoggerName = "EVENTLOG:";

      public const string FileLoggerName = "FILE:";

      public static readonly LoggerCfg NullLogger = new LoggerCfg(NullLoggerName, typeof(LogToNull));

      public static readonly LoggerCfg ConsoleLogger = new LoggerCfg(ConsoleLoggerName, typeof(LogToConsole));

      public static readonly LoggerCfg EventLogLogger = new LoggerCfg(EventLogLoggerName, typeof(LogToEventLog));

      public static readonly LoggerCfg FileLogger = new LoggerCfg(FileLoggerName, typeof(LogToFile));

      /// <summary>
      /// Search order for LocateLogger; a new sink needs an entry here and a public constructor
      /// taking one string for createLogger.
      /// </summary>
      protected static readonly LoggerCfg[] allLoggers = new LoggerCfg[]
      {
           NullLogger,
           ConsoleLogger,
           EventLogLogger,
           FileLogger
      };

      /// <summary>
      /// sLoggerName receives the matched prefix, "FILE:" on an unknown prefix, or "" for empty
      /// input and colon-less paths.
      /// </summary>
      public static LoggerCfg LocateLogger(string sLogFileNameIn,
                                   out string sLoggerName, out string sLogFileNameOut)
      {
         // Null or empty selects the null sink with empty outputs.
         if (string.IsNullOrEmpty(sLogFileNameIn))
         {
            sLoggerName = "";
            sLogFileNameOut = "";
            return NullLogger;
         }

         int nIndexSplitter = sLogFileNameIn.IndexOf(':');
         // No colon (-1) or a leading colon (0) means a plain file path, kept whole.
         if (0 >= nIndexSplitter)
         {
            sLoggerName = "";
            sLogFileNameOut = sLogFileNameIn;
            return FileLogger;
         }

         // Example: "EVENTLOG:MySource" has its colon at 8, so the prefix is "EVENTLOG:", matched
         // case-insensitively, and the remaining name is "MySource".
         sLoggerName = sLogFileNameIn.Substring(0, nIndexSplitter + 1);// move 1 step pass the ':'
         foreach (LoggerCfg eachLogger in allLoggers)
         {
            if (eachLogger.LoggerName.Equals(sLoggerName, StringComparison.OrdinalIgnoreCase))
            {
               sLogFileNameOut = sLogFileNameIn.Substring(nIndexSplitter + 1); // move 1 step pass the ':'
               return eachLogger;
            }
         }

         // An unknown prefix, such as the drive in "C:\logs\t.log", falls back to a file sink with
         // the whole string as its path.
         sLoggerName = FileLogger.LoggerName;
         sLogFileNameOut = sLogFileNameIn;
         return FileLogger;
      }
   }

   /// <summary>
   /// Wraps one current logger and a level filter; Global starts at Silent with the null sink until
   /// it is reconfigured.
   /// </summary>
   public class TraceLog
   {
      #region public members
      protected enum LOGGER_TYPE_e { File = -1, Null = 0, Console = 1, EventLog = 2 };

      public static TraceLog Global = new TraceLog(LOG_LEVEL_e.Silent, LoggerCfg.NullLoggerName);
      /// <summary>
      /// Compared with each message's level by logMsg and IsToBeLogged; it is public, so it can be
      /// changed at any time.
      /// </summary>
      public LOG_LEVEL_e FilterLevel;

      /// <summary>
      /// A null or empty message means no error, so logMsg can pass every result through here and
      /// only failures print.
      /// </summary>
      public virtual void LogInternalError(string sErrorMsg)
      {
         if (!string.IsNullOrEmpty(sErrorMsg))
            Console.WriteLine("!!! TraceLog[INTERNAL-ERROR]> " + sErrorMsg);
      }
      #endregion

      #region private members
      private LoggerCfg m_currLoggerCfg = null;
      private LoggerAbstract m_currLoggerObj = null;

      /// <summary>
      /// Clears the config too, so the next ChangeLogger always builds a new logger.
      /// </summary>
      private void disposeCurrLogger()
      {
         if (null != m_currLoggerObj)
         {
            m_currLoggerObj.Dispose();
            m_currLoggerObj = null;
         }
         m_currLoggerCfg = null;
      }

      private LoggerAbstract createLogger(Type tLoggerType, String sLogFileName)
      {
         // The type needs a public constructor taking one string. Activator throws if there is
         // none, and 'as' gives null if the type is not a LoggerAbstract; the callers catch the
         // throw.
         return Activator.CreateInstance(tLoggerType, new object[] { sLogFileName })
                as LoggerAbstract;
      }
      #endregion

      #region public methods
      /// <summary>
      /// On failure the object still exists but m_currLoggerObj stays null, so later logMsg calls
      /// return the "not set up" text.
      /// </summary>
      public TraceLog( LOG_LEVEL_e nFilterLevel, String sLogFileName)
      {
         try
         {
            this.FilterLevel = nFilterLevel;

            String sLoggerName = null, sLogFileNameOut = null;
            m_currLoggerCfg = LoggerCfg.LocateLogger(sLogFileName, out sLoggerName, out sLogFileNameOut);

            m_currLoggerObj
                  = createLogger(m_currLoggerCfg.LoggerType,
                                 sLogFileNameOut);
         }
         catch (Exception ex)
         {
            LogInternalError("Failed to set up TraceLog '" + sLogFileName
                                   + "' of '" + (null == m_currLoggerCfg ? null : m_currLoggerCfg.LoggerType)
                                   + "' - " + ex.Message);
         }
      }

      /// <summary>
      /// Sets up an event log sink with a named log, message file and display-name id, which the
      /// one-string form cannot express; failures are caught inside ChangeLoggerToEventLog.
      /// </summary>
      public TraceLog(LOG_LEVEL_e nFilterLevel,
                      String sEventLogSource, String sEventLogName, String sEventLogMsgFile, Int64 lEventLogDisplayNameMsgId)
      {
         this.FilterLevel = nFilterLevel;
         m_currLoggerCfg = null;
         m_currLoggerObj = null;
         ChangeLoggerToEventLog(sEventLogSource, sEventLogName, sEventLogMsgFile, lEventLogDisplayNameMsgId);
      }
      #endregion

      /// <summary>
      /// Disposes the held logger when this object is finalized.
      /// </summary>
      ~TraceLog()
      {
         disposeCurrLogger();
      }

      #region operations

      /// <summary>
      /// Example: going from "FILE:a.log" to "FILE:b.log" keeps the same LogToFile and sets its
      /// LogFileName; going from there to "CON:" disposes it and builds a LogToConsole.
      /// </summary>
      public void ChangeLogger(String sLogFileName)
      {
         try
         {
            String sLoggerName = null, sLogFileNameOut = null;
            LoggerCfg newLoggerCfg = LoggerCfg.LocateLogger(sLogFileName, out sLoggerName, out sLogFileNameOut);

            // A null current config, for example after a failed construction, counts as another type.
            if (null == m_currLoggerCfg || newLoggerCfg.LoggerType != m_currLoggerCfg.LoggerType)
               disposeCurrLogger();

            // For an event log sink, setting LogFileName to a different source name re-runs its
            // initialization.
            if (null == m_currLoggerObj)
               m_currLoggerObj = createLogger(newLoggerCfg.LoggerType, sLogFileNameOut);
            else
               m_currLoggerObj.LogFileName = sLogFileNameOut;
            // Assigned only once the logger is ready, so a throw above leaves the previous config
            // or, after disposal, none.
            m_currLoggerCfg = newLoggerCfg;
         }
         catch (Exception ex)
         {
            LogInternalError("Failed to switch to log to '" + sLogFileName + "' - " + ex.Message);
         }
      }

      public void ChangeLoggerToEventLog(String sEventLogSource, String sEventLogName, String sEventLogMsgFile, Int64 lEventLogDisplayNameMsgId)
      {
         try
         {
            // Disposal comes first, so if the constructor below throws both fields stay null and
            // logging reports "not set up".
            disposeCurrLogger();
            m_currLoggerObj = new LogToEventLog(sEventLogSource, sEventLogName, sEventLogMsgFile, lEventLogDisplayNameMsgId);
            m_currLoggerCfg = LoggerCfg.EventLogLogger;
         }
         catch (Exception ex)
         {
            LogInternalError("Failed to switch to log to event log 'of '" + sEventLogSource + "' - " + ex.Message);
         }
      }

      #endregion

      #region operation helpers
      /// <summary>
      /// A message passes when its level's value is at most the filter's value; logMsg applies the
      /// same test inline.
      /// </summary>
      public static Boolean IsToBeLogged(LOG_LEVEL_e nLogLevel, LOG_LEVEL_e nFilterLevel)
      {
         return nLogLevel <= nFilterLevel;
      }

      public bool IsToBeLogged(LOG_LEVEL_e nLogLevel)
      {
         return IsToBeLogged(nLogLevel, this.FilterLevel);
      }

      public String LogFileName
      {
         get
         {
            return (null == m_currLoggerObj) ? null : m_currLoggerObj.LogFileName;
         }
      }

      public WindowsIdentity LogUserId
      {
         get
         {
            return (null == m_currLoggerObj) ? null : m_currLoggerObj.UserId;
         }
      }

      /// <summary>
      /// Only the event log sink has an event id; with any other sink the getter gives -1 and the
      /// setter does nothing.
      /// </summary>
      public int EventId
      {
         get
         {
            if ((null != m_currLoggerObj)
                  && (LoggerCfg.EventLogLogger.LoggerType == m_currLoggerCfg.LoggerType))
               return ((LogToEventLog)m_currLoggerObj).EventId;

            return -1;
         }

         set
         {
            if ((null != m_currLoggerObj)
                  && (LoggerCfg.EventLogLogger.LoggerType == m_currLoggerCfg.LoggerType))
               ((LogToEventLog)(m_currLoggerObj)).EventId = value;
         }
      }

      /// <summary>
      /// Returns null when filtered out, "" when written, or an error text otherwise; the added 1
      /// counts this frame.
      /// </summary>
      protected string logMsg(LOG_LEVEL_e nLogLevel, string sLogMsg, int nCallFramesBack)
      {
         if (nLogLevel > FilterLevel) return null;

         string sError = "";
         try
         {
            sError = null == m_currLoggerObj  ? "Faied to log a message - TraceLog not set up correctly!!"    : m_currLoggerObj.LogMsg(nLogLevel, sLogMsg, 1 + nCallFramesBack);
         }
         catch (Exception ex)
         {
            sError = "Failed to log a message - " + ex.Message;
         }

         // Echoes only failures, since "" and null print nothing.
         LogInternalError( sError );
         return sError;
      }


      public string LogMsg(LOG_LEVEL_e nLogLevel, string sMsg, int nCallFramesBack)
      {
         // Trace: LogMsg(level, msg) passes 1, logMsg passes 2 to the logger's LogMsg, which
         // passes 3 to getLogContext, which asks GeneralHelper.GetCallerName for 4, the frame that
         // called TraceLog.LogMsg.
         return logMsg(nLogLevel, sMsg, 1 + nCallFramesBack);
      }

      public string LogMsg(LOG_LEVEL_e nLogLevel, string sMsg)
      {
         return logMsg(nLogLevel, sMsg, 1);
      }

      /// <summary>
      /// Logs the message followed by " [&lt;exception type&gt;(&lt;code&gt;)]" and returns
      /// sExceptionMsg unchanged, so the caller can reuse that text.
      /// </summary>
      public string LogException( LOG_LEVEL_e nLogLevel, string sExceptionMsg, 
                                  Exception ex, int nCallFramesBack )
      {
         string sExInfo = null;
         try
         {
            // Falls back to "<N/A>" so a failure while describing the exception still lets the
            // message be logged.
            sExInfo = GetExceptionInfo(ex);
         }
         catch
         {
            sExInfo = "<N/A>";
         }

         logMsg(nLogLevel, sExceptionMsg + " [" + sExInfo + "]"
                , 1 + nCallFramesBack );

         return sExceptionMsg;
      }

      public string LogException(LOG_LEVEL_e nLogLevel, string sExceptionMsg, Exception ex)
      {
         return LogException(nLogLevel, sExceptionMsg, ex, 1);
      }


      /// <summary>
      /// Example: "Open failed", an exception whose Message is "denied", and the action "retry" log
      /// "Open failed - denied ==&gt; retry [&lt;type&gt;(&lt;code&gt;)]" and return the text
      /// before the bracket.
      /// </summary>
      public string LogException( LOG_LEVEL_e nLogLevel, string sErrorMsg,
                                 Exception ex, string sErrorAction, int nCallFramesBack )
      {
         string sExInfo = MakeExceptionMsg(sErrorMsg, ex, sErrorAction);

         return LogException(nLogLevel, sExInfo,
                              ex, 1 + nCallFramesBack);
      }

      public static string MakeExceptionMsg(string sMsg, Exception ex, string sAction)
      {
         // An empty sMsg leaves only the exception message; ex must not be null, since its Message
         // is read.
         string sRet = (!string.IsNullOrEmpty(sMsg))
                        ? sMsg + " - " + ex.Message
                        : ex.Message;

         if (!string.IsNullOrEmpty(sAction))
         {
            sRet += " ==> " + sAction;
         }
         return sRet;
      }

      public static string GetExceptionInfo( Exception ex )
      {
         string sError = null;
         try
         {
            sError = GetExceptionErrorCode(ex);
         }
         catch
         {
            sError = "<N/A>";
         }

         // Exception types without a code give an empty pair, e.g. "System.IO.IOException()".
         return ex.GetType() + "(" + ((sError == null) ? "" : sError) + ")";
      }

      public static string GetExceptionErrorCode( Exception ex)
      {
         Type tEx = ex.GetType();
         string sError = null;
         // Matches exact types only, so subclasses of these get no code; the signed ErrorCode is
         // cast to uint before GeneralHelper.ToHex formats it.
         if (tEx == typeof(ManagementException))
            sError = GeneralHelper.ToHex((uint)((ManagementException)ex).ErrorCode);
         else if (tEx == typeof(COMException))
            sError = GeneralHelper.ToHex((uint)((COMException)ex).ErrorCode);
         else if (tEx == typeof(Win32Exception))
            sError = GeneralHelper.ToHex((uint)((Win32Exception)ex).ErrorCode);

         return sError;
      }
      #endregion
   }

   /// <summary>
   /// Base of the four sinks: LogMsg gathers context fields, joins them with LogMsgFieldDelimiter
   /// after LogMsgPrompt, and hands the line to writeLogEntry, whose "" result means success.
   /// </summary>
   public abstract class LoggerAbstract : IDisposable
   {
      #region public members
      public String LogMsgPrompt = "";
      public String LogMsgFieldDelimiter = "\t";

      protected String m_logFileName;

      /// <summary>
      /// LogFileName is virtual, so a subclass setter runs here, before initializeLogger and before
      /// the subclass constructor body; subclass field initializers have already run by then.
      /// </summary>
      protected LoggerAbstract(String sLogFileName)
      {
         this.LogFileName = sLogFileName;
         initializeLogger(sLogFileName);
      }

      /// <summary>
      /// Skips setup so a subclass can assign its own fields first and then call initializeLogger
      /// itself, as LogToEventLog does.
      /// </summary>
      protected LoggerAbstract()
      {
      }
      #endregion

      #region custom methods to override
      protected abstract void initializeLogger(String sLogFileName);
      /// <summary>
      /// Calls the subclass Dispose at finalization.
      /// </summary>
      ~LoggerAbstract()
      {
         this.Dispose();
      }

      public abstract void Dispose();

      #region helper methods
      protected abstract String writeLogEntry(LOG_LEVEL_e nLogLevel, String sLogEntry);
      #endregion

      public virtual String LogFileName
      {
         get
         {
            return m_logFileName;
         }

         set
         {
            m_logFileName = value;
         }
      }

      public virtual WindowsIdentity UserId
      {
         get
         {
            return null;
         }
      }
      #endregion

      #region public & helper methods
      /// <summary>
      /// With the file sink's "\t" delimiter the line is
      /// "&lt;time&gt;\t&lt;level&gt;\t&lt;caller&gt;\t&lt;message&gt;"; a null field is skipped
      /// along with its delimiter.
      /// </summary>
      public virtual string LogMsg(LOG_LEVEL_e nLogLevel, string sMsg, int nCallFramesBack)
      {
         string[] asLogContext = getLogContext(TimeHelper.GetCurrentTimeAsFileTime(),
                                               nLogLevel, 1 + nCallFramesBack);

         string sLogContext = "";

         if (null != asLogContext)
         {
            for (int i = 0; i < asLogContext.Length; ++i)
            {
               if (null != asLogContext[i])
                  sLogContext += asLogContext[i] + LogMsgFieldDelimiter;
            }
         }

         return writeLogEntry(nLogLevel, this.LogMsgPrompt
                                         + sLogContext + sMsg);
      }
      #endregion

      #region helper method
      /// <summary>
      /// Gives the enum's integer value followed by a label, such as "(ERROR!!)" for Error; Info
      /// and any unlisted value get "info..".
      /// </summary>
      protected virtual String LogLevelToString(LOG_LEVEL_e nLogLevel)
      {
         String sLogLevel = null;
         switch (nLogLevel)
         {
            case LOG_LEVEL_e.Fatal:
               sLogLevel = "FATAL!!";
               break;
            case LOG_LEVEL_e.Error:
               sLogLevel = "ERROR!!";
               break;
            case LOG_LEVEL_e.Warning:
               sLogLevel = "WARNING!!";
               break;
            case LOG_LEVEL_e.Vital:
               sLogLevel = "VITAL";
               break;
            case LOG_LEVEL_e.Info:
            default:
               sLogLevel = "info..";
               break;
         }
         return ((int)nLogLevel).ToString() + "(" + sLogLevel + ")";
      }

      /// <summary>
      /// Returns time, level and caller; the added 1 counts this frame for GetCallerName.
      /// </summary>
      protected virtual String[] getLogContext(FILETIME nowInFileTime,
                                                 LOG_LEVEL_e nLogLevel, int nCallFramesBack)
      {
         string[] asLogContext = new string[3];

         asLogContext[0] = TimeHelper.FileTimeToTextInUTC(nowInFileTime);
         asLogContext[1] = LogLevelToString(nLogLevel);
         asLogContext[2] = "<" + GeneralHelper.GetCallerName(1 + nCallFramesBack) + ">";

         return asLogContext;
      }
      #endregion
   }

   /*
      +--LoggerAbstract
        |-- LogToNull
        |-- LogToConsole 
        |-- LogToFile
        |-- LogToEventLog
    */

   public class LogToNull : LoggerAbstract
   {
      #region base method overrides
      protected override void initializeLogger(string sLogFileName)
      {
         this.LogMsgPrompt = "";
         this.LogMsgFieldDelimiter = " ";
      }

      public LogToNull(String sLogFileName)
         : base(sLogFileName)
      {
      }

      ~LogToNull()
      {
      }

      public override void Dispose()
      {
      }
      #endregion

      #region helper method overrides
      /// <summary>
      /// Discards the line and reports success, although LogMsg has already built the context and
      /// caller name.
      /// </summary>
      protected override string writeLogEntry(LOG_LEVEL_e nLogLevel, string sLogEntry)
      {
         return "";
      }
      #endregion
   }

   public class LogToConsole : LoggerAbstract
   {
      #region base method overrides
      protected override void initializeLogger(string sLogFileName)
      {
         this.LogMsgPrompt = "DBG> ";
         this.LogMsgFieldDelimiter = " ";
      }

      public LogToConsole(String sLogFileName)
         : base(sLogFileName)
      {
      }

      ~LogToConsole()
      {
      }

      public override void Dispose()
      {
      }
      #endregion

      #region public & helper methods
      /// <summary>
      /// Unlike the base, context fields are comma-joined inside "[[ ]]", e.g. "DBG&gt;
      /// [[&lt;time&gt;,&lt;level&gt;,&lt;caller&gt;]] message"; a null field stays as an empty
      /// slot.
      /// </summary>
      public override string LogMsg(LOG_LEVEL_e nLogLevel, string sMsg, int nCallFramesBack)
      {
         string[] asLogContext = getLogContext(TimeHelper.GetCurrentTimeAsFileTime(),
                                               nLogLevel, 1 + nCallFramesBack);
         string sLogContext = "";
         if (null != asLogContext)
         {
            for (int i = 0; i < asLogContext.Length; ++i)
            {
               sLogContext += ((i == 0) ? "" : ",") + asLogContext[i];
            }
         }

         return writeLogEntry(nLogLevel, this.LogMsgPrompt + "[["
                                         + sLogContext + "]]"
                                         + this.LogMsgFieldDelimiter
                                         + sMsg);
      }
      #endregion

      #region helper method overrides
      protected override string writeLogEntry(LOG_LEVEL_e nLogLevel, string sLogEntry)
      {
         Console.WriteLine(sLogEntry);
         return "";
      }
      #endregion
   }

   /// <summary>
   /// Appends each line to a file resolved to an absolute path, writing under the Windows identity
   /// captured when the logger was created.
   /// </summary>
   public class LogToFile : LoggerAbstract
   {
      private WindowsIdentity m_logUser;

      #region base method overrides
      protected override void initializeLogger(string sLogFileName)
      {
         this.LogMsgPrompt = "";
         this.LogMsgFieldDelimiter = "\t";

         try
         {
            // Captured once; writeLogEntry impersonates this identity whenever the writing thread
            // runs as another account.
            m_logUser = WindowsIdentity.GetCurrent();
         }
         catch
         {
            m_logUser = null;
         }

         // Relative paths resolve against the current directory at this moment, so later directory
         // changes do not move the log.
         m_logFileName = Path.GetFullPath(sLogFileName);
      }

      public LogToFile(String sLogFileName)
         : base(sLogFileName)
      {
      }

      ~LogToFile()
      {
         // Dispose nulls m_logUser, so the further call from the base finalizer does nothing.
         Dispose();
      }

      public override void Dispose()
      {
         if (null != m_logUser)
         {
            m_logUser.Dispose();
            m_logUser = null;
         }
      }

      public override string LogFileName
      {
         get
         {
            return m_logFileName;
         }

         set
         {
            m_logFileName = Path.GetFullPath(value);
         }
      }

      public override WindowsIdentity UserId
      {
         get
         {
            return m_logUser;
         }
      }
      #endregion

      #region helper method overrides
      protected override string writeLogEntry(LOG_LEVEL_e nLogLevel, string sLogEntry)
      {
         string sError = "";

         WindowsImpersonationContext impersonatedUser = null;
         try
         {
            WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
            // Compares account names and impersonates only when they differ.
            if ((null != m_logUser) && (!currentIdentity.Name.Equals(m_logUser.Name)))
            {
               impersonatedUser = m_logUser.Impersonate();
            }
            // Disposed once its name is read; only m_logUser is needed for the write.
            currentIdentity.Dispose();

            // Opens, appends and closes for every line, creating the file if absent; "\r\n" ends
            // each entry.
            File.AppendAllText(m_logFileName, sLogEntry + "\r\n");

         }
         catch (Exception ex)
         {
            sError = "Failed to log a message to file '" + m_logFileName
                     + "' - " + ex.Message;
         }
         finally
         {
            // Reverts impersonation even if the append threw, so the thread does not keep the
            // logging identity.
            if (null != impersonatedUser)
               impersonatedUser.Undo();
         }

         return sError;
      }
      #endregion
   }

   /// <summary>
   /// Writes each line as an event under a source, creating the source in its log when missing;
   /// LogFileName stands for the source name here.
   /// </summary>
   public class LogToEventLog : LoggerAbstract
   {
      private String m_sourceName;
      private int m_eventId;
      private WindowsIdentity m_logUser;

      #region base method overrides
      protected virtual void initializeLogSource()
      {
         // An existing source is already bound to a log, so that log's name replaces the
         // configured one.
         if (EventLog.SourceExists(m_sourceName))
         {
            m_logName = EventLog.LogNameFromSourceName(m_sourceName, ".");
         }
         else
         {
            EventSourceCreationData sourceCreationData =
             new EventSourceCreationData(m_sourceName, m_logName);
            // The message file is attached as category, message and parameter resources only if it
            // exists when the source is created.
            if (!string.IsNullOrEmpty(this.m_logMsgFile))
            {
               if (File.Exists(this.m_logMsgFile))
               {
                  sourceCreationData.CategoryResourceFile = this.m_logMsgFile;
                  sourceCreationData.MessageResourceFile = this.m_logMsgFile;
                  sourceCreationData.ParameterResourceFile = this.m_logMsgFile;
               }
            }
            EventLog.CreateEventSource(sourceCreationData);
         }
      }

      /// <summary>
      /// "\n\n" puts a blank line between the bracketed context and the message; the event id
      /// restarts at 1000 on every call.
      /// </summary>
      protected override void initializeLogger(string sSourceName)
      {
         this.LogMsgPrompt = "";
         this.LogMsgFieldDelimiter = "\n\n";

         try
         {
            m_logUser = WindowsIdentity.GetCurrent();
         }
         catch
         {
            m_logUser = null;
         }

         m_sourceName = sSourceName;
         m_eventId = 1000;
         initializeLogSource();

         // -1 is the default meaning no display name; when set, registration runs on each
         // initialization.
         if (!string.IsNullOrEmpty(this.m_logMsgFile)
              && (-1 != this.m_logDisplayNameMsgid))
         {
            try
            {
               using (EventLog eventLog =
                  new EventLog(this.m_logName, ".", this.m_sourceName))
                  eventLog.RegisterDisplayName(this.m_logMsgFile, this.m_logDisplayNameMsgid);

            }
            catch (Exception ex)
            {
               // Rethrown so the constructor fails and TraceLog's catch reports it.
               throw new Exception(
                  "Failed to register display name for event log '" + m_sourceName + "'" + " - " + ex.Message);
            }
         }
      }

      public LogToEventLog(String sSourceName)
         : base(sSourceName)
      {
      }

      /// <summary>
      /// Field initializers run before the base constructor, so the one-string constructor already
      /// sees these defaults inside initializeLogger.
      /// </summary>
      private String m_logName = "IBM System x Mgmt Integrations";
      private String m_logMsgFile = null;
      private Int64 m_logDisplayNameMsgid = -1;

      /// <summary>
      /// Uses the parameterless base constructor so these fields are set before initializeLogger
      /// reads them.
      /// </summary>
      public LogToEventLog(String sSourceName, String sLogName, String sLogMsgFileName, Int64 lLogDisplayNameMsgId)
      {
         m_logName = sLogName;
         m_logMsgFile = sLogMsgFileName;
         m_logDisplayNameMsgid = lLogDisplayNameMsgId;

         initializeLogger(sSourceName);
      }

      public override void Dispose()
      {
         if (null != m_logUser)
         {
            m_logUser.Dispose();
            m_logUser = null;
         }
      }

      public override string LogFileName
      {
         get
         {
            return m_sourceName;
         }

         set
         {
            // Changing the source name re-runs the whole initialisation, including source
            // creation, and resets EventId to 1000. The base constructor sets it before there is
            // a source, and runs initializeLogger itself.
            if (null == m_sourceName || m_sourceName.Equals(value, StringComparison.OrdinalIgnoreCase))
               return;

            this.initializeLogger(value);
         }
      }

      public override WindowsIdentity UserId
      {
         get
         {
            return m_logUser;
         }
      }
      #endregion

      #region helper method overrides
      protected override string writeLogEntry(LOG_LEVEL_e nLogLevel, string sLogEntry)
      {
         String sError = "";

         EventLogEntryType eventEntryType;
         // Fatal and Error map to Error entries and Warning to Warning; every other level, Vital
         // included, becomes Information.
         switch (nLogLevel)
         {
            case LOG_LEVEL_e.Fatal:
            case LOG_LEVEL_e.Error:
               eventEntryType = EventLogEntryType.Error;
               break;
            case LOG_LEVEL_e.Warning:
               eventEntryType = EventLogEntryType.Warning;
               break;
            case LOG_LEVEL_e.Info:
            default:
               eventEntryType = EventLogEntryType.Information;
               break;
         }

         WindowsImpersonationContext impersonatedUser = null;
         try
         {
            WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
            if ((null != m_logUser) && (!currentIdentity.Name.Equals(m_logUser.Name)))
            {
               impersonatedUser = m_logUser.Impersonate();
            }
            currentIdentity.Dispose();

            // Every entry carries m_eventId, which is 1000 unless changed through EventId.
            EventLog.WriteEntry(m_sourceName, sLogEntry,
                                eventEntryType, m_eventId);

         }
         catch (Exception ex)
         {
            sError = "Failed to log a message to event log of '" + m_sourceName + "'"
                     + " - " + ex.Message;
         }
         finally
         {
            if (null != impersonatedUser)
               impersonatedUser.Undo();
         }

         return sError;
      }

      /// <summary>
      /// One field only, level and caller inside "[[ ]]", with no timestamp, since the event entry
      /// records its own time.
      /// </summary>
      protected override string[] getLogContext(FILETIME nowInFileTime,
                                                  LOG_LEVEL_e nLogLevel, int nCallFramesBack)
      {
         string[] asLogContext = new string[1];
         asLogContext[0] = "[["
                            + LogLevelToString(nLogLevel)
                            + " <"
                            + GeneralHelper.GetCallerName(1 + nCallFramesBack)
                            + ">]]";
         return asLogContext;
      }
      #endregion

      public String SourceName
      {
         get
         {
            return m_sourceName;
         }
      }

      public String LogName
      {
         get
         {
            return m_logName;
         }
      }

      public String LogMsgFile
      {
         get
         {
            return m_logMsgFile;
         }
      }
      public Int64 LogDisplayNameMsgId
      {
         get
         {
            return m_logDisplayNameMsgid;
         }
      }

      /// <summary>
      /// Reset to 1000 whenever initializeLogger runs.
      /// </summary>
      public int EventId
      {
         get
         {
            return m_eventId;
         }

         set
         {
            m_eventId = value;
         }
      }
   }
}
