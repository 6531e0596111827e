/*
 * Exposes the manager service's remote operations as a WCF service object; most public methods
 * pass the caller's arguments to a server-side singleton or static manager (thin clients,
 * discovery, recovery, groups, registry, templates, plugins, access control, firmware and BIOS)
 * and return its result, sometimes after light checks or reshaping. The class declares no fields,
 * so all shared state lives in those managers. With PerSession instancing and
 * ConcurrencyMode.Multiple, one object serves each client session, and calls on it may run at the
 * same time. Share methods do their file-system work inside a WinImpersonation session built from
 * the ShareSettings credentials, and open a WNetConnection when the target share has none.
 * Access-control writes clear TzPermissionsPrincipalStore.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Common.Security;
using Brimelio.Manager.Console;
using Brimelio.Manager.CfgCloning;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Remoting;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Server.AccessControl;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Server.Recovery;
using Brimelio.Manager.Server.SessionNaming;
using Brimelio.Manager.Server.TaskScheduling;
using Brimelio.Manager.Server.TC;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Server.JsonRpc;

namespace Brimelio.Manager.Server.Remoting
{
    #region RemoteServer
    /// <summary>
    /// Object to serve Mgr remote methods.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    public class RemoteServer : MarshalByRefObject, IRemoteServer
    {
        #region Authentication and Authorization

        /// <summary>
        /// Drops the cached authorized-operation entry keyed by the calling Windows user's SID, so
        /// that entry is gone before later checks run. When the call carries no Windows identity,
        /// the null-conditional chain passes null instead. The method returns true on every path,
        /// so its return value does not report the result of any access check.
        /// </summary>
        public bool Authorize()
        {
            TzServiceAuthPolicy.RemoveAuthorizedOpCache(ServiceSecurityContext.Current?.WindowsIdentity?.User);
            return true;
        }

        /// <summary>
        /// Only writes a warning to the log and returns true. It resets no cache and touches no
        /// registration, unlike Console_Unregister, which also clears the caller's cached
        /// operations.
        /// </summary>
        public bool LogOff()
        {
            Log.LogWarning("Logoff...");
            return true;
        }

        /// <summary>
        /// Each UI-element query resolves the current principal through
        /// TzPermissionsPrincipalStore.Current and materializes the resulting sequence into a List,
        /// which is what crosses the service boundary. groupId falls back to 0 when the caller
        /// omits it.
        /// </summary>
        public List<UiElementName> GetAuthorizedUiElements(int groupId = 0)
        {
            return TzPermissionsPrincipalStore.Current.GetAuthorizedUiElements(groupId).ToList();
        }

        public List<string> GetAuthorizedUiElementNames(int groupId = 0)
        {
            return TzPermissionsPrincipalStore.Current.GetAuthorizedUiElementNames(groupId).ToList();
        }

        public List<UiElementName> GetUnauthorizedUiElements(int groupId = 0)
        {
            return TzPermissionsPrincipalStore.Current.GetUnauthorizedUiElements(groupId).ToList();
        }

        public List<string> GetUnauthorizedUiElementNames(int groupId = 0)
        {
            return TzPermissionsPrincipalStore.Current.GetUnauthorizedUiElementNames(groupId).ToList();
        }

        public bool HasAccess(int groupId = 0)
        {
            return TzPermissionsPrincipalStore.Current.HasAccess(groupId);
        }

        /// <summary>
        /// Passes the single privilege through the params overload of the principal's
        /// HasPrivileges, so it answers the same question as HasPrivileges below called with a
        /// one-element array.
        /// </summary>
        public bool HasPrivilege(Privilege privilege, int groupId = 0)
        {
            return TzPermissionsPrincipalStore.Current.HasPrivileges(groupId, privilege);
        }

        public bool HasPrivileges(int groupId, params Privilege[] privileges)
        {
            return TzPermissionsPrincipalStore.Current.HasPrivileges(groupId, privileges);
        }

        #endregion
        #region Remoting Server Info

        /// <summary>
        /// Reports the version of the assembly that defines this object's runtime type. That
        /// differs from Remoting_GetVersion, which returns a constant declared on RemotingClient.
        /// </summary>
        public Version GetRemotingVersion() { return this.GetType().Assembly.GetName().Version; }

        /// <summary>
        /// Returns the interface-version constant from RemotingClient, so both sides can compare
        /// against the same number.
        /// </summary>
        public int Remoting_GetVersion() => RemotingClient.REMOTING_INTERFACE_VERSION;

        /// <summary>
        /// The property name goes to MgrProperties.Get unchanged; no filtering happens here.
        /// </summary>
        public string Remoting_GetServiceProperty(string name) { return MgrProperties.Get(name); }

        #endregion
        #region Thin Client Consoles
        
        /// <summary>
        /// A null uri registers the duplex callback channel taken from the current WCF operation
        /// context, which exists only while this call is running. A non-null uri registers the
        /// console by its address instead. Either way, the result is whatever MgrThinClient
        /// reports.
        /// </summary>
        public bool Console_Register(Uri uri)
        {
            bool bRet = false;

            if (uri == null)
            { // use named pipe endpoint
                bRet = MgrThinClient.Instance.RegisterConsoleCallback(OperationContext.Current.GetCallbackChannel<IRemoteConsole>());
            }
            else
            { //use tcp endpoint
                bRet = MgrThinClient.Instance.RegisterConsole(uri);
            }
            return bRet;
        }

        /// <summary>
        /// Mirrors Console_Register: the same null-uri rule picks between removing the current
        /// call's callback channel and removing the console by its uri. The caller's cached
        /// authorized operations are cleared first, on both paths.
        /// </summary>
        public bool Console_Unregister(Uri uri)
        {
            bool bRet = false;
            //reset admin priv cache
            TzServiceAuthPolicy.RemoveAuthorizedOpCache(ServiceSecurityContext.Current?.WindowsIdentity?.User);

            if (uri == null)
            { // use named pipe endpoint
                bRet = MgrThinClient.Instance.DeregisterConsoleCallback(OperationContext.Current.GetCallbackChannel<IRemoteConsole>());
            }
            else
            { //use tcp endpoint
                bRet = MgrThinClient.Instance.UnregisterConsole(uri);
            }
            return bRet;
        }
        #endregion
        #region Share Access
        /// <summary>
        /// The share accessors read straight from the ShareSettings singleton. Share_GetUsername
        /// and Share_GetPassword also supply the credentials for the impersonation sessions opened
        /// by the file-system methods below.
        /// </summary>
        public bool Share_Exists() => ShareSettings.Instance.ShareAccessible;

        public string Share_GetUncPath() { return ShareSettings.Instance.ShareUncPath; }

        public string Share_GetIpUncPath() { return ShareSettings.Instance.ShareIpUncPath; }

        public string Share_GetUsername() { return ShareSettings.Instance.FullUsername; }

        public string Share_GetPassword() { return ShareSettings.Instance.Password; }

        /// <summary>
        /// Return the directory info of the image store backing shares, first, using the 
        /// Netbios server name, and then, using the setup IP address. 
        /// </summary>
        public DirectoryInfo Share_GetImageStoreInfo()
        {
            // Both candidate paths are read before impersonating. The NetBIOS-style UNC path is
            // probed first, and the IP-based path is only the fallback.
            string netbiosName = ShareSettings.Instance.ShareUncPath;
            string ipAddress = ShareSettings.Instance.ShareIpUncPath;
            using (var impersonationSession = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
            {
                // NetImpersonate runs before the DirectoryInfo is created and probed, so the
                // Exists check happens inside the impersonated session.
                impersonationSession.NetImpersonate();
                var dirInfo = new DirectoryInfo(netbiosName);
                if (dirInfo.Exists)
                {
                    // Returning from inside the using block still disposes the impersonation
                    // session before the caller receives the object.
                    return dirInfo;
                }
                // The fallback path is returned without an Exists check of its own, so the
                // DirectoryInfo it yields may describe a directory that does not exist.
                return new DirectoryInfo(ipAddress); //netbios name lookup may have failed but IP access working
            }
        }

        /// <summary>
        /// Builds a one-off WNetConnection from the caller's UNC path and credentials and returns
        /// the result of Connect. Any exception from construction or connecting is logged and
        /// turned into false. A false return therefore covers both a refused connection and a
        /// thrown error.
        /// </summary>
        public bool Share_CanConnectRemoteShare(string uncPath, string fullUsername, string password)
        {
            try
            {
                return new WNetConnection(uncPath, fullUsername, password).Connect();
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
                //just eat it
            }
            return false;
        }

        /// <summary>
        /// Only the construction of the DirectoryInfo happens inside the impersonated session. Any
        /// property the caller reads later is resolved when it is first read, after this session
        /// has been disposed.
        /// </summary>
        public DirectoryInfo Share_GetDirectoryInfo(string fullPath)
        {
            using (var impersonationSession = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
            {
                impersonationSession.NetImpersonate();
                var dirInfo = new DirectoryInfo(fullPath);
                return dirInfo;
            }
        }

        /// <summary>
        /// Lists the immediate entries of fullPath as the share user and wraps each FileSystemInfo
        /// in a RemoteFileSystemInfo for transport. Any failure, such as a missing directory or
        /// denied access, is logged and turned into an empty array. The caller therefore never
        /// receives null, and an empty folder looks the same as an error.
        /// </summary>
        public RemoteFileSystemInfo[] Share_GetFileSystemInfos(string fullPath)
        {
            try
            {
                using (var impersonationSession = new WinImpersonation(Share_GetUsername(), Share_GetPassword()))
                {
                    impersonationSession.NetImpersonate();
                    DirectoryInfo dInfo = new DirectoryInfo(fullPath);
                    FileSystemInfo[] infos = dInfo.GetFileSystemInfos();
                    if ((infos != null) && (infos.Length > 0))
                    {
                        return infos.Select<FileSystemInfo, RemoteFileSystemInfo>(i => new RemoteFileSystemInfo(i)).ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return new RemoteFileSystemInfo[0]; //return empty array
        }

        /// <summary>
        /// Same shape as Share_GetFileSystemInfos, but searchPattern and searchOption are passed
        /// through, so SearchOption.AllDirectories walks the whole subtree under the share
        /// identity. No match and any logged exception both end in an empty array.
        /// </summary>
        public RemoteFileSystemInfo[] Share_SearchFileSystemInfos(string directoryFullPath, string searchPattern, SearchOption searchOption)
        {
            try
            {
                using (var impersonationSession = new WinImpersonation(Share_GetUsername(), Share_GetPassword()))
                {
                    impersonationSession.NetImpersonate();
                    DirectoryInfo di = new DirectoryInfo(directoryFullPath);
                    FileSystemInfo[] infos = di.GetFileSystemInfos(searchPattern, searchOption);
                    if (infos != null && infos.Length > 0)
                    {
                        return infos.Select<FileSystemInfo, RemoteFileSystemInfo>(i => new RemoteFileSystemInfo(i)).ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return new RemoteFileSystemInfo[0];

        }

        /// <summary>
        /// Unlike the two listing methods above, this returns null both when no file matches and
        /// after a logged exception, so callers must check for null. Only files are matched. Each
        /// file's version data is read by its full path through
        /// SerializableFileVersionInfo.GetVersionInfo while the impersonation is still active.
        /// </summary>
        public SerializableFileVersionInfo[] Share_GetFileVersionInfos(string directoryFullPath, string searchPattern, SearchOption searchOption)
        {
            try
            {
                using (var impersonationSession = new WinImpersonation(Share_GetUsername(), Share_GetPassword()))
                {

                    impersonationSession.NetImpersonate();
                    var di = new DirectoryInfo(directoryFullPath);

                    FileInfo[] infos = di.GetFiles(searchPattern, searchOption);
                    if (infos != null && infos.Length > 0)
                    {
                        return infos.Select<FileInfo, SerializableFileVersionInfo>(f =>
                        { return SerializableFileVersionInfo.GetVersionInfo(f.FullName); }).ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// The existence check runs under the share credentials. Exceptions from creating or
        /// entering the impersonation are not caught here and reach the caller.
        /// </summary>
        public bool Share_DirectoryExists(string fullPath)
        {
            using (var impersonationSession = new WinImpersonation(Share_GetUsername(), Share_GetPassword()))
            {
                impersonationSession.NetImpersonate();
                return Directory.Exists(fullPath);
            }
        }

        /// <summary>
        /// Directory.CreateDirectory creates every missing level of fullPath. If the directory is
        /// already there, it returns the existing directory without error.
        /// </summary>
        public DirectoryInfo Share_CreateDirectory(string fullPath)
        {
            using (var impersonationSession = new WinImpersonation(Share_GetUsername(), Share_GetPassword()))
            {
                impersonationSession.NetImpersonate();
                return Directory.CreateDirectory(fullPath);
            }
        }

        /// <summary>
        /// The path is passed through NetPath.GetLocalPath before File.Exists runs under the share
        /// identity.
        /// </summary>
        public bool Share_FileExists(string fullPath)
        {
            using (var impersonationSession = new WinImpersonation(Share_GetUsername(), Share_GetPassword()))
            {
                impersonationSession.NetImpersonate();
                return File.Exists(NetPath.GetLocalPath(fullPath));
            }
        }

        /// <summary>
        /// Writes one block of an upload and returns count. FileMode.Append adds to the file, and
        /// every other mode maps to Create, which replaces the file. A multi-block upload therefore
        /// sends a non-Append mode for its first block and Append for the rest. For example, 1,500
        /// bytes sent as 1,024 then 476 take two calls and leave 1,500 bytes on disk. No exception
        /// is caught: the finally block closes the stream and drops only a connection this call
        /// opened, then the error reaches the caller.
        /// </summary>
        public int Share_UploadFileBlock(string destinationPath, System.IO.FileMode mode, byte[] buffer, int count)
        {
            string fullDestinationPath = destinationPath;
            string destinationBaseDir = string.Empty;
            WNetConnection remoteConnection = null;
            FileStream dstStream = null;
            try
            {
                #region Process Path And Setup Any Required Connections

                // A directory part equal to the marker __image_store__ sends the file into the
                // image store. For __image_store__\disk.img, GetDirectoryName yields
                // __image_store__, and disk.img is joined onto the full path returned by
                // Share_GetImageStoreInfo.
                destinationBaseDir = Path.GetDirectoryName(fullDestinationPath);
                if (destinationBaseDir == "__image_store__")
                {
                    DirectoryInfo dir = Share_GetImageStoreInfo();
                    string fileName = Path.GetFileName(fullDestinationPath);
                    fullDestinationPath = Path.Combine(dir.FullName, fileName);
                }
                //if remote, we need to create an auth token (net connection) for transfer
                if (!NetPath.IsLocal(fullDestinationPath))
                {
                    // For a non-local target, the connection is keyed on the path root. For
                    // \\server\share\dir\f.bin that root is \\server\share. A connection is opened
                    // only when WNetConnection.Exists reports none; an existing connection is
                    // reused and left untouched.
                    destinationBaseDir = Path.GetPathRoot(fullDestinationPath);
                    if (!WNetConnection.Exists(destinationBaseDir))
                    {
                        ShareSettings settings = ShareSettings.Instance;
                        remoteConnection = new WNetConnection(destinationBaseDir, settings.Username, settings.Password);
                        remoteConnection.Connect();
                    }
                }
                else if (NetPath.IsUncPath(fullDestinationPath)) //local but an UNC path
                {
                    // A UNC path that NetPath reports as local is rewritten through GetLocalPath
                    // before the file is opened.
                    fullDestinationPath = NetPath.GetLocalPath(fullDestinationPath);
                }

                // The parent folder is recomputed from the final path, because the redirects above
                // may have changed it. Missing folder levels are created before File.Open, which
                // would otherwise throw DirectoryNotFoundException.
                destinationBaseDir = Path.GetDirectoryName(fullDestinationPath);
                if (!Directory.Exists(destinationBaseDir)) //probably a directory path but not existing
                {
                    Directory.CreateDirectory(destinationBaseDir);
                }

                #endregion

                dstStream = File.Open(fullDestinationPath, (mode == System.IO.FileMode.Append) ? FileMode.Append : FileMode.Create);

                if (dstStream != null && dstStream.CanWrite) { dstStream.Write(buffer, 0, count); }
                dstStream.Flush();
                return count;
            }
            finally
            {
                // Cleanup runs on success and on failure. The connection is disconnected only when
                // this call created it, because remoteConnection stays null when an existing
                // connection was found.
                if (dstStream != null) { dstStream.Close(); }
                if (remoteConnection != null && remoteConnection.Connected) { remoteConnection.Disconnect(); }
            }

        }

        /// <summary>
        /// Deletes a file or a whole directory tree relative to the configured share, and returns
        /// true only when something was deleted. A null, empty or whitespace subPath returns false,
        /// as do a path outside the share folder and a path that names nothing. IO errors are not
        /// caught; they propagate after the finally block releases any connection this call opened.
        /// </summary>
        public bool Share_DeletePath(string subPath)
        {
            string shareUncPath = string.Empty;
            WNetConnection remoteConnection = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(subPath))
                {
                    ShareSettings settings = ShareSettings.Instance;
                    shareUncPath = settings.ShareUncPath;

                    // A connection to the share is opened only when none exists, using the share
                    // account's user name and password.
                    if (!WNetConnection.Exists(shareUncPath))
                    {
                        remoteConnection = new WNetConnection(shareUncPath, settings.Username, settings.Password);
                        remoteConnection.Connect();
                    }

                    //clean up and convert path; a share of this machine is its folder
                    string path = NetPath.GetLocalPath(Path.Combine(shareUncPath, subPath.Trim(' ', '/', '\\').Replace('/', '\\')));
                    // The cleaned path is checked against the share's local folder before anything
                    // is deleted. Trimming turns " /old/images/ " into old\images, but a subPath
                    // such as ..\other survives trimming. It is only stopped here, because
                    // GetFullPath resolves the dots to a place outside the root.
                    if (!IsWithinFolder(NetPath.GetLocalPath(shareUncPath), path))
                    {
                        return false;
                    }
                    if (Directory.Exists(path))
                    {
                        // Directory.Delete with recursive set to true removes all contents.
                        // Directories are tested before files, so a folder name never reaches
                        // File.Delete.
                        Directory.Delete(path, true);
                        return true;
                    }
                    else if (File.Exists(path))
                    {
                        File.Delete(path);
                        return true;
                    }
                }
            }
            finally
            {
                if (remoteConnection != null && remoteConnection.Connected)
                { remoteConnection.Disconnect(); }
            }
            return false;
        }

        /// <summary>
        /// Decides whether path lies at or under baseFolder. Both are made absolute and stripped of
        /// trailing separators, and the comparison ignores case. A null or empty baseFolder falls
        /// back to the process's current directory.
        /// </summary>
        private static bool IsWithinFolder(string baseFolder, string path)
        {
            string root = string.IsNullOrEmpty(baseFolder) ? Directory.GetCurrentDirectory() : Path.GetFullPath(baseFolder);
            root = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Appending the separator to root keeps siblings that share a prefix out. With root
            // C:\Share, both C:\Share itself and C:\Share\a pass, but C:\ShareOld\a fails because
            // it does not start with C:\Share\.
            return full.Equals(root, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Recovery

        /// <summary>
        /// Most recovery members pass their arguments straight to the MgrRecovery singleton, so
        /// list contents and MAC matching are decided there.
        /// </summary>
        public List<string> Recovery_GetAddressList()
        {
            return MgrRecovery.Instance.GetAddressList();
        }

        public List<string> Recovery_GetMacHistory()
        {
            return MgrRecovery.Instance.GetMacHistory();
        }

        /// <summary>
        /// Add the specified MAC to the current list to begin recovery attempts
        /// </summary>
        /// <param name="mac">Canonical MAC format (string of 12 hex chars, XX indicates any value at that position, wild card)</param>
        public void Recovery_Add(string mac)
        {
            MgrRecovery.Instance.Add(mac);
        }

        public void Recovery_Remove(string mac)
        {
            MgrRecovery.Instance.Remove(mac);
        }

        /// <summary>
        /// TogglePXE takes only the MAC, whereas EnablePXE below also passes an explicit bEnable to
        /// MgrRecovery.
        /// </summary>
        public void Recovery_TogglePXE(string mac)
        {
            MgrRecovery.Instance.TogglePXE(mac);
        }

        public void Recovery_EnablePXE(string mac, bool bEnable)
        {
            MgrRecovery.Instance.EnablePXE(mac, bEnable);
        }

        /// <summary>
        /// Wake-on-LAN bypasses MgrRecovery and calls WakeOnLan.Send directly. The overload below
        /// also passes an IP to Send.
        /// </summary>
        public void Recovery_WakeOnLAN(string mac)
        {
            WakeOnLan.Send(mac);
        }

        public void Recovery_WakeOnLANWithIp(string mac, string ip)
        {
            WakeOnLan.Send(mac, ip);
        }

        /// <summary>
        /// CanRecover and UpdateCount are properties read from the MgrRecovery singleton as they
        /// are; this class adds no bookkeeping of its own.
        /// </summary>
        public bool Recovery_CanRecover()
        {
            return MgrRecovery.Instance.CanRecover;
        }

        public void Recovery_Clear()
        {
            MgrRecovery.Instance.Clear();
        }

        public int Recovery_UpdateCount()
        {
            return MgrRecovery.Instance.UpdateCount;
        }

        public RecoveryClient Recovery_Get(string mac)
        {
            return MgrRecovery.Instance.Get(mac);
        }

        public List<RecoveryClient> Recovery_GetClientList()
        {
            return MgrRecovery.Instance.GetClientList();
        }

        /// <summary>
        /// The refresh variants call separate MgrRecovery methods from the plain getters above and
        /// return their lists or client object unchanged.
        /// </summary>
        public List<RecoveryClient> Recovery_RefreshClientList()
        {
            return MgrRecovery.Instance.RefreshClientList();
        }

        /// <summary>
        /// Refreshes the recovery client with the specified MAC.
        /// </summary>
        /// <param name="mac"></param>
        /// <returns></returns>
        public RecoveryClient Recovery_RefreshClient(string mac)
        {
            return MgrRecovery.Instance.RefreshClient(mac);
        }

        public bool Recovery_IsAlive(string mac)
        {
            return MgrRecovery.Instance.IsAlive(mac);
        }

        public bool Recovery_IsBusy(string mac)
        {
            return MgrRecovery.Instance.IsBusy(mac);
        }

        /// <summary>
        /// Both backup entry points call MgrRecovery.Backup. The credentialed variant passes
        /// username and password as two extra arguments, and this one omits them.
        /// </summary>
        public bool Recovery_Backup(string mac, bool bCloning, bool bRestore, bool bCompressed, string path)
        {
            return MgrRecovery.Instance.Backup(mac, bCloning, bRestore, bCompressed, path);
        }

        public bool Recovery_BackupWithCreds(string mac, bool bCloning, bool bRestore, bool bCompressed, string path, string username, string password)
        {
            return MgrRecovery.Instance.Backup(mac, bCloning, bRestore, bCompressed, path, username, password);
        }

        public string Recovery_GetLog(string mac)
        {
            return MgrRecovery.Instance.GetLog(mac);
        }

        /// <summary>
        /// Deploy the firmware to the recovery client with the specified MAC address.
        /// </summary>
        /// <param name="mac">MAC address of the target recovery client.</param>
        /// <param name="fwName">Name of the existing firmware package to be installed.</param>
        /// <param name="pollForStatus">Request continuous polling for status of deployment.</param>
        /// <returns>True if successful.</returns>
        public bool Recovery_DeployFirmwarePackage(string mac, string fwName, bool pollForStatus = false)
        {
            return MgrRecovery.Instance.DeployFirmwarePackage(mac, fwName, pollForStatus);
        }

        /// <summary>
        /// Requests cancellation of tasks on the recovery client.
        /// </summary>
        /// <param name="mac">MAC address of the target recovery client.</param>
        /// <returns>True if successful.</returns>
        public bool Recovery_CancelTask(string mac)
        {
            return MgrRecovery.Instance.CancelTask(mac);
        }

        /// <summary>
        /// Shuts down or reboots the specified recobvery client.
        /// </summary>
        /// <param name="mac">MAC address of the target recovery client.</param>
        /// <param name="reboot">true for reboot, false for shutdown</param>
        public void Recovery_Shutdown(string mac, bool reboot)
        {
            MgrRecovery.Instance.Shutdown(mac, reboot);
        }

        /// <summary>
        /// The script text is forwarded unchanged together with the MAC, and the string that
        /// ExecCGI yields is returned as is.
        /// </summary>
        public string Recovery_ExecCGI(string mac, string script)
        {
            return MgrRecovery.Instance.ExecCGI(mac, script);
        }

        #endregion
        #region Thin Client

        /// <summary>
        /// ThinClient_Get looks the client up by ID alone, while ThinClient_GetGroupMember passes
        /// the group ID as well to the two-argument Get.
        /// </summary>
        public ThinClient ThinClient_Get(string id)
        {
            return MgrThinClient.Instance.Get(id);
        }

        public ThinClient ThinClient_GetGroupMember(string id, int grpid)
        {
            return MgrThinClient.Instance.Get(id, grpid);
        }

        /// <summary>
        /// Retrieves the name of the user that is logged in to the Thin Client, specified by ID.
        /// </summary>
        public String ThinClient_GetActiveUser(string id)
        {
            return MgrThinClient.Instance.GetActiveUser(id);
        }

        /// <summary>
        /// Returns count of all clients regardless of group id
        /// </summary>
        public int ThinClient_Count()
        {
            return MgrThinClient.Instance.GetClientCount();
        }

        public List<string> ThinClient_GetAllIdList()
        {
            return MgrThinClient.Instance.GetAllClientsIdList();
        }

        /// <summary>
        /// Group ID 0 is the root, matching ThinClientGroup_GetRootGroupId, so the root list is
        /// GetClientIdList(0).
        /// </summary>
        public List<string> ThinClient_GetRootIdList()
        {
            return MgrThinClient.Instance.GetClientIdList(0);
        }

        public List<string> ThinClient_GetGroupIdList(int grpid)
        {
            return MgrThinClient.Instance.GetClientIdList(grpid);
        }

        /// <summary>
        /// The criteria string is passed unchanged to the string overload of GetClientIdList.
        /// </summary>
        public List<string> ThinClient_GetIdListWhere(string criteria)
        {
            return MgrThinClient.Instance.GetClientIdList(criteria);
        }

        /// <summary>
        /// The payload-size estimate is computed only when debug logging is enabled, so normal
        /// calls skip that serialization work. The log line records the client count and the
        /// estimated bytes for group 0.
        /// </summary>
        public List<ThinClient> ThinClient_GetRootClientList()
        {
            var list = MgrThinClient.Instance.GetClientList(0);
            if (ServerLog.DebugLogging)
            {
                ServerLog.LogDebug(Level.All, string.Format(@"{{Group ID: 0 (Root), Clients: {0}, Serialized: {1} bytes}}",
                    list.Count, NetTcpSizeEstimator.GetBodyPayloadSize(list)));
            }
            return list;
        }

        /// <summary>
        /// Same as the root list, but for any group ID, which also appears in the debug line.
        /// </summary>
        public List<ThinClient> ThinClient_GetGroupClientList(int grpid)
        {
            var list = MgrThinClient.Instance.GetClientList(grpid);
            if (ServerLog.DebugLogging)
            {
                ServerLog.LogDebug(Level.All, string.Format(@"{{Group ID: {0}, Clients: {1}, Serialized: {2} bytes}}",
                    grpid, list.Count, NetTcpSizeEstimator.GetBodyPayloadSize(list)));
            }
            return list;
        }

        /// <summary>
        /// Returns one page of a group's clients. A non-empty searchString hands the whole request
        /// to the search variant. Otherwise MgrThinClient returns the page items and a total count.
        /// Any exception is logged with the group, page and page size, then rethrown with a bare
        /// throw, which keeps the original stack trace.
        /// </summary>
        public (List<ThinClient> items, int totalCount, int filteredCount, bool hasMore) ThinClient_GetGroupClientListPaginated(int grpid, int page, int pageSize, int? platformFilter = null, int? agentFilter = null, string sortBy = null, string sortDirection = null, string searchString = null)
        {
            try
            {
                // Convert nullable int filters to nullable enum filters
                ClientPlatform? platformFilterEnum = platformFilter.HasValue ? (ClientPlatform?)platformFilter.Value : null;
                // The integer filters are cast to ClientPlatform and AgentType without a range
                // check, so a number with no matching member still becomes a filter value. A null
                // filter stays null, which passes no filter.
                AgentType? agentFilterEnum = agentFilter.HasValue ? (AgentType?)agentFilter.Value : null;

                // If search string is provided, use search method
                if (!string.IsNullOrEmpty(searchString))
                {
                    // The raw int filters are passed on rather than the converted enums, because
                    // the search method takes ints and converts them again itself.
                    return ThinClient_GetGroupClientListPaginatedWithSearch(grpid, searchString, page, pageSize, platformFilter, agentFilter, sortBy, sortDirection);
                }

                var result = MgrThinClient.Instance.GetClientListPaginated(grpid, page, pageSize, 
                    platformFilterEnum, agentFilterEnum, sortBy, sortDirection);

                // The page count rounds up. A total of 45 with pageSize 20 gives 2.25, so 3 pages;
                // page 2 then reports hasMore true, and page 3 reports false.
                int totalPages = (int)Math.Ceiling((double)result.Item2 / pageSize);
                bool hasMore = page < totalPages;

                return (result.Item1, result.Item2, totalPages, hasMore);
            }
            catch (Exception ex)
            {
                ServerLog.LogError(string.Format(@"ThinClient_GetGroupClientListPaginated: Error - GroupId={0}, Page={1}, PageSize={2}, Error={3}",
                    grpid, page, pageSize, ex.Message));
                throw;
            }
        }

        /// <summary>
        /// Gets paginated client list with search functionality.
        /// Searches TC_ID, TC_HOSTNAME, TC_MAC, TC_LAST_IP, and TC_LAST_ACTIVE_USER.
        /// </summary>
        public (List<ThinClient> items, int totalCount, int filteredCount, bool hasMore) ThinClient_GetGroupClientListPaginatedWithSearch(
            int grpid, 
            string searchString,
            int page, 
            int pageSize,
            int? platformFilter = null,
            int? agentFilter = null,
            string sortBy = null,
            string sortDirection = null)
        {
            try
            {
                // Convert nullable int filters to nullable enum filters
                ClientPlatform? platformFilterEnum = platformFilter.HasValue ? (ClientPlatform?)platformFilter.Value : null;
                AgentType? agentFilterEnum = agentFilter.HasValue ? (AgentType?)agentFilter.Value : null;

                // MgrThinClient does the actual search; this method only converts the filters,
                // counts pages and logs failures.
                var result = MgrThinClient.Instance.GetClientListPaginatedWithSearch(
                    grpid, searchString, page, pageSize, platformFilterEnum, agentFilterEnum, sortBy, sortDirection);

                // Page counting matches the non-search method. For example, a total of 10 with
                // pageSize 10 gives exactly 1 page, so page 1 reports hasMore false.
                int totalPages = (int)Math.Ceiling((double)result.Item2 / pageSize);
                bool hasMore = page < totalPages;

                return (result.Item1, result.Item2, totalPages, hasMore);
            }
            catch (Exception ex)
            {
                // The logged message includes the search string as well as the paging values, and
                // the exception is then rethrown unchanged.
                ServerLog.LogError(string.Format(@"ThinClient_GetGroupClientListPaginatedWithSearch: Error - GroupId={0}, SearchString='{1}', Page={2}, PageSize={3}, Error={4}",
                    grpid, searchString, page, pageSize, ex.Message));
                throw;
            }
        }
        
        /// <summary>
        /// The free-form criteria string goes to GetClientList unchanged. The debug size estimate
        /// again runs only when debug logging is on.
        /// </summary>
        public List<ThinClient> ThinClient_GetClientListWhere(string criteria)
        {
            var list = MgrThinClient.Instance.GetClientList(criteria);
            if (ServerLog.DebugLogging)
            {
                ServerLog.LogDebug(Level.All, string.Format(@"{{Search: Clients: {0}, Serialized: {1} bytes}}",
                    list.Count, NetTcpSizeEstimator.GetBodyPayloadSize(list)));
            }
            return list;
        }

        public List<string> ThinClient_GetAllIpList()
        {
            return MgrThinClient.Instance.GetAllClientIpList();
        }

        public List<string> ThinClient_GetIpList(int grpid)
        {
            return MgrThinClient.Instance.GetClientIpList(grpid);
        }

        /// <summary>
        /// Delete is called with the ID alone here, whereas ThinClient_DeleteFromGroup passes the
        /// group ID too through the two-argument overload.
        /// </summary>
        public void ThinClient_Delete(string id)
        {
            MgrThinClient.Instance.Delete(id);
        }

        public void ThinClient_AddLogicalClient(string id, int grpid)
        {
            MgrThinClient.Instance.AddLogicalClient(id, grpid);
        }

        public void ThinClient_DeleteFromGroup(string id, int grpid)
        {
            MgrThinClient.Instance.Delete(id, grpid);
        }

        /// <summary>
        /// Move receives the current group grpid and the destination ngrpid, in that order.
        /// </summary>
        public void ThinClient_Move(string id, int grpid, int ngrpid)
        {
            MgrThinClient.Instance.Move(id, grpid, ngrpid);
        }

        /// <summary>
        /// UpdateEntry is called with true as its second argument for every remote update.
        /// </summary>
        public void ThinClient_UpdateEntry(ThinClient tc)
        {
            MgrThinClient.Instance.UpdateEntry(tc, true);
        }

        /// <summary>
        /// Discovery work goes to MgrDiscovery. Refresh and RefreshClients are called with true by
        /// the refresh methods and with false by the two Reregister methods; that flag is the only
        /// difference between each pair.
        /// </summary>
        public void ThinClient_Discovery()
        {
            MgrDiscovery.Instance.Discover();
        }

        public void ThinClient_Refresh(List<string> ipList)
        {
            MgrDiscovery.Instance.Refresh(ipList, true);
        }

        /// <summary>
        /// Refreshes select (checked) Clients by ID
        /// </summary>
        /// <param name="idList">List of thin client IDs (MAC addresses) for update</param>
        public void ThinClient_RefreshClients(List<string> idList)
        {
            MgrDiscovery.Instance.RefreshClients(idList, true);
        }

        /// <summary>
        /// Reregister/push configuration to one or more Thin Clients
        /// </summary>
        /// <param name="ipList">List of thin client IP addresses</param>
        public void ThinClient_Reregister(List<string> ipList)
        {
            MgrDiscovery.Instance.Refresh(ipList, false);
        }

        public void ThinClient_ReregisterClients(List<string> idList)
        {
            MgrDiscovery.Instance.RefreshClients(idList, false);
        }

        public int ThinClient_UpdateCount()
        {
            return MgrThinClient.Instance.UpdateCount();
        }

        public void ThinClient_Clear()
        {
            MgrThinClient.Instance.Clear();
        }

        /// <summary>
        /// RegisterXpHost is a static call on MgrDiscovery, unlike the instance calls above.
        /// </summary>
        public void ThinClient_RegisterXpHost(string ipAddress)
        {
            MgrDiscovery.RegisterXpHost(ipAddress);
        }

        /// <summary>
        /// Wait for up to timeout seconds for the specified thincline to go offline (respond to agent start ping).
        /// </summary>
        /// <param name="id">Mac ID of the target thin client and the value of group ID to search</param>
        /// <param name="timeout">Max time in seconds to wait or 0 to wait indefinitely</param>
        /// <returns>Online status</returns>
        public bool ThinClient_WaitForOffline(string id, int timeout)
        {
            // The IP comes from the live agent connection table. If that lookup gives an empty
            // string, the method answers false at once without waiting.
            string ip = AgentConnections.GetIpString(id);
            return ip.IsEmpty() ? false : MgrDiscovery.WaitForOffline(ip, timeout);
        }

        /// <summary>
        /// Wait for up to timeout seconds for the specified thincline to come online (respond to agent start ping).
        /// </summary>
        /// <param name="id">Mac ID of the target thin client and the value of group ID to search</param>
        /// <param name="timeout">Max time in seconds to wait or 0 to wait indefinitely</param>
        /// <returns>Online status</returns>
        public bool ThinClient_WaitForOnline(string id, int timeout)
        {
            // Unlike WaitForOffline, the address here is the LastIP on the record returned by
            // MgrThinClient.Get, not the agent connection table, and no empty-address check is
            // made first.
            return MgrDiscovery.WaitForOnline(MgrThinClient.Instance.Get(id).LastIP, timeout);
        }

        /// <summary>
        /// Get VNC endpoint ip address of the agent specified
        /// </summary>
        /// <param name="tcid">agent ID</param>
        /// <returns>IP:port</returns>
        public string ThinClient_GetVncEndPoint(string tcid)
        {
            // Builds the VNC address from the agent's connection info. An agent with no info
            // yields null.
            var info = AgentConnections.GetInfo(tcid);
            if (info != null)
            {
                string ipAddress = info.IpAddress.ToString();
                // The port decides the suffix. A value of 0 or less leaves the bare IP, and 0xFFFF
                // asks AgentConnections for an on-demand port instead. Any other value is appended
                // as is, so VncWsPort 5900 gives the IP followed by :5900.
                if (info.VncWsPort > 0)
                {
                    if (info.VncWsPort == 0xFFFF)
                    {
                        // The on-demand request names lvnc for OBDEREN agents and wvnc for every
                        // other agent type.
                        int vncRelayPort = AgentConnections.GetOnDemandPort(tcid,
                            info.AgentType == AgentType.OBDEREN ? "lvnc" : "wvnc");
                        ipAddress += ":" + vncRelayPort;
                    }
                    else
                    {
                        ipAddress += ":" + info.VncWsPort;
                    }
                }
                // The assembled endpoint is logged at debug level before it is returned.
                Log.LogDebug(Level.All, @"Requested VNC EndPoint: {0}", ipAddress);
                return ipAddress;
            }
            return null;
        }

         /// <summary>
        /// Get RDP endpoint ip address of the agent specified
        /// </summary>
        /// <param name="tcid">agent ID</param>
        /// <returns>IP:port</returns>
        public string ThinClient_GetRdpEndPoint(string tcid)
        {
            // Follows the same port rules as the VNC endpoint, but uses RdpWsPort. The on-demand
            // request always names wrdp, whatever the agent type.
            var info = AgentConnections.GetInfo(tcid);
            if (info != null)
            {
                string ipAddress = info.IpAddress.ToString();
                if (info.RdpWsPort > 0)
                {
                    if (info.RdpWsPort == 0xFFFF)
                    {
                        int rdpRelayPort = AgentConnections.GetOnDemandPort(tcid, "wrdp");
                        ipAddress += ":" + rdpRelayPort;
                    }
                    else
                    {
                        ipAddress += ":" + info.RdpWsPort;
                    }
                }
                Log.LogDebug(Level.All, @"Requested RDP EndPoint: {0}", ipAddress);
                return ipAddress;
            }
            return null;
        }

        /// <summary>
        /// Removes the address from AgentConnections, passing true as the second argument.
        /// </summary>
        public void IpAddress_Remove(string ipAddress)
        {
            AgentConnections.Remove(ipAddress, true);
        }
        #endregion

        #region Thin Client Agent Access

        /// <summary>
        /// Get the lastest version string for XTA
        /// </summary>
        public string Xta_GetLatestVersion()
        {
            // The XTA package queries read from the XtcAgentUpdate singleton and return its values
            // unchanged.
            return XtcAgentUpdate.Instance.LatestVersion;
        }

        /// <summary>
        /// Enumerates the files in the package folder
        /// </summary>
        public List<string> Xta_EnumeratePackages()
        {
            return XtcAgentUpdate.Instance.EnumeratePackages();
        }

        /// <summary>
        /// Enumerates the versions of all the binaries in the package folder
        /// </summary>
        public List<SerializableFileVersionInfo> Xta_EnumeratePackageVersions()
        {
            return XtcAgentUpdate.Instance.EnumeratePackageVersions();
        }

        /// <summary>
        /// The admin password is fetched through XtcAgentManager for any client ID; no agent-type
        /// dispatch happens here.
        /// </summary>
        public string Win_RetrieveAdminPassword(string id)
        {
            return XtcAgentManager.RetrieveAdminPassword(id);
        }

        /// <summary>
        /// Dispatches on the agent type stored for the client. WTC agents go to
        /// GaldaVioAgentManager and XTA agents to XtcAgentManager, each filling the ref arguments.
        /// Any other type logs a warning and returns false, leaving the ref arguments as the caller
        /// passed them.
        /// </summary>
        public bool Win_GetAutoLogonInfo(string id, ref bool bEnabled, ref bool bForceAuto, ref string domain, ref string username, ref string password)
        {
            var agentType = DAOThinClient.GetAgentType(id);
            switch (agentType)
            {
                case AgentType.WTC:
                    return GaldaVioAgentManager.GetAutoLogonInfo(id, ref bEnabled, ref bForceAuto, ref domain, ref username, ref password);

                case AgentType.XTA:
                    return XtcAgentManager.GetAutoLogonInfo(id, ref bEnabled, ref bForceAuto, ref domain, ref username, ref password);

                default:
                    Log.LogWarning($"Win_GetAutoLogonInfo: Unsupported agent type '{agentType}' for thin client '{id}'.");
                    return false;
            }

        }

        /// <summary>
        /// Uses the same dispatch as Win_GetAutoLogonInfo, writing the six values through the
        /// matching agent manager. Unsupported types log and return false without any call.
        /// </summary>
        public bool Win_SetAutoLogonInfo(string id, bool bEnable, bool bForceAuto, string domain, string username, string password)
        {
            var agentType = DAOThinClient.GetAgentType(id);
            switch (agentType)
            {
                case AgentType.WTC:
                    return GaldaVioAgentManager.SetAutoLogonInfo(id, bEnable, bForceAuto, domain, username, password);

                case AgentType.XTA:
                    return XtcAgentManager.SetAutoLogonInfo(id, bEnable, bForceAuto, domain, username, password);

                default:
                    Log.LogWarning($"Win_SetAutoLogonInfo: Unsupported agent type '{agentType}' for thin client '{id}'.");
                    return false;
            }
        }

        /// <summary>
        /// Reads the prompt setting through the manager for the stored agent type. Any other type
        /// returns false after a warning.
        /// </summary>
        public bool Win_IsVncPromptEnabled(string id)
        {
            var agentType = DAOThinClient.GetAgentType(id);
            switch (agentType)
            {
                case AgentType.WTC:
                    return GaldaVioAgentManager.IsVncPromptEnabled(id);

                case AgentType.XTA:
                    return XtcAgentManager.IsVncPromptEnabled(id);

                default:
                    Log.LogWarning($"Win_EnableVncPrompt: Unsupported agent type '{agentType}' for thin client '{id}'.");
                    return false;
            }
        }

        /// <summary>
        /// Sets the prompt through GaldaVioAgentManager.SetVncPromptEnabled for WTC agents and
        /// XtcAgentManager.EnableVncPrompt for XTA agents.
        /// </summary>
        public bool Win_EnableVncPrompt(string id, bool bEnable)
        {
            var agentType = DAOThinClient.GetAgentType(id);
            switch (agentType)
            {
                case AgentType.WTC:
                    return GaldaVioAgentManager.SetVncPromptEnabled(id, bEnable);

                case AgentType.XTA:
                    return XtcAgentManager.EnableVncPrompt(id, bEnable);

                default:
                    Log.LogWarning($"Win_EnableVncPrompt: Unsupported agent type '{agentType}' for thin client '{id}'.");
                    return false;
            }
        }

        /// <summary>
        /// Both PXE relay calls go to XtcAgentManager for every client, with no lookup of the
        /// stored agent type.
        /// </summary>
        public bool Win_IsPxeRelayEnabled(string id)
        {
            return XtcAgentManager.IsPxeRelayEnabled(id);
        }

        public bool Win_EnablePxeRelay(string id, bool bEnable)
        {
            return XtcAgentManager.EnablePxeRelay(id, bEnable);
        }

        /// <summary>
        /// Process listing has no unsupported-type branch. WTC agents use GaldaVioAgentManager, and
        /// every other type, not only XTA, falls through to XtcAgentManager.
        /// </summary>
        public WtsProcessInfo[] Win_EnumProcesses(string id)
        {
            if (DAOThinClient.GetAgentType(id) == AgentType.WTC)
            {
                return GaldaVioAgentManager.EnumProcesses(id);
            }
            return XtcAgentManager.EnumProcesses(id);
        }

        /// <summary>
        /// Follows the WTC/XTA dispatch; other agent types get a warning and false without any call
        /// being made.
        /// </summary>
        public bool Win_KillProcess(string id, int pid)
        {
            var agentType = DAOThinClient.GetAgentType(id);
            switch (agentType)
            {
                case AgentType.WTC:
                    return GaldaVioAgentManager.KillProcess(id, pid);

                case AgentType.XTA:
                    return XtcAgentManager.KillProcess(id, pid);

                default:
                    Log.LogWarning($"Win_KillProcess: Unsupported agent type '{agentType}' for thin client '{id}'.");
                    return false;
            }
        }
        #endregion

        #region Firmware

        /// <summary>
        /// Firmware calls go to the static Server.TC.Firmware class. EnumInstalled is called here
        /// with true.
        /// </summary>
        public List<FirmwareInfo> Firmware_EnumInstalled()
        {
            return Server.TC.Firmware.EnumInstalled(true);
        }

        public bool Firmware_IsCompatibleWith(string fwName, string model, Version version)
        {
            return Server.TC.Firmware.IsCompatibleWith(fwName, model, version);
        }

        public bool Firmware_IsInstalled(string fwName)
        {
            return Server.TC.Firmware.IsInstalled(fwName);
        }

        public bool Firmware_IsDFWCompatible(string fwName)
        {
            return Server.TC.Firmware.IsDFWCompatible(fwName);
        }

        /// <summary>
        /// Both install paths pass true as the final argument to the firmware installer.
        /// </summary>
        public bool Firmware_Install(string fwName)
        {
            return Server.TC.Firmware.InstallFirmware(fwName, true);
        }

        public bool Firmware_InstallFromUnc(string fwUncPath, string fullUsername, string password)
        {
            return Server.TC.Firmware.InstallFirmwareFromUnc(fwUncPath, fullUsername, password, true);
        }

        public bool Firmware_Remove(string fwName)
        {
            return Server.TC.Firmware.RemoveFirmware(fwName);
        }

        /// <summary>
        /// Upgrade passes fixed false values for its last two arguments.
        /// </summary>
        public bool Firmware_Upgrade(string id, string fwName)
        {
            return Server.TC.Firmware.UpgradeFirmware(id, fwName, false, false);
        }

        public List<ThinClient> Firmware_FindHosts(string id, string fwName)
        {
            return Server.TC.Firmware.FindFirmwareHosts(id, fwName);
        }

        #endregion

        #region Thin Client Groups

        public int ThinClientGroup_GetRootGroupId()
        {
            return 0; //always HARD coded to 0
        }

        public ThinClientGroup ThinClientGroup_GetRootGroup()
        {
            return null;
        }

        /// <summary>
        /// Groups in this region are thin-client groups held by MgrThinClient or read through
        /// DAOThinClientGroup. They are separate from the configuration groups handled by
        /// MgrGroupConfig further down.
        /// </summary>
        public ThinClientGroup ThinClientGroup_Get(int grpid)
        {
            return MgrThinClient.Instance.GetGroup(grpid);
        }

        /// <summary>
        /// pid defaults to -1 when the caller passes no parent.
        /// </summary>
        public int ThinClientGroup_FindId(string groupName, int pid = -1)
        {
            return DAOThinClientGroup.FindGroupId(groupName, pid);
        }

        public string ThinClientGroup_GetNamePath(int grpid)
        {
            return DAOThinClientGroup.GetGroupNamePath(grpid);
        }

        public ThinClientGroup ThinClientGroup_GetWithClientList(int grpid)
        {
            return MgrThinClient.Instance.GetGroupWithClientList(grpid);
        }

        public ThinClientGroup ThinClientGroup_GetWithClientListWhere(string criteria)
        {
            return MgrThinClient.Instance.GetGroupWithClientList(criteria);
        }

        /// <summary>
        /// Refreshes group and client list by stopping and restarting scheduled services.
        /// </summary>
        public void ThinClientGroup_Refresh(int grpid)
        {
            // The refresh runs only when the caller's principal passes HasPrivileges for this
            // group with GroupLevelForceEdit and TcRegister. Otherwise the method returns quietly,
            // so the caller gets no error and no sign that nothing ran.
            var principal = TzPermissionsPrincipalStore.Current;
            if (principal.HasPrivileges(grpid, Privilege.GroupLevelForceEdit, Privilege.TcRegister))
            {
                MgrThinClient.Instance.RefreshGroup(grpid, true);
            }
        }

        /// <summary>
        /// Forces all Thin Clients to update configuration etc. by pushing new settings immediately.
        /// </summary>
        public void ThinClientGroup_Reregister(int grpid)
        {
            // Uses the same privilege gate as ThinClientGroup_Refresh; the only difference is
            // false instead of true as RefreshGroup's second argument.
            var principal = TzPermissionsPrincipalStore.Current;
            if (principal.HasPrivileges(grpid, Privilege.GroupLevelForceEdit, Privilege.TcRegister))
            {
                MgrThinClient.Instance.RefreshGroup(grpid, false);
            }
        }

        /// <summary>
        /// The rebuild methods call Async-named MgrThinClient methods and return without waiting on
        /// them. RebuildClientList passes false and RebuildAndRefreshClientList passes true as the
        /// second argument.
        /// </summary>
        public void ThinClientGroup_RebuildAndRefreshAllGroups()
        {
            MgrThinClient.Instance.RebuildAllGroupsAsync(true);
        }

        public void ThinClientGroup_RebuildClientList(int grpid)
        {
            MgrThinClient.Instance.RebuildClientListTreeAsync(grpid, false);
        }

        public void ThinClientGroup_RebuildAndRefreshClientList(int grpid)
        {
            MgrThinClient.Instance.RebuildClientListTreeAsync(grpid, true);
        }

        /// <summary>
        /// Unlike the Async calls above, this rebuild returns the group object that MgrThinClient
        /// produces.
        /// </summary>
        public ThinClientGroup ThinClientGroup_RebuildWithClientList(int grpid)
        {
            return MgrThinClient.Instance.RebuildGroupWithClientList(grpid);
        }

        public int ThinClientGroup_ClientCount(int grpid)
        {
            return MgrThinClient.Instance.GetClientCount(grpid);
        }

        /// <summary>
        /// InsertGroup has two overloads here: one takes parent, type, name and description, the
        /// other a ready ThinClientGroup. Both return the int that MgrThinClient yields.
        /// </summary>
        public int ThinClientGroup_Insert(int pid, ThinClientGroupType type, string name, string desc)
        {
            return MgrThinClient.Instance.InsertGroup(pid, type, name, desc);
        }

        public int ThinClientGroup_InsertGroupObject(ThinClientGroup grp)
        {
            return MgrThinClient.Instance.InsertGroup(grp);
        }

        public void ThinClientGroup_Update(ThinClientGroup grp)
        {
            MgrThinClient.Instance.UpdateGroup(grp);
        }

        public void ThinClientGroup_UpdateConfiguredClientList(ThinClientGroup grp)
        {
            MgrThinClient.Instance.UpdateConfiguredClientList(grp);
        }

        /// <summary>
        /// IsChild passes both group IDs through in their given order.
        /// </summary>
        public bool ThinClientGroup_IsChild(int g1, int g2)
        {
            return MgrThinClient.Instance.IsChild(g1, g2);
        }

        public void ThinClientGroup_ChangeParent(int grpid, int npid)
        {
            MgrThinClient.Instance.ChangeParent(grpid, npid);
        }

        public void ThinClientGroup_Delete(int grpid)
        {
            MgrThinClient.Instance.DeleteGroup(grpid);
        }

        /// <summary>
        /// DuplicateGroup is given the source group and the destination parent, and its int result
        /// is returned.
        /// </summary>
        public int ThinClientGroup_Duplicate(int grpid, int dstpid)
        {
            return MgrThinClient.Instance.DuplicateGroup(grpid, dstpid);
        }

        public List<int> ThinClientGroup_GetAllIdList()
        {
            return MgrThinClient.Instance.GetGroupIdList();
        }

        public List<string> ThinClientGroup_GetAllNames()
        {
            return DAOThinClientGroup.GetNameList();
        }

        public List<int> ThinClientGroup_GetIdList(int pid)
        {
            return MgrThinClient.Instance.GetGroupIdList(pid);
        }

        public Dictionary<int, ThinClientGroup> ThinClientGroup_GetGroups()
        {
            return MgrThinClient.Instance.GetGroups();
        }
        #endregion

        #region Remote Procedure Calls and Ops

        /// <summary>
        /// BeginCall starts one procedure call and returns the int from
        /// RemoteCalls.BeginProcedureCall. BeginMultiple uses the list overload and returns
        /// nothing.
        /// </summary>
        public int RPC_BeginCall(string tcid, ThinClientOperationType type, string[] args)
        {
            return RemoteCalls.BeginProcedureCall(tcid, type, args);
        }

        public void RPC_BeginMultiple(List<string> clientIdList, ThinClientOperationType type, string[] args)
        {
            RemoteCalls.BeginProcedureCall(clientIdList, type, args);
        }

        /// <summary>
        /// Uses DoProcedureCall and reduces its result to the Success flag, dropping the rest of
        /// the operation object.
        /// </summary>
        public bool RPC_CallAndWait(string tcid, ThinClientOperationType type, string[] args)
        {
            var rpc = RemoteCalls.DoProcedureCall(tcid, type, args);
            return rpc.Success;
        }

        /// <summary>
        /// Each RPC list query comes in three forms: unfiltered, with a count argument, or filtered
        /// by operation type and status.
        /// </summary>
        public List<int> RPC_GetIdList()
        {
            return MgrThinClient.Instance.GetRPCIdList();
        }

        public List<int> RPC_GetIdListLimit(int count)
        {
            return MgrThinClient.Instance.GetRPCIdList(count);
        }

        public List<int> RPC_GetIdListWhere(ThinClientOperationType type, ThinClientOperationStatus status)
        {
            return MgrThinClient.Instance.GetRPCIdList(type, status);
        }

        public ThinClientOperation RPC_GetOp(int id)
        {
            return MgrThinClient.Instance.GetRPCStatus(id);
        }

        public List<ThinClientOperation> RPC_GetOpList()
        {
            return MgrThinClient.Instance.GetRPCOpList();
        }

        public List<ThinClientOperation> RPC_GetOpListLimit(int count)
        {
            return MgrThinClient.Instance.GetRPCOpList(count);
        }

        public List<ThinClientOperation> RPC_GetOpListWhere(ThinClientOperationType type, ThinClientOperationStatus status)
        {
            return MgrThinClient.Instance.GetRPCOpList(type, status);
        }

        /// <summary>
        /// Clearing goes through MgrThinClient, while cancelling below goes through
        /// RemoteCalls.CancelRpcOps.
        /// </summary>
        public void RPC_ClearList(bool bForceAll)
        {
            MgrThinClient.Instance.ClearRPCIdList(bForceAll);
        }

        public void RPC_ClearItems(params int[] jobIds)
        {
            MgrThinClient.Instance.ClearRPCItems(jobIds);
        }

        public void RPC_CancelJobs(params int[] jobIds)
        {
            RemoteCalls.CancelRpcOps(jobIds);
        }
        #endregion
        #region Scheduled Tasks

        /// <summary>
        /// Scheduled-task calls are thin wrappers over the static TzTaskManager, and Insert returns
        /// its int result.
        /// </summary>
        public List<ScheduledTask> Task_GetList()
        {
            return TzTaskManager.GetTaskList();
        }

        public int Task_Insert(ScheduledTask task)
        {
            return TzTaskManager.InsertTask(task);
        }

        public void Task_Update(ScheduledTask task)
        {
            TzTaskManager.UpdateTask(task);
        }

        public void Task_Delete(int id)
        {
            TzTaskManager.DeleteTask(id);
        }
        #endregion
        #region IP Ranges

        /// <summary>
        /// All IP range edits go to MgrThinClient. Update takes both the old range and its
        /// replacement.
        /// </summary>
        public List<IpRange> IPRange_GetList()
        {
            return MgrThinClient.Instance.GetIPRangeList();
        }

        public void IPRange_Insert(IpRange range)
        {
            MgrThinClient.Instance.InsertIPRange(range);
        }

        public void IPRange_Update(IpRange oldRange, IpRange newRange)
        {
            MgrThinClient.Instance.UpdateIPRange(oldRange, newRange);
        }

        public void IPRange_Enable(IpRange range, bool bEnable)
        {
            MgrThinClient.Instance.EnableIPRange(range, bEnable);
        }

        public void IPRange_Delete(IpRange range)
        {
            MgrThinClient.Instance.DeleteIPRange(range);
        }

        public string IPRange_GetBroadcastAddress(string ipAddress)
        {
            return MgrThinClient.Instance.GetBroadcastAddress(ipAddress);
        }

        /// <summary>
        /// The checks run in a fixed order. Disabled multicast discovery throws
        /// InvalidOperationException before ranges is even looked at, and only then does a null
        /// array throw ArgumentNullException. Every address of every range is collected into one
        /// list and handed to a single Refresh call with false. An empty array refreshes an empty
        /// list and still returns true.
        /// </summary>
        public bool IPRange_Scan(IpRange[] ranges)
        {
            if (MgrSettings.Instance.MulticastDiscovery == false)
            {
                throw new InvalidOperationException(@"Multicast discovery has been disabled.");
            }
            if (ranges == null)
            {
                throw new ArgumentNullException(@"ranges", @"No IP address ranges specified.");
            }
            var list = new List<string>();
            foreach (var range in ranges)
            {
                list.AddRange(range.GetIpList());
            }
            MgrDiscovery.Instance.Refresh(list, false);
            return true;
        }

        #endregion
        #region Client Configuration API

        public UserGroup UserGroup_Get(int grpid)
        {
            // The user groups now live in config_group; the group is given in the older shape.
            var grp = MgrGroupConfig.GetGroup(grpid);
            // A missing group gives a new, default UserGroup instead of null.
            if (grp == null)
                return new UserGroup();
            // If the type name has no match in GroupType, TryParse leaves type at its default
            // value and its false result is ignored, so the mapping still completes.
            Enum.TryParse(grp.Type.GetName(), out GroupType type);
            return new UserGroup { Id = grp.Id, ParentId = grp.ParentId, Type = type, Label = grp.Label, Name = grp.Name, Domain = grp.Domain, Description = grp.Description };
        }

        /// <summary>
        /// The configuration-group calls are thin wrappers over the static MgrGroupConfig.
        /// </summary>
        public ConfigGroup ConfigGroup_Get(int grpid)
        {
            return MgrGroupConfig.GetGroup(grpid);
        }

        public string ConfigGroup_GetPath(int grpid)
        {
            return MgrGroupConfig.GetGroupPath(grpid);
        }

        public int ConfigGroup_Insert(int pid, ClientPlatform platform, ConfigGroupType type, string label, string name, string domain, string desc)
        {
            return MgrGroupConfig.InsertGroup(pid, platform, type, label, name, domain, desc);
        }

        public void ConfigGroup_UpdateInfo(int grpid, ClientPlatform platform, ConfigGroupType type, string label, string name, string domain, string desc)
        {
            MgrGroupConfig.UpdateGroupInfo(grpid, platform, type, label, name, domain, desc);
        }

        /// <summary>
        /// Maps onto MgrGroupConfig.IsDescendant, keeping g1 and g2 in the same order.
        /// </summary>
        public bool ConfigGroup_IsChild(int g1, int g2)
        {
            return MgrGroupConfig.IsDescendant(g1, g2);
        }

        public bool ConfigGroup_HasChild(int grpid)
        {
            return MgrGroupConfig.HasChild(grpid);
        }

        /// <summary>
        /// CanMoveGroup lets a caller test a move in advance; ConfigGroup_MoveGroup below does not
        /// call it before moving.
        /// </summary>
        public bool ConfigGroup_CanMoveGroup(int grpid, int npid)
        {
            return MgrGroupConfig.CanMoveGroup(grpid, npid);
        }

        public void ConfigGroup_MoveGroup(int grpid, int npid)
        {
            MgrGroupConfig.MoveGroup(grpid, npid);
        }

        public void ConfigGroup_DeleteGroup(int grpid)
        {
            MgrGroupConfig.DeleteGroup(grpid);
        }

        public int ConfigGroup_DuplicateGroup(int grpid, int dstpid)
        {
            return MgrGroupConfig.DuplicateGroup(grpid, dstpid);
        }

        public List<int> ConfigGroup_GetIdList(int pid)
        {
            return MgrGroupConfig.GetGroupIdList(pid);
        }

        public List<ConfigGroup> ConfigGroup_GetList(int pid)
        {
            return MgrGroupConfig.GetConfigGroupList(pid);
        }

        public List<string> ConfigGroup_GetDomainList()
        {
            return MgrGroupConfig.GetDomainList();
        }

        /// <summary>
        /// Two local-user list calls are offered: one names a machine, and one uses
        /// MgrGroupConfig's parameterless overload.
        /// </summary>
        public List<string> ConfigGroup_GetLocalUserListForMachine(string machine)
        {
            return MgrGroupConfig.GetLocalUserList(machine);
        }

        public List<string> ConfigGroup_GetLocalUserList()
        {
            return MgrGroupConfig.GetLocalUserList();
        }

        public int ConfigGroup_GetParent(int grpid)
        {
            return MgrGroupConfig.GetParent(grpid);
        }

        public int ConfigGroup_GetRootId(ConfigGroupType type)
        {
            return MgrGroupConfig.GetRootId(type);
        }

        /// <summary>
        /// FindConfigId receives the ID, computer name and fully qualified user name together.
        /// </summary>
        public int ConfigGroup_FindGroupId(string id, string computerName, string fqUserName)
        {
            return MgrGroupConfig.FindConfigId(id, computerName, fqUserName);
        }

        public int ConfigGroup_FindThinClientGroupId(string tcid)
        {
            return MgrGroupConfig.FindTcConfigId(tcid);
        }

        public int ConfigGroup_FindTemplateId(string tmplName)
        {
            return MgrGroupConfig.FindTemplateId(tmplName);
        }

        public int ConfigGroup_ExistingGroup(int pid, ConfigGroupType type, string qname)
        {
            return MgrGroupConfig.FindExistingGroup(pid, type, qname);
        }

        public bool ConfigGroup_DomainUserExists(ConfigGroupType type, string domain, string user)
        {
            return MgrGroupConfig.DomainUserExists(type, domain, user);
        }

        public string ConfigGroup_GetDuplicatedName(int pid, ConfigGroupType type, string initialQName)
        {
            return MgrGroupConfig.GetDuplicatedName(pid, type, initialQName);
        }
        #endregion

        #region Registry API

        /// <summary>
        /// The registry API addresses keys by integer IDs from MgrRegistry. Open and create calls
        /// return an ID, and later value and subkey calls take it back as keyid or pid.
        /// </summary>
        public List<string> Reg_EnumerateSubKeys(int pid)
        {
            return MgrRegistry.EnumerateSubKeys(pid);
        }

        public Dictionary<int, string> Reg_GetSubKeyMap(int keyid)
        {
            return MgrRegistry.GetSubKeyMap(keyid);
        }

        public int Reg_CreateKey(int pid, string path)
        {
            return MgrRegistry.CreateKey(pid, path);
        }

        /// <summary>
        /// create is passed through to OpenOrCreateKey and defaults to false.
        /// </summary>
        public int Reg_OpenKey(int pid, string path, bool create = false)
        {
            return MgrRegistry.OpenOrCreateKey(pid, path, create);
        }

        public void Reg_RenameKey(int id, string newName)
        {
            MgrRegistry.RenameKey(id, newName);
        }

        public void Reg_DeleteKey(int id)
        {
            MgrRegistry.DeleteKey(id);
        }

        public void Reg_DeleteSubKey(int pid, string subkeyPath)
        {
            MgrRegistry.DeleteSubKey(pid, subkeyPath);
        }

        public void Reg_RenameSubKey(int pid, string oldName, string newName)
        {
            MgrRegistry.RenameSubKey(pid, oldName, newName);
        }

        public void Reg_DuplicateSubKeys(int idsrc, int iddst, bool overwrite)
        {
            MgrRegistry.DuplicateSubKeys(idsrc, iddst, overwrite);
        }

        /// <summary>
        /// The exclude dictionary is passed unchanged to the four-argument DuplicateSubKeys.
        /// </summary>
        public void Reg_DuplicateSubKeysExcluding(int idsrc, int iddst, bool overwrite, Dictionary<string, List<string>> exclude)
        {
            MgrRegistry.DuplicateSubKeys(idsrc, iddst, overwrite, exclude);
        }

        public RegistryValue Reg_GetValue(int keyid, string name)
        {
            return MgrRegistry.GetValue(keyid, name);
        }

        /// <summary>
        /// Values travel as strings, with a RegistryValueKind giving their type.
        /// </summary>
        public void Reg_SetValue(int keyid, RegistryValueKind type, string name, string value)
        {
            MgrRegistry.SetValue(keyid, type, name, value);
        }

        public void Reg_RenameValue(int keyid, string oldName, string newName)
        {
            MgrRegistry.RenameValue(keyid, oldName, newName);
        }

        public void Reg_DeleteValue(int keyid, string name)
        {
            MgrRegistry.DeleteValue(keyid, name);
        }

        public List<string> Reg_EnumerateValues(int keyid)
        {
            return MgrRegistry.EnumerateValues(keyid);
        }

        /// <summary>
        /// Roots can be opened by integer uid or by name, through the two OpenOrCreateRoot
        /// overloads.
        /// </summary>
        public int Reg_OpenRoot(int uid, bool create = false)
        {
            return MgrRegistry.OpenOrCreateRoot(uid, create);
        }

        public int Reg_OpenRootWithName(string name, bool create = false)
        {
            return MgrRegistry.OpenOrCreateRoot(name, create);
        }

        /// <summary>
        /// MgrRegistry produces the export text for keyid, with prefixKey passed in.
        /// </summary>
        public string Reg_GetExport(string prefixKey, int keyid)
        {
            return MgrRegistry.GetExport(prefixKey, keyid);
        }

        #endregion

        #region Client Config API

        /// <summary>
        /// Each lookup is logged at message level with the found key ID, the uid and the path
        /// before the ID is returned.
        /// </summary>
        public int ClientCfg_FindExistingRegKey(int uid, string path)
        {
            var i = MgrClientCfg.FindExistingRegKey(uid, path);
            ServerLog.LogMessage(@"KeyId : {0}, UID = {1}, KEY : {2}", i, uid, path);
            return i;
        }

        public Dictionary<int, string> ClientCfg_GetGroupRegMap(int uid, string path)
        {
            return MgrClientCfg.GetGroupRegMap(uid, path);
        }

        /// <summary>
        /// Template enumeration goes through NxcCfgTemplate in three forms: all templates, one
        /// platform, or a list of template IDs.
        /// </summary>
        public List<ConfigGroup> ClientCfg_EnumAllTemplates()
        {
            return NxcCfgTemplate.Enumerate();
        }

        public List<ConfigGroup> ClientCfg_EnumTemplates(ClientPlatform platform)
        {
            return NxcCfgTemplate.Enumerate(platform);
        }

        public List<ConfigGroup> ClientCfg_GetTemplates(List<int> tmpIds)
        {
            return NxcCfgTemplate.Enumerate(tmpIds);
        }

        /// <summary>
        /// Looks up the template's group by name, then exports by platform. Linux and Unknown use
        /// LinuxCfgTemplate, and WinCE uses WinCeCfgTemplate. Any other platform, or a missing
        /// group, returns false.
        /// </summary>
        public bool ClientCfg_ExportTemplate(string tmplName, string exportName)
        {
            ConfigGroup group = null;
            int tmplGroupId = MgrGroupConfig.FindTemplateId(tmplName);
            // The group is assigned inside the condition, so a null result skips the platform
            // checks.
            if (null != (group = MgrGroupConfig.GetGroup(tmplGroupId)))
            {
                if (ClientPlatform.Linux == group.Platform || ClientPlatform.Unknown == group.Platform)
                {
                   return LinuxCfgTemplate.Export(tmplName, exportName);
                }
               else if (ClientPlatform.WinCE == group.Platform)
               {
                  return WinCeCfgTemplate.Export(tmplName, exportName);
               }
            }
            return false;
        }

        /// <summary>
        /// The handler is chosen from the platform the caller passes, not from stored data. Only
        /// the Linux path receives the caller's Windows identity, which is null when the call
        /// carries none.
        /// </summary>
        public bool ClientCfg_ImportTemplate(ClientPlatform platform, string importName)
        {
            var requester = ServiceSecurityContext.Current?.WindowsIdentity;
            if (platform == ClientPlatform.Linux ||
                platform == ClientPlatform.Unknown)
            {
                return LinuxCfgTemplate.Import(importName, requester);
            }
            else if (platform == ClientPlatform.WinCE)
            {
                return WinCeCfgTemplate.Import(importName);
            }
            return false;
        }

        public bool ClientCfg_CopyTemplate(string sourceName, string destName)
        {
            return NxcCfgTemplate.Copy(sourceName, destName);
        }

        public bool ClientCfg_RenameTemplate(string oldName, string newName)
        {
            return NxcCfgTemplate.Rename(oldName, newName);
        }

        /// <summary>
        /// Always reports true after UpdateGroupInfo; a failure shows up only as an exception.
        /// </summary>
        public bool ClientCfg_UpdateTemplateInfo(ConfigGroup template)
        {
            MgrGroupConfig.UpdateGroupInfo(template);
            return true;
        }

        public bool ClientCfg_DeleteTemplate(string tmplName)
        {
            return NxcCfgTemplate.Delete(tmplName);
        }

        /// <summary>
        /// Both UUID refreshes go to LinuxCfgTemplate.RefreshUuid, one by template name and one by
        /// group ID.
        /// </summary>
        public bool ClientCfg_UpdateTemplateUuid(string tmplName)
        {
            return LinuxCfgTemplate.RefreshUuid(tmplName);
        }

        /// <summary>
        /// Brimelio.Manager AdminConsole method for refreshing the UUID, modifying the group
        /// or updating to a new parent group after updating, for all decendant groups,
        /// all client configurations derived from the specified config group's value and
        /// all operating templates.
        /// </summary>
        /// <param name="tmplGrpId">Thin configuration group ID to update or refresh.</param>
        /// <returns>True if successful.</returns>
        public bool ClientCfg_UpdateConfigUuid(int tmplGrpId)
        {
            return LinuxCfgTemplate.RefreshUuid(tmplGrpId);
        }

        /// <summary>
        /// Gets the file path for the specified Thin Client serial number.
        /// <para>
        /// Note: When retrieving the path with this function and using the path for 
        /// operations on other platforms, such as Linux, the path will start with a '/'
        /// and will NOT include a drive letter or share, e.g. "X:" or "\\Some_Host\C".
        /// If the new remote platform does not respond to paths starting with a single
        /// '/', paths from this function should be modified to give the correct platform-
        /// specific representation.
        /// </para>
        /// </summary>
        /// <param name="serial">Serial number of the client computer.</param>
        /// <returns></returns>
        public string ClientCfg_GetServerSideConfigPath(string serial)
        {
            // false is passed as GetConfigPath's second argument.
            return MgrClientCfg.GetConfigPath(serial, false);
        }

        #region Config Packaging

        /// <summary>
        /// Get the specified configuration file from the server, packaged in an archive.
        /// If no file on the server exists that matches the given filename, an empty 
        /// array (length = 0) is returned.
        /// </summary>
        /// <param name="serial">Client serial number</param>
        /// <param name="filename">File name (only, no path)</param>
        /// <returns>Binary data of the configuration file</returns>
        public byte[] ClientCfg_GetConfigFile(string serial, string filename)
        {
            return MgrClientCfg.GetConfigFile(serial, filename);
        }

        /// <summary>
        /// Save the archived package/configuration file provided by the client
        /// to the server to the specified path.
        /// </summary>
        /// <param name="filename">File name (only, no path)</param>
        /// <param name="buffer">Binry data of the configuration file package/archive</param>
        /// <returns></returns>
        public bool ClientCfg_PutConfigFile(string serial, string filename, byte[] buffer)
        {
            // Returns true whenever PutConfigFile returns without throwing.
            MgrClientCfg.PutConfigFile(serial, filename, buffer);
            return true;
        }

        /// <summary>
        /// Adds and removes specific configuration files on the server for the specified client identified by serial number.
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="filesToRemove"></param>
        /// <returns></returns>
        public bool ClientCfg_AddRemoveConfigFiles(string serial, string archiveSubpath, string sourcePath, List<string> filesToRemove)
        {
            // Reports true once AddRemoveConfigFiles returns; errors reach the caller only as
            // exceptions.
            MgrClientCfg.AddRemoveConfigFiles(serial, archiveSubpath, sourcePath, filesToRemove);
            return true;
        }

        /// <summary>
        /// The params array is passed on as one array. A call with no paths or filters passes an
        /// empty array.
        /// </summary>
        public List<string> ClientCfg_GetConfigArchiveFileList(string serial, params string[] pathesOrFilters)
        {
            return MgrClientCfg.GetConfigArchiveFileList(serial, pathesOrFilters);
        }
        #endregion
        #endregion

        #region XML Config API

        /// <summary>
        /// XML configuration objects are keyed by a string uid and by an integer object ID.
        /// FindConfigObjectId maps the first to the second, and the methods below treat an ID of 0
        /// or less as not found.
        /// </summary>
        public int XMLConfig_GetConfigObjectId(string uid)
        {
            return DAOXmlConfigObject.FindConfigObjectId(uid);
        }

        public XmlConfigObject XMLConfig_GetConfigObject(string uid)
        {
            return DAOXmlConfigObject.Get(uid);
        }

        public XmlConfigObject XMLConfig_FindConfigObject(int objId)
        {
            return DAOXmlConfigObject.Get(objId);
        }

        public List<XmlConfigObject> XMLConfig_GetConfigBindingList(string uid)
        {
            return DAOXmlConfigObject.GetConfigBindingList(uid);
        }

        /// <summary>
        /// Stamps the object with the requesting Windows user's SID and name before saving,
        /// overwriting whatever the caller put in those fields. Without a Windows identity, both
        /// fields become null.
        /// </summary>
        public bool XMLConfig_UpdateConfigObject(XmlConfigObject configObj)
        {
            var requester = ServiceSecurityContext.Current?.WindowsIdentity;

            configObj.UserModifiedSid = requester?.User?.Value;
            configObj.UserModified = requester?.Name;

            return DAOXmlConfigObject.Update(configObj);
        }

        public bool XMLConfig_UpdateConfigBindingList(string uid, params string[] uidBindingList)
        {
            var requester = ServiceSecurityContext.Current?.WindowsIdentity;

            // The modified stamp is written only when the binding update succeeds, and the stamp's
            // result becomes the method's result.
            if (DAOXmlConfigObject.UpdateUidBindingList(uid, uidBindingList))
            {
                return DAOXmlConfigObject.SetModified(uid, requester?.User?.Value, requester?.Name);
            }
            return false;
        }

        public Dictionary<string, string> XMLConfig_EnumerateTemplateNames()
        {
            return DAOXmlConfigObject.EnumerateTemplates();
        }

        public List<XmlConfigObject> XMLConfig_GetTemplates(params string[] uids)
        {
            return DAOXmlConfigObject.GetTemplates(uids);
        }

        /// <summary>
        /// Creation prefers the identity from WcfCallerCheck.Caller and falls back to the Windows
        /// identity of the service security context.
        /// </summary>
        public string XMLConfig_CreateTemplate(XmlConfigObject template, params XmlConfigRegKey[] regKeys)
        {
            return XmlConfigTemplate.CreateTemplate(WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity, template, regKeys);
        }

        public bool XMLConfig_TemplateNameExists(string templateName)
        {
            return DAOXmlConfigObject.NameExists(templateName);
        }

        public bool XMLConfig_ExportTemplate(string uid, string exportPath)
        {
            // Export uses only the service security context's identity, without the WcfCallerCheck
            // fallback used by create, import and copy.
            return XmlConfigTemplate.Export(ServiceSecurityContext.Current?.WindowsIdentity, uid, exportPath);
        }

        public bool XMLConfig_ImportTemplate(string importFileName, string newTemplateName = null, string newTemplateDescription = null)
        {
            return XmlConfigTemplate.Import(WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity, importFileName, newTemplateName, newTemplateDescription);
        }

        public bool XMLConfig_CopyTemplate(string uid, string newTemplateName, string newDescription = null)
        {
            return XmlConfigTemplate.Copy(WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity, uid, newTemplateName, newDescription);
        }
        
        public bool XMLConfig_RenameTemplate(string uid, string newTemplateName, string newDescription = null)
        {
            var requester = ServiceSecurityContext.Current?.WindowsIdentity;
            // The modified stamp follows a successful rename and its return value is ignored; true
            // is returned as soon as Rename succeeds.
            if (XmlConfigTemplate.Rename(uid, newTemplateName, newDescription))
            {
                DAOXmlConfigObject.SetModified(uid, requester?.User?.Value, requester?.Name);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes in a set order: the object's registry values first, then the object itself. Only
        /// if the object delete succeeds is the client's HasConfig flag cleared. An unknown uid
        /// returns false with nothing deleted, and an empty uid throws ArgumentException.
        /// </summary>
        public bool XMLConfig_DeleteConfig(string uid)
        {
            if (uid.IsEmpty())
            {
                throw new ArgumentException(@"Specfied client ID is null or empty.", @"clientId");
            }
            int id = DAOXmlConfigObject.FindConfigObjectId(uid);
            if (id > 0)
            {
                DAOXmlRegistry.DeleteValues(id);
                bool bRet = DAOXmlConfigObject.Delete(uid);
                if (bRet)
                {
                    DAOThinClient.UpdateHasConfig(uid, false);
                }
                return bRet;
            }
            return false;
        }

        /// <summary>
        /// An unknown uid is logged as a warning and answered with null rather than an empty list.
        /// </summary>
        public List<string> XMLConfig_EnumerateRegKeys(string uid)
        {
            if (uid.IsEmpty())
            {
                throw new ArgumentException(@"Specfied client ID is null or empty.", @"clientId");
            }
            int id = DAOXmlConfigObject.FindConfigObjectId(uid);
            if (id > 0)
            {
                return DAOXmlRegistry.EnumerateValues(id);
            }
            ServerLog.LogWarning(@"Could not find configuration UID, {0}.", uid);
            return null;
        }

        /// <summary>
        /// Both uid and keyPath must be non-empty. An unknown uid gives null after a warning.
        /// </summary>
        public XmlConfigRegKey XMLConfig_GetRegKey(string uid, string keyPath)
        {
            if (uid.IsEmpty())
            {
                throw new ArgumentException(@"Specfied client ID is null or empty.", @"clientId");
            }
            if (keyPath.IsEmpty())
            {
                throw new ArgumentException(@"Specfied key path is null or empty.", @"keyPath");
            }
            int id = DAOXmlConfigObject.FindConfigObjectId(uid);
            if (id > 0)
            {
                return DAOXmlRegistry.GetXmlRegValue(id, keyPath);
            }
            ServerLog.LogWarning(@"Could not find configuration UID, {0}.", uid);
            return null;
        }

        /// <summary>
        /// Sets the key's KeyId to the object's ID, calls UpdateMd5, stores the key, then stamps
        /// the modifier. A null regKey throws ArgumentNullException, and an unknown uid logs a
        /// warning and returns false.
        /// </summary>
        public bool XMLConfig_SaveRegKey(string uid, XmlConfigRegKey regKey)
        {
            if (uid.IsEmpty())
            {
                throw new ArgumentException(@"Specfied client ID is null or empty.", @"clientId");
            }
            if (regKey == null)
            {
                throw new ArgumentNullException(@"regKey");
            }
            if (regKey != null)
            {
                int id = DAOXmlConfigObject.FindConfigObjectId(uid);
                if (id > 0)
                {
                    regKey.KeyId = id;
                    regKey.UpdateMd5();
                    DAOXmlRegistry.SetValue(regKey);
                    var ownerSid = ServiceSecurityContext.Current?.WindowsIdentity;
                    DAOXmlConfigObject.SetModified(uid, ownerSid?.User?.Value, ownerSid?.Name);
                    return true;
                }
                ServerLog.LogWarning(@"Could not find or create configuration root for UID, {0}.", uid);
            }
            return false;
        }

        /// <summary>
        /// Passes null as GetAllValues' second argument. An unknown uid returns null without
        /// logging.
        /// </summary>
        public List<XmlConfigRegKey> XMLConfig_GetRegKeys(string uid)
        {
            if (uid.IsEmpty())
            {
                throw new ArgumentException(@"Specfied client ID is null or empty.", @"clientId");
            }
            int id = DAOXmlConfigObject.FindConfigObjectId(uid);
            if (id > 0)
            {
                return DAOXmlRegistry.GetAllValues(id, null);
            }

            return null;
        }

        /// <summary>
        /// Unlike XMLConfig_DeleteRegKeys, a null or empty list throws here instead of returning
        /// false. Each key gets the object's ID and UpdateMd5 before SetValue, and the modified
        /// stamp is written once after the loop, not once per key.
        /// </summary>
        public bool XMLConfig_SaveRegKeys(string uid, List<XmlConfigRegKey> regKeys)
        {
            if (uid.IsEmpty())
            {
                throw new ArgumentException(@"Specfied client ID is null or empty.", @"clientId");
            }
            if (regKeys == null || regKeys.Count == 0)
            {
                throw new ArgumentException(@"Specified reg keys list is null or empty.", @"regKeys");
            }
            int id = DAOXmlConfigObject.FindConfigObjectId(uid);
            if (id > 0)
            {
                foreach (var regKey in regKeys)
                {
                    regKey.KeyId = id;
                    regKey.UpdateMd5();
                    DAOXmlRegistry.SetValue(regKey);
                }
                var ownerSid = ServiceSecurityContext.Current?.WindowsIdentity;
                DAOXmlConfigObject.SetModified(uid, ownerSid?.User?.Value, ownerSid?.Name);
                return true;
            }
            ServerLog.LogWarning(@"Could not find configuration UID, {0}.", uid);
            return false;
        }

        /// <summary>
        /// Deletes one key path and then stamps the modifier. An unknown uid returns false without
        /// deleting anything.
        /// </summary>
        public bool XMLConfig_DeleteRegKey(string uid, string keyPath)
        {
            if (uid.IsEmpty())
            {
                throw new ArgumentException(@"Specfied client ID is null or empty.", @"clientId");
            }
            if (keyPath.IsEmpty())
            {
                throw new ArgumentException(@"Specfied key path is null or empty.", @"keyPath");
            }
            int id = DAOXmlConfigObject.FindConfigObjectId(uid);
            if (id > 0)
            {
                DAOXmlRegistry.DeleteValue(id, keyPath);
                var ownerSid = ServiceSecurityContext.Current?.WindowsIdentity;
                DAOXmlConfigObject.SetModified(uid, ownerSid?.User?.Value, ownerSid?.Name);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works on a raw ID, with no uid lookup and no modified stamp. An ID of 0 or less returns
        /// false without any call.
        /// </summary>
        public bool XMLConfig_DeleteRegKeyId(int regKeyId)
        {
            if (regKeyId > 0)
            {
                DAOXmlRegistry.DeleteValues(regKeyId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null or empty keyPaths array returns false before any lookup. Each path is then
        /// deleted in turn, and the stamp is written once at the end.
        /// </summary>
        public bool XMLConfig_DeleteRegKeys(string uid, params string[] keyPaths)
        {
            if (uid.IsEmpty())
            {
                throw new ArgumentException(@"Specfied client ID is null or empty.", @"clientId");
            }
            if (keyPaths == null || keyPaths.Length == 0)
            {
                return false;
            }
            int id = DAOXmlConfigObject.FindConfigObjectId(uid);
            if (id > 0)
            {
                foreach (string keyPath in keyPaths)
                {
                    DAOXmlRegistry.DeleteValue(id, keyPath);
                }
                var ownerSid = ServiceSecurityContext.Current?.WindowsIdentity;
                DAOXmlConfigObject.SetModified(uid, ownerSid?.User?.Value, ownerSid?.Name);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Non-positive IDs are skipped silently, so the method still returns true even when every
        /// ID was skipped. Only a null or empty array gives false.
        /// </summary>
        public bool XMLConfig_DeleteRegKeyIds(params int[] regKeyIds)
        {
            if (regKeyIds == null || regKeyIds.Length == 0)
            {
                return false;
            }
            foreach (var id in regKeyIds)
            {
                if (id > 0)
                {
                    DAOXmlRegistry.DeleteValues(id);
                }
            }
            return true;
        }

        /// <summary>
        /// true is passed as GetXmlConfigGui's second argument.
        /// </summary>
        public bool XmlConfig_RetrieveHtmlGui(string uid)
        {
            return ObderenAgentManager.GetXmlConfigGui(uid, true);
        }

        public List<string> HtmlGui_Enumerate()
        {
            return ObderenAgentManager.EnumerateHtmlGui();
        }

        #endregion

        #region SessionNaming API

        /// <summary>
        /// The naming rule and the digit count nbDigit go to MgrSessionNaming, and its int result
        /// is returned.
        /// </summary>
        public int SN_LeaseSessionIndex(string rule, int nbDigit)
        {
            return MgrSessionNaming.LeaseSessionIndex(rule, nbDigit);
        }

        public void SN_ReleaseSessionIndex(string rule, int index)
        {
            MgrSessionNaming.ReleaseSessionIndex(rule, index);
        }
        #endregion

        #region Sysprep API
        /// <summary>
        /// Sysprep Save and Remove return true whenever XtcSysPrep does not throw. Exists and Get
        /// return XtcSysPrep's own answers.
        /// </summary>
        public string[] Sysprep_EnumerateSettings()
        {
            return XtcSysPrep.Enumerate();
        }

        public bool Sysprep_SettingsExist(string name)
        {
            return XtcSysPrep.Exists(name);
        }

        public string Sysprep_GetSettings(string name)
        {
            return XtcSysPrep.Get(name);
        }

        public bool Sysprep_SaveSettings(string name, string xmlSettings)
        {
            XtcSysPrep.Save(name, xmlSettings);
            return true;
        }

        public bool Sysprep_RemoveSettings(string name)
        {
            XtcSysPrep.Remove(name);
            return true;
        }
        #endregion

        #region WinClientUpdate API

        /// <summary>
        /// Save, Remove and Rename report true once the static Server.TC.WinClientUpdate call
        /// returns. Exists, Export and Import return that class's results.
        /// </summary>
        public bool WinClientUpdate_Exists(string name)
        {
            return Server.TC.WinClientUpdate.Exists(name);
        }

        public List<Common.WinClientUpdate.WinUpdate> WinClientUpdate_GetList()
        {
            return Server.TC.WinClientUpdate.GetList();
        }

        public Common.WinClientUpdate.WinUpdate WinClientUpdate_Get(string name)
        {
            return Server.TC.WinClientUpdate.Get(name);
        }

        public bool WinClientUpdate_Save(Common.WinClientUpdate.WinUpdate update)
        {
            Server.TC.WinClientUpdate.Save(update);
            return true;
        }

        public bool WinClientUpdate_Remove(string name)
        {
            Server.TC.WinClientUpdate.Remove(name);
            return true;
        }

        public bool WinClientUpdate_Rename(Common.WinClientUpdate.WinUpdate update, string newName)
        {
            Server.TC.WinClientUpdate.Rename(update, newName);
               return true;
        }

        public bool WinClientUpdate_Export(string name, string exportFilename)
        {
            return Server.TC.WinClientUpdate.Export(name, exportFilename);
        }

        public bool WinClientUpdate_Import(string importFilename)
        {
            return Server.TC.WinClientUpdate.Import(importFilename);
        }
        #endregion


        #region NX Clients Preconfiguration 

        /// <summary>
        /// Auto-naming settings are stored by MgrThinClient and looked up by MAC. Single add and
        /// remove return its bool result.
        /// </summary>
        public List<AutoNamingSettings> AutoNaming_GetList()
        {
            return MgrThinClient.Instance.GetAutoNamingSettingsList();
        }

        public AutoNamingSettings AutoNaming_Get(string mac)
        {
            return MgrThinClient.Instance.GetAutoNamingSettings(mac);
        }

        public bool AutoNaming_AddSettings(AutoNamingSettings settings)
        {
            return MgrThinClient.Instance.AddAutoNamingSettings(settings);
        }



        public bool AutoNaming_Remove(string mac)
        {
            return MgrThinClient.Instance.RemoveAutoNamingSettings(mac);
        }

        /// <summary>
        /// Every item is attempted even after a failure, because &amp;= does not short-circuit. The
        /// result is true only if all adds succeeded, and true for an empty list; a null list
        /// throws NullReferenceException from foreach. For three items returning true, false, true,
        /// all three are attempted and the method returns false.
        /// </summary>
        public bool AutoNaming_AddRange(List<AutoNamingSettings> list)
         {
    
            bool retValue = true;
            foreach (var item in list)
            {
                retValue &=  MgrThinClient.Instance.AddAutoNamingSettings(item);

            }
            return retValue;
        }



        /// <summary>
        /// Uses the same accumulation as AutoNaming_AddRange, but over plain MAC strings.
        /// </summary>
        public bool AutoNaming_RemoveMacRange(List<string> macList)
        {
            bool retValue = true;
            foreach (var item in macList)
            {
                retValue &= MgrThinClient.Instance.RemoveAutoNamingSettings(item);
            }
            return retValue;
        }

         /// <summary>
         /// Removes each entry by its Mac, so only the MAC of each passed settings object matters.
         /// </summary>
         public bool AutoNaming_RemoveRange(List<AutoNamingSettings> list)
        {
            bool retValue = true;
            foreach (var item in list)
            {
                retValue &= MgrThinClient.Instance.RemoveAutoNamingSettings(item.Mac);
            }
            return retValue;
        }

         /// <summary>
         /// Fills the ref arguments only when LoadDomainSettings succeeds on the shared MgrSettings
         /// instance. On failure they keep the caller's values, and false is returned.
         /// </summary>
         public bool AutoNaming_RetrieveDACredentials(ref string domain, ref string domainOu, ref string username, ref string password)
         {
             MgrSettings settings = MgrSettings.Instance;
             if (settings.LoadDomainSettings())
             {
                 domain = settings.DomainName;
                 domainOu = settings.DomainOu;
                 username = settings.DAUsername;
                 password = settings.DAPassword;
                 return true;
             }
             return false;
         }

         /// <summary>
         /// Writes all four values onto the shared MgrSettings instance first, then returns
         /// SaveDomainSettings' result.
         /// </summary>
         public bool AutoNaming_SaveDACredentials(string domain, string domainOu, string username, string password)
         {
             MgrSettings settings = MgrSettings.Instance;
             settings.DomainName = domain;
             settings.DomainOu = domainOu;    
             settings.DAUsername = username;
             settings.DAPassword = password;
             return settings.SaveDomainSettings();
         }


        #endregion

        #region Console Plugins

        /// <summary>
        /// Gets a list of console plugins authorized the requesting client.
        /// Must be able to handle an empty list when none of the plugins support the client or list specified.
        /// </summary>
        /// <param name="uid">Unique ID of the client within Brimelio.Manager services. Could be a configuration ID, thin client ID or registry XPath ID.</param>
        /// <returns>List of supported plugins or empty list</returns>
        public List<IMgrWebConsolePlugin> ConsolePlugin_EnumeratePlugins(int uid)
        {
            // Keeps only the loaded plugins whose HasClient accepts uid. If none match, the result
            // is an empty list.
            return WebConsolePluginLoader.Instance.Plugins.Where(p => p.HasClient(uid)).ToList();
        }

        public List<string> ConsolePlugin_EnumerateSupportedPlugins(int uid)
        {
            // Applies the same filter as ConsolePlugin_EnumeratePlugins but returns only the
            // plugin names.
            return WebConsolePluginLoader.Instance.Plugins.Where(p => p.HasClient(uid)).Select(p => p.Name).ToList();
        }

        /// <summary>
        /// Gets the console plugin icon as a PNG file converted to a base64 encoded string.
        /// </summary>
        /// <param name="pluginName">Name of plugin.</param>
        /// <param name="type">Which icon to retrieve.</param>
        /// <returns>Base64 encoded string of icon image</returns>
        public string ConsolePlugin_GetIconBase64(string pluginName, MgrConsolePluginIconType type)
        {
            // Looks up the plugin by name through the loader's indexer, renders the requested icon
            // as PNG and returns it as base64 text.
            return WebConsolePluginLoader.Instance[pluginName].GetIcon(type).ToBase64(System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>
        /// Lists the connection types the client supports from the specified plugin.
        /// </summary>
        /// <param name="pluginName">Plugin to query.</param>
        /// <param name="uid">Remote connection ID like client ID.</param>
        /// <returns>Connection list.</returns>
        public List<ClientConnection> ConsolePlugin_EnumerateConnections(string pluginName, int uid)
        {
            return WebConsolePluginLoader.Instance[pluginName].EnumerateConnections(uid);
        }
        
        /// <summary>
        /// Lists the connection types the client supports from all registered plugins.
        /// </summary>
        /// <param name="tcid">Thin client ID.</param>
        /// <returns>Connection list.</returns>
        public List<ClientConnection> ConsolePlugin_EnumerateAllConnections(string tcid)
        {
            // Resolves the thin client to its configuration group first. With no group, the result
            // is an empty list.
            var loader = WebConsolePluginLoader.Instance;
            var allClientConnections = new List<ClientConnection>();
            int uid = MgrGroupConfig.FindTcConfigId(tcid);
            var grp = MgrGroupConfig.GetGroup(uid);
            if (grp != null)
            {
                // Plugins whose HasClient accepts the group ID always contribute. Others are
                // filtered: Xf4 global and export groups skip them. XML groups and
                // Unknown-platform groups keep them only when the plugin's platform name equals,
                // or starts with, the group's platform name, ignoring case. Any other group keeps
                // them. For instance, a plugin platform LinuxX passes a group platform Linux,
                // while Win does not.
                foreach (var plugin in loader.Plugins)
                {
                    if (!plugin.HasClient(uid))
                    {
                        // Ignore matches to non-client configuration groups
                        if (grp.Type == ConfigGroupType.Xf4GlobalGroup ||
                            grp.Type == ConfigGroupType.ExportGroup)
                        {
                            continue;
                        }
                        // XPath clients must have a plugin supporting the PLATFORM
                        if (grp.Type == ConfigGroupType.XmlGroup || grp.Platform == ClientPlatform.Unknown)
                        {
                            if (!plugin.GetPlatformName().Equals(grp.Platform.GetName(), StringComparison.OrdinalIgnoreCase)
                                && !plugin.GetPlatformName().StartsWith(grp.Platform.GetName(), StringComparison.OrdinalIgnoreCase))
                            {
                                // This check prevents multiple listings of unsupported plugins 
                                // (saves effort on the Admin-side for computation of the
                                // available plugins upon successful authentication).
                                continue;
                            }
                        }
                    }
                    // Connections are fetched through the loader's indexer by plugin name and
                    // appended, so one plugin can add several entries.
                    allClientConnections.AddRange(loader[plugin.Name].EnumerateConnections(uid));
                }
            }
            return allClientConnections;
        }

        /// <summary>
        /// Gets the XML string that holds the U/I control definitions for a plugin.
        /// Customized U/I for the interface to the user.
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        public string ConsolePlugin_GetXmlDefinition(string pluginName)
        {
            return WebConsolePluginLoader.Instance[pluginName].GetXmlDefinition();
        }

        /// <summary>
        /// Does the plugin support the specified remote connection ID.
        /// </summary>
        /// <param name="pluginName">Needs valid name and plugin registered with server for discovery</param>
        /// <param name="uid">Remote connection ID</param>
        /// <returns>true if plugin supports the connection ie can perform operations</returns>
        public bool ConsolePlugin_HasClient(string pluginName, int uid)
        {
            return WebConsolePluginLoader.Instance[pluginName].HasClient(uid);
        }

        /// <summary>
        /// Can the specified operation type be performed by the specified plugin.
        /// </summary>
        /// <param name="pluginName">Needs valid name and plugin registered with server for discovery</param>
        /// <param name="uid">Remote connection ID</param>
        /// <param name="op">Enumerated operation type</param>
        /// <returns>true if plugin supports the connection ie can do the operation type</returns>
        public bool ConsolePlugin_CanDo(string pluginName, int uid, MgrConsolePluginOperation op)
        {
            return WebConsolePluginLoader.Instance[pluginName].CanDo(uid, op);
        }

        /// <summary>
        /// Gets a new settings instance from the specified plugin for configuration menus.
        /// </summary>
        /// <param name="pluginName">Signature of the plugin.</param>
        /// <param name="uid">Connection ID (could be ClientID or other convention, part of connection tupel)</param>
        /// <returns>A new settings instance, null if n/a</returns>
        public object ConsolePlugin_GetNewSettings(string pluginName, int uid)
        {
            // Each per-plugin call indexes the loader by pluginName and returns that plugin's
            // result unchanged.
            return WebConsolePluginLoader.Instance[pluginName].GetNewSettings(uid);
        }

        /// <summary>
        /// Gets the named settings from the plugin that have already been saved.
        /// </summary>
        /// <param name="pluginName">Signature of the plugin.</param>
        /// <param name="uid">Connection ID (could be ClientID or other convention, part of connection tupel)</param>
        /// <param name="name">Settings name, part of connection tupel (could be application signature, part of connection tupel).</param>
        /// <returns>Saved settings instance, null if n/a</returns>
        public object ConsolePlugin_GetSettings(string pluginName, int uid, string name)
        {
            return WebConsolePluginLoader.Instance[pluginName].GetSettings(uid, name);
        }

        /// <summary>
        /// Saves the console plugin connection settings to the database for later use via
        /// ConsolePlugin_GetSettings(...) or ConsolePlugin_GetNewSettings(...).
        /// </summary>
        /// <param name="pluginName">Signature of the plugin.</param>
        /// <param name="uid">Connection ID (could be ClientID or other convention, part of connection tupel)</param>
        /// <param name="settings">Settings instance for connection</param>
        public void ConsolePlugin_SaveSettings(string pluginName, int uid, object settings)
        {
            // The settings object is passed to the plugin unchanged along with uid.
            WebConsolePluginLoader.Instance[pluginName].SaveSettings(uid, settings);
        }


        /// <summary>
        /// Deletes the named settings from the plugin.
        /// </summary>
        /// <param name="pluginName">Signature of the plugin.</param>
        /// <param name="name">Connection ID (could be ClientID or other convention, part of connection tupel)</param>
        public void ConsolePlugin_DeleteSettings(string pluginName, int uid, string name)
        {
            // Calls the plugin's Delete with uid and name.
            WebConsolePluginLoader.Instance[pluginName].Delete(uid, name);
        }

        /// <summary>
        /// Copies saved settings from one Client ID to another.
        /// </summary>
        /// <param name="pluginName">Signature of plugin.</param>
        /// <param name="srcid">Source connection ID, part of connection tupel</param>
        /// <param name="name">Settings name, part of connection tupel (could be application signature, part of connection tupel)</param>
        /// <param name="dstid">Destination connection ID, part of connection tupel</param>
        public void ConsolePlugin_CopySettings(string pluginName, int srcid, string name, int dstid)
        {
            // Copy receives the source ID, the settings name and the destination ID, in that
            // order.
            WebConsolePluginLoader.Instance[pluginName].Copy(srcid, name, dstid);
        }

        /// <summary>
        /// Checks whether named settings exist for the plugin.
        /// </summary>
        /// <param name="pluginName">Signature of the plugin.</param>
        /// <param name="name">Connection ID (could be ClientID or other convention, part of connection tupel)</param>
        public bool ConsolePlugin_ExistsSettings(string pluginName, int uid, string name)
        {
            return WebConsolePluginLoader.Instance[pluginName].Exists(uid, name);
        }

        #endregion

        #region NoVNC

        public string NoVnc_GetAuthCookie(string tcId)
        {
            // The cookie is produced by Toolkit.ConnectionHash.CreateCookie from the thin client
            // ID alone.
            return Toolkit.ConnectionHash.CreateCookie(tcId);
        }
        #endregion

        #region Access Control

        public AccessControlSettings AccessControl_GetSettings()
        {
            // Reads such as GetSettings go straight to DAOAccessControl and leave the principal
            // store untouched.
            return Server.Data.DAOAccessControl.GetSettings();
        }

        /// <summary>
        /// Each write in this region saves through DAOAccessControl and then calls
        /// TzPermissionsPrincipalStore.Clear, so the principal store is emptied after every change.
        /// Each returns true once the save returns.
        /// </summary>
        public bool AccessControl_SaveSettings(AccessControlSettings settings)
        {
            Server.Data.DAOAccessControl.InsertOrUpdateSettings(settings);
            TzPermissionsPrincipalStore.Clear();
            return true;
        }

        public bool AccessControl_RoleExists(string sidString)
        {
            // The SID string is wrapped in a TzSecurityId and passed to RoleExists as a
            // one-element array.
            var sid = new TzSecurityId(sidString);
            return Server.Data.DAOAccessControl.RoleExists(new[] { sid });
        }

        public AccessRole AccessControl_GetRole(string sidString)
        {
            return Server.Data.DAOAccessControl.GetRole(sidString);
        }

        public List<AccessRole> AccessControl_GetRoles()
        {
            return Server.Data.DAOAccessControl.GetAllRoles();
        }

        /// <summary>
        /// groupId and fullHierarchy default to 0 and false when the caller omits them.
        /// </summary>
        public List<PrivilegeGroup> AccessControl_GetPrivilegeGroups(int groupId = 0, bool fullHierarchy = false)
        {
            return Server.Data.DAOAccessControl.GetAllPrivilegeGroups(groupId, fullHierarchy);
        }

        /// <summary>
        /// getParentIfNone is passed through and defaults to false.
        /// </summary>
        public PrivilegeGroup AccessControl_GetPrivilegeGroup(string sidString, int groupId = 0, bool getParentIfNone = false)
        {
            return Server.Data.DAOAccessControl.GetPrivilegeGroup(sidString, groupId, getParentIfNone);
        }

        /// <summary>
        /// Passes the group ID and every given SID string to DeletePrivilegeGroup in one call.
        /// </summary>
        public bool AccessControl_DeletePrivilegeGroup(int groupId, params string[] sidStrings)
        {
            Server.Data.DAOAccessControl.DeletePrivilegeGroup(groupId, sidStrings);
            TzPermissionsPrincipalStore.Clear();
            return true;
        }

        public bool AccessControl_InsertOrUpdatePrivileges(params PrivilegeGroup[] privGroups)
        {
            Server.Data.DAOAccessControl.InsertOrUpdatePrivileges(privGroups);
            TzPermissionsPrincipalStore.Clear();
            return true;
        }

        public bool AccessControl_AddOrUpdateRole(params AccessRole[] roles)
        {
            Server.Data.DAOAccessControl.InsertOrUpdateRole(roles);
            TzPermissionsPrincipalStore.Clear();
            return true;
        }

        public bool AccessControl_DeleteRole(params AccessRole[] roles)
        {
            Server.Data.DAOAccessControl.DeleteRole(roles);
            TzPermissionsPrincipalStore.Clear();
            return true;
        }

        /// <summary>
        /// The argument order flips between calls: PrivilegeSetExists takes groupId first, while
        /// GetPrivilegeList below takes the SID string first.
        /// </summary>
        public bool AccessControl_PrivilegeSetExists(string sidString, int groupId = 0)
        {
            return Server.Data.DAOAccessControl.PrivilegeSetExists(groupId, sidString);
        }

        public PrivilegeList AccessControl_GetPrivilegeSet(string sidString, int groupId = 0)
        {
            return Server.Data.DAOAccessControl.GetPrivilegeList(sidString, groupId);
        }

        public List<PrivilegeList> AccessControl_GetPrivilegeSets()
        {
            return Server.Data.DAOAccessControl.GetAllPrivilegeLists();
        }

        /// <summary>
        /// Privilege sets and privilege groups are both saved through overloads named
        /// InsertOrUpdatePrivileges.
        /// </summary>
        public bool AccessControl_AddOrUpdatePrivilegeSet(params PrivilegeList[] privSets)
        {
            Server.Data.DAOAccessControl.InsertOrUpdatePrivileges(privSets);
            TzPermissionsPrincipalStore.Clear();
            return true;
        }

        public bool AccessControl_DeletePrivilegeSet(params PrivilegeList[] privSets)
        {
            Server.Data.DAOAccessControl.DeletePrivilegeSets(privSets);
            TzPermissionsPrincipalStore.Clear();
            return true;
        }

        public List<AclAuditLogEntry> AccessControl_GetAuditLog()
        {
            return Server.Data.DAOAccessControl.GetAclAuditLog();
        }
        #endregion

        #region Authorization Codes API

        /// <summary>
        /// Authorization codes are wrapped in AuthorizationCode objects before reaching
        /// DAOCCAuthCode.
        /// </summary>
        public List<AuthorizationCode> CCA_GetList()
        {
            return DAOCCAuthCode.GetList();
        }

        public bool CCA_Add(string code, string description)
        {
            return DAOCCAuthCode.Insert(new AuthorizationCode(code, description));
        }

        public bool CCA_Update(string oldcode, string code, string description)
        {
            // The old entry is described only by its code, with an empty description, while the
            // replacement carries both code and description.
            var old = new AuthorizationCode(oldcode, string.Empty);
            var updt = new AuthorizationCode(code, description);
            return DAOCCAuthCode.Update(old, updt);
        }

        public bool CCA_Delete(string code)
        {
            // Deletion likewise builds an AuthorizationCode that carries only the code.
            return DAOCCAuthCode.Delete(new AuthorizationCode(code, String.Empty));
        }
       
        public bool CCA_ClearAll()
        {
            return DAOCCAuthCode.DeleteAll();
        }

      public bool CC_NotifyCC()
        {
          // Sends the request named authorizationtablerefresh, with null parameters, through
          // SendJsonRpcRequestToAll and returns whether that call reported success.
          if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("authorizationtablerefresh", null))
              return true;

          return false;
        }
        #endregion

        #region GetSWAT API
        public string GetSwat()
        {
            // Returns WsRelayCode from MgrSettings in its string form.
            return MgrSettings.Instance.WsRelayCode.ToString();
        }
        #endregion

        #region BIOS API
        /// <summary>
        /// BIOS calls go to the static BiosManager; both install paths below pass overwriteExisting
        /// set to true.
        /// </summary>
        public List<BiosInfo> Bios_EnumInstalled()
        {
            return BiosManager.EnumInstalled();
        }

        public bool Bios_IsCompatibleWith(string biosName, string model)
        {
            return BiosManager.IsCompatibleWith(biosName, model);
        }

        public bool Bios_IsInstalled(string biosName)
        {
            return BiosManager.IsInstalled(biosName);
        }

        public bool Bios_Install(string biosPackageName)
        {
            return BiosManager.InstallBios(biosPackageName, overwriteExisting: true);
        }

        public bool Bios_InstallFromUnc(string biosUncPath, string fullUsername, string password)
        {
            return BiosManager.InstallBiosFromUnc(biosUncPath, fullUsername, password, overwriteExisting: true);
        }

        public bool Bios_Remove(string biosName)
        {
            return BiosManager.RemoveBios(biosName);
        }

        public bool Bios_Flash(string id, string biosName)
        {
            // Flash takes the thin client ID and the BIOS name and returns BiosManager's answer.
            return BiosManager.FlashBios(id, biosName);
        }

        #endregion
    }
    #endregion
}
