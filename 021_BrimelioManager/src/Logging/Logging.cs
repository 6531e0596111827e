using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Brimelio.Manager.Logging;
using System.Net;
using System.Text;
using System.Reflection;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Logging
{
	/// <summary>
	///	Holds the sourcename used by Event log messages
	/// </summary>
	public class LogBase
	{
		/// <summary>
		/// Event writes under this source, and SyslogMsg uses it as a prefix. When it is empty,
		/// Event skips event-source registration and SyslogMsg adds no prefix.
		/// </summary>
		string source = "";
		private SyslogClient logClient;

		public string Source
		{
			set
			{
				// Empty input is stored as "". The constructor that takes a source assigns the
				// field directly and does not go through this setter.
				source = (!value.IsEmpty()) ? value : "";
			}
			get
			{
				return source;
			}
		}

		/// <summary>
		/// Returns the text between the first '&lt;' and '&gt;' of a name, or the name itself
		/// <param name="methodName">name to clean up</param>
		/// </summary>
		public static String CleanUpName(String methodName)
		{
			// A null, empty or whitespace-only name gives an empty string instead of throwing.
			if (String.IsNullOrWhiteSpace(methodName))
				return String.Empty;

			int startIndex = methodName.IndexOf('<');
			int endIndex = methodName.IndexOf('>');

			// Keeps only the text between the first '<' and the first '>' when '>' comes later.
			// For "<Run>b__0", '<' is at 0 and '>' is at 4, so Substring(1, 3) gives "Run". A name
			// with no '<', or with '>' first, comes back unchanged.
			if (startIndex >= 0 && endIndex > startIndex)
			{
				return methodName.Substring(startIndex + 1, endIndex - startIndex - 1);
			}
			else
			{
				return methodName;
			}
		}

		public static bool DebugLogging
		{
			// The flag is held by SyslogClient and not per instance, so every logger sees the same
			// value.
			get { return SyslogClient.DebugLogging; }
		}

		public LogBase()
		{
			try
			{
				// Messages go only to a syslog client on the loopback address. If this fails,
				// logClient stays null, SyslogMsg drops every message from this instance, and the
				// failure goes to the Windows event log instead.
				logClient = new SyslogClient(IPAddress.Loopback);
			}
			catch (Exception ex)
			{
				this.Event(EventLogEntryType.Error, "Log", ex.Message);
			}
		}
		/// <summary>
		/// this() runs first, so a syslog client failure is reported before the source is assigned
		/// and carries an empty source.
		/// </summary>
		public LogBase(string source) : this()
		{
			this.source = source;
		}

		//-------------------------------------------------------
		// Event
		//-------------------------------------------------------
		/// <summary>
		/// Record error to Windows event log
		/// </summary>
		/// <param name="type">type</param>
		/// <param name="section">section</param>
		/// <param name="messageOrFormat">messageOrFormat</param>
		/// <param name="args">args</param>
		public void Event(EventLogEntryType type, string section, string messageOrFormat, params object[] args)
		{
			// The text starts with the source, followed by the bracketed section when one is
			// given.
			StringBuilder msg = new StringBuilder(Source);

			try
			{
				// Registering a new source in the Application log needs administrative rights. Any
				// failure in this method is swallowed so that logging does not throw into the
				// caller.
				if (!source.IsEmpty() && !EventLog.SourceExists(source))
					EventLog.CreateEventSource(source, "Application");
			
				if (!section.IsEmpty())
					msg.AppendFormat("[{0}] ", section);

				// The text is treated as a format string only when args are given, so braces in a
				// plain message stay literal.
				if (args != null && args.Length > 0)
					msg.AppendFormat(messageOrFormat, args);
				else
					msg.Append(messageOrFormat);

				EventLog.WriteEntry(source, msg.ToString(), type);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Builds "source [section] : message". Source "MgrServer", section "Sync::Run" and text
		/// "done" give "MgrServer [Sync::Run] : done". Nothing is sent when no syslog client
		/// exists.
		/// </summary>
		public void SyslogMsg(Level level, string section, string messageOrFormat, params object[] args)
		{
			if (logClient != null)
			{
				StringBuilder msg = new StringBuilder();

				try
				{
					if (!Source.IsEmpty())
						msg.AppendFormat("{0} ", source.Trim());
					if (!section.IsEmpty())
						msg.AppendFormat("[{0}] : ", section.Trim());

					if (args != null && args.Length > 0)
						msg.AppendFormat(messageOrFormat, args);
					else
						msg.Append(messageOrFormat);

					// Always sent with facility Local0, with line feeds turned into CRLF pairs.
					// Send failures are swallowed.
					logClient.SendMsg(Facility.Local0, level, msg.ToString().Replace("\n", "\r\n"));
				}
				catch
				{
				}
			}
		}
	}

	/// <summary>
	/// Static class used to record log for any applications. We set the logging to syslog server
	/// </summary>
	public static class Log
	{
		/// <summary>
		/// No source is given, so messages carry no source prefix until Source is set.
		/// </summary>
		private static LogBase Base = new LogBase();

		public static bool DebugLogging
		{
			get { return SyslogClient.DebugLogging; }
		}

		public static string Source
		{
			set { Base.Source = value; }
			get { return Base.Source; }
		}

		private static string GetCallingMethodName()
		{
			string tname = "";
			try
			{
				// Frames whose reflected type is this class belong to the logging helpers
				// themselves and are skipped.
				Type thisReflectedType = MethodBase.GetCurrentMethod().ReflectedType;
				// Skips the frame of this method and starts at the helper that called it.
				StackTrace stackTrace = new StackTrace(1);
				for (int i = 0; i < stackTrace.FrameCount; i++)
				{
					MethodBase mb = stackTrace.GetFrame(i).GetMethod();
					// The first frame outside this class is the real caller, reported as
					// "Type::Method".
					if (mb != null && !mb.ReflectedType.Equals(thisReflectedType))
					{
						string tempName = LogBase.CleanUpName(mb.Name);
						// A method in a nested type whose name contains '<' is reported with its
						// outer type and the cleaned nested name. "<Run>d__3" nested in Worker
						// gives "Worker::Run".
						if (mb.ReflectedType.Name.Contains("<"))
						{
							tname = mb.ReflectedType.DeclaringType.Name;
							tempName = LogBase.CleanUpName(mb.ReflectedType.Name);
						}
						else
							tname = mb.ReflectedType.Name;

						return tname + "::" + tempName;
					}
				}
			}
			catch
			{
			}
			// A reflection failure, or no frame outside this class, gives an empty section.
			return "";
		}

		//-------------------------------------------------------
		// LogDebug
		//-------------------------------------------------------

		#region Helpers
		/// <summary>
		/// Debug-level logging to syslog
		/// </summary>
		/// <param name="level">Level</param>
		/// <param name="messageOrFormat">Debug message</param>
		/// <param name="args">Debug message arguments</param>
		public static void LogDebug(Level level, string messageOrFormat, params object[] args)
		{
			// Dropped whenever debug logging is off, whatever level is passed.
			if (!DebugLogging) return;
			Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
		}
		/// <summary>
		/// Debug-level logging to syslog
		/// </summary>
		/// <param name="messageOrFormat">Debug message</param>
		/// <param name="args">Debug message arguments</param>
		public static void LogDebug(string messageOrFormat, params object[] args)
		{
			if (!DebugLogging) return;
			Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
		}

		/// <summary>
		/// Info-level logging to syslog
		/// </summary>
		/// <param name="messageOrFormat">Information message</param>
		/// <param name="args">Information message arguments</param>
		public static void LogMessage(string messageOrFormat, params object[] args)
		{
			Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
		}

		/// <summary>
		/// Warning-level loggin to syslog
		/// </summary>
		/// <param name="messageOrFormat">Warning text</param>
		/// <param name="args">Warning text arguments</param>
		public static void LogWarning(string messageOrFormat, params object[] args)
		{
			Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
		}

		/// <summary>
		/// Error-level logging to syslog
		/// </summary>
		/// <param name="messageOrFormat">Error message</param>
		/// <param name="args">Error message arguments</param>
		public static void LogError(string messageOrFormat, params object[] args)
		{
			Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
		}
		#endregion
		/// <summary>
		/// Send exception info to syslog
		/// </summary>
		/// <param name="level">Level (one of Debug/Info/Warning/Error)</param>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogException(Level level, Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
		{
			// Only Debug level depends on the debug flag. Other levels are always sent.
			if (level == Level.Debug && !DebugLogging) return;

			StringBuilder sb = new StringBuilder();

			if (!messageOrFormat.IsEmpty())
			{
				if (args != null && args.Length > 0)
					sb.AppendFormat(messageOrFormat, args);
				else
					sb.Append(messageOrFormat);

				// Separates the caller's text from the exception part, as in "Copy failed -
				// System.IO.IOException: Disk full".
				sb.Append(" - ");
			}

			// Without the call stack, only the outer exception's type and message are logged.
			// Inner exceptions appear only in the full form.
			if (!showCallStack)
				sb.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
			else
				sb.Append(ex.ToString().Replace("\n", "\r\n"));

			Base.SyslogMsg(level, GetCallingMethodName(), sb.ToString());
		}

		/// <summary>
		/// Send exception info to syslog
		/// </summary>
		/// <param name="level">Level (one of Debug/Info/Warning/Error)</param>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		public static void LogException(Level level, Exception ex, bool showCallStack = false)
		{
			// No message is passed, so the output starts directly with the exception.
			LogException(level, ex, showCallStack, null);
		}

		/// <summary>
		/// Log an eception as an error to syslog
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogException(Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
		{
			LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
		}

		/// <summary>
		/// Log an eception as an error to syslog
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogException(Exception ex, string messageOrFormat, params object[] args)
		{
			LogException(Level.Error, ex, false, messageOrFormat, args);
		}

		/// <summary>
		/// Log an exception as an error to syslog
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		public static void LogException(Exception ex, bool showCallStack = false)
		{
			LogException(Level.Error, ex, showCallStack);
		}

		/// <summary>
		/// Record Win32 error to syslog
		/// </summary>
		/// <param name="level">Level (one of Debug/Info/Warning/Error)</param>
		/// <param name="errorCode">Win32 error code</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogWin32Error(Level level, int errorCode, bool showCallStack, string messageOrFormat, params object[] args)
		{
			// As with exceptions, only Debug level depends on the debug flag.
			if(level == Level.Debug && !DebugLogging) return ;

			StringBuilder sb = new StringBuilder();

			if (!messageOrFormat.IsEmpty())
			{
				if (args != null && args.Length > 0)
					sb.AppendFormat(messageOrFormat, args);
				else
					sb.Append(messageOrFormat);

				sb.Append(" - ");
			}

			// Built only to get the system message text for the code; it is never thrown.
			Win32Exception ex = new Win32Exception(errorCode);

			if (!showCallStack)
				sb.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
			else
				sb.Append(ex.ToString().Replace("\n", "\r\n"));

			Base.SyslogMsg(level, GetCallingMethodName(), sb.ToString());
		}

		/// <summary>
		/// Record Win32 error to syslog
		/// </summary>
		/// <param name="level">Level (one of Debug/Info/Warning/Error)</param>
		/// <param name="errorCode">Win32 error code</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		public static void LogWin32Error(Level level, int errorCode, bool showCallStack = false)
		{
			LogWin32Error(level, errorCode, showCallStack, null);
		}

		/// <summary>
		/// Record Win32 error as an error to syslog
		/// </summary>
		/// <param name="errorCode">Win32 error code</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogWin32Error(int errorCode, bool showCallStack, string messageOrFormat, params object[] args)
		{
			LogWin32Error(Level.Error, errorCode, showCallStack, messageOrFormat, args);
		}

		/// <summary>
		/// Record Win32 error as an error to syslog
		/// </summary>
		/// <param name="errorCode">Win32 error code</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogWin32Error(int errorCode, string messageOrFormat, params object[] args)
		{
			LogWin32Error(Level.Error, errorCode, false, messageOrFormat, args);
		}

		/// <summary>
		/// Record Win32 error as an error to syslog
		/// </summary>
		/// <param name="errorCode">Win32 error code</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		public static void LogWin32Error(int errorCode, bool showCallStack = false)
		{
			LogWin32Error(Level.Error, errorCode, showCallStack);
		}

		//-------------------------------------------------------
		// EventLog
		//-------------------------------------------------------
		public static void EventLog(EventLogEntryType type, string messageOrFormat, params object[] args)
		{
			// The calling method name becomes the bracketed section of the event text.
			Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
		}
	}

	/// <summary>
	/// Static class used to record log for any applications. We set the logging to syslog server
	/// </summary>
	public static class ConsoleLog
	{
		/// <summary>
		/// Works the same as Log, but has its own LogBase, and so its own syslog client, with the
		/// source preset to "MgrConsole".
		/// </summary>
		private static LogBase Base = new LogBase("MgrConsole");

		public static bool DebugLogging
		{
			get { return SyslogClient.DebugLogging; }
		}

		public static string Source
		{
			set { Base.Source = value; }
			get { return Base.Source; }
		}

		private static string GetCallingMethodName()
		{
			string tname = "";
			try
			{
				// Skips frames from ConsoleLog itself, just as Log skips its own.
				Type thisReflectedType = MethodBase.GetCurrentMethod().ReflectedType;
				StackTrace stackTrace = new StackTrace(1);
				for (int i = 0; i < stackTrace.FrameCount; i++)
				{
					MethodBase mb = stackTrace.GetFrame(i).GetMethod();
					if (mb != null && !mb.ReflectedType.Equals(thisReflectedType))
					{
						string tempName = LogBase.CleanUpName(mb.Name);
						if (mb.ReflectedType.Name.Contains("<"))
						{
							tname = mb.ReflectedType.DeclaringType.Name;
							tempName = LogBase.CleanUpName(mb.ReflectedType.Name);
						}
						else
							tname = mb.ReflectedType.Name;

						return tname + "::" + tempName;
					}
				}
			}
			catch
			{
			}
			return "";
		}

		#region Helpers
		/// <summary>
		/// Debug-level logging to syslog
		/// </summary>
		/// <param name="level">Level</param>
		/// <param name="messageOrFormat">Debug message</param>
		/// <param name="args">Debug message arguments</param>
		public static void LogDebug(Level level, string messageOrFormat, params object[] args)
		{
			// Dropped whenever debug logging is off, whatever level is passed.
			if (!DebugLogging) return;
			Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
		}
		/// <summary>
		/// Debug-level logging to syslog
		/// </summary>
		/// <param name="messageOrFormat">Debug message</param>
		/// <param name="args">Debug message arguments</param>
		public static void LogDebug(string messageOrFormat, params object[] args)
		{
			if (!DebugLogging) return;
			Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
		}

		/// <summary>
		/// Info-level logging to syslog
		/// </summary>
		/// <param name="messageOrFormat">Information message</param>
		/// <param name="args">Information message arguments</param>
		public static void LogMessage(string messageOrFormat, params object[] args)
		{
			Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
		}

		/// <summary>
		/// Warning-level loggin to syslog
		/// </summary>
		/// <param name="messageOrFormat">Warning text</param>
		/// <param name="args">Warning text arguments</param>
		public static void LogWarning(string messageOrFormat, params object[] args)
		{
			Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
		}

		/// <summary>
		/// Error-level logging to syslog
		/// </summary>
		/// <param name="messageOrFormat">Error message</param>
		/// <param name="args">Error message arguments</param>
		public static void LogError(string messageOrFormat, params object[] args)
		{
			Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
		}
		#endregion
		/// <summary>
		/// Send exception info to syslog
		/// </summary>
		/// <param name="level">Level (one of Debug/Info/Warning/Error)</param>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogException(Level level, Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
		{
			// Only Debug level depends on the debug flag.
			if (level == Level.Debug && !DebugLogging) return;

			StringBuilder sb = new StringBuilder();

			if (!messageOrFormat.IsEmpty())
			{
				if (args != null && args.Length > 0)
					sb.AppendFormat(messageOrFormat, args);
				else
					sb.Append(messageOrFormat);

				sb.Append(" - ");
			}

			if (!showCallStack)
				sb.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
			else
				sb.Append(ex.ToString().Replace("\n", "\r\n"));

			Base.SyslogMsg(level, GetCallingMethodName(), sb.ToString());
		}

		/// <summary>
		/// Send exception info to syslog
		/// </summary>
		/// <param name="level">Level (one of Debug/Info/Warning/Error)</param>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		public static void LogException(Level level, Exception ex, bool showCallStack = false)
		{
			LogException(level, ex, showCallStack, null);
		}

		/// <summary>
		/// Log an eception as an error to syslog
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogException(Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
		{
			LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
		}

		/// <summary>
		/// Log an eception as an error to syslog
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogException(Exception ex, string messageOrFormat, params object[] args)
		{
			LogException(Level.Error, ex, false, messageOrFormat, args);
		}

		/// <summary>
		/// Log an exception as an error to syslog
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		public static void LogException(Exception ex, bool showCallStack = false)
		{
			LogException(Level.Error, ex, showCallStack);
		}


		//-------------------------------------------------------
		// EventLog
		//-------------------------------------------------------
		public static void EventLog(EventLogEntryType type, string messageOrFormat, params object[] args)
		{
			// The calling method name becomes the bracketed section of the event text.
			Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
		}
	}

	/// <summary>
	/// Static class used to record log for any applications. We set the logging to syslog server
	/// </summary>
	public static class ServerLog
	{
		/// <summary>
		/// Works the same as Log, but has its own LogBase and syslog client, with the source preset
		/// to "MgrServer".
		/// </summary>
		private static LogBase Base = new LogBase("MgrServer");

		public static bool DebugLogging
		{
			get { return SyslogClient.DebugLogging; }
		}

		public static string Source
		{
			set { Base.Source = value; }
			get { return Base.Source; }
		}

		private static string GetCallingMethodName()
		{
			string tname = "";
			try
			{
				Type thisReflectedType = MethodBase.GetCurrentMethod().ReflectedType;
				StackTrace stackTrace = new StackTrace(1);
				for (int i = 0; i < stackTrace.FrameCount; i++)
				{
					MethodBase mb = stackTrace.GetFrame(i).GetMethod();
					// Here, frames with no reflected type are skipped. In the other log classes,
					// such a frame ends the search through the exception handler with an empty
					// name.
					if (mb != null && mb.ReflectedType != null && !mb.ReflectedType.Equals(thisReflectedType))
					{
						string tempName = LogBase.CleanUpName(mb.Name);
						if (mb.ReflectedType.Name.Contains("<"))
						{
							tname = mb.ReflectedType.DeclaringType.Name;
							tempName = LogBase.CleanUpName(mb.ReflectedType.Name);
						}
						else
							tname = mb.ReflectedType.Name;

						return tname + "::" + tempName;
					}
				}
			}
			catch
			{
			}
			return "";
		}

		#region Helpers
		/// <summary>
		/// Debug-level logging to syslog
		/// </summary>
		/// <param name="level">Level</param>
		/// <param name="messageOrFormat">Debug message</param>
		/// <param name="args">Debug message arguments</param>
		public static void LogDebug(Level level, string messageOrFormat, params object[] args)
		{
			// Dropped whenever debug logging is off, whatever level is passed.
			if (!DebugLogging) return;
			Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
		}
		/// <summary>
		/// Debug-level logging to syslog
		/// </summary>
		/// <param name="messageOrFormat">Debug message</param>
		/// <param name="args">Debug message arguments</param>
		public static void LogDebug(string messageOrFormat, params object[] args)
		{
			if (!DebugLogging) return;
			Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
		}

		/// <summary>
		/// Info-level logging to syslog
		/// </summary>
		/// <param name="messageOrFormat">Information message</param>
		/// <param name="args">Information message arguments</param>
		public static void LogMessage(string messageOrFormat, params object[] args)
		{
			Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
		}

		/// <summary>
		/// Warning-level loggin to syslog
		/// </summary>
		/// <param name="messageOrFormat">Warning text</param>
		/// <param name="args">Warning text arguments</param>
		public static void LogWarning(string messageOrFormat, params object[] args)
		{
			Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
		}

		/// <summary>
		/// Error-level logging to syslog
		/// </summary>
		/// <param name="messageOrFormat">Error message</param>
		/// <param name="args">Error message arguments</param>
		public static void LogError(string messageOrFormat, params object[] args)
		{
			Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
		}
		#endregion
		/// <summary>
		/// Send exception info to syslog
		/// </summary>
		/// <param name="level">Level (one of Debug/Info/Warning/Error)</param>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogException(Level level, Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
		{
			// Only Debug level depends on the debug flag.
			if (level == Level.Debug && !DebugLogging) return;

			StringBuilder sb = new StringBuilder();

			if (!messageOrFormat.IsEmpty())
			{
				if (args != null && args.Length > 0)
					sb.AppendFormat(messageOrFormat, args);
				else
					sb.Append(messageOrFormat);

				sb.Append(" - ");
			}

			if (!showCallStack)
				sb.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
			else
				sb.Append(ex.ToString().Replace("\n", "\r\n"));

			Base.SyslogMsg(level, GetCallingMethodName(), sb.ToString());
		}

		/// <summary>
		/// Send exception info to syslog
		/// </summary>
		/// <param name="level">Level (one of Debug/Info/Warning/Error)</param>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		public static void LogException(Level level, Exception ex, bool showCallStack = false)
		{
			LogException(level, ex, showCallStack, null);
		}

		/// <summary>
		/// Log an eception as an error to syslog
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogException(Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
		{
			LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
		}

		/// <summary>
		/// Log an eception as an error to syslog
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogException(Exception ex, string messageOrFormat, params object[] args)
		{
			LogException(Level.Error, ex, false, messageOrFormat, args);
		}

		/// <summary>
		/// Log an exception as an error to syslog
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		public static void LogException(Exception ex, bool showCallStack = false)
		{
			LogException(Level.Error, ex, showCallStack);
		}


		//-------------------------------------------------------
		// EventLog
		//-------------------------------------------------------
		public static void EventLog(EventLogEntryType type, string messageOrFormat, params object[] args)
		{
			// The calling method name becomes the bracketed section of the event text.
			Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
		}
	}

	/// <summary>
	/// Static class used to record log for any applications. We set the logging to syslog server
	/// </summary>
	public static class BootServerLog
	{
		/// <summary>
		/// Works the same as Log, but has its own LogBase and syslog client, with the source preset
		/// to "BootServer".
		/// </summary>
		private static LogBase Base = new LogBase("BootServer");

		public static bool DebugLogging
		{
			get { return SyslogClient.DebugLogging; }
		}

		public static string Source
		{
			set { Base.Source = value; }
			get { return Base.Source; }
		}

		private static string GetCallingMethodName()
		{
			string tname = "";
			try
			{
				// Skips frames from BootServerLog itself, just as Log skips its own.
				Type thisReflectedType = MethodBase.GetCurrentMethod().ReflectedType;
				StackTrace stackTrace = new StackTrace(1);
				for (int i = 0; i < stackTrace.FrameCount; i++)
				{
					MethodBase mb = stackTrace.GetFrame(i).GetMethod();
					if (mb != null && !mb.ReflectedType.Equals(thisReflectedType))
					{
						string tempName = LogBase.CleanUpName(mb.Name);
						if (mb.ReflectedType.Name.Contains("<"))
						{
							tname = mb.ReflectedType.DeclaringType.Name;
							tempName = LogBase.CleanUpName(mb.ReflectedType.Name);
						}
						else
							tname = mb.ReflectedType.Name;

						return tname + "::" + tempName;
					}
				}
			}
			catch
			{
			}
			return "";
		}

		#region Helpers
		/// <summary>
		/// Debug-level logging to syslog
		/// </summary>
		/// <param name="level">Level</param>
		/// <param name="messageOrFormat">Debug message</param>
		/// <param name="args">Debug message arguments</param>
		public static void LogDebug(Level level, string messageOrFormat, params object[] args)
		{
			// Dropped whenever debug logging is off, whatever level is passed.
			if (!DebugLogging) return;
			Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
		}
		/// <summary>
		/// Debug-level logging to syslog
		/// </summary>
		/// <param name="messageOrFormat">Debug message</param>
		/// <param name="args">Debug message arguments</param>
		public static void LogDebug(string messageOrFormat, params object[] args)
		{
			if (!DebugLogging) return;
			Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
		}

		/// <summary>
		/// Info-level logging to syslog
		/// </summary>
		/// <param name="messageOrFormat">Information message</param>
		/// <param name="args">Information message arguments</param>
		public static void LogMessage(string messageOrFormat, params object[] args)
		{
			Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
		}

		/// <summary>
		/// Warning-level loggin to syslog
		/// </summary>
		/// <param name="messageOrFormat">Warning text</param>
		/// <param name="args">Warning text arguments</param>
		public static void LogWarning(string messageOrFormat, params object[] args)
		{
			Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
		}

		/// <summary>
		/// Error-level logging to syslog
		/// </summary>
		/// <param name="messageOrFormat">Error message</param>
		/// <param name="args">Error message arguments</param>
		public static void LogError(string messageOrFormat, params object[] args)
		{
			Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
		}
		#endregion
		/// <summary>
		/// Send exception info to syslog
		/// </summary>
		/// <param name="level">Level (one of Debug/Info/Warning/Error)</param>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogException(Level level, Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
		{
			// Only Debug level depends on the debug flag.
			if (level == Level.Debug && !DebugLogging) return;

			StringBuilder sb = new StringBuilder();

			if (!messageOrFormat.IsEmpty())
			{
				if (args != null && args.Length > 0)
					sb.AppendFormat(messageOrFormat, args);
				else
					sb.Append(messageOrFormat);

				sb.Append(" - ");
			}

			if (!showCallStack)
				sb.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
			else
				sb.Append(ex.ToString().Replace("\n", "\r\n"));

			Base.SyslogMsg(level, GetCallingMethodName(), sb.ToString());
		}

		/// <summary>
		/// Send exception info to syslog
		/// </summary>
		/// <param name="level">Level (one of Debug/Info/Warning/Error)</param>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		public static void LogException(Level level, Exception ex, bool showCallStack = false)
		{
			LogException(level, ex, showCallStack, null);
		}

		/// <summary>
		/// Log an eception as an error to syslog
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogException(Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
		{
			LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
		}

		/// <summary>
		/// Log an eception as an error to syslog
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="messageOrFormat">Optional additional message to include to help with debugging</param>
		/// <param name="args">Additional message arguments</param>
		public static void LogException(Exception ex, string messageOrFormat, params object[] args)
		{
			LogException(Level.Error, ex, false, messageOrFormat, args);
		}

		/// <summary>
		/// Log an exception as an error to syslog
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="showCallStack">If true, also include full call stack</param>
		public static void LogException(Exception ex, bool showCallStack = false)
		{
			LogException(Level.Error, ex, showCallStack);
		}


		//-------------------------------------------------------
		// EventLog
		//-------------------------------------------------------
		public static void EventLog(EventLogEntryType type, string messageOrFormat, params object[] args)
		{
			// The calling method name becomes the bracketed section of the event text.
			Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
		}
	}

}
