/*
 * Buffered logging in which log calls only queue events and one background thread writes them to a
 * file. LogManager.GetLogObject returns a LogObjectWrapper for a component name. Every wrapper
 * forwards to the same DefaultLogImpl, registered under "SUAP", whose level is read once from the
 * registry value LogLevel. Each enabled call records the calling file and line in a LogEvent and
 * pushes it onto that logger's queue in LogEventBuffer. A below-normal priority daemon started on
 * the first GetLogObject pops batches and writes them through FileAppender and SMSLayout to
 * LogGlobalConfig.log_file_name, and stops once LogGlobalConfig.main_exit is set and the queue is
 * empty.
 */
using System.Threading;
using System.Collections;
using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using Microsoft.Win32;

namespace IBM.SystemUpdate.SUAP.Log
{
	/// <summary>
	/// LogObjectWrapper implements this by adding its stored component name to every call, so
	/// callers never pass a component themselves.
	/// </summary>
	public interface ILog
	{
		void Debug(string message);
		void Info(string message);
		void Warn(string message);
		void Error(string message);
		void Fatal(string message);
		void Debug(string message, Exception t);
		void Info(string message, Exception t);
		void Warn(string message, Exception t);
		void Error(string message, Exception t);
		void Fatal(string message, Exception t);

		bool IsDebugEnabled{ get; }
		bool IsInfoEnabled{ get; }
		bool IsWarnEnabled{ get;}
		bool IsErrorEnabled{get;}
		bool IsFatalEnabled{get;}

		IAppender Appender{get; }
		ILayout Layout{get; }
	}

	/// <summary>
	/// The component comes with each call, which lets one shared instance serve every component's
	/// wrapper.
	/// </summary>
	public interface ILogImpl
	{
		void Debug(string message, string component);
		void Info(string message, string component);
		void Warn(string message, string component);
		void Error(string message, string component);
		void Fatal(string message, string component);
		void Debug(string message, Exception t, string component);
		void Info(string message, Exception t, string component);
		void Warn(string message, Exception t, string component);
		void Error(string message, Exception t, string component);
		void Fatal(string message, Exception t, string component);

		bool IsDebugEnabled{ get; }
		bool IsInfoEnabled{ get; }
		bool IsWarnEnabled{ get;}
		bool IsErrorEnabled{get;}
		bool IsFatalEnabled{get;}

		IAppender Appender{get; }
		ILayout Layout{get; }
	}

	/// <summary>
	/// The numeric order is what the IsXEnabled checks compare: a logger set to Warn (2) passes
	/// Warn, Error and Fatal and drops Debug (0) and Info (1).
	/// </summary>
	public enum LogLevel
	{
		Debug	= 0,
		Info	= 1,
		Warn	= 2,
		Error	= 3,
		Fatal	= 4,
	}
	
	/// <summary>
	/// FileAppender writes the returned string with WriteLine, so each event becomes one record in
	/// the file.
	/// </summary>
	public interface ILayout
	{
		string FormatLogMessage(LogEvent message);
	}

	/// <summary>
	/// The daemon passes a batch popped from the buffer to DoAppend and calls SetLayout before each
	/// batch.
	/// </summary>
	public interface IAppender
	{
		bool DoAppend(Queue e);
		void SetLayout(ILayout layout);
	}

	/// <summary>
	///  singleton by unit of component
	/// </summary>
	public class LogManager
	{
		/// <summary>
		/// Maps a logger name to its ILogImpl; GetLogObject only ever adds the "SUAP" entry, so
		/// lookups under any other name find nothing.
		/// </summary>
		static Hashtable log_objects = new Hashtable();
		/// <summary>
		/// Threads that have called GetLogObject; ThreadsAlive checks them.
		/// </summary>
		static ArrayList thread_pool = new ArrayList();
		/// <summary>
		/// Every wrapper handed out is kept here, one more per GetLogObject call.
		/// </summary>
		static ArrayList ilog_instance = new ArrayList();
		const string single_logger_name = "SUAP";

