/*
 * Hosts RemoteServer and RemotePcServer as net.tcp WCF services, with a .NET Remoting TCP channel
 * path kept beside them. Start runs StartWcfService, which first makes sure the machine's SSL
 * function list in the registry offers RSA/SHA512. It then picks a server certificate by the saved
 * thumbprint, else by a store certificate whose subject CN names the service, else by creating a
 * self-signed one. A certificate found or created by name is saved back as the thumbprint, so the
 * next start takes the first path. The two service hosts are kept in fields so that Stop can close
 * and clear them.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Policy;
using System.Linq;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Remoting;
using Brimelio.Manager.Server.AccessControl;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Remoting {
    /// <summary>
    /// Class that hosts the object of type <see cref="RemoteServer"/> as a Remoting service.
    /// </summary>
    public class ServerRemotingHost {
        /// <summary>
        /// Name of the Windows and remoting service.
        /// </summary>
        public const string SERVICE_NAME = "telveniaManager";

        /// <summary>
        /// Name of the Windows-Authenticated WCF endpoint.
        /// </summary>
        public const string WCF_SERVICE_WIN_AUTH = "WinAuth";

        /// <summary>
        /// Name of the cert+user credentials authenticated WCF endpoint.
        /// </summary>
        public const string WCF_SERVICE_USER_AUTH = "UserAuth";

        /// <summary>
        /// Relative address of the per-call endpoint, appended to the per-call host's base address.
        /// </summary>
        public const string WCF_PC_SERVICE = "PerCall";

        /// <summary>
        /// Key under HKLM whose Functions multi-string value lists the SSL signature functions;
        /// StartWcfService reads and extends it.
        /// </summary>
        private const string CYPHER_SUBKEY_PATH = @"SYSTEM\CurrentControlSet\Control\Cryptography\Configuration\Local\SSL\00010003";
        private const string CYPHER_FUNCTIONS_VALUE_NAME = "Functions";
        /// <summary>
        /// Entry appended to the Functions list when no entry equals it, ignoring case.
        /// </summary>
        private const string SHA512_CYPHER = "RSA/SHA512";

        /// <summary>
        /// Matches "CN = &lt;service name&gt;" anywhere in a certificate subject, allowing spaces
        /// or tabs around the equals sign and ignoring case. The pattern is unanchored, so a CN
        /// that only starts with the service name also matches.
        /// </summary>
        private static readonly Regex _rxCertSubject =
            new Regex(@"CN[ \t]*=[ \t]*" + SERVICE_NAME, RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Built in StartRemotingHost from the service name and port.
        /// </summary>
        private string channelName;
        /// <summary>
        /// Set only by StartRemotingHost; StopRemotingHost treats null as "nothing registered".
        /// </summary>
        private TcpServerChannel tcpChannel;
        /// <summary>
        /// Host for RemoteServer's WinAuth and UserAuth endpoints; null before Start and after
        /// Stop.
        /// </summary>
        private ServiceHost serviceHost;
        /// <summary>
        /// Host for RemotePcServer's per-call endpoint, closed by StopWcfService after serviceHost.
        /// </summary>
        private ServiceHost pcServiceHost;

        public ServerRemotingHost() {
        }

        /// <summary>
        /// Starts both the .NET Remoting and WCF host(s).
        /// </summary>
        public bool Start() {
            // Only the WCF hosts start here; the default port 0 makes StartWcfService use
            // settings.RemotingPort.
            return StartWcfService();
        }

        /// <summary>
        /// Stops both the .NET Remoting and WCF host(s).
        /// </summary>
        public void Stop() {
            // Only the WCF hosts are closed; a channel registered by StartRemotingHost needs
            // StopRemotingHost.
            StopWcfService();
        }

        /// <summary>
        /// Registers a TCP server channel on RemotingPort and exposes RemoteServer as a SingleCall
        /// well-known type at SERVICE_NAME, so each call gets a new instance. Any exception is
        /// logged and returns false.
        /// </summary>
        private bool StartRemotingHost() {
            try {
                // Creating the TCP server channel
                BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
                BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
                serverProvider.TypeFilterLevel = TypeFilterLevel.Full;

                var settings = MgrSettings.Instance;
                int port = settings.RemotingPort;

                // For example, port 9000 gives "TcpServerChannel_telveniaManager_9000".
                channelName = $"TcpServerChannel_{SERVICE_NAME}_{port}";
                ServerLog.LogMessage("Registering TCP channel [{0}] ...", port);

                tcpChannel = new TcpServerChannel(channelName, port);
                ChannelServices.RegisterChannel(tcpChannel, false);


                // With custom errors off, remote callers receive full exception details rather
                // than a generic error.
                RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;

                // Host core (MarshalByRef) objects
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteServer),
                    SERVICE_NAME, WellKnownObjectMode.SingleCall);

                ServerLog.LogMessage("Register services : OK");
                return true;
            } catch (Exception ex) {
                ServerLog.LogException(ex, false);
            }

            return false;
        }

        /// <summary>
        /// Does nothing when no channel is registered, and ignores a RemotingException from
        /// unregistering, so repeated calls are harmless.
        /// </summary>
        public void StopRemotingHost() {
            try {
                if (tcpChannel != null) {
                    ChannelServices.UnregisterChannel(tcpChannel);
                    tcpChannel = null;
                }
            } catch (RemotingException) {
            }
        }

        /// <summary>
        /// A port of 0 falls back to settings.RemotingPort. Returns true only when both hosts have
        /// opened.
        /// </summary>
        private bool StartWcfService(int port = 0) {
            if (MgrSettings.Instance.EnableWcfTraceLogging) {
                // WcfTracing.Enable sets tracing up only once per process, so repeated starts add
                // no more listeners.
                WcfTracing.Enable("Server_WCF_Trace.svclog");
            }

            // Holds the machine name and is used only in the log line for a failed self-signed
            // certificate.
            string myFQDN = Environment.MachineName;
            var settings = MgrSettings.Instance;
            X509Certificate2 certificate = null;

            if (port == 0) {
                port = settings.RemotingPort;
            }

            string sBaseAddr = $"net.tcp://localhost:{port}/{SERVICE_NAME}/";

            try {
                // Windows 11 like Windows 10 has a registry key value named "Functions" that by default doesn't
                // exist. That "Functions" value controls the SSL encryption algorithms it offers clients. Turns
                // out that Windows OS versions older than 10 prior to version 22H2 (4122) offered both SHA512 and
                // SHA256, but the later releases of 10 do not offer SHA512.
                // Help from:
                // - Computer Hope: https://www.computerhope.com/issues/ch001587.htm
                // - Microsoft: https://learn.microsoft.com/en-us/answers/questions/1019117/net-framework-is-no-longer-able-to-negotiate-secu
                using (var cryptKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)) {
                    if (cryptKey != null) {
                        using (var regSubKey = cryptKey.OpenSubKey(CYPHER_SUBKEY_PATH)) {
                            if (regSubKey != null) {
                                // When Functions does not exist, the default empty array gives an
                                // empty list, so RSA/SHA512 is then written as the only entry.
                                List<string> cypherLst =
                                    new List<string>(regSubKey.GetValue(CYPHER_FUNCTIONS_VALUE_NAME, new string[0]) as string[]);

                                if (!cypherLst.Any(s => s.EqualsIgnoreCase(SHA512_CYPHER))) {
                                    cypherLst.Add(SHA512_CYPHER);

                                    // The key is reopened writable only when a change is needed;
                                    // the ?. skips the write if that open returns null.
                                    using (var writableSubKey = cryptKey.OpenSubKey(CYPHER_SUBKEY_PATH, true)) {
                                        writableSubKey?.SetValue(CYPHER_FUNCTIONS_VALUE_NAME, cypherLst.ToArray(), RegistryValueKind.MultiString);
                                    }
                                }
                            }
                        }
                    }
                }

                // Step 1: the saved thumbprint is tried first. The certificate must have a private
                // key and a NotAfter on or after today's midnight, so a certificate that expires
                // later today still passes.
                if (!settings.SslCertThumbprint.IsEmpty()) {
                    // Step 1 - By SSL Cert Thumbprint
                    var cert = CertTool.FindCertByThumbprint(settings.SslCertThumbprint, out var _);
                    if (cert != null && cert.HasPrivateKey && cert.NotAfter >= DateTime.Today) {
                        certificate = cert;
                        ServerLog.LogMessage($"Loaded SSL cert from CertStore by thumbprint, '{settings.SslCertThumbprint}'.\r\n" +
                            $"Subject: {certificate.SubjectName.ToFriendlyName()}, Issuer: {certificate.IssuerName.ToFriendlyName()}");
                    } else {
                        ServerLog.LogWarning($"Unable to locate SSL cert from CertStore by thumbprint, '{settings.SslCertThumbprint}'.");
                    }
                }

                // Step 2 runs when no thumbprint is saved or its certificate failed the checks.
                if (certificate == null) {
                    // Step 2 - By service name
                    var certs = CertTool.FindAllCertsByName(SERVICE_NAME);

                    foreach (var cert in certs) {
                        if (cert != null && cert.HasPrivateKey && cert.NotAfter >= DateTime.Today) {
                            var myIpAddressNames = cert.GetSubjectAlternativeNames();

                            if (myIpAddressNames.Count == 0 || !myIpAddressNames.Contains(IPAddress.Loopback.ToString())) {
                                // Search for a certificate whose subject names the service.
                                if (_rxCertSubject.IsMatch(cert.Subject)) {
                                    certificate = cert;
                                    ServerLog.LogMessage($"Found suitable SSL cert by service name in CertStore...\r\n" +
                                        $"Subject: {certificate.SubjectName.ToFriendlyName()}, Issuer: {certificate.IssuerName.ToFriendlyName()}");

                                    // The chosen certificate is put into the My and Root stores.
                                    // Its thumbprint is saved so that the next start finds it in
                                    // step 1.
                                    CertTool.AddCertToStore(certificate, StoreName.My, StoreName.Root);

                                    settings.SslCertThumbprint = certificate.Thumbprint;
                                    settings.SaveRemotingSettings();

                                    // The first matching certificate wins.
                                    break;
                                }
                            }
                        }
                    }

                    // Step 3 runs only when no stored certificate qualified.
                    if (certificate == null) { // Couldn't find a suitable cert, create one
                        ServerLog.LogWarning($"Unable to find a suitable SSL cert from the CertStore by service name.");

                        // WcfSecurityMode None carries no certificate.
                        if (settings.AllowSelfSignedCert && settings.WcfSecurityMode != SecurityMode.None) {
                            ServerLog.LogMessage("Creating self-signed SSL Certificate...");
                            certificate = CertTool.CreateSelfSignedSubjectCertificate(SERVICE_NAME, null, null, "");
                            if (certificate != null) {
                                ServerLog.LogMessage("Successfully created self-signed certificate for \"{0}\".",
                                    certificate.GetNameInfo(X509NameType.SimpleName, false));
                                // The thumbprint is saved only if the store add succeeds. If the
                                // add fails, this run still uses the new certificate, but the next
                                // start will not find it and creates another.
                                if (CertTool.AddCertToStore(certificate, StoreName.My, StoreName.Root)) {
                                    ServerLog.LogMessage("Successfully added certificate for \"{0}\" to CertStore.",
                                        certificate.GetNameInfo(X509NameType.SimpleName, false));

                                    settings.SslCertThumbprint = certificate.Thumbprint;
                                    settings.SaveRemotingSettings();
                                } else {
                                    ServerLog.LogError("Failed to add certificate for \"{0}\" to CertStore.",
                                        certificate.GetNameInfo(X509NameType.SimpleName, false));
                                }
                            } else {
                                ServerLog.LogError("Failed to create self-signed certificate for \"{0}\".", myFQDN);
                            }
                        }
                    }
                }

                // With SecurityMode.None a null certificate is accepted, and the hosts start
                // without one.
                if (certificate == null && settings.WcfSecurityMode != SecurityMode.None) { // Still no suitable cert
                    ServerLog.LogError("Failed to obtain a suitable SSL Certificate. Can not start WCF service host.");
                    return false;
                }

                // Describe the service
                serviceHost = new ServiceHost(typeof(RemoteServer), new Uri[] { new Uri(sBaseAddr) });
                // Each host gets its own TzServiceAuthManager instance to check incoming calls.
                serviceHost.Authorization.ServiceAuthorizationManager = new TzServiceAuthManager();
                
                serviceHost.Credentials.ServiceCertificate.Certificate = certificate;
                // UserName credentials are checked against Windows accounts.
                serviceHost.Credentials.UserNameAuthentication.UserNamePasswordValidationMode =
                    UserNamePasswordValidationMode.Windows;

                pcServiceHost = new ServiceHost(typeof(RemotePcServer), new Uri[] { new Uri(settings.WcfPerCallPort > 0 ? $"net.tcp://localhost:{settings.WcfPerCallPort}/{SERVICE_NAME}/" : sBaseAddr) });
                pcServiceHost.Authorization.ServiceAuthorizationManager = new TzServiceAuthManager();

                pcServiceHost.Credentials.ServiceCertificate.Certificate = certificate;
                pcServiceHost.Credentials.UserNameAuthentication.UserNamePasswordValidationMode =
                    UserNamePasswordValidationMode.Windows;

                //--- RBAC further authorization policies is handled here
                List<IAuthorizationPolicy> policyLst = new List<IAuthorizationPolicy>() {
                    new TzServiceAuthPolicy()
                };

                // The TzServiceAuthPolicy list is attached only to the main host's authorization
                // behavior; pcServiceHost gets none. An existing behavior is reused so that a
                // second one is not added.
                var authBehavior = serviceHost.Description.Behaviors.Find<ServiceAuthorizationBehavior>();
                if (authBehavior == null) {
                    authBehavior = new ServiceAuthorizationBehavior();
                    serviceHost.Description.Behaviors.Add(authBehavior);
                }
                authBehavior.ExternalAuthorizationPolicies = policyLst.AsReadOnly();

                // When SecurityMode is None, WcfCallerCheck is added to both hosts.
                if (settings.WcfSecurityMode == SecurityMode.None) {
                    // Without WCF security the callers are checked by WcfCallerCheck instead.
                    serviceHost.Description.Behaviors.Add(new WcfCallerCheck());
                    pcServiceHost.Description.Behaviors.Add(new WcfCallerCheck());
                }

                var debugBehavior = serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>();
                if (debugBehavior == null) {
                    debugBehavior = new ServiceDebugBehavior();
                    serviceHost.Description.Behaviors.Add(debugBehavior);
                }
                // Server exception details are returned in faults to clients of the main host.
                debugBehavior.IncludeExceptionDetailInFaults = true;

                //--- RBAC authorization logic ends here

                // Create the bindings
                NetTcpBinding winAuthBinding = new NetTcpBinding(settings.WcfSecurityMode, true) {
                    Name = "winAuthNetTcpBinding",
                    Security = {
                        Message = {
                            ClientCredentialType = MessageCredentialType.Windows
                        }
                    }
                };

                // Same security mode and reliable session as winAuthBinding; the two differ only
                // in the message credential type.
                NetTcpBinding userAuthBinding = new NetTcpBinding(settings.WcfSecurityMode, true) {
                    Name = "userAuthhNetTcpBinding",
                    Security = {
                        Message = {
                            ClientCredentialType = MessageCredentialType.UserName
                        }
                    }
                };

                foreach (var binding in new NetTcpBinding[] { winAuthBinding, userAuthBinding }) {
                    // 134217728 bytes is 128 × 1024 × 1024. With buffered transfer, MaxBufferSize
                    // must equal MaxReceivedMessageSize.
                    binding.MaxReceivedMessageSize = 134217728; // MaxReceivedMessageSize = "128 MB";
                    binding.MaxBufferSize = 134217728; // MaxBufferSize = "128 MB";
                    binding.PortSharingEnabled = true; // PortSharingEnabled = "True";
                    binding.OpenTimeout = TimeSpan.FromMinutes(2);
                    binding.CloseTimeout = TimeSpan.FromMinutes(1);
                    binding.SendTimeout = TimeSpan.FromMinutes(40);
                    binding.ReceiveTimeout = TimeSpan.FromMinutes(60);

                    // Mono's NetTcpBinding has no reliable session (null).
                    if (binding.ReliableSession != null) {
                        binding.ReliableSession.Enabled = true;
                        binding.ReliableSession.Ordered = true;
                        // An ordered reliable session lasts through up to eight hours without
                        // messages before it is dropped.
                        binding.ReliableSession.InactivityTimeout = TimeSpan.FromHours(8);
                    }
                }

                // Add the endpoints
                var winEndpoint = serviceHost.AddServiceEndpoint(typeof(IRemoteServer), winAuthBinding, WCF_SERVICE_WIN_AUTH);
                // Without security the two bindings are alike; Mono opens one listener per binding
                // object, so both endpoints then share one.
                var userEndpoint = serviceHost.AddServiceEndpoint(typeof(IRemoteServer),
                    settings.WcfSecurityMode == SecurityMode.None ? winAuthBinding : userAuthBinding, WCF_SERVICE_USER_AUTH);

                // Create per-call service binding (no ReliableSession support)
                NetTcpBinding perCallBinding = new NetTcpBinding(settings.WcfSecurityMode == SecurityMode.None ? SecurityMode.None : SecurityMode.Transport) {
                    Name = "perCallNetTcpBinding",
                    MaxReceivedMessageSize = 134217728,   // e.g. "128 MB"
                    MaxBufferSize = 134217728,            // e.g. "128 MB"
                    MaxConnections = 400,                 // MaxConnections=400
                    PortSharingEnabled = true,            // PortSharingEnabled="True"
                    OpenTimeout = TimeSpan.FromSeconds(2),
                    CloseTimeout = TimeSpan.FromSeconds(1),
                    SendTimeout = TimeSpan.FromMinutes(10), // SendTimeout=00:10:00
                    ReceiveTimeout = TimeSpan.FromMinutes(60),
                };
                // ReliableSession stays disabled for the per-call endpoint (Mono's binding has none):
                if (perCallBinding.ReliableSession != null) perCallBinding.ReliableSession.Enabled = false;

                // The per-call binding uses Transport security whenever any security mode is
                // configured, whatever the main mode is.
                var pcEndpoint = pcServiceHost.AddServiceEndpoint(typeof(IRemotePcServer), perCallBinding, WCF_PC_SERVICE);

                // Open the service
                serviceHost.Open();
                // Both hosts open before any success is logged; an exception from either goes to
                // the catch and returns false.
                pcServiceHost.Open();
                ServerLog.LogMessage("WCF Service is ready at \"{0}\"", winEndpoint.Address);
                ServerLog.LogMessage("WCF Service is ready at \"{0}\"", userEndpoint.Address);
                ServerLog.LogMessage("WCF Service is ready at \"{0}\"", pcEndpoint.Address);

                return true;
            } catch (Exception ex) {
                // Any registry, certificate or host failure ends here; it is logged and reported
                // as false.
                serviceHost = null;
                ServerLog.LogException(ex, true, "Service can not be started at [{0}]\n\nError Message [{1}]", sBaseAddr, ex.Message);
            }

            return false;
        }

        /// <summary>
        /// A host is closed only while its state is below Closing (Created, Opening or Opened), so
        /// Closed or Faulted hosts are not closed again. Both fields are cleared either way.
        /// </summary>
        private bool StopWcfService() {
            try {
                if (serviceHost != null) {
                    if (serviceHost.State < CommunicationState.Closing) {
                        serviceHost.Close();
                    }

                    serviceHost = null;
                }

                if (pcServiceHost != null) {
                    if (pcServiceHost.State < CommunicationState.Closing) {
                        pcServiceHost.Close();
                    }

                    pcServiceHost = null;
                }

                return true;
            } catch (Exception ex) {
                ServerLog.LogException(ex, true, "Error occurred while attempting to close the WCF service host.");
            }

            return false;
        }
    }
}
