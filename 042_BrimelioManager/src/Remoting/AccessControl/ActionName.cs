/*
 * Names each remote action the manager accepts and tags each one with a Privilege attribute that
 * lists the privileges tied to that action. No member has an explicit value, so each takes the
 * next int after the member declared before it, starting at zero, and declaration order alone
 * fixes every action's number. The privilege lists exist only as attribute metadata, so they
 * matter only to code that reads them by reflection, and editing a list never changes a member's
 * number. The regions group members for the editor only and have no effect on values or
 * attributes.
 */
using System;

namespace Brimelio.Manager.Remoting.AccessControl
{
    /// <summary>
    /// Defines RPC action name enumerations
    /// </summary>
    [Serializable]
    public enum ActionName
    {
        #region Common

        /// <summary>
        /// Authorize is declared first, so its value is 0, and every later member counts up by one
        /// in declaration order. All fifteen Common members, Authorize through GetSwat, list only
        /// GeneralAuthorization, so their values run from 0 to 14.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        Authorize,
        /// <summary>
        /// LogOff takes the value 1 because it is declared second. Moving it, or putting anything
        /// above it, changes that number, and any stored or sent value of 1 would then name a
        /// different action.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        LogOff,
        /// <summary>
        /// GetRemotingVersion (2) and Remoting_GetVersion (3) are separate members with separate
        /// numbers and separate attribute lists, even though their names overlap. Changing the
        /// privilege list on one does not change the other.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        GetRemotingVersion,
        [Privilege(Privilege.GeneralAuthorization)]
        Remoting_GetVersion,
        [Privilege(Privilege.GeneralAuthorization)]
        Remoting_GetServiceProperty,
        /// <summary>
        /// Console_Register (5) and Console_Unregister (6) list the same single privilege. Neither
        /// the attribute nor the enum ties one call to the other, so any order between them is
        /// enforced elsewhere if at all.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        Console_Register,
        [Privilege(Privilege.GeneralAuthorization)]
        Console_Unregister,
        /// <summary>
        /// These four UI-element queries come in pairs: authorized or unauthorized, elements or
        /// names. All four list only GeneralAuthorization, so none of them needs a privilege beyond
        /// the one every Common member lists.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        GetAuthorizedUiElements,
        [Privilege(Privilege.GeneralAuthorization)]
        GetAuthorizedUiElementNames,
        [Privilege(Privilege.GeneralAuthorization)]
        GetUnauthorizedUiElements,
        [Privilege(Privilege.GeneralAuthorization)]
        GetUnauthorizedUiElementNames,
        /// <summary>
        /// HasAccess, HasPrivilege and HasPrivileges (11 to 13) list only GeneralAuthorization.
        /// Asking whether a privilege is held is therefore not itself tied to the privilege being
        /// asked about.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        HasAccess,
        [Privilege(Privilege.GeneralAuthorization)]
        HasPrivilege,
        [Privilege(Privilege.GeneralAuthorization)]
        HasPrivileges,
        /// <summary>
        /// GetSwat is the last Common member, with value 14. A new member added anywhere above it
        /// would push GetSwat to 15 and shift every later member by one as well.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        GetSwat,

        #endregion

        #region ThinClient_DmiBroker_Methods
        
        /// <summary>
        /// ThinClient_Count follows GetSwat, so it takes the value 15. The thirty-one members of
        /// this region run from 15 to ThinClient_GetRdpEndPoint at 45, and the lookup members at
        /// the top all list only GeneralAuthorization.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_Count,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_Discovery,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_Get,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_GetActiveUser,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_GetAllIdList,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_GetAllIpList,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_GetClientListWhere,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_GetGroupClientList,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_GetGroupIdList,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_GetGroupMember,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_GetIdListWhere,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_GetIpList,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_GetRootClientList,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_GetRootIdList,
        /// <summary>
        /// ThinClient_Refresh and ThinClient_RefreshClients list only GeneralAuthorization.
        /// ThinClientGroup_Refresh further down lists RefreshGroup as well.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_Refresh,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_RefreshClients,
        /// <summary>
        /// ThinClient_Reregister and ThinClient_ReregisterClients list the same three privileges:
        /// RenameClient, SendClientConfiguration and UpdateClientFirmware.
        /// ThinClientGroup_Reregister lists the same three, but each member keeps its own copy of
        /// the list, so a change to one must be repeated by hand on the others to keep them alike.
        /// </summary>
        [Privilege(Privilege.RenameClient, Privilege.SendClientConfiguration, Privilege.UpdateClientFirmware)]
        ThinClient_Reregister,
        [Privilege(Privilege.RenameClient, Privilege.SendClientConfiguration, Privilege.UpdateClientFirmware)]
        ThinClient_ReregisterClients,
        /// <summary>
        /// ThinClient_UpdateCount and the two WaitFor members list only GeneralAuthorization, like
        /// the lookups above the Reregister pair. The members from AddLogicalClient onward each
        /// list a privilege specific to editing entries.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_UpdateCount,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_WaitForOffline,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_WaitForOnline,
        /// <summary>
        /// ThinClient_AddLogicalClient lists CopyThinClientEntryIntoGroup rather than an insert
        /// privilege. It is the only member in the enum that lists that privilege.
        /// </summary>
        [Privilege(Privilege.CopyThinClientEntryIntoGroup)]
        ThinClient_AddLogicalClient,
        /// <summary>
        /// ThinClient_Clear and ThinClient_Delete both list DeleteThinClientEntry alone.
        /// </summary>
        [Privilege(Privilege.DeleteThinClientEntry)]
        ThinClient_Clear,
        [Privilege(Privilege.DeleteThinClientEntry)]
        ThinClient_Delete,
        /// <summary>
        /// ThinClient_DeleteFromGroup lists both RemoveThinClientEntryFromGroup and
        /// DeleteThinClientEntry. It is the only member that lists RemoveThinClientEntryFromGroup.
        /// </summary>
        [Privilege(Privilege.RemoveThinClientEntryFromGroup, Privilege.DeleteThinClientEntry)]
        ThinClient_DeleteFromGroup,
        [Privilege(Privilege.MoveThinClientEntryIntoGroup)]
        ThinClient_Move,
        /// <summary>
        /// ThinClient_RegisterXpHost lists MoveThinClientEntryIntoGroup, the same single privilege
        /// as ThinClient_Move above it.
        /// </summary>
        [Privilege(Privilege.MoveThinClientEntryIntoGroup)]
        ThinClient_RegisterXpHost,
        /// <summary>
        /// ThinClient_UpdateEntry is the only member that lists AddEditThinClientInfo.
        /// </summary>
        [Privilege(Privilege.AddEditThinClientInfo)]
        ThinClient_UpdateEntry,
        /// <summary>
        /// ThinClient_GetVncEndPoint (43), NoVnc_GetAuthCookie (44) and ThinClient_GetRdpEndPoint
        /// (45) all list VncConnect alone, including the RDP endpoint. NoVnc_GetAuthCookie lacks
        /// the ThinClient_ prefix, but it sits in this region and its number follows from its place
        /// in the sequence.
        /// </summary>
        [Privilege(Privilege.VncConnect)]
        ThinClient_GetVncEndPoint,
        [Privilege(Privilege.VncConnect)]
        NoVnc_GetAuthCookie,
        [Privilege(Privilege.VncConnect)]
        ThinClient_GetRdpEndPoint,