		/// <summary>
		/// The name passed in is replaced by "SUAP", so any name changes the one shared logger;
		/// returns false before the first GetLogObject has registered it.
		/// </summary>
		public static bool SetLogLevel(string logger, LogLevel level)
		{
			logger = single_logger_name;
			if( !log_objects.Contains( logger ) )
				return false;
			
			if( !(log_objects[logger] is DefaultLogImpl) )
			{
				return false;
			}
			
			bool result = false;
			lock( log_objects[logger] )
			{
				((DefaultLogImpl)log_objects[logger]).Level = level;
				result = true;
			}
			
			return result;
		}

		/// <summary>
		/// Returns null for an unregistered name; the daemon calls this with its thread's logger
		/// name.
		/// </summary>
		public static IAppender GetAppender(string name)
		{
			if( !log_objects.ContainsKey( name ) )
				return null;
			
			return ((ILogImpl)log_objects[name]).Appender;
		}

		public static ILayout GetLayout(string name)
		{
			if(!log_objects.ContainsKey(name))
				return null;
			
			return ((ILogImpl)log_objects[name]).Layout;
		}


		/// <summary>
		/// True while any thread that has called GetLogObject is still running, which includes the
		/// calling thread itself if it has called it.
		/// </summary>
		public static bool ThreadsAlive()
		{
			foreach(object obj in thread_pool)
			{
				Thread t = (Thread)obj;
				if(t.IsAlive)
					return true;
			}
			return false;
		}


		public static ILog GetLogObject(string name)
		{
			// Only the first call reads the registry level and starts the daemon; later calls
			// reuse the shared DefaultLogImpl and only add a wrapper carrying the new component
			// name. The check and the add are locked together, so two first calls make one logger.
			lock( log_objects.SyncRoot )
			if( !log_objects.ContainsKey( single_logger_name ) )
			{
				RegistryEdit.SetTargetPath( @"SOFTWARE\IBM\SystemUpdate\SUAP" );
				string log_level_str = RegistryEdit.GetValue( "LogLevel" );
				RegistryEdit.CloseTargetPath();
				// Info stays when the value is missing or isn't one of the five exact spellings;
				// the match is case-sensitive, so "debug" also gives Info.
				LogLevel lv = LogLevel.Info;
				if( log_level_str != null )
				{
				switch( log_level_str )
				{
					case "Debug":
						lv = LogLevel.Debug;
						break;
					case "Info":
						lv = LogLevel.Info;
						break;
					case "Warn":
						lv = LogLevel.Warn;
						break;
					case "Error":
						lv = LogLevel.Error;
						break;
					case "Fatal":
						lv = LogLevel.Fatal;
						break;
				}
				}
				// Registering before starting the daemon means the daemon's lookups of appender
				// and layout find this logger.
				log_objects.Add( single_logger_name , new DefaultLogImpl( single_logger_name ,lv) );
				LogDaemonManager.StartLogDaemon( single_logger_name );
			}
			// The calling thread is recorded once, however often it asks for a logger.
			Thread thd = Thread.CurrentThread;
			if( !thread_pool.Contains( thd ) )
			{
				lock( thread_pool.SyncRoot)
				{
					thread_pool.Add(thd );
				}
			}
			
			// A new wrapper is made on every call, even for a name already seen; wrappers differ
			// only in the component name written into each event.
			LogObjectWrapper wrapper = new LogObjectWrapper( (ILogImpl)log_objects[single_logger_name], name );
			lock( ilog_instance.SyncRoot )
			{
				ilog_instance.Add( wrapper );
			}
			return wrapper;
		}
	}

	/// <summary>
	/// Adds one stack frame between the caller and DefaultLogImpl, which the frame index in
	/// DefaultLogImpl relies on.
	/// </summary>
	public class LogObjectWrapper : ILog
	{

		private ILogImpl log_object;
		private string component_name;

		public LogObjectWrapper( ILogImpl log ,string component )
		{
			log_object = log;
			component_name = component;
		}

		public void Debug(string message)
		{
			log_object.Debug( message, component_name);
		}
		
		public void Info(string message)
		{
			log_object.Info( message, component_name);
		}

		public void Warn(string message)
		{
			log_object.Warn( message, component_name);
		}

		public void Error(string message)
		{
			log_object.Error( message, component_name);
		}

		public void Fatal(string message)
		{
			log_object.Fatal( message, component_name);
		}

