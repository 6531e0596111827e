/*
 * Formats log lines and sends them on, tagging each line with the class and method that called the
 * logger. ServerLog and BootServerLog are static front ends that differ only in the argument given
 * to their LogBase. XtcRemotingLog works per instance: it adds a header prefix to each message and
 * can report Win32 error codes. All three pass a level, the caller's name and the text to a static
 * LogBase. All three read their debug switch from SyslogClient.DefaultLevel, so that one static
 * field turns debug output on or off everywhere. SyslogClient separately writes timestamped ASCII
 * datagrams to UDP port 514 of one host.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;

namespace Brimelio.Manager.Logging
{
    public static class ServerLog
    {
        /// <summary>
        /// True only when SyslogClient.DefaultLevel is Level.Debug. When it is false, LogDebug and
        /// any Debug-level LogException return before the stack walk for the caller's name is done.
        /// </summary>
        public static bool DebugLogging { get { return SyslogClient.DebugLogging; } }
        /// <summary>
        /// Reads and writes the one static LogBase, so a value set here applies to every later
        /// ServerLog call in the process.
        /// </summary>
        public static string Source
        {
            get { return Base.Source; }
            set
            {
                Base.Source = value;
            }
        }

        // Gets the calling method name preceeded by its class name
        private static string GetCallingMethodName()
        {
            string className = "";
            try
            {
                // The logger's own type. Frames from any of its methods are skipped, including the
                // chain of LogException overloads, so the first frame outside the class is the one
                // reported.
                Type currType = MethodBase.GetCurrentMethod().ReflectedType;
                // Skipping one frame drops this method's own frame, so the walk starts at the
                // public log method.
                StackTrace sTrace = new StackTrace(1);
                for (int frameIndex = 0; frameIndex < sTrace.FrameCount; frameIndex++)
                {
                    MethodBase callingMethod = sTrace.GetFrame(frameIndex).GetMethod();
                    // Frames whose method is null are passed over. Example: MyService.Start calls
                    // LogException(ex), which calls the five-argument LogException, which calls
                    // here. Both LogException frames have ServerLog as their reflected type, so
                    // the result is 'MyService::Start'.
                    if ((callingMethod != null) && (!callingMethod.ReflectedType.Equals(currType)))
                    {
                        // Nested helper types that hold lambdas or iterator bodies have names
                        // containing '<'. For those, the declaring type's name is used instead, so
                        // the log shows the class the call was written in.
                        if (callingMethod.ReflectedType.Name.Contains("<"))
                            className = callingMethod.ReflectedType.DeclaringType.Name;
                        else className = callingMethod.ReflectedType.Name;

                        return string.Format("{0}::{1}", className, callingMethod.Name);
                    }
                }
            }
            catch { }
            // Reached when an exception occurs or when every frame belongs to this class. The
            // empty caller name is still passed on to LogBase.
            return "";
        }

        /// <summary>
        /// The caller chooses the level here, but the message is still dropped unless debug logging
        /// is on, whatever level was passed.
        /// </summary>
        public static void LogDebug(Level level, string messageOrFormat, params object[] args)
        {
            if (!DebugLogging) return;
            Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
        }
        public static void LogDebug(string messageOrFormat, params object[] args)
        {
            if (!DebugLogging) return;
            Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
        }
        /// <summary>
        /// Info, Warning and Error messages are passed on with no check in this class; only the
        /// Debug paths consult DebugLogging.
        /// </summary>
        public static void LogMessage(string messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
        }
        public static void LogWarning(string messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
        }
        public static void LogError(string messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
        }
        /// <summary>
        /// Builds 'message - Type: Message', or with showCallStack 'message - ' followed by
        /// ex.ToString(). Example: message 'Load {0}' with args ['cfg'] and an IOException whose
        /// message is 'Denied' gives 'Load cfg - System.IO.IOException: Denied'. ex must not be
        /// null, since both branches dereference it.
        /// </summary>
        public static void LogException(Level level, Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            // Only Debug-level exceptions are gated by the debug switch; every other level is
            // always formatted and sent.
            if ((level == Level.Debug) && (!DebugLogging)) return;
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(messageOrFormat))
            {
                // Without args the text is appended literally, so braces in a plain message cannot
                // cause a FormatException. With args, braces that do not match a placeholder make
                // AppendFormat throw.
                if ((args != null) && (args.Length > 0))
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
        /// Passes a null message, so the output is only the exception part, with no ' - '
        /// separator.
        /// </summary>
        public static void LogException(Level level, Exception ex, bool showCallStack = false)
        {
            ServerLog.LogException(level, ex, showCallStack, null);
        }

        public static void LogException(Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            ServerLog.LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
        }

        /// <summary>
        /// Always logs at Error level and without the call stack; only the message text is chosen
        /// by the caller.
        /// </summary>
        public static void LogException(Exception ex, string messageOrFormat, params object[] args)
        {
            ServerLog.LogException(Level.Error, ex, false, messageOrFormat, args);
        }

        public static void LogException(Exception ex, bool showCallStack = false)
        {
            ServerLog.LogException(Level.Error, ex, showCallStack, null);
        }

        /// <summary>
        /// Goes to LogBase.Event with an EventLogEntryType instead of a syslog Level. It is not
        /// gated by the debug switch and is still tagged with the calling method.
        /// </summary>
        public static void EventLog(EventLogEntryType type, string messageOrFormat, params object[] args) 
        {
            Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Static instance shared by all ServerLog calls. Its constructor argument is the only
        /// difference from BootServerLog.
        /// </summary>
        static LogBase Base = new LogBase("MgrServer");
    }

    /// <summary>
    /// Behaves line for line like ServerLog but has its own static LogBase, created with
    /// 'BootServer'. Setting Source here therefore does not change ServerLog's source.
    /// </summary>
    public static class BootServerLog
    {
        public static bool DebugLogging { get { return SyslogClient.DebugLogging; } }
        public static string Source
        {
            get { return Base.Source; }
            set
            {
                Base.Source = value;
            }
        }

        // Gets the calling method name preceeded by its class name
        private static string GetCallingMethodName()
        {
            string className = "";
            try
            {
                // currType is BootServerLog here, so a call that passes through ServerLog frames
                // is reported as coming from ServerLog.
                Type currType = MethodBase.GetCurrentMethod().ReflectedType;
                StackTrace sTrace = new StackTrace(1);
                for (int frameIndex = 0; frameIndex < sTrace.FrameCount; frameIndex++)
                {
                    MethodBase callingMethod = sTrace.GetFrame(frameIndex).GetMethod();
                    if ((callingMethod != null) && (!callingMethod.ReflectedType.Equals(currType)))
                    {
                        if (callingMethod.ReflectedType.Name.Contains("<"))
                            className = callingMethod.ReflectedType.DeclaringType.Name;
                        else className = callingMethod.ReflectedType.Name;

                        return string.Format("{0}::{1}", className, callingMethod.Name);
                    }
                }
            }
            catch { }
            return "";
        }

        public static void LogDebug(Level level, string messageOrFormat, params object[] args)
        {
            if (!DebugLogging) return;
            Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
        }
        public static void LogDebug(string messageOrFormat, params object[] args)
        {
            if (!DebugLogging) return;
            Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
        }
        public static void LogMessage(string messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
        }
        public static void LogWarning(string messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
        }
        public static void LogError(string messageOrFormat, params object[] args)
        {
            Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
        }
        public static void LogException(Level level, Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            if ((level == Level.Debug) && (!DebugLogging)) return;
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(messageOrFormat))
            {
                if ((args != null) && (args.Length > 0))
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

        public static void LogException(Level level, Exception ex, bool showCallStack = false)
        {
            BootServerLog.LogException(level, ex, showCallStack, null);
        }

        public static void LogException(Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            BootServerLog.LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
        }

        public static void LogException(Exception ex, string messageOrFormat, params object[] args)
        {
            BootServerLog.LogException(Level.Error, ex, false, messageOrFormat, args);
        }

        public static void LogException(Exception ex, bool showCallStack = false)
        {
            BootServerLog.LogException(Level.Error, ex, showCallStack, null);
        }

        public static void EventLog(EventLogEntryType type, string messageOrFormat, params object[] args)
        {
            Base.Event(type, GetCallingMethodName(), messageOrFormat, args);
        }

        /// <summary>
        /// Separate from ServerLog's instance; the only difference between the two is the
        /// constructor argument.
        /// </summary>
        static LogBase Base = new LogBase("BootServer");
    }

    /// <summary>
    /// Each instance carries its own header and LogNotFoundWarnings flag, while the LogBase it
    /// writes through is static and shared by all instances.
    /// </summary>
    public class XtcRemotingLog
    {
        public static bool DebugLogging { get { return SyslogClient.DebugLogging; } }
        public string Header
        {
            // Reads are trimmed while the stored text is kept as set. A null value becomes empty,
            // and a header of only spaces reads as empty, so no '() ' prefix is added for it.
            get { return header.Trim(); }
            set 
            {
                header = (!string.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// When false, which is the default, LogSysError drops messages whose level's numeric value
        /// is at or above Level.Warning's. The other log methods do not look at this flag.
        /// </summary>
        public bool LogNotFoundWarnings { get; set; }

        private string header = "";

        public XtcRemotingLog(string header)
        {
            this.Header = header;
        }

        // Gets the calling method name preceeded by its class name
        private string GetCallingMethodName()
        {
            // Captures the text between the first '<' and '>' of a method name. A lambda body name
            // such as '<Connect>b__3_0' is reported as 'Connect'. A new Regex object is built on
            // every call.
            System.Text.RegularExpressions.Regex rxLambda = new System.Text.RegularExpressions.Regex(@"\<([^\<\>]+)\>.*");
            string className = "";
            string methodName = "";
            try
            {
                Type currType = MethodBase.GetCurrentMethod().ReflectedType;
                StackTrace sTrace = new StackTrace();
                // The full trace has this method at index 0, so starting at 1 skips it, the same
                // effect as StackTrace(1) in the static loggers.
                for (int frameIndex = 1; frameIndex < sTrace.FrameCount; frameIndex++)
                {
                    MethodBase callingMethod = sTrace.GetFrame(frameIndex).GetMethod();
                    if ((callingMethod != null) && (!callingMethod.ReflectedType.Equals(currType)))
                    {
                        if (callingMethod.ReflectedType.Name.Contains("<"))
                            className = callingMethod.ReflectedType.DeclaringType.Name;
                        else className = callingMethod.ReflectedType.Name;

                        // Names without angle brackets fail the match and are used unchanged.
                        System.Text.RegularExpressions.Match mLambda = rxLambda.Match(callingMethod.Name);
                        if (mLambda.Success)
                            methodName = mLambda.Groups[1].Value;
                        else
                            methodName = callingMethod.Name;

                        return string.Format("{0}::{1}", className, methodName);
                    }
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// The '(header) ' prefix is joined onto the format string itself, so the args still fill
        /// the caller's placeholders. Example: header 'Conn7' and 'Opened {0}' become '(Conn7)
        /// Opened {0}'.
        /// </summary>
        public void LogMessage(Level level, string messageOrFormat, params object[] args)
        {
            if (string.IsNullOrEmpty(this.Header))
                Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
            else Base.SyslogMsg(level, GetCallingMethodName(), string.Format("({0}) ", this.Header) + messageOrFormat, args);
        }
        /// <summary>
        /// The level is the caller's choice, but nothing is sent unless debug logging is on.
        /// </summary>
        public void LogDebug(Level level, string messageOrFormat, params object[] args)
        {
            if (!DebugLogging) return;
            if (string.IsNullOrEmpty(this.Header))
                Base.SyslogMsg(level, GetCallingMethodName(), messageOrFormat, args);
            else Base.SyslogMsg(level, GetCallingMethodName(), string.Format("({0}) ", this.Header) + messageOrFormat, args);
        }
        public void LogDebug(string messageOrFormat, params object[] args)
        {
            if (!DebugLogging) return;
            if (string.IsNullOrEmpty(this.Header))
                Base.SyslogMsg(Level.Debug, GetCallingMethodName(), messageOrFormat, args);
            else Base.SyslogMsg(Level.Debug, GetCallingMethodName(), string.Format("({0}) ", this.Header) + messageOrFormat, args);
        }
        public void LogInfo(string messageOrFormat, params object[] args)
        {
            if (string.IsNullOrEmpty(this.Header))
                Base.SyslogMsg(Level.Info, GetCallingMethodName(), messageOrFormat, args);
            else Base.SyslogMsg(Level.Info, GetCallingMethodName(), string.Format("({0}) ", this.Header) + messageOrFormat, args);
        }
        public void LogWarning(string messageOrFormat, params object[] args)
        {
            if (string.IsNullOrEmpty(this.Header))
                Base.SyslogMsg(Level.Warning, GetCallingMethodName(), messageOrFormat, args);
            else Base.SyslogMsg(Level.Warning, GetCallingMethodName(), string.Format("({0}) ", this.Header) + messageOrFormat, args);
        }
        public void LogError(string messageOrFormat, params object[] args)
        {
            if (string.IsNullOrEmpty(this.Header))
                Base.SyslogMsg(Level.Error, GetCallingMethodName(), messageOrFormat, args);
            else Base.SyslogMsg(Level.Error, GetCallingMethodName(), string.Format("({0}) ", this.Header) + messageOrFormat, args);
        }
        /// <summary>
        /// Same layout as ServerLog.LogException, with the '(header) ' prefix placed first.
        /// Example: '(Conn7) Send failed - System.TimeoutException: ...'.
        /// </summary>
        public void LogException(Level level, Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            if ((level == Level.Debug) && (!DebugLogging)) return;
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(this.Header))
                sb.AppendFormat("({0}) ", this.Header);

            if (!string.IsNullOrEmpty(messageOrFormat))
            {
                if ((args != null) && (args.Length > 0))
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
        public void LogException(Level level, Exception ex, bool showCallStack = false)
        {
            this.LogException(level, ex, showCallStack, null);
        }

        public void LogException(Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            this.LogException(Level.Error, ex, showCallStack, messageOrFormat, args);
        }

        public void LogException(Exception ex, string messageOrFormat, params object[] args)
        {
            this.LogException(Level.Error, ex, false, messageOrFormat, args);
        }

        public void LogException(Exception ex, bool showCallStack = false)
        {
            this.LogException(Level.Error, ex, showCallStack, null);
        }

        /// <summary>
        /// Reports a Win32 error code together with the system's text for it. The filters run in a
        /// fixed order: the debug switch for Debug level, then the LogNotFoundWarnings gate. Only
        /// after both is a zero code switched to Info, so a zero code at a filtered level is still
        /// dropped.
        /// </summary>
        public void LogSysError(Level level, int errorCode, string messageOrFormat, params object[] args)
        {
            if ((level == Level.Debug) && (!DebugLogging)) return;

            // Compares the enum's numeric values, so which levels are suppressed depends on how
            // Level is numbered. The overloads without a level pass Level.Error.
            if ((!this.LogNotFoundWarnings) && ((int)level >= (int)Level.Warning))
                return;

            // Built only to read Message, which holds the system's text for the code.
            var wex = new Win32Exception(errorCode);
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(this.Header))
                sb.AppendFormat("({0}) ", this.Header);

            if (!string.IsNullOrEmpty(messageOrFormat))
            {
                if ((args != null) && (args.Length > 0))
                    sb.AppendFormat(messageOrFormat, args);
                else
                    sb.Append(messageOrFormat);
                // X8 pads the code to eight hex digits. Code 5 gives ' (Code: 0x00000005 - ' plus
                // the system text and ')'. A negative code prints its two's complement, for
                // example -1 as 0xFFFFFFFF.
                sb.AppendFormat(" (Code: 0x{0} - {1})", errorCode.ToString("X8"), wex.Message);
            }
            else sb.AppendFormat("Code: 0x{0} - {1}", errorCode.ToString("X8"), wex.Message);

            // A code of zero is logged as Info, whatever level was passed.
            Base.SyslogMsg((errorCode == 0) ? Level.Info : level, GetCallingMethodName(), sb.ToString());
        }

        public void LogSysError(int errorCode, string messageOrFormat, params object[] args)
        {
            this.LogSysError(Level.Error, errorCode, messageOrFormat, args);
        }

        public void LogSysError(int errorCode)
        {
            // With no message, the line is just 'Code: 0x... - text', logged at Error level, or at
            // Info when the code is zero.
            this.LogSysError(Level.Error, errorCode, null);
        }

        static LogBase Base = new LogBase("XtcRemoting");
    }

    /// <summary>
    /// Sends each message as a single UDP datagram to one host. No connection or acknowledgement is
    /// involved, so there is no delivery feedback.
    /// </summary>
    public class SyslogClient
    {
        static int SYSLOG_PORT = 514;
        /// <summary>
        /// Public and static: read by SendMsg as the send threshold and by each logger's
        /// DebugLogging. Setting it to Level.Debug is what turns debug output on.
        /// </summary>
        public static Level DefaultLevel = Level.Warning;

        public static bool DebugLogging { get { return (DefaultLevel == Level.Debug); } }

        System.Net.IPEndPoint localEndPoint, remoteEndPoint;
        System.Net.Sockets.Socket socket;
        /// <summary>
        /// Set only after the socket has been created and bound. If either step throws, the
        /// constructor throws; while the flag is false, SendMsg sends nothing.
        /// </summary>
        bool bRun = false;

        public SyslogClient(System.Net.IPAddress host)
        {
            // Port 0 lets the operating system choose a free local port, and IPAddress.Any binds
            // to all interfaces.
            localEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
            remoteEndPoint = new System.Net.IPEndPoint(host, SYSLOG_PORT);

            // An InterNetwork socket sends IPv4 only. A host of another address family makes
            // SendTo fail, and SendMsg swallows that failure.
            socket = new System.Net.Sockets.Socket(
                System.Net.Sockets.AddressFamily.InterNetwork,
                System.Net.Sockets.SocketType.Dgram,
                System.Net.Sockets.ProtocolType.Udp);

            socket.Bind(localEndPoint);

            bRun = true;
        }

        public void SendMsg(Facility facility, Level level, string msg)
        {
            if (bRun)
            {
                try
                {
                    // Sends only when the level's numeric value is at most DefaultLevel's. With
                    // the default, Warning, that means Warning and any level numbered below it.
                    if ((int)level <= ((int)DefaultLevel))
                    {
                        // Local time in the format month-day-year, then
                        // hours:minutes:seconds:milliseconds, then '<Level>' and the text. The
                        // milliseconds follow a colon, not a dot.
                        string syslogMessage = string.Format("{0} <{1}> {2}", DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss:fff"), level.ToString(), msg);
                        // ASCII encoding turns each non-ASCII character into '?'. Any exception is
                        // caught and discarded, so a send failure never reaches the caller.
                        socket.SendTo(System.Text.Encoding.ASCII.GetBytes(syslogMessage), remoteEndPoint);
                    }
                }
                catch { }
            }
        }
    }
}
