using System;
using System.ComponentModel;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Settings;

namespace Brimelio.Manager.Logging
{
    /// <summary>
    /// XtcRemotingLog
    /// syslog class
    /// </summary>
    public class XtcRemotingLog
    {
        /// <summary>
        /// One static LogBase tagged "XtcRemoting" is shared by every instance, so all loggers send
        /// through the same base whatever their header.
        /// </summary>
        private static LogBase Base = new LogBase("XtcRemoting");

        /// <summary>
        /// The getter trims, so surrounding spaces never reach the "(Header) " prefix. The setter
        /// stores "" for an empty value.
        /// </summary>
        public string Header { get { return header.Trim(); } set { header = (value.IsEmpty()) ? "" : value; } }
        private string header = "";

        public bool LogNotFoundWarnings { get; set; }

        public static bool DebugLogging { get { return SyslogClient.DebugLogging; } }

        public XtcRemotingLog()
        {
            // If settings cannot be read, the exception is swallowed and the flag keeps its
            // default of false.
            try { LogNotFoundWarnings = MgrSettings.Instance.LogNotFoundWarnings; }
            catch { }
        }

        /// <summary>
        /// Reads LogNotFoundWarnings from settings through the parameterless constructor, then
        /// sets the header.
        /// </summary>
        public XtcRemotingLog(string header) : this()
        {
            Header = header;
        }

        /// <summary>
        /// Walks the stack from frame 1 and skips every frame whose type is this logger. The first
        /// outside frame is reported as the caller. Returns "" when no such frame is found or the
        /// walk throws.
        /// </summary>
        private string GetCallingMethodName()
        {
            // Captures Outer from method names of the form "<Outer>rest", so a lambda is logged
            // under the name of the method that holds it.
            Regex regex = new Regex(@"\<([^\<\>]+)\>.*");
            string assyTypeName = "";
            string assyMethodName = "";

            try
            {
                Type callerType = MethodBase.GetCurrentMethod().ReflectedType;

                StackTrace s = new StackTrace();
                for (int i = 1; i < s.FrameCount; i++)
                {
                    MethodBase m = s.GetFrame(i).GetMethod();
                    if ((m != null) && (!m.ReflectedType.Equals(callerType)))
                    {
                        // Type names with "<" are nested inside another type, so the declaring
                        // type is logged in their place.
                        if (m.ReflectedType.Name.Contains("<")) // dumb SyslogMsg generic checking
                        {
                            assyTypeName = m.ReflectedType.DeclaringType.Name;
                        }
                        else
                        {
                            assyTypeName = m.ReflectedType.Name;
                        }

                        Match match = regex.Match(m.Name);
                        if (match.Success)
                        {
                            assyMethodName = match.Groups[1].Value;     // ***** This is a lambda expression method.
                        }
                        else
                        {
                            assyMethodName = m.Name;                    // ***** This should just be the name of the method.
                        }

                        break;
                    }
                }
            }
            catch { /* For future debugging */ }

            // Gives "Type::Method", e.g. "RemoteConsole::Console_RefreshJobs". Gives "" if either
            // part is missing, so the line carries no caller tag.
            return ((assyTypeName != "") && (assyMethodName != "")) ? $"{assyTypeName}::{assyMethodName}" : "";
        }

        // Message Level, Message string or String.Format string.  NOT an exception!
        public void LogMessage(Level level, string messageOrFormat, params object[] args)
        {
            // The header goes in front of the format string as "(Header) ", and args are passed on
            // unchanged for the caller's placeholders.
            if (Header.IsEmpty()) { Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args); }

            else { Base.SyslogMsg(level, GetCallingMethodName(), $"({Header}) " + messageOrFormat, args); }

        }

        public void LogDebug(Level level, string messageOrFormat, params object[] args)
        {
            // Dropped unless debug logging is on, even when the given level is not Debug. A line
            // sent this way still goes out at that level.
            if (!DebugLogging) return;
            if (Header.IsEmpty()) { Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args); }

