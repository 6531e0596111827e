/*
 * WCF client for the IRemoteConsole contract. Create builds a net.tcp binding with reliable
 * ordered sessions and no security for a given URI, and the proxy methods forward console refresh
 * and job-update calls to the remote service. Each call runs only while the client has not started
 * closing. A CommunicationObjectFaultedException aborts the client, opens a new channel and
 * retries the same call. Other errors go through ReportException, which logs them, aborts on
 * connection-level failures and rethrows. Channel factory state changes are logged, and a faulted
 * factory also triggers an abort and a new channel.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Remoting
{
    public class ConsoleRemotingClient : ClientBase<IRemoteConsole>, IRemoteConsole
    {
        public const string REMOTING_SERVICE = "telveniaManagerConsole";
        public Guid? Uuid { get; protected set; }

        /// <summary>
        /// CommunicationState runs Created, Opening, Opened, Closing, Closed, Faulted, so this
        /// stays true until closing starts, and a created but never opened client counts as
        /// running.
        /// </summary>
        public bool Running => State <= CommunicationState.Opened;

        protected ConsoleRemotingClient()
        {
        }

        protected ConsoleRemotingClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
            // The handlers attach to the channel factory, so they follow the factory's state
            // changes rather than those of each call.
            ChannelFactory.Opened += ChannelFactory_Opened;
            ChannelFactory.Closed += ChannelFactory_Closed;
            ChannelFactory.Faulted += ChannelFactory_Faulted;
        }

        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent Create calls run one at
        /// a time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static ConsoleRemotingClient Create(Uri remoteUri)
        {
            ConsoleRemotingClient remotingClient = null ;
            // A null URI, or any failure while building, returns null and logs a warning instead
            // of throwing.
            if (remoteUri != null)
            {
                try
                {
                    // Message size and buffer size are both 67108864 bytes (64 MiB); a buffered
                    // transfer needs them equal. Sends may take up to 40 minutes, and the reliable
                    // session survives 8 hours without traffic.
                    NetTcpBinding binding = new NetTcpBinding(SecurityMode.None, true)
                    {
                        Name = "netTcpBinding",
                        Security =
                        {
                            Message = { ClientCredentialType = MessageCredentialType.None }
                        },

                        MaxReceivedMessageSize = 67108864,
                        MaxBufferSize = 67108864,
                        OpenTimeout = TimeSpan.FromMinutes(2),
                        CloseTimeout = TimeSpan.FromMinutes(1),
                        SendTimeout = TimeSpan.FromMinutes(40),
                        ReceiveTimeout = TimeSpan.FromMinutes(60),

                        ReliableSession =
                        {
                            Enabled = true,
                            Ordered = true,
                            InactivityTimeout = TimeSpan.FromHours(8)
                        }

                    };

                    binding.Security.Message.ClientCredentialType = MessageCredentialType.None;

                    // Resolves the host through DNS and uses its canonical name as the expected
                    // DNS identity; a host that cannot be resolved throws, and that ends in the
                    // warning path.
                    var remoteHost = Dns.GetHostEntry(remoteUri.Host);
                    var remoteEndpoint = new EndpointAddress(remoteUri, EndpointIdentity.CreateDnsIdentity(remoteHost?.HostName ?? remoteUri.Host));
                    remotingClient = new ConsoleRemotingClient(binding, remoteEndpoint);
                }
                catch (Exception ex)
                {
                    Brimelio.Manager.Logging.Log.LogWarning("Failed to start and connect WCF client to '{0}' : {1}", remoteUri, ex);
                }
            }
            else
            {
                Brimelio.Manager.Logging.Log.LogWarning("Failed to start and connect WCF client, empty URI.");
            }

            return remotingClient;
        }

        public void ReportException(string method, Exception ex)
        {
            // Thread aborts return without logging or rethrowing; the runtime raises a
            // ThreadAbortException again when the catch block ends.
            if (ex is System.Threading.ThreadAbortException)
            {
                return;
            }

            // Socket errors and the two known closed-connection messages count as a lost
            // connection: they are logged only at debug level and the client is aborted, so
            // Running turns false and later proxy calls are skipped.
            if (ex is SocketException || (ex is InvalidOperationException && (ex.Message.Contains("The connection has been disabled.") || ex.Message.Contains("The connection's current state is closed."))))
            {
                Brimelio.Manager.Logging.Log.LogDebug("{0}: {1} '{2}'", method, ex.GetType().Name, ex.Message);
                Abort();
            }
            else
            {
                Brimelio.Manager.Logging.Log.LogError("{0}: {1} '{2}'", method, ex.GetType().Name, ex.Message);
            }

            // Every path except a thread abort rethrows, so callers of the proxy methods still see
            // the exception.
            throw ex;
        }


        private void ChannelFactory_Opened(object sender, EventArgs e)
        {
            Brimelio.Manager.Logging.Log.LogMessage("WCF Channel State: {0}", State);
        }

        private void ChannelFactory_Faulted(object sender, EventArgs e)
        {
            // Picks the user-name credential if one is set, otherwise the Windows credential's
            // user name, and uses it only for the log line.
            string userName = (ChannelFactory.Credentials.UserName.UserName.IsEmpty() == false) ?
                                ChannelFactory.Credentials.UserName.UserName
                                : ChannelFactory.Credentials.Windows.ClientCredential.UserName;
            if (userName.IsEmpty() == false)
            {
                Brimelio.Manager.Logging.Log.LogDebug(Level.Warning, "User: {0}", userName);
            }

            Brimelio.Manager.Logging.Log.LogError("WCF Channel faulted. ({0})", sender);
            try
            {
                // Abort tears down the faulted client before CreateChannel builds a new channel;
                // failures are logged and not thrown, since this runs inside an event handler.
                Abort();
                CreateChannel();
            }
            catch (Exception ex)
            {
                Brimelio.Manager.Logging.Log.LogException(ex, true);
            }
        }

        private void ChannelFactory_Closed(object sender, EventArgs e)
        {
           Brimelio.Manager.Logging.Log.LogMessage("WCF Channel State: {0}", State);
        }

        //*******************************************************************
        //      Methods
        //*******************************************************************
        private bool RestartFaultedWcfClient()
        {
            // Returns true only when both the abort and the channel creation succeed, and callers
            // retry their call only in that case.
            try
            {
                Abort();
                CreateChannel();
                return true;
            }
            catch (Exception ex)
            {
                Brimelio.Manager.Logging.Log.LogException(ex, true);
            }       

            return false;
        }

        //*******************************************************************
        //      Remoting_GetVersion
        //*******************************************************************
        public int Remoting_GetVersion()
        {
            // -1 means no answer: any exception is logged and the caller gets -1 instead. This
            // call neither checks Running nor goes through ReportException.
            int payload = -1;
            try
            {
                payload = Channel.Remoting_GetVersion();
            }
            catch (Exception ex)
            {
                Brimelio.Manager.Logging.Log.LogException(ex, false);
            }

            return payload;
        }



        public void Console_RefreshClientsView()
        {
            // Skipped silently once the client is closing, closed or faulted.
            if (Running)
            {
                try
                {
                    Channel.Console_RefreshClientsView();
                }
                catch (CommunicationObjectFaultedException ex)
                {
                    Brimelio.Manager.Logging.Log.LogException(Level.Warning, ex, false);
                    // After a successful restart the method calls itself again, so the same
                    // request is sent on the new channel.
                    if (RestartFaultedWcfClient())
                    {
                        Console_RefreshClientsView();
                    }
                }
                catch (Exception ex)
                {
                    ReportException(nameof(Console_RefreshClientsView), ex);
                }
            }
        }

        public void Console_RefreshJobs()
        {
            if (Running)
            {
                try
                {
                    Channel.Console_RefreshJobs();
                }
                catch (CommunicationObjectFaultedException ex)
                {
                    Brimelio.Manager.Logging.Log.LogException(Level.Warning, ex, false);
                    if (RestartFaultedWcfClient())
                    {
                        Console_RefreshJobs();
                    }
                }
                catch (Exception ex)
                {
                    ReportException(nameof(Console_RefreshJobs), ex);
                }
            }
        }


        public void Console_UpdateJobs(List<ThinClientOperation> opList)
        {
            if (Running)
            {
                try
                {
                    Channel.Console_UpdateJobs(opList);
                }
                catch (CommunicationObjectFaultedException ex)
                {
                    Brimelio.Manager.Logging.Log.LogException(Level.Warning, ex, false);
                    if (RestartFaultedWcfClient())
                    {
                        // The retry sends the same opList instance again.
                        Console_UpdateJobs(opList);
                    }
                }
                catch (Exception ex)
                {
                    ReportException(nameof(Console_UpdateJobs), ex);
                }
            }
        }
    }


}