		public void Debug(string message,Exception t)
		{
			log_object.Debug(message, t, component_name);
		}

		public void Info(string message,Exception t)
		{
			log_object.Info(message, t, component_name);
		}

		public void Warn(string message,Exception t)
		{
			log_object.Warn(message, t, component_name);
		}

		public void Error(string message,Exception t)
		{
			log_object.Error(message, t, component_name);
		}

		public void Fatal(string message,Exception t)
		{
			log_object.Fatal(message, t, component_name);
		}

		public bool IsDebugEnabled 
		{
			get{ return log_object.IsDebugEnabled; }
		}

		public bool IsInfoEnabled
		{
			get{ return log_object.IsInfoEnabled; }
		}

		public bool IsWarnEnabled
		{
			get{ return log_object.IsWarnEnabled; }
		}

		public bool IsErrorEnabled
		{
			get{ return log_object.IsErrorEnabled; }
		}

		public bool IsFatalEnabled
		{
			get{ return log_object.IsFatalEnabled; }
		}

		public IAppender Appender
		{
			get{ return log_object.Appender; }
		}

		public ILayout Layout
		{
			get{ return log_object.Layout; }
		}
	}

	/// container all attributions relative to log
	public class LogGlobalConfig
	{
		// set log unit count
		public static int log_unit_count = 80;

		// set log record time interval
		public static int log_record_interval = 100;

		/// <summary>
		/// A relative default used until InitLogModule sets a full path.
		/// </summary>
		public static string log_file_name = "SUAP.log";
		/// <summary>
		/// The daemon checks this on every empty pass; it should be set only once nothing more will
		/// be logged, since events pushed after the daemon stops are never written.
		/// </summary>
		public static bool main_exit = false;
		/// <summary>
		/// Sets the path that FileAppender reads at every write and deletes an existing file there,
		/// so the log starts empty; call it before logging so queued events go to the new path.
		/// </summary>
		public static void InitLogModule(string log_path)
		{
			log_file_name = log_path;


			// delete original file
			if( File.Exists( log_path ) )
			{
				File.Delete( log_path );
			}
			return;
		}

	}


	/// <summary>
	/// One static key shared by all callers: SetTargetPath, then GetValue or SetKeyValue, then
	/// CloseTargetPath, and two threads doing this at once would use the same key. CreateSubKey
	/// under HKEY_LOCAL_MACHINE opens the key and creates it if absent.
	/// </summary>
	public class RegistryEdit
	{
		static RegistryKey reg_key;
		public static void SetTargetPath(string path)
		{
			reg_key = Registry.LocalMachine.CreateSubKey(path);
		}

		public static void SetKeyValue(string key, string value)
		{
			reg_key.SetValue(key,value);
		}

		public static string GetValue(string key)
		{
			// A missing value gives null; a value stored as a non-string type makes the cast throw
			// InvalidCastException.
			return (string)reg_key.GetValue(key);
		}

		public static void CloseTargetPath()
		{
			reg_key.Close();
		}
	}

	/// <summary>
	/// One process-wide instance holding a queue of events per logger name; logging threads push
	/// and the daemon pops. The table lock guards creating a queue, the queue's own lock guards its
	/// contents.
	/// </summary>
	internal class LogEventBuffer
	{
		private static LogEventBuffer instance = new LogEventBuffer();
		Hashtable log_event_buffer = new Hashtable();

		object lock_object =new object();

		private LogEventBuffer(){}

		public static LogEventBuffer GetInstance()
		{
			if( instance == null )
			{
				instance = new LogEventBuffer();
			}
			return instance;
		}

		/// <summary>
		/// A logger with no queue yet gets an empty one, so an early poll returns an empty batch
		/// rather than failing.
		/// </summary>
		public Queue Pop( string logger, int max_count )
		{
			lock( log_event_buffer.SyncRoot )
			{
				if( !log_event_buffer.ContainsKey( logger ) )
				{
					log_event_buffer.Add( logger, new Queue () );
				}			
			}
			Queue log_buffer = (Queue)log_event_buffer[ logger ];
			lock( log_buffer.SyncRoot )
			{
				Queue ret = new Queue();
				int i = 0;

				// The bound is taken once; with 80 requested and 30 queued, 30 events come out
				// and the queue is left empty.
				int count = max_count > log_buffer.Count ? log_buffer.Count : max_count;
				while( i < count )
				{
					ret.Enqueue( log_buffer.Dequeue() );
					i ++;
				}
				return ret;
			}
		}