            else { Base.SyslogMsg(level, GetCallingMethodName(), $"({Header}) " + messageOrFormat, args); }
        }

        public void LogDebug(string messageOrFormat, params object[] args)
        {
            if (!DebugLogging) return;
            if (Header.IsEmpty()) { Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args); }
            else { Base.SyslogMsg(Level.Debug, GetCallingMethodName(), $"({Header}) " + messageOrFormat, args); }
        }

        public void LogInfo(string messageOrFormat, params object[] args)
        {
            if (Header.IsEmpty()) { Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args); }

            else { Base.SyslogMsg(Level.Info, GetCallingMethodName(), $"({Header}) " + messageOrFormat, args); }
        }

        public void LogWarning(string messageOrFormat, params object[] args)
        {
            if (Header.IsEmpty()) { Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args); }

            else { Base.SyslogMsg(Level.Warning, GetCallingMethodName(), $"({Header}) " + messageOrFormat, args); }
        }

        public void LogError(string messageOrFormat, params object[] args)
        {
            if (Header.IsEmpty()) { Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args); }

            else { Base.SyslogMsg(Level.Error, GetCallingMethodName(), $"({Header}) " + messageOrFormat, args); }
        }

        // Exception Level, Exception, Show stack trace? or just type and message,  Message string or String.Format string.
        public void LogException(Level level, Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            // Only Debug-level exceptions depend on debug logging. Every other level is always
            // sent.
            if (level == Level.Debug && !DebugLogging) return;

            var str = new StringBuilder();
            if (!Header.IsEmpty()) { str.AppendFormat("({0}) ", Header); }

            if (!messageOrFormat.IsEmpty())
            {
                // String.Format runs only when args are given, so a message with literal braces
                // and no args is appended as it is.
                if (args != null && args.Length > 0) { str.AppendFormat(messageOrFormat, args); }
                else { str.Append(messageOrFormat); }

                // The " - " separator is added only when a message precedes the exception text.
                str.Append(" - ");
            }

            // No Callstack
            if (!showCallStack) { str.AppendFormat("{0}: {1}", ex.GetType(), ex.Message); }

            // Full Exception (and callstack)
            else { str.Append(ex.ToString().Replace("\n", "\r\n")); }

            Base.SyslogMsg(level, GetCallingMethodName(), str.ToString());
        }

        /// <summary>
        /// Log exception or handled exception at the given level
        /// </summary>
        /// <param name="level">Syslog level</param>
        /// <param name="ex">Exception that was raised</param>
        /// <param name="showCallStack">Show stack trace.  Default is no.</param>
        public void LogException(Level level, Exception ex, bool showCallStack = false)
        {
            // A null message leaves only the exception text.
            LogException(level, ex, showCallStack, null);
        }

        /// <summary>
        /// Log an exception with a custom message.
        /// </summary>
        /// <param name="ex">Exception that was raised</param>
        /// <param name="showCallStack">Show stack trace.  Default is no.</param>
        /// <param name="messageOrFormat">String or format string</param>
        /// <param name="args">Args for string format</param>
        public void LogException(Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
        }

        /// <summary>
        /// Log an exception with a custom message.
        /// </summary>
        /// <param name="ex">Exception that was raised</param>
        /// <param name="messageOrFormat">String or format string</param>
        /// <param name="args">Args for string format</param>
        public void LogException(Exception ex, string messageOrFormat, params object[] args)
        {
            LogException(Level.Error, ex, false, messageOrFormat, args);
        }

        /// <summary>
        /// Log exception or handled exception at Level.Error
        /// </summary>
        /// <param name="showCallStack">Show stack trace.  Default is no.</param>
        /// <param name="ex">Exception that was raised</param>
        public void LogException(Exception ex, bool showCallStack = false)
        {
            LogException(Level.Error, ex, showCallStack, null);
        }

        // Win32 Error Code, Level, Message string from Errorcode or String.Format string. 
        /// <param name="level">Syslog level</param>
        /// <param name="errorCode">Win32 Error Code</param>
        /// <param name="messageOrFormat">String or format string</param>
        /// <param name="args">Args for string format</param>
        public void LogSysError(Level level, int errorCode, string messageOrFormat, params object[] args)
        {
            if (level == Level.Debug && !DebugLogging) return;
            // This check uses the requested level, before an error code of 0 lowers the severity
            // to Info.
            if (!LogNotFoundWarnings && level >= Level.Warning) return;

            // Win32Exception supplies the system message text for the code.
            var errMsg = new Win32Exception(errorCode);

            var str = new StringBuilder();

            if (!Header.IsEmpty()) { str.AppendFormat("({0}) ", Header); }

            // "X8" pads to eight hex digits, so code 5 is shown as "Code: 0x00000005 - " followed
            // by the system text.
            if (messageOrFormat.IsEmpty()) { str.AppendFormat("Code: 0x{0} - {1}", errorCode.ToString("X8"), errMsg.Message); }

            else
            {
                if (args != null && args.Length > 0) { str.AppendFormat(messageOrFormat, args); }
                else { str.Append(messageOrFormat); }

                str.AppendFormat(" (Code: 0x{0} - {1})", errorCode.ToString("X8"), errMsg.Message);
            }

            // Code 0 means success in Win32, so it is logged at Info whatever level was asked for.
            var logSeverity = (errorCode != 0) ? level : Level.Info;
            Base.SyslogMsg(logSeverity, GetCallingMethodName(), str.ToString());
        }

        /// <summary>
        /// Log errorCode at Level.Error
        /// </summary>
        /// <param name="errorCode">Win32 Error Code</param>
        /// <param name="messageOrFormat">String or format string</param>
        /// <param name="args">Args for string format</param>
        public void LogSysError(int errorCode, string messageOrFormat, params object[] args)
        {
            LogSysError(Level.Error, errorCode, messageOrFormat, args);
        }

        /// <summary>
        /// Log an errorCode
        /// </summary>
        /// <param name="errorCode">Win32 Error Code</param>
        public void LogSysError(int errorCode)
        {
            // With no message, the line is only the code and its system text.
            LogSysError(Level.Error, errorCode, null);
        }
    }
}
