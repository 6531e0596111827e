/*
 * Acts as a general logging facade with the same caller tagging as ConsoleLog, writing through its
 * own LogBase, whose source starts empty. Callers pass a level and a message or composite format.
 * The class adds the caller's "Type::Method" and forwards to LogBase.SyslogMsg, or to
 * LogBase.Event for the Windows event log. SetLogLevel and the DebugLogging gate both act on
 * static SyslogClient state that every logger in the process shares. Exceptions and Win32 error
 * codes are turned into finished text here before LogBase sees them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Security;
using System.Diagnostics;
using System.Reflection;

namespace Brimelio.Manager.Logging
{
    public static class Log
    {
        /// <summary>
        /// Built on first use of Log with no source, so messages carry only the log name prefix
        /// until Source is assigned.
        /// </summary>
        private static LogBase Base = new LogBase();

        public static Boolean DebugLogging
        {
            get { return SyslogClient.DebugLogging; }
        }

        public static String Source
        {
            get { return Base.Source; }
            // The field is static, so assigning here changes the prefix for every caller of Log in
            // the process; null or empty clears it.
            set { Base.Source = value; }
        }

        /// <summary>
        /// Writes SyslogClient.DefaultLevel, a static value shared with ConsoleLog and any other
        /// SyslogClient user, not a setting private to Log.
        /// </summary>
        public static void SetLogLevel(Level level)
        {
            SyslogClient.DefaultLevel = level;
        }

        /// <summary>
        /// Walks the stack from its caller and returns "Type::Method" for the first frame outside
        /// Log, or an empty string if none qualifies or reflection throws.
        /// </summary>
        private static String GetCallingMethodName()
        {
            String result = @"";
            try
            {
                Type declaringType = MethodBase.GetCurrentMethod().ReflectedType;

                StackTrace st = new StackTrace(1);

                for (Int32 i = 0; i < st.FrameCount; i++)
                {
                    MethodBase method = st.GetFrame(i).GetMethod();
                    if (method != null && !method.ReflectedType.Equals(declaringType))
                    {
                        // Get declaring type when in anonymous method
                        if (method.ReflectedType.Name.Contains(@"<"))
                            result = method.ReflectedType.DeclaringType.Name;
                        else
                            result = method.ReflectedType.Name;

                        return String.Format(@"{0}::{1}", result, method.Name);
                    }
                }
            }
            catch {}

            return "";
        }


        /// <summary>
        /// Dropped entirely unless DebugLogging is on, even for levels above Debug.
        /// </summary>
        public static void LogDebug(Level level, String messageOrFormat, params object[] args)
        {
            if (!DebugLogging)
                return;

            Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
        }


        public static void LogDebug(String messageOrFormat, params object[] args)
        {
            if (!DebugLogging)
                return;

            Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
        }


        public static void LogMessage(String messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
        }


        public static void LogWarning(String messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
        }


        public static void LogError(String messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
        }


        /// <summary>
        /// Only Debug is gated; other levels are always sent. With showCallStack true, the full
        /// ex.ToString() follows the " - " instead of "Type: Message". ex is dereferenced outside
        /// any try, so a null ex throws.
        /// </summary>
        public static void LogException(Level level, Exception ex, Boolean showCallStack, String messageOrFormat, params object[] args)
        {
            if (level == Level.Debug && !DebugLogging)
                return;

            StringBuilder logInfo = new StringBuilder();

            if (!String.IsNullOrEmpty(messageOrFormat))
            {
                if (args != null && args.Length > 0)
                    logInfo.AppendFormat(messageOrFormat, args);
                else
                    logInfo.Append(messageOrFormat);
                
                logInfo.Append(" - ");
            }

            if (!showCallStack)
                logInfo.AppendFormat(@"{0}: {1}", ex.GetType(), ex.Message);
            else
                logInfo.Append(ex.ToString().Replace("\n", "\r\n"));

            // Passed without args, so braces in exception text are appended literally instead of
            // being parsed again as format items.
            Base.SyslogMsg(level, GetCallingMethodName(), logInfo.ToString());
        }


        public static void LogException(Level level, Exception ex, Boolean showCallStack = false)
        {
            // This null binds to messageOrFormat with an empty args array, so no prefix and no " -
            // " is written.
            LogException(level, ex, showCallStack, null);
        }


        public static void LogException(Exception ex, Boolean showCallStack, String messageOrFormat, params object[] args)
        {
            LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
        }


        public static void LogException(Exception ex, String messageOrFormat, params object[] args)
        {
            LogException(Level.Error, ex, false, messageOrFormat, args);
        }


        public static void LogException(Exception ex, Boolean showCallStack = false)
        {
            LogException(Level.Error, ex, showCallStack, null);
        }


        /// <summary>
        /// Mirrors LogException, but builds a Win32Exception from the code, whose Message is the
        /// system text for that code. For example, "Open failed" gives "Open failed -
        /// System.ComponentModel.Win32Exception: &lt;system text&gt;".
        /// </summary>
        public static void LogWin32Error(Level level, Int32 errorCode, Boolean showCallStack, String messageOrFormat, params object[] args)
        {
            if (level == Level.Debug && !DebugLogging)
                return;

            StringBuilder logInfo = new StringBuilder();

            if (!String.IsNullOrEmpty(messageOrFormat))
            {
                if (args != null && args.Length > 0)
                    logInfo.AppendFormat(messageOrFormat, args);
                else
                    logInfo.Append(messageOrFormat);

                logInfo.Append(" - ");
            }

            // Create Win32 exception
            Win32Exception win32Ex = new Win32Exception(errorCode);

            // A newly constructed Win32Exception has no stack trace of its own, so when one is
            // requested it is captured here. StackTrace(1, true) skips this method's frame and
            // asks for file and line data where symbols allow.
            if (!showCallStack)
                logInfo.AppendFormat(@"{0}: {1}", win32Ex.GetType(), win32Ex.Message);
            else
                logInfo.Append((win32Ex.ToString() + Environment.NewLine + new StackTrace(1, true).ToString()).Replace("\n", "\r\n"));

            Base.SyslogMsg(level, GetCallingMethodName(), logInfo.ToString());
        }


        public static void LogWin32Error(Level level, Int32 errorCode, Boolean showCallStack = false)
        {
            LogWin32Error(level, errorCode, showCallStack, null);
        }

        public static void LogWin32Error(Int32 errorCode, Boolean showCallStack, String messageOrFormat, params object[] args)
        {
            LogWin32Error(Level.Error, errorCode, showCallStack, messageOrFormat, args);
        }


        public static void LogWin32Error(Int32 errorCode, String messageOrFormat, params object[] args)
        {
            LogWin32Error(Level.Error, errorCode, false, messageOrFormat, args);
        }


        public static void LogWin32Error(Int32 errorCode, Boolean showCallStack = false)
        {
            LogWin32Error(Level.Error, errorCode, showCallStack, null);
        }


        /// <summary>
        /// Goes to the Windows event log through LogBase.Event rather than syslog, with the
        /// caller's Type::Method as the section.
        /// </summary>
        public static void EventLog(EventLogEntryType type, String messageOrFormat, params object[] args)
        {
            Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
        }
    }
}
