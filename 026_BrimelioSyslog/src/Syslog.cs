/*
 * Receives syslog datagrams over UDP and appends each one as an ASCII line to a log file. Start
 * spawns a listener thread that claims a machine-wide named mutex, binds port 514, saves the full
 * log path to settings, registers an IPC remoting endpoint, and then loops until a loopback stop
 * datagram arrives. Stop sends that datagram, so a second process can end a listener it didn't
 * start. Running checks the local thread first, then the mutex, and off Windows NT it checks
 * whether the port can be bound.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using Brimelio.Syslog.Properties;
using System.Windows.Forms;

namespace Brimelio.Syslog {
   public class Syslog {

      /// <summary>
      /// Winsock code for an address already in use, compared with SocketException.ErrorCode in the
      /// listener.
      /// </summary>
      public const int WSAEADDRINUSE = 10048;
      public const int SYSLOG_PORT = 514;

      /// <summary>
      /// Static initializers run in textual order, so this is set before _logPath uses it.
      /// </summary>
      private static string _currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      private static string _logPath = Path.Combine(_currentPath, DEFAULT_LOG_FILENAME);
      private const string DEFAULT_LOG_FILENAME = "log.txt";
      private static Syslog _instance = null;
      /// <summary>
      /// Ends the listener loop only when it arrives from a loopback address, in any letter case.
      /// </summary>
      private const string STOP_MESSAGE = "SYSLOG_STOP";
      /// <summary>
      /// On Windows NT, whether this mutex exists is how Running detects a listener in another
      /// process.
      /// </summary>
      private const string MUTEX_NAME = "4126c263-8441-4194-946b-9cf572d7ac08_10ZIG_SYSLOG_SERVER";
      public const string IPC_SERVER_CHANNEL_NAME = "TzSyslogIpcServer";
      public const string REMOTING_SERVICE = "SyslogRemote";
      public const string REMOTING_OBJECT_URI = "ipc://TzSyslogIpcServer/SyslogRemote";


      /// <summary>
      /// Created and owned by the listener thread, then released and cleared in its finally block.
      /// </summary>
      private Mutex _mutex;
      /// <summary>
      /// Set false when another holder already created the mutex, and the listener thread then
      /// exits at once.
      /// </summary>
      private bool _firstInstance;
      private Thread _thread;
      private string _host = "";
      private IpcServerChannel _serverChannel;


      /// <summary>
      /// Created lazily, so every caller in the process shares the one host setting and listener
      /// thread.
      /// </summary>
      public static Syslog Instance {
         get {
            if (_instance == null)
               _instance = new Syslog();
            return _instance;
         }
      }

      protected Syslog() {
         // An empty host means the listener binds every interface.
         _host = Settings.Default.Host;
      }


      public string Host {
         get {
            return _host;
         }
         set {
            _host = value;
         }
      }


      public static string LogPath {
         get {
            return _logPath;
         }
         set {
            _logPath = value;
         }
      }

      /// <summary>
      /// FileInfo resolves a relative path against the working directory, so "log.txt" becomes a
      /// full path.
      /// </summary>
      public static string GetLogPath() {
         return new FileInfo(LogPath).FullName;
      }


      public bool FirstInstance {
         get {
            return _firstInstance;
         }
      }


      public bool Running {
         get {
            if (_thread != null && _thread.ThreadState == ThreadState.Running)
               return true;

            try {
               string mutexName = MUTEX_NAME;
               // Opening fails unless some process still holds the mutex; the handle is closed at
               // once because only its existence matters.
               Mutex.OpenExisting(mutexName).Close();
               return true;
            } catch (WaitHandleCannotBeOpenedException ) {
               if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                  return false;
               // Named mutexes do not reach other processes under Mono: the bound syslog port tells.
               try {
                  // With ExclusiveAddressUse set, Bind fails while another socket holds the port;
                  // a successful bind means no listener, and the probe is released right away.
                  using (var probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { ExclusiveAddressUse = true })
                     probe.Bind(GetHostEndPoint());
                  return false;
               } catch (SocketException) {
                  return true;
               }
            } catch (Exception ex) {
               MessageBox.Show("Error otbaining mutex. (" + ex + ")", "TzSyslog Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
               return false;
            }
         }
      }


      private IPEndPoint GetHostEndPoint() {
         IPHostEntry hostEntry = null;
         IPAddress ipAddr = null;
         IPEndPoint endPoint = null;

         if (string.IsNullOrWhiteSpace(_host))
            endPoint = new IPEndPoint(IPAddress.Any, SYSLOG_PORT);
         else {
            hostEntry = Dns.GetHostEntry(_host);
            for (int i = 0; i < hostEntry.AddressList.Length; i++) {
               if (hostEntry.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                  ipAddr = hostEntry.AddressList[i];
            }
            endPoint = new IPEndPoint(ipAddr, SYSLOG_PORT);
         }
         return endPoint;
      }


      public void Start() {
         if (string.IsNullOrWhiteSpace(LogPath))
            LogPath = Path.Combine(_currentPath, DEFAULT_LOG_FILENAME);

         try {
            // GetHostEndPoint runs on the calling thread, so DNS errors reach this catch rather
            // than the listener.
            if (!Running) {
               _thread = new Thread(Listener_DoWork);
               _thread.Start(GetHostEndPoint());
            }
         } catch (Exception ex) {
            MessageBox.Show("Failed to start Syslog server. (" + ex + ")", "Error Starting Syslog", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
         }
      }


      public void Start(string logPath) {
         // LogPath is static, so the new path also holds for later parameterless Start calls.
         LogPath = logPath;
         Start();
      }


      public void Stop() {
         // The stop message goes to loopback port 514, so it reaches a listener in any local
         // process.
         Byte[] sendBytes = Encoding.ASCII.GetBytes(STOP_MESSAGE);
         int length = sendBytes.Length;

         UdpClient client = new UdpClient(AddressFamily.InterNetwork);
         try {
            client.Send(sendBytes, length, new IPEndPoint(IPAddress.Loopback, SYSLOG_PORT));
            // The pause gives the listener time to log the stop line and release the mutex before
            // the caller checks Running again.
            Thread.Sleep(1000);
         } catch (SocketException ex) {
            MessageBox.Show("Failed to send stop message to Syslog server. (" + ex + ")", "Error Stopping Syslog", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
         }
      }


      private void Listener_DoWork(object param) {
         // With initiallyOwned set to true, this thread owns the mutex only if it created the
         // mutex; otherwise it returns without binding.
         _mutex = new Mutex(true, MUTEX_NAME, out _firstInstance);
         if (!_firstInstance)
            return;

         IPEndPoint endPoint = (IPEndPoint)param;
         UdpClient receiver = null;
         IPEndPoint sender = null;
         Byte[] buffer = null;
         string msg = "";

         try {
            receiver = new UdpClient(endPoint);
            // The path is saved only after the bind succeeds, so settings record a listener that
            // actually started.
            Settings.Default.LogPath = new FileInfo(LogPath).FullName;
            Settings.Default.Save();

            StartIpcServer();

            File.AppendAllText(LogPath, string.Format("{0} Northwind Syslog Server started.\r\n", DateTime.Now.ToString("MM-dd-yy hh:mm:ss:fff")), Encoding.ASCII);

            while(true) {
               buffer = receiver.Receive(ref sender);
               if (buffer != null) {
                  if (buffer.Length > 0) {
                     msg = Encoding.ASCII.GetString(buffer, 0, buffer.Length);
                     // A stop datagram from another host doesn't match this test and is logged
                     // like any other message.
                     if (msg.Equals(STOP_MESSAGE, StringComparison.OrdinalIgnoreCase) && sender != null && IPAddress.IsLoopback(sender.Address)) {
                        File.AppendAllText(LogPath, string.Format("{0} Northwind Syslog Server stopped.\r\n", DateTime.Now.ToString("MM-dd-yy hh:mm:ss:fff")), Encoding.ASCII);
                        break;
                     }
                     // Each datagram is written verbatim as one line; its priority or timestamp is
                     // not parsed.
                     File.AppendAllText(LogPath, msg + "\r\n", Encoding.ASCII);
                  }
               }
            }
         } catch (SocketException ex) {
            // Any other socket error ends the thread without a message, though the finally block
            // still runs.
            if (ex.ErrorCode == WSAEADDRINUSE)
               MessageBox.Show("The Syslog port is already in use.  Another application or service is currently listening on the Syslog UDP port (" + SYSLOG_PORT + ").\r\nIf you wish to use the Northwind Syslog Server, you will need to stop the other service or application that is currently listening on this port.",
                  "Syslog Server Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
         } catch (Exception ex) {
            MessageBox.Show(ex.ToString(), "Syslog Server Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
         } finally {
            if (receiver != null)
               receiver.Close();

            // ReleaseMutex has to run on the owning thread, which is this one; once the handle
            // closes, OpenExisting in Running fails.
            _mutex.ReleaseMutex();
            _mutex.Close();
            _mutex = null;
         }
      }


      private void StartIpcServer() {
         try {
            // The null check registers the channel only once per process, and a RemotingException
            // is swallowed so the listener keeps running.
            if (_serverChannel == null) {
               _serverChannel = new IpcServerChannel(IPC_SERVER_CHANNEL_NAME);
               ChannelServices.RegisterChannel(_serverChannel, false);
               // SingleCall creates a fresh SyslogRemote for each call; it keeps no state and
               // reads the static path.
               RemotingConfiguration.RegisterWellKnownServiceType(typeof(SyslogRemote), REMOTING_SERVICE, WellKnownObjectMode.SingleCall);
            }
         } catch (RemotingException) {
         }
      }


      /// <summary>
      /// Unregisters the channel by name; if the channel is absent or a RemotingException is
      /// thrown, nothing happens.
      /// </summary>
      private void StopIpcServer() {
         IChannel chnl = null;
         try {
            chnl = ChannelServices.GetChannel(IPC_SERVER_CHANNEL_NAME);
            if (chnl != null)
               ChannelServices.UnregisterChannel(chnl);
         } catch (RemotingException) {
         }
      }
   }
}
