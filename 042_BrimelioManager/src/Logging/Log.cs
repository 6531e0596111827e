using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Text;

namespace Brimelio.Manager.Logging
{
    /// <summary>
    /// Holds the IsStrEmpty helper used throughout for null and blank checks.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The pretty way to check is a string is null, empty, or whitespace
        /// </summary>
        public static bool IsStrEmpty(this string instance)
        {
            // Whitespace-only strings count as empty, so a source or section of spaces is treated
            // like no value at all.
            return string.IsNullOrWhiteSpace(instance);
        }
    }
    
    /// <summary>
    ///  We cannot inherit EventLog so any classes that want to write EventLogs will have these overloads. (There EventLog uses 'protected new')
    /// </summary>
    public class LogBase
    {
        /// <summary>
        /// Name prefixed to syslog lines and used as the Windows event log source.
        /// </summary>
        public string Source
        {
            // Never null once set through this property.
            get { return source; }
            // Null or blank values become an empty string, so later code can call Trim on it
            // without a null check.
            set { source = !value.IsStrEmpty() ? value : ""; }
        }

        /// <summary>
        /// Gets value indicating if debug log messages should be created.
        /// </summary>
        public static bool DebugLogging { get { return SyslogClient.DebugLogging; } }

        /// <summary>
        /// Starts empty, so an unnamed LogBase writes no source prefix and no event log entries.
        /// </summary>
        private string source = "";

        // For writing to Syslog
        private SyslogClient logClient;

        /// <summary>
        /// Every LogBase gets its own syslog client bound to the loopback address.
        /// </summary>
        public LogBase()
        {
            // If the syslog client cannot be built, the error goes to the event log and logClient
            // stays null, which makes later SyslogMsg calls do nothing.
            try
            {
                // Loopback target: messages go to a syslog receiver on this same machine.
                logClient = new SyslogClient(IPAddress.Loopback);
            }
            catch (Exception e)
            {
                // Source is still empty while this constructor runs, so Event skips creating the
                // source and its catch absorbs the write failure.
                this.Event(EventLogEntryType.Error, "Log", e.Message);
                // Ends construction with logClient null.
                return;
            }
        }

        /// <summary>
        /// The parameterless constructor runs first, so the syslog client is created before the
        /// source is assigned.
        /// </summary>
        public LogBase(string source) : this() 
        {
            // Assigns the field directly, bypassing the property's null-to-empty rule; a null
            // source here is later hit by Trim in SyslogMsg and caught there.
            this.source = source;
        }

        #region LogBase Methods

        /// <summary>
        /// sends an event log message
        /// </summary>
        /// <param name="type">Message Type @see EventLogEntryType</param>
        /// <param name="section">module location, function name of custom message</param>
        /// <param name="messageOrFormat">log message to send to event log</param>
        /// <param name="args">formatting of the log message</param>
        public void Event(EventLogEntryType type, string section, string messageOrFormat, params object[] args)
        {
            // The builder starts with Source, so the source name is prefixed to every event
            // message without a separating space.
            StringBuilder message = new StringBuilder(Source);

            // Every failure is swallowed, including missing rights to create an event source and
            // bad format strings, so a failed event write is silent.
            try
            {
                // Creating an event source needs administrative rights; without them this throws
                // and the entry is dropped.
                if (!source.IsStrEmpty() && !EventLog.SourceExists(source))
                {
                    // Registers new sources under the Application log.
                    EventLog.CreateEventSource(source, "Application");
                }

                // Adds a bracketed section tag such as "[Class::Method] " when a caller name is
                // known.
                if (!section.IsStrEmpty())
                {
                    message.AppendFormat("[{0}] ", section);
                }

                // Formats only when args are given, so text with literal braces is safe to pass
                // without args.
                if (args != null && args.Length > 0)
                {
                    // A format string whose placeholders exceed the args count throws
                    // FormatException, which the catch absorbs.
                    message.AppendFormat(messageOrFormat, args);
                }
                else
                {
                    // Used without args so braces in the message stay literal.
                    message.Append(messageOrFormat);
                }

                // An empty source makes WriteEntry throw, so an unnamed LogBase writes no event
                // log entries.
                EventLog.WriteEntry(source, message.ToString(), type);
            }
            catch
            { }
        }

        /// <summary>
        /// Writes a log message
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="section">Module function, etc</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public void SyslogMsg(Level level, string section, string messageOrFormat, params object[] args)
        {
            // logClient is null when the constructor failed to create it; messages are then
            // dropped without notice.
            if (logClient != null)
            {
                // Builds "source [section] : message"; each part appears only when present.
                StringBuilder message = new StringBuilder();

                try
                {
                    // The check reads the property but appends the field; they differ only if the
                    // field was set null through the constructor, and then the checked value is
                    // empty.
                    if (!this.Source.IsStrEmpty())
                    {
                        // Trimmed so stray spaces in the source do not double the separator.
                        message.AppendFormat("{0} ", source.Trim());
                    }

                    if (!section.IsStrEmpty())
                    {
                        // Example: section "Svc::Start" produces "[Svc::Start] : ".
                        message.AppendFormat("[{0}] : ", section.Trim());
                    }

                    // Without args the text is appended as is, so braces in plain messages do not
                    // raise format errors.
                    if (args != null && args.Length != 0)
                    {
                        // A placeholder count beyond the args length throws FormatException, which
                        // is caught and written to the console.
                        message.AppendFormat(messageOrFormat, args);
                    }
                    else
                    {
                        message.Append(messageOrFormat);
                    }

                    // Always sent under facility Local0. Bare LF becomes CRLF, but text that
                    // already has CRLF ends up with CR CR LF.
                    logClient.SendMsg(Facility.Local0, level, message.ToString().Replace("\n", "\r\n"));
                }
                catch (Exception e)
                {
                    // Failures go to the console only, never back to the caller.
                    Console.WriteLine("SyslogMsg: Exception = " + e);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Writes messages and Exceptions to a Unix/Linux style syslog.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Gets value indicating if debug log messages should be created.
        /// </summary>
        public static bool DebugLogging { get { return SyslogClient.DebugLogging; } }
        
        /// <summary>
        /// The source/program name added to the syslog event entries.
        /// </summary>
        public static string Source { get { return Base.Source; } set { Base.Source = value; } }
        
        /// <summary>
        /// Gets the Call Stack up to the 0 frame between here and the first non-logging class method
        /// </summary>
        /// <returns>name of first non-logging class that called log method</returns>
        private static string GetCallingMethodName() 
        {
            // Unused: every path returns a fresh string or an empty one.
            string callingName = "";

            // Any reflection failure gives an empty caller name rather than an exception inside
            // logging.
            try
            {
                // get class name of this class
                Type reflectedType = MethodBase.GetCurrentMethod().ReflectedType;

                // get stack trace for the this method
                StackTrace stackTrace = new StackTrace(1);

                // start at first frame after this frame to ignore this method
                for (int i = 0; i < stackTrace.FrameCount; i++)
                {
                    // get the next calling class
                    MethodBase methodBase = stackTrace.GetFrame(i).GetMethod();

                    // if the class is not this class
                    if (methodBase != null  && !methodBase.ReflectedType.Equals(reflectedType))
                    {
                        // Compiler-generated types such as lambda closures and iterators have
                        // names containing '<'; the enclosing type's name is used instead so the
                        // log shows the real class.
                        if (methodBase.ReflectedType.Name.Contains("<"))
                        {
                            // Assumes the generated type is nested, so DeclaringType is not null;
                            // if it is, the catch returns an empty name.
                            callingName = methodBase.ReflectedType.DeclaringType.Name;
                        }
                        else
                        {
                            // Ordinary type: its own name is used.
                            callingName = methodBase.ReflectedType.Name;
                        }

                        // Example: Start in class BootService gives "BootService::Start".
                        return string.Format("{0}::{1}", callingName, methodBase.Name);
                    }
                }
            }
            catch 
            {
            }

            // Empty when no frame outside this class is found or on error, so SyslogMsg then
            // leaves out the section tag.
            return "";
        }

        /// <summary>
        /// Static initializer: created on first use of Log. This instance has no source, so its
        /// messages carry no prefix and its EventLog calls write nothing until Source is set.
        /// </summary>
        static LogBase Base = new LogBase();

        #region Writing/ Debugging with no exceptions or enums

        /// <summary>
        /// Writes debug message to syslog
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogDebug(Level level, string messageOrFormat, params object[] args)
        {
            // Checked before the stack walk, so disabled debug logging costs no reflection.
            if (!DebugLogging)
            {
                // Applies to every level passed in, not only Debug.
                return;
            }

            // Caller name comes from the stack, so wrappers in other classes appear as the caller.
            Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes debug message syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogDebug(string messageOrFormat, params object[] args)
        {
            if (!DebugLogging)
            {
                return;
            }

            // Fixed to the Debug level.
            Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes informational message to syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogMessage(string messageOrFormat, params object[] args)
        {
            // Written at every debug setting.
            Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes a warning message to syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogWarning(string messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes an error message to syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogError(string messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
        }

        #endregion
        #region Writing Exceptions with enums

        /// <summary>
        /// Writes exception and message to syslog
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        /// <remarks>
        /// LogLevel.Trace, and Debug will not be written if unless Log.DebugLogging is true.
        /// </remarks>
        public static void LogException(Level level, Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            // Only the Debug level is filtered; other levels are always written.
            if (level == Level.Debug && !DebugLogging)
            {
                return;
            }

            // Output is "message - Type: text", or the message followed by the full exception text
            // when showCallStack is set.
            StringBuilder message = new StringBuilder();
            
            // add text passed in
            string tmp = messageOrFormat;
            // Blank or null messages are left out together with the " - " separator.
            if (!tmp.IsStrEmpty())
            {
                // if there are objects to add to the string
                if (args != null && args.Length > 0)
                {
                    // A bad format string throws here, outside any catch, so the exception reaches
                    // the caller.
                    message.AppendFormat(tmp, args);
                }
                else
                {
                    message.Append(tmp);
                }

                // Separates the caller's text from the exception details.
                message.Append(" - ");
            }

            // add exception and stack trace
            if (!showCallStack)
            {
                // write out only the exception type and message
                message.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
            }
            else
            {
                // write out the standard (exception, call stack, inner exception, etc)
                message.Append(ex.ToString().Replace("\n", "\r\n"));
            }

            // The finished text is passed with no args, so braces from the exception text are not
            // treated as format items.
            Base.SyslogMsg(level, GetCallingMethodName(), message.ToString());
        }

        /// <summary>
        /// Writes exception to syslog
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <remarks>
        /// LogLevel.Trace, and Debug will not be written if unless Log.DebugLogging is true.
        /// </remarks>
        public static void LogException(Level level, Exception ex, bool showCallStack = false)
        {
            // Passes null as the message so only the exception details are written.
            LogException(level, ex, showCallStack, null);
        }
        #endregion
        #region Writing Exceptions and not enums or both

        /// <summary>
        /// Writes exception and message to syslog
        /// </summary>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogException(Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            // Shorthand that logs at Error.
            LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
        }

        /// <summary>
        /// Writes exception and message to syslog
        /// </summary>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogException(Exception ex, string messageOrFormat, params object[] args)
        {
            // Type and message only, no stack trace.
            LogException(Level.Error, ex, false, messageOrFormat, args);
        }

        /// <summary>
        /// Writes exception to syslog
        /// </summary>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        public static void LogException(Exception ex, bool showCallStack = false)
        {
            // Error level, exception details only.
            LogException(Level.Error, ex, showCallStack, null);
        }
        #endregion
        #region Writing Win32 errors at enums only

        /// <summary>
        /// Writes win32 exception and message to syslog
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="errorCode">win32 error code</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        /// <remarks>
        /// LogLevel.Trace, and Debug will not be written if unless Log.DebugLogging is true.
        /// </remarks>
        public static void LogWin32Error(Level level, int errorCode, bool showCallStack, string messageOrFormat, params object[] args)
        {
            // Only Debug is suppressed when debug logging is off.
            if (level == Level.Debug && !DebugLogging)
            {
                return;
            }

            // Same layout as LogException, with the Win32 code in place of a thrown exception.
            StringBuilder message = new StringBuilder();
            
            // add text passed in
            string tmp = messageOrFormat;
            // Blank messages leave out both the text and the " - " separator.
            if (!tmp.IsStrEmpty())
            {
                // if there are objects to add to the string
                if (args != null && args.Length > 0)
                {
                    // Format errors here are not caught and reach the caller.
                    message.AppendFormat(tmp, args);
                }
                else
                {
                    message.Append(tmp);
                }

                // Separator between the caller's text and the error details.
                message.Append(" - ");
            }

            // create a .NET style Exception from the win32 code
            Win32Exception ex = new Win32Exception(errorCode);

            // add win32 error code and exception details
            if (!showCallStack)
            {
                // write out only the exception type and message
                message.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
            }
            else
            {
                // write out the exception details and the call stack
                message.Append((ex.ToString() + Environment.NewLine + new StackTrace(1, true).ToString()).Replace("\n", "\r\n"));
            }

            // Passed as finished text with no args, so no further formatting happens.
            Base.SyslogMsg(level, GetCallingMethodName(), message.ToString());
        }

        /// <summary>
        /// Writes win32 exception to syslog
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="errorCode">win32 error code</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <remarks>
        /// LogLevel.Trace, and Debug will not be written if unless Log.DebugLogging is true.
        /// </remarks>
        public static void LogWin32Error(Level level, int errorCode, bool showCallStack = false)
        {
            // No message text; only the Win32 error details are written.
            LogWin32Error(level, errorCode, showCallStack, null);
        }
        #endregion
        #region Writing Win32 errors and not enums or both

        /// <summary>
        /// Writes win32 exception and message to syslog
        /// </summary>
        /// <param name="errorCode">win32 error code</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogWin32Error(int errorCode, bool showCallStack, string messageOrFormat, params object[] args)
        {
            // Error-level shorthand.
            LogWin32Error(Level.Error, errorCode, showCallStack, messageOrFormat, args);
        }

        /// <summary>
        /// Writes win32 exception and message to syslog
        /// </summary>
        /// <param name="errorCode">win32 error code</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogWin32Error(int errorCode, string messageOrFormat, params object[] args)
        {
            // Always the short type-and-message form.
            LogWin32Error(Level.Error, errorCode, false, messageOrFormat, args);
        }

        /// <summary>
        /// Writes win32 error to syslog
        /// </summary>
        /// <param name="errorCode">win32 error code</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        public static void LogWin32Error(int errorCode, bool showCallStack = false)
        {
            // Error level, no message text.
            LogWin32Error(Level.Error, errorCode, showCallStack, null);
        }
        #endregion

        /// <summary>
        /// Writes message to Windows Event log.
        /// </summary>
        public static void EventLog(EventLogEntryType type, string messageOrFormat, params object[] args)
        {
            // The caller's class and method become the section tag of the event entry.
            Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
        }
    }

    /// <summary>
    /// Writes messages and Exceptions to a Unix/Linux style syslog.
    /// </summary>
    public static class ConsoleLog
    {
        /// <summary>
        /// Gets value indicating if debug log messages should be created.
        /// </summary>
        public static bool DebugLogging { get { return SyslogClient.DebugLogging; } }

        /// <summary>
        /// The source/program name added to the syslog event entries.
        /// </summary>
        public static string Source { get { return Base.Source; } set { Base.Source = value; } }

        /// <summary>
        /// Gets the Call Stack up to the 0 frame between here and the first non-logging class method
        /// </summary>
        /// <returns>name of first non-logging class that called log method</returns>
        private static string GetCallingMethodName()
        {
            // Unused: every path returns a fresh string or an empty one.
            string callingName = "";

            // Reflection failures yield an empty caller name.
            try
            {
                // get class name of this class
                Type reflectedType = MethodBase.GetCurrentMethod().ReflectedType;

                // get stack trace for the this method
                StackTrace stackTrace = new StackTrace(1);

                // start at first frame after this frame to ignore this method
                for (int i = 0; i < stackTrace.FrameCount; i++)
                {
                    // get the next calling class
                    MethodBase methodBase = stackTrace.GetFrame(i).GetMethod();

                    // if the class is not this class
                    if (methodBase != null && !methodBase.ReflectedType.Equals(reflectedType))
                    {
                        // Compiler-generated type names contain '<'; the enclosing type is
                        // reported instead.
                        if (methodBase.ReflectedType.Name.Contains("<"))
                        {
                            // A null DeclaringType here throws and is caught, giving an empty
                            // name.
                            callingName = methodBase.ReflectedType.DeclaringType.Name;
                        }
                        else
                        {
                            callingName = methodBase.ReflectedType.Name;
                        }

                        // Formatted as "Class::Method".
                        return string.Format("{0}::{1}", callingName, methodBase.Name);
                    }
                }
            }
            catch
            {
            }

            // Empty result makes SyslogMsg leave out the section tag.
            return "";
        }

        /// <summary>
        /// Messages from this logger carry the "MgrConsole" prefix and use that event log source.
        /// </summary>
        static LogBase Base = new LogBase("MgrConsole");

        #region Writing/ Debugging with no exceptions or enums

        /// <summary>
        /// Writes debug message to syslog
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogDebug(Level level, string messageOrFormat, params object[] args)
        {
            // Skips the stack walk entirely when debug logging is off.
            if (!DebugLogging)
            {
                return;
            }

            // Any level passed here is still gated by the debug flag.
            Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes debug message syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogDebug(string messageOrFormat, params object[] args)
        {
            if (!DebugLogging)
            {
                return;
            }

            // Fixed to the Debug level.
            Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes informational message to syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogMessage(string messageOrFormat, params object[] args)
        {
            // Written at every debug setting.
            Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes a warning message to syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogWarning(string messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes an error message to syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogError(string messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
        }

        #endregion
        #region Writing Exceptions with enums

        /// <summary>
        /// Writes exception and message to syslog
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        /// <remarks>
        /// LogLevel.Trace, and Debug will not be written if unless Log.DebugLogging is true.
        /// </remarks>
        public static void LogException(Level level, Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            // Only Debug-level exceptions are filtered.
            if (level == Level.Debug && !DebugLogging)
            {
                return;
            }

            // Layout is "message - details".
            StringBuilder message = new StringBuilder();

            // add text passed in
            string tmp = messageOrFormat;
            // Blank messages are left out together with the separator.
            if (!tmp.IsStrEmpty())
            {
                // if there are objects to add to the string
                if (args != null && args.Length > 0)
                {
                    // Format errors are not caught here and reach the caller.
                    message.AppendFormat(tmp, args);
                }
                else
                {
                    message.Append(tmp);
                }

                // Separator before the exception details.
                message.Append(" - ");
            }

            // add exception and stack trace
            if (!showCallStack)
            {
                // write out only the exception type and message
                message.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
            }
            else
            {
                // write out the standard (exception, call stack, inner exception, etc)
                message.Append(ex.ToString().Replace("\n", "\r\n"));
            }

            // Passed with no args, so braces in exception text stay literal.
            Base.SyslogMsg(level, GetCallingMethodName(), message.ToString());
        }

        /// <summary>
        /// Writes exception to syslog
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <remarks>
        /// LogLevel.Trace, and Debug will not be written if unless Log.DebugLogging is true.
        /// </remarks>
        public static void LogException(Level level, Exception ex, bool showCallStack = false)
        {
            // Null message: only exception details are written.
            LogException(level, ex, showCallStack, null);
        }
        #endregion
        #region Writing Exceptions and not enums or both

        /// <summary>
        /// Writes exception and message to syslog
        /// </summary>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogException(Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            // Error-level shorthand.
            LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
        }

        /// <summary>
        /// Writes exception and message to syslog
        /// </summary>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogException(Exception ex, string messageOrFormat, params object[] args)
        {
            // Short form without the stack trace.
            LogException(Level.Error, ex, false, messageOrFormat, args);
        }

        /// <summary>
        /// Writes exception to syslog
        /// </summary>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        public static void LogException(Exception ex, bool showCallStack = false)
        {
            // Error level, details only.
            LogException(Level.Error, ex, showCallStack, null);
        }
        #endregion

        /// <summary>
        /// Writes message to Windows Event log.
        /// </summary>
        public static void EventLog(EventLogEntryType type, string messageOrFormat, params object[] args)
        {
            // Written under the MgrConsole event source, which is created on first use if rights
            // allow.
            Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
        }
    }

    /// <summary>
    /// Writes messages and Exceptions to a Unix/Linux style syslog.
    /// </summary>
    public static class ServerLog
    {
        /// <summary>
        /// Gets value indicating if debug log messages should be created.
        /// </summary>
        public static bool DebugLogging { get { return SyslogClient.DebugLogging; } }

        /// <summary>
        /// The source/program name added to the syslog event entries.
        /// </summary>
        public static string Source { get { return Base.Source; } set { Base.Source = value; } }

        /// <summary>
        /// Gets the Call Stack up to the 0 frame between here and the first non-logging class method
        /// </summary>
        /// <returns>name of first non-logging class that called log method</returns>
        private static string GetCallingMethodName() 
        {
            // Unused: every path returns a fresh string or an empty one.
            string callingName = "";

            // Reflection failures yield an empty caller name.
            try
            {
                // get class name of this class
                Type reflectedType = MethodBase.GetCurrentMethod().ReflectedType;

                // get stack trace for the this method
                StackTrace stackTrace = new StackTrace(1);

                // start at first frame after this frame to ignore this method
                for (int i = 0; i < stackTrace.FrameCount; i++)
                {
                    // get the next calling class
                    MethodBase methodBase = stackTrace.GetFrame(i).GetMethod();

                    // if the class is not this class
                    if (methodBase != null && methodBase.ReflectedType != null && !methodBase.ReflectedType.Equals(reflectedType))
                    {
                        // Generated closure and iterator types are named after their enclosing
                        // type.
                        if (methodBase.ReflectedType.Name.Contains("<"))
                        {
                            // A null DeclaringType throws and is caught, giving an empty name.
                            callingName = methodBase.ReflectedType.DeclaringType.Name;
                        }
                        else
                        {
                            callingName = methodBase.ReflectedType.Name;
                        }

                        // Formatted as "Class::Method".
                        return string.Format("{0}::{1}", callingName, methodBase.Name);
                    }
                }
            }
            catch
            {
            }

            // Empty means no section tag in the message.
            return "";
        }

        /// <summary>
        /// Messages from this logger carry the "MgrServer" prefix and use that event log source.
        /// </summary>
        static LogBase Base = new LogBase("MgrServer");

        #region Writing/ Debugging with no exceptions or enums

        /// <summary>
        /// Writes debug message to syslog
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogDebug(Level level, string messageOrFormat, params object[] args)
        {
            // The debug flag gates every level passed to this overload.
            if (!DebugLogging)
            {
                return;
            }

            // Caller name is taken from the stack.
            Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes debug message syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogDebug(string messageOrFormat, params object[] args)
        {
            if (!DebugLogging)
            {
                return;
            }

            // Fixed to the Debug level.
            Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes informational message to syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogMessage(string messageOrFormat, params object[] args)
        {
            // Written at every debug setting.
            Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes a warning message to syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogWarning(string messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes an error message to syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogError(string messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
        }

        #endregion
        #region Writing Exceptions with enums

        /// <summary>
        /// Writes exception and message to syslog
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        /// <remarks>
        /// LogLevel.Trace, and Debug will not be written if unless Log.DebugLogging is true.
        /// </remarks>
        public static void LogException(Level level, Exception ex, bool showCallStack, string messageOrFormat,
            params object[] args)
        {
            // Only Debug is suppressed when debug logging is off.
            if (level == Level.Debug && !DebugLogging)
            {
                return;
            }

            // Layout is "message - details".
            StringBuilder message = new StringBuilder();
  
            // add text passed in
            string tmp = messageOrFormat;
            // Blank messages are left out together with the separator.
            if (!tmp.IsStrEmpty())
            {
                // if there are objects to add to the string
                if (args != null && args.Length > 0)
                {
                    // Format errors reach the caller.
                    message.AppendFormat(tmp, args);
                }
                else
                {
                    message.Append(tmp);
                }

                // Separator before the exception details.
                message.Append(" - ");
            }

            // add exception and stack trace
            if (!showCallStack)
            {
                // write out only the exception type and message
                message.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
            }
            else
            {
                // write out the standard (exception, call stack, inner exception, etc)
                if (ex != null) message.Append(ex.ToString().Replace("\n", "\r\n"));
            }

            // No args are passed, so exception text is not formatted again.
            Base.SyslogMsg(level, GetCallingMethodName(), message.ToString());
        }

        /// <summary>
        /// Writes exception to syslog
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <remarks>
        /// LogLevel.Trace, and Debug will not be written if unless Log.DebugLogging is true.
        /// </remarks>
        public static void LogException(Level level, Exception ex, bool showCallStack = false)
        {
            // Null message: only exception details are written.
            LogException(level, ex, showCallStack, null);
        }
        #endregion
        #region Writing Exceptions and not enums or both

        /// <summary>
        /// Writes exception and message to syslog
        /// </summary>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogException(Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            // Error-level shorthand.
            LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
        }

        /// <summary>
        /// Writes exception and message to syslog
        /// </summary>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogException(Exception ex, string messageOrFormat, params object[] args)
        {
            // Short form without the stack trace.
            LogException(Level.Error, ex, false, messageOrFormat, args);
        }

        /// <summary>
        /// Writes exception to syslog
        /// </summary>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        public static void LogException(Exception ex, bool showCallStack = false)
        {
            // Error level, details only.
            LogException(Level.Error, ex, showCallStack, null);
        }
        #endregion

        /// <summary>
        /// Writes message to Windows Event log.
        /// </summary>
        public static void EventLog(EventLogEntryType type, string messageOrFormat, params object[] args)
        {
            // Written under the MgrServer event source.
            Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
        }
    }

    /// <summary>
    /// Writes messages and Exceptions to a Unix/Linux style syslog.
    /// </summary>
    public static class BootServerLog
    {
        /// <summary>
        /// Gets value indicating if debug log messages should be created.
        /// </summary>
        public static bool DebugLogging { get { return SyslogClient.DebugLogging; } }
        
        /// <summary>
        /// The source/program name added to the syslog event entries.
        /// </summary>
        public static string Source { get { return Base.Source; } set { Base.Source = value; } }

        /// <summary>
        /// Gets the Call Stack up to the 0 frame between here and the first non-logging class method
        /// </summary>
        /// <returns>name of first non-logging class that called log method</returns>
        private static string GetCallingMethodName() 
        {
            // Unused: every path returns a fresh string or an empty one.
            string callingName = "";

            // Reflection failures yield an empty caller name.
            try
            {
                // get class name of this class
                Type reflectedType = MethodBase.GetCurrentMethod().ReflectedType;

                // get stack trace for the this method
                StackTrace stackTrace = new StackTrace(1);

                // start at first frame after this frame to ignore this method
                for (int i = 0; i < stackTrace.FrameCount; i++)
                {
                    // get the next calling class
                    MethodBase methodBase = stackTrace.GetFrame(i).GetMethod();

                    // if the class is not this class
                    if (methodBase != null && !methodBase.ReflectedType.Equals(reflectedType))
                    {
                        // Generated type names contain '<'; the enclosing type's name is used
                        // instead.
                        if (methodBase.ReflectedType.Name.Contains("<"))
                        {
                            // A null DeclaringType throws and is caught, giving an empty name.
                            callingName = methodBase.ReflectedType.DeclaringType.Name;
                        }
                        else
                        {
                            callingName = methodBase.ReflectedType.Name;
                        }

                        // Formatted as "Class::Method".
                        return string.Format("{0}::{1}", callingName, methodBase.Name);
                    }
                }
            }
            catch 
            {
            }

            // Empty means no section tag.
            return "";
        }

        /// <summary>
        /// Messages from this logger carry the "BootServer" prefix and use that event log source.
        /// </summary>
        static LogBase Base = new LogBase("BootServer");

        #region Writing/ Debugging with no exceptions or enums

        /// <summary>
        /// Writes debug message to syslog
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogDebug(Level level, string messageOrFormat, params object[] args)
        {
            // The debug flag gates every level passed here.
            if (!DebugLogging)
            {
                return;
            }

            // Caller name is taken from the stack.
            Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes debug message syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogDebug(string messageOrFormat, params object[] args)
        {
            if (!DebugLogging)
            {
                return;
            }

            // Fixed to the Debug level.
            Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes informational message to syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogMessage(string messageOrFormat, params object[] args)
        {
            // Written at every debug setting.
            Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes a warning message to syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogWarning(string messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Writes an error message to syslog
        /// </summary>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogError(string messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
        }

        #endregion
        #region Writing Exceptions with enums

        /// <summary>
        /// Writes exception and message to syslog
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        /// <remarks>
        /// LogLevel.Trace, and Debug will not be written if unless Log.DebugLogging is true.
        /// </remarks>
        public static void LogException(Level level, Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            // Only Debug-level exceptions are filtered.
            if (level == Level.Debug && !DebugLogging)
            {
                return;
            }

            // Layout is "message - details".
            StringBuilder message = new StringBuilder();

            // add text passed in
            string tmp = messageOrFormat;
            // Blank messages are left out together with the separator.
            if (!tmp.IsStrEmpty())
            {
                // if there are objects to add to the string
                if (args != null && args.Length > 0)
                {
                    // Format errors reach the caller.
                    message.AppendFormat(tmp, args);
                }
                else
                {
                    message.Append(tmp);
                }

                // Separator before the exception details.
                message.Append(" - ");
            }

            // add exception and stack trace
            if (!showCallStack)
            {
                // write out only the exception type and message
                message.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
            }
            else
            {
                // write out the standard (exception, call stack, inner exception, etc)
                message.Append(ex.ToString().Replace("\n", "\r\n"));
            }

            // No args are passed, so exception text is not formatted again.
            Base.SyslogMsg(level, GetCallingMethodName(), message.ToString());
        }

        /// <summary>
        /// Writes exception to syslog
        /// </summary>
        /// <param name="level">syslog message priority</param>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <remarks>
        /// LogLevel.Trace, and Debug will not be written if unless Log.DebugLogging is true.
        /// </remarks>
        public static void LogException(Level level, Exception ex, bool showCallStack = false)
        {
            // Null message: only exception details are written.
            LogException(level, ex, showCallStack, null);
        }
        #endregion
        #region Writing Exceptions and not enums or both

        /// <summary>
        /// Writes exception and message to syslog
        /// </summary>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogException(Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            // Error-level shorthand.
            LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
        }

        /// <summary>
        /// Writes exception and message to syslog
        /// </summary>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="messageOrFormat">Message, include {#:format} strings for each #th element in args</param>
        /// <param name="args">Objects to format div 'messageOrFormat'</param>
        public static void LogException(Exception ex, string messageOrFormat, params object[] args)
        {
            // Short form without the stack trace.
            LogException(Level.Error, ex, false, messageOrFormat, args);
        }

        /// <summary>
        /// Writes exception to syslog
        /// </summary>
        /// <param name="ex">Exception to write to syslog</param>
        /// <param name="showCallStack">flag indication to include the call stack when writing to log file</param>
        public static void LogException(Exception ex, bool showCallStack = false)
        {
            // Error level, details only.
            LogException(Level.Error, ex, showCallStack, null);
        }
        #endregion

        /// <summary>
        /// Writes message to Windows Event log.
        /// </summary>
        public static void EventLog(EventLogEntryType type, string messageOrFormat, params object[] args)
        {
            // Written under the BootServer event source.
            Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
        }
    }
}
