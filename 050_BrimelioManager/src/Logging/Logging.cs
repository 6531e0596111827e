using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Brimelio.Manager.Logging
{
    /// <summary>
    /// Shared back end for the static log classes. It sends syslog text over UDP to the loopback
    /// address and writes entries to the Application event log under Source.
    /// </summary>
    public class LogBase
    {
        /// <summary>
        /// Never null. The Source setter turns a null or blank value into an empty string.
        /// </summary>
        private string source = "";

        public string Source
        {
            get { return source; }
            set
            {
                source = ((!string.IsNullOrWhiteSpace(value)) ? value : "");
            }
        }

        /// <summary>
        /// True only when the logging level read from the registry is Debug.
        /// </summary>
        public static Boolean DebugLogging
        {
            get
            {
                return SyslogClient.DebugLogging;
            }
        }

        private SyslogClient logClient = null;

        /// <summary>
        /// If the syslog socket cannot be created, logClient stays null, SyslogMsg does nothing
        /// after that, and the failure goes only to the event log.
        /// </summary>
        public LogBase()
        {
            try
            {
                // Create console syslog client

                logClient = new SyslogClient(IPAddress.Loopback);
            }
            catch (Exception ex)
            {
                // Source is still empty at this point, even when the one-argument constructor is
                // used, because that constructor sets the source only after this one returns.
                Event(EventLogEntryType.Error, "Log", ex.Message);
            }
        }

        /// <summary>
        /// Sets the field directly instead of the property, so a blank name is kept as it is.
        /// </summary>
        public LogBase(string source)
            : this()
        {
            this.source = source;
        }

        /// <summary>
        /// Writes one entry to the Application event log. The text is Source, then "[section] ",
        /// then the message, with no separator after Source. Example: Source "MgrServer", section
        /// "A::B" and message "x" give "MgrServer[A::B] x". Any failure is swallowed, so logging
        /// never throws to the caller.
        /// </summary>
        public void Event(EventLogEntryType type, string section, string messageOrFormat, params object[] args)
        {
            StringBuilder sbMsg = new StringBuilder(Source);
            string sSource = Source;

            try
            {
                // Creating an event source needs administrative rights. Without them the exception
                // is swallowed and nothing is written.
                if (!string.IsNullOrWhiteSpace(sSource) && !EventLog.SourceExists(sSource))
                    EventLog.CreateEventSource(sSource, "Application");

                if (!string.IsNullOrWhiteSpace(section))
                    sbMsg.AppendFormat("[{0}] ", section);

                // The text is treated as a format string only when args are given, so literal
                // braces in a plain message do not throw.
                if (args != null && args.Length > 0)
                    sbMsg.AppendFormat(messageOrFormat, args);
                else
                    sbMsg.Append(messageOrFormat);

                EventLog.WriteEntry(sSource, sbMsg.ToString(), type);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds "Source [section] : message" and sends it as one datagram. Failures are
        /// swallowed.
        /// </summary>
        public void SyslogMsg(Level level, string section, string messageOrFormat, params object[] args)
        {
            if (logClient == null)
                return;

            StringBuilder sbMsg = new StringBuilder();

            try
            {
                if (!string.IsNullOrWhiteSpace(Source))
                    sbMsg.AppendFormat("{0} ", source.Trim());

                if (!string.IsNullOrWhiteSpace(section))
                    sbMsg.AppendFormat("[{0}] : ", section.Trim());

                if (args != null && args.Length > 0)
                    sbMsg.AppendFormat(messageOrFormat, args);
                else
                    sbMsg.Append(messageOrFormat);

                // Bare line feeds become CRLF, so multi-line text such as stack traces keeps its
                // breaks on a Windows reader. Existing CRLF pairs become CR CR LF.
                logClient.SendMsg(Facility.Local0, level, sbMsg.ToString().Replace("\n", "\r\n"));
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Static front end with no source set. Each call tags its message with the Class::Method name
    /// of the caller.
    /// </summary>
    public static class Log
    {
        public static Boolean DebugLogging
        {
            get
            {
                return SyslogClient.DebugLogging;
            }
        }

        /// <summary>
        /// Created in the type initializer, so the first Log call opens the syslog socket.
        /// </summary>
        static LogBase Base = new LogBase();

        /// <summary>
        /// source to use for all console logging
        /// </summary>

        public static String Source
        {
            get { return Base.Source; }
            set { Base.Source = value; }
        }

        /// <summary>
        /// helper method to determine the class and method
        /// name from be used in a log entry. This function
        /// uses reflection and stack introspection to walk
        /// up the calling stack from this method looking for
        /// the first method that isn't from this class.
        /// </summary>

        static string GetCallingMethodName()
        {
            // Frames of this class itself are skipped. Frames of compiler-generated nested types,
            // whose names contain '<', are reported under their declaring type. If no frame
            // qualifies or an error occurs, the section is empty.
            string className = "";
            try
            {
                // load the current type name and method name from the reflection data
                Type currentType = System.Reflection.MethodBase.GetCurrentMethod().ReflectedType;

                // introspect on the stack from the beginning until we find a
                // method that isn't from this class (it may reside outside this module)
                StackTrace stackTrace = new StackTrace(1);
                for (int stackFrame = 0; stackFrame < stackTrace.FrameCount; ++stackFrame)
                {
                    // get the reflection data about this stack method
                    MethodBase stackMethod = stackTrace.GetFrame(stackFrame).GetMethod();
                    if (stackMethod != null && !stackMethod.ReflectedType.Equals(currentType))
                    {
                        // Gets the Class details from Reflection Object

                        // use safe values incase we have some complex get/set property names
                        if (stackMethod.ReflectedType.Name.Contains("<"))
                            className = stackMethod.ReflectedType.DeclaringType.Name;
                        else
                            className = stackMethod.ReflectedType.Name;

                        // return the formatted class.method name
                        return String.Format("{0}::{1}", className, stackMethod.Name);
                    }
                }
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Dropped entirely unless the registry level is Debug, whatever level is passed in.
        /// </summary>
        public static void LogDebug(Level level, String messageOrFormat, params Object[] args)
        {
            if (!DebugLogging)
                return;

            Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogDebug(String messageOrFormat, params Object[] args)
        {
            if (!DebugLogging)
                return;

            Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogMessage(String messageOrFormat, params Object[] args)
        {
            Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogWarning(String messageOrFormat, params Object[] args)
        {
            Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogError(String messageOrFormat, params Object[] args)
        {
            Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Debug-level exceptions are dropped unless debug logging is on. Other levels still go
        /// through the registry threshold in SyslogClient.SendMsg. Without a call stack, only the
        /// type and message are logged. With a call stack, the full ToString is logged with CRLF
        /// line breaks.
        /// </summary>
        public static void LogException(Level level, Exception ex, Boolean showCallStack, String messageOrFormat, params Object[] args)
        {
            if (level == Level.Debug && !DebugLogging)
                return;

            StringBuilder builder = new StringBuilder();

            // The " - " separator is added only when there is a caller message to separate.
            if (!string.IsNullOrWhiteSpace(messageOrFormat))
            {
                if (args != null && args.Length > 0)
                    builder.AppendFormat(messageOrFormat, args);
                else
                    builder.Append(messageOrFormat);

                builder.Append(" - ");
            }

            if (!showCallStack)
                builder.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
            else
                builder.Append(ex.ToString().Replace("\n", "\r\n"));

            Base.SyslogMsg(level, GetCallingMethodName(), builder.ToString());
        }

        public static void LogException(Level level, Exception ex, Boolean showCallStack = false)
        {
            LogException(level, ex, showCallStack, null);
        }

        public static void LogException(Exception ex, Boolean showCallStack, String messageOrFormat, params Object[] args)
        {
            LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
        }

        public static void LogException(Exception ex, String messageOrFormat, params Object[] args)
        {
            LogException(Level.Error, ex, false, messageOrFormat, args);
        }

        public static void LogException(Exception ex, Boolean showCallStack = false)
        {
            LogException(Level.Error, ex, showCallStack, null);
        }

        /// <summary>
        /// Same layout as LogException. The text comes from Win32Exception, which looks up the
        /// system message for errorCode.
        /// </summary>
        public static void LogWin32Error(Level level, int errorCode, Boolean showCallStack, String messageOrFormat, params Object[] args)
        {
            if (level == Level.Debug && !DebugLogging)
                return;

            StringBuilder builder = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(messageOrFormat))
            {
                if (args != null && args.Length > 0)
                    builder.AppendFormat(messageOrFormat, args);
                else
                    builder.Append(messageOrFormat);

                builder.Append(" - ");
            }

            Win32Exception ex = new Win32Exception(errorCode);

            if (!showCallStack)
                builder.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
            else
                builder.Append((ex.ToString() + Environment.NewLine + new StackTrace(1, true).ToString()).Replace("\n", "\r\n"));

            Base.SyslogMsg(level, GetCallingMethodName(), builder.ToString());
        }

        public static void LogWin32Error(Level level, int errorCode, Boolean showCallStack = false)
        {
            LogWin32Error(level, errorCode, showCallStack, null);
        }

        public static void LogWin32Error(int errorCode, Boolean showCallStack, String messageOrFormat, params Object[] args)
        {
            LogWin32Error(Level.Error, errorCode, showCallStack, messageOrFormat, args);
        }

        public static void LogWin32Error(int errorCode, String messageOrFormat, params Object[] args)
        {
            LogWin32Error(Level.Error, errorCode, false, messageOrFormat, args);
        }

        public static void LogWin32Error(int errorCode, Boolean showCallStack = false)
        {
            LogWin32Error(Level.Error, errorCode, showCallStack, null);
        }

        /// <summary>
        /// Goes to the Windows event log instead of syslog. Because Source is empty here, no event
        /// source is registered.
        /// </summary>
        public static void EventLog(System.Diagnostics.EventLogEntryType type, string messageOrFormat, params object[] args)
        {
            Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
        }
    }

    /// <summary>
    /// Same as Log, but the source is fixed at "MgrConsole".
    /// </summary>
    public static class ConsoleLog
    {
        public static Boolean DebugLogging
        {
            get
            {
                return SyslogClient.DebugLogging;
            }
        }

        /// <summary>
        /// The constructor order means that a socket failure here is logged with an empty source.
        /// </summary>
        static LogBase Base = new LogBase("MgrConsole");

        /// <summary>
        /// source to use for all console logging
        /// </summary>

        public static String Source
        {
            get { return Base.Source; }
            set { Base.Source = value; }
        }

        /// <summary>
        /// helper method to determine the class and method
        /// name from be used in a log entry. This function
        /// uses reflection and stack introspection to walk
        /// up the calling stack from this method looking for
        /// the first method that isn't from this class.
        /// </summary>

        static string GetCallingMethodName()
        {
            string className = "";
            try
            {
                // load the current type name and method name from the reflection data
                Type currentType = System.Reflection.MethodBase.GetCurrentMethod().ReflectedType;

                // introspect on the stack from the beginning until we find a
                // method that isn't from this class (it may reside outside this module)
                StackTrace stackTrace = new StackTrace(1);
                for (int stackFrame = 0; stackFrame < stackTrace.FrameCount; ++stackFrame)
                {
                    // get the reflection data about this stack method
                    MethodBase stackMethod = stackTrace.GetFrame(stackFrame).GetMethod();
                    if (stackMethod != null && !stackMethod.ReflectedType.Equals(currentType))
                    {
                        // Gets the Class details from Reflection Object

                        // use safe values incase we have some complex get/set property names
                        if (stackMethod.ReflectedType.Name.Contains("<"))
                            className = stackMethod.ReflectedType.DeclaringType.Name;
                        else
                            className = stackMethod.ReflectedType.Name;

                        // return the formatted class.method name
                        return String.Format("{0}::{1}", className, stackMethod.Name);
                    }
                }
            }
            catch
            {
            }

            return "";
        }

        public static void LogDebug(Level level, String messageOrFormat, params Object[] args)
        {
            if (!DebugLogging)
                return;

            Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogDebug(String messageOrFormat, params Object[] args)
        {
            if (!DebugLogging)
                return;

            Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogMessage(String messageOrFormat, params Object[] args)
        {
            Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogWarning(String messageOrFormat, params Object[] args)
        {
            Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogError(String messageOrFormat, params Object[] args)
        {
            Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogException(Level level, Exception ex, Boolean showCallStack, String messageOrFormat, params Object[] args)
        {
            if (level == Level.Debug && !DebugLogging)
                return;

            StringBuilder builder = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(messageOrFormat))
            {
                if (args != null && args.Length > 0)
                    builder.AppendFormat(messageOrFormat, args);
                else
                    builder.Append(messageOrFormat);

                builder.Append(" - ");
            }

            if (!showCallStack)
                builder.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
            else
                builder.Append(ex.ToString().Replace("\n", "\r\n"));

            Base.SyslogMsg(level, GetCallingMethodName(), builder.ToString());
        }

        public static void LogException(Level level, Exception ex, Boolean showCallStack = false)
        {
            LogException(level, ex, showCallStack, null);
        }

        public static void LogException(Exception ex, Boolean showCallStack, String messageOrFormat, params Object[] args)
        {
            LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
        }

        public static void LogException(Exception ex, String messageOrFormat, params Object[] args)
        {
            LogException(Level.Error, ex, false, messageOrFormat, args);
        }

        public static void LogException(Exception ex, Boolean showCallStack = false)
        {
            LogException(Level.Error, ex, showCallStack, null);
        }

        public static void EventLog(System.Diagnostics.EventLogEntryType type, string messageOrFormat, params object[] args)
        {
            Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
        }
    }

    /// <summary>
    /// Same as Log, but the source is fixed at "MgrServer".
    /// </summary>
    public static class ServerLog
    {
        public static Boolean DebugLogging
        {
            get
            {
                return SyslogClient.DebugLogging;
            }
        }

        static LogBase Base = new LogBase("MgrServer");

        /// <summary>
        /// source to use for all console logging
        /// </summary>

        public static String Source
        {
            get { return Base.Source; }
            set { Base.Source = value; }
        }

        /// <summary>
        /// helper method to determine the class and method
        /// name from be used in a log entry. This function
        /// uses reflection and stack introspection to walk
        /// up the calling stack from this method looking for
        /// the first method that isn't from this class.
        /// </summary>

        static string GetCallingMethodName()
        {
            string className = "";
            try
            {
                // load the current type name and method name from the reflection data
                Type currentType = System.Reflection.MethodBase.GetCurrentMethod().ReflectedType;

                // introspect on the stack from the beginning until we find a
                // method that isn't from this class (it may reside outside this module)
                StackTrace stackTrace = new StackTrace(1);
                for (int stackFrame = 0; stackFrame < stackTrace.FrameCount; ++stackFrame)
                {
                    // get the reflection data about this stack method
                    MethodBase stackMethod = stackTrace.GetFrame(stackFrame).GetMethod();
                    // This copy also skips frames that have no ReflectedType, such as dynamic
                    // methods, before comparing types.
                    if (stackMethod != null && stackMethod.ReflectedType != null && !stackMethod.ReflectedType.Equals(currentType))
                    {
                        // Gets the Class details from Reflection Object

                        // use safe values incase we have some complex get/set property names
                        if (stackMethod.ReflectedType.Name.Contains("<"))
                            className = stackMethod.ReflectedType.DeclaringType.Name;
                        else
                            className = stackMethod.ReflectedType.Name;

                        // return the formatted class.method name
                        return String.Format("{0}::{1}", className, stackMethod.Name);
                    }
                }
            }
            catch
            {
            }

            return "";
        }

        public static void LogDebug(Level level, String messageOrFormat, params Object[] args)
        {
            if (!DebugLogging)
                return;

            Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogDebug(String messageOrFormat, params Object[] args)
        {
            if (!DebugLogging)
                return;

            Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogMessage(String messageOrFormat, params Object[] args)
        {
            Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogWarning(String messageOrFormat, params Object[] args)
        {
            Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogError(String messageOrFormat, params Object[] args)
        {
            Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogException(Level level, Exception ex, Boolean showCallStack, String messageOrFormat, params Object[] args)
        {
            if (level == Level.Debug && !DebugLogging)
                return;

            StringBuilder builder = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(messageOrFormat))
            {
                if (args != null && args.Length > 0)
                    builder.AppendFormat(messageOrFormat, args);
                else
                    builder.Append(messageOrFormat);

                builder.Append(" - ");
            }

            if (!showCallStack)
                builder.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
            else
                builder.Append(ex.ToString().Replace("\n", "\r\n"));

            Base.SyslogMsg(level, GetCallingMethodName(), builder.ToString());
        }

        public static void LogException(Level level, Exception ex, Boolean showCallStack = false)
        {
            LogException(level, ex, showCallStack, null);
        }

        public static void LogException(Exception ex, Boolean showCallStack, String messageOrFormat, params Object[] args)
        {
            LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
        }

        public static void LogException(Exception ex, String messageOrFormat, params Object[] args)
        {
            LogException(Level.Error, ex, false, messageOrFormat, args);
        }

        public static void LogException(Exception ex, Boolean showCallStack = false)
        {
            LogException(Level.Error, ex, showCallStack, null);
        }

        public static void EventLog(System.Diagnostics.EventLogEntryType type, string messageOrFormat, params object[] args)
        {
            Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
        }
    }

    /// <summary>
    /// Same as Log, but the source is fixed at "BootServer".
    /// </summary>
    public static class BootServerLog
    {
        public static Boolean DebugLogging
        {
            get
            {
                return SyslogClient.DebugLogging;
            }
        }

        static LogBase Base = new LogBase("BootServer");

        /// <summary>
        /// source to use for all console logging
        /// </summary>

        public static String Source
        {
            get { return Base.Source; }
            set { Base.Source = value; }
        }

        /// <summary>
        /// helper method to determine the class and method
        /// name from be used in a log entry. This function
        /// uses reflection and stack introspection to walk
        /// up the calling stack from this method looking for
        /// the first method that isn't from this class.
        /// </summary>

        static string GetCallingMethodName()
        {
            string className = "";
            try
            {
                // load the current type name and method name from the reflection data
                Type currentType = System.Reflection.MethodBase.GetCurrentMethod().ReflectedType;

                // introspect on the stack from the beginning until we find a
                // method that isn't from this class (it may reside outside this module)
                StackTrace stackTrace = new StackTrace(1);
                for (int stackFrame = 0; stackFrame < stackTrace.FrameCount; ++stackFrame)
                {
                    // get the reflection data about this stack method
                    MethodBase stackMethod = stackTrace.GetFrame(stackFrame).GetMethod();
                    if (stackMethod != null && !stackMethod.ReflectedType.Equals(currentType))
                    {
                        // Gets the Class details from Reflection Object

                        // use safe values incase we have some complex get/set property names
                        if (stackMethod.ReflectedType.Name.Contains("<"))
                            className = stackMethod.ReflectedType.DeclaringType.Name;
                        else
                            className = stackMethod.ReflectedType.Name;

                        // return the formatted class.method name
                        return String.Format("{0}::{1}", className, stackMethod.Name);
                    }
                }
            }
            catch
            {
            }

            return "";
        }

        public static void LogDebug(Level level, String messageOrFormat, params Object[] args)
        {
            if (!DebugLogging)
                return;

            Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogDebug(String messageOrFormat, params Object[] args)
        {
            if (!DebugLogging)
                return;

            Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogMessage(String messageOrFormat, params Object[] args)
        {
            Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogWarning(String messageOrFormat, params Object[] args)
        {
            Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogError(String messageOrFormat, params Object[] args)
        {
            Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
        }

        public static void LogException(Level level, Exception ex, Boolean showCallStack, String messageOrFormat, params Object[] args)
        {
            if (level == Level.Debug && !DebugLogging)
                return;

            StringBuilder builder = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(messageOrFormat))
            {
                if (args != null && args.Length > 0)
                    builder.AppendFormat(messageOrFormat, args);
                else
                    builder.Append(messageOrFormat);

                builder.Append(" - ");
            }

            if (!showCallStack)
                builder.AppendFormat("{0}: {1}", ex.GetType(), ex.Message);
            else
                builder.Append(ex.ToString().Replace("\n", "\r\n"));

            Base.SyslogMsg(level, GetCallingMethodName(), builder.ToString());
        }

        public static void LogException(Level level, Exception ex, Boolean showCallStack = false)
        {
            LogException(level, ex, showCallStack, null);
        }

        public static void LogException(Exception ex, Boolean showCallStack, String messageOrFormat, params Object[] args)
        {
            LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
        }

        public static void LogException(Exception ex, String messageOrFormat, params Object[] args)
        {
            LogException(Level.Error, ex, false, messageOrFormat, args);
        }

        public static void LogException(Exception ex, Boolean showCallStack = false)
        {
            LogException(Level.Error, ex, showCallStack, null);
        }

        public static void EventLog(System.Diagnostics.EventLogEntryType type, string messageOrFormat, params object[] args)
        {
            Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
        }
    }
}
