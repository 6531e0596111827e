/*
 * Sends console-side log calls to one shared LogBase tagged "MgrConsole", and tags each one with
 * the Class::Method of the code that called. Each public method first finds that caller name with
 * a stack walk. It then hands level, caller name and text to LogBase.SyslogMsg, or to
 * LogBase.Event for the Windows event log. Debug gating reads the process-wide
 * SyslogClient.DebugLogging flag, so one switch governs this class and Log alike.
 */
using System;
using System.Linq;
using System.Text;
using System.Security;
using System.Diagnostics;
using System.Reflection;

using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Logging
{
    public static class ConsoleLog
    {
        private static LogBase Base = new LogBase(@"MgrConsole");
    
        public static Boolean DebugLogging
        {
            get { return SyslogClient.DebugLogging; }
        }

        public static String Source
        {
            get { return Base.Source; }
            set { Base.Source = value; }
        }

        /// <summary>
        /// Returns "Type::Method" for the first stack frame outside this class, or an empty string
        /// if no frame qualifies or reflection throws. StackTrace(1) drops this method's own frame,
        /// and the type test skips the logging wrappers and overload chains, so LogException(ex)
        /// called from Worker.Run yields "Worker::Run".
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

                        // For a lambda inside Worker.Run the frame's type is nested in Worker, so
                        // the type part reads Worker while the method part is the lambda's own
                        // method name.
                        return String.Format(@"{0}::{1}", result, method.Name);
                    }
                }
            }
            catch {}

            return "";
        }


        /// <summary>
        /// Sent only while debug logging is on, whatever level is passed, so even Level.Error is
        /// dropped here when it is off.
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
        /// Only Debug-level calls are gated. With messageOrFormat "Load {0}", args {"a.xml"} and
        /// showCallStack false, the text becomes "Load a.xml - System.IO.IOException:
        /// &lt;message&gt;". ex is dereferenced outside any try, so a null ex throws.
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

            // The finished string is passed with no args, so braces inside an exception message
            // are appended as they are rather than parsed as format items.
            Base.SyslogMsg(level, GetCallingMethodName(), logInfo.ToString());
        }


        public static void LogException(Level level, Exception ex, Boolean showCallStack = false)
        {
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
        /// Skips syslog and writes to the Windows event log, with the caller's name as the section.
        /// </summary>
        public static void EventLog(EventLogEntryType type, String messageOrFormat, params object[] args)
        {
            Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
        }
    }
}