		/// <summary>
		/// The queue has no size limit; events pile up until the daemon drains them.
		/// </summary>
		public void Push( LogEvent log ,string logger)
		{
			lock( log_event_buffer.SyncRoot )
			{
				if( ! log_event_buffer.ContainsKey( logger ) )
				{
					log_event_buffer.Add( logger, new Queue () );
				}
			}

			Queue log_buffer = (Queue)log_event_buffer[ logger ];
			lock( log_buffer.SyncRoot )
			{
				log_buffer.Enqueue( log );
			}
		}
	}

	internal class LogDaemon
	{
		/// <summary>
		/// A thread made with new Thread is a foreground thread by default, so the process keeps
		/// running after Main returns until this loop breaks on main_exit. The thread name and
		/// parameter are the logger name, which DaemonThread uses for both the queue and the
		/// appender lookup.
		/// </summary>
		public static Thread StartLogDaemon(string log_name)
		{
			Thread log_thd = new Thread( new ParameterizedThreadStart( DaemonThread ) );
			log_thd.Name = log_name;
			log_thd.Priority = ThreadPriority.BelowNormal;
			log_thd.Start( log_name );
			return log_thd;
		}

		/// <summary>
		/// Drains up to log_unit_count events per pass and sleeps log_record_interval milliseconds
		/// between passes; it stops on an empty pass after main_exit is set (just before Main
		/// returns), so events pushed before main_exit are written first.
		/// </summary>
		public static void DaemonThread( object log_name )
		{
			while( true )  // forever
			{
				try
				{
					LogEventBuffer log_event_buffer = LogEventBuffer.GetInstance();
					Queue log_events = log_event_buffer.Pop( (string)log_name, LogGlobalConfig.log_unit_count );
					
					if( log_events.Count == 0 )
					{
						if( LogGlobalConfig.main_exit ) // stop
						{
							break;
						}
						Thread.Sleep( LogGlobalConfig.log_record_interval );
						continue;
					}

					// If the appender or layout is missing, the exception below is caught further
					// down and the batch popped in this pass is not written.
					lock( log_events.SyncRoot )
					{
						IAppender appender = LogManager.GetAppender((string)log_name);
						if( appender != null )
						{
							ILayout layout = LogManager.GetLayout( (string)log_name );
							if( layout != null )
							{
								appender.SetLayout( layout );
							}
							else
							{
								throw new Exception( "Layout is NULL" );
							}
						}
						else
						{
							throw new Exception( "Appender is NULL" );
						}
						appender.DoAppend( log_events );
					}
				}
				catch( Exception )
				{
					Thread.Sleep( LogGlobalConfig.log_record_interval );
				}
				// Runs after every pass, so at most log_unit_count (80) events are written per
				// interval (100 ms) and a large backlog drains over several passes.
				Thread.Sleep( LogGlobalConfig.log_record_interval );
			}
		}


	}




	/// <summary>
	/// Keeps at most one daemon per logger name; the check and add here are unlocked, but
	/// GetLogObject calls this inside its own lock.
	/// </summary>
	internal class LogDaemonManager
	{
		static Hashtable daemon_table = new Hashtable();

		public static void StartLogDaemon(string logger_name)
		{
			if( ! daemon_table.ContainsKey( logger_name ) )
			{ 
				daemon_table.Add( logger_name, LogDaemon.StartLogDaemon( logger_name ) );
			}
		}

		
	}