        #endregion

        #region Autonaming_Methods

		/// <summary>
		/// SET_COMPUTER_NAME comes right after ThinClient_GetRdpEndPoint, so its value is 46. All
		/// fifteen members of this region, 46 to 60, list RenameClient alone. The tab indentation
		/// here differs from the lines above, but whitespace has no effect on values.
		/// </summary>
		[Privilege(Privilege.RenameClient)]
		SET_COMPUTER_NAME,
		[Privilege(Privilege.RenameClient)]
		JOIN_DOMAIN,
		[Privilege(Privilege.RenameClient)]
		JOIN_WORKGROUP,
		[Privilege(Privilege.RenameClient)]
		RENAME_AND_JOIN_DOMAIN,
		[Privilege(Privilege.RenameClient)]
		RENAME_IN_DOMAIN,
		[Privilege(Privilege.RenameClient)]
		UNJOIN_DOMAIN_OR_WORKGROUP,
		/// <summary>
		/// The AutoNaming_ members, which add, get, list and remove ranges and settings, list the
		/// same RenameClient privilege as the domain and workgroup actions above them.
		/// </summary>
		[Privilege(Privilege.RenameClient)]
		AutoNaming_AddRange,
		[Privilege(Privilege.RenameClient)]
		AutoNaming_AddSettings,
		[Privilege(Privilege.RenameClient)]
		AutoNaming_Get,
		[Privilege(Privilege.RenameClient)]
		AutoNaming_GetList,
		[Privilege(Privilege.RenameClient)]
		AutoNaming_Remove,
		[Privilege(Privilege.RenameClient)]
		AutoNaming_RemoveMacRange,
		[Privilege(Privilege.RenameClient)]
		AutoNaming_RemoveRange,
		/// <summary>
		/// AutoNaming_RetrieveDACredentials and AutoNaming_SaveDACredentials also list only
		/// RenameClient. Reading and saving these credentials are tied to the same single privilege
		/// as renaming a client.
		/// </summary>
		[Privilege(Privilege.RenameClient)]
		AutoNaming_RetrieveDACredentials,
		[Privilege(Privilege.RenameClient)]
		AutoNaming_SaveDACredentials,

        #endregion

        #region ThinClient_Group_Methods
        
        /// <summary>
        /// ThinClientGroup_ClientCount follows AutoNaming_SaveDACredentials, so its value is 61.
        /// This region's twenty-four members run from 61 to 84, and the eleven read members from
        /// ClientCount to IsChild list only GeneralAuthorization.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClientGroup_ClientCount,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClientGroup_Get,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClientGroup_FindId,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClientGroup_GetNamePath,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClientGroup_GetAllIdList,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClientGroup_GetAllNames,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClientGroup_GetGroups,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClientGroup_GetIdList,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClientGroup_GetWithClientList,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClientGroup_GetWithClientListWhere,
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClientGroup_IsChild,
        /// <summary>
        /// ThinClientGroup_Refresh lists two privileges, GeneralAuthorization and RefreshGroup. It
        /// is the only member whose list pairs GeneralAuthorization with another privilege.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization, Privilege.RefreshGroup)]
        ThinClientGroup_Refresh,
        [Privilege(Privilege.RenameClient, Privilege.SendClientConfiguration, Privilege.UpdateClientFirmware)]
        ThinClientGroup_Reregister,
        /// <summary>
        /// From ThinClientGroup_ChangeParent down, each group change lists one privilege of its
        /// own: MoveGroup, DeleteGroup, CopyGroup, CreateNewGroup, RepopulateGroup,
        /// EditGroupProperties or ManageGroupAutoConfiguration.
        /// </summary>
        [Privilege(Privilege.MoveGroup)]
        ThinClientGroup_ChangeParent,
        [Privilege(Privilege.DeleteGroup)]
        ThinClientGroup_Delete,
        [Privilege(Privilege.CopyGroup)]
        ThinClientGroup_Duplicate,
        /// <summary>
        /// ThinClientGroup_Insert and ThinClientGroup_InsertGroupObject both list CreateNewGroup,
        /// so either form of insert is tied to the same privilege.
        /// </summary>
        [Privilege(Privilege.CreateNewGroup)]
        ThinClientGroup_Insert,
        [Privilege(Privilege.CreateNewGroup)]
        ThinClientGroup_InsertGroupObject,
        /// <summary>
        /// All four Rebuild members list RepopulateGroup alone, whether or not their names include
        /// a refresh step.
        /// </summary>
        [Privilege(Privilege.RepopulateGroup)]
        ThinClientGroup_RebuildAndRefreshAllGroups,
        [Privilege(Privilege.RepopulateGroup)]
        ThinClientGroup_RebuildAndRefreshClientList,
        [Privilege(Privilege.RepopulateGroup)]
        ThinClientGroup_RebuildClientList,
        [Privilege(Privilege.RepopulateGroup)]
        ThinClientGroup_RebuildWithClientList,
        [Privilege(Privilege.EditGroupProperties)]
        ThinClientGroup_Update,
        /// <summary>
        /// ThinClientGroup_UpdateConfiguredClientList lists ManageGroupAutoConfiguration. That same
        /// privilege appears on many configuration and RPC members below.
        /// </summary>
        [Privilege(Privilege.ManageGroupAutoConfiguration)]
        ThinClientGroup_UpdateConfiguredClientList,

        #endregion

        #region RPC_Methods

