/*
 * Defines the request-reply WCF service contract through which a console talks to the manager
 * server. It covers session and token checks, access-control queries, file-share and recovery
 * actions, thin-client and group inventory, queued client operations, configuration templates, a
 * keyed registry store, and firmware and BIOS packages. The interface holds no logic: the hosting
 * service implements every operation, and callers reach it through a channel or proxy built from
 * this contract. Operations are grouped by a name prefix per area, and most address their targets
 * by plain keys. Recovery uses a MAC string, thin clients a string id, and groups, registry keys
 * and queued operations an int id. Every operation uses the default IsOneWay or sets it to false,
 * so every call, void ones included, waits for the server's reply.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Security.Cryptography;
using Microsoft.Win32;
using Brimelio.Manager.Common;
using WinClientUpdate = Brimelio.Manager.Common.WinClientUpdate;
using Brimelio.Manager.Console;
using Brimelio.Manager.Remoting.AccessControl;

namespace Brimelio.Manager.Remoting {
	/// <summary>
	/// SessionMode.Allowed lets the binding decide: with a session-capable binding, calls over one
	/// channel share a session, and without one each call stands alone, so state kept per caller
	/// between calls exists only when the binding provides it. The Namespace value becomes part of
	/// the XML names of every message, so changing it changes the wire contract and breaks clients
	/// built against the old one.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Allowed, Namespace = "http://vendor.example/Brimelio.Manager.Remoting")]
	public interface IRemotePcServer {
		/// <summary>
		/// Returns true if the authorization token matches the one returned by GetToken().
		/// </summary>
		/// <param name="token"></param>
		/// <returns></returns>
		[OperationContract]
		bool CheckToken(string token);

		/// <summary>
		/// Return the notification mailbox URL of the calling client's instance or null if no callback is available.
		/// </summary>
		[OperationContract]
		string GetNotificationMailBox();

		/// <summary>
		/// Revoke client's authorization.
		/// </summary>
		[OperationContract]
		bool LogOff();

		#region Access Control

		/// <summary>
		/// Returns the list of UI elements the authenticated user is authorized to access.
		/// If no group is specified (or 0), the global privileges are applied, otherwise the privileges applied to the specified group are returned.
		/// If an authorized UI element doesn't have a parent (or not authorized), it is returned as the value of its direct parent.
		/// </summary>
		/// <param name="groupId">The group id associated with the privileges to retrieve</param>
		[OperationContract(IsOneWay = false)]
		List<UiElementName> GetAuthorizedUiElements(int groupId = 0);

		/// <summary>
		/// Returns the list of UI element names the authenticated user is authorized to access.
		/// If no group is specified (or 0), the global privileges are applied, otherwise the privileges applied to the specified group are returned
		/// If an authorized UI element doesn't have a parent (or not authorized), it is returned as the value of its direct parent.
		/// </summary>
		/// <param name="groupId">The group id associated with the privileges to retrieve</param>
		[OperationContract(IsOneWay = false)]
		List<string> GetAuthorizedUiElementNames(int groupId = 0);

		/// <summary>
		/// Returns the list of UI elements the authenticated user is unauthorized to access.
		/// If a UI element is inaccessible because its parent is unauthorized, it will be returned instead of the UI element.
		/// </summary>
		/// <param name="groupId">The group id associated with the privileges to retrieve</param>
		[OperationContract(IsOneWay = false)]
		List<UiElementName> GetUnauthorizedUiElements(int groupId = 0);

		/// <summary>
		/// Returns the list of UI element names the authenticated user is unauthorized to access.
		/// If a UI element is inaccessible because its parent is unauthorized, it will be returned instead of the UI element.
		/// </summary>
		/// <param name="groupId">The group id associated with the privileges to retrieve</param>
		[OperationContract(IsOneWay = false)]
		List<string> GetUnauthorizedUiElementNames(int groupId = 0);

		/// <summary>
		/// Follows the same groupId convention as its neighbors. The default of 0, here and on the
		/// other optional parameters in this contract, is a C# feature that the compiler fills in
		/// at each call site. It is not carried in the service metadata, so callers using a proxy
		/// generated from that metadata pass the value themselves.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool HasAccess(int groupId = 0);

		/// <summary>
		/// Returns true if the authenticated user has the specified privilege.
		/// If no group is specified (or 0), the global privileges are applied, otherwise the privileges applied to the specified group are returned
		/// </summary>
		/// <param name="privilege">The privilege to check</param>
		/// <param name="groupId">The group id associated with the privileges to retrieve</param>
		[OperationContract(IsOneWay = false)]
		bool HasPrivilege(Privilege privilege, int groupId = 0);

		/// <summary>
		/// Returns true if the authenticated user has all the specified privileges.
		/// If no group is specified (or 0), the global privileges are applied, otherwise the privileges applied to the specified group are returned
		/// </summary>
		/// <param name="privileges">The privileges to check</param>
		/// <param name="groupId">The group id associated with the privileges to retrieve</param>
		[OperationContract(IsOneWay = false)]
		bool HasPrivileges(int groupId = 0, params Privilege[] privileges);
		#endregion

		#region remoting op
		/// <summary>
		/// There are two version queries with different shapes, one returning a System.Version and
		/// the other a bare int; nothing in the contract ties one value to the other.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		Version GetRemotingVersion();

		[OperationContract(IsOneWay = false)]
		int Remoting_GetVersion();

		/// <summary>
		/// Looks up a single string value by property name. The contract fixes no set of names, so
		/// which names yield a value, and what an unknown name returns, is left to the implementing
		/// service.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		string Remoting_GetServiceProperty(string name);
		#endregion

		#region Console operations
		/// <summary>
		/// Console_Register and Console_Unregister take the same kind of Uri, so an unregister call
		/// names a console the same way its register call did; each reports its outcome only as a
		/// bool.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool Console_Register(Uri uri);

		[OperationContract(IsOneWay = false)]
		bool Console_Unregister(Uri uri);
		#endregion

		#region share info

		/// <summary>
		/// Describes the file share the server exposes. Its location comes back in two string
		/// forms, one from Share_GetUncPath and one from Share_GetIpUncPath.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool Share_Exists();

		[OperationContract(IsOneWay = false)]
		string Share_GetUncPath();

		[OperationContract(IsOneWay = false)]
		string Share_GetIpUncPath();

		[OperationContract(IsOneWay = false)]
		string Share_GetUsername();

		/// <summary>
		/// The share password, like the username above it, travels back as a plain string inside
		/// the reply message; any protection it has on the wire comes from the binding's security
		/// settings.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		string Share_GetPassword();

		[OperationContract(IsOneWay = false)]
		DirectoryInfo Share_GetImageStoreInfo();

		/// <summary>
		/// Tests a UNC share with credentials the caller supplies. The account is passed whole as
		/// fullUsername, the same parameter name that Firmware_InstallFromUnc and
		/// Bios_InstallFromUnc use.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool Share_CanConnectRemoteShare(string uncPath, string fullUsername, string password);
		#endregion

		#region share fs op

		[OperationContract(IsOneWay = false)]
		DirectoryInfo Share_GetDirectoryInfo(string fullPath);

		[OperationContract(IsOneWay = false)]
		RemoteFileSystemInfo[] Share_GetFileSystemInfos(string fullPath);

		/// <summary>
		/// SearchOption is the System.IO enum. TopDirectoryOnly limits the search to
		/// directoryFullPath itself, while AllDirectories also walks every subdirectory, so for
		/// deep trees the whole result array has to fit in one reply.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		RemoteFileSystemInfo[] Share_SearchFileSystemInfos(string directoryFullPath, string searchPattern, System.IO.SearchOption searchOption);

		/// <summary>
		/// Takes the same search inputs as Share_SearchFileSystemInfos, but each match comes back
		/// as a SerializableFileVersionInfo instead of a RemoteFileSystemInfo.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		SerializableFileVersionInfo[] Share_GetFileVersionInfos(string directoryFullPath, string searchPattern, System.IO.SearchOption searchOption);

		[OperationContract(IsOneWay = false)]
		bool Share_DirectoryExists(string fullPath);

		[OperationContract(IsOneWay = false)]
		DirectoryInfo Share_CreateDirectory(string fullPath);

		[OperationContract(IsOneWay = false)]
		bool Share_FileExists(string fullPath);

		/// <summary>
		/// Sends one block of file data per call. mode is System.IO.FileMode, so by that enum
		/// Create replaces an existing file and Append writes at its end. count travels beside
		/// buffer, so the array can be longer than the data the call concerns.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		int Share_UploadFileBlock(string destinationPath, System.IO.FileMode mode, byte[] buffer, int count);

		/// <summary>
		/// Unlike the other share file operations, which take a fullPath, this one takes a subPath.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool Share_DeletePath(string subPath);
		#endregion

		#region recovery op
		/// <summary>
		/// Each recovery operation that targets a single machine takes a MAC address string as its
		/// key. That covers lookups, PXE switches, wake-on-LAN, backup, firmware deployment,
		/// shutdown and CGI calls.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		List<string> Recovery_GetAddressList();

		[OperationContract(IsOneWay = false)]
		List<string> Recovery_GetMacHistory();

		[OperationContract(IsOneWay = false)]
		void Recovery_Add(string mac);

		[OperationContract(IsOneWay = false)]
		void Recovery_Remove(string mac);

		/// <summary>
		/// The PXE setting can be changed in two ways: Recovery_TogglePXE with only a MAC, or
		/// Recovery_EnablePXE with an explicit bEnable value.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		void Recovery_TogglePXE(string mac);

		[OperationContract(IsOneWay = false)]
		void Recovery_EnablePXE(string mac, bool bEnable);

		[OperationContract(IsOneWay = false)]
		void Recovery_WakeOnLAN(string mac);

		[OperationContract(IsOneWay = false)]
		void Recovery_WakeOnLANWithIp(string mac, string ip);

		[OperationContract(IsOneWay = false)]
		bool Recovery_CanRecover();

		/// <summary>
		/// Like every void operation here, this call is request-reply rather than one-way. The
		/// caller waits until the server has finished and gets a fault back if the server throws.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		void Recovery_Clear();

		[OperationContract(IsOneWay = false)]
		int Recovery_UpdateCount();

		[OperationContract(IsOneWay = false)]
		RecoveryClient Recovery_Get(string mac);

		[OperationContract(IsOneWay = false)]
		List<RecoveryClient> Recovery_GetClientList();

		[OperationContract(IsOneWay = false)]
		List<RecoveryClient> Recovery_RefreshClientList();

		[OperationContract(IsOneWay = false)]
		RecoveryClient Recovery_RefreshClient(string mac);

		[OperationContract(IsOneWay = false)]
		bool Recovery_IsAlive(string mac);

		[OperationContract(IsOneWay = false)]
		bool Recovery_IsBusy(string mac);

		/// <summary>
		/// Three independent flags, bCloning, bRestore and bCompressed, shape the job, and path is
		/// passed as given. The bool reply is the only result the call returns.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool Recovery_Backup(string mac, bool bCloning, bool bRestore, bool bCompressed, string path);

		/// <summary>
		/// Takes the same arguments as Recovery_Backup plus a username and password. WCF builds
		/// each operation's action from its method name, so two operations cannot share a name even
		/// with different parameters. That is why variants such as this one,
		/// Recovery_WakeOnLANWithIp or ThinClient_RefreshClients carry distinct names.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool Recovery_BackupWithCreds(string mac, bool bCloning, bool bRestore, bool bCompressed, string path, string username, string password);

		[OperationContract(IsOneWay = false)]
		string Recovery_GetLog(string mac);

		/// <summary>
		/// pollForStatus defaults to false only for C# callers. fwName is a firmware name of the
		/// same kind the Firmware_* operations take.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool Recovery_DeployFirmwarePackage(string mac, string fwName, bool pollForStatus = false);

		[OperationContract(IsOneWay = false)]
		bool Recovery_CancelTask(string mac);

		[OperationContract(IsOneWay = false)]
		void Recovery_Shutdown(string mac, bool reboot);

		[OperationContract(IsOneWay = false)]
		string Recovery_ExecCGI(string mac, string path);
		#endregion

		#region client fs op
		/// <summary>
		/// Thin clients are keyed by a string id. ThinClient_GetGroupMember takes that id together
		/// with an int group id.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		ThinClient ThinClient_Get(string id);

		[OperationContract(IsOneWay = false)]
		ThinClient ThinClient_GetGroupMember(string id, int grpid);

		[OperationContract(IsOneWay = false)]
		string ThinClient_GetActiveUser(string id);

		/// <summary>
		/// Get the number of thin clients.
		/// </summary>
		/// <returns>Returns the number of thin client.</returns>
		[OperationContract(IsOneWay = false)]
		int ThinClient_Count();

		[OperationContract(IsOneWay = false)]
		List<string> ThinClient_GetAllIdList();

		[OperationContract(IsOneWay = false)]
		List<string> ThinClient_GetRootIdList();

		[OperationContract(IsOneWay = false)]
		List<string> ThinClient_GetGroupIdList(int grpid);

		/// <summary>
		/// criteria is a string handed to the server unchanged by the contract, the same parameter
		/// that ThinClient_GetClientListWhere and ThinClientGroup_GetWithClientListWhere take; its
		/// syntax is not defined here.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		List<string> ThinClient_GetIdListWhere(string criteria);

		[OperationContract(IsOneWay = false)]
		List<ThinClient> ThinClient_GetRootClientList();

		[OperationContract(IsOneWay = false)]
		List<ThinClient> ThinClient_GetGroupClientList(int grpid);

		[OperationContract(IsOneWay = false)]
		List<ThinClient> ThinClient_GetClientListWhere(string criteria);

		/// <summary>
		/// Returns a value tuple. The element names items, totalCount, filteredCount and hasMore
		/// exist only in C# source, and the values serialize through the tuple's Item1 to Item4
		/// fields, so reordering them changes the contract. page and pageSize select the slice,
		/// while the nullable filters and the sort and search strings default to null only at C#
		/// call sites.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		(List<ThinClient> items, int totalCount, int filteredCount, bool hasMore) ThinClient_GetGroupClientListPaginated(int grpid, int page, int pageSize, 
			int? platformFilter = null, int? agentFilter = null, 
			string sortBy = null, string sortDirection = null, string searchString = null);

		/// <summary>
		/// Has the same result shape as ThinClient_GetGroupClientListPaginated. Here searchString
		/// is a required second argument rather than an optional last one, and sortBy and
		/// sortDirection come after the filters.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		(List<ThinClient> items, int totalCount, int filteredCount, bool hasMore) ThinClient_GetGroupClientListPaginatedWithSearch(int grpid, string searchString, int page, int pageSize, 
			int? platformFilter = null, int? agentFilter = null, string sortBy = null, string sortDirection = null);

		/// <summary>
		/// Both IP list operations return addresses as plain strings, one for every client and one
		/// for a single group id.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		List<string> ThinClient_GetAllIpList();

		[OperationContract(IsOneWay = false)]
		List<string> ThinClient_GetIpList(int grpid);

		[OperationContract(IsOneWay = false)]
		void ThinClient_Delete(string id);

		[OperationContract(IsOneWay = false)]
		void ThinClient_AddLogicalClient(string id, int grpid);

		[OperationContract(IsOneWay = false)]
		void ThinClient_DeleteFromGroup(string id, int grpid);

		[OperationContract(IsOneWay = false)]
		void ThinClient_Move(string id, int grpid, int ngrpid);

		[OperationContract(IsOneWay = false)]
		void ThinClient_UpdateEntry(ThinClient tc);

		[OperationContract(IsOneWay = false)]
		void ThinClient_Discovery();

		/// <summary>
		/// Refresh and reregister each come in two forms. ThinClient_Refresh and
		/// ThinClient_Reregister take IP address strings, while the Clients variants take client
		/// ids, so a caller holding ids uses the latter.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		void ThinClient_Refresh(List<string> ipList);

		[OperationContract(IsOneWay = false)]
		void ThinClient_RefreshClients(List<string> idList);

		[OperationContract(IsOneWay = false)]
		void ThinClient_Reregister(List<string> ipList);

		[OperationContract(IsOneWay = false)]
		void ThinClient_ReregisterClients(List<string> idList);
		/// <summary>
		/// Get the update count.
		/// </summary>
		/// <returns>Returns an integer to feed the caller with the number of changes since the last channel freshness.
		/// The caller can then cache the info returned by the server to minimize the amount of network traffic
		/// if the clients haven't been updated.</returns>
		[OperationContract(IsOneWay = false)]
		int ThinClient_UpdateCount();

		[OperationContract(IsOneWay = false)]
		void ThinClient_Clear();

		[OperationContract(IsOneWay = false)]
		void ThinClient_RegisterXpHost(string ipAddress);

		/// <summary>
		/// timeout is a plain int whose unit the contract does not state. Because the call is
		/// request-reply, the caller stays blocked until the server answers, so the client
		/// binding's send timeout has to exceed the wait requested here, or the client gives up
		/// first.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool ThinClient_WaitForOffline(string id, int timeout);

		[OperationContract(IsOneWay = false)]
		bool ThinClient_WaitForOnline(string id, int timeout);

		/// <summary>
		/// Returns the endpoint for a client id as one string, as ThinClient_GetRdpEndPoint does
		/// for RDP; the format is not fixed by the contract.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		string ThinClient_GetVncEndPoint(string tcid);

		[OperationContract(IsOneWay = false)]
		string ThinClient_GetRdpEndPoint(string tcid);
		#endregion

		#region ip address channel
		/// <summary>
		/// Removes an address given as a string; the reply carries no result, only completion or a
		/// fault.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		void IpAddress_Remove(string ipAddress);
		#endregion

		#region xta op
		[OperationContract(IsOneWay = false)]
		string Xta_GetLatestVersion();

		[OperationContract(IsOneWay = false)]
		List<string> Xta_EnumeratePackages();

		[OperationContract(IsOneWay = false)]
		List<SerializableFileVersionInfo> Xta_EnumeratePackageVersions();
		#endregion

		#region win op
		[OperationContract(IsOneWay = false)]
		string Win_RetrieveAdminPassword(string id);

		/// <summary>
		/// The ref parameters make this an in-and-out call. WCF sends their current values with the
		/// request and copies the server's values back into the caller's variables when the reply
		/// arrives. The caller therefore reads the enabled flag, force flag, domain, username and
		/// password from them, separately from the bool reply.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool Win_GetAutoLogonInfo(
			string id, ref bool bEnabled,
			ref bool bForceAuto,
			ref string domain,
			ref string username,
			ref string password
		);

		/// <summary>
		/// Setter counterpart of Win_GetAutoLogonInfo. The same fields are passed by value, so
		/// nothing flows back except the bool.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool Win_SetAutoLogonInfo(
			string id,
			bool bEnable,
			bool bForceAuto,
			string domain,
			string username,
			string password
		);

		[OperationContract(IsOneWay = false)]
		bool Win_IsVncPromptEnabled(string id);

		[OperationContract(IsOneWay = false)]
		bool Win_EnableVncPrompt(string id, bool bEnable);

		[OperationContract(IsOneWay = false)]
		bool Win_IsPxeRelayEnabled(string id);

		[OperationContract(IsOneWay = false)]
		bool Win_EnablePxeRelay(string id, bool bEnable);

		[OperationContract(IsOneWay = false)]
		WtsProcessInfo[] Win_EnumProcesses(string id);

		[OperationContract(IsOneWay = false)]
		bool Win_KillProcess(string id, int pid);
		#endregion

		#region fw op
		/// <summary>
		/// The firmware operations pair a listing, compatibility and presence checks, installs from
		/// a name or a UNC path, removal, and a per-client upgrade keyed by the thin-client id
		/// string.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		List<FirmwareInfo> Firmware_EnumInstalled();

		[OperationContract(IsOneWay = false)]
		bool Firmware_IsCompatibleWith(string fwName, string model, Version version);

		[OperationContract(IsOneWay = false)]
		bool Firmware_IsInstalled(string fwName);

		[OperationContract(IsOneWay = false)]
		bool Firmware_IsDFWCompatible(string fwName);

		[OperationContract(IsOneWay = false)]
		bool Firmware_Install(string fwName);

		[OperationContract(IsOneWay = false)]
		bool Firmware_InstallFromUnc(string fwUncPath, string fullUsername, string password);

		[OperationContract(IsOneWay = false)]
		bool Firmware_Remove(string fwName);

		[OperationContract(IsOneWay = false)]
		bool Firmware_Upgrade(string id, string fwName);

		[OperationContract(IsOneWay = false)]
		List<ThinClient> Firmware_FindHosts(string id, string fwName);
		#endregion

		#region thinclient group fs op
		[OperationContract(IsOneWay = false)]
		int ThinClientGroup_GetRootGroupId();

		[OperationContract(IsOneWay = false)]
		ThinClientGroup ThinClientGroup_GetRootGroup();

		[OperationContract(IsOneWay = false)]
		ThinClientGroup ThinClientGroup_Get(int grpid);

		/// <summary>
		/// pid can narrow the search; its C# default is -1, unlike the 0 defaults used for group
		/// ids in the access-control operations.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		int ThinClientGroup_FindId(string groupName, int pid = -1);

		[OperationContract(IsOneWay = false)]
		string ThinClientGroup_GetNamePath(int grpid);

		/// <summary>
		/// Get the client list associated with this group(and child groups).
		/// </summary>
		/// <param name="grpid"></param>
		[OperationContract(IsOneWay = false)]
		ThinClientGroup ThinClientGroup_GetWithClientList(int grpid);

		/// <summary>
		/// Retrieve all groups containing ThinClient objects satisfying the criteria of the supplied filter.
		/// </summary>
		/// <param name="criteria">The filter used to determine groups to include.</param>
		/// <returns>All groups that contain ThinClient objects satisfying the filter.</returns>
		[OperationContract(IsOneWay = false)]
		ThinClientGroup ThinClientGroup_GetWithClientListWhere(string criteria);

		[OperationContract(IsOneWay = false)]
		void ThinClientGroup_Refresh(int grpid);

		[OperationContract(IsOneWay = false)]
		void ThinClientGroup_Reregister(int grpid);

		[OperationContract(IsOneWay = false)]
		void ThinClientGroup_RebuildAndRefreshAllGroups();

		[OperationContract(IsOneWay = false)]
		void ThinClientGroup_RebuildClientList(int grpid);

		[OperationContract(IsOneWay = false)]
		void ThinClientGroup_RebuildAndRefreshClientList(int grpid);

		/// <summary>
		/// Rebuild and refreshes the client list of the group identified by id.
		/// </summary>
		/// <param name="grpid"></param>
		[OperationContract(IsOneWay = false)]
		ThinClientGroup ThinClientGroup_RebuildWithClientList(int grpid);

		[OperationContract(IsOneWay = false)]
		int ThinClientGroup_ClientCount(int grpid);

		/// <summary>
		/// A group can be created in two ways: from separate fields here, or from a whole
		/// ThinClientGroup in ThinClientGroup_InsertGroupObject. Both reply with an int, the same
		/// type as the grpid other group operations take.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		int ThinClientGroup_Insert(int pid, ThinClientGroupType type, string name, string desc);

		[OperationContract(IsOneWay = false)]
		int ThinClientGroup_InsertGroupObject(ThinClientGroup grp);

		[OperationContract(IsOneWay = false)]
		void ThinClientGroup_Update(ThinClientGroup grp);

		[OperationContract(IsOneWay = false)]
		void ThinClientGroup_UpdateConfiguredClientList(ThinClientGroup grp);

		[OperationContract(IsOneWay = false)]
		bool ThinClientGroup_IsChild(int g1, int g2);

		[OperationContract(IsOneWay = false)]
		void ThinClientGroup_ChangeParent(int grpid, int npid);

		[OperationContract(IsOneWay = false)]
		void ThinClientGroup_Delete(int grpid);

		/// <summary>
		/// The int reply has the same type as grpid, and dstpid is a second group id passed beside
		/// the source.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		int ThinClientGroup_Duplicate(int grpid, int dstpid);

		[OperationContract(IsOneWay = false)]
		List<int> ThinClientGroup_GetAllIdList();

		[OperationContract(IsOneWay = false)]
		List<string> ThinClientGroup_GetAllNames();

		[OperationContract(IsOneWay = false)]
		List<int> ThinClientGroup_GetIdList(int pid);

		/// <summary>
		/// Returns the groups in a Dictionary keyed by int, the same type as grpid, so each id
		/// appears at most once in the reply.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		Dictionary<int, ThinClientGroup> ThinClientGroup_GetGroups();
		#endregion

		#region rpc op
		/// <summary>
		/// RPC_BeginCall returns an int of the same type that RPC_GetOp, RPC_ClearItems and
		/// RPC_CancelJobs take. RPC_BeginMultiple returns nothing even when it covers many clients,
		/// and RPC_CallAndWait holds the caller until a bool comes back.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		int RPC_BeginCall(string tcid, ThinClientOperationType type, string[] args);

		[OperationContract(IsOneWay = false)]
		void RPC_BeginMultiple(List<string> clientIdList, ThinClientOperationType type, string[] args);

		[OperationContract(IsOneWay = false)]
		bool RPC_CallAndWait(string tcid, ThinClientOperationType type, string[] args);

		[OperationContract(IsOneWay = false)]
		List<int> RPC_GetIdList();

		[OperationContract(IsOneWay = false)]
		List<int> RPC_GetIdListLimit(int count);

		[OperationContract(IsOneWay = false)]
		List<int> RPC_GetIdListWhere(ThinClientOperationType type, ThinClientOperationStatus status);

		[OperationContract(IsOneWay = false)]
		ThinClientOperation RPC_GetOp(int id);

		[OperationContract(IsOneWay = false)]
		List<ThinClientOperation> RPC_GetOpList();

		[OperationContract(IsOneWay = false)]
		List<ThinClientOperation> RPC_GetOpListLimit(int count);

		[OperationContract(IsOneWay = false)]
		List<ThinClientOperation> RPC_GetOpListWhere(ThinClientOperationType type, ThinClientOperationStatus status);

		[OperationContract(IsOneWay = false)]
		void RPC_ClearList(bool bForceAll);

		/// <summary>
		/// params is a C# convenience: a caller can list ids or pass an int[], and either way a
		/// single array goes into the message. A call with no ids sends an empty array.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		void RPC_ClearItems(params int[] idArgs);

		[OperationContract(IsOneWay = false)]
		void RPC_CancelJobs(params int[] idArgs);
		#endregion

		#region Scheduled tasks operation
		[OperationContract(IsOneWay = false)]
		List<ScheduledTask> Task_GetList();

		/// <summary>
		/// Task_Insert replies with an int, the same type as the id Task_Delete takes, while
		/// Task_Update carries the whole ScheduledTask.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		int Task_Insert(ScheduledTask task);

		[OperationContract(IsOneWay = false)]
		void Task_Update(ScheduledTask task);

		[OperationContract(IsOneWay = false)]
		void Task_Delete(int id);
		#endregion

		#region IP range operation
		[OperationContract(IsOneWay = false)]
		List<IpRange> IPRange_GetList();

		[OperationContract(IsOneWay = false)]
		void IPRange_Insert(IpRange range);

		/// <summary>
		/// Takes both the previous and the replacement IpRange, so a caller keeps the range as it
		/// was read in order to pass it as oldRange.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		void IPRange_Update(IpRange oldRange, IpRange newRange);

		[OperationContract(IsOneWay = false)]
		void IPRange_Enable(IpRange range, bool bEnable);

		[OperationContract(IsOneWay = false)]
		void IPRange_Delete(IpRange range);

		[OperationContract(IsOneWay = false)]
		string IPRange_GetBroadcastAddress(string ipAddress);

		/// <summary>
		/// Scans a whole array of ranges in one request-reply call and answers with a single bool
		/// for all of them.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool IPRange_Scan(IpRange[] ranges);
		#endregion

		#region client config group fs op
		[OperationContract(IsOneWay = false)]
		ConfigGroup ConfigGroup_Get(int grpid);

		[OperationContract(IsOneWay = false)]
		string ConfigGroup_GetPath(int grpid);

		/// <summary>
		/// Seven values build a config group, and the int reply has the same type as grpid.
		/// ConfigGroup_UpdateInfo takes a grpid followed by the same six descriptive fields, from
		/// platform to desc.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		int ConfigGroup_Insert(
			int pid,
			ClientPlatform platform,
			ConfigGroupType type,
			string label,
			string name,
			string domain,
			string desc
		);

		[OperationContract(IsOneWay = false)]
		void ConfigGroup_UpdateInfo(
			int grpid,
			ClientPlatform platform,
			ConfigGroupType type,
			string label,
			string name,
			string domain,
			string desc
		);

		[OperationContract(IsOneWay = false)]
		bool ConfigGroup_IsChild(int g1, int g2);

		[OperationContract(IsOneWay = false)]
		bool ConfigGroup_HasChild(int grpid);

		/// <summary>
		/// ConfigGroup_CanMoveGroup takes the same grpid and npid as ConfigGroup_MoveGroup, so a
		/// move can be checked first. They are separate calls, though, and the group tree can
		/// change between them.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool ConfigGroup_CanMoveGroup(int grpid, int npid);

		[OperationContract(IsOneWay = false)]
		void ConfigGroup_MoveGroup(int grpid, int npid);

		[OperationContract(IsOneWay = false)]
		void ConfigGroup_DeleteGroup(int grpid);

		[OperationContract(IsOneWay = false)]
		int ConfigGroup_DuplicateGroup(int grpid, int dstpid);

		[OperationContract(IsOneWay = false)]
		int ConfigGroup_GetParent(int grpid);

		[OperationContract(IsOneWay = false)]
		int ConfigGroup_GetRootId(ConfigGroupType type);

		[OperationContract(IsOneWay = false)]
		int ConfigGroup_ExistingGroup(int pid, ConfigGroupType type, string qname);

		[OperationContract(IsOneWay = false)]
		bool ConfigGroup_DomainUserExists(ConfigGroupType type, string domain, string user);

		[OperationContract(IsOneWay = false)]
		List<int> ConfigGroup_GetIdList(int pid);

		[OperationContract(IsOneWay = false)]
		List<ConfigGroup> ConfigGroup_GetList(int pid);

		[OperationContract(IsOneWay = false)]
		List<string> ConfigGroup_GetDomainList();

		[OperationContract(IsOneWay = false)]
		List<string> ConfigGroup_GetLocalUserList();

		[OperationContract(IsOneWay = false)]
		List<string> ConfigGroup_GetLocalUserListForMachine(string machine);

		[OperationContract(IsOneWay = false)]
		int ConfigGroup_FindGroupId(string id, string computerName, string fqUserName);

		[OperationContract(IsOneWay = false)]
		int ConfigGroup_FindThinClientGroupId(string tcid);

		[OperationContract(IsOneWay = false)]
		int ConfigGroup_FindTemplateId(string tmplName);

		[OperationContract(IsOneWay = false)]
		string ConfigGroup_GetDuplicatedName(int pid, ConfigGroupType type, string initialQName);
		#endregion

		#region registry fs op
		[OperationContract(IsOneWay = false)]
		List<string> Reg_EnumerateSubKeys(int pid);

		[OperationContract(IsOneWay = false)]
		Dictionary<int, string> Reg_GetSubKeyMap(int keyid);

		[OperationContract(IsOneWay = false)]
		int Reg_CreateKey(int pid, string path);

		/// <summary>
		/// Registry keys are handled by int id. Reg_CreateKey, Reg_OpenKey and the two Reg_OpenRoot
		/// operations return one, and the key, subkey and value operations take it back as keyid,
		/// pid or id.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		int Reg_OpenKey(int pid, string path, bool create);

		[OperationContract(IsOneWay = false)]
		void Reg_RenameKey(int id, string newName);

		[OperationContract(IsOneWay = false)]
		void Reg_DeleteKey(int id);

		[OperationContract(IsOneWay = false)]
		void Reg_DeleteSubKey(int pid, string subkeyPath);

		[OperationContract(IsOneWay = false)]
		void Reg_RenameSubKey(int pid, string oldName, string newName);

		[OperationContract(IsOneWay = false)]
		void Reg_DuplicateSubKeys(int idsrc, int iddst, bool overwrite);

		[OperationContract(IsOneWay = false)]
		void Reg_DuplicateSubKeysExcluding(int idsrc, int iddst, bool overwrite, Dictionary<string, List<string>> exclude);

		[OperationContract(IsOneWay = false)]
		RegistryValue Reg_GetValue(int keyid, string name);

		/// <summary>
		/// value is always a string, whatever RegistryValueKind is passed, so data of every kind
		/// has to be put into text form before the call.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		void Reg_SetValue(int keyid, RegistryValueKind type, string name, string value);

		[OperationContract(IsOneWay = false)]
		void Reg_RenameValue(int keyid, string oldName, string newName);

		[OperationContract(IsOneWay = false)]
		void Reg_DeleteValue(int keyid, string name);

		[OperationContract(IsOneWay = false)]
		List<string> Reg_EnumerateValues(int keyid);

		[OperationContract(IsOneWay = false)]
		int Reg_OpenRoot(int uid, bool create);

		[OperationContract(IsOneWay = false)]
		int Reg_OpenRootWithName(string name, bool create);

		/// <summary>
		/// Returns the export as one string, built from prefixKey and the key identified by keyid.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		string Reg_GetExport(string prefixKey, int keyid);
		#endregion

		#region client settings op
		[OperationContract(IsOneWay = false)]
		int ClientCfg_FindExistingRegKey(int uid, string path);

		[OperationContract(IsOneWay = false)]
		Dictionary<int, string> ClientCfg_GetGroupRegMap(int uid, string path);

		[OperationContract(IsOneWay = false)]
		List<ConfigGroup> ClientCfg_EnumAllTemplates();

		[OperationContract(IsOneWay = false)]
		List<ConfigGroup> ClientCfg_EnumTemplates(ClientPlatform platform);

		[OperationContract(IsOneWay = false)]
		List<ConfigGroup> ClientCfg_GetTemplates(List<int> tmpIds);

		[OperationContract(IsOneWay = false)]
		bool ClientCfg_ExportTemplate(string tmplName, string exportName);

		[OperationContract(IsOneWay = false)]
		bool ClientCfg_ImportTemplate(ClientPlatform platform, string importName);

		[OperationContract(IsOneWay = false)]
		bool ClientCfg_CopyTemplate(string sourceName, string destName);

		[OperationContract(IsOneWay = false)]
		bool ClientCfg_RenameTemplate(string oldName, string newName);

		[OperationContract(IsOneWay = false)]
		bool ClientCfg_UpdateTemplateInfo(ConfigGroup template);

		[OperationContract(IsOneWay = false)]
		bool ClientCfg_DeleteTemplate(string tmplName);

		[OperationContract(IsOneWay = false)]
		bool ClientCfg_UpdateTemplateUuid(string tmplName);

		[OperationContract(IsOneWay = false)]
		bool ClientCfg_UpdateConfigUuid(int tmplGrpId);

		[OperationContract(IsOneWay = false)]
		string ClientCfg_GetServerSideConfigPath(string serial);

		/// <summary>
		/// Config files move as whole byte arrays: ClientCfg_GetConfigFile reads them and
		/// ClientCfg_PutConfigFile writes them, both addressed by serial and filename. A whole file
		/// sits in a single message, so its size is bounded by the binding's message size limits.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		byte[] ClientCfg_GetConfigFile(string serial, string filename);

		[OperationContract(IsOneWay = false)]
		bool ClientCfg_PutConfigFile(string serial, string filename, byte[] buffer);

		[OperationContract(IsOneWay = false)]
		bool ClientCfg_AddRemoveConfigFiles(string serial, string archiveSubpath, string sourcePath, List<string> filesToRemove);

		/// <summary>
		/// pathesOrFilters is a params array, so zero or more strings may be listed; listing none
		/// sends an empty array.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		List<string> ClientCfg_GetConfigArchiveFileList(string serial, params string[] pathesOrFilters);
		#endregion

		#region xmlconfig op
		[OperationContract(IsOneWay = false)]
		int XMLConfig_GetConfigObjectId(string uid);

		[OperationContract(IsOneWay = false)]
		XmlConfigObject XMLConfig_GetConfigObject(string uid);

		[OperationContract(IsOneWay = false)]
		XmlConfigObject XMLConfig_FindConfigObject(int objId);

		[OperationContract(IsOneWay = false)]
		List<XmlConfigObject> XMLConfig_GetConfigBindingList(string uid);

		[OperationContract(IsOneWay = false)]
		bool XMLConfig_UpdateConfigObject(XmlConfigObject configObj);

		/// <summary>
		/// uidBindingList is a params array, so a call that lists no uids still sends an empty
		/// array along with uid.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool XMLConfig_UpdateConfigBindingList(string uid, params string[] uidBindingList);

		[OperationContract(IsOneWay = false)]
		Dictionary<string, string> XMLConfig_EnumerateTemplateNames();

		[OperationContract(IsOneWay = false)]
		List<XmlConfigObject> XMLConfig_GetTemplates(params string[] uids);

		[OperationContract(IsOneWay = false)]
		string XMLConfig_CreateTemplate(XmlConfigObject template, params XmlConfigRegKey[] regkeys);

		[OperationContract(IsOneWay = false)]
		bool XMLConfig_TemplateNameExists(string templateName);

		[OperationContract(IsOneWay = false)]
		bool XMLConfig_ExportTemplate(string uid, string exportPath);

		/// <summary>
		/// newTemplateName and newTemplateDescription default to null only at C# call sites. The
		/// same holds for newDescription in XMLConfig_CopyTemplate and XMLConfig_RenameTemplate.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool XMLConfig_ImportTemplate(string importFileName, string newTemplateName = null, string newTemplateDescription = null);

		[OperationContract(IsOneWay = false)]
		bool XMLConfig_CopyTemplate(string uid, string newTemplateName, string newDescription = null);

		[OperationContract(IsOneWay = false)]
		bool XMLConfig_RenameTemplate(string uid, string newTemplateName, string newDescription = null);

		[OperationContract(IsOneWay = false)]
		bool XMLConfig_DeleteConfig(string uid);

		[OperationContract(IsOneWay = false)]
		List<string> XMLConfig_EnumerateRegKeys(string uid);

		[OperationContract(IsOneWay = false)]
		XmlConfigRegKey XMLConfig_GetRegKey(string uid, string keyPath);

		[OperationContract(IsOneWay = false)]
		bool XMLConfig_SaveRegKey(string uid, XmlConfigRegKey regkey);

		[OperationContract(IsOneWay = false)]
		List<XmlConfigRegKey> XMLConfig_GetRegKeys(string uid);

		[OperationContract(IsOneWay = false)]
		bool XMLConfig_SaveRegKeys(string uid, List<XmlConfigRegKey> regkeys);

		[OperationContract(IsOneWay = false)]
		bool XMLConfig_DeleteRegKey(string uid, string keyPath);

		[OperationContract(IsOneWay = false)]
		bool XMLConfig_DeleteRegKeyId(int regKeyId);

		[OperationContract(IsOneWay = false)]
		bool XMLConfig_DeleteRegKeys(string uid, params string[] keyPaths);

		[OperationContract(IsOneWay = false)]
		bool XMLConfig_DeleteRegKeyIds(params int[] regKeyIds);
		#endregion

		#region Mgr Html Gui op
		[OperationContract(IsOneWay = false)]
		bool XmlConfig_RetrieveHtmlGui(string uid);

		[OperationContract(IsOneWay = false)]
		List<string> HtmlGui_Enumerate();
		#endregion

		#region Serial number op
		/// <summary>
		/// Lease and release form a pair. SN_LeaseSessionIndex hands out an int for a rule and a
		/// digit count, and SN_ReleaseSessionIndex takes that int back together with the same rule
		/// string.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		int SN_LeaseSessionIndex(string rule, int nbDigit);

		[OperationContract(IsOneWay = false)]
		void SN_ReleaseSessionIndex(string rule, int index);
		#endregion

		#region Sysprep op
		[OperationContract(IsOneWay = false)]
		string[] Sysprep_EnumerateSettings();

		[OperationContract(IsOneWay = false)]
		bool Sysprep_SettingsExist(string name);

		[OperationContract(IsOneWay = false)]
		string Sysprep_GetSettings(string name);

		[OperationContract(IsOneWay = false)]
		bool Sysprep_SaveSettings(string name, string xmlSettings);

		[OperationContract(IsOneWay = false)]
		bool Sysprep_RemoveSettings(string name);
		#endregion

		#region WinClientUpdate op
		[OperationContract(IsOneWay = false)]
		bool WinClientUpdate_Exists(string name);

		[OperationContract(IsOneWay = false)]
		List<WinClientUpdate.WinUpdate> WinClientUpdate_GetList();

		[OperationContract(IsOneWay = false)]
		WinClientUpdate.WinUpdate WinClientUpdate_Get(string name);

		[OperationContract(IsOneWay = false)]
		bool WinClientUpdate_Save(WinClientUpdate.WinUpdate update);

		[OperationContract(IsOneWay = false)]
		bool WinClientUpdate_Remove(string name);

		[OperationContract(IsOneWay = false)]
		bool WinClientUpdate_Rename(WinClientUpdate.WinUpdate update, string newName);

		[OperationContract(IsOneWay = false)]
		bool WinClientUpdate_Export(string name, string exportFilename);

		[OperationContract(IsOneWay = false)]
		bool WinClientUpdate_Import(string importFilename);
		#endregion

		#region AutoNaming op
		[OperationContract(IsOneWay = false)]
		List<AutoNamingSettings> AutoNaming_GetList();

		[OperationContract(IsOneWay = false)]
		AutoNamingSettings AutoNaming_Get(string mac);

		[OperationContract(IsOneWay = false)]
		bool AutoNaming_AddSettings(AutoNamingSettings settings);

		[OperationContract(IsOneWay = false)]
		bool AutoNaming_Remove(string mac);

		[OperationContract(IsOneWay = false)]
		bool AutoNaming_AddRange(List<AutoNamingSettings> list);

		[OperationContract(IsOneWay = false)]
		bool AutoNaming_RemoveMacRange(List<string> macList);

		[OperationContract(IsOneWay = false)]
		bool AutoNaming_RemoveRange(List<AutoNamingSettings> list);

		/// <summary>
		/// As with Win_GetAutoLogonInfo, the ref strings are filled from the reply. After the call,
		/// the caller reads domain, domainOu, username and password from its own variables.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool AutoNaming_RetrieveDACredentials(
			ref string domain,
			ref string domainOu,
			ref string username,
			ref string password
		);

		[OperationContract(IsOneWay = false)]
		bool AutoNaming_SaveDACredentials(string domain, string domainOu, string username, string password);
		#endregion

		#region Quickboot op
		[OperationContract(IsOneWay = false)]
		List<IMgrWebConsolePlugin> ConsolePlugin_EnumeratePlugins(int uid);

		[OperationContract(IsOneWay = false)]
		List<string> ConsolePlugin_EnumerateSupportedPlugins(int uid);

		[OperationContract(IsOneWay = false)]
		string ConsolePlugin_GetIconBase64(string pluginName, MgrConsolePluginIconType type);

		[OperationContract(IsOneWay = false)]
		List<ClientConnection> ConsolePlugin_EnumerateConnections(string pluginName, int uid);

		[OperationContract(IsOneWay = false)]
		List<ClientConnection> ConsolePlugin_EnumerateAllConnections(string tcid);

		[OperationContract(IsOneWay = false)]
		string ConsolePlugin_GetXmlDefinition(string pluginName);

		[OperationContract(IsOneWay = false)]
		bool ConsolePlugin_HasClient(string pluginName, int uid);

		[OperationContract(IsOneWay = false)]
		bool ConsolePlugin_CanDo(string pluginName, int uid, MgrConsolePluginOperation op);

		/// <summary>
		/// Plugin settings travel as object in both directions, here and in
		/// ConsolePlugin_GetSettings and ConsolePlugin_SaveSettings. The concrete type of each
		/// value must therefore be one the service's serializer can resolve on both ends.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		object ConsolePlugin_GetNewSettings(string pluginName, int uid);

		[OperationContract(IsOneWay = false)]
		object ConsolePlugin_GetSettings(string pluginName, int uid, string name);

		[OperationContract(IsOneWay = false)]
		void ConsolePlugin_SaveSettings(string pluginName, int uid, object settings);

		[OperationContract(IsOneWay = false)]
		void ConsolePlugin_DeleteSettings(string pluginName, int uid, string name);

		/// <summary>
		/// Names one plugin, one settings name and two int ids, srcid and dstid, of the same type
		/// as the uid the other plugin operations take.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		void ConsolePlugin_CopySettings(string pluginName, int srcid, string name, int dstid);

		[OperationContract(IsOneWay = false)]
		bool ConsolePlugin_ExistsSettings(string pluginName, int uid, string name);
		#endregion

		#region NoVnc op
		[OperationContract(IsOneWay = false)]
		string NoVnc_GetAuthCookie(string tcId);
		#endregion

		#region Access Control op
		[OperationContract(IsOneWay = false)]
		AccessControlSettings AccessControl_GetSettings();

		[OperationContract(IsOneWay = false)]
		bool AccessControl_SaveSettings(AccessControlSettings settings);

		[OperationContract(IsOneWay = false)]
		bool AccessControl_RoleExists(string sidString);

		[OperationContract(IsOneWay = false)]
		AccessRole AccessControl_GetRole(string sidString);

		[OperationContract(IsOneWay = false)]
		List<AccessRole> AccessControl_GetRoles();

		[OperationContract(IsOneWay = false)]
		List<PrivilegeGroup> AccessControl_GetPrivilegeGroups(int groupId = 0, bool fullHierarchy = false);

		/// <summary>
		/// Returns the specified role's privilege group.
		/// If a group id other than 0 is specified and there is no privilege linked from the specified group to the role,
		/// and the group id is different than 0(i.e. plugin level privilege), the first available parent group is returned instead.
		/// </summary>
		/// <param name="groupId">The group id associated with the privileges to retrieve</param>
		[OperationContract(IsOneWay = false)]
		PrivilegeGroup AccessControl_GetPrivilegeGroup(string sidString, int groupId = 0, bool getParentIfNone = false);

		/// <summary>
		/// Acts on one groupId for any number of SID strings. sidStrings is a params array, so
		/// passing none sends an empty array.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool AccessControl_DeletePrivilegeGroup(int groupId, params string[] sidStrings);

		/// <summary>
		/// Inserts the supplied privilege groups, or updates the existing ones.
		/// Privilege groups must have specified at least one privilege.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool AccessControl_InsertOrUpdatePrivileges(params PrivilegeGroup[] privGroups);

		[OperationContract(IsOneWay = false)]
		bool AccessControl_AddOrUpdateRole(params AccessRole[] roles);

		[OperationContract(IsOneWay = false)]
		bool AccessControl_DeleteRole(params AccessRole[] roles);

		[OperationContract(IsOneWay = false)]
		bool AccessControl_PrivilegeSetExists(string sidString, int groupId = 0);

		[OperationContract(IsOneWay = false)]
		PrivilegeList AccessControl_GetPrivilegeSet(string sidString, int groupId = 0);

		[OperationContract(IsOneWay = false)]
		List<PrivilegeList> AccessControl_GetPrivilegeSets();

		/// <summary>
		/// The AddOrUpdate and Delete operations in this region take params arrays, so several
		/// items go in one call, with a single bool answering for all of them.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool AccessControl_AddOrUpdatePrivilegeSet(params PrivilegeList[] privSets);

		[OperationContract(IsOneWay = false)]
		bool AccessControl_DeletePrivilegeSet(params PrivilegeList[] privSets);

		[OperationContract(IsOneWay = false)]
		List<AclAuditLogEntry> AccessControl_GetAuditLog();
		#endregion

		#region Conditional Code Authorization op
		[OperationContract(IsOneWay = false)]
		List<AuthorizationCode> CCA_GetList();

		[OperationContract(IsOneWay = false)]
		bool CCA_Add(string code, string description);

		/// <summary>
		/// CCA_Update takes the old code beside the new one, while CCA_Delete is keyed by a string
		/// id.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool CCA_Update(string oldcode, string code, string description);

		[OperationContract(IsOneWay = false)]
		bool CCA_Delete(string id);

		[OperationContract(IsOneWay = false)]
		bool CCA_ClearAll();

		[OperationContract(IsOneWay = false)]
		bool CC_NotifyCC();
		#endregion

		#region swat op
		[OperationContract(IsOneWay = false)]
		string GetSwat();
		#endregion

		#region bios op
		[OperationContract(IsOneWay = false)]
		List<BiosInfo> Bios_EnumInstalled();

		/// <summary>
		/// Unlike Firmware_IsCompatibleWith, this check takes no Version, only the BIOS name and a
		/// model string.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool Bios_IsCompatibleWith(string biosName, string model);

		[OperationContract(IsOneWay = false)]
		bool Bios_IsInstalled(string biosName);

		[OperationContract(IsOneWay = false)]
		bool Bios_Install(string biosPackageName);

		[OperationContract(IsOneWay = false)]
		bool Bios_InstallFromUnc(string biosUncPath, string fullUsername, string password);

		[OperationContract(IsOneWay = false)]
		bool Bios_Remove(string biosName);

		/// <summary>
		/// Takes a thin-client id and a BIOS name, the same shape as Firmware_Upgrade.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool Bios_Flash(string id, string biosName);
		#endregion
	}
}
