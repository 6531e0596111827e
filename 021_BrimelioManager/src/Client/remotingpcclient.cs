/*
 * Wraps a WCF net.tcp channel to the management server's per-call endpoint and exposes the
 * server's operations as local methods of IRemotePcServer. The constructor builds the binding and
 * address from ConsoleSettings and hands a factory-building delegate to
 * RemotingClient.OpenChannel. It keeps the one resulting channel as both the communication object
 * and the typed proxy. Most methods share one shape: while Running, call the same-named operation
 * on Channel and log any exception through HandleException; otherwise return a fixed fallback such
 * as false, -1, an empty string, an empty collection or null. A few members call the channel
 * without that guard, so their exceptions reach the caller, and Dispose closes the channel and
 * then its factory.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.IdentityModel.Selectors;
using System.Security.Cryptography.X509Certificates;

using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Management;
using System.IO;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;

using Brimelio.Manager.Remoting;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Common;
using WinClientUpdate = Brimelio.Manager.Common.WinClientUpdate;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Console;
using Brimelio.Manager.Settings;


namespace Brimelio.Manager.Client
{
    /// <summary>
    /// Holds one channel for its whole lifetime: construct it, call members, then Dispose it.
    /// Callers that need to see an exception instead of a fallback value can call through Channel
    /// directly.
    /// </summary>
    public class RemotingPcClient : IDisposable, IRemotePcServer
    {
        /// <summary>
        /// Interface version number exposed as a public constant; no member of this class reads it.
        /// </summary>
        public const int REMOTING_INTERFACE_VERSION = 105;
        /// <summary>
        /// Default for the constructor's hostname argument, which becomes the DNS identity the
        /// client expects from the service. The endpoint path in the constructor spells the same
        /// text as a literal, so changing this constant does not move the path.
        /// </summary>
        public const string SERVICE_NAME = "telveniaManager";
        /// <summary>
        /// Default TCP port for the constructor; a positive ConsoleSettings.WcfPerCallPort
        /// overrides both this value and any port the caller passes.
        /// </summary>
        public const int SERVER_PORT = 8085;

        public class NoDnsIdentityCertificateValidator : X509CertificateValidator
        {
            public override void Validate(X509Certificate2 certificate)
            {
                return;
            }
        }

        /// <summary>
        /// Reassigned by every run of the connect delegate in the constructor, which is why it is
        /// not readonly. It ends up holding the factory built last, and that is the one Dispose
        /// closes or aborts.
        /// </summary>
        ChannelFactory<IRemotePcServer> factory;
        /// <summary>
        /// Same object as comm, typed as the service contract; every wrapper sends its request
        /// through it by way of Channel.
        /// </summary>
        readonly IRemotePcServer proxy;
        /// <summary>
        /// The channel seen as a communication object; Running reads its State and Dispose calls
        /// Close or Abort on it.
        /// </summary>
        readonly ICommunicationObject comm;

        /// <summary>
        /// True while the channel state is Created, Opening or Opened. CommunicationState numbers
        /// its states Created=0, Opening=1, Opened=2, Closing=3, Closed=4 and Faulted=5, so the
        /// comparison against Opened (2) rejects the last three. For example, a faulted channel
        /// gives 5 &lt;= 2, which is false, and every guarded wrapper then returns its fallback
        /// without attempting a network call.
        /// </summary>
        public bool Running
        {
            get
            {
                return ((int)comm.State <= (int)CommunicationState.Opened);
            }
        }

        /// <summary>
        /// Raw proxy with no guard and no exception handling; a call made directly on it throws
        /// communication and timeout errors straight to the caller.
        /// </summary>
        public IRemotePcServer Channel { get { return proxy; } }

        /// <summary>
        /// Builds the binding, resolves the port and address, and opens the channel. Nothing here
        /// catches exceptions, so any exception from RemotingClient.OpenChannel propagates out of
        /// the constructor and no instance is created.
        /// </summary>
        public RemotingPcClient(string host = "localhost", int port = SERVER_PORT, string hostname = SERVICE_NAME)
        {
            // Any configured security mode other than None, for example Message, is turned into
            // Transport, so only those two modes ever reach the binding. Both size limits are
            // 134217728 bytes, that is 128 MiB (2^27). With the binding's default buffered
            // transfer mode, WCF requires MaxBufferSize to equal MaxReceivedMessageSize, so the
            // two must be changed together.
            NetTcpBinding binding = new NetTcpBinding(ConsoleSettings.Instance.WcfSecurityMode == SecurityMode.None ? SecurityMode.None : SecurityMode.Transport)
            {
                Name = "perCallNetTcpBinding",
                MaxReceivedMessageSize = 134217728,
                MaxBufferSize = 134217728,
                MaxConnections = 400,
                PortSharingEnabled = true,
                OpenTimeout = TimeSpan.FromSeconds(30), //30sec default
                CloseTimeout = TimeSpan.FromSeconds(30), //30sec default
                SendTimeout = TimeSpan.FromMinutes(40), //40min default
                ReceiveTimeout = TimeSpan.FromMinutes(60), //60min default
            };
            // Mono's NetTcpBinding has no reliable session (null).
            if (binding.ReliableSession != null) binding.ReliableSession.Enabled = false;
            // Only a positive WcfPerCallPort takes effect; 0 or a negative value keeps the port
            // argument. For example, a setting of 9000 combined with the default argument yields
            // port 9000 instead of 8085.
            if (ConsoleSettings.Instance.WcfPerCallPort > 0) port = ConsoleSettings.Instance.WcfPerCallPort;
            EndpointAddress address = new EndpointAddress(
                new Uri(String.Format("net.tcp://{0}:{1}/telveniaManager/PerCall", host, port)),
                EndpointIdentity.CreateDnsIdentity(hostname)
            );
            // On Mono aborting a channel aborts its factory too: connecting again takes a new factory.
            Func<ICommunicationObject> connect = () =>
            {
                // Each invocation builds a new factory from the binding and address captured by
                // the closure, so every connection attempt uses the settings computed above.
                factory = new ChannelFactory<IRemotePcServer>(binding, address);
                factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;
                // CreateChannel returns a proxy that implements both ICommunicationObject and the
                // contract, which makes this cast and the later cast back to IRemotePcServer
                // valid.
                return (ICommunicationObject)factory.CreateChannel();
            };
            // connect() runs once immediately to supply the first channel, and the delegate itself
            // is passed as well so that OpenChannel can build further factory and channel pairs.
            // The 30-second OpenTimeout of the binding is passed as the time limit.
            comm = RemotingClient.OpenChannel(connect(), connect, binding.OpenTimeout);
            // proxy and comm refer to the same channel object, so state checks on comm describe
            // the proxy used by Channel.
            proxy = (IRemotePcServer)comm;
        }

        /// <summary>
        /// Tears down the channel first and then the factory. Close is not valid on a faulted
        /// communication object, so a faulted channel is aborted instead. Otherwise a graceful
        /// Close is tried, and any exception it throws, such as a timeout, falls through to the
        /// abort path below.
        /// </summary>
        public void Dispose()
        {
          try
          {
            if (comm.State == CommunicationState.Faulted)
            {
              comm.Abort();
              factory.Abort();
            }
            else
            {
              comm.Close();
              factory.Close();
            }
          }
          catch
          {
            // Last-resort abort whose exceptions are swallowed, so Dispose does not throw. If
            // comm.Abort throws here, factory.Abort is skipped because both calls share this one
            // try.
            try
            {
              comm.Abort();
              factory.Abort();
            }
            catch
            {
            }
          }
        }

        /// <summary>
        /// Shared error sink for the guarded wrappers. It writes the label and the exception's full
        /// text as a warning and does not rethrow, which lets each wrapper fall through to its
        /// fallback return. The label is whatever string the wrapper passes, so log searches should
        /// use those literal strings.
        /// </summary>
        public void HandleException(string method, Exception ex)
        {
            Log.LogWarning("{0}: {1}", method, ex);
        }

        #region Root Level (Version/Log/Console/Share)

        /// <summary>
        /// This member and the other one-line members through HasPrivileges, along with
        /// GetRemotingVersion and Remoting_GetVersion, skip both the Running guard and the
        /// try/catch. A closed or faulted channel therefore surfaces in the caller as an exception
        /// instead of a fallback value.
        /// </summary>
        public bool CheckToken(string token) { return Channel.CheckToken(token); }

        public string GetNotificationMailBox() { return Channel.GetNotificationMailBox(); }

        public bool LogOff()
        {
            return false;
        }

        /// <summary>
        /// groupId defaults to 0 here and on the other access queries below, so a call without an
        /// argument always asks about group 0.
        /// </summary>
        public List<UiElementName> GetAuthorizedUiElements(int groupId = 0) { return Channel.GetAuthorizedUiElements(groupId); }

        public List<string> GetAuthorizedUiElementNames(int groupId = 0) { return Channel.GetAuthorizedUiElementNames(groupId); }

        public List<UiElementName> GetUnauthorizedUiElements(int groupId = 0) { return Channel.GetUnauthorizedUiElements(groupId); }

        public List<string> GetUnauthorizedUiElementNames(int groupId = 0) { return Channel.GetUnauthorizedUiElementNames(groupId); }

        public bool HasAccess(int groupId = 0) { return Channel.HasAccess(groupId); }

        public bool HasPrivilege(Privilege privilege, int groupId = 0) { return Channel.HasPrivilege(privilege, groupId); }

        /// <summary>
        /// The params array is forwarded as a single array, so a call with no privileges sends an
        /// empty array.
        /// </summary>
        public bool HasPrivileges(int groupId, params Privilege[] privileges) { return Channel.HasPrivileges(groupId, privileges); }

        public bool RefreshRecovery()
        {
            return false;
        }

        public bool RefreshThinClient()
        {
            return false;
        }

        /// <summary>
        /// Both version queries are unguarded, so a caller that uses them to probe connectivity
        /// must catch the channel exception itself.
        /// </summary>
        public Version GetRemotingVersion()
        {
            return Channel.GetRemotingVersion();
        }

        public int Remoting_GetVersion()
        {
            return Channel.Remoting_GetVersion();
        }

        /// <summary>
        /// First wrapper with the common guarded shape. An empty string can mean the channel is not
        /// running, the call failed and was logged, or the server returned an empty value, and the
        /// caller cannot tell these apart.
        /// </summary>
        public string Remoting_GetServiceProperty(string name)
        {
            if (Running)
                try { return Channel.Remoting_GetServiceProperty(name); }
                catch (Exception ex) { HandleException("Remoting_GetServiceProperty", ex); }
            return String.Empty;
        }

        public bool Console_Register(Uri uri = null)
        {
            return false;
        }

        public bool Console_Unregister(Uri uri = null)
        {
            return false;
        }

        /// <summary>
        /// false covers three cases alike: the channel is not running, the call failed, or the
        /// server gave a real negative answer.
        /// </summary>
        public bool Share_Exists()
        {
            if (Running)
                try { return Channel.Share_Exists(); }
                catch (Exception ex) { HandleException("Share_Exists", ex); }
            return false;
        }

        /// <summary>
        /// The UNC path queries below all fall back to string.Empty, so check for an empty result
        /// before building paths from it.
        /// </summary>
        public string Share_GetUncPath()
        {
            if (Running)
                try { return Channel.Share_GetUncPath(); }
                catch (Exception ex) { HandleException("Share_GetUncPath", ex); }
            return String.Empty;
        }

        public string Share_GetIpUncPath()
        {
            if (Running)
                try { return Channel.Share_GetIpUncPath(); }
                catch (Exception ex) { HandleException("Share_GetIpUncPath", ex); }
            return String.Empty;
        }

        public string Share_GetUsername()
        {
            if (Running)
                try { return Channel.Share_GetUsername(); }
                catch (Exception ex) { HandleException("Share_GetUsername", ex); }
            return String.Empty;
        }

        public string Share_GetPassword()
        {
            if (Running)
                try { return Channel.Share_GetPassword(); }
                catch (Exception ex) { HandleException("Share_GetPassword", ex); }
            return String.Empty;
        }

        /// <summary>
        /// A failure here is logged twice, once through ConsoleLog.LogException and once as a
        /// warning through HandleException; null is the fallback.
        /// </summary>
        public DirectoryInfo Share_GetImageStoreInfo()
        {
            if (Running)
                try { return Channel.Share_GetImageStoreInfo(); }
                catch (Exception ex) { ConsoleLog.LogException(ex, true); HandleException("Share_GetImageStoreInfo", ex); }
            return null;
        }

        /// <summary>
        /// The UNC path and credentials are forwarded unchanged in a single call; false does not
        /// tell a refused connection apart from a failed remote call.
        /// </summary>
        public bool Share_CanConnectRemoteShare(string uncPath, string fullUsername, string password)
        {
            if (Running)
                try { return Channel.Share_CanConnectRemoteShare(uncPath, fullUsername, password); }
                catch (Exception ex) { HandleException("Share_ConnectRemoteShare", ex); }
            return false;
        }

        /// <summary>
        /// null on failure, so a caller must check before reading properties of the returned
        /// DirectoryInfo.
        /// </summary>
        public DirectoryInfo Share_GetDirectoryInfo(string fullPath)
        {
            if (Running)
                try { return Channel.Share_GetDirectoryInfo(fullPath); }
                catch (Exception ex) { HandleException("Share_GetDirectoryInfo", ex); }
            return null;
        }

        /// <summary>
        /// Returns null, not an empty array, on any failure, so callers must null-check before
        /// enumerating. The search and version-info variants below behave the same way.
        /// </summary>
        public RemoteFileSystemInfo[] Share_GetFileSystemInfos(string fullPath)
        {
            if (Running)
                try { return Channel.Share_GetFileSystemInfos(fullPath); }
                catch (Exception ex) { HandleException("Share_GetFileSystemInfos", ex); }
            return null;
        }

        /// <summary>
        /// searchPattern and searchOption are sent as they are, so their meaning is applied on the
        /// server's side of the call.
        /// </summary>
        public RemoteFileSystemInfo[] Share_SearchFileSystemInfos(string directoryFullPath, string searchPattern, SearchOption searchOption)
        {
            if (Running)
                try { return Channel.Share_SearchFileSystemInfos(directoryFullPath, searchPattern, searchOption); }
                catch (Exception ex) { HandleException("Share_SearchFileSystemInfos", ex); }
            return null;
        }

        public SerializableFileVersionInfo[] Share_GetFileVersionInfos(string directoryFullPath, string searchPattern, SearchOption searchOption)
        {
            if (Running)
                try { return Channel.Share_GetFileVersionInfos(directoryFullPath, searchPattern, searchOption); }
                catch (Exception ex) { HandleException("Share_GetFileVersionInfos", ex); }
            return null;
        }

        /// <summary>
        /// The existence checks and deletion in this region return false when the channel is down,
        /// so false is not proof that a path is absent.
        /// </summary>
        public bool Share_DirectoryExists(string fullPath)
        {
            if (Running)
                try { return Channel.Share_DirectoryExists(fullPath); }
                catch (Exception ex) { HandleException("Share_DirectoryExists", ex); }
            return false;
        }

        /// <summary>
        /// Returns null on failure, the same value a caller would see if no directory object came
        /// back.
        /// </summary>
        public DirectoryInfo Share_CreateDirectory(string fullPath)
        {
            if (Running)
                try { return Channel.Share_CreateDirectory(fullPath); }
                catch (Exception ex) { HandleException("Share_CreateDirectory", ex); }
            return null;
        }

        public bool Share_FileExists(string fullPath)
        {
            if (Running)
                try { return Channel.Share_FileExists(fullPath); }
                catch (Exception ex) { HandleException("Share_FileExists", ex); }
            return false;
        }

        /// <summary>
        /// Returns 0 when the channel is not running or the call fails.
        /// </summary>
        public int Share_UploadFileBlock(string destinationPath, FileMode mode, byte[] buffer, int count)
        {
            if (Running)
                try { return Channel.Share_UploadFileBlock(destinationPath, mode, buffer, count); }
                catch (Exception ex) { HandleException("Share_UploadFileBlock", ex); }
            return 0;
        }

        /// <summary>
        /// Streams a local file to the server in blocks of up to 65535 bytes. Each block goes
        /// through Channel.Share_UploadFileBlock directly rather than through the guarded wrapper
        /// above, so an exception mid-transfer ends the loop, and the catch returns false with the
        /// blocks already sent left at the destination. Example: a 150000-byte file is sent as
        /// blocks of 65535, 65535 and 18930 bytes.
        /// </summary>
        public bool Share_UploadFile(string sourcePath, string destinationPath)
        {
            if (Running)
                try
                {
                    byte[] buffer = new byte[65535];
                    FileInfo fi = new FileInfo(sourcePath);
                    int count = 0;
                    int blocks = 0;
                    // A missing or unreadable source file throws from OpenRead; that exception is
                    // logged and reported as false, the same as a transfer failure.
                    using (FileStream src = fi.OpenRead())
                    {
                        int index = 0;
                        // An empty file never enters the loop, so no block is sent and the
                        // destination is not created, yet the method still returns true.
                        while ((count = src.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            // count tells the server how many bytes of the reused buffer this read
                            // filled, since the last block usually fills only part of it. The
                            // first block uses FileMode.Create and every later block uses Append,
                            // which is why index starts at 0 and increases once per block.
                            blocks += Channel.Share_UploadFileBlock(destinationPath, (index == 0) ? FileMode.Create : FileMode.Append, buffer, count);
                            index++;
                        }
                    }
                    return true;
                }
                catch (Exception ex) { HandleException("Share_UploadFile", ex); }
            return false;
        }

        /// <summary>
        /// Progress callback signature carrying a percentage and the caller's state object.
        /// </summary>
        public delegate void ReportProgressCallback(int percentComplete, object state);

        public IAsyncResult Share_AsyncUploadFile(string sourcePath, string destinationPath, AsyncCallback doneCallback, ReportProgressCallback progressCallback, object stateData)
        {
            return null;
        }

        public bool Share_DeletePath(string subPath)
        {
            if (Running)
                try { return Channel.Share_DeletePath(subPath); }
                catch (Exception ex) { HandleException("Share_DeletePath", ex); }
            return false;
        }

        #endregion

        #region Recovery Operations

        /// <summary>
        /// The list queries in the recovery group return a new empty list rather than null on
        /// failure, so callers can enumerate the result without a check.
        /// </summary>
        public List<string> Recovery_GetAddressList()
        {
            if (Running)
                try { return Channel.Recovery_GetAddressList(); }
                catch (Exception ex) { HandleException("Recovery_GetAddressList", ex); }
            return new List<string>();
        }

        public List<string> Recovery_GetMacHistory()
        {
            if (Running)
                try { return Channel.Recovery_GetMacHistory(); }
                catch (Exception ex) { HandleException("Recovery_GetMACHistory", ex); }
            return new List<string>();
        }

        /// <summary>
        /// The void operations in this region report nothing back. When the channel is not running
        /// or the call fails, the only trace is the logged warning, if any.
        /// </summary>
        public void Recovery_Add(string mac)
        {
            if (Running)
                try { Channel.Recovery_Add(mac); }
                catch (Exception ex) { HandleException("Recovery_Add", ex); }
        }

        public void Recovery_Remove(string mac)
        {
            if (Running)
                try { Channel.Recovery_Remove(mac); }
                catch (Exception ex) { HandleException("Recovery_Remove", ex); }
        }

        public void Recovery_TogglePXE(string mac)
        {
            if (Running)
                try { Channel.Recovery_TogglePXE(mac); }
                catch (Exception ex) { HandleException("Recovery_TogglePXE", ex); }
        }

        /// <summary>
        /// The mac and the flag are forwarded as they are; the caller gets no indication whether
        /// the change was applied.
        /// </summary>
        public void Recovery_EnablePXE(string mac, bool bEnable)
        {
            if (Running)
                try { Channel.Recovery_EnablePXE(mac, bEnable); }
                catch (Exception ex) { HandleException("Recovery_EnablePXE", ex); }
        }

        public void Recovery_WakeOnLAN(string mac)
        {
            if (Running)
                try { Channel.Recovery_WakeOnLAN(mac); }
                catch (Exception ex) { HandleException("Recovery_WakeOnLAN", ex); }
        }

        /// <summary>
        /// Same shape as Recovery_WakeOnLAN, with the IP address sent as an extra string argument.
        /// </summary>
        public void Recovery_WakeOnLANWithIp(string mac, string ip)
        {
            if (Running)
                try { Channel.Recovery_WakeOnLANWithIp(mac, ip); }
                catch (Exception ex) { HandleException("Recovery_WakeOnLAN", ex); }
        }

        public bool Recovery_CanRecover()
        {
            if (Running)
                try { return Channel.Recovery_CanRecover(); }
                catch (Exception ex) { HandleException("Recovery_CanRecover", ex); }
            return false;
        }

        public void Recovery_Clear()
        {
            if (Running)
                try { Channel.Recovery_Clear(); }
                catch (Exception ex) { HandleException("Recovery_Clear", ex); }
        }

        /// <summary>
        /// -1 marks that the channel is not running or the call failed, which keeps it distinct
        /// from a real count of 0.
        /// </summary>
        public int Recovery_UpdateCount()
        {
            if (Running)
                try { return Channel.Recovery_UpdateCount(); }
                catch (Exception ex) { HandleException("Recovery_UpdateCount", ex); }
            return -1;
        }

        /// <summary>
        /// Returns null when the channel is not running or the call fails.
        /// </summary>
        public RecoveryClient Recovery_Get(string mac)
        {
            if (Running)
                try { return Channel.Recovery_Get(mac); }
                catch (Exception ex) { HandleException("Recovery_Get", ex); }
            return null;
        }

        public List<RecoveryClient> Recovery_GetClientList()
        {
            if (Running)
                try { return Channel.Recovery_GetClientList(); }
                catch (Exception ex) { HandleException("Recovery_GetClientList", ex); }
            return new List<RecoveryClient>();
        }

        public List<RecoveryClient> Recovery_RefreshClientList()
        {
            if (Running)
                try { return Channel.Recovery_RefreshClientList(); }
                catch (Exception ex) { HandleException("Recovery_RefreshClientList", ex); }
            return new List<RecoveryClient>();
        }

        public RecoveryClient Recovery_RefreshClient(string mac)
        {
            if (Running)
                try { return Channel.Recovery_RefreshClient(mac); }
                catch (Exception ex) { HandleException("Recovery_RefreshClient", ex); }
            return null;
        }

        /// <summary>
        /// false covers an unreachable server as well as a negative answer; do not read it as proof
        /// the client is down.
        /// </summary>
        public bool Recovery_IsAlive(string mac)
        {
            if (Running)
                try { return Channel.Recovery_IsAlive(mac); }
                catch (Exception ex) { HandleException("Recovery_IsAlive", ex); }
            return false;
        }

        public bool Recovery_IsBusy(string mac)
        {
            if (Running)
                try { return Channel.Recovery_IsBusy(mac); }
                catch (Exception ex) { HandleException("Recovery_IsBusy", ex); }
            return false;
        }

        /// <summary>
        /// The four flags and the path are forwarded in order. false only says the operation did
        /// not succeed or was not reached, not which argument was at fault.
        /// </summary>
        public bool Recovery_Backup(string mac, bool bCloning, bool bRestore, bool bCompressed, string path)
        {
            if (Running)
                try { return Channel.Recovery_Backup(mac, bCloning, bRestore, bCompressed, path); }
                catch (Exception ex) { HandleException("Recovery_Backup", ex); }
            return false;
        }

        public bool Recovery_BackupWithCreds(string mac, bool bCloning, bool bRestore, bool bCompressed, string path, string username, string password)
        {
            if (Running)
                try { return Channel.Recovery_BackupWithCreds(mac, bCloning, bRestore, bCompressed, path, username, password); }
                catch (Exception ex) { HandleException("Recovery_Backup", ex); }
            return false;
        }

        public string Recovery_GetLog(string mac)
        {
            if (Running)
                try { return Channel.Recovery_GetLog(mac); }
                catch (Exception ex) { HandleException("Recovery_GetLog", ex); }
            return String.Empty;
        }

        /// <summary>
        /// pollForStatus defaults to false and is forwarded unchanged. Because the call blocks
        /// until the reply arrives, the binding's 40-minute SendTimeout bounds how long it can
        /// take.
        /// </summary>
        public bool Recovery_DeployFirmwarePackage(string mac, string fwName, bool pollForStatus = false)
        {
            if (Running)
                try { return Channel.Recovery_DeployFirmwarePackage(mac, fwName, pollForStatus); }
                catch (Exception ex) { HandleException("Recovery_DeployFirmwarePackage", ex); }
            return false;
        }

        public bool Recovery_CancelTask(string mac)
        {
            if (Running)
                try { return Channel.Recovery_CancelTask(mac); }
                catch (Exception ex) { HandleException("Recovery_CancelTask", ex); }
            return false;
        }

        /// <summary>
        /// reboot selects between the two shutdown forms on the server; failures appear only in the
        /// log.
        /// </summary>
        public void Recovery_Shutdown(string mac, bool reboot)
        {
            if (Running)
                try { Channel.Recovery_Shutdown(mac, reboot); }
                catch (Exception ex) { HandleException("Recovery_Shutdown", ex); }
        }

        /// <summary>
        /// string.Empty is the fallback, so a caller cannot tell it apart from an empty response.
        /// </summary>
        public string Recovery_ExecCGI(string mac, string path)
        {
            if (Running)
                try { return Channel.Recovery_ExecCGI(mac, path); }
                catch (Exception ex) { HandleException("Recovery_ExecCGI", ex); }
            return string.Empty;
        }

        #endregion

        #region Thin Client

        /// <summary>
        /// The log label embeds the id, so a failed lookup names the client in the warning, for
        /// example "ThinClient_Get (ABC123): " followed by the exception.
        /// </summary>
        public ThinClient ThinClient_Get(string id)
        {
            if (Running)
                try { return Channel.ThinClient_Get(id); }
                catch (Exception ex) { HandleException("ThinClient_Get (" + id + ")", ex); }
            return null;
        }

        public ThinClient ThinClient_GetGroupMember(string id, int grpid)
        {
            if (Running)
                try { return Channel.ThinClient_GetGroupMember(id, grpid); }
                catch (Exception ex) { HandleException("ThinClient_Get (" + id + ")", ex); }
            return null;
        }

        /// <summary>
        /// Returns string.Empty when the channel is down, the same value as a client with no active
        /// user.
        /// </summary>
        public string ThinClient_GetActiveUser(string id)
        {
            if (Running)
                try { return Channel.ThinClient_GetActiveUser(id); }
                catch (Exception ex) { HandleException("ThinClient_GetActiveUser (" + id + ")", ex); }
            return string.Empty;
        }

        /// <summary>
        /// Unlike most wrappers, this one separates two failure cases. It returns -1 when the
        /// channel is not running, and 0 when the remote call throws, because the catch falls
        /// through to the final return. A 0 is therefore ambiguous between an empty table and a
        /// failed call.
        /// </summary>
        public int ThinClient_Count()
        {
            if (Running)
                try { return Channel.ThinClient_Count(); }
                catch (Exception ex) { HandleException("ThinClient_Count", ex); }
            else return -1;
            return 0;
        }

        /// <summary>
        /// Gets all the IDs from the thin client table (regardless of assigned group)
        /// </summary>
        public List<string> ThinClient_GetAllIdList()
        {
            // The not-running branch and the failure path both yield a new empty list, so the
            // explicit else does not change the result.
            if (Running)
                try { return Channel.ThinClient_GetAllIdList(); }
                catch (Exception ex) { HandleException("ThinClient_GetAllIdList", ex); }
            else return new List<string>();
            return new List<string>();
        }

        /// <summary>
        /// Gets all the IDs from the thin client table that belong to the root group
        /// </summary>
        public List<string> ThinClient_GetRootIdList()
        {
            // The ID list queries in this group return an empty list on failure, which looks the
            // same as a group with no members.
            if (Running)
                try { return Channel.ThinClient_GetRootIdList(); }
                catch (Exception ex) { HandleException("ThinClient_GetIdList", ex); }
            return new List<string>();
        }

        /// <summary>
        /// Gets all the IDs from the thin client table where the group ID matches the given group ID
        /// </summary>
        public List<string> ThinClient_GetGroupIdList(int grpid)
        {
            if (Running)
                try { return Channel.ThinClient_GetGroupIdList(grpid); }
                catch (Exception ex) { HandleException("ThinClient_GetIdList", ex); }
            return new List<string>();
        }

        /// <summary>
        /// Gets all the IDs from the thin client table where the support criteria expression is true
        /// </summary>
        public List<string> ThinClient_GetIdListWhere(string criteria)
        {
            if (Running)
                try { return Channel.ThinClient_GetIdListWhere(criteria); }
                catch (Exception ex) { HandleException("ThinClient_GetIdList", ex); }
            return new List<string>();
        }

        /// <summary>
        /// When the channel is not running or the call fails, the tuple holds an empty item list,
        /// totals of 0 and hasMore set to false, so a paging loop that stops on hasMore ends
        /// instead of spinning. The optional filters, sort and search default to null and are
        /// forwarded as they are.
        /// </summary>
        public (List<ThinClient> items, int totalCount, int filteredCount, bool hasMore) ThinClient_GetGroupClientListPaginated(int grpid, int page, int pageSize, int? platformFilter = null, int? agentFilter = null, string sortBy = null, string sortDirection = null, string searchString = null)
        {
            if (Running)
                try { return Channel.ThinClient_GetGroupClientListPaginated(grpid, page, pageSize, platformFilter, agentFilter, sortBy, sortDirection, searchString); }
                catch (Exception ex) { HandleException("ThinClient_GetGroupClientListPaginated", ex); }
            return (new List<ThinClient>(), 0, 0, false);
        }

        /// <summary>
        /// Gives the same fallback tuple as the paginated call above; here searchString is a
        /// required argument placed before page.
        /// </summary>
        public (List<ThinClient> items, int totalCount, int filteredCount, bool hasMore) ThinClient_GetGroupClientListPaginatedWithSearch(int grpid, string searchString, int page, int pageSize, int? platformFilter = null, int? agentFilter = null, string sortBy = null, string sortDirection = null)
        {
            if (Running)
                try { return Channel.ThinClient_GetGroupClientListPaginatedWithSearch(grpid, searchString, page, pageSize, platformFilter, agentFilter, sortBy, sortDirection); }
                catch (Exception ex) { HandleException("ThinClient_GetGroupClientListPaginatedWithSearch", ex); }
            return (new List<ThinClient>(), 0, 0, false);
        }

        /// <summary>
        /// Gets the ROOT client list from the thin client table
        /// </summary>
        public List<ThinClient> ThinClient_GetRootClientList()
        {
            // The full client list queries also return an empty list on failure, so a view bound
            // to them shows nothing rather than failing.
            if (Running)
                try { return Channel.ThinClient_GetRootClientList(); }
                catch (Exception ex) { HandleException("ThinClient_GetClientList", ex); }
            return new List<ThinClient>();
        }

        /// <summary>
        /// Gets all the FULL client list from the thin client table where group ID matches the given group ID
        /// </summary>
        public List<ThinClient> ThinClient_GetGroupClientList(int grpid)
        {
            if (Running)
                try { return Channel.ThinClient_GetGroupClientList(grpid); }
                catch (Exception ex) { HandleException("ThinClient_GetClientList", ex); }
            return new List<ThinClient>();
        }

        /// <summary>
        /// Get client list from the thin client table where the support criteria expression is true
        /// </summary>
        public List<ThinClient> ThinClient_GetClientListWhere(string criteria)
        {
            // criteria is sent as a raw string and the server evaluates it; this side does no
            // validation.
            if (Running)
                try { return Channel.ThinClient_GetClientListWhere(criteria); }
                catch (Exception ex) { HandleException("ThinClient_GetClientList", ex); }
            return new List<ThinClient>();
        }

        /// <summary>
        /// Gets all the IP addresses from the thin client table (regardless of assigned group)
        /// </summary>
        public List<string> ThinClient_GetAllIpList()
        {
            if (Running)
                try { return Channel.ThinClient_GetAllIpList(); }
                catch (Exception ex) { HandleException("ThinClient_GetAllIpList", ex); }
            return new List<string>();
        }

        /// <summary>
        /// Gets all the IP addresses from the thin client table where group ID matches the given group ID
        /// </summary>
        public List<string> ThinClient_GetIpList(int grpid)
        {
            if (Running)
                try { return Channel.ThinClient_GetIpList(grpid); }
                catch (Exception ex) { HandleException("ThinClient_GetIpList", ex); }
            return new List<string>();
        }

        /// <summary>
        /// Delete client from the thin client table, but only remove when it's the has no other logical association.
        /// </summary>
        public void ThinClient_Delete(string id)
        {
            // The delete, move and update operations in this group are void, so a failure never
            // reaches the caller except through the log.
            if (Running)
                try { Channel.ThinClient_Delete(id); }
                catch (Exception ex) { HandleException("ThinClient_Delete", ex); }
        }

        /// <summary>
        /// Add logical association to the client associated with the thin client table.
        /// </summary>
        public void ThinClient_AddLogicalClient(string id, int grpid)
        {
            if (Running)
                try { Channel.ThinClient_AddLogicalClient(id, grpid); }
                catch (Exception ex) { HandleException("ThinClient_AddLogicalClient", ex); }
        }

        /// <summary>
        /// Delete client from the thin client table, where the client has the given logical association.
        /// </summary>
        public void ThinClient_DeleteFromGroup(string id, int grpid)
        {
            if (Running)
                try { Channel.ThinClient_DeleteFromGroup(id, grpid); }
                catch (Exception ex) { HandleException("ThinClient_Delete", ex); }
        }

        /// <summary>
        /// Move client from one group to another
        /// </summary>
        public void ThinClient_Move(string id, int grpid, int ngrpid)
        {
            // Takes both the current group grpid and the target ngrpid; both are forwarded
            // unchanged.
            if (Running)
                try { Channel.ThinClient_Move(id, grpid, ngrpid); }
                catch (Exception ex) { HandleException("ThinClient_Move", ex); }
        }

        /// <summary>
        /// Update settings for an existing thin client.....
        /// </summary>
        public void ThinClient_UpdateEntry(ThinClient tc)
        {
            // The whole ThinClient object is serialized and sent, so its size counts toward the
            // message limits set on the binding.
            if (Running)
                try { Channel.ThinClient_UpdateEntry(tc); }
                catch (Exception ex) { HandleException("ThinClient_UpdateEntry", ex); }
        }

        public void ThinClient_Discovery()
        {
            if (Running)
                try { Channel.ThinClient_Discovery(); }
                catch (Exception ex) { HandleException("ThinClient_Discovery", ex); }
        }

        /// <summary>
        /// Refresh thin client list from a set of IP addresses.
        /// </summary>
        public void ThinClient_Refresh(List<string> ipList)
        {
            // The debug log line runs inside the try, so a null ipList throws
            // NullReferenceException on Count, which is logged, and the server is never called.
            // The three list-taking refresh and re-register methods below follow the same order.
            if (Running)
                try
                {
                    Log.LogDebug(Logging.Level.Warning, "IP count: {0}", ipList.Count);
                    Channel.ThinClient_Refresh(ipList);
                }
                catch (Exception ex) { HandleException("ThinClient_Refresh", ex); }
        }

        /// <summary>
        /// Refresh thin client list from a set of IDs.
        /// </summary>
        public void ThinClient_RefreshClients(List<string> idList)
        {
            if (Running)
                try
                {
                    Log.LogDebug(Logging.Level.Warning, "ID count: {0}", idList.Count);
                    Channel.ThinClient_RefreshClients(idList);
                }
                catch (Exception ex) { HandleException("ThinClient_RefreshClients", ex); }
        }

        /// <summary>
        /// Re-register thin client list from a set of IP addresses.
        /// </summary>
        public void ThinClient_Reregister(List<string> ipList)
        {
            if (Running)
                try
                {
                    Log.LogDebug(Logging.Level.Warning, "IP count: {0}", ipList.Count);
                    Channel.ThinClient_Reregister(ipList);
                }
                catch (Exception ex) { HandleException("ThinClient_ReRegister", ex); }
        }

        /// <summary>
        /// Re-register thin client list from a set of IDs.
        /// </summary>
        public void ThinClient_ReregisterClients(List<string> idList)
        {
            if (Running)
                try
                {
                    Log.LogDebug(Logging.Level.Warning, "ID count: {0}", idList.Count);
                    Channel.ThinClient_ReregisterClients(idList);
                }
                catch (Exception ex) { HandleException("ThinClient_ReRegisterClients", ex); }
        }

        /// <summary>
        /// Retrieves number of changes on the thin client table.
        /// </summary>
        public int ThinClient_UpdateCount()
        {
            // -1 is the fallback for a channel that is not running or a failed call, distinct from
            // a count of zero.
            if (Running)
                try { return Channel.ThinClient_UpdateCount(); }
                catch (Exception ex) { HandleException("ThinClient_UpdateCount", ex); }
            return -1;
        }

        /// <summary>
        /// Clears ThinClient.
        /// </summary>
        public void ThinClient_Clear()
        {
            if (Running)
                try { Channel.ThinClient_Clear(); }
                catch (Exception ex) { HandleException("ThinClient_Clear", ex); }
        }

        /// <summary>
        /// The single address string is forwarded unchanged; the result is visible only through
        /// later queries.
        /// </summary>
        public void ThinClient_RegisterXpHost(string ipAddress)
        {
            if (Running)
                try { Channel.ThinClient_RegisterXpHost(ipAddress); }
                catch (Exception ex) { HandleException("ThinClient_RegisterHost", ex); }
        }

        /// <summary>
        /// timeout is forwarded unchanged. Whatever value it has, the binding's 40-minute
        /// SendTimeout also caps the wait, and when that limit is exceeded the timeout exception is
        /// logged and false is returned. false therefore covers not running, a failure and a
        /// negative result.
        /// </summary>
        public bool ThinClient_WaitForOffline(string id, int timeout)
        {
            if (Running)
                try { return Channel.ThinClient_WaitForOffline(id, timeout); }
                catch (Exception ex) { HandleException("ThinClient_WaitForOffline", ex); }
            return false;
        }

        public bool ThinClient_WaitForOnline(string id, int timeout)
        {
            if (Running)
                try { return Channel.ThinClient_WaitForOnline(id, timeout); }
                catch (Exception ex) { HandleException("ThinClient_WaitForOnline", ex); }
            return false;
        }


        public string ThinClient_GetVncEndPoint(string tcid)
        {
            if (Running)
                try
                {
                    ConsoleSettings opts = ConsoleSettings.Instance;
                    string endPoint = Channel.ThinClient_GetVncEndPoint(tcid);
                    if (!endPoint.IsEmpty())
                    {
                        if (opts.IsLocalHost)
                            return endPoint;
                        IPEndPoint ipep = endPoint.ParseIPEndPoint();
                        if (ipep != null)
                        {
                            // IPAddress.IsLoopback also recognises the IPv6 loopback address, so
                            // both address families get the host substitution.
                            if (!IPAddress.IsLoopback(ipep.Address))
                                return endPoint;
                            return opts.Host + ':' + ipep.Port.ToString();
                        }
                    }
                }
                catch (Exception ex) { HandleException("ThinClient_GetVncEndPoint", ex); }
            return string.Empty;
        }

        public string ThinClient_GetRdpEndPoint(string tcid)
        {
            if (Running)
                try
                {
                    ConsoleSettings opts = ConsoleSettings.Instance;
                    string endPoint = Channel.ThinClient_GetRdpEndPoint(tcid);
                    if (!endPoint.IsEmpty())
                    {
                        if (opts.IsLocalHost)
                            return endPoint;
                        IPEndPoint ipep = endPoint.ParseIPEndPoint();
                        if (ipep != null)
                        {
                            if (!IPAddress.IsLoopback(ipep.Address))
                                return endPoint;
                            return opts.Host + ':' + ipep.Port.ToString();
                        }
                    }
                }
                catch (Exception ex) { HandleException("ThinClient_GetRdpEndPoint", ex); }
            return string.Empty;
        }

        public void IpAddress_Remove(string ipAddress)
        {
            if (Running)
                try { Channel.IpAddress_Remove(ipAddress); }
                catch (Exception ex) { HandleException("IpAddress_Remove", ex); }
        }


        #endregion

        #region XTAe

        /// <summary>
        /// Returns string.Empty on failure; the package enumerations below return empty lists.
        /// </summary>
        public string Xta_GetLatestVersion()
        {
            if (Running)
                try { return Channel.Xta_GetLatestVersion(); }
                catch (Exception ex) { HandleException("Xta_GetLatestVersion", ex); }
            return String.Empty;
        }

        public List<string> Xta_EnumeratePackages()
        {
            if (Running)
                try { return Channel.Xta_EnumeratePackages(); }
                catch (Exception ex) { HandleException("Xta_EnumeratePackages", ex); }
            return new List<string>();
        }

        public List<SerializableFileVersionInfo> Xta_EnumeratePackageVersions()
        {
            if (Running)
                try { return Channel.Xta_EnumeratePackageVersions(); }
                catch (Exception ex) { HandleException("Xta_EnumeratePackageVersions", ex); }
            return new List<SerializableFileVersionInfo>();
        }

        #endregion

        #region Windows OS Operations

        /// <summary>
        /// Returns string.Empty when the channel is not running or the call fails, the same value
        /// as an empty password.
        /// </summary>
        public string Win_RetrieveAdminPassword(string id)
        {
            if (Running)
                try { return Channel.Win_RetrieveAdminPassword(id); }
                catch (Exception ex) { HandleException("Win_RetrieveAdminPassword", ex); }
            return string.Empty;
        }

        /// <summary>
        /// bEnabled is cleared first so that it reads false whenever the method returns false
        /// without a reply. When the channel is not running, the other ref arguments keep the
        /// values the caller passed in, so callers should initialise them before the call.
        /// </summary>
        public bool Win_GetAutoLogonInfo(string id, ref bool bEnabled, ref bool bForceAuto, ref string domain, ref string username, ref string password)
        {
            bEnabled = false;
            if (Running)
                try { return Channel.Win_GetAutoLogonInfo(id, ref bEnabled, ref bForceAuto, ref domain, ref username, ref password); }
                catch (Exception ex) { HandleException("Win_GetAutoLogonInfo", ex); }
            return false;
        }

        /// <summary>
        /// All six values are sent in a single call; false does not say which of them the server
        /// rejected.
        /// </summary>
        public bool Win_SetAutoLogonInfo(string id, bool bEnable, bool bForceAuto, string domain, string username, string password)
        {
            if (Running)
                try { return Channel.Win_SetAutoLogonInfo(id, bEnable, bForceAuto, domain, username, password); }
                catch (Exception ex) { HandleException("Win_SetAutoLogonInfo", ex); }
            return false;
        }


        /// <summary>
        /// The VNC prompt and PXE relay toggles below share this shape: the query gives false on
        /// any failure, which looks the same as the feature being disabled.
        /// </summary>
        public bool Win_IsVncPromptEnabled(string id)
        {
            if (Running)
                try { return Channel.Win_IsVncPromptEnabled(id); }
                catch (Exception ex) { HandleException("Win_IsVncPromptEnabled", ex); }
            return false;
        }

        public bool Win_EnableVncPrompt(string id, bool bEnable)
        {
            if (Running)
                try { return Channel.Win_EnableVncPrompt(id, bEnable); }
                catch (Exception ex) { HandleException("Win_EnableVncPrompt", ex); }
            return false;
        }

        public bool Win_IsPxeRelayEnabled(string id)
        {
            if (Running)
                try { return Channel.Win_IsPxeRelayEnabled(id); }
                catch (Exception ex) { HandleException("Win_IsPxeRelayEnabled", ex); }
            return false;
        }

        public bool Win_EnablePxeRelay(string id, bool bEnable)
        {
            if (Running)
                try { return Channel.Win_EnablePxeRelay(id, bEnable); }
                catch (Exception ex) { HandleException("Win_EnablePxeRelay", ex); }
            return false;
        }

        /// <summary>
        /// The zero-length array fallback lets callers iterate without a null check.
        /// </summary>
        public Common.WtsProcessInfo[] Win_EnumProcesses(string id)
        {
            if (Running)
                try { return Channel.Win_EnumProcesses(id); }
                catch (Exception ex) { HandleException("Win_EnumProcesses", ex); }
            return new WtsProcessInfo[0];
        }

        /// <summary>
        /// pid is the remote process id on the client identified by id; false covers a refused kill
        /// and a failed call alike.
        /// </summary>
        public bool Win_KillProcess(string id, int pid)
        {
            if (Running)
                try { return Channel.Win_KillProcess(id, pid); }
                catch (Exception ex) { HandleException("Win_KillProcess", ex); }
            return false;
        }


        /// <summary>
        /// Returns an empty list on failure. The boolean firmware queries below return false
        /// whenever the channel is down, so false does not confirm incompatibility or absence.
        /// </summary>
        public List<FirmwareInfo> Firmware_EnumInstalled()
        {
            if (Running)
                try { return Channel.Firmware_EnumInstalled(); }
                catch (Exception ex) { HandleException("Firmware_EnumInstalled", ex); }
            return new List<FirmwareInfo>();
        }

        /// <summary>
        /// The Version object is serialized with the call; a null version is forwarded as null.
        /// </summary>
        public bool Firmware_IsCompatibleWith(string fwName, string model, Version version)
        {
            if (Running)
                try { return Channel.Firmware_IsCompatibleWith(fwName, model, version); }
                catch (Exception ex) { HandleException("Firmware_IsCompatibleWith", ex); }
            return false;
        }

        public bool Firmware_IsInstalled(string fwName)
        {
            if (Running)
                try { return Channel.Firmware_IsInstalled(fwName); }
                catch (Exception ex) { HandleException("Firmware_IsInstalled", ex); }
            return false;
        }

        public bool Firmware_IsDFWCompatible(string fwName)
        {
            if (Running)
                try { return Channel.Firmware_IsDFWCompatible(fwName); }
                catch (Exception ex) { HandleException("Firmware_IsDFWCompatible", ex); }
            return false;
        }

        /// <summary>
        /// Firmware install, removal and upgrade report only success or failure; the cause of a
        /// failure appears in the log.
        /// </summary>
        public bool Firmware_Install(string fwName)
        {
            if (Running)
                try { return Channel.Firmware_Install(fwName); }
                catch (Exception ex) { HandleException("Firmware_Install", ex); }
            return false;
        }

        public bool Firmware_InstallFromUnc(string fwUncPath, string fullUsername, string password)
        {
            if (Running)
                try { return Channel.Firmware_InstallFromUnc(fwUncPath, fullUsername, password); }
                catch (Exception ex) { HandleException("Firmware_InstallFromUnc", ex); }
            return false;
        }

        public bool Firmware_Remove(string fwName)
        {
            if (Running)
                try { return Channel.Firmware_Remove(fwName); }
                catch (Exception ex) { HandleException("Firmware_Remove", ex); }
            return false;
        }

        public bool Firmware_Upgrade(string id, string fwName)
        {
            if (Running)
                try { return Channel.Firmware_Upgrade(id, fwName); }
                catch (Exception ex) { HandleException("Firmware_Upgrade", ex); }
            return false;
        }

        /// <summary>
        /// Returns an empty list on failure, the same as when no host matches.
        /// </summary>
        public List<ThinClient> Firmware_FindHosts(string id, string fwName)
        {
            if (Running)
                try { return Channel.Firmware_FindHosts(id, fwName); }
                catch (Exception ex) { HandleException("Firmware_FindHosts", ex); }
            return new List<ThinClient>();
        }

        #endregion

        #region GroupConfigurator (ThinClient, Recovery, RecoveryClient groups)

        //
        // ClientGroup Operations
        //

        public int ThinClientGroup_GetRootGroupId()
        {
            // The root-group lookups swallow exceptions without logging, unlike the other
            // wrappers, so a failure leaves no trace and yields -1 here.
            if (Running)
                try { return Channel.ThinClientGroup_GetRootGroupId(); }
                catch (Exception) { }
            return -1;
        }

        public ThinClientGroup ThinClientGroup_GetRootGroup()
        {
            // Also silent on failure; returns null.
            if (Running)
                try { return Channel.ThinClientGroup_GetRootGroup(); }
                catch (Exception) { }
            return null;
        }

        public ThinClientGroup ThinClientGroup_Get(int grpid)
        {
            if (Running)
                try { return Channel.ThinClientGroup_Get(grpid); }
                catch (Exception ex) { HandleException("ThinClientGroup_Get", ex); }
            return null;
        }

        /// <summary>
        /// pid defaults to -1 and is sent as it is, while -1 is also this wrapper's failure return.
        /// </summary>
        public int ThinClientGroup_FindId(string groupName, int pid = -1)
        {
            if (Running)
                try { return Channel.ThinClientGroup_FindId(groupName, pid); }
                catch (Exception ex) { HandleException("ThinClientGroup_FindId", ex); }
            return -1;
        }

        /// <summary>
        /// Gets the full path of the client group (i.e. Thin Clients/West/New York, etc)
        /// </summary>
        public string ThinClientGroup_GetNamePath(int grpid)
        {
            // Returns string.Empty on failure, so a caller that shows the path displays an empty
            // value.
            if (Running)
                try { return Channel.ThinClientGroup_GetNamePath(grpid); }
                catch (Exception ex) { HandleException("ThinClientGroup_GetNamePath", ex); }
            return String.Empty;
        }

        /// <summary>
        /// Gets client group object with ClientList populated
        /// </summary>
        public ThinClientGroup ThinClientGroup_GetWithClientList(int grpid)
        {
            // Returns null on failure, so check for null before reading ClientList.
            if (Running)
                try { return Channel.ThinClientGroup_GetWithClientList(grpid); }
                catch (Exception ex) { HandleException("ThinClientGroup_GetWithClientList", ex); }
            return null;
        }

        /// <summary>
        /// Gets client group object with ClientList populated and filtered by criteria
        /// </summary>
        public ThinClientGroup ThinClientGroup_GetWithClientListWhere(string criteria)
        {
            if (Running)
                try { return Channel.ThinClientGroup_GetWithClientListWhere(criteria); }
                catch (Exception ex) { HandleException("ThinClientGroup_GetWithClientList", ex); }
            return null;
        }

        /// <summary>
        /// Refreshes all static ThinClient objects in the group in a recursive fashion
        /// </summary>
        public void ThinClientGroup_Refresh(int grpid)
        {
            // The recursive refresh and rebuild operations are void and can run long; each is
            // still bounded by the binding's 40-minute SendTimeout, after which the exception is
            // logged and nothing is returned.
            if (Running)
                try { Channel.ThinClientGroup_Refresh(grpid); }
                catch (Exception ex) { HandleException("ThinClientGroup_Refresh", ex); }
        }

        /// <summary>
        /// Re-registers all static ThinClient objects in the group in a recursive fashion
        /// </summary>
        public void ThinClientGroup_Reregister(int grpid)
        {
            if (Running)
                try { Channel.ThinClientGroup_Reregister(grpid); }
                catch (Exception ex) { HandleException("ThinClientGroup_Register", ex); }
        }

        /// <summary>
        /// Rebuilds all client group from the ThinClient table
        /// </summary>
        public void ThinClientGroup_RebuildAndRefreshAllGroups()
        {
            if (Running)
                try { Channel.ThinClientGroup_RebuildAndRefreshAllGroups(); }
                catch (Exception ex) { HandleException("ThinClientGroup_RebuildAllGroups", ex); }
        }

        public void ThinClientGroup_RebuildClientList(int grpid)
        {
            if (Running)
                try { Channel.ThinClientGroup_RebuildClientList(grpid); }
                catch (Exception ex) { HandleException("ThinClientGroup_RebuildClientList", ex); }
        }

        public void ThinClientGroup_RebuildAndRefreshClientList(int grpid)
        {
            if (Running)
                try { Channel.ThinClientGroup_RebuildAndRefreshClientList(grpid); }
                catch (Exception ex) { HandleException("ThinClientGroup_RebuildAndRefreshClientList", ex); }
        }

        /// <summary>
        /// Rebuilds and returns full client group object with ClientList populated from the ThinClient table
        /// </summary>
        public ThinClientGroup ThinClientGroup_RebuildWithClientList(int grpid)
        {
            // Returns null on failure; the rebuild may or may not have happened on the server when
            // that occurs.
            if (Running)
                try { return Channel.ThinClientGroup_RebuildWithClientList(grpid); }
                catch (Exception ex) { HandleException("ThinClientGroup_RebuildWithClientList", ex); }
            return null;
        }

        /// <summary>
        /// Gets the number of clients in the group
        /// </summary>
        public int ThinClientGroup_ClientCount(int grpid)
        {
            // -1 signals not running or failure, which keeps it apart from an empty group.
            if (Running)
                try { return Channel.ThinClientGroup_ClientCount(grpid); }
                catch (Exception ex) { HandleException("ThinClientGroup_Count", ex); }
            return -1;
        }

        /// <summary>
        /// Inserts a new client group into database
        /// </summary>
        public int ThinClientGroup_Insert(int pid, ThinClientGroupType type, string name, string desc)
        {
            // -1 is the failure value, so test for it before using the result as a group id.
            if (Running)
                try { return Channel.ThinClientGroup_Insert(pid, type, name, desc); }
                catch (Exception ex) { HandleException("ThinClientGroup_Insert", ex); }
            return -1;
        }

        /// <summary>
        /// Takes a whole group object instead of separate fields; also falls back to -1.
        /// </summary>
        public int ThinClientGroup_InsertGroupObject(ThinClientGroup grp)
        {
            if (Running)
                try { return Channel.ThinClientGroup_InsertGroupObject(grp); }
                catch (Exception ex) { HandleException("ThinClientGroup_Insert", ex); }
            return -1;
        }

        /// <summary>
        /// Updates an existing client group in database
        /// </summary>
        public void ThinClientGroup_Update(ThinClientGroup grp)
        {
            if (Running)
                try { Channel.ThinClientGroup_Update(grp); }
                catch (Exception ex) { HandleException("ThinClientGroup_Update", ex); }
        }

        public void ThinClientGroup_UpdateConfiguredClientList(ThinClientGroup grp)
        {
            if (Running)
                try { Channel.ThinClientGroup_UpdateConfiguredClientList(grp); }
                catch (Exception ex) { HandleException("ThinClientGroup_UpdateConfiguredClientList", ex); }
        }

        /// <summary>
        /// Checks to see if an existing group is the ancestor of another group existing in database
        /// </summary>
        public bool ThinClientGroup_IsChild(int g1, int g2)
        {
            // Returns false on failure, which looks the same as "not an ancestor"; a move check
            // built on this alone would treat an unreachable server as permission.
            if (Running)
                try { return Channel.ThinClientGroup_IsChild(g1, g2); }
                catch (Exception ex) { HandleException("ThinClientGroup_IsChild", ex); }
            return false;
        }

        /// <summary>
        /// Changes parent of client group
        /// </summary>
        public void ThinClientGroup_ChangeParent(int grpid, int npid)
        {
            if (Running)
                try { Channel.ThinClientGroup_ChangeParent(grpid, npid); }
                catch (Exception ex) { HandleException("ThinClientGroup_ChangeParent", ex); }
        }

        /// <summary>
        /// Deletes client group from database
        /// </summary>
        public void ThinClientGroup_Delete(int grpid)
        {
            if (Running)
                try { Channel.ThinClientGroup_Delete(grpid); }
                catch (Exception ex) { HandleException("ThinClientGroup_Delete", ex); }
        }

        /// <summary>
        /// Duplicates a group
        /// </summary>
        public int ThinClientGroup_Duplicate(int grpid, int dstpid)
        {
            // Returns -1 on failure instead of the new group id.
            if (Running)
                try { return Channel.ThinClientGroup_Duplicate(grpid, dstpid); }
                catch (Exception ex) { HandleException("ThinClientGroup_Duplicate", ex); }
            return -1;
        }

        /// <summary>
        /// Gets all the IDs from the client group table (regardless of hierarchy)
        /// </summary>
        public List<int> ThinClientGroup_GetAllIdList()
        {
            // Returns an empty list on failure.
            if (Running)
                try { return Channel.ThinClientGroup_GetAllIdList(); }
                catch (Exception ex) { HandleException("ThinClientGroup_GetIdList", ex); }
            return new List<int>();
        }

        public List<string> ThinClientGroup_GetAllNames()
        {
            if (Running)
                try { return Channel.ThinClientGroup_GetAllNames(); }
                catch (Exception ex) { HandleException("ThinClientGroup_GetAllNames", ex);  }
            // When the channel is not running or the call fails, the list holds one default name,
            // "Thin Clients", instead of being empty, so callers get at least one entry on those
            // paths.
            return new List<string>() { "Thin Clients" };
        }

        /// <summary>
        /// Gets all the children IDs from the client group table 
        /// </summary>
        public List<int> ThinClientGroup_GetIdList(int pid)
        {
            if (Running)
                try { return Channel.ThinClientGroup_GetIdList(pid); }
                catch (Exception ex) { HandleException("ThinClientGroup_GetIdList", ex); }
            return new List<int>();
        }

        /// <summary>
        /// Gets all the client group objects as a Dictionary with their ID as the key
        /// </summary>
        public Dictionary<int, ThinClientGroup> ThinClientGroup_GetGroups()
        {
            // Builds the whole map with N+2 round trips for N ids: one for group 0, one for the id
            // list and one per id. All calls go to Channel directly inside one try, so a single
            // failure discards the partly built map and returns an empty dictionary.
            if (Running)
                try
                {
                    Dictionary<int, ThinClientGroup> d = new Dictionary<int, ThinClientGroup>();
                    // Group 0 is fetched first and on its own, so key 0 is present even if the id
                    // list omits it. If the list does include 0, the indexer overwrites that entry
                    // instead of throwing.
                    d[0] = Channel.ThinClientGroup_GetWithClientList(0);
                    foreach (int grpid in Channel.ThinClientGroup_GetAllIdList())
                        d[grpid] = Channel.ThinClientGroup_GetWithClientList(grpid);
                    return d;
                }
                catch (Exception ex) { HandleException("ThinClientGroup_GetGroups", ex); }
            return new Dictionary<int, ThinClientGroup>();
        }

        public void ThinClientGroup_AsyncGetGroups(AsyncCallback callback)
        {
            _ = Running;
        }

        #endregion

        #region RPC

        /// <summary>
        /// -1 is this wrapper's failure value; args is forwarded as a single array.
        /// </summary>
        public int RPC_BeginCall(string tcid, ThinClientOperationType type, params string[] args)
        {
            if (Running)
                try { return Channel.RPC_BeginCall(tcid, type, args); }
                catch (Exception ex) { HandleException("RPC_BeginCall", ex); }
            return -1;
        }

        /// <summary>
        /// void, so a failure to start the batch shows up only in the log.
        /// </summary>
        public void RPC_BeginMultiple(List<string> clientIdList, ThinClientOperationType type, params string[] args)
        {
            if (Running)
                try { Channel.RPC_BeginMultiple(clientIdList, type, args); }
                catch (Exception ex) { HandleException("RPC_BeginMultiple", ex); }
        }

        /// <summary>
        /// Blocks until the server replies. The binding's 40-minute SendTimeout bounds that wait,
        /// after which the timeout is logged and false is returned.
        /// </summary>
        public bool RPC_CallAndWait(string tcid, ThinClientOperationType type, params string[] args)
        {
            if (Running)
                try { return Channel.RPC_CallAndWait(tcid, type, args); }
                catch (Exception ex) { HandleException("RPC_CallAndWait", ex); }
            return false;
        }

        public List<int> RPC_GetIdList()
        {
            if (Running)
                try { return Channel.RPC_GetIdList(); }
                catch (Exception ex) { HandleException("RPC_GetList", ex); }
            return new List<int>();
        }

        /// <summary>
        /// count is forwarded unchanged; an empty list comes back on failure.
        /// </summary>
        public List<int> RPC_GetIdListLimit(int count)
        {
            if (Running)
                try { return Channel.RPC_GetIdListLimit(count); }
                catch (Exception ex) { HandleException("RPC_GetList", ex); }
            return new List<int>();
        }

        /// <summary>
        /// Filters by operation type and status as enums; an empty list on failure looks the same
        /// as no matching operations.
        /// </summary>
        public List<int> RPC_GetIdListWhere(ThinClientOperationType type, ThinClientOperationStatus status)
        {
            if (Running)
                try { return Channel.RPC_GetIdListWhere(type, status); }
                catch (Exception ex) { HandleException("RPC_GetList", ex); }
            return new List<int>();
        }

        /// <summary>
        /// Returns null on failure, so check for null before reading the operation's fields.
        /// </summary>
        public ThinClientOperation RPC_GetOp(int id)
        {
            if (Running)
                try { return Channel.RPC_GetOp(id); }
                catch (Exception ex) { HandleException("RPC_GetOp", ex); }
            return null;
        }

        public List<ThinClientOperation> RPC_GetOpList()
        {
            if (Running)
                try { return Channel.RPC_GetOpList(); }
                catch (Exception ex) { HandleException("RPC_GetOpList", ex); }
            return new List<ThinClientOperation>();
        }

        public List<ThinClientOperation> RPC_GetOpListLimit(int count)
        {
            if (Running)
                try { return Channel.RPC_GetOpListLimit(count); }
                catch (Exception ex) { HandleException("RPC_GetOpList", ex); }
            return new List<ThinClientOperation>();
        }

        public List<ThinClientOperation> RPC_GetOpListWhere(ThinClientOperationType type, ThinClientOperationStatus status)
        {
            if (Running)
                try { return Channel.RPC_GetOpListWhere(type, status); }
                catch (Exception ex) { HandleException("RPC_GetOpList", ex); }
            return new List<ThinClientOperation>();
        }

        /// <summary>
        /// bForceAll is forwarded as it is; the result is visible only by listing operations again.
        /// </summary>
        public void RPC_ClearList(bool bForceAll)
        {
            if (Running)
                try { Channel.RPC_ClearList(bForceAll); }
                catch (Exception ex) { HandleException("RPC_ClearList", ex); }
        }

        /// <summary>
        /// Calling with no ids sends an empty array.
        /// </summary>
        public void RPC_ClearItems(params int[] idArgs)
        {
            if (Running)
                try { Channel.RPC_ClearItems(idArgs); }
                catch (Exception ex) { HandleException("RPC_ClearItem", ex); }
        }

        /// <summary>
        /// Ids are forwarded as one array; cancellation failures appear only in the log.
        /// </summary>
        public void RPC_CancelJobs(params int[] idArgs)
        {
            if (Running)
                try { Channel.RPC_CancelJobs(idArgs); }
                catch (Exception ex) { HandleException("RPC_CancelJobs", ex); }
        }

        #endregion

        #region ScheduledTasks

        /// <summary>
        /// Returns an empty list on failure, the same as having no scheduled tasks.
        /// </summary>
        public List<ScheduledTask> Task_GetList()
        {
            if (Running)
                try { return Channel.Task_GetList(); }
                catch (Exception ex) { HandleException("Task_GetList", ex); }
            return new List<ScheduledTask>();
        }

        /// <summary>
        /// -1 is the failure value, so test for it before using the result as a task id.
        /// </summary>
        public int Task_Insert(ScheduledTask task)
        {
            if (Running)
                try { return Channel.Task_Insert(task); }
                catch (Exception ex) { HandleException("Task_Insert", ex); }
            return -1;
        }

        /// <summary>
        /// The whole task object is sent; update and delete give no result back.
        /// </summary>
        public void Task_Update(ScheduledTask task)
        {
            if (Running)
                try { Channel.Task_Update(task); }
                catch (Exception ex) { HandleException("Task_Update", ex); }
        }

        public void Task_Delete(int id)
        {
            if (Running)
                try { Channel.Task_Delete(id); }
                catch (Exception ex) { HandleException("Task_Delete", ex); }
        }

        #endregion

        #region IP Range

        /// <summary>
        /// Returns an empty list on failure.
        /// </summary>
        public List<IpRange> IPRange_GetList()
        {
            if (Running)
                try { return Channel.IPRange_GetList(); }
                catch (Exception ex) { HandleException("IPRange_GetList", ex); }
            return new List<IpRange>();
        }

        public void IPRange_Insert(IpRange range)
        {
            if (Running)
                try { Channel.IPRange_Insert(range); }
                catch (Exception ex) { HandleException("IPRange_Insert", ex); }
        }

        /// <summary>
        /// Both the old and the new range objects are sent, so the old one must carry the values as
        /// they are currently stored.
        /// </summary>
        public void IPRange_Update(IpRange oldRange, IpRange newRange)
        {
            if (Running)
                try { Channel.IPRange_Update(oldRange, newRange); }
                catch (Exception ex) { HandleException("IPRange_Update", ex); }
        }

        public void IPRange_Enable(IpRange range, bool bEnable)
        {
            if (Running)
                try { Channel.IPRange_Enable(range, bEnable); }
                catch (Exception ex) { HandleException("IPRange_Insert", ex); }
        }

        public void IPRange_Delete(IpRange range)
        {
            if (Running)
                try { Channel.IPRange_Delete(range); }
                catch (Exception ex) { HandleException("IPRange_Delete", ex); }
        }

        /// <summary>
        /// Returns string.Empty on failure.
        /// </summary>
        public string IPRange_GetBroadcastAddress(string ipAddress)
        {
            if (Running)
                try { return Channel.IPRange_GetBroadcastAddress(ipAddress); }
                catch (Exception ex) { HandleException("IPRange_GetBroadcastAddress", ex); }
            return String.Empty;
        }

        /// <summary>
        /// ranges is a params array, so a call with no ranges sends an empty array; false covers
        /// both a failed scan request and a down channel.
        /// </summary>
        public bool IPRange_Scan(params IpRange[] ranges)
        {
            if (Running)
                try { return Channel.IPRange_Scan(ranges); }
                catch (Exception ex) { HandleException("IPRange_Scan", ex); }
            return false;
        }

        #endregion

        #region ConfigGroup (AutoNaming, Agent, XmlConfig groups)

        /// <summary>
        /// Returns null on failure.
        /// </summary>
        public ConfigGroup ConfigGroup_Get(int grpid)
        {
            if (Running)
                try { return Channel.ConfigGroup_Get(grpid); }
                catch (Exception ex) { HandleException("ConfigGroup_Get", ex); }
            return null;
        }

        public string ConfigGroup_GetPath(int grpid)
        {
            if (Running)
                try { return Channel.ConfigGroup_GetPath(grpid); }
                catch (Exception ex) { HandleException("ConfigGroup_GetPath", ex); }
            return String.Empty;
        }

        /// <summary>
        /// All seven fields are forwarded in order; -1 means not running or failure.
        /// </summary>
        public int ConfigGroup_Insert(int pid, ClientPlatform platform, ConfigGroupType type, string label,
            string name, string domain, string desc)
        {
            if (Running)
                try { return Channel.ConfigGroup_Insert(pid, platform, type, label, name, domain, desc); }
                catch (Exception ex) { HandleException("ConfigGroup_Insert", ex); }
            return -1;
        }

        /// <summary>
        /// Modify all associated fields to the given group 
        /// </summary>
        public void ConfigGroup_UpdateInfo(int grpid, ClientPlatform platform, ConfigGroupType type, string label,
            string name, string domain, string desc)
        {
            // Carries the same seven fields as ConfigGroup_Insert, but with grpid in place of the
            // parent id.
            if (Running)
                try { Channel.ConfigGroup_UpdateInfo(grpid, platform, type, label, name, domain, desc); }
                catch (Exception ex) { HandleException("ConfigGroup_UpdateInfo", ex); }
        }

        /// <summary>
        /// Verifies if Group_1 is ancestor of Group_2
        /// </summary>
        public bool ConfigGroup_IsChild(int g1, int g2)
        {
            if (Running)
                try { return Channel.ConfigGroup_IsChild(g1, g2); }
                catch (Exception ex) { HandleException("ConfigGroup_IsChild", ex); }
            return false;
        }

        /// <summary>
        /// Determines whether the ConfigGroup has children (this is intended for Templates only)
        /// </summary>
        public bool ConfigGroup_HasChild(int grpid)
        {
            if (Running)
                try { return Channel.ConfigGroup_HasChild(grpid); }
                catch (Exception ex) { HandleException("ConfigGroup_HasChild", ex); }
            return false;
        }

        /// <summary>
        /// Determines whether the given group can be moved to another group without creating a loop in the tree
        /// </summary>
        public bool ConfigGroup_CanMoveGroup(int grpid, int npid)
        {
            // false on failure looks the same as "cannot move", which keeps a failed check from
            // allowing a move.
            if (Running)
                try { return Channel.ConfigGroup_CanMoveGroup(grpid, npid); }
                catch (Exception ex) { HandleException("ConfigGroup_CanMoveGroup", ex); }
            return false;
        }

        /// <summary>
        /// Moves a given group to another (new parent) group
        /// </summary>
        public void ConfigGroup_MoveGroup(int grpid, int npid)
        {
            if (Running)
                try { Channel.ConfigGroup_MoveGroup(grpid, npid); }
                catch (Exception ex) { HandleException("ConfigGroup_MoveGroup", ex); }
        }

        /// <summary>
        /// Deletes a ConfigGroup and fixes the tree if it was in the middle of tree (a.k.a. group has parent and children)
        /// </summary>
        public void ConfigGroup_DeleteGroup(int grpid)
        {
            if (Running)
                try { Channel.ConfigGroup_DeleteGroup(grpid); }
                catch (Exception ex) { HandleException("ConfigGroup_DeleteGroup", ex); }
        }

        /// <summary>
        /// Duplicates (deep-copies) a ConfigGroup to a new parent
        /// </summary>
        public int ConfigGroup_DuplicateGroup(int grpid, int dstpid)
        {
            // Returns -1 on failure instead of the id of the copy.
            if (Running)
                try { return Channel.ConfigGroup_DuplicateGroup(grpid, dstpid); }
                catch (Exception ex) { HandleException("ConfigGroup_DuplicateGroup", ex); }
            return -1;
        }

        /// <summary>
        /// Enumerates the children group IDs from a given group id
        /// </summary>
        public List<int> ConfigGroup_GetIdList(int pid)
        {
            // The child enumerations below return empty lists on failure, the same as a leaf
            // group.
            if (Running)
                try { return Channel.ConfigGroup_GetIdList(pid); }
                catch (Exception ex) { HandleException("ConfigGroup_GetIdList", ex); }
            return new List<int>();
        }

        /// <summary>
        /// Enumerates the children groups from a given group id
        /// </summary>
        public List<ConfigGroup> ConfigGroup_GetList(int pid)
        {
            if (Running)
                try { return Channel.ConfigGroup_GetList(pid); }
                catch (Exception ex) { HandleException("ConfigGroup_GetList", ex); }
            return new List<ConfigGroup>();
        }

        /// <summary>
        /// Retrieves a list of strings of all domains in the active directory
        /// </summary>
        public List<string> ConfigGroup_GetDomainList()
        {
            // Returns an empty list on failure, the same as finding no domains.
            if (Running)
                try { return Channel.ConfigGroup_GetDomainList(); }
                catch (Exception ex) { HandleException("ConfigGroup_GetDomainList", ex); }
            return new List<string>();
        }

        /// <summary>
        /// The machine name is forwarded unchanged; an empty list comes back on failure.
        /// </summary>
        public List<string> ConfigGroup_GetLocalUserListForMachine(string machine)
        {
            if (Running)
                try { return Channel.ConfigGroup_GetLocalUserListForMachine(machine); }
                catch (Exception ex) { HandleException("ConfigGroup_GetLocalUserList", ex); }
            return new List<string>();
        }

        public List<string> ConfigGroup_GetLocalUserList()
        {
            if (Running)
                try { return Channel.ConfigGroup_GetLocalUserList(); }
                catch (Exception ex) { HandleException("ConfigGroup_GetLocalUserList", ex); }
            return new List<string>();
        }

        /// <summary>
        /// The id lookups from here to ConfigGroup_ExistingGroup use -1 as the failure value.
        /// </summary>
        public int ConfigGroup_GetRootId(ConfigGroupType type)
        {
            if (Running)
                try { return Channel.ConfigGroup_GetRootId(type); }
                catch (Exception ex) { HandleException("ConfigGroup_GetRootId", ex); }
            return -1;
        }

        public int ConfigGroup_GetParent(int grpid)
        {
            if (Running)
                try { return Channel.ConfigGroup_GetParent(grpid); }
                catch (Exception ex) { HandleException("ConfigGroup_GetParent", ex); }
            return -1;
        }

        /// <summary>
        /// Hierarchically locate an existing group from a given id, computer and user name
        /// </summary>
        public int ConfigGroup_FindGroupId(string id, string computerName, string fqUserName)
        {
            // All three identifiers are forwarded in one call.
            if (Running)
                try { return Channel.ConfigGroup_FindGroupId(id, computerName, fqUserName); }
                catch (Exception ex) { HandleException("ConfigGroup_FindGroupId", ex); }
            return -1;
        }

        /// <summary>
        /// Hierarchically locate an existing group from a given thin client id
        /// </summary>
        public int ConfigGroup_FindThinClientGroupId(string tcid)
        {
            if (Running)
                try { return Channel.ConfigGroup_FindThinClientGroupId(tcid); }
                catch (Exception ex) { HandleException("ConfigGroup_FindThinClientGroupId", ex); }
            return -1;
        }

        /// <summary>
        /// Looks up a template group by its name.
        /// </summary>
        public int ConfigGroup_FindTemplateId(string tmplName)
        {
            if (Running)
                try { return Channel.ConfigGroup_FindTemplateId(tmplName); }
                catch (Exception ex) { HandleException("ConfigGroup_FindTemplateId", ex); }
            return -1;
        }

        public int ConfigGroup_ExistingGroup(int pid, ConfigGroupType type, string qname)
        {
            if (Running)
                try { return Channel.ConfigGroup_ExistingGroup(pid, type, qname); }
                catch (Exception ex) { HandleException("ConfigGroup_ExistingGroup", ex); }
            return -1;
        }

        /// <summary>
        /// Checks to see if a domain user exists in the active directory
        /// </summary>
        public bool ConfigGroup_DomainUserExists(ConfigGroupType type, string domain, string user)
        {
            // Returns false on failure, the same as a user who does not exist.
            if (Running)
                try { return Channel.ConfigGroup_DomainUserExists(type, domain, user); }
                catch (Exception ex) { HandleException("ConfigGroup_DomainUserExists", ex); }
            return false;
        }

        /// <summary>
        /// Returns string.Empty on failure instead of a proposed name.
        /// </summary>
        public string ConfigGroup_GetDuplicatedName(int pid, ConfigGroupType type, string initialQName)
        {
            if (Running)
                try { return Channel.ConfigGroup_GetDuplicatedName(pid, type, initialQName); }
                catch (Exception ex) { HandleException("ConfigGroup_GetDuplicatedName", ex); }
            return String.Empty;
        }

        #endregion

        #region Registry (database-based) Operations

        /// <summary>
        /// Key handles in this region are ints. -1 from Reg_CreateKey, Reg_OpenKey and the root
        /// openers marks failure, and if it is passed to later calls it is forwarded to the server
        /// unchanged.
        /// </summary>
        public List<string> Reg_EnumerateSubKeys(int pid)
        {
            if (Running)
                try { return Channel.Reg_EnumerateSubKeys(pid); }
                catch (Exception ex) { HandleException("Reg_EnumerateSubKeys", ex); }
            return new List<string>();
        }

        public Dictionary<int, string> Reg_GetSubKeyMap(int keyid)
        {

            // Returns an empty dictionary, not null, on failure.
            if (Running)
                try { return Channel.Reg_GetSubKeyMap(keyid); }
                catch (Exception ex) { HandleException("Reg_GetSubKeyMap", ex); }
            return new Dictionary<int, string>();
        }

        public int Reg_CreateKey(int pid, string path)
        {
            if (Running)
                try { return Channel.Reg_CreateKey(pid, path); }
                catch (Exception ex) { HandleException("Reg_CreateKey", ex); }
            return -1;
        }

        /// <summary>
        /// create defaults to false.
        /// </summary>
        public int Reg_OpenKey(int pid, string path, bool create = false)
        {
            if (Running)
                try { return Channel.Reg_OpenKey(pid, path, create); }
                catch (Exception ex) { HandleException("Reg_OpenKey", ex); }
            return -1;
        }

        /// <summary>
        /// The rename, delete and value edits below are void; failures appear only in the log.
        /// </summary>
        public void Reg_RenameKey(int id, string newName)
        {
            if (Running)
                try { Channel.Reg_RenameKey(id, newName); }
                catch (Exception ex) { HandleException("Reg_RenameKey", ex); }
        }

        /// <summary>
        /// Delete Registry Key Associated with Group
        /// </summary>
        public void Reg_DeleteKey(int id)
        {
            if (Running)
                try { Channel.Reg_DeleteKey(id); }
                catch (Exception ex) { HandleException("Reg_DeleteKey", ex); }
        }

        public void Reg_DeleteSubKey(int pid, string subkeyPath)
        {
            if (Running)
                try { Channel.Reg_DeleteSubKey(pid, subkeyPath); }
                catch (Exception ex) { HandleException("Reg_DeleteSubKey", ex); }
        }

        public void Reg_RenameSubKey(int pid, string oldName, string newName)
        {
            if (Running)
                try { Channel.Reg_RenameSubKey(pid, oldName, newName); }
                catch (Exception ex) { HandleException("Reg_RenameSubKey", ex); }
        }

        public void Reg_DuplicateSubKeys(int idsrc, int iddst, bool overwrite)
        {
            if (Running)
                try { Channel.Reg_DuplicateSubKeys(idsrc, iddst, overwrite); }
                catch (Exception ex) { HandleException("Reg_DuplicateSubKeys", ex); }
        }

        /// <summary>
        /// exclude maps strings to string lists and is sent whole with the call.
        /// </summary>
        public void Reg_DuplicateSubKeysExcluding(int idsrc, int iddst, bool overwrite, Dictionary<string, List<string>> exclude)
        {
            if (Running)
                try { Channel.Reg_DuplicateSubKeysExcluding(idsrc, iddst, overwrite, exclude); }
                catch (Exception ex) { HandleException("Reg_DuplicateSubKeys_2", ex); }
        }

        /// <summary>
        /// Returns null on failure.
        /// </summary>
        public RegistryValue Reg_GetValue(int keyid, string name)
        {
            if (Running)
                try { return Channel.Reg_GetValue(keyid, name); }
                catch (Exception ex) { HandleException("Reg_GetValue", ex); }
            return null;
        }

        /// <summary>
        /// type uses Microsoft.Win32.RegistryValueKind, while the value itself travels as a string.
        /// </summary>
        public void Reg_SetValue(int keyid, RegistryValueKind type, string name, string value)
        {
            if (Running)
                try { Channel.Reg_SetValue(keyid, type, name, value); }
                catch (Exception ex) { HandleException("Reg_SetValue", ex); }
        }

        public void Reg_RenameValue(int keyid, string oldName, string newName)
        {
            if (Running)
                try { Channel.Reg_RenameValue(keyid, oldName, newName); }
                catch (Exception ex) { HandleException("Reg_RenameValue", ex); }
        }

        public void Reg_DeleteValue(int keyid, string name)
        {
            if (Running)
                try { Channel.Reg_DeleteValue(keyid, name); }
                catch (Exception ex) { HandleException("Reg_DeleteValue", ex); }
        }

        /// <summary>
        /// Returns an empty list on failure.
        /// </summary>
        public List<string> Reg_EnumerateValues(int keyid)
        {
            if (Running)
                try { return Channel.Reg_EnumerateValues(keyid); }
                catch (Exception ex) { HandleException("Reg_EnumerateValues", ex); }
            return new List<string>();
        }

        /// <summary>
        /// create defaults to false; -1 on failure.
        /// </summary>
        public int Reg_OpenRoot(int uid, bool create = false)
        {
            if (Running)
                try { return Channel.Reg_OpenRoot(uid, create); }
                catch (Exception ex) { HandleException("Reg_OpenRoot", ex); }
            return -1;
        }

        /// <summary>
        /// Open a registry group by its associated name.  This ignores its Id field.
        /// </summary>
        public int Reg_OpenRootWithName(string name, bool create = false)
        {
            if (Running)
                try { return Channel.Reg_OpenRootWithName(name, create); }
                catch (Exception ex) { HandleException("Reg_OpenRootWithName", ex); }
            return -1;
        }

        /// <summary>
        /// Returns string.Empty on failure, the same as an empty export.
        /// </summary>
        public string Reg_GetExport(string prefixKey, int keyid)
        {
            if (Running)
                try { return Channel.Reg_GetExport(prefixKey, keyid); }
                catch (Exception ex) { HandleException("Reg_GetExport", ex); }
            return string.Empty;
        }

        #endregion

        #region ClientConfig

        /// <summary>
        /// Locates a Reg Key Path with the ConfigGroupRegs for as associated group
        /// </summary>
        public int ClientCfg_FindExistingRegKey(int uid, string path)
        {
            // Returns -1 on failure.
            if (Running)
                try { return Channel.ClientCfg_FindExistingRegKey(uid, path); }
                catch (Exception ex) { HandleException("ClientCfg_FindExistingRegKey", ex); }
            return -1;
        }

        /// <summary>
        /// Returns a list of (associated ids with reg paths) that are possible in configgroupregs
        /// </summary>
        public Dictionary<int, string> ClientCfg_GetGroupRegMap(int uid, string path)
        {
            // Returns an empty dictionary on failure.
            if (Running)
                try { return Channel.ClientCfg_GetGroupRegMap(uid, path); }
                catch (Exception ex) { HandleException("ClientCfg_GetGroupRegMap", ex); }
            return new Dictionary<int, string>();
        }

        /// <summary>
        /// Enumerate all client configuration templates in the database.
        /// </summary>
        public List<ConfigGroup> ClientCfg_EnumAllTemplates()
        {
            // The template enumerations return empty lists on failure.
            if (Running)
                try { return Channel.ClientCfg_EnumAllTemplates(); }
                catch (Exception ex) { HandleException("ClientCfg_EnumTemplates", ex); }
            return new List<ConfigGroup>();
        }

        /// <summary>
        /// Enumerate all client configuration templates in the database by a specific platform
        /// </summary>
        public List<ConfigGroup> ClientCfg_EnumTemplates(ClientPlatform platform)
        {
            if (Running)
                try { return Channel.ClientCfg_EnumTemplates(platform); }
                catch (Exception ex) { HandleException("ClientCfg_EnumTemplates", ex); }
            return new List<ConfigGroup>();
        }

        /// <summary>
        /// Retrieve one or more templates by their Ids.  If the number of given IDs is zero, return all templates instead.
        /// </summary>
        public List<ConfigGroup> ClientCfg_GetTemplates(List<int> tmpIds)
        {
            // The list object is forwarded as it is, so a null tmpIds is sent as null rather than
            // as an empty list.
            if (Running)
                try { return Channel.ClientCfg_GetTemplates(tmpIds); }
                catch (Exception ex) { HandleException("ClientCfg_GetTemplates", ex); }
            return new List<ConfigGroup>();
        }

        /// <summary>
        /// The template operations below report only true or false; the cause of a false appears in
        /// the log.
        /// </summary>
        public bool ClientCfg_ExportTemplate(string tmplName, string exportName)
        {
            if (Running)
                try { return Channel.ClientCfg_ExportTemplate(tmplName, exportName); }
                catch (Exception ex) { HandleException("ClientCfg_ExportTemplate", ex); }
            return false;
        }

        /// <summary>
        /// Imports a template archive with the given name for the given platform.
        /// </summary>
        public bool ClientCfg_ImportTemplate(ClientPlatform platform, string importName)
        {
            if (Running)
                try { return Channel.ClientCfg_ImportTemplate(platform, importName); }
                catch (Exception ex) { HandleException("ClientCfg_ImportTemplate", ex); }
            return false;
        }

        /// <summary>
        /// Copy template from source name to destination name.
        /// </summary>
        public bool ClientCfg_CopyTemplate(string sourceName, string destName)
        {
            if (Running)
                try { return Channel.ClientCfg_CopyTemplate(sourceName, destName); }
                catch (Exception ex) { HandleException("ClientCfg_CopyTemplate", ex); }
            return false;
        }

        public bool ClientCfg_RenameTemplate(string oldName, string newName)
        {
            if (Running)
                try { return Channel.ClientCfg_RenameTemplate(oldName, newName); }
                catch (Exception ex) { HandleException("ClientCfg_RenameTemplate", ex); }
            return false;
        }

        /// <summary>
        /// Updates the information field of a particular template.
        /// </summary>
        public bool ClientCfg_UpdateTemplateInfo(ConfigGroup template)
        {
            if (Running)
                try { return Channel.ClientCfg_UpdateTemplateInfo(template); }
                catch (Exception ex) { HandleException("ClientCfg_UpdateTemplateInfo", ex); }
            return false;
        }

        /// <summary>
        /// Deletes a template archive with a given name. 
        /// </summary>
        public bool ClientCfg_DeleteTemplate(string tmplName)
        {
            if (Running)
                try { return Channel.ClientCfg_DeleteTemplate(tmplName); }
                catch (Exception ex) { HandleException("ClientCfg_DeleteTemplate", ex); }
            return false;
        }

        /// <summary>
        /// Takes a template name, while ClientCfg_UpdateConfigUuid below takes a group id.
        /// </summary>
        public bool ClientCfg_UpdateTemplateUuid(string tmplName)
        {
            if (Running)
                try { return Channel.ClientCfg_UpdateTemplateUuid(tmplName); }
                catch (Exception ex) { HandleException("ClientCfg_UpdateTemplateUuid", ex); }
            return false;
        }

        public bool ClientCfg_UpdateConfigUuid(int tmplGrpId)
        {
            if (Running)
                try { return Channel.ClientCfg_UpdateConfigUuid(tmplGrpId); }
                catch (Exception ex) { HandleException("ClientCfg_UpdateConfigUuid", ex); }
            return false;
        }

        /// <summary>
        /// Gets directory of server-side per-thin-client configuration directory path from a given serial number.
        /// </summary>
        public string ClientCfg_GetServerSideConfigPath(string serial)
        {
            // Returns string.Empty on failure.
            if (Running)
                try { return Channel.ClientCfg_GetServerSideConfigPath(serial); }
                catch (Exception ex) { HandleException("ClientCfg_GetServerSideConfigPath", ex); }
            return string.Empty;
        }

        /// <summary>
        /// The reply must fit within the binding's 134217728-byte MaxReceivedMessageSize; a larger
        /// file makes the call fail, which is logged, and the zero-length array is returned instead
        /// of null.
        /// </summary>
        public byte[] ClientCfg_GetConfigFile(string serial, string filename)
        {
            if (Running)
                try { return Channel.ClientCfg_GetConfigFile(serial, filename); }
                catch (Exception ex) { HandleException("ClientCfg_GetConfigFile", ex); }
            return new byte[0];
        }

        /// <summary>
        /// The whole buffer is sent as one message argument together with the serial and file name.
        /// </summary>
        public bool ClientCfg_PutConfigFile(string serial, string filename, byte[] buffer)
        {
            if (Running)
                try { return Channel.ClientCfg_PutConfigFile(serial, filename, buffer); }
                catch (Exception ex) { HandleException("ClientCfg_PutConfigFile", ex); }
            return false;
        }

        /// <summary>
        /// filesToRemove and the two paths are forwarded in a single call.
        /// </summary>
        public bool ClientCfg_AddRemoveConfigFiles(string serial, string archiveSubpath, string sourcePath, List<string> filesToRemove)
        {
            if (Running)
                try { return Channel.ClientCfg_AddRemoveConfigFiles(serial, archiveSubpath, sourcePath, filesToRemove); }
                catch (Exception ex) { HandleException("ClientCfg_PutConfigFile", ex); }
            return false;
        }

        /// <summary>
        /// The filters are forwarded as one array; an empty list comes back on failure.
        /// </summary>
        public List<string> ClientCfg_GetConfigArchiveFileList(string serial, params string[] pathesOrFilters)
        {
            if (Running)
                try { return Channel.ClientCfg_GetConfigArchiveFileList(serial, pathesOrFilters); }
                catch (Exception ex) { HandleException("ClientCfg_GetImportFileList", ex); }
            return new List<string>();
        }

        #endregion

        #region XmlConfig (a.k.a. ConfigGroups for XML Agent)


        public int XMLConfig_GetConfigObjectId(string uid)
        {
          // Returns -1 on failure.
          if (Running)
            try { return Channel.XMLConfig_GetConfigObjectId(uid); }
            catch (Exception ex) { HandleException("XMLConfig_GetConfigObjectId", ex); }
          return -1;
        }

        public XmlConfigObject XMLConfig_GetConfigObject(string uid)
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.XMLConfig_GetConfigObject(uid); }
                catch (Exception ex) { HandleException("XMLConfig_GetConfigObject", ex); }
            return null;
        }

        public XmlConfigObject XMLConfig_FindConfigObject(int objId)
        {
            if (Running)
                try { return Channel.XMLConfig_FindConfigObject(objId); }
                catch (Exception ex) { HandleException("XMLConfig_FindConfigObject", ex); }
            return null;
        }

        public List<XmlConfigObject> XMLConfig_GetConfigBindingList(string uid)
        {
            // From here on, list and dictionary results in this region fall back to null rather
            // than to empty collections, so they need a null check before use.
            if (Running)
                try { return Channel.XMLConfig_GetConfigBindingList(uid); }
                catch (Exception ex) { HandleException("XMLConfig_GetConfigBindingList", ex); }
            return null;
        }

        public bool XMLConfig_UpdateConfigObject(XmlConfigObject configObj)
        {
            // The whole object is sent; false covers a rejected update and a failed call.
            if (Running)
                try { return Channel.XMLConfig_UpdateConfigObject(configObj); }
                catch (Exception ex) { HandleException("XMLConfig_SaveTemplate", ex); }
            return false;
        }

        public bool XMLConfig_UpdateConfigBindingList(string uid, params string[] uidBindingList)
        {
            // The binding uids are a params array, so no arguments sends an empty array.
            if (Running)
                try { return Channel.XMLConfig_UpdateConfigBindingList(uid, uidBindingList); }
                catch (Exception ex) { HandleException("XMLConfig_UpdateConfigBindingList", ex); }
            return false;
        }

        /// <summary>
        /// Enumerates available XML Config Templates in the database
        /// </summary>
        public Dictionary<string, string> XMLConfig_EnumerateTemplateNames()
        {
            // Returns null on failure, not an empty dictionary.
            if (Running)
                try { return Channel.XMLConfig_EnumerateTemplateNames(); }
                catch (Exception ex) { HandleException("XMLConfig_EnumerateTemplateNames", ex); }
            return null;
        }

        /// <summary>
        /// Retrieves the configuration templates with the given id values.  If none given, all templates are retrieved.
        /// </summary>
        public List<XmlConfigObject> XMLConfig_GetTemplates(params string[] uids)
        {
            // Returns null on failure; passing no uids sends an empty array.
            if (Running)
                try { return Channel.XMLConfig_GetTemplates(uids); }
                catch (Exception ex) { HandleException("XMLConfig_GetTemplates", ex); }
            return null;
        }

        /// <summary>
        /// Create a configuration template with given registry keys.  Returns unique ID that was 
        /// given by the system
        /// </summary>
        /// <returns>Unique ID if successful; otherwise, null.</returns>
        public string XMLConfig_CreateTemplate(XmlConfigObject template, params XmlConfigRegKey[] regkeys)
        {
            // The registry keys are sent together with the template in one message; null on
            // failure.
            if (Running)
                try { return Channel.XMLConfig_CreateTemplate(template, regkeys); }
                catch (Exception ex) { HandleException("XMLConfig_CreateTemplate", ex); }
            return null;
        }

        public bool XMLConfig_TemplateNameExists(string templateName)
        {
            // Returns false on failure, which looks the same as a free name, so a name check alone
            // cannot rule out a clash.
            if (Running)
                try { return Channel.XMLConfig_TemplateNameExists(templateName); }
                catch (Exception ex) { HandleException("XMLConfig_TemplateNameExists", ex); }
            return false;
        }

        /// <summary>
        /// Locates the template archive with the given uid and exports it as a single archive into a given export path.
        /// </summary>
        public bool XMLConfig_ExportTemplate(string uid, string exportPath)
        {
            if (Running)
                try { return Channel.XMLConfig_ExportTemplate(uid, exportPath); }
                catch (Exception ex) { HandleException("XMLConfig_ExportTemplate", ex); }
            return false;
        }

        /// <summary>
        /// Reads the data in the given file and creates a template archive from the contents.
        /// File format uses ZIP format with a single archive file named "config.txt".
        /// </summary>
        public bool XMLConfig_ImportTemplate(string importFileName, string newTemplateName = null, string newTemplateDescription = null)
        {
            // The optional name and description default to null and are forwarded as null.
            if (Running)
                try { return Channel.XMLConfig_ImportTemplate(importFileName, newTemplateName, newTemplateDescription); }
                catch (Exception ex) { HandleException("XMLConfig_ImportTemplate", ex); }
            return false;
        }

        /// <summary>
        /// Copies template from source name to destination name.
        /// </summary>
        public bool XMLConfig_CopyTemplate(string uid, string newTemplateName, string newDescription = null)
        {
            // newDescription defaults to null.
            if (Running)
                try { return Channel.XMLConfig_CopyTemplate(uid, newTemplateName, newDescription); }
                catch (Exception ex) { HandleException("XMLConfig_CopyTemplate", ex); }
            return false;
        }

        /// <summary>
        /// Renames a configuration in the database
        /// </summary>
        public bool XMLConfig_RenameTemplate(string uid, string newTemplateName, string newDescription = null)
        {
            if (Running)
                try { return Channel.XMLConfig_RenameTemplate(uid, newTemplateName, newDescription); }
                catch (Exception ex) { HandleException("XMLConfig_RenameTemplate", ex); }
            return false;
        }

        /// <summary>
        /// Deletes a configuration archive with a given unique ID.
        /// </summary>
        public bool XMLConfig_DeleteConfig(string uid)
        {
            if (Running)
                try { return Channel.XMLConfig_DeleteConfig(uid); }
                catch (Exception ex) { HandleException("XMLConfig_DeleteConfig", ex); }
            return false;
        }

        /// <summary>
        /// Enumerates all registry keys within an existing configuration
        /// </summary>
        public List<string> XMLConfig_EnumerateRegKeys(string uid)
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.XMLConfig_EnumerateRegKeys(uid); }
                catch (Exception ex) { HandleException("XMLConfig_EnumerateRegKeys", ex); }
            return null;
        }

        public XmlConfigRegKey XMLConfig_GetRegKey(string uid, string keyPath)
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.XMLConfig_GetRegKey(uid, keyPath); }
                catch (Exception ex) { HandleException("XMLConfig_GetRegKey", ex); }
            return null;
        }
        public bool XMLConfig_SaveRegKey(string uid, XmlConfigRegKey regKey)
        {
            // Sends one key object for the given uid.
            if (Running)
                try { return Channel.XMLConfig_SaveRegKey(uid, regKey); }
                catch (Exception ex) { HandleException("XMLConfig_SaveRegKey", ex); }
            return false;
        }

        public List<XmlConfigRegKey> XMLConfig_GetRegKeys(string uid)
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.XMLConfig_GetRegKeys(uid); }
                catch (Exception ex) { HandleException("XMLConfig_GetRegKeys", ex); }
            return null;
        }

        public bool XMLConfig_SaveRegKeys(string uid, List<XmlConfigRegKey> regKeys)
        {
            // The whole key list is sent in one message, so it is subject to the same message size
            // limits as any other request.
            if (Running)
                try { return Channel.XMLConfig_SaveRegKeys(uid, regKeys); }
                catch (Exception ex) { HandleException("XMLConfig_SaveRegKeys", ex); }
            return false;
        }

        public bool XMLConfig_DeleteRegKey(string uid, string keyPath)
        {
            if (Running)
                try { return Channel.XMLConfig_DeleteRegKey(uid, keyPath); }
                catch (Exception ex) { HandleException("XMLConfig_DeleteRegKey", ex); }
            return false;
        }

        public bool XMLConfig_DeleteRegKeyId(int regKeyId)
        {
            // Takes a numeric key id instead of a path.
            if (Running)
                try { return Channel.XMLConfig_DeleteRegKeyId(regKeyId); }
                catch (Exception ex) { HandleException("XMLConfig_DeleteRegKeyId", ex); }
            return false;
        }

        public bool XMLConfig_DeleteRegKeys(string uid, params string[] keyPaths)
        {
            // keyPaths is a params array forwarded as one array.
            if (Running)
                try { return Channel.XMLConfig_DeleteRegKeys(uid, keyPaths); }
                catch (Exception ex) { HandleException("XMLConfig_DeleteRegKeys", ex); }
            return false;
        }

        public bool XMLConfig_DeleteRegKeyIds(params int[] regKeyIds)
        {
            // Ids are forwarded as one array; false on failure.
            if (Running)
                try { return Channel.XMLConfig_DeleteRegKeyIds(regKeyIds); }
                catch (Exception ex) { HandleException("XMLConfig_DeleteRegKeyIds", ex); }
            return false;
        }

        public bool XmlConfig_RetrieveHtmlGui(string uid)
        {
            // Returns false when the channel is down.
            if (Running)
                try { return Channel.XmlConfig_RetrieveHtmlGui(uid); }
                catch (Exception ex) { HandleException("XmlConfig_RetrieveHtmlGui", ex); }
            return false;
        }

        public List<string> HtmlGui_Enumerate()
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.HtmlGui_Enumerate(); }
                catch (Exception ex) { HandleException("HtmlGui_Enumerate", ex); }
            return null;
        }
        #endregion

        #region Serial Numbers

        /// <summary>
        /// Leases a new session index
        /// </summary>
        public int SN_LeaseSessionIndex(string rule, int nbDigit)
        {
            // Returns -1 on failure; rule and nbDigit are forwarded as they are.
            if (Running)
                try { return Channel.SN_LeaseSessionIndex(rule, nbDigit); }
                catch (Exception ex) { HandleException("SN_LeaseSessionIndex", ex); }
            return -1;
        }

        /// <summary>
        /// Releases a given session index
        /// </summary>
        public void SN_ReleaseSessionIndex(string rule, int index)
        {
            // void, so a release that fails shows up only in the log.
            if (Running)
                try { Channel.SN_ReleaseSessionIndex(rule, index); }
                catch (Exception ex) { HandleException("SN_ReleaseSessionIndex", ex); }
        }


        #endregion

        #region Sysprep Answer Files

        public string[] Sysprep_EnumerateSettings()
        {
            // Returns a zero-length array on failure.
            if (Running)
                try { return Channel.Sysprep_EnumerateSettings(); }
                catch (Exception ex) { HandleException("Sysprep_EnumerateSettings", ex); }
            return new string[0];
        }

        public bool Sysprep_SettingsExist(string name)
        {
            if (Running)
                try { return Channel.Sysprep_SettingsExist(name); }
                catch (Exception ex) { HandleException("Sysprep_SettingsExist", ex); }
            return false;
        }

        public string Sysprep_GetSettings(string name)
        {
            // Returns string.Empty on failure, the same as empty settings.
            if (Running)
                try { return Channel.Sysprep_GetSettings(name); }
                catch (Exception ex) { HandleException("Sysprep_GetSettings", ex); }
            return string.Empty;
        }

        public bool Sysprep_SaveSettings(string name, string xmlSettings)
        {
            // The settings travel as an XML string and are sent without any check on this side.
            if (Running)
                try { return Channel.Sysprep_SaveSettings(name, xmlSettings); }
                catch (Exception ex) { HandleException("Sysprep_SaveSettings", ex); }
            return false;
        }

        public bool Sysprep_RemoveSettings(string name)
        {
            if (Running)
                try { return Channel.Sysprep_RemoveSettings(name); }
                catch (Exception ex) { HandleException("Sysprep_RemoveSettings", ex); }
            return false;
        }

        #endregion

        #region Windows Client Update

        public bool WinClientUpdate_Exists(string name)
        {
            // Returns false on failure, the same as a missing update.
            if (Running)
                try { return Channel.WinClientUpdate_Exists(name); }
                catch (Exception ex) { HandleException("WinClientUpdate_Exist", ex); }
            return false;
        }

        public List<WinClientUpdate.WinUpdate> WinClientUpdate_GetList()
        {
            // Returns an empty list on failure.
            if (Running)
                try { return Channel.WinClientUpdate_GetList(); }
                catch (Exception ex) { HandleException("WinClientUpdate_GetList", ex); }
            return new List<WinClientUpdate.WinUpdate>();
        }

        public WinClientUpdate.WinUpdate WinClientUpdate_Get(string name)
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.WinClientUpdate_Get(name); }
                catch (Exception ex) { HandleException("WinClientUpdate_GetList", ex); }
            return null;
        }

        public bool WinClientUpdate_Save(WinClientUpdate.WinUpdate update)
        {
            // The whole update object is sent.
            if (Running)
                try { return Channel.WinClientUpdate_Save(update); }
                catch (Exception ex) { HandleException("WinClientUpdate_Save", ex); }
            return false;
        }

        public bool WinClientUpdate_Remove(string name)
        {
            if (Running)
                try { return Channel.WinClientUpdate_Remove(name); }
                catch (Exception ex) { HandleException("WinClientUpdate_Remove", ex); }
            return false;
        }

        public bool WinClientUpdate_Rename(WinClientUpdate.WinUpdate update, string newName)
        {
            // Takes the update object plus the new name.
            if (Running)
                try { return Channel.WinClientUpdate_Rename(update, newName); }
                catch (Exception ex) { HandleException("WinClientUpdate_Rename", ex); }
            return false;
        }

        public bool WinClientUpdate_Export(string name, string exportFilename)
        {
            // Both the name and the file name are forwarded as strings.
            if (Running)
                try { return Channel.WinClientUpdate_Export(name, exportFilename); }
                catch (Exception ex) { HandleException("WinClientUpdate_Export", ex); }
            return false;
        }

        public bool WinClientUpdate_Import(string importFilename)
        {
            // Returns false on failure.
            if (Running)
                try { return Channel.WinClientUpdate_Import(importFilename); }
                catch (Exception ex) { HandleException("WinClientUpdate_Import", ex); }
            return false;
        }

        #endregion

        #region Auto Naming

        public List<AutoNamingSettings> AutoNaming_GetList()
        {
            // Returns an empty list on failure.
            if (Running)
                try { return Channel.AutoNaming_GetList(); }
                catch (Exception ex) { HandleException("AutoNaming_GetList", ex); }
            return new List<AutoNamingSettings>();
        }

        public AutoNamingSettings AutoNaming_Get(string mac)
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.AutoNaming_Get(mac); }
                catch (Exception ex) { HandleException("AutoNaming_GetSettings", ex); }
            return null;
        }

        public bool AutoNaming_AddSettings(AutoNamingSettings settings)
        {
            // The range and removal operations below return false on failure.
            if (Running)
                try { return Channel.AutoNaming_AddSettings(settings); }
                catch (Exception ex) { HandleException("AutoNaming_AddSettings", ex); }
            return false;
        }

        public bool AutoNaming_Remove(string mac)
        {
            if (Running)
                try { return Channel.AutoNaming_Remove(mac); }
                catch (Exception ex) { HandleException("AutoNaming_RemoveSettings", ex); }
            return false;
        }

        public bool AutoNaming_AddRange(List<AutoNamingSettings> list)
        {
            // The whole list is sent in one message.
            if (Running)
                try { return Channel.AutoNaming_AddRange(list); }
                catch (Exception ex) { HandleException("AutoNaming_AddRange", ex); }
            return false;
        }

        public bool AutoNaming_RemoveMacRange(List<string> macList)
        {
            // Takes plain MAC strings, whereas AutoNaming_RemoveRange takes settings objects.
            if (Running)
                try { return Channel.AutoNaming_RemoveMacRange(macList); }
                catch (Exception ex) { HandleException("AutoNaming_RemoveRange", ex); }
            return false;
        }

        public bool AutoNaming_RemoveRange(List<AutoNamingSettings> list)
        {
            if (Running)
                try { return Channel.AutoNaming_RemoveRange(list); }
                catch (Exception ex) { HandleException("AutoNaming_RemoveRange", ex); }
            return false;
        }

        public bool AutoNaming_RetrieveDACredentials(ref string domain, ref string domainOu, ref string username, ref string password)
        {
            // When the channel is not running, the four ref arguments keep the caller's values, so
            // callers should initialise them before the call.
            if (Running)
                try { return Channel.AutoNaming_RetrieveDACredentials(ref domain, ref domainOu, ref username, ref password); }
                catch (Exception ex) { HandleException("AutoNaming_RetrieveDACredentials", ex); }
            return false;
        }

        public bool AutoNaming_SaveDACredentials(string domain, string domainOu, string username, string password)
        {
            // All four values are sent in one call.
            if (Running)
                try { return Channel.AutoNaming_SaveDACredentials(domain, domainOu, username, password); }
                catch (Exception ex) { HandleException("AutoNaming_SaveDACredentials", ex); }
            return false;
        }

        #endregion

        #region Console Plugin

        public List<IMgrWebConsolePlugin> ConsolePlugin_EnumeratePlugins(int uid)
        {
            // Returns an empty list on failure.
            if (Running)
                try { return Channel.ConsolePlugin_EnumeratePlugins(uid); }
                catch (Exception ex) { HandleException("ConsolePlugin_EnumeratePlugins", ex); }
            return new List<IMgrWebConsolePlugin>();
        }

        public List<string> ConsolePlugin_EnumerateSupportedPlugins(int uid)
        {
            // Returns an empty list on failure.
            if (Running)
                try { return Channel.ConsolePlugin_EnumerateSupportedPlugins(uid); }
                catch (Exception ex) { HandleException("ConsolePlugin_EnumerateSupportedPlugins", ex); }
            return new List<string>();
        }

        public string ConsolePlugin_GetIconBase64(string pluginName, MgrConsolePluginIconType type)
        {
            // null, not string.Empty, is the failure value here, unlike most string wrappers in
            // this class.
            if (Running)
                try { return Channel.ConsolePlugin_GetIconBase64(pluginName, type); }
                catch (Exception ex) { HandleException("ConsolePlugin_GetIconBase64", ex); }
            return null;
        }

        public List<ClientConnection> ConsolePlugin_EnumerateConnections(string pluginName, int uid)
        {
            // Returns an empty list on failure.
            if (Running)
                try { return Channel.ConsolePlugin_EnumerateConnections(pluginName, uid); }
                catch (Exception ex) { HandleException("ConsolePlugin_EnumerateConnections", ex); }
            return new List<ClientConnection>();
        }

        public List<ClientConnection> ConsolePlugin_EnumerateAllConnections(string tcid)
        {
            // Returns an empty list on failure.
            if (Running)
                try { return Channel.ConsolePlugin_EnumerateAllConnections(tcid); }
                catch (Exception ex) { HandleException("ConsolePlugin_EnumerateAllConnections", ex); }
            return new List<ClientConnection>();
        }

        public string ConsolePlugin_GetXmlDefinition(string pluginName)
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.ConsolePlugin_GetXmlDefinition(pluginName); }
                catch (Exception ex) { HandleException("ConsolePlugin_GetXmlDefinition", ex); }
            return null;
        }

        public bool ConsolePlugin_HasClient(string pluginName, int uid)
        {
            // Returns false on failure.
            if (Running)
                try { return Channel.ConsolePlugin_HasClient(pluginName, uid); }
                catch (Exception ex) { HandleException("ConsolePlugin_HasClient", ex); }
            return false;
        }

        public bool ConsolePlugin_CanDo(string pluginName, int uid, MgrConsolePluginOperation op)
        {
            // op selects which plugin operation is checked; false on failure means the operation
            // is treated as not allowed.
            if (Running)
                try { return Channel.ConsolePlugin_CanDo(pluginName, uid, op); }
                catch (Exception ex) { HandleException("ConsolePlugin_CanDo", ex); }
            return false;
        }

        public object ConsolePlugin_GetNewSettings(string pluginName, int uid)
        {
            // Settings travel as object and null is the fallback.
            if (Running)
                try { return Channel.ConsolePlugin_GetNewSettings(pluginName, uid); }
                catch (Exception ex) { HandleException("ConsolePlugin_GetNewSettings", ex); }
            return null;
        }

        public object ConsolePlugin_GetSettings(string pluginName, int uid, string name)
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.ConsolePlugin_GetSettings(pluginName, uid, name); }
                catch (Exception ex) { HandleException("ConsolePlugin_GetSettings", ex); }
            return null;
        }

        public void ConsolePlugin_SaveSettings(string pluginName, int uid, object settings)
        {
            // The settings object is sent whole.
            if (Running)
                try { Channel.ConsolePlugin_SaveSettings(pluginName, uid, settings); }
                catch (Exception ex) { HandleException("ConsolePlugin_SaveSettings", ex); }
        }

        public void ConsolePlugin_DeleteSettings(string pluginName, int uid, string name)
        {
            if (Running)
                try { Channel.ConsolePlugin_DeleteSettings(pluginName, uid, name); }
                catch (Exception ex) { HandleException("ConsolePlugin_DeleteSettings", ex); }
        }

        public void ConsolePlugin_CopySettings(string pluginName, int srcid, string name, int dstid)
        {
            // Copies from srcid to dstid under the same name; failures appear only in the log.
            if (Running)
                try { Channel.ConsolePlugin_CopySettings(pluginName, srcid, name, dstid); }
                catch (Exception ex) { HandleException("ConsolePlugin_CopySettings", ex); }
        }

        public bool ConsolePlugin_ExistsSettings(string pluginName, int uid, string name)
        {
            // Returns false on failure.
            if (Running)
                try { return Channel.ConsolePlugin_ExistsSettings(pluginName, uid, name); }
                catch (Exception ex) { HandleException("ConsolePlugin_ExistsSettings", ex); }
            return false;
        }
        
        public string NoVnc_GetAuthCookie(string tcId)
        {
            // Returns string.Empty on failure.
            if (Running)
                try { return Channel.NoVnc_GetAuthCookie(tcId); }
                catch (Exception ex) { HandleException("NoVnc_GetAuthCookie", ex); }
            return string.Empty;
        }

        #endregion

        #region AccessControl

        public AccessControlSettings AccessControl_GetSettings()
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.AccessControl_GetSettings(); }
                catch (Exception ex) { HandleException("AccessControl_GetRole", ex); }
            return null;
        }

        public bool AccessControl_SaveSettings(AccessControlSettings settings)
        {
            // The whole settings object is sent.
            if (Running)
                try { return Channel.AccessControl_SaveSettings(settings); }
                catch (Exception ex) { HandleException("AccessControl_GetRole", ex); }
            return false;
        }

        public bool AccessControl_RoleExists(string sidString)
        {
            // Returns false on failure.
            if (Running)
                try { return Channel.AccessControl_RoleExists(sidString); }
                catch (Exception ex) { HandleException("AccessControl_RoleExists", ex); }
            return false;
        }

        public AccessRole AccessControl_GetRole(string sidString)
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.AccessControl_GetRole(sidString); }
                catch (Exception ex) { HandleException("AccessControl_GetRole", ex); }
            return null;
        }

        public List<AccessRole> AccessControl_GetRoles()
        {
            // The role and privilege lists in this region return null on failure.
            if (Running)
                try { return Channel.AccessControl_GetRoles(); }
                catch (Exception ex) { HandleException("AccessControl_GetRoles", ex); }
            return null;
        }

        public List<PrivilegeGroup> AccessControl_GetPrivilegeGroups(int groupId = 0, bool fullHierarchy = false)
        {
            // groupId defaults to 0 and fullHierarchy to false.
            if (Running)
                try { return Channel.AccessControl_GetPrivilegeGroups(groupId, fullHierarchy); }
                catch (Exception ex) { HandleException("AccessControl_GetPrivilegeGroups", ex); }
            return null;
        }

        public PrivilegeGroup AccessControl_GetPrivilegeGroup(string sidString, int groupId = 0, bool getParentIfNone = false)
        {
            // getParentIfNone defaults to false; null on failure.
            if (Running)
                try { return Channel.AccessControl_GetPrivilegeGroup(sidString, groupId, getParentIfNone); }
                catch (Exception ex) { HandleException("AccessControl_GetPrivilegeGroup", ex); }
            return null;
        }

        public bool AccessControl_DeletePrivilegeGroup(int groupId, params string[] sidStrings)
        {
            // Calling with no SID strings sends an empty array.
            if (Running)
                try { return Channel.AccessControl_DeletePrivilegeGroup(groupId, sidStrings); }
                catch (Exception ex) { HandleException("AccessControl_DeletePrivilegeGroup", ex); }
            return false;
        }

        public bool AccessControl_InsertOrUpdatePrivileges(params PrivilegeGroup[] privGroups)
        {
            // The groups are sent as one array.
            if (Running)
                try { return Channel.AccessControl_InsertOrUpdatePrivileges(privGroups); }
                catch (Exception ex) { HandleException("AccessControl_InsertOrUpdatePrivileges", ex); }
            return false;
        }

        public bool AccessControl_AddOrUpdateRole(params AccessRole[] roles)
        {
            // The roles are forwarded as one array.
            if (Running)
                try { return Channel.AccessControl_AddOrUpdateRole(roles); }
                catch (Exception ex) { HandleException("AccessControl_AddOrUpdateRole", ex); }
            return false;
        }

        public bool AccessControl_DeleteRole(params AccessRole[] roles)
        {
            // The roles are forwarded as one array.
            if (Running)
                try { return Channel.AccessControl_DeleteRole(roles); }
                catch (Exception ex) { HandleException("AccessControl_DeleteRole", ex); }
            return false;
        }

        public bool AccessControl_PrivilegeSetExists(string sidString, int groupId = 0)
        {
            // Returns false on failure.
            if (Running)
                try { return Channel.AccessControl_PrivilegeSetExists(sidString, groupId); }
                catch (Exception ex) { HandleException("AccessControl_PrivilegeSetExists", ex); }
            return false;
        }

        public PrivilegeList AccessControl_GetPrivilegeSet(string sidString, int groupId = 0)
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.AccessControl_GetPrivilegeSet(sidString, groupId); }
                catch (Exception ex) { HandleException("AccessControl_GetPrivilegeSet", ex); }
            return null;
        }

        public List<PrivilegeList> AccessControl_GetPrivilegeSets()
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.AccessControl_GetPrivilegeSets(); }
                catch (Exception ex) { HandleException("AccessControl_GetPrivilegeSets", ex); }
            return null;
        }

        public bool AccessControl_AddOrUpdatePrivilegeSet(params PrivilegeList[] privSets)
        {
            // The privilege sets are sent as one array.
            if (Running)
                try { return Channel.AccessControl_AddOrUpdatePrivilegeSet(privSets); }
                catch (Exception ex) { HandleException("AccessControl_AddOrUpdatePrivilegeSet", ex); }
            return false;
        }

        public bool AccessControl_DeletePrivilegeSet(params PrivilegeList[] privSets)
        {
            // The sets are sent as one array; false on failure.
            if (Running)
                try { return Channel.AccessControl_DeletePrivilegeSet(privSets); }
                catch (Exception ex) { HandleException("AccessControl_DeletePrivilegeSet", ex); }
            return false;
        }

        public List<AclAuditLogEntry> AccessControl_GetAuditLog()
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.AccessControl_GetAuditLog(); }
                catch (Exception ex) { HandleException("AccessControl_GetAuditLog", ex); }
            return null;
        }

        #endregion

        #region CCA

        public List<AuthorizationCode> CCA_GetList()
        {
            // Returns null on failure.
            if (Running)
                try { return Channel.CCA_GetList(); }
                catch (Exception ex) { HandleException("CCA_GetList", ex); }
            return null;
        }

        public bool CCA_Add(string code, string description)
        {
            // The code and description are sent as plain strings.
            if (Running)
                try { return Channel.CCA_Add(code, description); }
                catch (Exception ex) { HandleException("CCA_Add", ex); }
            return false;
        }

        public bool CCA_Update(string oldcode, string code, string description)
        {
            // Carries the old code so the entry can be located, plus the new code and description.
            if (Running)
                try { return Channel.CCA_Update(oldcode, code, description); }
                catch (Exception ex) { HandleException("CCA_Update", ex); }
            return false;
        }

        public bool CCA_Delete(string id)
        {
            // Returns false on failure.
            if (Running)
                try { return Channel.CCA_Delete(id); }
                catch (Exception ex) { HandleException("CCA_Delete", ex); }
            return false;
        }

        public bool CCA_ClearAll()
        {
            // Returns false on failure.
            if (Running)
                try { return Channel.CCA_ClearAll(); }
                catch (Exception ex) { HandleException("CCA_ClearAll", ex); }
            return false;
        }

        public bool CC_NotifyCC()
        {
            // Returns false on failure.
            if (Running)
                try { return Channel.CC_NotifyCC(); }
                catch (Exception ex) { HandleException("CC_NotifyCC", ex); }
            return false;
        }

        public string GetSwat()
        {
            // Returns string.Empty on failure.
            if (Running)
                try { return Channel.GetSwat(); }
                catch (Exception ex) { HandleException("GetSwat", ex); }
            return String.Empty;
        }

        #endregion

        #region Bios

        public List<BiosInfo> Bios_EnumInstalled()
        {
            // Returns an empty list on failure.
            if (Running)
                try { return Channel.Bios_EnumInstalled(); }
                catch (Exception ex) { HandleException("Bios_EnumInstalled", ex); }
            return new List<BiosInfo>();
        }

        public bool Bios_IsCompatibleWith(string biosName, string model)
        {
            // Returns false on failure.
            if (Running)
                try { return Channel.Bios_IsCompatibleWith(biosName, model); }
                catch (Exception ex) { HandleException("Bios_IsCompatibleWith", ex); }
            return false;
        }

        public bool Bios_IsInstalled(string biosName)
        {
            // Returns false on failure.
            if (Running)
                try { return Channel.Bios_IsInstalled(biosName); }
                catch (Exception ex) { HandleException("Bios_IsInstalled", ex); }
            return false;
        }

        public bool Bios_Install(string biosPackageName)
        {
            // Returns false on failure.
            if (Running)
                try { return Channel.Bios_Install(biosPackageName); }
                catch (Exception ex) { HandleException("Bios_Install", ex); }
            return false;
        }

        public bool Bios_InstallFromUnc(string biosUncPath, string fullUsername, string password)
        {
            // The UNC path and credentials are forwarded unchanged.
            if (Running)
                try { return Channel.Bios_InstallFromUnc(biosUncPath, fullUsername, password); }
                catch (Exception ex) { HandleException("Bios_InstallFromUnc", ex); }
            return false;
        }

        public bool Bios_Remove(string biosName)
        {
            // Returns false on failure.
            if (Running)
                try { return Channel.Bios_Remove(biosName); }
                catch (Exception ex) { HandleException("Bios_Remove", ex); }
            return false;
        }

        public bool Bios_Flash(string id, string biosName)
        {
            // Blocks until the server replies, bounded by the binding's 40-minute SendTimeout;
            // false on failure.
            if (Running)
                try { return Channel.Bios_Flash(id, biosName); }
                catch (Exception ex) { HandleException("Bios_Flash", ex); }
            return false;
        }

        #endregion
    }
}