	/// <summary>
	/// Reopens the file in append mode for each batch, creating the folder before the last
	/// backslash and the file if missing; for C:\ibm_support\SUAP\a.log the folder is
	/// C:\ibm_support\SUAP.
	/// </summary>
	class FileAppender : IAppender
	{
		ILayout layout = null;
		StreamWriter fs;
		public bool DoAppend(Queue log_event_queue)
		{
			int last_slash = LogGlobalConfig.log_file_name.LastIndexOf('\\');
			if( -1 != last_slash )
			{
				string dir  = LogGlobalConfig.log_file_name.Substring( 0 , last_slash );
				if( !Directory.Exists( dir ) )
				{
					Directory.CreateDirectory( dir );
				}
			}
			if( !File.Exists( LogGlobalConfig.log_file_name ) )
			{
				FileStream f = File.Create( LogGlobalConfig.log_file_name );
				f.Close();
			}

			using( fs = new StreamWriter( LogGlobalConfig.log_file_name ,true , System.Text.Encoding.Default ) )
			lock( log_event_queue.SyncRoot )
			{
				while( log_event_queue.Count > 0 )
				{
					// The layout must have been set before this call, which the daemon does on
					// every pass.
					string log = layout.FormatLogMessage( ((LogEvent)log_event_queue.Dequeue()) );
					fs.WriteLine( log );
				}
			}
			fs.Close();

			return true;
		}

		public void SetLayout( ILayout layout )
		{
			this.layout = layout;
		}
	}

	/// <summary>
	/// The two constructors taking only a name (and level) use the shared buffer, a FileAppender
	/// and an SMSLayout; without a level argument the level is Debug.
	/// </summary>
	internal class DefaultLogImpl : ILogImpl
	{
		private LogLevel level;
		private IAppender appender;
		private ILayout layout;

		private readonly string name;

		private LogEventBuffer buffer;

		public DefaultLogImpl( string name ,LogEventBuffer buf , LogLevel level, IAppender append, ILayout layout)
		{
			this.name = name;
			buffer = buf;
			this.level = level;
			this.appender = append;
			this.layout = layout;
		}
		public DefaultLogImpl( string name ,LogEventBuffer buf, IAppender append, ILayout layout)
		{
			this.name = name;
			buffer = buf;
			this.level = LogLevel.Debug;
			this.appender = append;
			this.layout = layout;
		}

		public DefaultLogImpl( string name )
		{
			this.name = name;
			buffer = LogEventBuffer.GetInstance();
			level = LogLevel.Debug;
			appender = new FileAppender();
			layout = new SMSLayout();
		}
		public DefaultLogImpl( string name,LogLevel level )
		{
			this.name = name;
			buffer = LogEventBuffer.GetInstance();
			this.level = level;
			appender = new FileAppender();
			layout = new SMSLayout();
		}
		#region ILogImpl Members

		public void Debug(string message, string component)
		{
			if( !IsDebugEnabled )
			{
				return ;
			}

			// Frame 0 is this method, frame 1 the LogObjectWrapper method, frame 2 the code that
			// called the wrapper. Without debug symbols GetFileName returns null and the line is
			// 0, which SMSLayout shows as "unknown file".
			string file_name = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileName();
			int line_num = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileLineNumber();

			// The number after the component is the event type: Debug and Info pass 1, Warn 2,
			// Error and Fatal 3; SMSLayout writes it as the type attribute.
			buffer.Push( MakeLogEvent(message , LogLevel.Debug,file_name,line_num,component,1,null), this.name );
		}

		public void Info(string message, string component)
		{
			if( !IsInfoEnabled )
			{
				return ;
			}
			string file_name = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileName();
			int line_num = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileLineNumber();

			buffer.Push(MakeLogEvent(message , LogLevel.Info,file_name,line_num,component,1,null), this.name );
		}

		public void Warn(string message, string component)
		{
			if( !IsWarnEnabled )
			{
				return ;
			}
			string file_name = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileName();
			int line_num = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileLineNumber();

			buffer.Push( MakeLogEvent(message , LogLevel.Warn,file_name,line_num,component,2,null), this.name );
		}

		public void Error(string message, string component)
		{
			if( !IsErrorEnabled )
			{
				return ;
			}
			string file_name = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileName();
			int line_num = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileLineNumber();
			buffer.Push( MakeLogEvent(message , LogLevel.Error,file_name,line_num,component,3,null), this.name );
		}

		public void Fatal(string message, string component)
		{
			if( !IsFatalEnabled )
			{
				return ;
			}
			string file_name = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileName();
			int line_num = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileLineNumber();
			buffer.Push( MakeLogEvent(message , LogLevel.Fatal,file_name,line_num,component,3,null), this.name );
		}