        /// <summary>
        /// RPC_GetIdList follows the last ThinClientGroup member, so its value is 85. The seven
        /// list and lookup members from here to RPC_GetOpListWhere (85 to 91) list only
        /// GeneralAuthorization.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        RPC_GetIdList,
        [Privilege(Privilege.GeneralAuthorization)]
        RPC_GetIdListLimit,
        [Privilege(Privilege.GeneralAuthorization)]
        RPC_GetIdListWhere,
        [Privilege(Privilege.GeneralAuthorization)]
        RPC_GetOp,
        [Privilege(Privilege.GeneralAuthorization)]
        RPC_GetOpList,
        [Privilege(Privilege.GeneralAuthorization)]
        RPC_GetOpListLimit,
        [Privilege(Privilege.GeneralAuthorization)]
        RPC_GetOpListWhere,
        /// <summary>
        /// RPC_BeginCall (92) lists twenty-seven privileges, covering power, logoff, shutdown, VNC,
        /// rename, ownership, write filter, agent, password, autologon, update package, firmware,
        /// configuration, image, recovery, PXE relay and group auto-configuration.
        /// </summary>
        [Privilege(
            Privilege.PowerOnClient, Privilege.LogOffUser, Privilege.ShutdownClient, Privilege.VncConnect,
            Privilege.RenameClient, Privilege.TakeOwnershipOfClient, Privilege.EnableDisableWriteFilter,
            Privilege.CommitWriteFilter, Privilege.UpdateAgentSoftware, Privilege.SetLocalAdminPassword,
            Privilege.ConfigureAutoLogon, Privilege.ExecuteUpdatePackage, Privilege.EnableVncPrompting,
            Privilege.ManageFirmwarePackages, Privilege.UpdateClientFirmware,
            Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.CloneClientConfiguration,
            Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.ResetToFactory,
            Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode,
            Privilege.BackupRestoreSystemImage, Privilege.EnablePxeRelay, Privilege.ManageGroupAutoConfiguration)]
        RPC_BeginCall,
        /// <summary>
        /// RPC_BeginMultiple (93) lists twenty-five privileges: the RPC_BeginCall list without
        /// VncConnect and RenameClient. Keep that difference in mind when adding a privilege to the
        /// three long RPC lists, because each is written out separately.
        /// </summary>
        [Privilege(
            Privilege.PowerOnClient, Privilege.LogOffUser, Privilege.ShutdownClient,
            Privilege.TakeOwnershipOfClient, Privilege.EnableDisableWriteFilter, Privilege.CommitWriteFilter,
            Privilege.UpdateAgentSoftware, Privilege.SetLocalAdminPassword, Privilege.ConfigureAutoLogon,
            Privilege.ExecuteUpdatePackage, Privilege.EnableVncPrompting, Privilege.ManageFirmwarePackages,
            Privilege.UpdateClientFirmware,
            Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.CloneClientConfiguration,
            Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.ResetToFactory,
            Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode,
            Privilege.BackupRestoreSystemImage, Privilege.EnablePxeRelay, Privilege.ManageGroupAutoConfiguration)]
        RPC_BeginMultiple,
        /// <summary>
        /// RPC_CallAndWait (94) lists the same twenty-seven privileges, in the same order, as
        /// RPC_BeginCall. A privilege added to one of the two must also be added to the other, or
        /// the two lists drift apart.
        /// </summary>
        [Privilege(
            Privilege.PowerOnClient, Privilege.LogOffUser, Privilege.ShutdownClient, Privilege.VncConnect,
            Privilege.RenameClient, Privilege.TakeOwnershipOfClient, Privilege.EnableDisableWriteFilter,
            Privilege.CommitWriteFilter, Privilege.UpdateAgentSoftware, Privilege.SetLocalAdminPassword,
            Privilege.ConfigureAutoLogon, Privilege.ExecuteUpdatePackage, Privilege.EnableVncPrompting,
            Privilege.ManageFirmwarePackages, Privilege.UpdateClientFirmware,
            Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.CloneClientConfiguration,
            Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.ResetToFactory,
            Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode,
            Privilege.BackupRestoreSystemImage, Privilege.EnablePxeRelay, Privilege.ManageGroupAutoConfiguration)]
        RPC_CallAndWait,
        /// <summary>
        /// RPC_ClearList and RPC_ClearItems both list ClearJobsLog, and no other member lists it.
        /// </summary>
        [Privilege(Privilege.ClearJobsLog)]
        RPC_ClearList,
        [Privilege(Privilege.ClearJobsLog)]
        RPC_ClearItems,
        /// <summary>
        /// RPC_CancelJobs (97) lists UpdateClientFirmware alone, not ClearJobsLog and not the long
        /// list on the RPC_Begin members.
        /// </summary>
        [Privilege(Privilege.UpdateClientFirmware)]
        RPC_CancelJobs,

        #endregion

        #region Win_Solo_Methods

        /// <summary>
        /// WAKE_ON_LAN follows RPC_CancelJobs and takes the value 98. Each of these four upper-case
        /// actions lists the one privilege that matches it: PowerOnClient, LogOffUser, or
        /// ShutdownClient for the shutdown pair.
        /// </summary>
        [Privilege(Privilege.PowerOnClient)]
        WAKE_ON_LAN,
        [Privilege(Privilege.LogOffUser)]
        LOGOFF_ACTIVE_USER,
        /// <summary>
        /// SYSTEM_SHUTDOWN and CANCEL_SHUTDOWN both list ShutdownClient, so starting and cancelling
        /// a shutdown are tied to the same privilege.
        /// </summary>
        [Privilege(Privilege.ShutdownClient)]
        SYSTEM_SHUTDOWN,
        [Privilege(Privilege.ShutdownClient)]
        CANCEL_SHUTDOWN,

        #endregion

        #region ThinClient_ConfigGroup_Methods

        /// <summary>
        /// All seventeen ConfigGroup_ read members in this region list only GeneralAuthorization.
        /// The ConfigGroup_ members that change groups are declared later, in the
        /// ClientConfiguration_Methods region, and list ManageConfigurationGroups.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_DomainUserExists,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_ExistingGroup,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_FindGroupId,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_FindTemplateId,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_FindThinClientGroupId,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_Get,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_GetDomainList,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_GetDuplicatedName,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_GetIdList,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_GetList,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_GetLocalUserList,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_GetLocalUserListForMachine,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_GetParent,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_GetPath,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_GetRootId,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_HasChild,
        [Privilege(Privilege.GeneralAuthorization)]
        ConfigGroup_IsChild,

        #endregion

        #region ThinClient_Post_PXE_Methods

