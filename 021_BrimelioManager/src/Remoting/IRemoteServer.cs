/*
 * Declares the duplex WCF service contract through which a console client drives the manager
 * server. Every method is a request-reply operation, grouped by area: sessions and access checks,
 * the file share, recovery, client discovery and groups, firmware and BIOS, queued client
 * operations, tasks, IP ranges, configuration groups, registry and XML configuration, naming,
 * updates, plugins and access control. The contract requires a session, so all calls from one
 * proxy share one channel, and LogOff closes that session. Many operations return integer ids
 * (groups, registry keys, queued operations, tasks) that later calls take back as input, so
 * callers chain calls through those ids.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Brimelio.Manager.Common;
using Brimelio.Manager.Common.WinClientUpdate;
using Brimelio.Manager.Console;
using Brimelio.Manager.Remoting.AccessControl;

namespace Brimelio.Manager.Remoting
{
	/// <summary>
	/// CallbackContract makes the contract duplex: the server can invoke IRemoteConsole operations
	/// on the client over the same channel, so only a duplex-capable binding can host it.
	/// SessionMode.Required rejects bindings without sessions. The Namespace value becomes the XML
	/// namespace of the contract and its messages, so changing it breaks clients built against the
	/// current value.
	/// </summary>
	[ServiceContract(
		CallbackContract = typeof(IRemoteConsole),
		Namespace = "http://vendor.example/Brimelio.Manager.Remoting",
		SessionMode = SessionMode.Required)]
	public interface IRemoteServer
	{
		#region Remoting

			/// <summary>
			/// Only this operation sets IsInitiating explicitly. Every operation without that
			/// setting also defaults to initiating, so the contract alone does not force Authorize
			/// to be the first call on a session; whether it must come first is left to callers and
			/// the implementation.
			/// </summary>
			[OperationContract(IsInitiating = true)]
			bool Authorize();

			/// <summary>
			/// IsInitiating = false means LogOff cannot be the first message of a session.
			/// IsTerminating = true closes the session once the reply is sent, so any further call
			/// on the same proxy fails and a caller needs a new channel to continue.
			/// </summary>
			[OperationContract(IsInitiating = false, IsTerminating = true)]
			bool LogOff();

			/// <summary>
			/// A caller that omits groupId sends 0. The default is compiled into the caller, not
			/// carried in the contract, so proxies generated from service metadata get no default
			/// at all.
			/// </summary>
			[OperationContract]
			List<UiElementName> GetAuthorizedUiElements(int groupId = 0);

			/// <summary>
			/// Same optional groupId as the UiElementName variant above, but the result is reduced
			/// to plain strings.
			/// </summary>
			[OperationContract]
			List<string> GetAuthorizedUiElementNames(int groupId = 0);

			[OperationContract]
			List<UiElementName> GetUnauthorizedUiElements(int groupId = 0);

			[OperationContract]
			List<string> GetUnauthorizedUiElementNames(int groupId = 0);

			/// <summary>
			/// As with the other access checks here, an omitted groupId is sent as 0.
			/// </summary>
			[OperationContract]
			bool HasAccess(int groupId = 0);

			[OperationContract]
			bool HasPrivilege(Privilege privilege, int groupId = 0);

			/// <summary>
			/// Because the params array follows the optional groupId, a positional call fills
			/// groupId first, so passing only privileges needs a named argument. On the wire
			/// privileges is an ordinary array; a caller that lists none sends an empty array.
			/// </summary>
			[OperationContract]
			bool HasPrivileges(int groupId = 0, params Privilege[] privileges);

			/// <summary>
			/// Returns a System.Version, while Remoting_GetVersion below returns a plain int; the
			/// two are separate operations with different result types.
			/// </summary>
			[OperationContract]
			Version GetRemotingVersion();

			[OperationContract]
			int Remoting_GetVersion();

			[OperationContract]
			string Remoting_GetServiceProperty(string name);

			/// <summary>
			/// Console_Register and Console_Unregister both take a Uri and return a bool, so a
			/// caller can check the outcome of each step separately.
			/// </summary>
			[OperationContract]
			bool Console_Register(Uri uri);

			[OperationContract]
			bool Console_Unregister(Uri uri);

		#endregion


		#region Share
		
			[OperationContract]
			bool Share_Exists();

			[OperationContract]
			string Share_GetUncPath();

			/// <summary>
			/// A separate round trip from Share_GetUncPath; a caller that needs both strings makes
			/// two calls.
			/// </summary>
			[OperationContract]
			string Share_GetIpUncPath();

			[OperationContract]
			string Share_GetUsername();

			[OperationContract]
			string Share_GetPassword();

			/* File and Directory related service contracts */
			[OperationContract]
			DirectoryInfo Share_GetImageStoreInfo();

			/// <summary>
			/// Credentials travel as plain arguments of the request. Only a bool comes back, so the
			/// reason for a failed connection is not part of the result.
			/// </summary>
			[OperationContract]
			bool Share_CanConnectRemoteShare(string uncPath, string fullUsername, string password);

			/// <summary>
			/// The returned DirectoryInfo is rebuilt on the client. Its members that query the
			/// disk, such as Exists or Refresh, then look at the client's file system, not the
			/// server's.
			/// </summary>
			[OperationContract]
			DirectoryInfo Share_GetDirectoryInfo(string fullPath);

			/// <summary>
			/// The whole array comes back in one reply, so the binding's message size limit bounds
			/// how large a listing can be.
			/// </summary>
			[OperationContract]
			RemoteFileSystemInfo[] Share_GetFileSystemInfos(string fullPath);

			/// <summary>
			/// SearchOption is the System.IO enum: AllDirectories widens the search to
			/// subdirectories, and the larger result still arrives in a single reply.
			/// </summary>
			[OperationContract]
			RemoteFileSystemInfo[] Share_SearchFileSystemInfos(string directoryFullPath, string searchPattern, SearchOption searchOption);

			/// <summary>
			/// Takes the same directory, pattern and SearchOption arguments as
			/// Share_SearchFileSystemInfos but returns version records instead of entries.
			/// </summary>
			[OperationContract]
			SerializableFileVersionInfo[] Share_GetFileVersionInfos(string directoryFullPath, string searchPattern, SearchOption searchOption);

			[OperationContract]
			bool Share_DirectoryExists(string fullPath);

			/// <summary>
			/// Returns a DirectoryInfo rebuilt on the client, like Share_GetDirectoryInfo, with the
			/// same local-disk behaviour for its members.
			/// </summary>
			[OperationContract]
			DirectoryInfo Share_CreateDirectory(string fullPath);

			[OperationContract]
			bool Share_FileExists(string fullPath);

			/// <summary>
			/// The whole buffer array is serialized no matter what count is, so a count smaller
			/// than buffer.Length still sends every byte of the array. The FileMode travels with
			/// each call.
			/// </summary>
			[OperationContract]
			int Share_UploadFileBlock(string destinationPath, FileMode mode, byte[] buffer, int count);

			[OperationContract]
			bool Share_DeletePath(string subPath);

			#region Client Management

				/* Recovery related service contracts */
				[OperationContract]
				List<string> Recovery_GetAddressList();
				
				[OperationContract]
				List<string> Recovery_GetMacHistory();

				/// <summary>
				/// Void but not one-way: no operation in this contract sets IsOneWay, so the caller
				/// still waits for the reply and receives any fault the server raises.
				/// </summary>
				[OperationContract]
				void Recovery_Add(string mac);

				[OperationContract]
				void Recovery_Remove(string mac);

				[OperationContract]
				void Recovery_TogglePXE(string mac);

				/// <summary>
				/// Takes the wanted state as bEnable, while Recovery_TogglePXE carries no state
				/// argument.
				/// </summary>
				[OperationContract]
				void Recovery_EnablePXE(string mac, bool bEnable);

				[OperationContract]
				void Recovery_WakeOnLAN(string mac);

				/// <summary>
				/// Same as Recovery_WakeOnLAN plus an explicit IP string.
				/// </summary>
				[OperationContract]
				void Recovery_WakeOnLANWithIp(string mac, string ip);

				[OperationContract]
				bool Recovery_CanRecover();

				[OperationContract]
				void Recovery_Clear();

				[OperationContract]
				int Recovery_UpdateCount();

				[OperationContract]
				RecoveryClient Recovery_Get(string mac);

				[OperationContract]
				List<RecoveryClient> Recovery_GetClientList();

				[OperationContract]
				List<RecoveryClient> Recovery_RefreshClientList();

				[OperationContract]
				RecoveryClient Recovery_RefreshClient(string mac);

				[OperationContract]
				bool Recovery_IsAlive(string mac);

				[OperationContract]
				bool Recovery_IsBusy(string mac);

				/// <summary>
				/// The three flags are separate bools in a fixed order after mac. Callers passing
				/// literals get no compiler error if two are swapped, so named arguments keep calls
				/// readable.
				/// </summary>
				[OperationContract]
				bool Recovery_Backup(string mac, bool bCloning, bool bRestore, bool bCompressed, string path);

				/// <summary>
				/// Same arguments in the same order as Recovery_Backup, with username and password
				/// appended at the end.
				/// </summary>
				[OperationContract]
				bool Recovery_BackupWithCreds(string mac, bool bCloning, bool bRestore, bool bCompressed, string path, string username, string password);

				[OperationContract]
				string Recovery_GetLog(string mac);

				/// <summary>
				/// A caller that omits pollForStatus sends false.
				/// </summary>
				[OperationContract]
				bool Recovery_DeployFirmwarePackage(string mac, string fwName, bool pollForStatus = false);

				[OperationContract]
				bool Recovery_CancelTask(string mac);

				[OperationContract]
				void Recovery_Shutdown(string mac, bool reboot);

				/// <summary>
				/// Takes a path string and returns the result as a string.
				/// </summary>
				[OperationContract]
				string Recovery_ExecCGI(string mac, string path);

			#endregion


			#region MgrCenter -- Client Discovery & Management

				/* ThinClient related service contracts - GET */
				[OperationContract]
				ThinClient ThinClient_Get(string id);

				/// <summary>
				/// Identifies the client by both its string id and an int group id.
				/// </summary>
				[OperationContract]
				ThinClient ThinClient_GetGroupMember(string id, int grpid);

				[OperationContract]
				string ThinClient_GetActiveUser(string id);

				[OperationContract]
				int ThinClient_Count();

				[OperationContract]
				List<string> ThinClient_GetAllIdList();

				[OperationContract]
				List<string> ThinClient_GetRootIdList();

				[OperationContract]
				List<string> ThinClient_GetGroupIdList(int grpid);

				/// <summary>
				/// criteria is an opaque string whose syntax the contract does not fix.
				/// ThinClient_GetClientListWhere and ThinClientGroup_GetWithClientListWhere take
				/// the same kind of argument.
				/// </summary>
				[OperationContract]
				List<string> ThinClient_GetIdListWhere(string criteria);

				[OperationContract]
				List<ThinClient> ThinClient_GetRootClientList();

				[OperationContract]
				List<ThinClient> ThinClient_GetGroupClientList(int grpid);

				[OperationContract]
				List<ThinClient> ThinClient_GetClientListWhere(string criteria);

				/// <summary>
				/// The result is a value tuple. The names items, totalCount, filteredCount and
				/// hasMore exist only at compile time; the runtime type carries its fields as Item1
				/// to Item4, so element order is what both sides must agree on. A call giving only
				/// grpid, page and pageSize sends null for both filters, sortBy, sortDirection and
				/// searchString.
				/// </summary>
				[OperationContract]
				(List<ThinClient> items, int totalCount, int filteredCount, bool hasMore)
				ThinClient_GetGroupClientListPaginated(int grpid, int page, int pageSize,
					int? platformFilter = null, int? agentFilter = null,
					string sortBy = null, string sortDirection = null, string searchString = null);

				/// <summary>
				/// Same result shape as the operation above, but searchString is required and comes
				/// right after grpid, before page and pageSize. A positional call written for one
				/// of the two operations does not fit the other.
				/// </summary>
				[OperationContract]
				(List<ThinClient> items, int totalCount, int filteredCount, bool hasMore)
				ThinClient_GetGroupClientListPaginatedWithSearch(int grpid, string searchString,
					int page, int pageSize,
					int? platformFilter = null, int? agentFilter = null,
					string sortBy = null, string sortDirection = null);

				[OperationContract]
				List<string> ThinClient_GetAllIpList();

				/// <summary>
				/// The group-scoped counterpart of ThinClient_GetAllIpList.
				/// </summary>
				[OperationContract]
				List<string> ThinClient_GetIpList(int grpid);


				/* ThinClient related service contracts - INSERT & DELETE & UPDATE */
				[OperationContract]
				void ThinClient_Delete(string id);

				[OperationContract]
				void ThinClient_AddLogicalClient(string id, int grpid);

				[OperationContract]
				void ThinClient_DeleteFromGroup(string id, int grpid);

				/// <summary>
				/// Both group ids are plain ints, so at the call site their order is the only thing
				/// telling grpid from ngrpid.
				/// </summary>
				[OperationContract]
				void ThinClient_Move(string id, int grpid, int ngrpid);

				/// <summary>
				/// Sends the whole ThinClient object rather than single fields.
				/// </summary>
				[OperationContract]
				void ThinClient_UpdateEntry(ThinClient tc);

				/// <summary>
				/// Takes no arguments and, being request-reply, keeps the caller waiting until the
				/// server replies or the binding's send timeout expires.
				/// </summary>
				[OperationContract]
				void ThinClient_Discovery();

				/// <summary>
				/// Takes IP addresses, while ThinClient_RefreshClients takes client ids. Both are
				/// List&lt;string&gt;, so passing the wrong list still compiles.
				/// </summary>
				[OperationContract]
				void ThinClient_Refresh(List<string> ipList);

				[OperationContract]
				void ThinClient_RefreshClients(List<string> idList);
				
				/// <summary>
				/// Same split as the refresh pair: this one takes IP addresses, and
				/// ThinClient_ReregisterClients takes ids.
				/// </summary>
				[OperationContract]
				void ThinClient_Reregister(List<string> ipList);

				[OperationContract]
				void ThinClient_ReregisterClients(List<string> idList);

				[OperationContract]
				int ThinClient_UpdateCount();

				[OperationContract]
				void ThinClient_Clear();

				
				[OperationContract]
				void ThinClient_RegisterXpHost(string ipAddress);

				/// <summary>
				/// timeout is a bare int with no unit in the contract. Independently of it, the
				/// binding's send timeout ends the call on the caller's side.
				/// </summary>
				[OperationContract]
				bool ThinClient_WaitForOffline(string id, int timeout);

				[OperationContract]
				bool ThinClient_WaitForOnline(string id, int timeout);


				/// <summary>
				/// Returns the endpoint as a string, the same form as ThinClient_GetRdpEndPoint.
				/// </summary>
				[OperationContract]
				string ThinClient_GetVncEndPoint(string tcid);

				[OperationContract]
				string ThinClient_GetRdpEndPoint(string tcid);

			#endregion


			#region IP Address Management
			
				[OperationContract]
				void IpAddress_Remove(string ipAddress);

			#endregion

		#endregion


		#region XTA specific

			/* For XTA packages */
			[OperationContract]
			string Xta_GetLatestVersion();

			[OperationContract]
			List<string> Xta_EnumeratePackages();

			/// <summary>
			/// Returns version records, while Xta_EnumeratePackages returns names only.
			/// </summary>
			[OperationContract]
			List<SerializableFileVersionInfo> Xta_EnumeratePackageVersions();

		#endregion

		#region Client OS specific

			/* For Windows clients specifically */
			[OperationContract]
			string Win_RetrieveAdminPassword(string id);

			/// <summary>
			/// Each ref argument is sent in the request and overwritten on the caller's side from
			/// the reply, so the caller's initial values reach the server as input too.
			/// </summary>
			[OperationContract]
			bool Win_GetAutoLogonInfo(string id, ref bool bEnabled, ref bool bForceAuto, ref string domain, ref string username, ref string password);

			/// <summary>
			/// Takes the same five settings as Win_GetAutoLogonInfo fills, passed by value.
			/// </summary>
			[OperationContract]
			bool Win_SetAutoLogonInfo(string id, bool bEnable, bool bForceAuto, string domain, string username, string password);

			[OperationContract]
			bool Win_IsVncPromptEnabled(string id);

			[OperationContract]
			bool Win_EnableVncPrompt(string id, bool bEnable);

			[OperationContract]
			bool Win_IsPxeRelayEnabled(string id);

			[OperationContract]
			bool Win_EnablePxeRelay(string id, bool bEnable);

			[OperationContract]
			WtsProcessInfo[] Win_EnumProcesses(string id);

			/// <summary>
			/// Takes a process id from the WtsProcessInfo entries returned by Win_EnumProcesses for
			/// the same id.
			/// </summary>
			[OperationContract]
			bool Win_KillProcess(string id, int pid);

		#endregion


		#region Firmware Management

			[OperationContract]
			List<FirmwareInfo> Firmware_EnumInstalled();

			/// <summary>
			/// Unlike Bios_IsCompatibleWith, this check also takes a Version alongside the model.
			/// </summary>
			[OperationContract]
			bool Firmware_IsCompatibleWith(string fwName, string model, Version version);

			[OperationContract]
			bool Firmware_IsInstalled(string fwName);

			[OperationContract]
			bool Firmware_IsDFWCompatible(string fwName);

			[OperationContract]
			bool Firmware_Install(string fwName);

			/// <summary>
			/// The UNC path and credentials are plain request arguments, as in
			/// Share_CanConnectRemoteShare.
			/// </summary>
			[OperationContract]
			bool Firmware_InstallFromUnc(string fwUncPath, string fullUsername, string password);

			[OperationContract]
			bool Firmware_Remove(string fwName);

			[OperationContract]
			bool Firmware_Upgrade(string id, string fwName);

			/// <summary>
			/// Returns full ThinClient objects, not ids.
			/// </summary>
			[OperationContract]
			List<ThinClient> Firmware_FindHosts(string id, string fwName);

		#endregion


		#region ThinClientGroup Management

			/* ThinClientGroup related service contracts */
			[OperationContract]
			int ThinClientGroup_GetRootGroupId();

			[OperationContract]
			ThinClientGroup ThinClientGroup_GetRootGroup();

			/// <summary>
			/// Looks up by int id, the same id that ThinClientGroup_Insert and
			/// ThinClientGroup_Duplicate return.
			/// </summary>
			[OperationContract]
			ThinClientGroup ThinClientGroup_Get(int grpid);

			[OperationContract]
			UserGroup UserGroup_Get(int grpid);

			/// <summary>
			/// A caller that omits pid sends -1.
			/// </summary>
			[OperationContract]
			int ThinClientGroup_FindId(string groupName, int pid = -1);
			
			[OperationContract]
			string ThinClientGroup_GetNamePath(int grpid);

			[OperationContract]
			ThinClientGroup ThinClientGroup_GetWithClientList(int grpid);

			[OperationContract]
			ThinClientGroup ThinClientGroup_GetWithClientListWhere(string criteria);

			[OperationContract]
			void ThinClientGroup_Refresh(int grpid);

			[OperationContract]
			void ThinClientGroup_Reregister(int grpid);

			/// <summary>
			/// Takes no group id and applies to all groups in a single request.
			/// </summary>
			[OperationContract]
			void ThinClientGroup_RebuildAndRefreshAllGroups();

			[OperationContract]
			void ThinClientGroup_RebuildClientList(int grpid);

			[OperationContract]
			void ThinClientGroup_RebuildAndRefreshClientList(int grpid);

			/// <summary>
			/// Returns the rebuilt group in the same reply, saving a separate
			/// ThinClientGroup_GetWithClientList call.
			/// </summary>
			[OperationContract]
			ThinClientGroup ThinClientGroup_RebuildWithClientList(int grpid);

			[OperationContract]
			int ThinClientGroup_ClientCount(int grpid);

			/// <summary>
			/// Returns the new group's int id, which the other group operations take as grpid.
			/// </summary>
			[OperationContract]
			int ThinClientGroup_Insert(int pid, ThinClientGroupType type, string name, string desc);

			[OperationContract]
			int ThinClientGroup_InsertGroupObject(ThinClientGroup grp);

			[OperationContract]
			void ThinClientGroup_Update(ThinClientGroup grp);

			[OperationContract]
			void ThinClientGroup_UpdateConfiguredClientList(ThinClientGroup grp);

			/// <summary>
			/// Both arguments are ints of the same type, so swapping g1 and g2 compiles but asks a
			/// different question.
			/// </summary>
			[OperationContract]
			bool ThinClientGroup_IsChild(int g1, int g2);

			[OperationContract]
			void ThinClientGroup_ChangeParent(int grpid, int npid);

			[OperationContract]
			void ThinClientGroup_Delete(int grpid);

			[OperationContract]
			int ThinClientGroup_Duplicate(int grpid, int dstpid);

			[OperationContract]
			List<int> ThinClientGroup_GetAllIdList();

			[OperationContract]
			List<string> ThinClientGroup_GetAllNames();

			[OperationContract]
			List<int> ThinClientGroup_GetIdList(int pid);

			/// <summary>
			/// Keys are the int group ids used by the other operations in this region.
			/// </summary>
			[OperationContract]
			Dictionary<int, ThinClientGroup> ThinClientGroup_GetGroups();

		#endregion


		#region Remote Operation Call Queue Management

			/* RemoteProcedureCall(RPC) related service contracts */
			[OperationContract]
			int RPC_BeginCall(string tcid, ThinClientOperationType type, string[] args);

			/// <summary>
			/// Unlike RPC_BeginCall, which returns an int for the single queued call, this returns
			/// nothing. The int lists in this region come from the RPC_GetIdList operations.
			/// </summary>
			[OperationContract]
			void RPC_BeginMultiple(List<string> clientIdList, ThinClientOperationType type, string[] args);

			/// <summary>
			/// Request-reply like every operation here, so the binding's send timeout also bounds
			/// how long the caller waits.
			/// </summary>
			[OperationContract]
			bool RPC_CallAndWait(string tcid, ThinClientOperationType type, string[] args);

			[OperationContract]
			List<int> RPC_GetIdList();

			[OperationContract]
			List<int> RPC_GetIdListLimit(int count);

			/// <summary>
			/// Filters on both an operation type and a status in one call.
			/// </summary>
			[OperationContract]
			List<int> RPC_GetIdListWhere(
				ThinClientOperationType type, 
				ThinClientOperationStatus status);

			[OperationContract]
			ThinClientOperation RPC_GetOp(int id);

			[OperationContract]
			List<ThinClientOperation> RPC_GetOpList();

			[OperationContract]
			List<ThinClientOperation> RPC_GetOpListLimit(int count);

			[OperationContract]
			List<ThinClientOperation> RPC_GetOpListWhere(
				ThinClientOperationType type, 
				ThinClientOperationStatus status);

			[OperationContract]
			void RPC_ClearList(bool bForceAll);

			/// <summary>
			/// With params, a caller listing no ids sends an empty array.
			/// </summary>
			[OperationContract]
			void RPC_ClearItems(params int[] idArgs);

			/// <summary>
			/// Takes the same kind of id array as RPC_ClearItems, with the same empty-array case
			/// when no ids are given.
			/// </summary>
			[OperationContract]
			void RPC_CancelJobs(params int[] idArgs);

		#endregion


		#region Task Management

			[OperationContract]
			List<ScheduledTask> Task_GetList();

			/// <summary>
			/// Returns an int that Task_Delete takes as id.
			/// </summary>
			[OperationContract]
			int Task_Insert(ScheduledTask task);

			[OperationContract]
			void Task_Update(ScheduledTask task);

			[OperationContract]
			void Task_Delete(int id);

		#endregion


		#region Discovery Range Management

			/* IP Range management */
			[OperationContract]
			List<IpRange> IPRange_GetList();

			[OperationContract]
			void IPRange_Insert(IpRange range);

			/// <summary>
			/// The old range is sent whole next to the new one, not as an id.
			/// </summary>
			[OperationContract]
			void IPRange_Update(IpRange oldRange, IpRange newRange);

			[OperationContract]
			void IPRange_Enable(IpRange range, bool bEnable);

			[OperationContract]
			void IPRange_Delete(IpRange range);

			[OperationContract]
			string IPRange_GetBroadcastAddress(string ipAddress);

			/// <summary>
			/// Takes an array, so one call covers several ranges.
			/// </summary>
			[OperationContract]
			bool IPRange_Scan(IpRange[] ranges);

		#endregion


		#region ClientConfigGroup Management

			/* ClientConfigGroup related contracts */
			[OperationContract]
			ConfigGroup ConfigGroup_Get(int grpid);

			[OperationContract]
			string ConfigGroup_GetPath(int grpid);

			/// <summary>
			/// Seven positional arguments, with four strings in a row (label, name, domain, desc).
			/// Swapping two of them compiles without error.
			/// </summary>
			[OperationContract]
			int ConfigGroup_Insert(int pid, ClientPlatform platform, ConfigGroupType type,
				string label, string name, string domain, string desc);

			/// <summary>
			/// Same argument list as ConfigGroup_Insert, with grpid in place of pid.
			/// </summary>
			[OperationContract]
				void ConfigGroup_UpdateInfo(int grpid, ClientPlatform platform, ConfigGroupType type,
					string label, string name, string domain, string desc);

			[OperationContract]
			bool ConfigGroup_IsChild(int g1, int g2);

			[OperationContract]
			bool ConfigGroup_HasChild(int grpid);

			/// <summary>
			/// Takes the same grpid and npid as ConfigGroup_MoveGroup, so a caller can check a move
			/// before making it.
			/// </summary>
			[OperationContract]
			bool ConfigGroup_CanMoveGroup(int grpid, int npid);

			[OperationContract]
			void ConfigGroup_MoveGroup(int grpid, int npid);

			[OperationContract]
			void ConfigGroup_DeleteGroup(int grpid);

			/// <summary>
			/// Returns the int id of the copy, placed under dstpid.
			/// </summary>
			[OperationContract]
			int ConfigGroup_DuplicateGroup(int grpid, int dstpid);

			[OperationContract]
			int ConfigGroup_GetParent(int grpid);

			[OperationContract]
			int ConfigGroup_GetRootId(ConfigGroupType type);

			/// <summary>
			/// Returns an int for the group matching pid, type and qname.
			/// </summary>
			[OperationContract]
			int ConfigGroup_ExistingGroup(int pid, ConfigGroupType type, string qname);

			[OperationContract]
			bool ConfigGroup_DomainUserExists(ConfigGroupType type, string domain, string user);

			[OperationContract]
			List<int> ConfigGroup_GetIdList(int pid);

			[OperationContract]
			List<ConfigGroup> ConfigGroup_GetList(int pid);

			[OperationContract]
			List<string> ConfigGroup_GetDomainList();

			[OperationContract]
			List<string> ConfigGroup_GetLocalUserList();

			[OperationContract]
			List<string> ConfigGroup_GetLocalUserListForMachine(string machine);

			[OperationContract]
			int ConfigGroup_FindGroupId(string id, string computerName, string fqUserName);

			[OperationContract]
			int ConfigGroup_FindThinClientGroupId(string tcid);

			[OperationContract]
			int ConfigGroup_FindTemplateId(string tmplName);

			/// <summary>
			/// Takes an initial name together with the parent and type, and returns a name string.
			/// </summary>
			[OperationContract]
			string ConfigGroup_GetDuplicatedName(int pid, ConfigGroupType type, string initialQName);

		#endregion


		#region Registry Management

			[OperationContract]
			List<string> Reg_EnumerateSubKeys(int pid);

			[OperationContract]
			Dictionary<int, string> Reg_GetSubKeyMap(int keyid);

			/// <summary>
			/// Returns an int key id of the kind that the keyid and pid parameters of the other
			/// Reg_ operations take.
			/// </summary>
			[OperationContract]
			int Reg_CreateKey(int pid, string path);

			/// <summary>
			/// The create flag decides whether a missing key is created, in contrast to
			/// Reg_CreateKey, which always takes the create path.
			/// </summary>
			[OperationContract]
			int Reg_OpenKey(int pid, string path, bool create);

			[OperationContract]
			void Reg_RenameKey(int id, string newName);

			[OperationContract]
			void Reg_DeleteKey(int id);

			[OperationContract]
			void Reg_DeleteSubKey(int pid, string subkeyPath);

			[OperationContract]
			void Reg_RenameSubKey(int pid, string oldName, string newName);

			[OperationContract]
			void Reg_DuplicateSubKeys(int idsrc, int iddst, bool overwrite);

			/// <summary>
			/// exclude maps a string to a list of strings. The rest matches Reg_DuplicateSubKeys,
			/// including the overwrite flag.
			/// </summary>
			[OperationContract]
			void Reg_DuplicateSubKeysExcluding(int idsrc, int iddst, bool overwrite,
				Dictionary<string, List<string>> exclude);

			[OperationContract]
			RegistryValue Reg_GetValue(int keyid, string name);

			/// <summary>
			/// The value always travels as a string whatever the RegistryValueKind; the kind is
			/// sent as a separate argument.
			/// </summary>
			[OperationContract]
			void Reg_SetValue(int keyid, RegistryValueKind type, string name, string value);

			[OperationContract]
			void Reg_RenameValue(int keyid, string oldName, string newName);

			[OperationContract]
			void Reg_DeleteValue(int keyid, string name);

			[OperationContract]
			List<string> Reg_EnumerateValues(int keyid);

			/// <summary>
			/// Opens a root by int uid; Reg_OpenRootWithName does the same by name. Both take a
			/// create flag.
			/// </summary>
			[OperationContract]
			int Reg_OpenRoot(int uid, bool create);

			[OperationContract]
			int Reg_OpenRootWithName(string name, bool create);

			/// <summary>
			/// Returns the export as one string built from a prefix and a key id.
			/// </summary>
			[OperationContract]
			string Reg_GetExport(string prefixKey, int keyid);

		#endregion


		#region Client OS Configuration

			[OperationContract]
			int ClientCfg_FindExistingRegKey(int uid, string path);

			[OperationContract]
			Dictionary<int, string> ClientCfg_GetGroupRegMap(int uid, string path);

			[OperationContract]
			List<ConfigGroup> ClientCfg_EnumAllTemplates();

			[OperationContract]
			List<ConfigGroup> ClientCfg_EnumTemplates(ClientPlatform platform);

			[OperationContract]
			List<ConfigGroup> ClientCfg_GetTemplates(List<int> tmpIds);

			[OperationContract]
			bool ClientCfg_ExportTemplate(string tmplName, string exportName);

			[OperationContract]
			bool ClientCfg_ImportTemplate(ClientPlatform platform, string importName);

			[OperationContract]
			bool ClientCfg_CopyTemplate(string sourceName, string destName);

			[OperationContract]
			bool ClientCfg_RenameTemplate(string oldName, string newName);

			[OperationContract]
			bool ClientCfg_UpdateTemplateInfo(ConfigGroup template);

			[OperationContract]
			bool ClientCfg_DeleteTemplate(string tmplName);

			[OperationContract]
			bool ClientCfg_UpdateTemplateUuid(string tmplName);

			[OperationContract]
			bool ClientCfg_UpdateConfigUuid(int tmplGrpId);

			[OperationContract]
			string ClientCfg_GetServerSideConfigPath(string serial);

			/// <summary>
			/// The whole file comes back as a single byte array in one reply, so the binding's
			/// message size limit applies.
			/// </summary>
			[OperationContract]
			byte[] ClientCfg_GetConfigFile(string serial, string filename);

			/// <summary>
			/// Sends the whole buffer in one request, with the same size limit as
			/// ClientCfg_GetConfigFile.
			/// </summary>
			[OperationContract]
			bool ClientCfg_PutConfigFile(string serial, string filename, byte[] buffer);

			[OperationContract]
			bool ClientCfg_AddRemoveConfigFiles(
				string serial, string archiveSubpath, string sourcePath, List<string> filesToRemove);

			/// <summary>
			/// With params, a caller may pass no paths or filters, which sends an empty array.
			/// </summary>
			[OperationContract]
			List<string> ClientCfg_GetConfigArchiveFileList(string serial, params string[] pathesOrFilters);

		#endregion


		#region XMLConfigObject
			
			/* ConfigObject related service contracts */
			[OperationContract]
			int XMLConfig_GetConfigObjectId(string uid);

			[OperationContract]
			XmlConfigObject XMLConfig_GetConfigObject(string uid);
			
			[OperationContract]
			XmlConfigObject XMLConfig_FindConfigObject(int objId);

			[OperationContract]
			List<XmlConfigObject> XMLConfig_GetConfigBindingList(string uid);

			[OperationContract]
			bool XMLConfig_UpdateConfigObject(XmlConfigObject configObj);

			/// <summary>
			/// The binding list is a params array, so a call with only uid sends an empty list.
			/// </summary>
			[OperationContract]
			bool XMLConfig_UpdateConfigBindingList(string uid, params string[] uidBindingList);

			[OperationContract]
			Dictionary<string, string> XMLConfig_EnumerateTemplateNames();

			[OperationContract]
			List<XmlConfigObject> XMLConfig_GetTemplates(params string[] uids);			

			/// <summary>
			/// Registry keys follow the template as a params array, and the result is a string.
			/// </summary>
			[OperationContract]
			string XMLConfig_CreateTemplate(XmlConfigObject template, params XmlConfigRegKey[] regkeys);

			[OperationContract]
			bool XMLConfig_TemplateNameExists(string templateName);

			[OperationContract]
			bool XMLConfig_ExportTemplate(string uid, string exportPath);

			/// <summary>
			/// A caller that omits the new name or description sends null for each.
			/// </summary>
			[OperationContract]
			bool XMLConfig_ImportTemplate(string importFileName, string newTemplateName = null,
				string newTemplateDescription = null);

			[OperationContract]
			bool XMLConfig_CopyTemplate(string uid, string newTemplateName, string newDescription = null);

			[OperationContract]
			bool XMLConfig_RenameTemplate(string uid, string newTemplateName, string newDescription = null);

			[OperationContract]
			bool XMLConfig_DeleteConfig(string uid);

			[OperationContract]
			List<string> XMLConfig_EnumerateRegKeys(string uid);

			[OperationContract]
			XmlConfigRegKey XMLConfig_GetRegKey(string uid, string keyPath);


			[OperationContract]
			bool XMLConfig_SaveRegKey(string uid, XmlConfigRegKey regkey);


			[OperationContract]
			List<XmlConfigRegKey> XMLConfig_GetRegKeys(string uid);


			[OperationContract]
			bool XMLConfig_SaveRegKeys(string uid, List<XmlConfigRegKey> regkeys);

			[OperationContract]
			bool XMLConfig_DeleteRegKey(string uid, string keyPath);
			

			/// <summary>
			/// Deletes by int id, while XMLConfig_DeleteRegKey deletes by uid and key path.
			/// </summary>
			[OperationContract]
			bool XMLConfig_DeleteRegKeyId(int regKeyId);


			[OperationContract]
			bool XMLConfig_DeleteRegKeys(string uid, params string[] keyPaths);
			

			/// <summary>
			/// With params, a call with no ids sends an empty array.
			/// </summary>
			[OperationContract]
			bool XMLConfig_DeleteRegKeyIds(params int[] regKeyIds);

			[OperationContract]
			bool XmlConfig_RetrieveHtmlGui(string uid);

			[OperationContract]
			List<string> HtmlGui_Enumerate();

		#endregion


		#region Session Naming Management

			/* Session Naming related service contracts */
			[OperationContract]
			int SN_LeaseSessionIndex(string rule, int nbDigit);

			/// <summary>
			/// Takes the same rule string as SN_LeaseSessionIndex together with the int it
			/// returned.
			/// </summary>
			[OperationContract]
			void SN_ReleaseSessionIndex(string rule, int index);

		#endregion


		#region Sysprep
			
			/* Sysprep related contracts */
			[OperationContract]
			string[] Sysprep_EnumerateSettings();

			[OperationContract]
			bool Sysprep_SettingsExist(string name);

			[OperationContract]
			string Sysprep_GetSettings(string name);
			
			/// <summary>
			/// Settings travel as one XML string keyed by name.
			/// </summary>
			[OperationContract]
			bool Sysprep_SaveSettings(string name, string xmlSettings);

			[OperationContract]
			bool Sysprep_RemoveSettings(string name);

		#endregion


		#region Client Update Management

			[OperationContract]
			bool WinClientUpdate_Exists(string name);

			[OperationContract]
			List<WinUpdate> WinClientUpdate_GetList();

			[OperationContract]
			WinUpdate WinClientUpdate_Get(string name);

			[OperationContract]
			bool WinClientUpdate_Save(WinUpdate update);

			[OperationContract]
			bool WinClientUpdate_Remove(string name);

			/// <summary>
			/// Sends the whole WinUpdate object along with the new name.
			/// </summary>
			[OperationContract]
			bool WinClientUpdate_Rename(WinUpdate update, string newName);

			[OperationContract]
			bool WinClientUpdate_Export(string name, string exportFilename);

			[OperationContract]
			bool WinClientUpdate_Import(string importFilename);

		#endregion


		#region Auto Naming Management

			[OperationContract]
			List<AutoNamingSettings> AutoNaming_GetList();

			[OperationContract]
			AutoNamingSettings AutoNaming_Get(string mac);

			[OperationContract]
			bool AutoNaming_AddSettings(AutoNamingSettings settings);

			[OperationContract]
			bool AutoNaming_Remove(string mac);

			[OperationContract]
			bool AutoNaming_AddRange(List<AutoNamingSettings> list);

			/// <summary>
			/// Removes entries by MAC string, while AutoNaming_RemoveRange takes whole settings
			/// objects.
			/// </summary>
			[OperationContract]
			bool AutoNaming_RemoveMacRange(List<string> macList);

			[OperationContract]
			bool AutoNaming_RemoveRange(List<AutoNamingSettings> list);

			/* Domain Account management for auto-naming */
			[OperationContract]
			bool AutoNaming_RetrieveDACredentials(ref string domain, ref string domainOu, ref string username,
				ref string password);

			/// <summary>
			/// Saves the same four strings that AutoNaming_RetrieveDACredentials fills through its
			/// ref parameters.
			/// </summary>
			[OperationContract]
			bool AutoNaming_SaveDACredentials(string domain, string domainOu, string username, string password);

		#endregion


		#region MgrWebConsole Plugin Management

			/* MgrWebConsole Plugin related service contracts */
			[OperationContract]
			List<IMgrWebConsolePlugin> ConsolePlugin_EnumeratePlugins(int uid);

			[OperationContract]
			List<string> ConsolePlugin_EnumerateSupportedPlugins(int uid);

			[OperationContract]
			string ConsolePlugin_GetIconBase64(string pluginName, MgrConsolePluginIconType type);

			[OperationContract]
			List<ClientConnection> ConsolePlugin_EnumerateConnections(string pluginName, int uid);

			[OperationContract]
			List<ClientConnection> ConsolePlugin_EnumerateAllConnections(string tcid);

			[OperationContract]
			string ConsolePlugin_GetXmlDefinition(string pluginName);

			[OperationContract]
			bool ConsolePlugin_HasClient(string pluginName, int uid);

			[OperationContract]
			bool ConsolePlugin_CanDo(string pluginName, int uid, MgrConsolePluginOperation op);

			/// <summary>
			/// Returns object, so whatever runtime type comes back must be a known type on both
			/// sides for WCF to deserialize it; the same holds for the object parameter of
			/// ConsolePlugin_SaveSettings.
			/// </summary>
			[OperationContract]
			object ConsolePlugin_GetNewSettings(string pluginName, int uid);

			[OperationContract]
			object ConsolePlugin_GetSettings(string pluginName, int uid, string name);

			[OperationContract]
			void ConsolePlugin_SaveSettings(string pluginName, int uid, object settings);

			[OperationContract]
			void ConsolePlugin_DeleteSettings(string pluginName, int uid, string name);

			/// <summary>
			/// The two int ids are srcid and dstid, with name between them, so their order matters
			/// at the call site.
			/// </summary>
			[OperationContract]
			void ConsolePlugin_CopySettings(string pluginName, int srcid, string name, int dstid);

			[OperationContract]
			bool ConsolePlugin_ExistsSettings(string pluginName, int uid, string name);

		#endregion

		#region NoVNC Plugin Management

			/* NoVNC Plugin related service contracts */
			[OperationContract]
			string NoVnc_GetAuthCookie(string tcId);
		
		#endregion

		#region Access Control

			[OperationContract]
			AccessControlSettings AccessControl_GetSettings();

			[OperationContract]
			bool AccessControl_SaveSettings(AccessControlSettings settings);

			[OperationContract]
			bool AccessControl_RoleExists(string sidString);

			[OperationContract]
			AccessRole AccessControl_GetRole(string sidString);

			[OperationContract]
			List<AccessRole> AccessControl_GetRoles();

			/// <summary>
			/// A caller that omits both arguments sends groupId 0 and fullHierarchy false.
			/// </summary>
			[OperationContract]
			List<PrivilegeGroup> AccessControl_GetPrivilegeGroups(int groupId = 0, bool fullHierarchy = false);

			/// <summary>
			/// Omitted optional arguments send groupId 0 and getParentIfNone false.
			/// </summary>
			[OperationContract]
			PrivilegeGroup AccessControl_GetPrivilegeGroup(string sidString, int groupId = 0, bool getParentIfNone = false);

			/// <summary>
			/// groupId is required here because the params array follows it.
			/// </summary>
			[OperationContract]
			bool AccessControl_DeletePrivilegeGroup(int groupId, params string[] sidStrings);

			[OperationContract]
			bool AccessControl_InsertOrUpdatePrivileges(params PrivilegeGroup[] privGroups);
			
			[OperationContract]
			bool AccessControl_AddOrUpdateRole(params AccessRole[] roles);

			[OperationContract]
			bool AccessControl_DeleteRole(params AccessRole[] roles);

			[OperationContract]
			bool AccessControl_PrivilegeSetExists(string sidString, int groupId = 0);

			/// <summary>
			/// Takes the same sid string and optional groupId as AccessControl_PrivilegeSetExists.
			/// </summary>
			[OperationContract]
			PrivilegeList AccessControl_GetPrivilegeSet(string sidString, int groupId = 0);

			[OperationContract]
			List<PrivilegeList> AccessControl_GetPrivilegeSets();

			[OperationContract]
			bool AccessControl_AddOrUpdatePrivilegeSet(params PrivilegeList[] privSets);

			[OperationContract]
			bool AccessControl_DeletePrivilegeSet(params PrivilegeList[] privSets);

			[OperationContract]
			List<AclAuditLogEntry> AccessControl_GetAuditLog();

		#endregion


        #region CC Authorization Codes
			[OperationContract]
			List<AuthorizationCode> CCA_GetList();

			[OperationContract]
			bool CCA_Add(string code, string description);

			/// <summary>
			/// Takes the old code to identify the entry along with its new code and description.
			/// </summary>
			[OperationContract]
			bool CCA_Update(string oldcode, string code, string description);

			/// <summary>
			/// Takes a parameter named id, while CCA_Add and CCA_Update work with codes.
			/// </summary>
			[OperationContract]
			bool CCA_Delete(string id);

			[OperationContract]
			bool CCA_ClearAll();

			[OperationContract]
			bool CC_NotifyCC();

			[OperationContract]
			string GetSwat();
		#endregion


		#region BIOS Management

			[OperationContract]
			List<BiosInfo> Bios_EnumInstalled();

			/// <summary>
			/// Unlike Firmware_IsCompatibleWith, this check takes no Version argument.
			/// </summary>
			[OperationContract]
			bool Bios_IsCompatibleWith(string biosName, string model);

			[OperationContract]
			bool Bios_IsInstalled(string biosName);

			[OperationContract]
			bool Bios_Install(string biosPackageName);

			[OperationContract]
			bool Bios_InstallFromUnc(string biosUncPath, string fullUsername, string password);

			[OperationContract]
			bool Bios_Remove(string biosName);

			/// <summary>
			/// Takes the client id and the BIOS name, the same shape as Firmware_Upgrade.
			/// </summary>
			[OperationContract]
			bool Bios_Flash(string id, string biosName);

		#endregion
	}
}
