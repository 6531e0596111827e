namespace Brimelio.Manager.Logger
{
    using System.Diagnostics;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;

    #region Log Class

    /// <summary>
    /// Pervasive variable that can be used in the application in order to easily log messages.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Static instance of the logger object that's shared by the whole application.
        /// </summary>
        private static LogBase _instance = new LogBase();

        /// <summary>
        /// Passes level and section through unchanged. Unlike the other methods here, it does no
        /// caller lookup, so the section is whatever the caller supplies.
        /// </summary>
        public static void SyslogMsg(SyslogLevel level, string section, string msg)
        {
            _instance.SyslogMsg(level, section, msg);
        }

        /// <summary>
        /// Log message that's used for debugging purposes only.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogDebug(string msg)
        {
        }

        /// <summary>
        /// Log message that's used for informational purposes.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogMessage(string msg)
        {
            // Capturing the call stack walks every frame on each call, so these methods cost more
            // than SyslogMsg.
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    // The first frame from 1 whose method name lacks this method's name is taken
                    // as the caller. For MainForm.OnLoad calling LogMessage, frame 1 is OnLoad and
                    // the loop stops there.
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                // Produces "Type::Method", e.g. "MainForm::OnLoad". If the stack has only one
                // frame, stackFrame stays null and the exception is caught below.
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;
            }
            catch
            {
                // Any failure in the lookup leaves the section empty, and the message is still
                // sent.
                caller = "";
            }

            _instance.SyslogMsg(SyslogLevel.Information, caller, msg);
        }

        /// <summary>
        /// Log message that's used for warning purposes.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogWarning(string msg)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    // Same caller lookup as LogMessage, matched against "LogWarning".
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;
            }
            catch
            {
                caller = "";
            }

            _instance.SyslogMsg(SyslogLevel.Warning, caller, msg);
        }

        /// <summary>
        /// Log message that's used for error purposes.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogError(string msg)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    // Same caller lookup as LogMessage, matched against "LogError".
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;

            }
            catch
            {
                caller = "";
            }
            _instance.SyslogMsg(SyslogLevel.Error, caller, msg);

		}

        /// <summary>
        /// Log exception.
        /// </summary>
        /// <param name="ex">Exception object</param>
        /// <param name="debug">true if the message is printed for debugging purpose, false otherwise</param>
        public static void LogException(System.Exception ex, bool debug)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";
            string msg = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    // For LogException(ex), frame 1 is the one-argument overload, also named
                    // LogException. It is skipped, so frame 2, the real caller, is reported.
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;
            }
            catch
            {
                caller = "";
            }

            // Short form is the type name and message, e.g. "System.IO.IOException: Disk full",
            // with no stack trace or inner exceptions.
            if (!debug)
            {
                msg = ex.GetType().ToString() + ": " + ex.Message;
            }

			else
			{
				// Debug form sends the whole ToString() text, including stack trace and inner
				// exceptions, so it can be far longer than the short form.
				msg = ex.ToString().Replace("\n", "\r\n");
			}

			_instance.SyslogMsg(SyslogLevel.Error, caller, msg);
		}

        /// <summary>
        /// Log exception.
        /// </summary>
        /// <param name="ex">Exception object</param>
        public static void LogException(System.Exception ex)
        {
            // Defaults to the short form, without a stack trace.
            LogException(ex, false);
        }

        /// <summary>
        /// Goes to LogBase.Event rather than syslog, with the section passed as given and no caller
        /// lookup.
        /// </summary>
        public static void EventLog(EventLogEntryType type, string section, string msg)
        {
            _instance.Event(type, section, msg);
        }

    }

    #endregion

    #region ConsoleLog Class

    /// <summary>
    /// Same logging methods as Log, but with its own LogBase built with "MgrConsole". It has no
    /// SyslogMsg or EventLog.
    /// </summary>
    public static class ConsoleLog
    {
        /// <summary>
        /// Static instance of the logger object that's shared by the whole application.
        /// </summary>
        private static LogBase _instance = new LogBase("MgrConsole");

        /// <summary>
        /// Log message that's used for debugging purposes only.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogDebug(string msg)
        {
        }

        /// <summary>
        /// Log message that's used for informational purposes.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogMessage(string msg)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    // Same lookup as Log.LogMessage: the first frame from 1 whose method name
                    // lacks "LogMessage" names the caller.
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;
            }
            catch
            {
                // A failed lookup only empties the section; the message is still sent.
                caller = "";
            }

            _instance.SyslogMsg(SyslogLevel.Information, caller, msg);
        }

        /// <summary>
        /// Log message that's used for warning purposes.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogWarning(string msg)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;
            }
            catch
            {
                caller = "";
            }

            _instance.SyslogMsg(SyslogLevel.Warning, caller, msg);
        }

        /// <summary>
        /// Log message that's used for error purposes.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogError(string msg)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;
            }
            catch
            {
                caller = "";
            }
            _instance.SyslogMsg(SyslogLevel.Error, caller, msg);

        }

        /// <summary>
        /// Log exception.
        /// </summary>
        /// <param name="ex">Exception object</param>
        /// <param name="debug">true if the message is printed for debugging purpose, false otherwise</param>
        public static void LogException(System.Exception ex, bool debug)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";
            string msg = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    // As in Log, this name test skips the one-argument LogException overload, so
                    // its caller is reported instead.
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;
            }
            catch
            {
                caller = "";
            }

            if (!debug)
            {
                msg = ex.GetType().ToString() + ": " + ex.Message;
            }

            else
            {
                msg = ex.ToString().Replace("\n", "\r\n");
            }

            _instance.SyslogMsg(SyslogLevel.Error, caller, msg);
        }

        /// <summary>
        /// Log exception.
        /// </summary>
        /// <param name="ex">Exception object</param>
        public static void LogException(System.Exception ex)
        {
            LogException(ex, false);
        }
    }

    #endregion
    #region ServerLog Class

    /// <summary>
    /// Holds no instance state. Every member is static and shares one LogBase built with
    /// "MgrServer", separate from the ones in Log, ConsoleLog and BootServerLog.
    /// </summary>
    public class ServerLog
    {
        /// <summary>
        /// Static instance of the logger object that's shared by the whole application.
        /// </summary>
        private static LogBase _instance = new LogBase("MgrServer");

        /// <summary>
        /// Log message that's used for debugging purposes only.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogDebug(string msg)
        {
        }

        /// <summary>
        /// Log message that's used for informational purposes.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogMessage(string msg)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    // Same caller lookup as Log.LogMessage.
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;
            }
            catch
            {
                caller = "";
            }

            _instance.SyslogMsg(SyslogLevel.Information, caller, msg);
        }

        /// <summary>
        /// Log message that's used for warning purposes.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogWarning(string msg)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;
            }
            catch
            {
                caller = "";
            }

            _instance.SyslogMsg(SyslogLevel.Warning, caller, msg);
        }

        /// <summary>
        /// Log message that's used for error purposes.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogError(string msg)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;

            }
            catch
            {
                caller = "";
            }
            _instance.SyslogMsg(SyslogLevel.Error, caller, msg);

        }

        /// <summary>
        /// Log exception.
        /// </summary>
        /// <param name="ex">Exception object</param>
        /// <param name="debug">true if the message is printed for debugging purpose, false otherwise</param>
        public static void LogException(System.Exception ex, bool debug)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";
            string msg = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    // As in Log, the one-argument overload is skipped by this name test.
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;
            }
            catch
            {
                caller = "";
            }

            if (!debug)
            {
                msg = ex.GetType().ToString() + ": " + ex.Message;
            }

            else
            {
                msg = ex.ToString().Replace("\n", "\r\n");
            }

            _instance.SyslogMsg(SyslogLevel.Error, caller, msg);
        }

        /// <summary>
        /// Log exception.
        /// </summary>
        /// <param name="ex">Exception object</param>
        public static void LogException(System.Exception ex)
        {
            LogException(ex, false);
        }

        /// <summary>
        /// Only Log and ServerLog expose EventLog.
        /// </summary>
        public static void EventLog(EventLogEntryType type, string section, string msg)
        {
            _instance.Event(type, section, msg);
        }
    }

    #endregion

    #region BootServerLog Class

    /// <summary>
    /// Every member is static and shares one LogBase built with "BootServer". It has no EventLog.
    /// </summary>
    public class BootServerLog
    {
        /// <summary>
        /// Static instance of the logger object that's shared by the whole application.
        /// </summary>
        private static LogBase _instance = new LogBase("BootServer");

        /// <summary>
        /// Log message that's used for debugging purposes only.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogDebug(string msg)
        {
        }

        /// <summary>
        /// Log message that's used for informational purposes.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogMessage(string msg)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    // Same caller lookup as Log.LogMessage.
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;
            }
            catch
            {
                caller = "";
            }

            _instance.SyslogMsg(SyslogLevel.Information, caller, msg);
        }

        /// <summary>
        /// Log message that's used for warning purposes.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogWarning(string msg)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;
            }
            catch
            {
                caller = "";
            }

            _instance.SyslogMsg(SyslogLevel.Warning, caller, msg);
        }

        /// <summary>
        /// Log message that's used for error purposes.
        /// </summary>
        /// <param name="msg">Message to be logged</param>
        public static void LogError(string msg)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;

            }
            catch
            {
                caller = "";
            }
            _instance.SyslogMsg(SyslogLevel.Error, caller, msg);

        }

        /// <summary>
        /// Log exception.
        /// </summary>
        /// <param name="ex">Exception object</param>
        /// <param name="debug">true if the message is printed for debugging purpose, false otherwise</param>
        public static void LogException(System.Exception ex, bool debug)
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            StackFrame stackFrame = null;
            string caller = "";
            string msg = "";

            try
            {
                // Get name of myself.
                // Stack frame 0 is this current function
                // Stack frame 1 is caller
                for (int i = 1; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    // As in Log, the one-argument overload is skipped by this name test.
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                caller = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;
            }
            catch
            {
                caller = "";
            }

            if (!debug)
            {
                msg = ex.GetType().ToString() + ": " + ex.Message;
            }

            else
            {
                msg = ex.ToString().Replace("\n", "\r\n");
            }

            _instance.SyslogMsg(SyslogLevel.Error, caller, msg);
        }

        /// <summary>
        /// Log exception.
        /// </summary>
        /// <param name="ex">Exception object</param>
        public static void LogException(System.Exception ex)
        {
            LogException(ex, false);
        }
    }

    #endregion

    #region SyslogClient Class

    /// <summary>
    /// Sends each message as one UDP datagram to a fixed port on one host; nothing is ever
    /// received.
    /// </summary>
    public class SyslogClient
    {
        #region Data Members

        /// <summary>
        /// 514 is the standard syslog UDP port, and every instance uses it.
        /// </summary>
        static int SYSLOG_PORT = 514;

        IPEndPoint _ipepLocal;          // host endpoint
        IPEndPoint _ipepRemote;         // service endpoint
        ASCIIEncoding _encoding;        // For sending only ASCII character array
        Socket _socket;

        // Private variables
        bool _bRun;
        #endregion

        #region Constructor and Destructor

        public SyslogClient(IPAddress host)
        {
            _bRun = false;
            _encoding = new ASCIIEncoding();
            // Port 0 lets the OS pick a free local port for outgoing datagrams.
            _ipepLocal = new IPEndPoint(IPAddress.Any, 0);
            _ipepRemote = new IPEndPoint(host, SYSLOG_PORT);
            // IPv4 socket, so host must be an IPv4 address. With another family SendTo throws and
            // SendMsg drops the message.
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            _socket.Bind(_ipepLocal);
            // Set only after Bind succeeds. If Socket or Bind throws, the constructor throws and
            // no instance exists.
            _bRun = true;
        }

        #endregion

        #region Public Methods
        public void SendMsg(SyslogFacility facility, SyslogLevel level, string msg)
        {
            // Nothing is sent while _bRun is false.
            if (_bRun)
            {
                // Every send failure is swallowed, so logging never throws to the caller and a
                // lost message leaves no trace. UDP also gives no delivery notice.
                try
                {
                    // Local time with a two-digit year and a colon before the milliseconds, so the
                    // sender's clock and time zone decide the value.
                    string strTimeStamp = System.DateTime.Now.ToString("MM-dd-yy HH:mm:ss:fff");
                    // Priority is facility * 8 + level: facility 1 with level 3 gives "<11>". The
                    // datagram reads "timestamp <priority>message".
                    string data = string.Format("{0} <{1}>{2}", strTimeStamp, (int)facility * 8 + (int)level, msg);
                    // ASCIIEncoding turns each non-ASCII character into '?'. There is no length
                    // check, and text above the UDP datagram limit makes SendTo throw.
                    _socket.SendTo(_encoding.GetBytes(data), _ipepRemote);
                }
                catch (System.Exception)
                {
                }
            }
        }
        #endregion

    }

    #endregion
}
