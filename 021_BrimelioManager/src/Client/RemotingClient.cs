/*
 * Wraps a WCF duplex client for the management server's IRemoteServer contract and exposes the
 * server operations as guarded instance methods. The static factories Create, CreateInstance and
 * ConnectToLocalServer first probe the server with TestConnection, which also learns the DNS
 * identity the server certificate claims; they then build a net.tcp binding with long timeouts and
 * a RemotingClient around it. Start authorizes the caller and checks the remoting interface
 * version. Most operation wrappers call through Channel only while Running and pass failures to
 * HandleException, which may stop the client, call the static callbacks, show a message box or
 * rethrow. The inner MgrWcfClient holds the live channel, a Faulted event replaces it with a new
 * one, and on Mono calls are serialized through a lock that Close also takes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.Remoting;
using WinClientUpdate = Brimelio.Manager.Common.WinClientUpdate;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Remoting;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Client
{
    /// <summary>
    /// Implements IRemoteServer itself, so callers can use it wherever the raw contract is
    /// expected. An instance owns one MgrWcfClient at a time in the client field. RecreateChannel
    /// swaps that object for a new one built from the same binding, address, credentials and
    /// callback, which this class keeps in fields for exactly that purpose.
    /// </summary>
    public class RemotingClient : IRemoteServer
    {
        /// <summary>
        /// Signature used with the delegate's BeginInvoke to run work on a pool thread. The upload
        /// worker returns true or the exception that stopped it, and the group fetch returns the
        /// server's dictionary as object.
        /// </summary>
        public delegate object RemoteAsyncDelegate();
        /// <summary>
        /// Receives a percentage between 0 and 100 and the caller's state object.
        /// Share_AsyncUploadFile calls it only at multiples of 5 that are higher than the last
        /// value it reported.
        /// </summary>
        public delegate void ReportProgressCallback(int percentComplete, object state);

        /// <summary>
        /// Start compares the server's Remoting_GetVersion answer with this exact number. Any other
        /// value, higher or lower, is treated as an incompatible server and the client is stopped.
        /// </summary>
        public const int REMOTING_INTERFACE_VERSION = 105;
        /// <summary>
        /// First DNS identity the probing TestConnection expects from the server certificate,
        /// before it switches to an identity taken from a failed identity check.
        /// </summary>
        public const string SERVICE_NAME = "telveniaManager";
        public const string WCF_SERVICE_WIN_AUTH = "telveniaManager/WinAuth";
        /// <summary>
        /// Path segment appended when a username is supplied; it is always paired with UserName
        /// message credentials, so the password travels in the secured message.
        /// </summary>
        public const string WCF_SERVICE_USER_AUTH = "telveniaManager/UserAuth";
        public const string WCF_TRACE_LOG_FILENAME = "Client_WCF_Trace.log";

        /// <summary>
        /// Parses a DNS identity error text. The first quoted run becomes the endpoint group and
        /// the second quoted run the claim group; either quote character may be used. For text of
        /// the form x 'A' y 'B' the claim is B. Text with fewer than two quoted runs does not
        /// match.
        /// </summary>
        private static readonly Regex _rxProvidedDnsClaim = new(@"[^'""]*['""](?<endpoint>[^'""]+)['""][^'""]*['""](?<claim>[^'""]+)['""]", RegexOptions.Compiled);
        /// <summary>
        /// Textual form of the IPv4 loopback address. It is compared with the host a caller passes
        /// and searched for inside security exception messages.
        /// </summary>
        private static readonly string LOOPBACK_IP = IPAddress.Loopback.ToString();
        private static int iId = 0;

        // Logon Type
        private const int LOGON32_PROVIDER_DEFAULT = 0;
        private const int LOGON32_LOGON_INTERACTIVE = 2;

        /// <summary>
        /// Static, so one lost-connection handler is shared by every RemotingClient in the process.
        /// HandleException calls it after stopping a client whose connection dropped.
        /// </summary>
        private static LostConnDelegate lostConnCallback = null;
        /// <summary>
        /// Also static and shared. When set, HandleException hands exceptions to it rather than
        /// showing a message box.
        /// </summary>
        private static ExceptionHandlerDelegate exceptionHandlerCallback = null;

        /// <summary>
        /// Shared connection read through Instance. CreateInstance replaces it only after a new
        /// client has started; on a failed attempt it keeps its old value, which may be null.
        /// </summary>
        private static RemotingClient _instance = null;

        /// <summary>
        /// Duplex host URI last passed to Console_Register. Close unregisters it, and several RPC_
        /// wrappers register it again before their own calls.
        /// </summary>
        private Uri consoleUri;
        /// <summary>
        /// The callback, binding, address, credentials and handler flag below are kept so
        /// RecreateChannel can build an identical MgrWcfClient after a fault, and so the retry in
        /// OpenChannel can build a new one on Mono.
        /// </summary>
        private IRemoteConsole consoleCallback;
        private MgrWcfClient client;
        private System.ServiceModel.Channels.Binding binding;
        private EndpointAddress remoteAddress;
        private string username;
        private string password;

        /// <summary>
        /// Duplex WCF client that owns the live channel. The object passed to its InstanceContext
        /// receives the messages the server sends back to the console.
        /// </summary>
        internal class MgrWcfClient : DuplexClientBase<IRemoteServer>
        {
            public IRemoteConsole ConsoleCallback { get; private set; }
            public string Username { get; private set; }
            public bool IsLocalHost { get; private set; }
            public bool UseDefaultExceptionHandling { get; private set; }
            /// <summary>
            /// Hides the base property to expose the channel as IClientChannel, which is what the
            /// Opened, Closed and Faulted subscriptions need.
            /// </summary>
            public new IClientChannel Channel => (IClientChannel)base.Channel;

            private string password;

            /// <summary>
            /// InstanceContext needs an object, so a new RemoteConsole is used when the caller
            /// passes no callback. ConsoleCallback still records the caller's own value, which may
            /// be null.
            /// </summary>
            public MgrWcfClient(IRemoteConsole callback, System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress,
                string username = null, string password = null, bool useDefaultExHandler = true) :
                    base(new InstanceContext(callback ?? new RemoteConsole()), binding, remoteAddress)
            { 
                // Construction does two DNS lookups and sets up credentials before any connection
                // is made. The channel stays unopened here; RemotingClient opens it, or the first
                // call does.
                Log.LogMessage("new MgrWcfClient");
                ConsoleCallback = callback;

                this.Username = username;
                this.password = password;
                UseDefaultExceptionHandling = useDefaultExHandler;

                // Compares the canonical host name DNS gives for the endpoint host with the one it
                // gives for this machine, ignoring case; an empty string asks DNS for the local
                // host. Both lookups run in the constructor, so an unresolvable host makes
                // construction throw.
                IsLocalHost = Dns.GetHostEntry(remoteAddress.Uri.Host).HostName.Equals(Dns.GetHostEntry(string.Empty).HostName, 
                    StringComparison.OrdinalIgnoreCase);

                // A given username and password go into the UserName client credentials and the
                // username is reported as Username. Without one, Username becomes the name of the
                // current Windows identity of the process.
                if (!username.IsEmpty())
                {
                    // Use provided credentials instead.
                    ClientCredentials.UserName.UserName = username;
                    ClientCredentials.UserName.Password = password;
                    Username = username;
                }
                else Username = WindowsIdentity.GetCurrent().Name;

                // After this the factory stops validating the server certificate. A
                // WcfCallerCredentials behavior is added only for a net.tcp binding whose security
                // mode is None and only when a username is present.
                UseDefaultExceptionHandling = useDefaultExHandler;

                // We trust our server certificate.
                ChannelFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = 
                    X509CertificateValidationMode.None;

                // Without WCF security the server reads the credentials from a message header.
                if (binding is NetTcpBinding tcp && tcp.Security.Mode == SecurityMode.None && !username.IsEmpty())
                    Endpoint.Behaviors.Add(new WcfCallerCredentials(username, password));
            }

            /// <summary>
            /// Subscribes only the handlers that are not null. RemotingClient passes all three
            /// right after it constructs or recreates a client, before any call opens the channel.
            /// </summary>
            public void RegisterChannelEvents(EventHandler openedHandler = null, EventHandler closedHandler = null, EventHandler faultedHandler = null)
            {
                if(openedHandler != null) Channel.Opened += openedHandler;
                if (closedHandler != null) Channel.Closed += closedHandler;
                if (faultedHandler != null) Channel.Faulted += faultedHandler;
            }

            /// <summary>
            /// Removes the given handlers from the current channel. Removal only takes effect for
            /// the same delegate instances that were subscribed.
            /// </summary>
            public void UnregisterChannelEvents(EventHandler openedHandler = null, EventHandler closedHandler = null, EventHandler faultedHandler = null)
            {
                if (openedHandler != null) Channel.Opened -= openedHandler;
                if (closedHandler != null) Channel.Closed -= closedHandler;
                if (faultedHandler != null) Channel.Faulted -= faultedHandler;
            }
        }

        /// <summary>
        /// P/Invoke for the Win32 LogonUser call. SetLastError lets a caller read the Win32 error
        /// code after a false return, and the resulting token is returned wrapped in a
        /// SafeTokenHandle.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool LogonUser(String lpszUsername, String lpszDomain,
            String lpszPassword, int dwLogonType, int dwLogonProvider, out SafeTokenHandle phToken);

        [DllImport("kernel32.dll",
            CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);

        //
        // Public Properties
        //
        public bool Running
        {
            // True for Created, Opening, Opened and Closing, the four states CommunicationState
            // orders before Closed and Faulted. A client that has not yet been opened therefore
            // counts as running, and State reads Closed when there is no client. Any exception
            // while reading the state yields false.
            get
            {
                try
                {
                    return (State >= CommunicationState.Created) && (State <= CommunicationState.Closing);
                }
                catch { };
                return false;
            }
        }

        /// <summary>
        /// Set in the constructor from the same DNS comparison MgrWcfClient makes.
        /// </summary>
        public bool IsLocalHost { get; protected set; }

        /// <summary>
        /// Result of the last Authorize call. LogOff resets it to false whatever the server
        /// answers.
        /// </summary>
        public bool Authorized { get; protected set; }
        /// <summary>
        /// Set by Start when credentials are rejected or access is denied. Nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool AccessDenied { get; protected set; }
        /// <summary>
        /// The supplied username, or the current Windows identity name when none was given.
        /// </summary>
        public string Username { get; protected set; }
        /// <summary>
        /// When false, Start throws instead of showing a message box, and HandleException rethrows
        /// access-denied and unclassified exceptions. The communication and disposal branches of
        /// HandleException do not read it.
        /// </summary>
        public bool UseDefaultExceptionHandling { get; set; }

        /// <summary>
        /// Setting it replaces any earlier handler for all instances and writes a log line.
        /// </summary>
        public static LostConnDelegate LostConnectionCallback
        {
            get => lostConnCallback;
            set 
            { 
                lostConnCallback = value;
                Log.LogMessage("Successfully registered callback.");
            }
        }

        /// <summary>
        /// Setting it replaces the shared handler for every instance; a null value brings back the
        /// message box in HandleException.
        /// </summary>
        public static ExceptionHandlerDelegate ExceptionHandlerCallback
        {
            get => exceptionHandlerCallback;
            set
            {
                exceptionHandlerCallback = value;
                Log.LogMessage("Successfully registered callback.");
            }
        }

        /// <summary>
        /// The callback given at construction. It may be null even though the channel itself has a
        /// RemoteConsole behind it.
        /// </summary>
        public IRemoteConsole ConsoleCallback => consoleCallback;

        /// <summary>
        /// Off Mono this is the channel of the current MgrWcfClient, or null when there is no
        /// client. On Mono each read builds a new SerialChannel proxy around the current channel.
        /// All these proxies share channelLock, so concurrent calls from any thread go out one
        /// after another.
        /// </summary>
        public IRemoteServer Channel
        {
            get
            {
                if (client == null || Type.GetType("Mono.Runtime") == null) return (IRemoteServer)client?.Channel;
                // Mono's duplex channel hands replies to the waiting calls in the order they were sent: calls go one at a time.
                return (IRemoteServer)new SerialChannel(client.Channel, channelLock).GetTransparentProxy();
            }
        }

        /// <summary>
        /// Shared by every SerialChannel of this instance and by Close, so on Mono a close waits
        /// for an in-flight call and a call waits for a close.
        /// </summary>
        private readonly object channelLock = new object();

        /// <summary>
        /// Transparent proxy for IRemoteServer that forwards each call by reflection to the real
        /// channel while it holds the gate lock.
        /// </summary>
        private sealed class SerialChannel : RealProxy
        {
            private readonly object channel, gate;
            public SerialChannel(object channel, object gate) : base(typeof(IRemoteServer)) { this.channel = channel; this.gate = gate; }

            /// <summary>
            /// Invokes the target method with the caller's argument array, so ref and out values
            /// that the channel writes come back through the ReturnMessage. An exception thrown by
            /// the target is unwrapped from TargetInvocationException and reaches the caller with
            /// its own type.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                object[] args = call.Args;
                // Monitor locks are reentrant, so Close, which already holds this gate, can still
                // make calls through the proxy on the same thread.
                lock (gate)
                {
                    try { return new ReturnMessage(call.MethodBase.Invoke(channel, args), args, args.Length, call.LogicalCallContext, call); }
                    catch (TargetInvocationException e) { return new ReturnMessage(e.InnerException, call); }
                }
            }
        }

        /// <summary>
        /// Null when there is no client. Close calls Close on this factory to shut the channel
        /// down.
        /// </summary>
        public ChannelFactory<IRemoteServer> ChannelFactory { get { return client?.ChannelFactory; } }

        /// <summary>
        /// Maps a missing client to Closed, so Running and Stop treat it as stopped.
        /// </summary>
        public CommunicationState State { get { return client?.State ?? CommunicationState.Closed; } }
        /// <summary>
        /// These three checks read the inner client's state directly; each is false when there is
        /// no client.
        /// </summary>
        public bool IsChannelOpen { get { return (client?.State == CommunicationState.Opened); } }
        public bool IsChannelFaulted { get { return (client?.State == CommunicationState.Faulted); } }
        public bool IsChannelClosed { get { return (client?.State == CommunicationState.Closed); } }

        //
        // Constructors
        //
        protected RemotingClient(IRemoteConsole callback, System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress, 
            string username = null, string password = null, bool useDefaultExHandler = true)
        {
            // Stores every argument before building the first MgrWcfClient, because
            // RecreateChannel builds each replacement from these fields. On Mono the channel is
            // opened here through OpenChannel; elsewhere it stays in Created state until something
            // uses it.
            Log.LogMessage("new RemotingClient");
            consoleCallback = callback;
            this.binding = binding;
            this.remoteAddress = remoteAddress;
            this.username = username;
            this.password = password;
            this.useDefaultExHandler = useDefaultExHandler;

            client = new MgrWcfClient(callback, binding, remoteAddress, username, password, useDefaultExHandler);

            // Repeats the DNS comparison MgrWcfClient made, so IsLocalHost is available without
            // reaching into the inner client.
            IsLocalHost = Dns.GetHostEntry(remoteAddress.Uri.Host).HostName.Equals(Dns.GetHostEntry(string.Empty).HostName,
                StringComparison.OrdinalIgnoreCase);
            if (!username.IsEmpty())
            {
                // Use supplied caller credentials instead of ours.
                Username = username;
            }
            else Username = WindowsIdentity.GetCurrent().Name;

            UseDefaultExceptionHandling = useDefaultExHandler;

            // The handlers are subscribed before any open, because the Faulted handler is what
            // replaces a broken channel.
            client.RegisterChannelEvents(RemotingClient_Opened, RemotingClient_Closed, RemotingClient_Faulted);
            // The retry delegate recreates the channel, which also subscribes the handlers again,
            // then returns the new client field so OpenChannel opens that object.
            if (Type.GetType("Mono.Runtime") != null)
                client = OpenChannel(client, () => { RecreateChannel(); return client; }, binding.OpenTimeout);
        }

        /// <summary>How long the first open of a channel waits on Mono before it connects again.</summary>
        internal static readonly TimeSpan FirstOpenWait = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Opens the channel. Mono's Net.TCP listener now and then accepts a connection and serves it only when the
        /// next one arrives, and Mono's client waits for the server's handshake without a limit (it applies no
        /// OpenTimeout): on Mono the first open waits FirstOpenWait, then the channel is dropped and a new one, on a
        /// new connection, is opened once, as a user would try again.
        /// </summary>
        internal static T OpenChannel<T>(T channel, Func<T> again, TimeSpan openTimeout) where T : ICommunicationObject
        {
            // Off Mono Open runs synchronously and uses the binding's own timeout. Example on Mono
            // with a 30 second OpenTimeout: the first open waits 5 seconds; if it has not
            // finished, that channel is aborted, again supplies a new one, and the second open
            // waits up to 30 seconds before a TimeoutException is thrown.
            if (Type.GetType("Mono.Runtime") == null) { channel.Open(); return channel; }
            for (int attempt = 1; ; attempt++)
            {
                // Copies the channel of this pass into a local so the task keeps opening that
                // object even after channel is reassigned further down.
                T opening = channel;
                // On a thread of its own: pool threads may all be waiting for the server.
                var open = System.Threading.Tasks.Task.Factory.StartNew(() => opening.Open(), System.Threading.Tasks.TaskCreationOptions.LongRunning);
                // WaitAny returns 0 when the task has completed, including when Open threw; it
                // returns -1 when the wait ran out.
                if (System.Threading.Tasks.Task.WaitAny(new[] { open }, attempt == 1 ? FirstOpenWait : openTimeout) == 0)
                {
                    // Rethrows an exception from Open on this thread; otherwise the opened channel
                    // is returned to the caller.
                    open.GetAwaiter().GetResult();
                    return channel;
                }
                // The stuck channel is aborted before a replacement is requested, so it never
                // opens later alongside the new one.
                channel.Abort();
                // At most two passes are made, and the message names the second wait.
                if (attempt == 2) throw new TimeoutException($"The server did not answer the connection within {openTimeout}.");
                Log.LogWarning("The server did not answer the connection within {0}; connecting again.", FirstOpenWait);
                // again must return a new, unopened channel for the next pass.
                channel = again();
            }
        }

        /// <summary>
        /// The inner client's endpoint; Start uses its address in every error message.
        /// </summary>
        public ServiceEndpoint Endpoint => client?.Endpoint;

        //
        // Public Methods
        //
        public void RecreateChannel()
        {
            // An old client is closed only when it is Opened; a faulted or aborted one is dropped,
            // and errors from Close are ignored. The replacement starts in Created state, so
            // Running reports true again and the next call opens a new connection. A
            // Console_Register subscription is not repeated here.
            Log.LogDebug("RecreateChannel...");
            if (client != null)
            {
                try
                {
                    if (client.State == CommunicationState.Opened)
                    {
                        client.Close();
                    }
                }
                catch { }
            }
            client = new MgrWcfClient(consoleCallback, binding, remoteAddress, username, password, useDefaultExHandler);
            client.RegisterChannelEvents(RemotingClient_Opened, RemotingClient_Closed, RemotingClient_Faulted);
        }

        #region Private Properties

        /// <summary>
        /// Counts compared by RefreshRecovery and RefreshThinClient; -1 means no count has been
        /// seen yet.
        /// </summary>
        private long rcvOldCnt = -1;
        private long rcvCnt = -1;
        private long tcOldCnt = -1;
        private long tcCnt = -1;
        /// <summary>
        /// Copy of the constructor argument, read by RecreateChannel. It is separate from the
        /// public UseDefaultExceptionHandling property, which callers may change later.
        /// </summary>
        private bool useDefaultExHandler = true;

        #endregion

        #region Private Event Handlers

        /// <summary>
        /// Logs the state of the current client field; after a recreation that may be a different
        /// object from the sender.
        /// </summary>
        private void RemotingClient_Opened(object sender, EventArgs e)
        {
            Log.LogMessage("Channel State: {0}", client.State);
        }

        /// <summary>
        /// Runs whenever the channel faults and replaces it at once, so later calls go out on a new
        /// connection instead of failing on the faulted one.
        /// </summary>
        private void RemotingClient_Faulted(object sender, EventArgs e)
        {
            Log.LogError("Channel faulted. ({0})", sender);
            HandleChannelFailure();
        }

        /// <summary>
        /// Only logs; closing on purpose does not recreate the channel.
        /// </summary>
        private void RemotingClient_Closed(object sender, EventArgs e)
        {
            Log.LogMessage("Channel closed. ({0})", sender);
        }

        /// <summary>
        /// A faulted communication object throws on Close, so it is aborted before being dropped;
        /// failures from Abort are ignored.
        /// </summary>
        private void HandleChannelFailure()
        {
            // The channel has lost connection to the server - try to recreate it silently.

            // Code-Project article showed abort in this scenario...
            try { client.Abort(); }
            catch { }

            RecreateChannel();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Singleton connection object.
        /// </summary>
        public static RemotingClient Instance
        {
            // Builds the shared client on first use and rebuilds it whenever its state is anything
            // but Opened, stopping the old one first unless it is already Closed. The getter takes
            // no lock itself; the rebuilding goes through CreateInstance, which is synchronized on
            // the type. If the rebuild fails, the old stopped instance or null is returned.
            get
            {
                if(_instance == null)
                {
                    CreateInstance();
                }
                else if(_instance.State != CommunicationState.Opened)
                {
                    if (_instance.State != CommunicationState.Closed) _instance.Stop();
                    CreateInstance();
                }
                return _instance;
            }
        }

        //
        // Static Methods
        //
        private static bool TestConnection(string host = null, int port = 0, string username = null, string password = null,
            bool useDefaultExHandler = true)
        {
            // Probes the server with 30 second timeouts and returns the Authorize result. The
            // endpoint path and credential type follow the username, and the expected DNS identity
            // is the canonical name DNS gives for the host. A fault whose message contains Access
            // denied becomes SecurityAccessDeniedException; other failures are logged and rethrown
            // only when useDefaultExHandler is false, otherwise false is returned.
            bool success = false;
            Uri remoteUri = null;
            RemotingClient client = null;

            try
            {
                // An empty host and a port of zero or below fall back to the console settings, so
                // a call with no arguments tests the configured server.
                if (host.IsEmpty()) host = ConsoleSettings.Instance.Host;
                if (port <= 0) port = ConsoleSettings.Instance.Port;

                // Messages and buffers may reach 64 MB. The security mode comes from the console
                // settings and has to agree with the server's binding for the connection to
                // succeed.
                NetTcpBinding tcpBinding = new(ConsoleSettings.Instance.WcfSecurityMode,
                    reliableSessionEnabled: true)
                {
                    Name = "netTcpBinding",
                    MaxReceivedMessageSize = (64*1024*1024), // 64 MB
                    MaxBufferSize=(64*1024*1024), // 64 MB
                    OpenTimeout=TimeSpan.FromSeconds(30),
                    CloseTimeout=TimeSpan.FromSeconds(30),
                    SendTimeout=TimeSpan.FromSeconds(30),
                    ReceiveTimeout=TimeSpan.FromSeconds(30)
                };

                if(!username.IsEmpty())
                {
                    // Username / password authentication
                    remoteUri = new Uri($"net.tcp://{host}:{port}/{WCF_SERVICE_USER_AUTH}");
                    tcpBinding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
                }
                else
                {
                    // Windows Intgrated authentication
                    remoteUri = new Uri($"net.tcp://{host}:{port}/{WCF_SERVICE_WIN_AUTH}");
                    tcpBinding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
                }
                // reverse DNS lookup of the connection URI
                var serverHost = Dns.GetHostEntry(remoteUri.Host);
                // The DNS identity is the resolved host name, so the certificate the server
                // presents must carry that name.
                var remoteAddress = new EndpointAddress(remoteUri,
                                                        EndpointIdentity.CreateDnsIdentity(serverHost != null
                                                            ? serverHost.HostName
                                                            : remoteUri.Host));

                // No callback is passed: the probe only calls Authorize and is closed in finally.
                client = new RemotingClient(null, tcpBinding, remoteAddress, username, password, useDefaultExHandler);

                return client.Authorize() ? true : false;
            }
            catch (FaultException ex)
            {
                // Only the message text tells access denial apart from other faults here.
                if (ex.Message.Contains("Access denied"))
                {
                    throw new SecurityAccessDeniedException(
                        $"User '{username}' is not authorized to access this telveNia Manager.");
                }
                Log.LogException(ex, true, "{0}", remoteUri != null ? $"({remoteUri})" : string.Empty);
                if (!useDefaultExHandler) throw ex;
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "{0}", remoteUri != null ? $"({remoteUri})" : string.Empty);
                if (!useDefaultExHandler) throw ex;
            }
            finally
            {
                // The states up to Opened are Created, Opening and Opened, so a client that never
                // opened is closed as well; if Close throws, Abort tears it down.
                if(client != null && client.State <= CommunicationState.Opened)
                {
                    try { client.Close(); }
                    catch { client.Abort(); }
                }
                client = null;
            }

            return success;
        }

        /// <summary>
        /// Probes the server and learns the DNS identity it accepts, returning it through
        /// serverIdentity for Create and ConnectToLocalServer to reuse. It makes up to three
        /// passes. The first expects SERVICE_NAME. After a DNS identity failure, a message
        /// containing the loopback address selects that address, otherwise the claim quoted in the
        /// message, otherwise the host's DNS name; when none is available the exception is
        /// rethrown.
        /// </summary>
        private static bool TestConnection(string host, int port, string username, string password, out EndpointIdentity serverIdentity)
        {
            Uri remoteUri = null;
            RemotingClient client = null;
            IPHostEntry serverHost = null;
            serverIdentity = null;

            try
            {
                // Empty host and non-positive port fall back to the console settings, as in the
                // other overload.
                if (host.IsEmpty()) host = ConsoleSettings.Instance.Host;
                if (port <= 0) port = ConsoleSettings.Instance.Port;

                var tcpBinding = new NetTcpBinding(ConsoleSettings.Instance.WcfSecurityMode,
                    reliableSessionEnabled: true)
                {
                    Name = "netTcpBinding",
                    MaxReceivedMessageSize = (64 * 1024 * 1024), // 64 MB
                    MaxBufferSize = (64 * 1024 * 1024), // 64 MB
                    OpenTimeout = TimeSpan.FromSeconds(30),
                    CloseTimeout = TimeSpan.FromSeconds(30),
                    SendTimeout = TimeSpan.FromSeconds(30),
                    ReceiveTimeout = TimeSpan.FromSeconds(30)
                };

                if (!username.IsEmpty())
                {
                    // Username / password authentication
                    remoteUri = new Uri($"net.tcp://{host}:{port}/{WCF_SERVICE_USER_AUTH}");
                    tcpBinding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
                }
                else
                {
                    // Windows Intgrated authentication
                    remoteUri = new Uri($"net.tcp://{host}:{port}/{WCF_SERVICE_WIN_AUTH}");
                    tcpBinding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
                }

                // reverse DNS lookup of the connection URI
                try
                {
                    // Names that point at this machine are resolved from an empty string, which
                    // returns the local host entry and its real host name rather than localhost.
                    if (host.Equals("localhost", StringComparison.OrdinalIgnoreCase) || host.Equals(LOOPBACK_IP))
                    {
                        serverHost = Dns.GetHostEntry(string.Empty); // local host IOW our peeps.
                    }
                    else serverHost = Dns.GetHostEntry(host);
                }
                catch { }

                // A failed lookup leaves serverHost null, which only removes the last fallback
                // identity.
                var serviceName = RemotingClient.SERVICE_NAME;

                // Make up to 3 unique attempts to connect to the server over WCF:
                for (int i = 0; i < 3; i++)
                {
                    // Example: pass one uses SERVICE_NAME and the server certificate names another
                    // host. The error text quotes the endpoint and the claimed name, pass two uses
                    // that name, and if Authorize then returns true the name becomes
                    // serverIdentity.
                    try
                    {
                        var identity = EndpointIdentity.CreateDnsIdentity(serviceName);
                        // Default exception handling is off for the probe, so failures surface
                        // here instead of in message boxes.
                        client = new RemotingClient(null, tcpBinding, new EndpointAddress(remoteUri, identity), username, password, false);
                        // A false answer without an exception leaves serviceName unchanged; the
                        // loop tries again with the same identity, and the method returns false
                        // after the third pass.
                        if (client.Authorize())
                        {
                            // Successful.
                            serverIdentity = identity;
                            return true;
                        }
                    }
                    catch (MessageSecurityException ex) when
                    (ex.Message.Contains("DNS"))
                    {
                        // DNS identity verification failed.
                        if (client != null && client.State <= CommunicationState.Opened)
                        {
                            try { client.Close(); }
                            catch { client.Abort(); }
                        }

                        // Checked before the regex: a message containing the loopback address
                        // selects that address as the identity, whatever the quoted claim says.
                        if (ex.Message.Contains(LOOPBACK_IP))
                        {
                            // Loopback failure.
                            serviceName = LOOPBACK_IP;
                        }
                        else
                        {
                            // Retrieve the DNS identity claim of the provided server certificate message.
                            // ------------------------------------------------------------------------
                            var match = _rxProvidedDnsClaim.Match(ex.Message);
                            // Groups of claim gives the second quoted value; ToString on a group
                            // returns its captured text.
                            if (match.Success) serviceName = match.Groups["claim"].ToString();
                            else if (serverHost != null) serviceName = serverHost.HostName;
                            else throw ex;
                        }
                    }
                }
            }
            catch (FaultException ex)
            {
                // Outside the identity loop only faults are caught; any other exception reaches
                // the caller after the finally block has closed the probe client.
                if (ex.Message.Contains("Access denied"))
                {
                    throw new SecurityAccessDeniedException(
                        $"User '{username}' is not authorized to access this telveNia Manager.");
                }
                throw ex;
            }
            finally
            {
                // Closes the probe client left from the last pass so only the connection built by
                // the caller stays open.
                if (client != null && client.State <= CommunicationState.Opened)
                {
                    try { client.Close(); }
                    catch { client.Abort(); }
                }
                client = null;
            }
            return false;
        }

        /// <summary>
        /// Connects to the server on this machine with Windows authentication, using the remoting
        /// port from MgrSettings and the identity found by the probe. It returns an unstarted
        /// client, or null when the probe returns false. Any exception is logged, the partial
        /// client is closed and the exception is rethrown, regardless of handler settings.
        /// </summary>
        public static RemotingClient ConnectToLocalServer()
        {
            Uri remoteUri = null;
            RemotingClient remote = null;
            try
            {
                var host = "localhost";
                var port = MgrSettings.Instance.RemotingPort;

                // Called before the probe, so no connection is opened before the TLS setting is
                // applied.
                MgrSettings.SetTlsProtocol();

                EndpointIdentity identity = null;

                // The probe passes no credentials, so it takes the Windows-authentication path
                // that matches the endpoint built below.
                if (TestConnection(host, port, null, null, out identity))
                {
                    // A new binding is built here instead of reusing the probe's, whose timeouts
                    // are all 30 seconds.
                    var tcpBinding = new NetTcpBinding(ConsoleSettings.Instance.WcfSecurityMode,
                        reliableSessionEnabled: true)
                    {
                        Name = "netTcpBinding",
                        MaxReceivedMessageSize = (64 * 1024 * 1024), // 64 MB
                        MaxBufferSize = (64 * 1024 * 1024), // 64 MB

                        OpenTimeout = TimeSpan.FromMinutes(2),    // 2 minutes seconds to open session
                        CloseTimeout = TimeSpan.FromMinutes(1),   // 1 minute seconds to close
                        SendTimeout = TimeSpan.FromMinutes(40),    // 40 minutes seconds to send
                        ReceiveTimeout = TimeSpan.FromMinutes(60), // 60 minutes to receive     
                    };
                    // Mono's NetTcpBinding has no reliable session (null).
                    if (tcpBinding.ReliableSession != null)
                    {
                        // Ordered delivery is required and the session may stay idle for eight
                        // hours before it is dropped.
                        tcpBinding.ReliableSession.Enabled = true;
                        tcpBinding.ReliableSession.Ordered = true;
                        tcpBinding.ReliableSession.InactivityTimeout = TimeSpan.FromHours(8);
                    }

                    remoteUri = new Uri($"net.tcp://{host}:{port}/{WCF_SERVICE_WIN_AUTH}");
                    tcpBinding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;

                    // Default exception handling is off for this client, so Start throws instead
                    // of showing dialogs, and HandleException rethrows access-denied and
                    // unclassified errors.
                    remote = new RemotingClient(null, tcpBinding, new EndpointAddress(remoteUri, identity), null, null, false);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, remoteUri != null ? $"({remoteUri})" : string.Empty);

                if (remote != null && remote.State <= CommunicationState.Opened)
                {
                    try { remote.Close(); }
                    catch { remote.Abort(); }
                }
                remote = null;
                throw ex;
            }

            return remote;
        }

        /// <summary>
        /// Connects to the server, identified by its connection info.
        /// </summary>
        /// <param name="host">Remoting server host</param>
        /// <param name="port">Remoting server listening port</param>
        /// <param name="username">Optional username - will attempt to verify rights for specified user.</param>
        /// <param name="password">Optional password - will still use current logged on user credentials if left blank.</param>
        /// <param name="useDefaultExHandler">Used by frameworks which do not intend to catch ANY exceptions.</param>
        /// <returns></returns>
        public static RemotingClient Create(IRemoteConsole callback = null, string host = null, int port = 0,
            string username = null, string password = null, bool useDefaultExHandler = true)
        {
            #region WCF Local Trace Logging
            // Resolves defaults from the console settings, probes with TestConnection to learn the
            // server identity, then builds the long-lived client. It never authorizes, and off
            // Mono it does not open the channel either; that is left to Start. It returns null
            // when the probe answers false or when an exception is swallowed; with
            // useDefaultExHandler false the exception reaches the caller.
            if (ConsoleSettings.Instance.EnableWcfTraceLogging)
            {
                // Client-side WCF tracing is switched on before any channel exists, so the probe
                // is traced as well.
                WcfClientTracing.Enable(null);
            }
            #endregion

            Uri remoteUri = null;
            RemotingClient remote = null;

            try
            {
                if (host.IsEmpty()) host = ConsoleSettings.Instance.Host;
                if (port <= 0) port = ConsoleSettings.Instance.Port;

                MgrSettings.SetTlsProtocol();

                EndpointIdentity serverIdentity = null;

                // The same username decides the probe's endpoint and credential type, so the
                // identity it returns fits the endpoint built below.
                if (TestConnection(host, port, username, password, out serverIdentity))
                {
                    var tcpBinding = new NetTcpBinding(ConsoleSettings.Instance.WcfSecurityMode,
                        reliableSessionEnabled: true)
                    {
                        Name = "netTcpBinding",
                        MaxReceivedMessageSize = (64 * 1024 * 1024), // 64 MB
                        MaxBufferSize = (64 * 1024 * 1024), // 64 MB

                        OpenTimeout = TimeSpan.FromMinutes(2),    // 2 minutes seconds to open session
                        CloseTimeout = TimeSpan.FromMinutes(1),   // 1 minute seconds to close
                        SendTimeout = TimeSpan.FromMinutes(40),    // 40 minutes seconds to send
                        ReceiveTimeout = TimeSpan.FromMinutes(60), // 60 minutes to receive      
                    };
                    // Mono's NetTcpBinding has no reliable session (null).
                    if (tcpBinding.ReliableSession != null)
                    {
                        tcpBinding.ReliableSession.Enabled = true;
                        tcpBinding.ReliableSession.Ordered = true;
                        tcpBinding.ReliableSession.InactivityTimeout = TimeSpan.FromHours(8);
                    }

                    if (!username.IsEmpty())
                    {
                        // Exchange username / password over an encrypted connection
                        remoteUri = new Uri($"net.tcp://{host}:{port}/{WCF_SERVICE_USER_AUTH}");
                        tcpBinding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
                    }
                    else
                    {
                        // Windows Integrated authentication
                        remoteUri = new Uri($"net.tcp://{host}:{port}/{WCF_SERVICE_WIN_AUTH}");
                        tcpBinding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
                    }

                    // The callback becomes the duplex InstanceContext object for server
                    // notifications.
                    remote = new RemotingClient(callback, tcpBinding, new EndpointAddress(remoteUri, serverIdentity),
                        username, password, useDefaultExHandler);
                }
            }
            catch (Exception ex)
            {
                // Credential and access errors are logged with the flag set to false, all others
                // with it set to true.
                Log.LogException(ex, !(ex is MessageSecurityException || ex is SecurityAccessDeniedException), 
                    remoteUri != null ? $"({remoteUri})" : string.Empty );

                if (remote != null && remote.State <= CommunicationState.Opened)
                {
                    try { remote.Close(); }
                    catch { remote.Abort(); }
                }
                remote = null;
                if(!useDefaultExHandler) throw ex;
            }

            return remote;
        }

        /// <summary>
        /// Creates the client instance.
        /// </summary>
        /// <param name="host">Remoting server host</param>
        /// <param name="port">Remoting server listening port</param>
        /// <param name="username">Optional username - will attempt to verify rights for specified user.</param>
        /// <param name="password">Optional password - will still use current logged on user credentials if left blank.</param>
        /// <param name="useDefaultExHandler">Used by frameworks which do not intend to catch ANY exceptions.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static RemotingClient CreateInstance(IRemoteConsole callback = null, string host = null, int port = 0,
            string username = null, string password = null, bool useDefaultExHandler = true)
        {
            // Synchronized on the type, so two threads cannot build the shared instance at once. A
            // new client replaces _instance only after Start succeeds, and the previous one, if
            // running, is closed first, or aborted if closing fails. On failure _instance is left
            // unchanged and returned.
            RemotingClient temp = null;
            try
            {
                temp = RemotingClient.Create(callback, host, port, username, password, useDefaultExHandler);
                // Start(true) may show dialogs for connection errors when default exception
                // handling is on.
                if (temp != null && temp.Start(true))
                {
                    // Close our master connection if it's open - we're swapping the files out from underneath it!
                    if (_instance != null && _instance.Running)
                    {
                        try { RemotingClient.Instance.Close(); }
                        catch { RemotingClient.Instance.Abort(); }
                    }
                    _instance = temp;
                }
            }
            catch(Exception ex)
            {
                // A half-started client is closed; the exception reaches the caller only when
                // default handling is off.
                if(temp != null && temp.Running) temp.Close();
                if(!useDefaultExHandler) throw ex;
            }
            return _instance;
        }

        /// <summary>
        /// Authorizes the caller, then reads the server's interface version, and returns Running
        /// when it matches. Each failure stops the client; with UseDefaultExceptionHandling on a
        /// dialog is shown only when displayError is true, and with it off a wrapped exception is
        /// thrown. The version mismatch exception is thrown inside the try, so it lands in the last
        /// catch and reaches callers wrapped in a CommunicationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool Start(bool displayError = true)
        {
            try
            {
                // Logs the user and state before anything goes over the wire, so a failed start
                // shows who tried it.
                Log.LogDebug(Level.Warning, "Current User: {0}; Current State: {1}", this.Username, this.State);
                // Login / Connect to the server
                Authorized = Authorize();

                // Example: this client at 105 and a server reporting 104 is a mismatch; a server
                // reporting 105 returns Running, which is true once the channel is open.
                var serverVersion = Remoting_GetVersion();
                if (serverVersion == RemotingClient.REMOTING_INTERFACE_VERSION) return this.Running;

                var invMsgEx = new InvalidMessageContractException(
                    $"This telveNia Manager Remoting Client (v{REMOTING_INTERFACE_VERSION}) is incompatible with the target service " +
                    $"{Endpoint.Address.Uri} (v{serverVersion}).");

                Log.LogException(invMsgEx, false);

                // The client is stopped before the error is reported, so it is closed whatever the
                // caller does next.
                Stop();

                if (UseDefaultExceptionHandling)
                {
                    // Only display a modal error message if specified.
                    if (displayError)
                    {
                        // ServiceNotification shows the box on the active desktop even when the
                        // process has no window of its own.
                        MessageBox.Show(
                            $"This telveNia Manager Remoting Client (v{REMOTING_INTERFACE_VERSION}) is incompatible with the target service " +
                            $"{Endpoint.Address.Uri} (v{serverVersion}).\r\n  " +
                            "Please make certain you have installed the most current console version.",
                            "telveNia Manager Server Connection Failure",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.ServiceNotification);
                    }
                }
                else throw invMsgEx;
            }
            catch (EndpointNotFoundException enfEx)
            {
                // Order matters here: EndpointNotFoundException, MessageSecurityException,
                // SecurityAccessDeniedException and FaultException all derive from
                // CommunicationException, and a general catch placed earlier would take them all.
                Log.LogException(enfEx, false);
                Stop();

                if (UseDefaultExceptionHandling)
                {
                    if (displayError)
                    {
                        MessageBox.Show(
                            $"An error occurred while connecting to the telveNia Manager Server Service '{Endpoint.Address.Uri}'.\r\n" +
                            $"({enfEx.Message})\r\n\r\n" +
                            " Please verify the server service is running.",
                            "telveNia Manager Server Connection Failure",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.ServiceNotification);
                    }
                }
                else throw new EndpointNotFoundException(
                        $"An error occurred while connecting to the telveNia Manager Server Service '{Endpoint.Address.Uri}'.", enfEx);
            }
            catch (TimeoutException tiex)
            {
                // A timeout is rethrown as a new TimeoutException that names the endpoint and
                // carries the original as inner exception.
                Log.LogException(tiex, false);
                Stop();

                if (UseDefaultExceptionHandling)
                {
                    if (displayError)
                    {
                        MessageBox.Show(
                            $"An error occurred while connecting to the telveNia Manager Server Service '{Endpoint.Address.Uri}'.\r\n" +
                            $"({tiex.Message})\r\n\r\n" +
                            " Please verify the server service is running.",
                            "telveNia Manager Server Connection Failure",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.ServiceNotification);
                    }
                }
                else throw new TimeoutException(
                        $"An error occurred while connecting to the telveNia Manager Server Service '{Endpoint.Address.Uri}'.", tiex);
            }
            catch (MessageSecurityException msgsex)
            {
                // AccessDenied is set for rejected credentials here and for denied access below,
                // but for no other failure.
                AccessDenied = true;
                Log.LogException(msgsex, false);
                Stop();

                if (UseDefaultExceptionHandling)
                {
                    if (displayError)
                    {
                        MessageBox.Show(
                            $"{msgsex.Message}\r\n\r\nThe specified username and/or password are invalid.",
                            "telveNia Manager Server Invalid Credentials",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.ServiceNotification);
                    }
                }
                else throw new MessageSecurityException(
                        $"The specified username and/or password are invalid. ({Endpoint.Address.Uri})", msgsex);
            }
            catch (SecurityAccessDeniedException sadex)
            {
                // Raised by the server's authorization or by a probe that turned an Access denied
                // fault into this type.
                AccessDenied = true;
                Log.LogException(sadex, false);
                Stop();

                if (UseDefaultExceptionHandling)
                {

                    if (displayError)
                    {
                        MessageBox.Show(
                            $"{sadex.Message}\r\n\r\n" +
                            $"You do not have permissions to access the telveNia Manager Server '{Endpoint.Address.Uri}'.",
                            "telveNia Manager Server Access Denied",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.ServiceNotification);
                    }
                }
                else throw new SecurityAccessDeniedException(
                    $"User '{Username}' does not have permission to access the server '{Endpoint.Address.Uri}'.", sadex);
            }
            catch (FaultException fe)
            {
                // Catches any fault not handled above; with default handling off it is rethrown as
                // a CommunicationException.
                Log.LogException(fe, false);
                Stop();

                if (UseDefaultExceptionHandling)
                {
                    if (displayError)
                    {
                        MessageBox.Show(
                            $"An error occurred while connecting to the telveNia Manager Server Service '{Endpoint.Address.Uri}'.\r\n" +
                            $"({fe.Message})\r\n\r\n" +
                            " Please verify the server service is running.",
                            "telveNia Manager Server Connection Failure",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.ServiceNotification);
                    }
                }
                else throw new CommunicationException(
                    $"An error occurred while connecting to the telveNia Manager Server Service '{Endpoint.Address.Uri}'.", fe);
            }
            catch(SocketException sex)
            {
                // SocketException is not a CommunicationException, so it only reaches here when it
                // was thrown unwrapped.
                Log.LogException(sex, false);
                Stop();

                if (UseDefaultExceptionHandling)
                {
                    if (displayError)
                    {
                        MessageBox.Show(
                            $"An error occurred while connecting to the telveNia Manager Server Service '{Endpoint.Address.Uri}'.\r\n" +
                            $"({sex.Message})\r\n\r\n" +
                            " Please verify the server service is running.",
                            "telveNia Manager Server Connection Failure",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.ServiceNotification);
                    }
                }
                else throw new CommunicationException(
                    $"An error occurred while connecting to the telveNia Manager Server Service '{Endpoint.Address.Uri}'.", sex);
            }
            catch (Exception ex)
            {
                // Everything else, including the version mismatch raised above, is logged with the
                // flag set to true.
                Log.LogException(ex, true);
                Stop();

                if (UseDefaultExceptionHandling)
                {
                    if (displayError)
                    {
                        MessageBox.Show(
                            $"An error occurred while connecting to the telveNia Manager Server Service '{Endpoint.Address.Uri}'.\r\n" +
                            $"({ex.Message})\r\n\r\n" +
                            " Please verify the server service is running.",
                            "telveNia Manager Server Connection Failure",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.ServiceNotification);
                    }
                }
                else throw new CommunicationException(
                    $"An error occurred while connecting to the telveNia Manager Server Service '{Endpoint.Address.Uri}'.", ex);
            }
            // Reached only after a handled failure, once Stop has closed or aborted the channel.
            return this.Running;
        }

        /// <summary>
        /// Closes only in Created, Opening or Opened, the states before Closing; a channel already
        /// Closing, Closed or Faulted is left alone. If Close throws, the error is logged and the
        /// channel aborted. Synchronized on this instance, like Start and HandleException.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Stop()
        {
            try
            {
                if(State < CommunicationState.Closing)
                {
                    // Close our connection here.
                    Close();
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                Abort();
            }
        }

        /// <summary>
        /// Stop, then Start with displayError left at true, so a failed restart may show a dialog.
        /// </summary>
        public void Restart()
        {
            Stop();
            Start();
        }

        public void Abort()
        {
            // WCF Client proxies MUST have Close() or Abort() called on them.  Failure to do
            // so will result in resources held until process exits!
            //
            // Microsoft "performance best practices":
            //   './client' platforms (i.e., .NET 4/WPF)
            //      - Cached by platform.
            //      - Recommend client create connection once on initialization, then reuse until exiting.
            //      - Can call connection.Abort() in exception handler to tear down after error, 
            //        user can restart process.
            client.Abort();
        }

        /// <summary>
        /// The console URI is unregistered and the user logged off while the channel still works;
        /// only then is the factory closed. Communication, timeout and disposal errors end in a
        /// silent Abort, and anything else is aborted and rethrown. These calls go straight to the
        /// channel rather than through the wrappers, so their errors stay inside this method.
        /// </summary>
        public void Close()
        {
            // A call that Mono's channel sends while it closes waits for its reply until SendTimeout (40 minutes):
            // the calls of other threads wait until the channel is closed, and then fail at once.
            lock (channelLock)
            try
            {
                // This call will notify the service to unregister this endpoint for status callbacks.
                // The service (if live) will in turn unregister any J-services and status clients - thus removing
                // this from our dirty list.  This should greatly improve performance (and memory) of the server's
                // ongoing active/passive service requests, at least at a console level.
                Channel.Console_Unregister(consoleUri);

                // Logoff
                LogOff();

                // Close proxy channel.
                ChannelFactory.Close();
            }
            catch(ObjectDisposedException)
            {
                // Guard against "Cannot access a disposed object... System.ServiceModel.ICommunicationObject" rare message
                // where complete .NET individual app re-deploy is recommended by the support website.
                Abort();
            }
            catch(CommunicationException)
            {
                // Network failures while closing are not reported; the channel is torn down
                // instead.
                Abort();
            }
            catch(TimeoutException)
            {
                Abort();
            }
            catch(Exception)
            {
                // Abort runs before the rethrow, so the channel is released even when the caller
                // sees the error.
                Abort();
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Handle the exception.
        /// </summary>
        /// <param name="method">Name of the method that threw it.</param>
        /// <param name="ex"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void HandleException(string method, Exception ex)
        {
            // Mono wraps a lost connection's SocketException in an IOException (and that in a CommunicationException).
            if((ex.GetBaseException() is SocketException) || 
                (ex is InvalidOperationException &&
                (ex.Message.Contains("The connection has been disabled.") || 
                ex.Message.Contains("The connection's current state is closed."))))
            {
                // Can be triggered by service/client application lifetime and app stop/start, use DEBUG to log and not error.
                Log.LogDebug("{0}: {1}", method, ex);

                // Connection issues, stop operation and trigger callback, if possible.
                Stop();
                // A socket error at the root of the exception chain, or one of the two
                // InvalidOperationException messages about a disabled or closed connection, counts
                // as a lost connection: the client is stopped, the static lost-connection handler
                // runs, and nothing is shown or thrown.
                if(lostConnCallback != null) lostConnCallback();
            }
            else if(ex is SecurityAccessDeniedException)
            {
                // Access denial is logged as a warning, and the calling method's name is written
                // into Source before the exception is handed on.
                Log.LogWarning("{0}: {1}", method, ex);

                // ex will get swallowed in this scenario - we should at least specify WHAT ELSE to generate a full trace.
                ex.Source = method;
                if(UseDefaultExceptionHandling)
                {
                    // With default handling on, the registered handler takes precedence over the
                    // message box.
                    if(ExceptionHandlerCallback != null) 
                        ExceptionHandlerCallback(ex);
                    else MessageBox.Show(
                        $"An error has occured in '{method}' : {ex.GetType().Name} '{ex.Message}' - Source : {ex.Source}",
                        "telveNia Manager Remoting Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else throw ex;
            }
            else if(ex is CommunicationException communicationException)
            {
                // An error related to the network has occured. All CommunicationExceptions can be retried. 

                Log.LogWarning("{0}: {1}", method, ex);
                // Any other CommunicationException, including its subclasses, is only logged and
                // passed to the handler when one is set. It is never shown or rethrown, so the
                // calling wrapper then returns its fallback value.
                if (ExceptionHandlerCallback != null) ExceptionHandlerCallback(ex);
            }
            else if(ex is CommunicationObjectFaultedException communicationObjectFaultedException)
            {
                // An attempt was made to communicate on a CommunicationObject (such as a channel factory or channel) that is in a faulted state. Note that the CommunicationObjectFaultedException cannot be retried.

                Log.LogWarning("{0}: {1}", method, ex);
                if (ExceptionHandlerCallback != null) ExceptionHandlerCallback(ex);
            }
            else if(ex is ObjectDisposedException objectDisposedException)
            {
                // A method was called on an object that has already been disposed. An example of an ObjectDisposedException is attempting to use a proxy that has already been closed.

                Log.LogWarning("{0}: {1}", method, ex);
                // Like the communication branch, this never shows a box or rethrows, whatever
                // UseDefaultExceptionHandling says.
                if(ExceptionHandlerCallback != null) ExceptionHandlerCallback(ex);
            }
            else if(ex is ThreadAbortException)
            {
                // A thread abort is ignored without logging; the runtime raises it again at the
                // end of the catch block that called this method.
                return;
            }
            else
            {
                Log.LogWarning("{0}: {1}", method, ex);
                // Unclassified exceptions follow the same rules as access denial: the handler,
                // else a message box, or a rethrow when default handling is off.
                if (UseDefaultExceptionHandling)
                {
                    if (ExceptionHandlerCallback != null)
                        ExceptionHandlerCallback(ex);
                    else MessageBox.Show(
                        $"An error has occured in '{method}' : {ex.GetType().Name} '{ex.Message}' - Source : {ex.Source}",
                        "telveNia Manager Remoting Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else throw ex;
            }
        }

        #region Authentication

        /// <summary>
        /// Determines whether the user is authorized to utilize the Manager Remoting Service (MRS).
        /// </summary>
        /// <returns>Successful authentication.</returns>
        public bool Authorize()
        {
            // Stores the server's answer in Authorized and returns it. Every exception is logged
            // and rethrown, so Start's catches and the identity loop in TestConnection see the
            // original type. MessageSecurityException is logged at warning level; TestConnection
            // catches it while it searches for the server identity.
            try
            {
                Authorized = Channel.Authorize();

                Log.LogDebug(Level.Warning,"Endpoint.Binding.SendTimeout: {0}", Endpoint.Binding.SendTimeout);
            }
            catch (MessageSecurityException mse)
            {
                Log.LogException(Level.Warning, mse, false);
                throw mse;
            }
            catch(FaultException fe)
            {
                Log.LogException(fe, "User: {0}", Username);
                throw fe;
            }
            catch (Exception ex)
            {
                Log.LogException(ex, "User: {0}", Username);
                throw ex;
            }
            return Authorized;
        }

        /// <summary>
        /// Log out of the server.
        /// </summary>
        /// <returns></returns>
        public bool LogOff()
        {
            // Returns the server's answer. Security and protocol errors return false after a
            // warning, and other errors are rethrown. Authorized is false afterwards in every
            // case, including a true answer.
            try
            {
                return Channel.LogOff();
            }
            catch (MessageSecurityException mse)
            {
                Log.LogException(Level.Warning, mse, false, "User: {0}", Username);
            }
            catch (ProtocolException pe)
            {
                Log.LogException(Level.Warning, pe, false, "User: {0}", Username);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, "User: {0}", Username);
                throw ex;
            }
            finally
            {
                Authorized = false;
            }
            return false;
        }
        #endregion

        #region Access Control

        /// <summary>
        /// Returns the list of Ui elements which the authenticated WCF user can access using our GUI - enumerates the group
        /// roles and combined privilege sets.
        /// </summary>
        /// <param name="groupId">Optional Group context by which we can resolve access controls.</param>
        /// <returns>List of authorized UI elements.</returns>
        public List<UiElementName> GetAuthorizedUiElements(int groupId = 0)
        {
            // Unlike the operation wrappers further down, the access-control queries neither check
            // Running nor catch anything, so every channel exception reaches the caller.
            return Channel.GetAuthorizedUiElements(groupId);
        }

        /// <summary>
        /// Returns the list of Ui elements which the authenticated WCF user can access using our GUI - enumerates the group
        /// roles and combined privilege sets.
        /// </summary>
        /// <param name="groupId">Optional Group context by which we can resolve access controls.</param>
        /// <returns>List of authorized UI elements.</returns>
        public List<string> GetAuthorizedUiElementNames(int groupId = 0)
        {
            // Same query as GetAuthorizedUiElements but returning plain names; exceptions reach
            // the caller.
            return Channel.GetAuthorizedUiElementNames(groupId);
        }

        /// <summary>
        /// Returns the list of Ui elements which the authenticated WCF user cannot access using our GUI - enumerates the group
        /// roles and combined privilege sets.
        /// </summary>
        /// <param name="groupId">Optional Group context by which we can resolve access controls.</param>
        /// <returns>List of unauthorized UI elements.</returns>
        public List<UiElementName> GetUnauthorizedUiElements(int groupId = 0)
        {
            // The complement of the authorized list, computed by the server; exceptions reach the
            // caller.
            return Channel.GetUnauthorizedUiElements(groupId);
        }

        /// <summary>
        /// Returns the list of Ui element names (strings) which the authenticated WCF user cannot access using our 
        /// GUI - enumerates the group roles and combined privilege sets.
        /// </summary>
        /// <param name="groupId">Optional Group context by which we can resolve access controls.</param>
        /// <returns>List of unauthorized UI element names.</returns>
        public List<string> GetUnauthorizedUiElementNames(int groupId = 0)
        {
            // String form of the unauthorized list; no guard and no catch.
            return Channel.GetUnauthorizedUiElementNames(groupId);
        }

        /// <summary>
        /// Determines whether the authenticated WCF user has any access in the given Group.
        /// </summary>
        /// <param name="groupId">Optional Group context by which we can resolve access controls.</param>
        /// <returns>True if the user has any involvement (Admin or below) in the requested group.</returns>
        public bool HasAccess(int groupId = 0)
        {
            // Group 0 is sent when no group is given; the server decides what it stands for.
            return Channel.HasAccess(groupId);
        }

        /// <summary>
        /// Determines whether the authenticated WCF user has a specific group privilege.
        /// </summary>
        /// <param name="privilege">The specific privilege to determine excess.</param>
        /// <param name="groupId">Optional Group context by which we can resolve access controls.</param>
        /// <returns>True if the user has the requested privilege in this group.</returns>
        public bool HasPrivilege(Privilege privilege, int groupId = 0)
        {
            // One privilege checked in one group, answered by the server; a closed channel throws
            // here.
            return Channel.HasPrivilege(privilege, groupId);
        }

        /// <summary>
        /// Determines whether the authenticated WCF user has all of a list of group privileges.
        /// </summary>
        /// <param name="groupId">Optional Group context by which we can resolve access controls.</param>
        /// <param name="privileges">The list of privileges to determine excess.</param>
        /// <returns>True if the user has the requested privilege in this group.</returns>
        public bool HasPrivileges(int groupId, params Privilege[] privileges)
        {
            // privileges is a params array, so a call with none sends an empty array.
            return Channel.HasPrivileges(groupId, privileges);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Poll the server for Recovery Client updates.
        /// </summary>
        /// <returns>True if the current in-service list count is different from the last - IOW we should Get the list again.</returns>
        public bool RefreshRecovery()
        {
            // Example: a first poll of 7 against the initial -1 returns true and stores 7; a
            // second poll of 7 returns false; a poll of 8 returns true. A -1, returned when not
            // running or after a handled failure, returns false and keeps the stored count.
            rcvCnt = Recovery_UpdateCount();
            if (rcvCnt != -1 && rcvCnt != rcvOldCnt)
            {
                rcvOldCnt = rcvCnt;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Poll the server for Thin Client updates.
        /// </summary>
        /// <returns>True if the current in-service list count is different from the last - IOW we should Get the list again.</returns>
        public bool RefreshThinClient()
        {
            // Same scheme with the thin-client counters, kept apart from the recovery ones.
            tcCnt = ThinClient_UpdateCount();
            if (tcCnt != -1 && tcCnt != tcOldCnt)
            {
                tcOldCnt = tcCnt;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Goes straight to the channel with no Running check; exceptions reach the caller.
        /// </summary>
        public Version GetRemotingVersion()
        {
            return Channel.GetRemotingVersion();
        }
        #endregion

        #region IRemoteServer

        /// <summary>
        /// Called by Start right after Authorize. It has no guard, so a failure here falls into
        /// Start's catches.
        /// </summary>
        public int Remoting_GetVersion()
        {
            return Channel.Remoting_GetVersion();
        }

        /// <summary>
        /// Pattern shared by the wrappers that follow: while Running the call goes through Channel,
        /// and a failure goes to HandleException, which may rethrow. Otherwise, and whenever the
        /// client is not running, a fallback is returned, here an empty string.
        /// </summary>
        public string Remoting_GetServiceProperty(string name)
        {
            if (Running)
            {
                try
                {
                    return Channel.Remoting_GetServiceProperty(name);
                }
                catch (Exception ex) { HandleException("Remoting_GetServiceProperty", ex); }
            }
            return string.Empty;
        }

        #region File/Path Sharing Services

        /// <summary>
        /// Registers this remote channel for status updates.
        /// </summary>
        /// <param name="uri">Optional parameter which subscribes a duplex host URI in addition to this channel.</param>
        public bool Console_Register(Uri uri = null)
        {
            // consoleUri is stored before the call, so Close and the RPC_ wrappers use it even
            // when this registration failed. A null uri registers only this channel.
            if (Running)
            {
                try
                {
                    consoleUri = uri; // This uri is ALSO subscribed to status updates if supplied.
                    return Channel.Console_Register(uri);
                }
                catch (Exception ex) { HandleException("Console_Register", ex); }
            }
            return false;
        }

        /// <summary>
        /// Unregisters this remote channel URO from status updates.
        /// </summary>
        /// <param name="uri">Optional URI to unsubscribe in addition to this channel.</param>
        /// <returns></returns>
        public bool Console_Unregister(Uri uri = null)
        {
            // Leaves consoleUri unchanged; Close later unregisters whatever URI is stored there.
            if (Running)
            {
                try
                {
                    return Channel.Console_Unregister(uri);
                }
                catch (Exception ex) { HandleException("Console_Unregister", ex); }
            }
            return false;
        }

        /// <summary>
        /// False means either no share or no answer; the two cases cannot be told apart here.
        /// </summary>
        public bool Share_Exists()
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_Exists();
                }
                catch (Exception ex) { HandleException("Share_Exists", ex); }
            }
            return false;
        }

        /// <summary>
        /// Empty string when not running or after a handled failure.
        /// </summary>
        public string Share_GetUncPath()
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_GetUncPath();
                }
                catch (Exception ex) { HandleException("Share_GetUncPath", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same fallback as Share_GetUncPath, for the address-based form of the path.
        /// </summary>
        public string Share_GetIpUncPath()
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_GetIpUncPath();
                }
                catch (Exception ex) { HandleException("Share_GetIpUncPath", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// Empty string when not running or after a handled failure.
        /// </summary>
        public string Share_GetUsername()
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_GetUsername();
                }
                catch (Exception ex) { HandleException("Share_GetUsername", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the password text as the server sends it, or an empty string on failure.
        /// </summary>
        public string Share_GetPassword()
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_GetPassword();
                }
                catch (Exception ex) { HandleException("Share_GetPassword", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// Logs the exception to the console log first; HandleException then logs it again
        /// according to its own branch.
        /// </summary>
        public DirectoryInfo Share_GetImageStoreInfo()
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_GetImageStoreInfo();
                }
                catch (Exception ex)
                {
                    Brimelio.Manager.Logging.ConsoleLog.LogException(ex, true);
                    HandleException("Share_GetImageStoreInfo", ex);
                }
            }
            return null;
        }

        /// <summary>
        /// The three strings are forwarded to the server in one call; failures are reported under
        /// the label Share_ConnectRemoteShare.
        /// </summary>
        public bool Share_CanConnectRemoteShare(string uncPath, string fullUsername, string password)
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_CanConnectRemoteShare(uncPath, fullUsername, password);
                }
                catch (Exception ex) { HandleException("Share_ConnectRemoteShare", ex); }
            }
            return false;
        }

        /// <summary>
        /// Null when not running or after a handled failure.
        /// </summary>
        public DirectoryInfo Share_GetDirectoryInfo(string fullPath)
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_GetDirectoryInfo(fullPath);
                }
                catch (Exception ex) { HandleException("Share_GetDirectoryInfo", ex); }
            }
            return null;
        }

        /// <summary>
        /// Null rather than an empty array on failure, so callers must check before iterating.
        /// </summary>
        public RemoteFileSystemInfo[] Share_GetFileSystemInfos(string fullPath)
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_GetFileSystemInfos(fullPath);
                }
                catch (Exception ex) { HandleException("Share_GetFileSystemInfos", ex); }
            }
            return null;
        }

        /// <summary>
        /// searchPattern and searchOption are passed unchanged; the search itself runs on the
        /// server.
        /// </summary>
        public RemoteFileSystemInfo[] Share_SearchFileSystemInfos(string directoryFullPath, 
            string searchPattern, SearchOption searchOption)
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_SearchFileSystemInfos(directoryFullPath, searchPattern, searchOption);
                }
                catch (Exception ex) { HandleException("Share_SearchFileSystemInfos", ex); }
            }
            return null;
        }

        /// <summary>
        /// Null rather than an empty array on failure.
        /// </summary>
        public SerializableFileVersionInfo[] Share_GetFileVersionInfos(string directoryFullPath, string searchPattern, SearchOption searchOption)
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_GetFileVersionInfos(directoryFullPath, searchPattern, searchOption);
                }
                catch (Exception ex) { HandleException("Share_GetFileVersionInfos", ex); }
            }
            return null;
        }

        /// <summary>
        /// False also when the client is not running.
        /// </summary>
        public bool Share_DirectoryExists(string fullPath)
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_DirectoryExists(fullPath);
                }
                catch (Exception ex) { HandleException("Share_DirectoryExists", ex); }
            }
            return false;
        }

        /// <summary>
        /// Null when no directory information came back.
        /// </summary>
        public DirectoryInfo Share_CreateDirectory(string fullPath)
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_CreateDirectory(fullPath);
                }
                catch (Exception ex) { HandleException("Share_CreateDirectory", ex); }
            }
            return null;
        }

        /// <summary>
        /// False also when the client is not running.
        /// </summary>
        public bool Share_FileExists(string fullPath)
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_FileExists(fullPath);
                }
                catch (Exception ex) { HandleException("Share_FileExists", ex); }
            }
            return false;
        }

        /// <summary>
        /// Returns what the server reports for the block, or 0 when not running or after a handled
        /// failure. The upload methods below call the channel directly instead of this wrapper.
        /// </summary>
        public int Share_UploadFileBlock(string destinationPath, FileMode mode, byte[] buffer, int count)
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_UploadFileBlock(destinationPath, mode, buffer, count);
                }
                catch (Exception ex) { HandleException("Share_UploadFileBlock", ex); }
            }
            return 0;
        }

        /// <summary>
        /// Example: a 150,000 byte file goes out as blocks of 65,535, 65,535 and 18,930 bytes; the
        /// first uses FileMode.Create, so an older file at the destination is replaced, and the
        /// rest use Append. An empty file sends no block and still returns true. A failure on any
        /// block stops the upload and goes to HandleException.
        /// </summary>
        public bool Share_UploadFile(string sourcePath, string destinationPath)
        {
            if (Running)
            {
                try
                {
                    // Read may return fewer bytes than the buffer holds; count, not the buffer
                    // length, is what each block call sends.
                    byte[] buffer = new byte[65535];
                    var fInfo = new FileInfo(sourcePath);
                    int count = 0;
                    int total = 0;
                    using (var stream = fInfo.OpenRead())
                    {
                        int i = 0;
                        // The loop ends when Read returns 0 at the end of the file.
                        while (0 < (count = stream.Read(buffer, 0, buffer.Length)))
                        {
                            total += Channel.Share_UploadFileBlock(
                                destinationPath, (i == 0 ? FileMode.Create : FileMode.Append), buffer, count);
                            i++;
                        }
                    }
                    return true;
                }
                catch (Exception ex) { HandleException("Share_UploadFile", ex); }
            }
            return false;
        }

        /// <summary>
        /// Asynchronously uploads a file to the server.  Ensure path points to IP.
        /// </summary>
        /// <param name="sourcePath">Full path to local source file.</param>
        /// <param name="destinationPath">Full path to remote destination file.</param>
        /// <param name="doneCallback">Async callback after the upload completes.</param>
        /// <param name="progressCallback">Async callback to update the caller regarding upload progress.</param>
        /// <param name="stateData">Generic parameter</param>
        /// <returns></returns>
		public IAsyncResult Share_AsyncUploadFile(string sourcePath, string destinationPath, AsyncCallback doneCallback, 
            ReportProgressCallback progressCallback, object stateData)
        {
            // Starts the upload on a pool thread through the delegate's BeginInvoke and returns
            // its IAsyncResult, or null when not running or when starting it failed. doneCallback
            // receives the FileUploadState as AsyncState; its result holds true or the exception
            // that stopped the upload.
            FileUploadState state;
            if (Running)
            {
                try
                {
                    state = new FileUploadState() { stateData = stateData };

                    // Runs on the pool thread and reads the source file there; the caller's thread
                    // returns as soon as BeginInvoke does.
                    RemoteAsyncDelegate uload = new RemoteAsyncDelegate(() =>
                    {
                        var callback = progressCallback;

                        byte[] buffer = new byte[65535];
                        var fInfo = new FileInfo(sourcePath);
                        int count = 0;
                        int percent = 0;
                        double total = 0;

                        try
                        {
                            using (var stream = fInfo.OpenRead())
                            {
                                int i = 0;
                                while (0 < (count = stream.Read(buffer, 0, buffer.Length)))
                                {
                                    total += Channel.Share_UploadFileBlock(
                                        destinationPath, i == 0 ? FileMode.Create : FileMode.Append, buffer, count);

                                    // Percent of the file length the server has accepted so far.
                                    // Example: blocks of 65,535, 65,535 and 18,930 bytes of a
                                    // 150,000 byte file give 43, 87 and 100, and only 100 is
                                    // reported because the others are not multiples of 5.
                                    var prog = (int)((total * 100.0) / stream.Length);

                                    // throttle percentage notification to every 5%
                                    if (percent < prog && (prog % 5) == 0)
                                    {
                                        Log.LogDebug(Level.Warning, "Uploading \"{0}\" progress: {1:D3}%", fInfo.Name, prog);
                                        // percent changes only when a value is reported, so each
                                        // notification is higher than the one before.
                                        if (callback != null) callback(percent = prog, stateData);
                                    }
                                    i++;
                                }
                            }
                            // The same value goes into the state object and the delegate's return,
                            // so either EndInvoke or the state can read it.
                            return state.result = true;
                        }
                        catch (Exception ex)
                        {
                            Log.LogException(ex, true);
                            // Errors inside the worker are logged and returned instead of being
                            // passed to HandleException, so a lost connection during an async
                            // upload does not stop the client.
                            return state.result = ex;
                        }
                    });

                    // state doubles as AsyncState for doneCallback.
                    return uload.BeginInvoke(doneCallback, state);
                }
                catch (Exception ex) { HandleException("Share_AsyncUploadFile", ex); }
            }
            return null;
        }

        /// <summary>
        /// False when not running, after a handled failure, or when the server answers false.
        /// </summary>
        public bool Share_DeletePath(string subPath)
        {
            if (Running)
            {
                try
                {
                    return Channel.Share_DeletePath(subPath);
                }
                catch (Exception ex) { HandleException("Share_DeletePath", ex); }
            }
            return false;
        }

        #endregion

        #region RecoveryClientList
        /// <summary>
        /// Returns a list of the most current DHCP address leases on the current delegated scopes.
        /// </summary>
        /// <returns></returns>
        public List<string> Recovery_GetAddressList()
        {
            // An empty list, never null, when not running or after a handled failure.
            if (Running)
            {
                try
                {
                    return Channel.Recovery_GetAddressList();
                }
                catch (Exception ex) { HandleException("Recovery_GetAddressList", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// Returns a list of recently utilized MAC addresses.
        /// </summary>
        /// <returns></returns>
        public List<string> Recovery_GetMacHistory()
        {
            // Empty list on failure; the log label reads Recovery_GetMACHistory.
            if (Running)
            {
                try
                {
                    return Channel.Recovery_GetMacHistory();
                }
                catch (Exception ex) { HandleException("Recovery_GetMACHistory", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// Void wrappers like this one give callers no sign of failure unless HandleException
        /// rethrows.
        /// </summary>
        public void Recovery_Add(string mac)
        {
            if (Running)
            {
                try
                {
                    Channel.Recovery_Add(mac);
                }
                catch (Exception ex) { HandleException("Recovery_Add", ex); }
            }
        }

        /// <summary>
        /// No result either way; a lost connection shows up only through the lost-connection
        /// handler.
        /// </summary>
        public void Recovery_Remove(string mac)
        {
            if (Running)
            {
                try
                {
                    Channel.Recovery_Remove(mac);
                }
                catch (Exception ex) { HandleException("Recovery_Remove", ex); }
            }
        }

        /// <summary>
        /// The state change happens on the server; nothing is returned.
        /// </summary>
        public void Recovery_TogglePXE(string mac)
        {
            if (Running)
            {
                try
                {
                    Channel.Recovery_TogglePXE(mac);
                }
                catch (Exception ex) { HandleException("Recovery_TogglePXE", ex); }
            }
        }

        /// <summary>
        /// bEnable is forwarded as given with the MAC address.
        /// </summary>
        public void Recovery_EnablePXE(string mac, bool bEnable)
        {
            if (Running)
            {
                try
                {
                    Channel.Recovery_EnablePXE(mac, bEnable);
                }
                catch (Exception ex) { HandleException("Recovery_EnablePXE", ex); }
            }
        }

        /// <summary>
        /// Nothing is returned, so a caller cannot tell a sent request from a skipped one.
        /// </summary>
        public void Recovery_WakeOnLAN(string mac)
        {
            if (Running)
            {
                try
                {
                    Channel.Recovery_WakeOnLAN(mac);
                }
                catch (Exception ex) { HandleException("Recovery_WakeOnLAN", ex); }
            }
        }

        /// <summary>
        /// Failures are logged under Recovery_WakeOnLAN, the same label as the MAC-only variant.
        /// </summary>
        public void Recovery_WakeOnLANWithIp(string mac, string ip)
        {
            if (Running)
            {
                try
                {
                    Channel.Recovery_WakeOnLANWithIp(mac, ip);
                }
                catch (Exception ex) { HandleException("Recovery_WakeOnLAN", ex); }
            }
        }

        /// <summary>
        /// False when not running or after a handled failure.
        /// </summary>
        public bool Recovery_CanRecover()
        {
            if (Running)
            {
                try
                {
                    return Channel.Recovery_CanRecover();
                }
                catch (Exception ex) { HandleException("Recovery_CanRecover", ex); }
            }
            return false;
        }

        /// <summary>
        /// Clears on the server; the local counters used by RefreshRecovery are not reset.
        /// </summary>
        public void Recovery_Clear()
        {
            if (Running)
            {
                try
                {
                    Channel.Recovery_Clear();
                }
                catch (Exception ex) { HandleException("Recovery_Clear", ex); }
            }
        }

        /// <summary>
        /// -1 tells RefreshRecovery that no count is available, both when not running and after a
        /// handled failure.
        /// </summary>
        public int Recovery_UpdateCount()
        {
            if (Running)
            {
                try
                {
                    return Channel.Recovery_UpdateCount();
                }
                catch (Exception ex) { HandleException("Recovery_UpdateCount", ex); }
            }
            return -1;
        }

        /// <summary>
        /// Null when not running or after a handled failure; a null from the server passes through
        /// unchanged.
        /// </summary>
        public RecoveryClient Recovery_Get(string mac)
        {
            if (Running)
            {
                try
                {
                    return Channel.Recovery_Get(mac);
                }
                catch (Exception ex) { HandleException("Recovery_Get", ex); }
            }
            return null;
        }

        /// <summary>
        /// An empty list, never null, when not running or failing.
        /// </summary>
        public List<RecoveryClient> Recovery_GetClientList()
        {
            if (Running)
            {
                try
                {
                    return Channel.Recovery_GetClientList();
                }
                catch (Exception ex) { HandleException("Recovery_GetClientList", ex); }
            }
            return new List<RecoveryClient>();
        }

        /// <summary>
        /// Same empty-list fallback as Recovery_GetClientList.
        /// </summary>
        public List<RecoveryClient> Recovery_RefreshClientList()
        {
            if (Running)
            {
                try
                {
                    return Channel.Recovery_RefreshClientList();
                }
                catch (Exception ex) { HandleException("Recovery_RefreshClientList", ex); }
            }
            return new List<RecoveryClient>();
        }

        /// <summary>
        /// Null when not running or after a handled failure.
        /// </summary>
        public RecoveryClient Recovery_RefreshClient(string mac)
        {
            if (Running)
            {
                try
                {
                    return Channel.Recovery_RefreshClient(mac);
                }
                catch (Exception ex) { HandleException("Recovery_RefreshClient", ex); }
            }
            return null;
        }

        /// <summary>
        /// False also when no answer arrives, so it cannot tell a dead client from a lost
        /// connection.
        /// </summary>
        public bool Recovery_IsAlive(string mac)
        {
            if (Running)
            {
                try
                {
                    return Channel.Recovery_IsAlive(mac);
                }
                catch (Exception ex) { HandleException("Recovery_IsAlive", ex); }
            }
            return false;
        }

        /// <summary>
        /// False when not running or after a handled failure.
        /// </summary>
        public bool Recovery_IsBusy(string mac)
        {
            if (Running)
            {
                try
                {
                    return Channel.Recovery_IsBusy(mac);
                }
                catch (Exception ex) { HandleException("Recovery_IsBusy", ex); }
            }
            return false;
        }

        /// <summary>
        /// The flags are sent in the order cloning, restore, compressed, followed by the path;
        /// swapping them at a call site changes the operation.
        /// </summary>
        public bool Recovery_Backup(string mac, bool bCloning, bool bRestore, bool bCompressed, string path)
        {
            if (Running)
            {
                try
                {
                    return Channel.Recovery_Backup(mac, bCloning, bRestore, bCompressed, path);
                }
                catch (Exception ex) { HandleException("Recovery_Backup", ex); }
            }
            return false;
        }

        /// <summary>
        /// Same operation with an explicit account for the path; failures share the Recovery_Backup
        /// label.
        /// </summary>
        public bool Recovery_BackupWithCreds(string mac, bool bCloning, bool bRestore, bool bCompressed, 
            string path, string username, string password)
        {
            if (Running)
            {
                try
                {
                    return Channel.Recovery_BackupWithCreds(mac, bCloning, bRestore, bCompressed, path, username, password);
                }
                catch (Exception ex) { HandleException("Recovery_Backup", ex); }
            }
            return false;
        }

        /// <summary>
        /// Empty string when no log could be read.
        /// </summary>
        public string Recovery_GetLog(string mac)
        {
            if (Running)
            {
                try
                {
                    return Channel.Recovery_GetLog(mac);
                }
                catch (Exception ex) { HandleException("Recovery_GetLog", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// pollForStatus defaults to false and is forwarded unchanged.
        /// </summary>
        public bool Recovery_DeployFirmwarePackage(string mac, string fwName, bool pollForStatus = false)
        {
            if (Running)
            {
                try
                {
                    return Channel.Recovery_DeployFirmwarePackage(mac, fwName, pollForStatus);
                }
                catch (Exception ex) { HandleException("Recovery_DeployFirmwarePackage", ex); }
            }
            return false;
        }

        /// <summary>
        /// False when the cancel did not go out or was refused.
        /// </summary>
        public bool Recovery_CancelTask(string mac)
        {
            if (Running)
            {
                try
                {
                    return Channel.Recovery_CancelTask(mac);
                }
                catch (Exception ex) { HandleException("Recovery_CancelTask", ex); }
            }
            return false;
        }

        /// <summary>
        /// reboot selects between the two requests on the server; nothing comes back.
        /// </summary>
        public void Recovery_Shutdown(string mac, bool reboot)
        {
            if (Running)
            {
                try
                {
                    Channel.Recovery_Shutdown(mac, reboot);
                }
                catch (Exception ex) { HandleException("Recovery_Shutdown", ex); }
            }
        }

        /// <summary>
        /// path is forwarded unchanged; an empty string is returned when not running or on failure.
        /// </summary>
        public string Recovery_ExecCGI(string mac, string path)
        {
            if (Running)
            {
                try
                {
                    return Channel.Recovery_ExecCGI(mac, path);
                }
                catch (Exception ex) { HandleException("Recovery_ExecCGI", ex); }
            }
            return string.Empty;
        }
        #endregion

        #region ThinClientList
        /// <summary>
        /// Returns the specified Thin Client from the active Thin Client list, by ID.
        /// </summary>
        /// <param name="id">SerialNumber preferred</param>
        /// <returns>ThinClient or NULL</returns>
        public ThinClient ThinClient_Get(string id)
        {
            // The id is part of the failure label, so the log shows which client was requested.
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_Get(id);
                }
                catch (Exception ex) { HandleException($"ThinClient_Get ({id})", ex); }
            }
            return null;
        }

        /// <summary>
        /// Failures are logged under the ThinClient_Get label together with the id.
        /// </summary>
        public ThinClient ThinClient_GetGroupMember(string id, int grpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_GetGroupMember(id, grpid);
                }
                catch (Exception ex) { HandleException($"ThinClient_Get ({id})", ex); }
            }
            return null;
        }

        /// <summary>
        /// Empty string when no user could be read.
        /// </summary>
        public string ThinClient_GetActiveUser(string id)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_GetActiveUser(id);
                }
                catch (Exception ex) { HandleException($"ThinClient_GetActiveUser ({id})", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// Two fallbacks: -1 when not running and 0 after a handled failure, because the catch
        /// returns directly.
        /// </summary>
        public int ThinClient_Count()
        {
            if (Running)
            {

                try
                {
                    return Channel.ThinClient_Count();
                }
                catch (Exception ex) { HandleException("ThinClient_Count", ex); return 0; }
            }
            return -1;
        }

        /// <summary>
        /// The catch returns a new empty list itself, so the caller never gets null.
        /// </summary>
        public List<string> ThinClient_GetAllIdList()
        {
            if (Running)
            {

                try
                {
                    return Channel.ThinClient_GetAllIdList();
                }
                catch (Exception ex) { HandleException("ThinClient_GetAllIdList", ex); return new List<string>(); }
            }
            return new List<string>();
        }

        /// <summary>
        /// All three id-list queries log failures under ThinClient_GetIdList.
        /// </summary>
        public List<string> ThinClient_GetRootIdList()
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_GetRootIdList();
                }
                catch (Exception ex) { HandleException("ThinClient_GetIdList", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// Empty list when the group cannot be read.
        /// </summary>
        public List<string> ThinClient_GetGroupIdList(int grpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_GetGroupIdList(grpid);
                }
                catch (Exception ex) { HandleException("ThinClient_GetIdList", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// criteria is forwarded as a plain string; its meaning is up to the server.
        /// </summary>
        public List<string> ThinClient_GetIdListWhere(string criteria)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_GetIdListWhere(criteria);
                }
                catch (Exception ex) { HandleException("ThinClient_GetIdList", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// The three client-list queries share the ThinClient_GetClientList label.
        /// </summary>
        public List<ThinClient> ThinClient_GetRootClientList()
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_GetRootClientList();
                }
                catch (Exception ex) { HandleException("ThinClient_GetClientList", ex); }
            }
            return new List<ThinClient>();
        }

        /// <summary>
        /// Empty list when the group cannot be read.
        /// </summary>
        public List<ThinClient> ThinClient_GetGroupClientList(int grpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_GetGroupClientList(grpid);
                }
                catch (Exception ex) { HandleException("ThinClient_GetClientList", ex); }
            }
            return new List<ThinClient>();
        }

        /// <summary>
        /// criteria is passed through unchanged, as in ThinClient_GetIdListWhere.
        /// </summary>
        public List<ThinClient> ThinClient_GetClientListWhere(string criteria)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_GetClientListWhere(criteria);
                }
                catch (Exception ex) { HandleException("ThinClient_GetClientList", ex); }
            }
            return new List<ThinClient>();
        }

        /// <summary>
        /// When not running or after a failure the tuple holds an empty list, zero totals and
        /// hasMore false, the same shape as an empty last page.
        /// </summary>
        public (List<ThinClient> items, int totalCount, int filteredCount, bool hasMore) ThinClient_GetGroupClientListPaginated(int grpid, int page, int pageSize, 
            int? platformFilter = null, int? agentFilter = null, string sortBy = null, string sortDirection = null, string searchString = null)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_GetGroupClientListPaginated(grpid, page, pageSize, platformFilter, agentFilter, sortBy, sortDirection, searchString);
                }
                catch (Exception ex) { HandleException("ThinClient_GetGroupClientListPaginated", ex); }
            }
            return (new List<ThinClient>(), 0, 0, false);
        }

        /// <summary>
        /// Same query with the search string as a required argument placed before the paging
        /// values; the fallback tuple matches the other variant.
        /// </summary>
        public (List<ThinClient> items, int totalCount, int filteredCount, bool hasMore) ThinClient_GetGroupClientListPaginatedWithSearch(int grpid, string searchString, int page, int pageSize,
            int? platformFilter = null, int? agentFilter = null, string sortBy = null, string sortDirection = null)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_GetGroupClientListPaginatedWithSearch(grpid, searchString, page, pageSize, 
                        platformFilter, agentFilter, sortBy, sortDirection);
                }
                catch (Exception ex) { HandleException("ThinClient_GetGroupClientListPaginatedWithSearch", ex); }
            }
            return (new List<ThinClient>(), 0, 0, false);
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<string> ThinClient_GetAllIpList()
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_GetAllIpList();
                }
                catch (Exception ex) { HandleException("ThinClient_GetAllIpList", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// Empty list when the group's addresses cannot be read.
        /// </summary>
        public List<string> ThinClient_GetIpList(int grpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_GetIpList(grpid);
                }
                catch (Exception ex) { HandleException("ThinClient_GetIpList", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// No sign of failure reaches the caller unless HandleException rethrows.
        /// </summary>
        public void ThinClient_Delete(string id)
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClient_Delete(id);
                }
                catch (Exception ex) { HandleException("ThinClient_Delete", ex); }
            }
        }

        /// <summary>
        /// Adds by id into the given group; nothing is returned.
        /// </summary>
        public void ThinClient_AddLogicalClient(string id, int grpid)
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClient_AddLogicalClient(id, grpid);
                }
                catch (Exception ex) { HandleException("ThinClient_AddLogicalClient", ex); }
            }
        }

        /// <summary>
        /// Failures are reported as ThinClient_Delete.
        /// </summary>
        public void ThinClient_DeleteFromGroup(string id, int grpid)
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClient_DeleteFromGroup(id, grpid);
                }
                catch (Exception ex) { HandleException("ThinClient_Delete", ex); }
            }
        }

        /// <summary>
        /// Arguments are forwarded in the order id, grpid, ngrpid.
        /// </summary>
        public void ThinClient_Move(string id, int grpid, int ngrpid)
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClient_Move(id, grpid, ngrpid);
                }
                catch (Exception ex) { HandleException("ThinClient_Move", ex); }
            }
        }

        /// <summary>
        /// The whole ThinClient object is sent to the server.
        /// </summary>
        public void ThinClient_UpdateEntry(ThinClient tc)
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClient_UpdateEntry(tc);
                }
                catch (Exception ex) { HandleException("ThinClient_UpdateEntry", ex); }
            }
        }

        /// <summary>
        /// Triggers a recurring discovery process on the server.
        /// </summary>
        public void ThinClient_Discovery()
        {
            // Returns once the server call returns; it does not wait for the discovery itself.
            if (Running)
            {
                try
                {
                    Channel.ThinClient_Discovery();
                }
                catch (Exception ex) { HandleException("ThinClient_Discovery", ex); }
            }
        }

        /// <summary>
        /// ipList.Count is read for the log line inside the try, so a null list ends up in
        /// HandleException as a NullReferenceException.
        /// </summary>
        public void ThinClient_Refresh(List<string> ipList)
        {
            if (Running)
            {
                try
                {
                    Log.LogDebug(Level.Warning,"IP count: {0}", ipList.Count);
                    Channel.ThinClient_Refresh(ipList);
                }
                catch (Exception ex) { HandleException("ThinClient_Refresh", ex); }
            }
        }

        /// <summary>
        /// Logs the id count first; a null list takes the same path into HandleException.
        /// </summary>
        public void ThinClient_RefreshClients(List<string> idList)
        {
            if (Running)
            {
                try
                {
                    Log.LogDebug(Level.Warning, "ID count: {0}", idList.Count);
                    Channel.ThinClient_RefreshClients(idList);
                }
                catch (Exception ex) { HandleException("ThinClient_RefreshClients", ex); }
            }
        }

        /// <summary>
        /// Same counting log line as ThinClient_Refresh; a null list is handled the same way.
        /// </summary>
        public void ThinClient_Reregister(List<string> ipList)
        {
            if (Running)
            {
                try
                {
                    Log.LogDebug(Level.Warning, "IP count: {0}", ipList.Count);
                    Channel.ThinClient_Reregister(ipList);
                }
                catch (Exception ex) { HandleException("ThinClient_ReRegister", ex); }
            }
        }

        /// <summary>
        /// Same counting log line; failures are labelled ThinClient_ReRegisterClients.
        /// </summary>
        public void ThinClient_ReregisterClients(List<string> idList)
        {
            if (Running)
            {
                try
                {
                    Log.LogDebug(Level.Warning, "ID count: {0}", idList.Count);
                    Channel.ThinClient_ReregisterClients(idList);
                }
                catch (Exception ex) { HandleException("ThinClient_ReRegisterClients", ex); }
            }
        }

        /// <summary>
        /// -1 tells RefreshThinClient that no count is available.
        /// </summary>
        public int ThinClient_UpdateCount()
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_UpdateCount();
                }
                catch (Exception ex) { HandleException("ThinClient_UpdateCount", ex); }
            }
            return -1;
        }

        /// <summary>
        /// The local counter used by RefreshThinClient is not reset here.
        /// </summary>
        public void ThinClient_Clear()
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClient_Clear();
                }
                catch (Exception ex) { HandleException("ThinClient_Clear", ex); }
            }
        }

        /// <summary>
        /// Failures are labelled ThinClient_RegisterHost.
        /// </summary>
        public void ThinClient_RegisterXpHost(string ipAddress)
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClient_RegisterXpHost(ipAddress);
                }
                catch (Exception ex) { HandleException("ThinClient_RegisterHost", ex); }
            }
        }

        /// <summary>
        /// timeout is passed to the server unchanged; the binding's SendTimeout, 40 minutes for
        /// clients built by Create, also bounds how long this call may wait for its reply.
        /// </summary>
        public bool ThinClient_WaitForOffline(string id, int timeout)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_WaitForOffline(id, timeout);
                }
                catch (Exception ex) { HandleException("ThinClient_WaitForOffline", ex); }
            }
            return false;
        }

        /// <summary>
        /// Same waiting rules as ThinClient_WaitForOffline.
        /// </summary>
        public bool ThinClient_WaitForOnline(string id, int timeout)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClient_WaitForOnline(id, timeout);
                }
                catch (Exception ex) { HandleException("ThinClient_WaitForOnline", ex); }
            }
            return false;
        }

        public string ThinClient_GetVncEndPoint(string tcid)
        {
            if (Running)
            {
                try
                {
                    ConsoleSettings consoleSettings = ConsoleSettings.Instance;

                    string uri = Channel.ThinClient_GetVncEndPoint(tcid);
                    if (!uri.IsEmpty())
                    {
                        if (consoleSettings.IsLocalHost) return uri;

                        // If the user is remote from the server, and may have NAT routers between them, the host may end up being
                        // the Loopback.  That is useless to us if we're trying to proxy the endpoint on the client.
                        var endpoint = uri.ParseIPEndPoint();
                        if(endpoint != null)
                        {
                            if (IPAddress.IsLoopback(endpoint.Address)) return $"{consoleSettings.Host}:{endpoint.Port}";

                            // Return it as is, server is not local and not loopback.
                            return uri;
                        }
                    }
                }
                catch(Exception ex) { HandleException("ThinClient_GetVncEndPoint", ex); }
            }
            return string.Empty;
        }

        /// <summary>
		/// Requests the current remote desktop connection endpoint for the calling computer.
		/// </summary>
		/// <returns>endpoint URI</returns>
		public string ThinClient_GetRdpEndPoint(string tcid)
        {
            // Same loopback rewrite as the VNC endpoint, using ConsoleSettings.Host and the
            // returned port.
            if (Running)
            {
                try
                {
                    ConsoleSettings consoleSettings = ConsoleSettings.Instance;

                    string uri = Channel.ThinClient_GetRdpEndPoint(tcid);
                    if (!uri.IsEmpty())
                    {
                        if (consoleSettings.IsLocalHost) return uri;

                        // If the user is remote from the server, and may have NAT routers between them, the host may end up being
                        // the Loopback.  That is useless to us if we're trying to proxy the endpoint on the client.
                        var endpoint = uri.ParseIPEndPoint();
                        if (endpoint != null)
                        {
                            if (IPAddress.IsLoopback(endpoint.Address)) return $"{consoleSettings.Host}:{endpoint.Port}";

                            // Return it as is, server is not local and not loopback.
                            return uri;
                        }
                    }
                }
                catch (Exception ex) { HandleException("ThinClient_GetRdpEndPoint", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// Removes one address on the server; nothing is returned either way.
        /// </summary>
        public void IpAddress_Remove(string ipAddress)
        {
            if (Running)
            {
                try
                {
                    Channel.IpAddress_Remove(ipAddress);
                }
                catch (Exception ex) { HandleException("IpAddress_Remove", ex); }
            }
        }

        /// <summary>
        /// Empty string, not null, when no version can be read.
        /// </summary>
        public string Xta_GetLatestVersion()
        {
            if (Running)
            {
                try
                {
                    return Channel.Xta_GetLatestVersion();
                }
                catch (Exception ex) { HandleException("Xta_GetLatestVersion", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<string> Xta_EnumeratePackages()
        {
            if (Running)
            {
                try
                {
                    return Channel.Xta_EnumeratePackages();
                }
                catch (Exception ex) { HandleException("Xta_EnumeratePackages", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<SerializableFileVersionInfo> Xta_EnumeratePackageVersions()
        {
            if (Running)
            {
                try
                {
                    return Channel.Xta_EnumeratePackageVersions();
                }
                catch (Exception ex) { HandleException("Xta_EnumeratePackageVersions", ex); }
            }
            return new List<SerializableFileVersionInfo>();
        }

        /// <summary>
        /// Password text as the server sends it, or an empty string when not running or on failure.
        /// </summary>
        public string Win_RetrieveAdminPassword(string id)
        {
            if (Running)
            {
                try
                {
                    return Channel.Win_RetrieveAdminPassword(id);
                }
                catch (Exception ex) { HandleException("Win_RetrieveAdminPassword", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// bEnabled is cleared before anything else, so a false result while not running leaves it
        /// false, while the other ref arguments keep the caller's values. On Mono the SerialChannel
        /// proxy carries ref results back through its argument array.
        /// </summary>
        public bool Win_GetAutoLogonInfo(string id, ref bool bEnabled, ref bool bForceAuto,
            ref string domain, ref string username, ref string password)
        {
            bEnabled = false;

            if (Running)
            {
                try
                {
                    return Channel.Win_GetAutoLogonInfo(id, ref bEnabled, ref bForceAuto, ref domain, ref username, ref password);
                }
                catch (Exception ex) { HandleException("Win_GetAutoLogonInfo", ex); }
            }
            return false;
        }

        /// <summary>
        /// The flags and the three credential strings go in one call.
        /// </summary>
        public bool Win_SetAutoLogonInfo(string id, bool bEnable, bool bForceAuto,
            string domain, string username, string password)
        {
            if (Running)
            {
                try
                {
                    return Channel.Win_SetAutoLogonInfo(id, bEnable, bForceAuto, domain, username, password);
                }
                catch (Exception ex) { HandleException("Win_SetAutoLogonInfo", ex); }
            }
            return false;
        }

        /// <summary>
        /// False also when no answer arrives.
        /// </summary>
        public bool Win_IsVncPromptEnabled(string id)
        {
            if (Running)
            {
                try
                {
                    return Channel.Win_IsVncPromptEnabled(id);
                }
                catch (Exception ex) { HandleException("Win_IsVncPromptEnabled", ex); }
            }
            return false;
        }

        /// <summary>
        /// Returns the server's answer, or false when the request did not go out.
        /// </summary>
        public bool Win_EnableVncPrompt(string id, bool bEnable)
        {
            if (Running)
            {
                try
                {
                    return Channel.Win_EnableVncPrompt(id, bEnable);
                }
                catch (Exception ex) { HandleException("Win_EnableVncPrompt", ex); }
            }
            return false;
        }

        /// <summary>
        /// False also when no answer arrives.
        /// </summary>
        public bool Win_IsPxeRelayEnabled(string id)
        {
            if (Running)
            {
                try
                {
                    return Channel.Win_IsPxeRelayEnabled(id);
                }
                catch (Exception ex) { HandleException("Win_IsPxeRelayEnabled", ex); }
            }
            return false;
        }

        /// <summary>
        /// Returns the server's answer, or false when the request did not go out.
        /// </summary>
        public bool Win_EnablePxeRelay(string id, bool bEnable)
        {
            if (Running)
            {
                try
                {
                    return Channel.Win_EnablePxeRelay(id, bEnable);
                }
                catch (Exception ex) { HandleException("Win_EnablePxeRelay", ex); }
            }
            return false;
        }

        /// <summary>
        /// An empty array, not null, on failure.
        /// </summary>
        public WtsProcessInfo[] Win_EnumProcesses(string id)
        {
            if (Running)
            {
                try
                {
                    return Channel.Win_EnumProcesses(id);
                }
                catch (Exception ex) { HandleException("Win_EnumProcesses", ex); }
            }
            return new WtsProcessInfo[0];
        }

        /// <summary>
        /// False when not running or after a handled failure; the server's answer otherwise.
        /// </summary>
        public bool Win_KillProcess(string id, int pid)
        {
            if (Running)
            {
                try
                {
                    return Channel.Win_KillProcess(id, pid);
                }
                catch (Exception ex) { HandleException("Win_KillProcess", ex); }
            }
            return false;
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<FirmwareInfo> Firmware_EnumInstalled()
        {
            if (Running)
            {
                try
                {
                    return Channel.Firmware_EnumInstalled();
                }
                catch (Exception ex) { HandleException("Firmware_EnumInstalled", ex); }
            }
            return new List<FirmwareInfo>();
        }

        /// <summary>
        /// model and version are forwarded unchanged; the comparison is done by the server.
        /// </summary>
        public bool Firmware_IsCompatibleWith(string fwName, string model, Version version)
        {
            if (Running)
            {
                try
                {
                    return Channel.Firmware_IsCompatibleWith(fwName, model, version);
                }
                catch (Exception ex) { HandleException("Firmware_IsCompatibleWith", ex); }
            }
            return false;
        }

        /// <summary>
        /// False also when no answer arrives.
        /// </summary>
        public bool Firmware_IsInstalled(string fwName)
        {
            if (Running)
            {
                try
                {
                    return Channel.Firmware_IsInstalled(fwName);
                }
                catch (Exception ex) { HandleException("Firmware_IsInstalled", ex); }
            }
            return false;
        }

        /// <summary>
        /// False also when no answer arrives.
        /// </summary>
        public bool Firmware_IsDFWCompatible(string fwName)
        {
            if (Running)
            {
                try
                {
                    return Channel.Firmware_IsDFWCompatible(fwName);
                }
                catch (Exception ex) { HandleException("Firmware_IsDFWCompatible", ex); }
            }
            return false;
        }

        /// <summary>
        /// Returns the server's answer, or false.
        /// </summary>
        public bool Firmware_Install(string fwName)
        {
            if (Running)
            {
                try
                {
                    return Channel.Firmware_Install(fwName);
                }
                catch (Exception ex) { HandleException("Firmware_Install", ex); }
            }
            return false;
        }

        /// <summary>
        /// This method does not open the path locally; it only forwards the three strings.
        /// </summary>
        public bool Firmware_InstallFromUnc(string fwUncPath, string fullUsername, string password)
        {
            if (Running)
            {
                try
                {
                    return Channel.Firmware_InstallFromUnc(fwUncPath, fullUsername, password);
                }
                catch (Exception ex) { HandleException("Firmware_InstallFromUnc", ex); }
            }
            return false;
        }

        /// <summary>
        /// Returns the server's answer, or false.
        /// </summary>
        public bool Firmware_Remove(string fwName)
        {
            if (Running)
            {
                try
                {
                    return Channel.Firmware_Remove(fwName);
                }
                catch (Exception ex) { HandleException("Firmware_Remove", ex); }
            }
            return false;
        }

        /// <summary>
        /// Returns the server's answer, or false.
        /// </summary>
        public bool Firmware_Upgrade(string id, string fwName)
        {
            if (Running)
            {
                try
                {
                    return Channel.Firmware_Upgrade(id, fwName);
                }
                catch (Exception ex) { HandleException("Firmware_Upgrade", ex); }
            }
            return false;
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<ThinClient> Firmware_FindHosts(string id, string fwName)
        {
            if (Running)
            {
                try
                {
                    return Channel.Firmware_FindHosts(id, fwName);
                }
                catch (Exception ex) { HandleException("Firmware_FindHosts", ex); }
            }
            return new List<ThinClient>();
        }

        /// <summary>
        /// Unlike most wrappers, any failure is swallowed without HandleException, so a lost
        /// connection here neither stops the client nor reaches the callbacks; -1 is returned.
        /// </summary>
        public int ThinClientGroup_GetRootGroupId()
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_GetRootGroupId();
                }
                catch (Exception) { }
            }
            return -1;
        }

        /// <summary>
        /// Also swallows every failure silently and returns null.
        /// </summary>
        public ThinClientGroup ThinClientGroup_GetRootGroup()
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_GetRootGroup();
                }
                catch (Exception) { }
            }
            return null;
        }

        /// <summary>
        /// Null when not running or after a handled failure.
        /// </summary>
        public ThinClientGroup ThinClientGroup_Get(int grpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_Get(grpid);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_Get", ex); }
            }
            return null;
        }

        /// <summary>
        /// Null when not running or after a handled failure.
        /// </summary>
        public UserGroup UserGroup_Get(int grpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.UserGroup_Get(grpid);
                }
                catch (Exception ex) { HandleException("UserGroup_Get", ex); }
            }
            return null;
        }

        /// <summary>
        /// pid defaults to -1 when the caller gives no parent; the value is forwarded as is.
        /// </summary>
        public int ThinClientGroup_FindId(string groupName, int pid = -1)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_FindId(groupName, pid);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_FindId", ex); }
            }
            return -1;
        }

        /// <summary>
        /// Empty string when the path cannot be read.
        /// </summary>
        public string ThinClientGroup_GetNamePath(int grpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_GetNamePath(grpid);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_GetNamePath", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// Null when not running or after a handled failure.
        /// </summary>
        public ThinClientGroup ThinClientGroup_GetWithClientList(int grpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_GetWithClientList(grpid);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_GetWithClientList", ex); }
            }
            return null;
        }

        /// <summary>
        /// Failures are logged as ThinClientGroup_GetWithClientList, like the id-based variant.
        /// </summary>
        public ThinClientGroup ThinClientGroup_GetWithClientListWhere(string criteria)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_GetWithClientListWhere(criteria);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_GetWithClientList", ex); }
            }
            return null;
        }

        /// <summary>
        /// Nothing comes back, so callers re-read the group to see the result.
        /// </summary>
        public void ThinClientGroup_Refresh(int grpid)
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClientGroup_Refresh(grpid);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_Refresh", ex); }
            }
        }

        /// <summary>
        /// Failures are labelled ThinClientGroup_Register.
        /// </summary>
        public void ThinClientGroup_Reregister(int grpid)
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClientGroup_Reregister(grpid);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_Register", ex); }
            }
        }

        /// <summary>
        /// Failures are labelled ThinClientGroup_RebuildAllGroups.
        /// </summary>
        public void ThinClientGroup_RebuildAndRefreshAllGroups()
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClientGroup_RebuildAndRefreshAllGroups();
                }
                catch (Exception ex) { HandleException("ThinClientGroup_RebuildAllGroups", ex); }
            }
        }

        /// <summary>
        /// Nothing is returned; see ThinClientGroup_RebuildWithClientList for a variant that
        /// returns the group.
        /// </summary>
        public void ThinClientGroup_RebuildClientList(int grpid)
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClientGroup_RebuildClientList(grpid);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_RebuildClientList", ex); }
            }
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void ThinClientGroup_RebuildAndRefreshClientList(int grpid)
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClientGroup_RebuildAndRefreshClientList(grpid);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_RebuildAndRefreshClientList", ex); }
            }
        }

        /// <summary>
        /// Null when not running or after a handled failure.
        /// </summary>
        public ThinClientGroup ThinClientGroup_RebuildWithClientList(int grpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_RebuildWithClientList(grpid);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_RebuildWithClientList", ex); }
            }
            return null;
        }

        /// <summary>
        /// -1 separates no answer from a group with zero clients.
        /// </summary>
        public int ThinClientGroup_ClientCount(int grpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_ClientCount(grpid);
                }
                catch(Exception ex) { HandleException("ThinClientGroup_Count", ex); }
            }
            return -1;
        }

        /// <summary>
        /// Returns the new group's id from the server, or -1.
        /// </summary>
        public int ThinClientGroup_Insert(int pid, ThinClientGroupType type, string name, string desc)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_Insert(pid, type, name, desc);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_Insert", ex); }
            }
            return -1;
        }

        /// <summary>
        /// Also logged under ThinClientGroup_Insert; -1 on failure.
        /// </summary>
        public int ThinClientGroup_InsertGroupObject(ThinClientGroup grp)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_InsertGroupObject(grp);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_Insert", ex); }
            }
            return -1;
        }

        /// <summary>
        /// The whole group object is sent.
        /// </summary>
        public void ThinClientGroup_Update(ThinClientGroup grp)
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClientGroup_Update(grp);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_Update", ex); }
            }
        }

        /// <summary>
        /// The whole group object is sent, as with ThinClientGroup_Update.
        /// </summary>
        public void ThinClientGroup_UpdateConfiguredClientList(ThinClientGroup grp)
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClientGroup_UpdateConfiguredClientList(grp);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_UpdateConfiguredClientList", ex); }
            }
        }

        /// <summary>
        /// g1 and g2 are forwarded in order; swapping them asks a different question.
        /// </summary>
        public bool ThinClientGroup_IsChild(int g1, int g2)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_IsChild(g1, g2);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_IsChild", ex); }
            }
            return false;
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void ThinClientGroup_ChangeParent(int grpid, int npid)
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClientGroup_ChangeParent(grpid, npid);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_ChangeParent", ex); }
            }
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void ThinClientGroup_Delete(int grpid)
        {
            if (Running)
            {
                try
                {
                    Channel.ThinClientGroup_Delete(grpid);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_Delete", ex); }
            }
        }

        /// <summary>
        /// -1 when no duplicate was made.
        /// </summary>
        public int ThinClientGroup_Duplicate(int grpid, int dstpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_Duplicate(grpid, dstpid);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_Duplicate", ex); }
            }
            return -1;
        }

        /// <summary>
        /// Empty list on failure; failures are labelled ThinClientGroup_GetIdList.
        /// </summary>
        public List<int> ThinClientGroup_GetAllIdList()
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_GetAllIdList();
                }
                catch (Exception ex) { HandleException("ThinClientGroup_GetIdList", ex); }
            }
            return new List<int>();
        }

        /// <summary>
        /// When not running or after a handled failure the list holds one default name, Thin
        /// Clients, rather than being empty.
        /// </summary>
        public List<string> ThinClientGroup_GetAllNames()
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_GetAllNames();
                }
                catch (Exception ex) { HandleException("ThinClientGroup_GetAllNames", ex); }
            }
            return new List<string>() { "Thin Clients" };
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<int> ThinClientGroup_GetIdList(int pid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ThinClientGroup_GetIdList(pid);
                }
                catch (Exception ex) { HandleException("ThinClientGroup_GetIdList", ex); }
            }
            return new List<int>();
        }

        /// <summary>
        /// Empty dictionary, not null, on failure.
        /// </summary>
        public Dictionary<int, ThinClientGroup> ThinClientGroup_GetGroups()
        {
            if(Running)
            {
                try
                {
                    return Channel.ThinClientGroup_GetGroups();
                }
                catch (Exception ex) { HandleException("ThinClientGroup_GetGroups", ex); }
            }
            return new Dictionary<int, ThinClientGroup>();
        }

		/// <summary>
		/// Binds the delegate to the channel object read at this moment and runs it on a pool
		/// thread with null state; callback receives the IAsyncResult, from which the dictionary
		/// comes back as object. Errors raised while the call runs surface only through EndInvoke
		/// in the callback, not through HandleException.
		/// </summary>
		public void ThinClientGroup_AsyncGetGroups(AsyncCallback callback)
        {
            if(Running)
            {
                try
                {
                    RemoteAsyncDelegate function = new RemoteAsyncDelegate(Channel.ThinClientGroup_GetGroups);
                    function.BeginInvoke(callback, null);
                }
                catch (Exception ex) {HandleException("ThinClientGroup_AsyncGetGroups", ex); }
            }
        }

        /// <summary>
        /// -1 when the operation could not be started.
        /// </summary>
        public int RPC_BeginCall(string tcid, ThinClientOperationType type, params string[] args)
        {
            if (Running)
            {
                try
                {
                    return Channel.RPC_BeginCall(tcid, type, args);
                }
                catch (Exception ex) { HandleException("RPC_BeginCall", ex); }
            }
            return -1;
        }

        /// <summary>
        /// args is a params array, so a call may pass none.
        /// </summary>
        public void RPC_BeginMultiple(List<string> clientIdList, ThinClientOperationType type, params string[] args)
        {
            if (Running)
            {
                try
                {
                    Channel.RPC_BeginMultiple(clientIdList, type, args);
                }
                catch (Exception ex) { HandleException("RPC_BeginMultiple", ex); }
            }
        }

        /// <summary>
        /// Execute the specified RPC operation on the specified Thin Client, by ID.
        /// </summary>
        /// <param name="tcid">Destination ThinClient ID</param>
        /// <param name="type">OpType of Ping or XmlExecuteRemote</param>
        /// <param name="args">[0] = XML Document; [1-n] = Optional Task strings</param>
        /// <returns>false for script exception error, true for success.</returns>
        public bool RPC_CallAndWait(string tcid, ThinClientOperationType type, params string[] args)
        {
            if (Running)
            {
                try
                {
                    // Blocks until the server answers, within the binding's send timeout.
                    return Channel.RPC_CallAndWait(tcid, type, args);
                }
                catch (Exception ex) { HandleException("RPC_CallAndWait", ex); }
            }
            return false;
        }

        /// <summary>
        /// Registers the stored console URI again before reading the list, so the server has that
        /// host subscribed whenever the console polls. A failure of that registration also goes to
        /// HandleException and skips the read.
        /// </summary>
        public List<int> RPC_GetIdList()
        {
            if (Running)
            {
                try
                {
                    if (consoleUri != null) Channel.Console_Register(consoleUri);
                    return Channel.RPC_GetIdList();
                }
                catch (Exception ex) { HandleException("RPC_GetList", ex); }
            }
            return new List<int>();
        }

        /// <summary>
        /// Same re-registration as RPC_GetIdList; count limits how many ids are requested.
        /// </summary>
        public List<int> RPC_GetIdListLimit(int count)
        {
            if (Running)
            {
                try
                {
                    if (consoleUri != null) Channel.Console_Register(consoleUri);
                    return Channel.RPC_GetIdListLimit(count);
                }
                catch (Exception ex) { HandleException("RPC_GetList", ex); }
            }
            return new List<int>();
        }

        /// <summary>
        /// No re-registration here, unlike the two id-list calls above.
        /// </summary>
        public List<int> RPC_GetIdListWhere(ThinClientOperationType type, ThinClientOperationStatus status)
        {
            if (Running)
            {
                try
                {
                    return Channel.RPC_GetIdListWhere(type, status);
                }
                catch (Exception ex) { HandleException("RPC_GetList", ex); }
            }
            return new List<int>();
        }

        /// <summary>
        /// Null when not running or after a handled failure.
        /// </summary>
        public ThinClientOperation RPC_GetOp(int id)
        {
            if (Running)
            {
                try
                {
                    return Channel.RPC_GetOp(id);
                }
                catch (Exception ex) { HandleException("RPC_GetOp", ex); }
            }
            return null;
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<ThinClientOperation> RPC_GetOpList()
        {
            if (Running)
            {
                try
                {
                    return Channel.RPC_GetOpList();
                }
                catch (Exception ex) { HandleException("RPC_GetOpList", ex); }
            }
            return new List<ThinClientOperation>();
        }

        /// <summary>
        /// Shares the RPC_GetOpList label with the other op-list queries.
        /// </summary>
        public List<ThinClientOperation> RPC_GetOpListLimit(int count)
        {
            if (Running)
            {
                try
                {
                    return Channel.RPC_GetOpListLimit(count);
                }
                catch (Exception ex) { HandleException("RPC_GetOpList", ex); }
            }
            return new List<ThinClientOperation>();
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<ThinClientOperation> RPC_GetOpListWhere(ThinClientOperationType type, ThinClientOperationStatus status)
        {
            if (Running)
            {
                try
                {
                    return Channel.RPC_GetOpListWhere(type, status);
                }
                catch (Exception ex) { HandleException("RPC_GetOpList", ex); }
            }
            return new List<ThinClientOperation>();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="bForceAll">True if we should purge the list of everything, regardless of parent ID.</param>
        public void RPC_ClearList(bool bForceAll)
        {
            // Registers the console URI again before clearing, like the id-list reads.
            if (Running)
            {
                try
                {
                    if (consoleUri != null) Channel.Console_Register(consoleUri);
                    Channel.RPC_ClearList(bForceAll);
                }
                catch (Exception ex) { HandleException("RPC_ClearList", ex); }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="idArgs">List of operation IDs to remove from the operation service list.</param>
        public void RPC_ClearItems(params int[] idArgs)
        {
            // An empty idArgs sends an empty array; failures are labelled RPC_ClearItem.
            if (Running)
            {
                try
                {
                    if (consoleUri != null) Channel.Console_Register(consoleUri);
                    Channel.RPC_ClearItems(idArgs);
                }
                catch (Exception ex) { HandleException("RPC_ClearItem", ex); }
            }
        }

        /// <summary>
        /// Registers the console URI again before cancelling, like the clear calls.
        /// </summary>
        public void RPC_CancelJobs(params int[] idArgs)
        {
            if (Running)
            {
                try
                {
                    if (consoleUri != null) Channel.Console_Register(consoleUri);
                    Channel.RPC_CancelJobs(idArgs);
                }
                catch (Exception ex) { HandleException("RPC_CancelJobs", ex); }
            }
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<ScheduledTask> Task_GetList()
        {
            if (Running)
            {
                try
                {
                    return Channel.Task_GetList();
                }
                catch (Exception ex) { HandleException("Task_GetList", ex); }
            }
            return new List<ScheduledTask>();
        }

        /// <summary>
        /// -1 when no task was inserted.
        /// </summary>
        public int Task_Insert(ScheduledTask task)
        {
            if (Running)
            {
                try
                {
                    return Channel.Task_Insert(task);
                }
                catch (Exception ex) { HandleException("Task_Insert", ex); }
            }
            return -1;
        }

        /// <summary>
        /// The whole task object is sent.
        /// </summary>
        public void Task_Update(ScheduledTask task)
        {
            if (Running)
            {
                try
                {
                    Channel.Task_Update(task);
                }
                catch (Exception ex) { HandleException("Task_Update", ex); }
            }
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void Task_Delete(int id)
        {
            if (Running)
            {
                try
                {
                    Channel.Task_Delete(id);
                }
                catch (Exception ex) { HandleException("Task_Delete", ex); }
            }
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<IpRange> IPRange_GetList()
        {
            if (Running)
            {
                try
                {
                    return Channel.IPRange_GetList();
                }
                catch (Exception ex) { HandleException("IPRange_GetList", ex); }
            }
            return new List<IpRange>();
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void IPRange_Insert(IpRange range)
        {
            if (Running)
            {
                try
                {
                    Channel.IPRange_Insert(range);
                }
                catch (Exception ex) { HandleException("IPRange_Insert", ex); }
            }
        }

        /// <summary>
        /// Both the old and the new range are sent in one call.
        /// </summary>
        public void IPRange_Update(IpRange oldRange, IpRange newRange)
        {
            if (Running)
            {
                try
                {
                    Channel.IPRange_Update(oldRange, newRange);
                }
                catch (Exception ex) { HandleException("IPRange_Update", ex); }
            }
        }

        /// <summary>
        /// Failures are labelled IPRange_Insert.
        /// </summary>
        public void IPRange_Enable(IpRange range, bool bEnable)
        {
            if (Running)
            {
                try
                {
                    Channel.IPRange_Enable(range, bEnable);
                }
                catch (Exception ex) { HandleException("IPRange_Insert", ex); }
            }
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void IPRange_Delete(IpRange range)
        {
            if (Running)
            {
                try
                {
                    Channel.IPRange_Delete(range);
                }
                catch (Exception ex) { HandleException("IPRange_Delete", ex); }
            }
        }

        /// <summary>
        /// Empty string when no address could be computed.
        /// </summary>
        public string IPRange_GetBroadcastAddress(string ipAddress)
        {
            if (Running)
            {
                try
                {
                    return Channel.IPRange_GetBroadcastAddress(ipAddress);
                }
                catch (Exception ex) { HandleException("IPRange_GetBroadcastAddress", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// ranges is a params array, so a call with none sends an empty array.
        /// </summary>
        public bool IPRange_Scan(params IpRange[] ranges)
        {
            if (Running)
            {
                try
                {
                    return Channel.IPRange_Scan(ranges);
                }
                catch (Exception ex) { HandleException("IPRange_Scan", ex); }
            }
            return false;
        }

        /// <summary>
        /// Null when not running or after a handled failure.
        /// </summary>
        public ConfigGroup ConfigGroup_Get(int grpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_Get(grpid);
                }
                catch (Exception ex) { HandleException("ConfigGroup_Get", ex); }
            }
            return null;
        }

        /// <summary>
        /// Empty string on failure.
        /// </summary>
        public string ConfigGroup_GetPath(int grpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_GetPath(grpid);
                }
                catch (Exception ex) { HandleException("ConfigGroup_GetPath", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// All seven values go in one call; -1 on failure.
        /// </summary>
        public int ConfigGroup_Insert(int pid, ClientPlatform platform, ConfigGroupType type, string label, string name, 
            string domain, string desc)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_Insert(pid, platform, type, label, name, domain, desc);
                }
                catch (Exception ex) { HandleException("ConfigGroup_Insert", ex); }
            }
            return -1;
        }

        /// <summary>
        /// Same argument list as ConfigGroup_Insert with the group id where the parent id was.
        /// </summary>
        public void ConfigGroup_UpdateInfo(int grpid, ClientPlatform platform, ConfigGroupType type, string label, string name, 
            string domain, string desc)
        {
            if (Running)
            {
                try
                {
                    Channel.ConfigGroup_UpdateInfo(grpid, platform, type, label, name, domain, desc);
                }
                catch (Exception ex) { HandleException("ConfigGroup_UpdateInfo", ex); }
            }
        }

        /// <summary>
        /// g1 and g2 are forwarded in order.
        /// </summary>
        public bool ConfigGroup_IsChild(int g1, int g2)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_IsChild(g1, g2);
                }
                catch (Exception ex) { HandleException("ConfigGroup_IsChild", ex); }
            }
            return false;
        }

        /// <summary>
        /// False also when no answer arrives.
        /// </summary>
        public bool ConfigGroup_HasChild(int grpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_HasChild(grpid);
                }
                catch (Exception ex) { HandleException("ConfigGroup_HasChild", ex); }
            }
            return false;
        }

        /// <summary>
        /// Only asks the server; ConfigGroup_MoveGroup makes the move.
        /// </summary>
        public bool ConfigGroup_CanMoveGroup(int grpid, int npid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_CanMoveGroup(grpid, npid);
                }
                catch (Exception ex) { HandleException("ConfigGroup_CanMoveGroup", ex); }
            }
            return false;
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void ConfigGroup_MoveGroup(int grpid, int npid)
        {
            if (Running)
            {
                try
                {
                    Channel.ConfigGroup_MoveGroup(grpid, npid);
                }
                catch (Exception ex) { HandleException("ConfigGroup_MoveGroup", ex); }
            }
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void ConfigGroup_DeleteGroup(int grpid)
        {
            if (Running)
            {
                try
                {
                    Channel.ConfigGroup_DeleteGroup(grpid);
                }
                catch (Exception ex) { HandleException("ConfigGroup_DeleteGroup", ex); }
            }
        }

        /// <summary>
        /// -1 when no duplicate was made.
        /// </summary>
        public int ConfigGroup_DuplicateGroup(int grpid, int dstpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_DuplicateGroup(grpid, dstpid);
                }
                catch (Exception ex) { HandleException("ConfigGroup_DuplicateGroup", ex); }
            }
            return -1;
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<int> ConfigGroup_GetIdList(int pid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_GetIdList(pid);
                }
                catch (Exception ex) { HandleException("ConfigGroup_GetIdList", ex); }
            }
            return new List<int>();
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<ConfigGroup> ConfigGroup_GetList(int pid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_GetList(pid);
                }
                catch (Exception ex) { HandleException("ConfigGroup_GetList", ex); }
            }
            return new List<ConfigGroup>();
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<string> ConfigGroup_GetDomainList()
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_GetDomainList();
                }
                catch (Exception ex) { HandleException("ConfigGroup_GetDomainList", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// Both local-user list calls log failures under ConfigGroup_GetLocalUserList.
        /// </summary>
        public List<string> ConfigGroup_GetLocalUserListForMachine(string machine)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_GetLocalUserListForMachine(machine);
                }
                catch (Exception ex) { HandleException("ConfigGroup_GetLocalUserList", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<string> ConfigGroup_GetLocalUserList()
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_GetLocalUserList();
                }
                catch (Exception ex) { HandleException("ConfigGroup_GetLocalUserList", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// -1 when no root id could be read.
        /// </summary>
        public int ConfigGroup_GetRootId(ConfigGroupType type)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_GetRootId(type);
                }
                catch (Exception ex) { HandleException("ConfigGroup_GetRootId", ex); }
            }
            return -1;
        }

        /// <summary>
        /// -1 when no parent id could be read.
        /// </summary>
        public int ConfigGroup_GetParent(int grpid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_GetParent(grpid);
                }
                catch (Exception ex) { HandleException("ConfigGroup_GetParent", ex); }
            }
            return -1;
        }

        /// <summary>
        /// -1 when no group matches or no answer arrives.
        /// </summary>
        public int ConfigGroup_FindGroupId(string id, string computerName, string fqUserName)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_FindGroupId(id, computerName, fqUserName);
                }
                catch (Exception ex) { HandleException("ConfigGroup_FindGroupId", ex); }
            }
            return -1;
        }

        /// <summary>
        /// -1 on failure.
        /// </summary>
        public int ConfigGroup_FindThinClientGroupId(string tcid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_FindThinClientGroupId(tcid);
                }
                catch (Exception ex) { HandleException("ConfigGroup_FindThinClientGroupId", ex); }
            }
            return -1;
        }

        /// <summary>
        /// -1 on failure.
        /// </summary>
        public int ConfigGroup_FindTemplateId(string tmplName)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_FindTemplateId(tmplName);
                }
                catch (Exception ex) { HandleException("ConfigGroup_FindTemplateId", ex); }
            }
            return -1;
        }

        /// <summary>
        /// -1 on failure.
        /// </summary>
        public int ConfigGroup_ExistingGroup(int pid, ConfigGroupType type, string qname)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_ExistingGroup(pid, type, qname);
                }
                catch (Exception ex) { HandleException("ConfigGroup_ExistingGroup", ex); }
            }
            return -1;
        }

        /// <summary>
        /// False also when no answer arrives.
        /// </summary>
        public bool ConfigGroup_DomainUserExists(ConfigGroupType type, string domain, string user)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_DomainUserExists(type, domain, user);
                }
                catch (Exception ex) { HandleException("ConfigGroup_DomainUserExists", ex); }
            }
            return false;
        }

        /// <summary>
        /// Empty string when not running or on failure.
        /// </summary>
        public string ConfigGroup_GetDuplicatedName(int pid, ConfigGroupType type, string initialQName)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConfigGroup_GetDuplicatedName(pid, type, initialQName);
                }
                catch (Exception ex) { HandleException("ConfigGroup_GetDuplicatedName", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<string> Reg_EnumerateSubKeys(int pid)
        {
            if (Running)
            {
                try
                {
                    return Channel.Reg_EnumerateSubKeys(pid);
                }
                catch (Exception ex) { HandleException("Reg_EnumerateSubKeys", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// Empty dictionary on failure.
        /// </summary>
        public Dictionary<int, string> Reg_GetSubKeyMap(int keyid)
        {
            if (Running)
            {
                try
                {
                    return Channel.Reg_GetSubKeyMap(keyid);
                }
                catch (Exception ex) { HandleException("Reg_GetSubKeyMap", ex); }
            }
            return new Dictionary<int, string>();
        }

        /// <summary>
        /// Forward slashes become backslashes before sending, so Software/App/Settings is sent as
        /// Software\App\Settings; a null path stays null.
        /// </summary>
        public int Reg_CreateKey(int pid, string path)
        {
            if (Running)
            {
                try
                {
                    return Channel.Reg_CreateKey(pid, path?.Replace('/', '\\'));
                }
                catch (Exception ex) { HandleException("Reg_CreateKey", ex); }
            }
            return -1;
        }

        /// <summary>
        /// Same slash conversion; create defaults to false.
        /// </summary>
        public int Reg_OpenKey(int pid, string path, bool create = false)
        {
            if (Running)
            {
                try
                {
                    return Channel.Reg_OpenKey(pid, path?.Replace('/', '\\'), create);
                }
                catch (Exception ex) { HandleException("Reg_OpenKey", ex); }
            }
            return -1;
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void Reg_RenameKey(int id, string newName)
        {
            if (Running)
            {
                try
                {
                    Channel.Reg_RenameKey(id, newName);
                }
                catch (Exception ex) { HandleException("Reg_RenameKey", ex); }
            }
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void Reg_DeleteKey(int id)
        {
            if (Running)
            {
                try
                {
                    Channel.Reg_DeleteKey(id);
                }
                catch (Exception ex) { HandleException("Reg_DeleteKey", ex); }
            }
        }

        /// <summary>
        /// subkeyPath is sent without the slash conversion the create and open calls apply.
        /// </summary>
        public void Reg_DeleteSubKey(int pid, string subkeyPath)
        {
            if (Running)
            {
                try
                {
                    Channel.Reg_DeleteSubKey(pid, subkeyPath);
                }
                catch (Exception ex) { HandleException("Reg_DeleteSubKey", ex); }
            }
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void Reg_RenameSubKey(int pid, string oldName, string newName)
        {
            if (Running)
            {
                try
                {
                    Channel.Reg_RenameSubKey(pid, oldName, newName);
                }
                catch (Exception ex) { HandleException("Reg_RenameSubKey", ex); }
            }
        }

        /// <summary>
        /// overwrite is forwarded as given.
        /// </summary>
        public void Reg_DuplicateSubKeys(int idsrc, int iddst, bool overwrite)
        {
            if (Running)
            {
                try
                {
                    Channel.Reg_DuplicateSubKeys(idsrc, iddst, overwrite);
                }
                catch (Exception ex) { HandleException("Reg_DuplicateSubKeys", ex); }
            }
        }

        /// <summary>
        /// Failures are labelled Reg_DuplicateSubKeys_2.
        /// </summary>
        public void Reg_DuplicateSubKeysExcluding(int idsrc, int iddst, bool overwrite, 
            Dictionary<string, List<string>> exclude)
        {
            if (Running)
            {
                try
                {
                    Channel.Reg_DuplicateSubKeysExcluding(idsrc, iddst, overwrite, exclude);
                }
                catch (Exception ex) { HandleException("Reg_DuplicateSubKeys_2", ex); }
            }
        }

        /// <summary>
        /// Null when not running or after a handled failure.
        /// </summary>
        public RegistryValue Reg_GetValue(int keyid, string name)
        {
            if (Running)
            {
                try
                {
                    return Channel.Reg_GetValue(keyid, name);
                }
                catch (Exception ex) { HandleException("Reg_GetValue", ex); }
            }
            return null;
        }

        /// <summary>
        /// value is sent as text together with its RegistryValueKind.
        /// </summary>
        public void Reg_SetValue(int keyid, RegistryValueKind type, string name, string value)
        {
            if (Running)
            {
                try
                {
                    Channel.Reg_SetValue(keyid, type, name, value);
                }
                catch (Exception ex) { HandleException("Reg_SetValue", ex); }
            }
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void Reg_RenameValue(int keyid, string oldName, string newName)
        {
            if (Running)
            {
                try
                {
                    Channel.Reg_RenameValue(keyid, oldName, newName);
                }
                catch (Exception ex) { HandleException("Reg_RenameValue", ex); }
            }
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void Reg_DeleteValue(int keyid, string name)
        {
            if (Running)
            {
                try
                {
                    Channel.Reg_DeleteValue(keyid, name);
                }
                catch (Exception ex) { HandleException("Reg_DeleteValue", ex); }
            }
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<string> Reg_EnumerateValues(int keyid)
        {
            if (Running)
            {
                try
                {
                    return Channel.Reg_EnumerateValues(keyid);
                }
                catch (Exception ex) { HandleException("Reg_EnumerateValues", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="create">False to return error if key does not exist.</param>
        /// <returns></returns>
        public int Reg_OpenRoot(int uid, bool create = false)
        {
            // -1 when not running or on failure; create is forwarded unchanged.
            if (Running)
            {
                try
                {
                    return Channel.Reg_OpenRoot(uid, create);
                }
                catch (Exception ex) { HandleException("Reg_OpenRoot", ex); }
            }
            return -1;
        }

        /// <summary>
        /// -1 on failure, like Reg_OpenRoot.
        /// </summary>
        public int Reg_OpenRootWithName(string name, bool create = false)
        {
            if (Running)
            {
                try
                {
                    return Channel.Reg_OpenRootWithName(name, create);
                }
                catch (Exception ex) { HandleException("Reg_OpenRootWithName", ex); }
            }
            return -1;
        }

        /// <summary>
        /// Empty string when no export came back.
        /// </summary>
        public string Reg_GetExport(string prefixKey, int keyid)
        {
            if (Running)
            {
                try
                {
                    return Channel.Reg_GetExport(prefixKey, keyid);
                }
                catch (Exception ex) { HandleException("Reg_GetExport", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// -1 when no key was found or no answer arrived.
        /// </summary>
        public int ClientCfg_FindExistingRegKey(int uid, string path)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_FindExistingRegKey(uid, path);
                }
                catch (Exception ex) { HandleException("ClientCfg_FindExistingRegKey", ex); }
            }
            return -1;
        }

        /// <summary>
        /// Empty dictionary on failure.
        /// </summary>
        public Dictionary<int, string> ClientCfg_GetGroupRegMap(int uid, string path)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_GetGroupRegMap(uid, path);
                }
                catch (Exception ex) { HandleException("ClientCfg_GetGroupRegMap", ex); }
            }
            return new Dictionary<int, string>();
        }

        /// <summary>
        /// Failures are labelled ClientCfg_EnumTemplates.
        /// </summary>
        public List<ConfigGroup> ClientCfg_EnumAllTemplates()
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_EnumAllTemplates();
                }
                catch (Exception ex) { HandleException("ClientCfg_EnumTemplates", ex); }
            }
            return new List<ConfigGroup>();
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<ConfigGroup> ClientCfg_EnumTemplates(ClientPlatform platform)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_EnumTemplates(platform);
                }
                catch (Exception ex) { HandleException("ClientCfg_EnumTemplates", ex); }
            }
            return new List<ConfigGroup>();
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<ConfigGroup> ClientCfg_GetTemplates(List<int> tmpIds)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_GetTemplates(tmpIds);
                }
                catch (Exception ex) { HandleException("ClientCfg_GetTemplates", ex); }
            }
            return new List<ConfigGroup>();
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool ClientCfg_ExportTemplate(string tmplName, string exportName)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_ExportTemplate(tmplName, exportName);
                }
                catch (Exception ex) { HandleException("ClientCfg_ExportTemplate", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool ClientCfg_ImportTemplate(ClientPlatform platform, string importName)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_ImportTemplate(platform, importName);
                }
                catch (Exception ex) { HandleException("ClientCfg_ImportTemplate", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool ClientCfg_CopyTemplate(string sourceName, string destName)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_CopyTemplate(sourceName, destName);
                }
                catch (Exception ex) { HandleException("ClientCfg_CopyTemplate", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool ClientCfg_RenameTemplate(string oldName, string newName)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_RenameTemplate(oldName, newName);
                }
                catch (Exception ex) { HandleException("ClientCfg_RenameTemplate", ex); }
            }
            return false;
        }

        /// <summary>
        /// The whole template object is sent.
        /// </summary>
        public bool ClientCfg_UpdateTemplateInfo(ConfigGroup template)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_UpdateTemplateInfo(template);
                }
                catch (Exception ex) { HandleException("ClientCfg_UpdateTemplateInfo", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool ClientCfg_DeleteTemplate(string tmplName)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_DeleteTemplate(tmplName);
                }
                catch (Exception ex) { HandleException("ClientCfg_DeleteTemplate", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool ClientCfg_UpdateTemplateUuid(string tmplName)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_UpdateTemplateUuid(tmplName);
                }
                catch (Exception ex) { HandleException("ClientCfg_UpdateTemplateUuid", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool ClientCfg_UpdateConfigUuid(int tmplGrpId)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_UpdateConfigUuid(tmplGrpId);
                }
                catch (Exception ex) { HandleException("ClientCfg_UpdateConfigUuid", ex); }
            }
            return false;
        }

        /// <summary>
        /// Returns the server side path to the specified client's "config.src" machine
        /// configuration path tree.
        /// </summary>
        /// <param name="serial">telveNia Client serial number</param>
        /// <returns>string or empty if not found.</returns>
        public string ClientCfg_GetServerSideConfigPath(string serial)
        {
            if (Running)
            {
                try
                {
                    // Empty string when not running or after a handled failure.
                    return Channel.ClientCfg_GetServerSideConfigPath(serial);
                }
                catch (Exception ex) { HandleException("ClientCfg_GetServerSideConfigPath", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// Retrieve the config file for the appropriate client from the telveNia Manager
        /// </summary>
        /// <param name="serial">telveNia Client serial number</param>
        /// <param name="filename">File name to retrieve in ATV format</param>
        /// <returns>file buffer</returns>
        public byte[] ClientCfg_GetConfigFile(string serial, string filename)
        {
            // An empty array, never null, when not running or after a handled failure; an empty
            // file looks the same.
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_GetConfigFile(serial, filename);
                }
                catch (Exception ex) { HandleException("ClientCfg_GetConfigFile", ex); }
            }
            return new byte[0];
        }

        /// <summary>
        /// The whole buffer is sent in one message, so it has to fit within the binding's 64 MB
        /// message limit.
        /// </summary>
        public bool ClientCfg_PutConfigFile(string serial, string filename, byte[] buffer)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_PutConfigFile(serial, filename, buffer);
                }
                catch (Exception ex) { HandleException("ClientCfg_PutConfigFile", ex); }
            }
            return false;
        }

        /// <summary>
        /// Failures are labelled ClientCfg_PutConfigFile.
        /// </summary>
        public bool ClientCfg_AddRemoveConfigFiles(string serial, string archiveSubpath, string sourcePath, 
            List<string> filesToRemove)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_AddRemoveConfigFiles(serial, archiveSubpath, sourcePath, filesToRemove);
                }
                catch (Exception ex) { HandleException("ClientCfg_PutConfigFile", ex); }
            }
            return false;
        }

        /// <summary>
        /// Failures are labelled ClientCfg_GetImportFileList.
        /// </summary>
        public List<string> ClientCfg_GetConfigArchiveFileList(string serial, params string[] pathesOrFilters)
        {
            if (Running)
            {
                try
                {
                    return Channel.ClientCfg_GetConfigArchiveFileList(serial, pathesOrFilters);
                }
                catch (Exception ex) { HandleException("ClientCfg_GetImportFileList", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// -1 when no id can be read.
        /// </summary>
        public int XMLConfig_GetConfigObjectId(string uid)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_GetConfigObjectId(uid);
                }
                catch (Exception ex) { HandleException("XMLConfig_GetConfigObjectId", ex); }
            }
            return -1;
        }

        /// <summary>
        /// Null when not running or after a handled failure.
        /// </summary>
        public XmlConfigObject XMLConfig_GetConfigObject(string uid)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_GetConfigObject(uid);
                }
                catch (Exception ex) { HandleException("XMLConfig_GetConfigObject", ex); }
            }
            return null;
        }

        /// <summary>
        /// Null when not running or after a handled failure.
        /// </summary>
        public XmlConfigObject XMLConfig_FindConfigObject(int objId)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_FindConfigObject(objId);
                }
                catch (Exception ex) { HandleException("XMLConfig_FindConfigObject", ex); }
            }
            return null;
        }

        /// <summary>
        /// Unlike most list wrappers, the XML config lists come back null on failure, so callers
        /// must check for null.
        /// </summary>
        public List<XmlConfigObject> XMLConfig_GetConfigBindingList(string uid)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_GetConfigBindingList(uid);
                }
                catch (Exception ex) { HandleException("XMLConfig_GetConfigBindingList", ex); }
            }
            return null;
        }

        /// <summary>
        /// Failures are labelled XMLConfig_SaveTemplate.
        /// </summary>
        public bool XMLConfig_UpdateConfigObject(XmlConfigObject configObj)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_UpdateConfigObject(configObj);
                }
                catch (Exception ex) { HandleException("XMLConfig_SaveTemplate", ex); }
            }
            return false;
        }

        /// <summary>
        /// uidBindingList may be empty; it is sent as an array.
        /// </summary>
        public bool XMLConfig_UpdateConfigBindingList(string uid, params string[] uidBindingList)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_UpdateConfigBindingList(uid, uidBindingList);
                }
                catch (Exception ex) { HandleException("XMLConfig_UpdateConfigBindingList", ex); }
            }
            return false;
        }

        /// <summary>
        /// Null, not an empty dictionary, on failure.
        /// </summary>
        public Dictionary<string, string> XMLConfig_EnumerateTemplateNames()
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_EnumerateTemplateNames();
                }
                catch (Exception ex) { HandleException("XMLConfig_EnumerateTemplateNames", ex); }
            }
            return null;
        }

        /// <summary>
        /// Null on failure.
        /// </summary>
        public List<XmlConfigObject> XMLConfig_GetTemplates(params string[] uids)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_GetTemplates(uids);
                }
                catch (Exception ex) { HandleException("XMLConfig_GetTemplates", ex); }
            }
            return null;
        }

        /// <summary>
        /// Returns the server's text for the new template, or null.
        /// </summary>
        public string XMLConfig_CreateTemplate(XmlConfigObject template, params XmlConfigRegKey[] regkeys)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_CreateTemplate(template, regkeys);
                }
                catch (Exception ex) { HandleException("XMLConfig_CreateTemplate", ex); }
            }
            return null;
        }

        /// <summary>
        /// False also when no answer arrives.
        /// </summary>
        public bool XMLConfig_TemplateNameExists(string templateName)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_TemplateNameExists(templateName);
                }
                catch (Exception ex) { HandleException("XMLConfig_TemplateNameExists", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool XMLConfig_ExportTemplate(string uid, string exportPath)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_ExportTemplate(uid, exportPath);
                }
                catch (Exception ex) { HandleException("XMLConfig_ExportTemplate", ex); }
            }
            return false;
        }

        /// <summary>
        /// An omitted name or description goes to the server as null.
        /// </summary>
        public bool XMLConfig_ImportTemplate(string importFileName, string newTemplateName = null, 
            string newTemplateDescription = null)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_ImportTemplate(importFileName, newTemplateName, newTemplateDescription);
                }
                catch (Exception ex) { HandleException("XMLConfig_ImportTemplate", ex); }
            }
            return false;
        }

        /// <summary>
        /// newDescription goes as null when omitted.
        /// </summary>
        public bool XMLConfig_CopyTemplate(string uid, string newTemplateName, string newDescription = null)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_CopyTemplate(uid, newTemplateName, newDescription);
                }
                catch (Exception ex) { HandleException("XMLConfig_CopyTemplate", ex); }
            }
            return false;
        }

        /// <summary>
        /// newDescription goes as null when omitted.
        /// </summary>
        public bool XMLConfig_RenameTemplate(string uid, string newTemplateName, string newDescription = null)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_RenameTemplate(uid, newTemplateName, newDescription);
                }
                catch (Exception ex) { HandleException("XMLConfig_RenameTemplate", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool XMLConfig_DeleteConfig(string uid)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_DeleteConfig(uid);
                }
                catch (Exception ex) { HandleException("XMLConfig_DeleteConfig", ex); }
            }
            return false;
        }

        /// <summary>
        /// Null on failure.
        /// </summary>
        public List<string> XMLConfig_EnumerateRegKeys(string uid)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_EnumerateRegKeys(uid);
                }
                catch (Exception ex) { HandleException("XMLConfig_EnumerateRegKeys", ex); }
            }
            return null;
        }

        /// <summary>
        /// Null on failure.
        /// </summary>
        public XmlConfigRegKey XMLConfig_GetRegKey(string uid, string keyPath)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_GetRegKey(uid, keyPath);
                }
                catch (Exception ex) { HandleException("XMLConfig_GetRegKey", ex); }
            }
            return null;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool XMLConfig_SaveRegKey(string uid, XmlConfigRegKey regKey)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_SaveRegKey(uid, regKey);
                }
                catch (Exception ex) { HandleException("XMLConfig_SaveRegKey", ex); }
            }
            return false;
        }

        /// <summary>
        /// Retrieves the full recursive list of regkeys of the specified template.
        /// </summary>
        /// <param name="uid">XEP XML config template UID</param>
        /// <returns>List of XmlConfigRegKey objects</returns>
        public List<XmlConfigRegKey> XMLConfig_GetRegKeys(string uid)
        {
            if (Running)
            {
                try
                {
                    // Null when not running or after a handled failure.
                    return Channel.XMLConfig_GetRegKeys(uid);
                }
                catch (Exception ex) { HandleException("XMLConfig_GetRegKeys", ex); }
            }
            return null;
        }

        /// <summary>
        /// The whole list goes in one message.
        /// </summary>
        public bool XMLConfig_SaveRegKeys(string uid, List<XmlConfigRegKey> regKeys)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_SaveRegKeys(uid, regKeys);
                }
                catch (Exception ex) { HandleException("XMLConfig_SaveRegKeys", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool XMLConfig_DeleteRegKey(string uid, string keyPath)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_DeleteRegKey(uid, keyPath);
                }
                catch (Exception ex) { HandleException("XMLConfig_DeleteRegKey", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool XMLConfig_DeleteRegKeyId(int regKeyId)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_DeleteRegKeyId(regKeyId);
                }
                catch (Exception ex) { HandleException("XMLConfig_DeleteRegKeyId", ex); }
            }
            return false;
        }

        /// <summary>
        /// keyPaths is a params array; with none an empty array is sent.
        /// </summary>
        public bool XMLConfig_DeleteRegKeys(string uid, params string[] keyPaths)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_DeleteRegKeys(uid, keyPaths);
                }
                catch (Exception ex) { HandleException("XMLConfig_DeleteRegKeys", ex); }
            }
            return false;
        }

        /// <summary>
        /// regKeyIds is a params array; with none an empty array is sent.
        /// </summary>
        public bool XMLConfig_DeleteRegKeyIds(params int[] regKeyIds)
        {
            if (Running)
            {
                try
                {
                    return Channel.XMLConfig_DeleteRegKeyIds(regKeyIds);
                }
                catch (Exception ex) { HandleException("XMLConfig_DeleteRegKeyIds", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool XmlConfig_RetrieveHtmlGui(string uid)
        {
            if (Running)
            {
                try
                {
                    return Channel.XmlConfig_RetrieveHtmlGui(uid);
                }
                catch (Exception ex) { HandleException("XmlConfig_RetrieveHtmlGui", ex); }
            }
            return false;
        }

        /// <summary>
        /// Null on failure.
        /// </summary>
        public List<string> HtmlGui_Enumerate()
        {
            if (Running)
            {
                try
                {
                    return Channel.HtmlGui_Enumerate();
                }
                catch (Exception ex) { HandleException("HtmlGui_Enumerate", ex); }
            }
            return null;
        }

        /// <summary>
        /// -1 when no index was leased; SN_ReleaseSessionIndex takes the same rule and the index.
        /// </summary>
        public int SN_LeaseSessionIndex(string rule, int nbDigit)
        {
            if (Running)
            {
                try
                {
                    return Channel.SN_LeaseSessionIndex(rule, nbDigit);
                }
                catch (Exception ex) { HandleException("SN_LeaseSessionIndex", ex); }
            }
            return -1;
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void SN_ReleaseSessionIndex(string rule, int index)
        {
            if (Running)
            {
                try
                {
                    Channel.SN_ReleaseSessionIndex(rule, index);
                }
                catch (Exception ex) { HandleException("SN_ReleaseSessionIndex", ex); }
            }
        }

        /// <summary>
        /// Enumerates Sysprep saved settings
        /// </summary>
        /// <returns>string array of basiInfo for Sysprep from SysprepSettings object</returns>
        public string[] Sysprep_EnumerateSettings()
        {
            // An empty array on failure.
            if (Running)
            {
                try
                {
                    return Channel.Sysprep_EnumerateSettings();
                }
                catch (Exception ex) { HandleException("Sysprep_EnumerateSettings", ex); }
            }
            return new string[0];
        }

        /// <summary>
        /// False also when no answer arrives.
        /// </summary>
        public bool Sysprep_SettingsExist(string name)
        {
            if (Running)
            {
                try
                {
                    return Channel.Sysprep_SettingsExist(name);
                }
                catch (Exception ex) { HandleException("Sysprep_SettingsExist", ex); }
            }
            return false;
        }

        /// <summary>
        /// Empty string on failure.
        /// </summary>
        public string Sysprep_GetSettings(string name)
        {
            if (Running)
            {
                try
                {
                    return Channel.Sysprep_GetSettings(name);
                }
                catch (Exception ex) { HandleException("Sysprep_GetSettings", ex); }
            }
            return string.Empty;
        }

		/// <summary>
		/// False on failure or when the server answers false.
		/// </summary>
		public bool Sysprep_SaveSettings(string name, string xmlSettings)
        {
            if (Running)
            {
                try
                {
                    return Channel.Sysprep_SaveSettings(name, xmlSettings);
                }
                catch (Exception ex) { HandleException("Sysprep_SaveSettings", ex); }
            }
            return false;
        }

        // Delete Settings
        public bool Sysprep_RemoveSettings(string name)
        {
            // False when not running or after a handled failure.
            if (Running)
            {
                try
                {
                    return Channel.Sysprep_RemoveSettings(name);
                }
                catch (Exception ex) { HandleException("Sysprep_RemoveSettings", ex); }
            }
            return false;
        }

        /// <summary>
        /// Failures are labelled WinClientUpdate_Exist.
        /// </summary>
        public bool WinClientUpdate_Exists(string name)
        {
            if (Running)
            {
                try
                {
                    return Channel.WinClientUpdate_Exists(name);
                }
                catch (Exception ex) { HandleException("WinClientUpdate_Exist", ex); }
            }
            return false;
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<WinClientUpdate.WinUpdate> WinClientUpdate_GetList()
        {
            if (Running)
            {
                try
                {
                    return Channel.WinClientUpdate_GetList();
                }
                catch (Exception ex) { HandleException("WinClientUpdate_GetList", ex); }
            }
            return new List<WinClientUpdate.WinUpdate>();
        }

        /// <summary>
        /// Failures are labelled WinClientUpdate_GetList; null when none came back.
        /// </summary>
        public WinClientUpdate.WinUpdate WinClientUpdate_Get(string name)
        {
            if (Running)
            {
                try
                {
                    return Channel.WinClientUpdate_Get(name);
                }
                catch (Exception ex) { HandleException("WinClientUpdate_GetList", ex); }
            }
            return null;
        }

        /// <summary>
        /// The whole update object is sent.
        /// </summary>
        public bool WinClientUpdate_Save(WinClientUpdate.WinUpdate update)
        {
            if (Running)
            {
                try
                {
                    return Channel.WinClientUpdate_Save(update);
                }
                catch (Exception ex) { HandleException("WinClientUpdate_Save", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool WinClientUpdate_Remove(string name)
        {
            if (Running)
            {
                try
                {
                    return Channel.WinClientUpdate_Remove(name);
                }
                catch (Exception ex) { HandleException("WinClientUpdate_Remove", ex); }
            }
            return false;
        }

        /// <summary>
        /// The update object and the new name go in one call.
        /// </summary>
        public bool WinClientUpdate_Rename(WinClientUpdate.WinUpdate update, string newName)
        {
            if (Running)
            {
                try
                {
                    return Channel.WinClientUpdate_Rename(update, newName);
                }
                catch (Exception ex) { HandleException("WinClientUpdate_Rename", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool WinClientUpdate_Export(string name, string exportFilename)
        {
            if (Running)
            {
                try
                {
                    return Channel.WinClientUpdate_Export(name, exportFilename);
                }
                catch (Exception ex) { HandleException("WinClientUpdate_Export", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool WinClientUpdate_Import(string importFilename)
        {
            if (Running)
            {
                try
                {
                    return Channel.WinClientUpdate_Import(importFilename);
                }
                catch (Exception ex) { HandleException("WinClientUpdate_Import", ex); }
            }
            return false;
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<AutoNamingSettings> AutoNaming_GetList()
        {
            if (Running)
            {
                try
                {
                    return Channel.AutoNaming_GetList();
                }
                catch (Exception ex) { HandleException("AutoNaming_GetList", ex); }
            }
            return new List<AutoNamingSettings>();
        }

        /// <summary>
        /// Failures are labelled AutoNaming_GetSettings.
        /// </summary>
        public AutoNamingSettings AutoNaming_Get(string mac)
        {
            if (Running)
            {
                try
                {
                    return Channel.AutoNaming_Get(mac);
                }
                catch (Exception ex) { HandleException("AutoNaming_GetSettings", ex); }
            }
            return null;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool AutoNaming_AddSettings(AutoNamingSettings settings)
        {
            if (Running)
            {
                try
                {
                    return Channel.AutoNaming_AddSettings(settings);
                }
                catch (Exception ex) { HandleException("AutoNaming_AddSettings", ex); }
            }
            return false;
        }

        /// <summary>
        /// Failures are labelled AutoNaming_RemoveSettings.
        /// </summary>
        public bool AutoNaming_Remove(string mac)
        {
            if (Running)
            {
                try
                {
                    return Channel.AutoNaming_Remove(mac);
                }
                catch (Exception ex) { HandleException("AutoNaming_RemoveSettings", ex); }
            }
            return false;
        }

        /// <summary>
        /// The whole list goes in one message.
        /// </summary>
        public bool AutoNaming_AddRange(List<AutoNamingSettings> list)
        {
            if (Running)
            {
                try
                {
                    return Channel.AutoNaming_AddRange(list);
                }
                catch (Exception ex) { HandleException("AutoNaming_AddRange", ex); }
            }
            return false;
        }

        /// <summary>
        /// Logged as AutoNaming_RemoveRange, like the list variant below.
        /// </summary>
        public bool AutoNaming_RemoveMacRange(List<string> macList)
        {
            if (Running)
            {
                try
                {
                    return Channel.AutoNaming_RemoveMacRange(macList);
                }
                catch (Exception ex) { HandleException("AutoNaming_RemoveRange", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool AutoNaming_RemoveRange(List<AutoNamingSettings> list)
        {
            if (Running)
            {
                try
                {
                    return Channel.AutoNaming_RemoveRange(list);
                }
                catch (Exception ex) { HandleException("AutoNaming_RemoveRange", ex); }
            }
            return false;
        }

        /// <summary>
        /// All four ref strings are sent and may come back changed; on Mono the SerialChannel
        /// copies them back. They keep the caller's values when not running.
        /// </summary>
        public bool AutoNaming_RetrieveDACredentials(ref string domain, ref string domainOu, ref string username, ref string password)
        {
            if (Running)
            {
                try
                {
                    return Channel.AutoNaming_RetrieveDACredentials(ref domain, ref domainOu, ref username, ref password);
                }
                catch (Exception ex) { HandleException("AutoNaming_RetrieveDACredentials", ex); }
            }
            return false;
        }

        /// <summary>
        /// The four strings go in one call; false on failure.
        /// </summary>
        public bool AutoNaming_SaveDACredentials(string domain, string domainOu, string username, string password)
        {
            if (Running)
            {
                try
                {
                    return Channel.AutoNaming_SaveDACredentials(domain, domainOu, username, password);
                }
                catch (Exception ex) { HandleException("AutoNaming_SaveDACredentials", ex); }
            }
            return false;
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<IMgrWebConsolePlugin> ConsolePlugin_EnumeratePlugins(int uid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConsolePlugin_EnumeratePlugins(uid);
                }
                catch (Exception ex) { HandleException("ConsolePlugin_EnumeratePlugins", ex); }
            }
            return new List<IMgrWebConsolePlugin>();
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<string> ConsolePlugin_EnumerateSupportedPlugins(int uid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConsolePlugin_EnumerateSupportedPlugins(uid);
                }
                catch (Exception ex) { HandleException("ConsolePlugin_EnumerateSupportedPlugins", ex); }
            }
            return new List<string>();
        }

        /// <summary>
        /// Null on failure rather than an empty string.
        /// </summary>
        public string ConsolePlugin_GetIconBase64(string pluginName, MgrConsolePluginIconType type)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConsolePlugin_GetIconBase64(pluginName, type);
                }
                catch (Exception ex) { HandleException("ConsolePlugin_GetIconBase64", ex); }
            }
            return null;
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<ClientConnection> ConsolePlugin_EnumerateConnections(string pluginName, int uid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConsolePlugin_EnumerateConnections(pluginName, uid);
                }
                catch (Exception ex) { HandleException("ConsolePlugin_EnumerateConnections", ex); }
            }
            return new List<ClientConnection>();
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<ClientConnection> ConsolePlugin_EnumerateAllConnections(string tcid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConsolePlugin_EnumerateAllConnections(tcid);
                }
                catch (Exception ex) { HandleException("ConsolePlugin_EnumerateAllConnections", ex); }
            }
            return new List<ClientConnection>();
        }

        /// <summary>
        /// Null on failure.
        /// </summary>
        public string ConsolePlugin_GetXmlDefinition(string pluginName)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConsolePlugin_GetXmlDefinition(pluginName);
                }
                catch (Exception ex) { HandleException("ConsolePlugin_GetXmlDefinition", ex); }
            }
            return null;
        }

        /// <summary>
        /// False also when no answer arrives.
        /// </summary>
        public bool ConsolePlugin_HasClient(string pluginName, int uid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConsolePlugin_HasClient(pluginName, uid);
                }
                catch (Exception ex) { HandleException("ConsolePlugin_HasClient", ex); }
            }
            return false;
        }

        /// <summary>
        /// False also when no answer arrives.
        /// </summary>
        public bool ConsolePlugin_CanDo(string pluginName, int uid, MgrConsolePluginOperation op)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConsolePlugin_CanDo(pluginName, uid, op);
                }
                catch (Exception ex) { HandleException("ConsolePlugin_CanDo", ex); }
            }
            return false;
        }

        /// <summary>
        /// Settings travel typed as object, so their concrete type has to be serializable on both
        /// ends.
        /// </summary>
        public object ConsolePlugin_GetNewSettings(string pluginName, int uid)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConsolePlugin_GetNewSettings(pluginName, uid);
                }
                catch (Exception ex) { HandleException("ConsolePlugin_GetNewSettings", ex); }
            }
            return null;
        }

        /// <summary>
        /// Null on failure.
        /// </summary>
        public object ConsolePlugin_GetSettings(string pluginName, int uid, string name)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConsolePlugin_GetSettings(pluginName, uid, name);
                }
                catch (Exception ex) { HandleException("ConsolePlugin_GetSettings", ex); }
            }
            return null;
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void ConsolePlugin_SaveSettings(string pluginName, int uid, object settings)
        {
            if (Running)
            {
                try
                {
                    Channel.ConsolePlugin_SaveSettings(pluginName, uid, settings);
                }
                catch (Exception ex) { HandleException("ConsolePlugin_SaveSettings", ex); }
            }
        }

        /// <summary>
        /// Nothing is returned.
        /// </summary>
        public void ConsolePlugin_DeleteSettings(string pluginName, int uid, string name)
        {
            if (Running)
            {
                try
                {
                    Channel.ConsolePlugin_DeleteSettings(pluginName, uid, name);
                }
                catch (Exception ex) { HandleException("ConsolePlugin_DeleteSettings", ex); }
            }
        }

        /// <summary>
        /// Arguments go in the order plugin, source id, name, target id.
        /// </summary>
        public void ConsolePlugin_CopySettings(string pluginName, int srcid, string name, int dstid)
        {
            if (Running)
            {
                try
                {
                    Channel.ConsolePlugin_CopySettings(pluginName, srcid, name, dstid);
                }
                catch (Exception ex) { HandleException("ConsolePlugin_CopySettings", ex); }
            }
        }

        /// <summary>
        /// False also when no answer arrives.
        /// </summary>
        public bool ConsolePlugin_ExistsSettings(string pluginName, int uid, string name)
        {
            if (Running)
            {
                try
                {
                    return Channel.ConsolePlugin_ExistsSettings(pluginName, uid, name);
                }
                catch (Exception ex) { HandleException("ConsolePlugin_ExistsSettings", ex); }
            }
            return false;
        }

        /// <summary>
        /// Retrieves a new authentication token for the current task.
        /// </summary>
        /// <param name="tcId"></param>
        /// <returns></returns>
        public string NoVnc_GetAuthCookie(string tcId)
        {
            // Empty string when not running or after a handled failure.
            if(Running)
            {
                try
                {
                    return Channel.NoVnc_GetAuthCookie(tcId);
                }
                catch (Exception ex) { HandleException("NoVnc_GetAuthCookie", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// Both settings calls report failures as AccessControl_GetRole.
        /// </summary>
        public AccessControlSettings AccessControl_GetSettings()
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_GetSettings();
                }
                catch (Exception ex) { HandleException("AccessControl_GetRole", ex); }
            }
            return null;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool AccessControl_SaveSettings(AccessControlSettings settings)
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_SaveSettings(settings);
                }
                catch (Exception ex) { HandleException("AccessControl_GetRole", ex); }
            }
            return false;
        }

        /// <summary>
        /// False also when no answer arrives.
        /// </summary>
        public bool AccessControl_RoleExists(string sidString)
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_RoleExists(sidString);
                }
                catch (Exception ex) { HandleException("AccessControl_RoleExists", ex); }
            }
            return false;
        }

        /// <summary>
        /// Null on failure.
        /// </summary>
        public AccessRole AccessControl_GetRole(string sidString)
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_GetRole(sidString);
                }
                catch (Exception ex) { HandleException("AccessControl_GetRole", ex); }
            }
            return null;
        }

        /// <summary>
        /// Null, not an empty list, on failure.
        /// </summary>
        public List<AccessRole> AccessControl_GetRoles()
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_GetRoles();
                }
                catch (Exception ex) { HandleException("AccessControl_GetRoles", ex); }
            }
            return null;
        }

        /// <summary>
        /// Null, not an empty list, on failure.
        /// </summary>
        public List<PrivilegeGroup> AccessControl_GetPrivilegeGroups(int groupId = 0, bool fullHierarchy = false)
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_GetPrivilegeGroups(groupId, fullHierarchy);
                }
                catch (Exception ex) { HandleException("AccessControl_GetPrivilegeGroups", ex); }
            }
            return null;
        }

        /// <summary>
        /// Null on failure.
        /// </summary>
        public PrivilegeGroup AccessControl_GetPrivilegeGroup(string sidString, int groupId = 0, bool getParentIfNone = false)
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_GetPrivilegeGroup(sidString, groupId, getParentIfNone);
                }
                catch (Exception ex) { HandleException("AccessControl_GetPrivilegeGroup", ex); }
            }
            return null;
        }

        /// <summary>
        /// sidStrings is a params array; with none an empty array is sent.
        /// </summary>
        public bool AccessControl_DeletePrivilegeGroup(int groupId, params string[] sidStrings)
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_DeletePrivilegeGroup(groupId, sidStrings);
                }
                catch (Exception ex) { HandleException("AccessControl_DeletePrivilegeGroup", ex); }
            }
            return false;
        }

        /// <summary>
        /// privGroups is a params array; with none an empty array is sent.
        /// </summary>
        public bool AccessControl_InsertOrUpdatePrivileges(params PrivilegeGroup[] privGroups)
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_InsertOrUpdatePrivileges(privGroups);
                }
                catch (Exception ex) { HandleException("AccessControl_InsertOrUpdatePrivileges", ex); }
            }
            return false;
        }

        /// <summary>
        /// roles is a params array.
        /// </summary>
        public bool AccessControl_AddOrUpdateRole(params AccessRole[] roles)
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_AddOrUpdateRole(roles);
                }
                catch (Exception ex) { HandleException("AccessControl_AddOrUpdateRole", ex); }
            }
            return false;
        }

        /// <summary>
        /// roles is a params array.
        /// </summary>
        public bool AccessControl_DeleteRole(params AccessRole[] roles)
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_DeleteRole(roles);
                }
                catch (Exception ex) { HandleException("AccessControl_DeleteRole", ex); }
            }
            return false;
        }

        /// <summary>
        /// False also when no answer arrives.
        /// </summary>
        public bool AccessControl_PrivilegeSetExists(string sidString, int groupId = 0)
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_PrivilegeSetExists(sidString, groupId);
                }
                catch (Exception ex) { HandleException("AccessControl_PrivilegeSetExists", ex); }
            }
            return false;
        }

        /// <summary>
        /// Null on failure.
        /// </summary>
        public PrivilegeList AccessControl_GetPrivilegeSet(string sidString, int groupId = 0)
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_GetPrivilegeSet(sidString, groupId);
                }
                catch (Exception ex) { HandleException("AccessControl_GetPrivilegeSet", ex); }
            }
            return null;
        }

        /// <summary>
        /// Null on failure.
        /// </summary>
        public List<PrivilegeList> AccessControl_GetPrivilegeSets()
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_GetPrivilegeSets();
                }
                catch (Exception ex) { HandleException("AccessControl_GetPrivilegeSets", ex); }
            }
            return null;
        }

        /// <summary>
        /// privSets is a params array.
        /// </summary>
        public bool AccessControl_AddOrUpdatePrivilegeSet(params PrivilegeList[] privSets)
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_AddOrUpdatePrivilegeSet(privSets);
                }
                catch (Exception ex) { HandleException("AccessControl_AddOrUpdatePrivilegeSet", ex); }
            }
            return false;
        }

        /// <summary>
        /// privSets is a params array.
        /// </summary>
        public bool AccessControl_DeletePrivilegeSet(params PrivilegeList[] privSets)
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_DeletePrivilegeSet(privSets);
                }
                catch (Exception ex) { HandleException("AccessControl_DeletePrivilegeSet", ex); }
            }
            return false;
        }

        /// <summary>
        /// Null on failure.
        /// </summary>
        public List<AclAuditLogEntry> AccessControl_GetAuditLog()
        {
            if (Running)
            {
                try
                {
                    return Channel.AccessControl_GetAuditLog();
                }
                catch (Exception ex) { HandleException("AccessControl_GetAuditLog", ex); }
            }
            return null;
        }

        /// <summary>
        /// Null on failure.
        /// </summary>
        public List<AuthorizationCode> CCA_GetList()
        {
            if (Running)
            {
                try
                {
                    return Channel.CCA_GetList();
                }
                catch (Exception ex) { HandleException("CCA_GetList", ex); }
            }
            return null;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool CCA_Add(string code, string description)
        {
            if (Running)
            {
                try
                {
                    return Channel.CCA_Add(code, description);
                }
                catch (Exception ex) { HandleException("CCA_Add", ex); }
            }
            return false;
        }

        /// <summary>
        /// The old and the new code go in one call.
        /// </summary>
        public bool CCA_Update(string oldcode, string code, string description)
        {
            if (Running)
            {
                try
                {
                    return Channel.CCA_Update(oldcode, code, description);
                }
                catch (Exception ex) { HandleException("CCA_Update", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool CCA_Delete(string id)
        {
            if (Running)
            {
                try
                {
                    return Channel.CCA_Delete(id);
                }
                catch (Exception ex) { HandleException("CCA_Delete", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool CCA_ClearAll()
        {
            if (Running)
            {
                try
                {
                    return Channel.CCA_ClearAll();
                }
                catch (Exception ex) { HandleException("CCA_ClearAll", ex); }
            }
            return false;
        }

        /// <summary>
        /// False when not running or after a handled failure.
        /// </summary>
        public bool CC_NotifyCC()
        {
            if (Running)
            {
                try
                {
                    return Channel.CC_NotifyCC();
                }
                catch (Exception ex) { HandleException("CC_NotifyCC", ex); }
            }
            return false;
        }

        /// <summary>
        /// Empty string when not running or on failure.
        /// </summary>
        public string GetSwat()
        {
            if (Running)
            {
                try
                {
                    return Channel.GetSwat();
                }
                catch (Exception ex) { HandleException("GetSwat", ex); }
            }
            return string.Empty;
        }

        /// <summary>
        /// Empty list on failure.
        /// </summary>
        public List<BiosInfo> Bios_EnumInstalled()
        {
            if (Running)
            {
                try
                {
                    return Channel.Bios_EnumInstalled();
                }
                catch (Exception ex) { HandleException("Bios_EnumInstalled", ex); }
            }
            return new List<BiosInfo>();
        }

        /// <summary>
        /// model is forwarded unchanged; the check runs on the server.
        /// </summary>
        public bool Bios_IsCompatibleWith(string biosName, string model)
        {
            if (Running)
            {
                try
                {
                    return Channel.Bios_IsCompatibleWith(biosName, model);
                }
                catch (Exception ex) { HandleException("Bios_IsCompatibleWith", ex); }
            }
            return false;
        }

        /// <summary>
        /// False also when no answer arrives.
        /// </summary>
        public bool Bios_IsInstalled(string biosName)
        {
            if (Running)
            {
                try
                {
                    return Channel.Bios_IsInstalled(biosName);
                }
                catch (Exception ex) { HandleException("Bios_IsInstalled", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool Bios_Install(string biosPackageName)
        {
            if (Running)
            {
                try
                {
                    return Channel.Bios_Install(biosPackageName);
                }
                catch (Exception ex) { HandleException("Bios_Install", ex); }
            }
            return false;
        }

        /// <summary>
        /// This method does not open the path locally; it only forwards the three strings.
        /// </summary>
        public bool Bios_InstallFromUnc(string biosUncPath, string fullUsername, string password)
        {
            if (Running)
            {
                try
                {
                    return Channel.Bios_InstallFromUnc(biosUncPath, fullUsername, password);
                }
                catch (Exception ex) { HandleException("Bios_InstallFromUnc", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool Bios_Remove(string biosName)
        {
            if (Running)
            {
                try
                {
                    return Channel.Bios_Remove(biosName);
                }
                catch (Exception ex) { HandleException("Bios_Remove", ex); }
            }
            return false;
        }

        /// <summary>
        /// False on failure or when the server answers false.
        /// </summary>
        public bool Bios_Flash(string id, string biosName)
        {
            if (Running)
            {
                try
                {
                    return Channel.Bios_Flash(id, biosName);
                }
                catch (Exception ex) { HandleException("Bios_Flash", ex); }
            }
            return false;
        }

        #endregion

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only stops the client. Stop skips a channel already Closing, Closed or Faulted, so a
        /// second call finds it closed and does nothing.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }
        #endregion
    }
}