        /// <summary>
        /// APPLY_CFG_TEMPLATE, APPLY_GROUP_AUTO_CFG_TEMPLATE and QUEUED_APPLY_CFG_TEMPLATE all list
        /// ApplyTemplateConfiguration and ManageGroupAutoConfiguration.
        /// </summary>
        [Privilege(Privilege.ApplyTemplateConfiguration, Privilege.ManageGroupAutoConfiguration)]
        APPLY_CFG_TEMPLATE,
        [Privilege(Privilege.ApplyTemplateConfiguration, Privilege.ManageGroupAutoConfiguration)]
        APPLY_GROUP_AUTO_CFG_TEMPLATE,
        [Privilege(Privilege.CloneClientConfiguration)]
        CLONE_CLIENT_CFG,
        /// <summary>
        /// FACTORY lists ResetToFactory alone. That privilege also appears on the RPC_Begin members
        /// and on many Reg_ and XMLConfig_ members.
        /// </summary>
        [Privilege(Privilege.ResetToFactory)]
        FACTORY,
        [Privilege(Privilege.GenerateTemplateConfiguration, Privilege.CloneClientConfiguration)]
        GENERATE_CFG_TEMPLATE,
        /// <summary>
        /// PULL_CFG lists RetrieveClientConfiguration, GenerateTemplateConfiguration and
        /// CloneClientConfiguration, the same three as Pharos_GetConfig near the end of the enum.
        /// PUSH_CFG below matches Pharos_SetConfig the same way.
        /// </summary>
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.CloneClientConfiguration)]
        PULL_CFG,
        [Privilege(Privilege.SendClientConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration)]
        PUSH_CFG,
        [Privilege(Privilege.ApplyTemplateConfiguration, Privilege.ManageGroupAutoConfiguration)]
        QUEUED_APPLY_CFG_TEMPLATE,
        
        #endregion

        #region ClientConfiguration_Methods
        
        /// <summary>
        /// Each ClientCfg_ member from here through ClientCfg_UpdateTemplateInfo lists the same six
        /// privileges: EditClientConfiguration, GenerateTemplateConfiguration,
        /// ApplyTemplateConfiguration, CloneClientConfiguration, ManageTemplateConfigurations and
        /// ManageGroupAutoConfiguration.
        /// </summary>
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_AddRemoveConfigFiles,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_CopyTemplate,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_DeleteTemplate,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_EnumAllTemplates,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_EnumTemplates,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_ExportTemplate,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_FindExistingRegKey,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_GetConfigArchiveFileList,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_GetConfigFile,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_GetGroupRegMap,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_GetServerSideConfigPath,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_GetTemplates,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_ImportTemplate,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_PutConfigFile,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_RenameTemplate,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_UpdateTemplateInfo,
        /// <summary>
        /// ClientCfg_UpdateTemplateUuid and ClientCfg_UpdateConfigUuid list four privileges. That
        /// is the six used above without ApplyTemplateConfiguration and CloneClientConfiguration.
        /// </summary>
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_UpdateTemplateUuid,
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_UpdateConfigUuid,
        /// <summary>
        /// ConfigGroup_CanMoveGroup lists ManageConfigurationGroups, like the ConfigGroup_ members
        /// that change groups, even though its name reads as a check. The read members in the
        /// ConfigGroup region list GeneralAuthorization instead.
        /// </summary>
        [Privilege(Privilege.ManageConfigurationGroups)]
        ConfigGroup_CanMoveGroup,
        /// <summary>
        /// ConfigGroup_DeleteGroup lists ManageConfigurationGroups and DeleteClientConfiguration.
        /// It is the only ConfigGroup_ member with a second privilege.
        /// </summary>
        [Privilege(Privilege.ManageConfigurationGroups, Privilege.DeleteClientConfiguration)]
        ConfigGroup_DeleteGroup,
        [Privilege(Privilege.ManageConfigurationGroups)]
        ConfigGroup_DuplicateGroup,
        [Privilege(Privilege.ManageConfigurationGroups)]
        ConfigGroup_Insert,
        [Privilege(Privilege.ManageConfigurationGroups)]
        ConfigGroup_MoveGroup,
        [Privilege(Privilege.ManageConfigurationGroups)]
        ConfigGroup_UpdateInfo,

        #endregion

        #region ClientConfiguration_RPC_Methods

        #region ConsolePlugin

        /// <summary>
        /// All fourteen ConsolePlugin_ members list the same three privileges,
        /// EditClientConfiguration, ManageTemplateConfigurations and ManageGroupAutoConfiguration,
        /// whether they read, enumerate or save.
        /// </summary>
        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_CanDo,
        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_CopySettings,
        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_DeleteSettings,
        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_EnumerateAllConnections,
        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_EnumerateConnections,
        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_EnumeratePlugins,
        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_EnumerateSupportedPlugins,
        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_ExistsSettings,
        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_GetIconBase64,
        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_GetNewSettings,
        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_GetSettings,
        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_GetXmlDefinition,
        /// <summary>
        /// ConsolePlugin_HasClient and ConsolePlugin_SaveSettings use the same three-privilege list
        /// as the read members, so saving settings is not tied to any extra privilege here.
        /// </summary>
        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_HasClient,
        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_SaveSettings,

        #endregion

        #region Regedit

        /// <summary>
        /// Reg_CreateKey starts the eighteen Reg_ members. Each lists at least the same ten
        /// configuration privileges, from RetrieveClientConfiguration through
        /// ManageGroupAutoConfiguration, including DeleteClientConfiguration and ResetToFactory.
        /// </summary>
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_CreateKey,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_DeleteKey,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_DeleteSubKey,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_DeleteValue,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_DuplicateSubKeys,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_DuplicateSubKeysExcluding,
        /// <summary>
        /// Reg_EnumerateSubKeys lists only the ten shared privileges, while Reg_EnumerateValues
        /// just below also lists VncConnect. Enumerating keys and enumerating values are therefore
        /// tied to different sets.
        /// </summary>
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_EnumerateSubKeys,
        /// <summary>
        /// Six Reg_ members list an eleventh privilege, VncConnect: Reg_EnumerateValues,
        /// Reg_GetExport, Reg_GetValue, Reg_OpenKey, Reg_OpenRoot and Reg_OpenRootWithName. The
        /// other twelve Reg_ members list the ten shared privileges.
        /// </summary>
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration, Privilege.VncConnect)]
        Reg_EnumerateValues,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration, Privilege.VncConnect)]
        Reg_GetExport,
        /// <summary>
        /// Reg_GetSubKeyMap lists the ten shared privileges without VncConnect, unlike
        /// Reg_GetExport and Reg_GetValue on either side of it.
        /// </summary>
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_GetSubKeyMap,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration, Privilege.VncConnect)]
        Reg_GetValue,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration, Privilege.VncConnect)]
        Reg_OpenKey,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration, Privilege.VncConnect)]
        Reg_OpenRoot,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration, Privilege.VncConnect)]
        Reg_OpenRootWithName,
        /// <summary>
        /// The rename members and Reg_SetValue list the same ten privileges as Reg_CreateKey, and
        /// none of them lists VncConnect.
        /// </summary>
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_RenameKey,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_RenameSubKey,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_RenameValue,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_SetValue,

        #endregion

        #region XmlConfig

        /// <summary>
        /// XMLConfig_GetConfigObjectId through XMLConfig_UpdateConfigBindingList use the
        /// ten-privilege list shared with the Reg_ members, without VncConnect.
        /// </summary>
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_GetConfigObjectId,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_GetConfigObject,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_FindConfigObject,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_GetConfigBindingList,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_UpdateConfigObject,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_UpdateConfigBindingList,
        /// <summary>
        /// XMLConfig_EnumerateTemplateNames, GetTemplates, CreateTemplate, TemplateNameExists,
        /// ExportTemplate, CopyTemplate and RenameTemplate list five privileges:
        /// GenerateTemplateConfiguration, ApplyTemplateConfiguration, CloneClientConfiguration,
        /// ManageTemplateConfigurations and ManageGroupAutoConfiguration.
        /// </summary>
        [Privilege(Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_EnumerateTemplateNames,
        [Privilege(Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_GetTemplates,
        [Privilege(Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_CreateTemplate,
        [Privilege(Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_TemplateNameExists,
        [Privilege(Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_ExportTemplate,
        /// <summary>
        /// XMLConfig_ImportTemplate lists EditClientConfiguration on top of the five template
        /// privileges. That gives the same six as ClientCfg_ImportTemplate.
        /// </summary>
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_ImportTemplate,
        [Privilege(Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_CopyTemplate,
        [Privilege(Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_RenameTemplate,
        /// <summary>
        /// XMLConfig_DeleteConfig lists eight privileges: the ten shared configuration privileges
        /// without RetrieveClientConfiguration and SendClientConfiguration.
        /// </summary>
        [Privilege(Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_DeleteConfig,
        /// <summary>
        /// The registry-key members of XMLConfig, from EnumerateRegKeys through DeleteRegKeyIds,
        /// all return to the full ten-privilege list, whether they read, save or delete.
        /// </summary>
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_EnumerateRegKeys,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_GetRegKey,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_SaveRegKey,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_GetRegKeys,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_SaveRegKeys,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_DeleteRegKey,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_DeleteRegKeyId,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_DeleteRegKeys,
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_DeleteRegKeyIds,
        /// <summary>
        /// XmlConfig_RetrieveHtmlGui spells its prefix XmlConfig, while the members above use
        /// XMLConfig. A case-sensitive match on enum names or prefixes treats it apart from them.
        /// It lists the same ten privileges.
        /// </summary>
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XmlConfig_RetrieveHtmlGui,

        #endregion

        #region HtmlGui

        /// <summary>
        /// HtmlGui_Enumerate is the only member in its region and lists the same ten configuration
        /// privileges as the Reg_ members without VncConnect.
        /// </summary>
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        HtmlGui_Enumerate,

        #endregion

        #endregion

        #region ThinClient_2_Methods

        /// <summary>
        /// The ThinClient_2_Methods region opened here runs through CC_NotifyCC and encloses the
        /// Firmware, Recovery, SystemTasks, DiscoverySettings and AccessControl regions. The
        /// nesting only groups lines for the editor. Win_IsPxeRelayEnabled and
        /// Win_IsVncPromptEnabled list only GeneralAuthorization.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        Win_IsPxeRelayEnabled,
        [Privilege(Privilege.GeneralAuthorization)]
        Win_IsVncPromptEnabled,
		/// <summary>
		/// COMMIT_EWF lists three privileges, CommitWriteFilter, UpdateAgentSoftware and
		/// ExecuteUpdatePackage. SET_EWF_STATE below lists only EnableDisableWriteFilter.
		/// </summary>
		[Privilege(Privilege.CommitWriteFilter, Privilege.UpdateAgentSoftware, Privilege.ExecuteUpdatePackage)]
		COMMIT_EWF,
		/// <summary>
		/// ENABLE_PXE_RELAY and Win_EnablePxeRelay both list EnablePxeRelay. ENABLE_VNC_PROMPT and
		/// Win_EnableVncPrompt both list EnableVncPrompting. Each pair member has its own number
		/// and its own list.
		/// </summary>
		[Privilege(Privilege.EnablePxeRelay)]
		ENABLE_PXE_RELAY,
		[Privilege(Privilege.EnableVncPrompting)]
		ENABLE_VNC_PROMPT,
		[Privilege(Privilege.ExecuteUpdatePackage)]
		EXECUTE_WIN_UPDATE,
		/// <summary>
		/// INSTALL_LATEST_XTA and INSTALL_XTA both list UpdateAgentSoftware alone. The Xta_ package
		/// queries further down also list ManageAgentSofwarePackages.
		/// </summary>
		[Privilege(Privilege.UpdateAgentSoftware)]
		INSTALL_LATEST_XTA,
		[Privilege(Privilege.UpdateAgentSoftware)]
		INSTALL_XTA,
		/// <summary>
		/// RESEAL, SYSPREP and all five Sysprep_ settings members list CloneSystemImage alone.
		/// </summary>
		[Privilege(Privilege.CloneSystemImage)]
		RESEAL,
		[Privilege(Privilege.SetLocalAdminPassword)]
		SET_ADMIN_PASSWORD,
		/// <summary>
		/// SET_AUTO_LOGON_INFO, Win_GetAutoLogonInfo and Win_SetAutoLogonInfo all list
		/// ConfigureAutoLogon alone.
		/// </summary>
		[Privilege(Privilege.ConfigureAutoLogon)]
		SET_AUTO_LOGON_INFO,
		[Privilege(Privilege.EnableDisableWriteFilter)]
		SET_EWF_STATE,
		[Privilege(Privilege.CloneSystemImage)]
		SYSPREP,
		[Privilege(Privilege.TakeOwnershipOfClient)]
		TAKE_OWNERSHIP,
		/// <summary>
		/// SN_LeaseSessionIndex and SN_ReleaseSessionIndex both list SendClientConfiguration.
		/// Leasing and releasing are separate members, and nothing in the enum ties one call to the
		/// other.
		/// </summary>
		[Privilege(Privilege.SendClientConfiguration)]
		SN_LeaseSessionIndex,
		[Privilege(Privilege.SendClientConfiguration)]
		SN_ReleaseSessionIndex,
		[Privilege(Privilege.CloneSystemImage)]
		Sysprep_EnumerateSettings,
		[Privilege(Privilege.CloneSystemImage)]
		Sysprep_GetSettings,
		[Privilege(Privilege.CloneSystemImage)]
		Sysprep_RemoveSettings,
		[Privilege(Privilege.CloneSystemImage)]
		Sysprep_SaveSettings,
		[Privilege(Privilege.CloneSystemImage)]
		Sysprep_SettingsExist,
		[Privilege(Privilege.EnablePxeRelay)]
		Win_EnablePxeRelay,
		[Privilege(Privilege.EnableVncPrompting)]
		Win_EnableVncPrompt,
		/// <summary>
		/// Win_EnumProcesses lists ViewProcesses and KillProcesses, while Win_KillProcess lists
		/// only KillProcesses. These are the only members that list either privilege.
		/// </summary>
		[Privilege(Privilege.ViewProcesses, Privilege.KillProcesses)]
		Win_EnumProcesses,
		[Privilege(Privilege.ConfigureAutoLogon)]
		Win_GetAutoLogonInfo,
		[Privilege(Privilege.KillProcesses)]
		Win_KillProcess,
		/// <summary>
		/// Win_RetrieveAdminPassword lists SetLocalAdminPassword and ConfigureAutoLogon.
		/// SET_ADMIN_PASSWORD lists only the first of the two.
		/// </summary>
		[Privilege(Privilege.SetLocalAdminPassword, Privilege.ConfigureAutoLogon)]
		Win_RetrieveAdminPassword,
		[Privilege(Privilege.ConfigureAutoLogon)]
		Win_SetAutoLogonInfo,
		/// <summary>
		/// The WinClientUpdate_ reads, Exists, Get and GetList, list ManageUpdatePackages and
		/// ExecuteUpdatePackage. Export, Import, Remove, Rename and Save list ManageUpdatePackages
		/// alone.
		/// </summary>
		[Privilege(Privilege.ManageUpdatePackages, Privilege.ExecuteUpdatePackage)]
		WinClientUpdate_Exists,
		[Privilege(Privilege.ManageUpdatePackages)]
		WinClientUpdate_Export,
		[Privilege(Privilege.ManageUpdatePackages, Privilege.ExecuteUpdatePackage)]
		WinClientUpdate_Get,
		[Privilege(Privilege.ManageUpdatePackages, Privilege.ExecuteUpdatePackage)]
		WinClientUpdate_GetList,
		[Privilege(Privilege.ManageUpdatePackages)]
		WinClientUpdate_Import,
		[Privilege(Privilege.ManageUpdatePackages)]
		WinClientUpdate_Remove,
		[Privilege(Privilege.ManageUpdatePackages)]
		WinClientUpdate_Rename,
		[Privilege(Privilege.ManageUpdatePackages)]
		WinClientUpdate_Save,
		/// <summary>
		/// The three Xta_ package queries list ManageAgentSofwarePackages and UpdateAgentSoftware.
		/// The privilege name is used exactly as the Privilege type spells it, so it must be typed
		/// the same way when reused.
		/// </summary>
		[Privilege(Privilege.ManageAgentSofwarePackages, Privilege.UpdateAgentSoftware)]
		Xta_EnumeratePackages,
		[Privilege(Privilege.ManageAgentSofwarePackages, Privilege.UpdateAgentSoftware)]
		Xta_EnumeratePackageVersions,
		[Privilege(Privilege.ManageAgentSofwarePackages, Privilege.UpdateAgentSoftware)]
		Xta_GetLatestVersion,

		#region Firmware_Producer_Methods

		/// <summary>
		/// Firmware_EnumInstalled, IsCompatibleWith and IsInstalled list both
		/// ManageFirmwarePackages and UpdateClientFirmware.
		/// </summary>
		[Privilege(Privilege.ManageFirmwarePackages, Privilege.UpdateClientFirmware)]
		Firmware_EnumInstalled,
		/// <summary>
		/// Firmware_Install, Firmware_InstallFromUnc and Firmware_Remove list
		/// ManageFirmwarePackages alone.
		/// </summary>
		[Privilege(Privilege.ManageFirmwarePackages)]
		Firmware_Install,
		[Privilege(Privilege.ManageFirmwarePackages)]
		Firmware_InstallFromUnc,
		[Privilege(Privilege.ManageFirmwarePackages, Privilege.UpdateClientFirmware)]
		Firmware_IsCompatibleWith,
		[Privilege(Privilege.ManageFirmwarePackages, Privilege.UpdateClientFirmware)]
		Firmware_IsInstalled,
        /// <summary>
        /// Firmware_IsDFWCompatible lists UpdateClientFirmware alone, unlike the other
        /// compatibility check above it. Its mixed indentation does not affect its value.
        /// </summary>
        [Privilege(Privilege.UpdateClientFirmware)]
        Firmware_IsDFWCompatible,
        [Privilege(Privilege.ManageFirmwarePackages)]
		Firmware_Remove,
		/// <summary>
		/// Firmware_Upgrade and Firmware_FindHosts list UpdateClientFirmware alone.
		/// </summary>
		[Privilege(Privilege.UpdateClientFirmware)]
		Firmware_Upgrade,
		[Privilege(Privilege.UpdateClientFirmware)]
		Firmware_FindHosts,

		#endregion

		#region Firmware

        /// <summary>
        /// FW_INSTALL lists ManageFirmwarePackages, the same as Firmware_Install. The three
        /// FW_UPGRADE variants below each list UpdateClientFirmware alone.
        /// </summary>
        [Privilege(Privilege.ManageFirmwarePackages)]
		FW_INSTALL,
		[Privilege(Privilege.UpdateClientFirmware)]
		FW_UPGRADE,
		[Privilege(Privilege.UpdateClientFirmware)]
		FW_UPGRADE_USE_PEER,
		[Privilege(Privilege.UpdateClientFirmware)]
		FW_UPGRADE_DEFERRABLE,

		#endregion

		#region Remoting
		
		/// <summary>
		/// START_SHADOWING and STOP_SHADOWING list VncConnect, the same single privilege as
		/// ThinClient_GetVncEndPoint and NoVnc_GetAuthCookie.
		/// </summary>
		[Privilege(Privilege.VncConnect)]
		START_SHADOWING,
		[Privilege(Privilege.VncConnect)]
		STOP_SHADOWING,

		#endregion

		#region Recovery_Producer_Methods

		/// <summary>
		/// All ten Recovery_ members in this region, including Recovery_RefreshClientList and
		/// Recovery_RefreshClient, list only GeneralAuthorization.
		/// </summary>
		[Privilege(Privilege.GeneralAuthorization)]
		Recovery_Get,
		[Privilege(Privilege.GeneralAuthorization)]
		Recovery_GetAddressList,
		[Privilege(Privilege.GeneralAuthorization)]
		Recovery_GetClientList,
		[Privilege(Privilege.GeneralAuthorization)]
		Recovery_GetLog,
		[Privilege(Privilege.GeneralAuthorization)]
		Recovery_GetMacHistory,
		[Privilege(Privilege.GeneralAuthorization)]
		Recovery_IsAlive,
		[Privilege(Privilege.GeneralAuthorization)]
		Recovery_IsBusy,
		[Privilege(Privilege.GeneralAuthorization)]
		Recovery_RefreshClientList,
		[Privilege(Privilege.GeneralAuthorization)]
		Recovery_RefreshClient,
		[Privilege(Privilege.GeneralAuthorization)]
		Recovery_UpdateCount,

		#endregion

		#region Recovery_Share_Methods

		/// <summary>
		/// The eleven Share_ members here, which check, list and locate paths, list only
		/// GeneralAuthorization. The Share_ members that create, delete, upload or return
		/// credentials are declared in the next region with image privileges.
		/// </summary>
		[Privilege(Privilege.GeneralAuthorization)]
		Share_CanConnectRemoteShare,
		[Privilege(Privilege.GeneralAuthorization)]
		Share_DirectoryExists,
		[Privilege(Privilege.GeneralAuthorization)]
		Share_Exists,
		[Privilege(Privilege.GeneralAuthorization)]
		Share_FileExists,
		[Privilege(Privilege.GeneralAuthorization)]
		Share_GetDirectoryInfo,
		[Privilege(Privilege.GeneralAuthorization)]
		Share_GetFileSystemInfos,
		[Privilege(Privilege.GeneralAuthorization)]
		Share_GetFileVersionInfos,
		[Privilege(Privilege.GeneralAuthorization)]
		Share_GetImageStoreInfo,
		[Privilege(Privilege.GeneralAuthorization)]
		Share_GetIpUncPath,
		[Privilege(Privilege.GeneralAuthorization)]
		Share_GetUncPath,
		[Privilege(Privilege.GeneralAuthorization)]
		Share_SearchFileSystemInfos,

		#endregion

		#region Recovery_Recovery_Methods

        /// <summary>
        /// SET_FOR_RECOVERY and Recovery_Add list four privileges: CloneSystemImage,
        /// DeploySystemImage, SetClientForRecoveryMode and BackupRestoreSystemImage. Most members
        /// of this region use that list.
        /// </summary>
        [Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage)]
		SET_FOR_RECOVERY,
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage)]
		Recovery_Add,
		/// <summary>
		/// Recovery_Backup, Recovery_BackupWithCreds and Recovery_CancelTask list three privileges:
		/// the four-privilege recovery list without SetClientForRecoveryMode.
		/// </summary>
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage)]
		Recovery_Backup,
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage)]
		Recovery_BackupWithCreds,
		/// <summary>
		/// Recovery_DeployFirmwarePackage lists UpdateClientFirmware, DeploySystemImage and
		/// BackupRestoreSystemImage. It is the only Recovery_ member without CloneSystemImage.
		/// </summary>
		[Privilege(Privilege.UpdateClientFirmware, Privilege.DeploySystemImage,	Privilege.BackupRestoreSystemImage)]
		Recovery_DeployFirmwarePackage,
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage)]
		Recovery_CancelTask,
		/// <summary>
		/// Recovery_CanRecover lists five privileges: the four-privilege recovery list plus
		/// UpdateClientFirmware.
		/// </summary>
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage, Privilege.UpdateClientFirmware)]
		Recovery_CanRecover,
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage)]
		Recovery_Clear,
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage)]
		Recovery_EnablePXE,
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage)]
		Recovery_ExecCGI,
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage)]
		Recovery_Remove,
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage)]
		Recovery_Shutdown,
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage)]
		Recovery_TogglePXE,
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage)]
		Recovery_WakeOnLAN,
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage)]
		Recovery_WakeOnLANWithIp,
		/// <summary>
		/// Share_CreateDirectory, Share_GetPassword and Share_GetUsername list CloneSystemImage,
		/// DeploySystemImage and BackupRestoreSystemImage. This keeps them apart from the Share_
		/// reads that list only GeneralAuthorization.
		/// </summary>
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage)]
		Share_CreateDirectory,
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage)]
		Share_GetPassword,
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage)]
		Share_GetUsername,
		/// <summary>
		/// Share_UploadFileBlock and Share_DeletePath list seven privileges: the three image
		/// privileges plus ManageUpdatePackages, ExecuteUpdatePackage, ManageFirmwarePackages and
		/// ManageTemplateConfigurations.
		/// </summary>
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage, Privilege.ManageUpdatePackages, Privilege.ExecuteUpdatePackage, Privilege.ManageFirmwarePackages, Privilege.ManageTemplateConfigurations)]
		Share_UploadFileBlock,
		[Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage, Privilege.ManageUpdatePackages, Privilege.ExecuteUpdatePackage, Privilege.ManageFirmwarePackages, Privilege.ManageTemplateConfigurations)]
		Share_DeletePath,

		#endregion

		#region SystemTasks

		/// <summary>
		/// Task_GetList lists only GeneralAuthorization. Task_Delete lists DeleteScheduledTasks,
		/// and Task_Insert and Task_Update share AddEditScheduledTasks.
		/// </summary>
		[Privilege(Privilege.GeneralAuthorization)]
        Task_GetList,
        [Privilege(Privilege.DeleteScheduledTasks)]
        Task_Delete,
        [Privilege(Privilege.AddEditScheduledTasks)]
        Task_Insert,
        [Privilege(Privilege.AddEditScheduledTasks)]
        Task_Update,
        #endregion         

        #region DiscoverySettings
        /// <summary>
        /// Every discovery member except IPRange_GetList lists ManageDiscoverySettings, including
        /// IPRange_GetBroadcastAddress and IPRange_Scan.
        /// </summary>
        [Privilege(Privilege.ManageDiscoverySettings)]
        IpAddress_Remove,
        [Privilege(Privilege.ManageDiscoverySettings)]
        IPRange_Delete,
        [Privilege(Privilege.ManageDiscoverySettings)]
        IPRange_Enable,
        [Privilege(Privilege.ManageDiscoverySettings)]
        IPRange_GetBroadcastAddress,
        /// <summary>
        /// IPRange_GetList is the one discovery member listing GeneralAuthorization instead of
        /// ManageDiscoverySettings.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        IPRange_GetList,
        [Privilege(Privilege.ManageDiscoverySettings)]
        IPRange_Insert,
        [Privilege(Privilege.ManageDiscoverySettings)]
        IPRange_Scan, 
        [Privilege(Privilege.ManageDiscoverySettings)]
        IPRange_Update,
        #endregion

		#region AccessControl

		/// <summary>
		/// The AccessControl_ reads and exists-checks list GeneralAuthorization. The members that
		/// save, add, update, insert or delete list ManageAccessPrivileges.
		/// </summary>
		[Privilege(Privilege.GeneralAuthorization)]
		AccessControl_GetSettings,
		[Privilege(Privilege.ManageAccessPrivileges)]
		AccessControl_SaveSettings,
        [Privilege(Privilege.GeneralAuthorization)]
        AccessControl_RoleExists,
        [Privilege(Privilege.GeneralAuthorization)]
        AccessControl_GetRole,
		[Privilege(Privilege.GeneralAuthorization)]
		AccessControl_GetRoles,
        [Privilege(Privilege.GeneralAuthorization)]
        AccessControl_GetPrivilegeGroups,
        [Privilege(Privilege.GeneralAuthorization)]
        AccessControl_GetPrivilegeGroup,
        [Privilege(Privilege.ManageAccessPrivileges)]
        AccessControl_DeletePrivilegeGroup,
        [Privilege(Privilege.ManageAccessPrivileges)]
        AccessControl_InsertOrUpdatePrivileges,
        [Privilege(Privilege.ManageAccessPrivileges)]
        AccessControl_AddOrUpdateRole,
		[Privilege(Privilege.ManageAccessPrivileges)]
		AccessControl_DeleteRole,
        [Privilege(Privilege.GeneralAuthorization)]
        AccessControl_PrivilegeSetExists,
		[Privilege(Privilege.GeneralAuthorization)]
		AccessControl_GetPrivilegeSet,
		[Privilege(Privilege.GeneralAuthorization)]
		AccessControl_GetPrivilegeSets,
		[Privilege(Privilege.ManageAccessPrivileges)]
		AccessControl_AddOrUpdatePrivilegeSet,
		[Privilege(Privilege.ManageAccessPrivileges)]
		AccessControl_DeletePrivilegeSet,
        /// <summary>
        /// AccessControl_GetAuditLog lists ManageAccessPrivileges even though it only reads. The
        /// other AccessControl_ getters list GeneralAuthorization.
        /// </summary>
        [Privilege(Privilege.ManageAccessPrivileges)]
        AccessControl_GetAuditLog,
		/// <summary>
		/// CCA_GetList lists GeneralAuthorization, while CCA_Add, CCA_Update, CCA_Delete and
		/// CCA_ClearAll list ManageAccessPrivileges.
		/// </summary>
		[Privilege(Privilege.GeneralAuthorization)]
		CCA_GetList,
		[Privilege(Privilege.ManageAccessPrivileges)]
		CCA_Add,
		[Privilege(Privilege.ManageAccessPrivileges)]
		CCA_Update,
		[Privilege(Privilege.ManageAccessPrivileges)]
		CCA_Delete,
		[Privilege(Privilege.ManageAccessPrivileges)]
		CCA_ClearAll,
		/// <summary>
		/// CC_NotifyCC lists GeneralAuthorization and is the last member inside the
		/// ThinClient_2_Methods region. The #endregion after it closes that region.
		/// </summary>
		[Privilege(Privilege.GeneralAuthorization)]
		CC_NotifyCC,
		#endregion

		#endregion

		/// <summary>
		/// The Pharos_, DOWNLOAD_LOGS and Bios_ members sit after the last #endregion, outside any
		/// region, but they number on from CC_NotifyCC like every other member. Pharos_GetConfig
		/// lists the same three privileges as PULL_CFG.
		/// </summary>
		[Privilege(Privilege.RetrieveClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.CloneClientConfiguration)]
		Pharos_GetConfig,
		/// <summary>
		/// Pharos_SetConfig lists SendClientConfiguration, ApplyTemplateConfiguration and
		/// CloneClientConfiguration, the same three as PUSH_CFG.
		/// </summary>
		[Privilege(Privilege.SendClientConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration)]
		Pharos_SetConfig,
		/// <summary>
		/// DOWNLOAD_LOGS lists only GeneralAuthorization, while the Pharos_ log and support-bundle
		/// members below list RetrieveClientConfiguration.
		/// </summary>
		[Privilege(Privilege.GeneralAuthorization)]
		DOWNLOAD_LOGS,
		/// <summary>
		/// Pharos_GetActivityLogs, GetSupportBundleList, RequestSupportBundle and
		/// GetAssetLogContent each list RetrieveClientConfiguration alone.
		/// </summary>
		[Privilege(Privilege.RetrieveClientConfiguration)]
		Pharos_GetActivityLogs,
		[Privilege(Privilege.RetrieveClientConfiguration)]
		Pharos_GetSupportBundleList,
		[Privilege(Privilege.RetrieveClientConfiguration)]
		Pharos_RequestSupportBundle,
		[Privilege(Privilege.RetrieveClientConfiguration)]
		Pharos_GetAssetLogContent,
		/// <summary>
		/// Pharos_DeleteSupportBundle lists the same RetrieveClientConfiguration privilege as the
		/// members that read bundles, not a separate delete privilege.
		/// </summary>
		[Privilege(Privilege.RetrieveClientConfiguration)]
		Pharos_DeleteSupportBundle,
		/// <summary>
		/// Setting a secret lists EditClientConfiguration.
		/// </summary>
		[Privilege(Privilege.EditClientConfiguration)]
		Pharos_SetSecret,
		/// <summary>
		/// Bios_EnumInstalled, Bios_IsCompatibleWith and Bios_IsInstalled list both
		/// ManageBiosPackages and FlashClientBios, following the same split as the Firmware_ read
		/// members.
		/// </summary>
		[Privilege(Privilege.ManageBiosPackages, Privilege.FlashClientBios)]
		Bios_EnumInstalled,
		[Privilege(Privilege.ManageBiosPackages, Privilege.FlashClientBios)]
		Bios_IsCompatibleWith,
		[Privilege(Privilege.ManageBiosPackages, Privilege.FlashClientBios)]
		Bios_IsInstalled,
		/// <summary>
		/// Bios_Install, Bios_InstallFromUnc, Bios_Remove and BIOS_INSTALL list ManageBiosPackages
		/// alone.
		/// </summary>
		[Privilege(Privilege.ManageBiosPackages)]
		Bios_Install,
		[Privilege(Privilege.ManageBiosPackages)]
		Bios_InstallFromUnc,
		[Privilege(Privilege.ManageBiosPackages)]
		Bios_Remove,
		/// <summary>
		/// Bios_Flash lists FlashClientBios alone, the same as FLASH_CLIENT_BIOS below it.
		/// </summary>
		[Privilege(Privilege.FlashClientBios)]
		Bios_Flash,
		[Privilege(Privilege.ManageBiosPackages)]
		BIOS_INSTALL,
		/// <summary>
		/// FLASH_CLIENT_BIOS is declared last, so it holds the highest value in the enum. New
		/// members appended after it, with a comma added here, leave every existing value
		/// unchanged, whereas inserting them anywhere above shifts the numbers of everything after
		/// the insertion point.
		/// </summary>
		[Privilege(Privilege.FlashClientBios)]
		FLASH_CLIENT_BIOS
	}
}