		public void Debug(string message, Exception t, string component)
		{
			if( !IsDebugEnabled )
			{
				return ;
			}
			string file_name = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileName();
			int line_num = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileLineNumber();
			buffer.Push( MakeLogEvent( message , LogLevel.Debug ,file_name,line_num,component, 1,t), this.name );
		}

		public void Info(string message, Exception t, string component)
		{
			if( !IsInfoEnabled )
			{
				return ;
			}
			string file_name = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileName();
			int line_num = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileLineNumber();
			buffer.Push( MakeLogEvent(message , LogLevel.Info,file_name,line_num,component,
				1,t), this.name );
		}

		public void Warn(string message, Exception t, string component)
		{
			if( !IsWarnEnabled )
			{
				return ;
			}
			string file_name = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileName();
			int line_num = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileLineNumber();
			buffer.Push( MakeLogEvent(message , LogLevel.Warn,file_name,line_num,component,
				2,t), this.name );
		}

		public void Error(string message, Exception t, string component)
		{
			if( !IsErrorEnabled )
			{
				return ;
			}
			string file_name = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileName();
			int line_num = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileLineNumber();
			buffer.Push( MakeLogEvent(message , LogLevel.Error,file_name,line_num,component
				,3,t), this.name );
		}

		public void Fatal(string message, Exception t, string component)
		{

			if( !IsFatalEnabled )
			{
				return ;
			}

			string file_name = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileName();
			int line_num = new System.Diagnostics.StackTrace(true).GetFrame(2).GetFileLineNumber();
			buffer.Push( MakeLogEvent(message , LogLevel.Fatal,file_name,line_num,component,
				3,t), this.name );
		}


		public bool IsDebugEnabled
		{
			get 
			{
				// Each IsXEnabled is true when the configured level is at or below X; Fatal is
				// enabled at every level.
				return level<=LogLevel.Debug;
			}
		}

		public bool IsInfoEnabled
		{
			get 
			{
				return level<=LogLevel.Info;
			}
		}

		public bool IsWarnEnabled
		{
			get 
			{
				return level<=LogLevel.Warn;
			}
		}

		public bool IsErrorEnabled
		{
			get 
			{
				return level<=LogLevel.Error;
			}
		}

		public bool IsFatalEnabled
		{
			get 
			{
				return level<=LogLevel.Fatal;
			}
		}

		public LogLevel Level
		{
			set{ level = value; }
			get{ return level; }
		}

		public IAppender Appender
		{
			set{ appender = value; }
			get{ return appender; }
		}

		public ILayout Layout
		{
			set{ layout = value; }
			get{ return layout; }
		}


		public string Name
		{
			get
			{
				return name;
			}
		}

		#endregion

		/// <summary>
		/// A null component becomes "unknown component"; a null message throws
		/// NullReferenceException at ToString, on the caller's thread.
		/// </summary>
		private LogEvent MakeLogEvent(string message, LogLevel level,
			string file_name,int line_num,string component,int type,Exception e)
		{
			if( component == null )
				component = "unknown component";
			return new LogEvent( message.ToString() , name , level , file_name,line_num
				,component,type, e );
		}
	}

	/// <summary>
	/// Time and thread id are taken in the constructor, on the thread that logs, so they show when
	/// and where the call was made rather than when the daemon wrote it.
	/// </summary>
	public class LogEvent
	{
		public DateTime create_time;
		public Exception exception;
		public LogLevel level;
		public string logger;
		public string message;
		public int thread_id;

		public string file_name;
		public int line_num;
		public string component;
		public string context;
		public int type;

		public LogEvent( string message , string logger_name , 
			LogLevel level , string file_name,int line_num, string component ,int type
			,Exception exp)
		{
			try
			{
				this.message = message;
				this.logger = logger_name;
				this.level = level;
				this.exception = exp;
				this.create_time = DateTime.Now;
				this.thread_id = System.Threading.Thread.CurrentThread.ManagedThreadId;

				this.file_name = file_name;
				this.line_num = line_num;
				this.component = component;
				this.context = "";
				this.type = type; 
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.StackTrace);
			}
		}
	}

}
