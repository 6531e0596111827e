/*
 * Defines the names of the operations a remote caller can request and pairs each name with
 * privileges through a Privilege attribute on every enum member. Because the pairing lives only in
 * attribute arguments, the privileges for a given action can be recovered only by reflecting over
 * the enum's fields. Members have no explicit values, so each member's number is its position
 * counted from zero. Many members list only GeneralAuthorization. The others list one or more
 * named privileges, and the members that start calls on clients or edit configuration list the
 * longest sets.
 */
namespace Brimelio.Manager.Remoting.AccessControl
{
    /// <summary>
    /// Provides a list of supported RPC operations in user-friendly naming format.
    /// </summary>
    using System;

    /// <summary>
    /// The underlying type defaults to int, and members take consecutive values in source order.
    /// The region blocks, including the Remoting region nested inside General Commands, only fold
    /// the source and do not affect numbering; members placed between regions are counted the same
    /// way.
    /// </summary>
    [Serializable]
    public enum ActionName
    {
        #region General Commands
        /// <summary>
        /// With no explicit values, Authorize is 0, LogOff is 1, GetRemotingVersion is 2 and
        /// Remoting_GetVersion is 3. Inserting a member above LogOff would make LogOff 2 and shift
        /// every later number by one. This matters wherever the number, rather than the name, is
        /// stored or compared.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        Authorize,

        [Privilege(Privilege.GeneralAuthorization)]
        LogOff,

        /// <summary>
        /// GetRemotingVersion and Remoting_GetVersion are separate members with separate values, 2
        /// and 3. Code that switches on one of them does not handle the other, even though both
        /// list the same privilege.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        GetRemotingVersion,

        #region Remoting
        [Privilege(Privilege.GeneralAuthorization)]
        Remoting_GetVersion,

        [Privilege(Privilege.GeneralAuthorization)]
        Remoting_GetServiceProperty,
        #endregion

        /// <summary>
        /// Console registration and unregistration list only GeneralAuthorization, the same as
        /// Authorize and LogOff. A caller therefore needs no specific privilege to register or
        /// unregister.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        Console_Register,

        [Privilege(Privilege.GeneralAuthorization)]
        Console_Unregister,

        /// <summary>
        /// The four UI element members list only GeneralAuthorization. Their requirement is the
        /// same whether they concern authorized or unauthorized elements, or return elements or
        /// only names.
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
        /// HasAccess, HasPrivilege and HasPrivileges list only GeneralAuthorization, so asking
        /// about access needs no privilege beyond the general one, whatever privilege is being
        /// asked about.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        HasAccess,

        [Privilege(Privilege.GeneralAuthorization)]
        HasPrivilege,

        [Privilege(Privilege.GeneralAuthorization)]
        HasPrivileges,

        /// <summary>
        /// GetSwat ends the General Commands region. Like every member in that region, including
        /// the two in the nested Remoting region, it lists only GeneralAuthorization.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        GetSwat,
        #endregion General Commands

        #region Thin Client
        /// <summary>
        /// Every member from ThinClient_Count through ThinClient_RefreshClients lists only
        /// GeneralAuthorization. This includes the discovery, refresh and wait members, not just
        /// the lookups.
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
        /// ThinClient_GetGroupClientListPaginated has a search variant,
        /// ThinClient_GetGroupClientListPaginatedWithSearch. That variant is declared at the end of
        /// the enum rather than here, so its value comes after SET_BIOS_PASSWORD and not after this
        /// member.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_GetGroupClientListPaginated,

        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_Refresh,

        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_RefreshClients,

        /// <summary>
        /// ThinClient_Reregister, ThinClient_ReregisterClients and ThinClientGroup_Reregister list
        /// the same three privileges: RenameClient, SendClientConfiguration and
        /// UpdateClientFirmware. Changing one of these lists without the others makes the
        /// single-client, client-list and group forms differ.
        /// </summary>
        [Privilege(Privilege.RenameClient, Privilege.SendClientConfiguration, Privilege.UpdateClientFirmware)]
        ThinClient_Reregister,

        [Privilege(Privilege.RenameClient, Privilege.SendClientConfiguration, Privilege.UpdateClientFirmware)]
        ThinClient_ReregisterClients,

        /// <summary>
        /// After the reregister entries, ThinClient_UpdateCount and both wait members return to
        /// GeneralAuthorization alone.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_UpdateCount,

        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_WaitForOffline,

        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_WaitForOnline,

        /// <summary>
        /// ThinClient_AddLogicalClient lists CopyThinClientEntryIntoGroup. No other member in this
        /// enum lists that privilege.
        /// </summary>
        [Privilege(Privilege.CopyThinClientEntryIntoGroup)]
        ThinClient_AddLogicalClient,
        
        /// <summary>
        /// ThinClient_Clear and ThinClient_Delete both list DeleteThinClientEntry alone. Clearing
        /// and deleting are therefore tied to one privilege.
        /// </summary>
        [Privilege(Privilege.DeleteThinClientEntry)]
        ThinClient_Clear,

        [Privilege(Privilege.DeleteThinClientEntry)]
        ThinClient_Delete,

        /// <summary>
        /// ThinClient_DeleteFromGroup lists RemoveThinClientEntryFromGroup and also
        /// DeleteThinClientEntry. The privilege that Clear and Delete use therefore appears on the
        /// group removal member too.
        /// </summary>
        [Privilege(Privilege.RemoveThinClientEntryFromGroup, Privilege.DeleteThinClientEntry)]
        ThinClient_DeleteFromGroup,

        /// <summary>
        /// ThinClient_Move and ThinClient_RegisterXpHost both list MoveThinClientEntryIntoGroup
        /// alone.
        /// </summary>
        [Privilege(Privilege.MoveThinClientEntryIntoGroup)]
        ThinClient_Move,

        [Privilege(Privilege.MoveThinClientEntryIntoGroup)]
        ThinClient_RegisterXpHost,

        /// <summary>
        /// ThinClient_UpdateEntry lists AddEditThinClientInfo, a privilege no other member here
        /// uses.
        /// </summary>
        [Privilege(Privilege.AddEditThinClientInfo)]
        ThinClient_UpdateEntry,

        /// <summary>
        /// ThinClient_GetVncEndPoint, NoVnc_GetAuthCookie and ThinClient_GetRdpEndPoint all list
        /// VncConnect. Even the RDP endpoint is tied to the VNC privilege.
        /// </summary>
        [Privilege(Privilege.VncConnect)]
        ThinClient_GetVncEndPoint,

        [Privilege(Privilege.VncConnect)]
        NoVnc_GetAuthCookie,

        [Privilege(Privilege.VncConnect)]
        ThinClient_GetRdpEndPoint,
        #endregion

        /// <summary>
        /// These members sit between regions. Each one from SET_COMPUTER_NAME through
        /// AutoNaming_SaveDACredentials lists RenameClient alone, including the domain join,
        /// workgroup join and unjoin members.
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
        /// The AutoNaming_ members that read, such as AutoNaming_Get, AutoNaming_GetList and
        /// AutoNaming_RetrieveDACredentials, list the same RenameClient privilege as the ones that
        /// add or remove. Reading and changing auto-naming data are not separated by privilege.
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

        [Privilege(Privilege.RenameClient)]
        AutoNaming_RetrieveDACredentials,

        [Privilege(Privilege.RenameClient)]
        AutoNaming_SaveDACredentials,

        #region Thin Client Group
        /// <summary>
        /// Each member from ThinClientGroup_ClientCount through ThinClientGroup_IsChild lists only
        /// GeneralAuthorization.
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
        /// ThinClientGroup_Refresh adds RefreshGroup next to GeneralAuthorization, unlike the group
        /// lookups above it, which list GeneralAuthorization alone.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization, Privilege.RefreshGroup)]
        ThinClientGroup_Refresh,

        [Privilege(Privilege.RenameClient, Privilege.SendClientConfiguration, Privilege.UpdateClientFirmware)]
        ThinClientGroup_Reregister,

        /// <summary>
        /// Each structural group change lists its own single privilege. ChangeParent lists
        /// MoveGroup, Delete lists DeleteGroup, Duplicate lists CopyGroup, and both Insert and
        /// InsertGroupObject list CreateNewGroup.
        /// </summary>
        [Privilege(Privilege.MoveGroup)]
        ThinClientGroup_ChangeParent,

        [Privilege(Privilege.DeleteGroup)]
        ThinClientGroup_Delete,

        [Privilege(Privilege.CopyGroup)]
        ThinClientGroup_Duplicate,

        [Privilege(Privilege.CreateNewGroup)]
        ThinClientGroup_Insert,

        [Privilege(Privilege.CreateNewGroup)]
        ThinClientGroup_InsertGroupObject,
        
        /// <summary>
        /// All four rebuild members list RepopulateGroup alone. This includes both
        /// RebuildAndRefresh variants, so their refresh part does not add RefreshGroup.
        /// </summary>
        [Privilege(Privilege.RepopulateGroup)]
        ThinClientGroup_RebuildAndRefreshAllGroups,

        [Privilege(Privilege.RepopulateGroup)]
        ThinClientGroup_RebuildAndRefreshClientList,

        [Privilege(Privilege.RepopulateGroup)]
        ThinClientGroup_RebuildClientList,
        
        [Privilege(Privilege.RepopulateGroup)]
        ThinClientGroup_RebuildWithClientList,

        /// <summary>
        /// ThinClientGroup_Update lists EditGroupProperties, which is separate from the privileges
        /// for moving, copying, deleting or creating groups.
        /// </summary>
        [Privilege(Privilege.EditGroupProperties)]
        ThinClientGroup_Update,

        /// <summary>
        /// ManageGroupAutoConfiguration, listed here alone, also appears on the RPC call members,
        /// the template apply members and most ClientCfg_, Reg_ and XMLConfig_ members. A change to
        /// that privilege therefore reaches well beyond this region.
        /// </summary>
        [Privilege(Privilege.ManageGroupAutoConfiguration)]
        ThinClientGroup_UpdateConfiguredClientList,
        #endregion

        #region Remote Procedure Calls
        /// <summary>
        /// All seven RPC_ query members, from RPC_GetIdList through RPC_GetOpListWhere, list only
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
        /// RPC_BeginCall lists 27 privileges. Among them are PowerOnClient, which WAKE_ON_LAN lists
        /// alone, and ShutdownClient, which SYSTEM_SHUTDOWN lists alone. ViewProcesses,
        /// KillProcesses, FlashClientBios and SetBiosPassword are not among them.
        /// </summary>
        [Privilege(Privilege.PowerOnClient, Privilege.LogOffUser, Privilege.ShutdownClient, Privilege.VncConnect, Privilege.RenameClient, Privilege.TakeOwnershipOfClient, Privilege.EnableDisableWriteFilter, Privilege.CommitWriteFilter, Privilege.UpdateAgentSoftware, Privilege.SetLocalAdminPassword, Privilege.ConfigureAutoLogon, Privilege.ExecuteUpdatePackage, Privilege.EnableVncPrompting, Privilege.ManageFirmwarePackages, Privilege.UpdateClientFirmware, Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.CloneClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.ResetToFactory, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage, Privilege.EnablePxeRelay, Privilege.ManageGroupAutoConfiguration)]
        RPC_BeginCall,

        /// <summary>
        /// RPC_BeginMultiple lists the same privileges as RPC_BeginCall, minus VncConnect and
        /// RenameClient, which leaves 25.
        /// </summary>
        [Privilege(Privilege.PowerOnClient, Privilege.LogOffUser, Privilege.ShutdownClient, Privilege.TakeOwnershipOfClient, Privilege.EnableDisableWriteFilter, Privilege.CommitWriteFilter, Privilege.UpdateAgentSoftware, Privilege.SetLocalAdminPassword, Privilege.ConfigureAutoLogon, Privilege.ExecuteUpdatePackage, Privilege.EnableVncPrompting, Privilege.ManageFirmwarePackages, Privilege.UpdateClientFirmware, Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.CloneClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.ResetToFactory, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage, Privilege.EnablePxeRelay, Privilege.ManageGroupAutoConfiguration)]
        RPC_BeginMultiple,

        /// <summary>
        /// RPC_CallAndWait repeats RPC_BeginCall's 27 privileges exactly. The two lists are
        /// separate literals, so editing one does not change the other.
        /// </summary>
        [Privilege(Privilege.PowerOnClient, Privilege.LogOffUser, Privilege.ShutdownClient, Privilege.VncConnect, Privilege.RenameClient, Privilege.TakeOwnershipOfClient, Privilege.EnableDisableWriteFilter, Privilege.CommitWriteFilter, Privilege.UpdateAgentSoftware, Privilege.SetLocalAdminPassword, Privilege.ConfigureAutoLogon, Privilege.ExecuteUpdatePackage, Privilege.EnableVncPrompting, Privilege.ManageFirmwarePackages, Privilege.UpdateClientFirmware, Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.CloneClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.ResetToFactory, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage, Privilege.EnablePxeRelay, Privilege.ManageGroupAutoConfiguration)]
        RPC_CallAndWait,

        /// <summary>
        /// RPC_ClearList and RPC_ClearItems list ClearJobsLog alone. No other member here uses that
        /// privilege.
        /// </summary>
        [Privilege(Privilege.ClearJobsLog)]
        RPC_ClearList,

        [Privilege(Privilege.ClearJobsLog)]
        RPC_ClearItems,

        /// <summary>
        /// RPC_CancelJobs lists UpdateClientFirmware alone. It does not list ClearJobsLog or the
        /// RPC_BeginCall set.
        /// </summary>
        [Privilege(Privilege.UpdateClientFirmware)]
        RPC_CancelJobs,

        /// <summary>
        /// WAKE_ON_LAN, LOGOFF_ACTIVE_USER, SYSTEM_SHUTDOWN and CANCEL_SHUTDOWN each list a single
        /// privilege, and each of those privileges also appears in the RPC_BeginCall list. Starting
        /// and cancelling a shutdown share ShutdownClient.
        /// </summary>
        [Privilege(Privilege.PowerOnClient)]
        WAKE_ON_LAN,

        [Privilege(Privilege.LogOffUser)]
        LOGOFF_ACTIVE_USER,

        [Privilege(Privilege.ShutdownClient)]
        SYSTEM_SHUTDOWN,

        [Privilege(Privilege.ShutdownClient)]
        CANCEL_SHUTDOWN,
        #endregion

        #region Config Group
        /// <summary>
        /// Each ConfigGroup_ member from ConfigGroup_DomainUserExists through ConfigGroup_IsChild
        /// lists only GeneralAuthorization. This includes the domain list and both local user list
        /// members.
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

        /// <summary>
        /// APPLY_CFG_TEMPLATE, APPLY_GROUP_AUTO_CFG_TEMPLATE, REMOVE_CLIENT_CFG_OVERRIDES and
        /// QUEUED_APPLY_CFG_TEMPLATE all list the same pair: ApplyTemplateConfiguration and
        /// ManageGroupAutoConfiguration.
        /// </summary>
        [Privilege(Privilege.ApplyTemplateConfiguration, Privilege.ManageGroupAutoConfiguration)]
        APPLY_CFG_TEMPLATE,

        [Privilege(Privilege.ApplyTemplateConfiguration, Privilege.ManageGroupAutoConfiguration)]
        APPLY_GROUP_AUTO_CFG_TEMPLATE,

        [Privilege(Privilege.ApplyTemplateConfiguration, Privilege.ManageGroupAutoConfiguration)]
        REMOVE_CLIENT_CFG_OVERRIDES,

        /// <summary>
        /// CLONE_CLIENT_CFG lists CloneClientConfiguration alone, and FACTORY lists ResetToFactory
        /// alone.
        /// </summary>
        [Privilege(Privilege.CloneClientConfiguration)]
        CLONE_CLIENT_CFG,

        [Privilege(Privilege.ResetToFactory)]
        FACTORY,

        /// <summary>
        /// CloneClientConfiguration appears on GENERATE_CFG_TEMPLATE, PULL_CFG and PUSH_CFG. On top
        /// of it, generate adds GenerateTemplateConfiguration, pull adds
        /// RetrieveClientConfiguration and GenerateTemplateConfiguration, and push adds
        /// SendClientConfiguration and ApplyTemplateConfiguration.
        /// </summary>
        [Privilege(Privilege.GenerateTemplateConfiguration, Privilege.CloneClientConfiguration)]
        GENERATE_CFG_TEMPLATE,

        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.CloneClientConfiguration)]
        PULL_CFG,

        [Privilege(Privilege.SendClientConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration)]
        PUSH_CFG,

        [Privilege(Privilege.ApplyTemplateConfiguration, Privilege.ManageGroupAutoConfiguration)]
        QUEUED_APPLY_CFG_TEMPLATE,

        /// <summary>
        /// Every ClientCfg_ member from ClientCfg_AddRemoveConfigFiles through
        /// ClientCfg_UpdateTemplateInfo lists the same six privileges: EditClientConfiguration,
        /// GenerateTemplateConfiguration, ApplyTemplateConfiguration, CloneClientConfiguration,
        /// ManageTemplateConfigurations and ManageGroupAutoConfiguration.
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
        /// ClientCfg_UpdateTemplateUuid and ClientCfg_UpdateConfigUuid drop
        /// ApplyTemplateConfiguration and CloneClientConfiguration from the six-privilege
        /// ClientCfg_ list, which leaves four.
        /// </summary>
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_UpdateTemplateUuid,

        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ClientCfg_UpdateConfigUuid,

        /// <summary>
        /// ConfigGroup_CanMoveGroup, ConfigGroup_DuplicateGroup, ConfigGroup_Insert,
        /// ConfigGroup_MoveGroup and ConfigGroup_UpdateInfo list ManageConfigurationGroups alone.
        /// The query CanMoveGroup is held to the same privilege as the move itself.
        /// </summary>
        [Privilege(Privilege.ManageConfigurationGroups)]
        ConfigGroup_CanMoveGroup,

        /// <summary>
        /// ConfigGroup_DeleteGroup is the only ConfigGroup_ member that adds a second privilege,
        /// DeleteClientConfiguration, next to ManageConfigurationGroups.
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

        /// <summary>
        /// Every ConsolePlugin_ member lists the same three privileges: EditClientConfiguration,
        /// ManageTemplateConfigurations and ManageGroupAutoConfiguration. This covers the enumerate
        /// and get members as well as save, copy and delete.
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

        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_HasClient,

        [Privilege(Privilege.EditClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        ConsolePlugin_SaveSettings,

        /// <summary>
        /// Reg_CreateKey starts the Reg_ members, most of which list the same ten privileges. Those
        /// ten are RetrieveClientConfiguration, SendClientConfiguration, EditClientConfiguration,
        /// DeleteClientConfiguration, ResetToFactory, GenerateTemplateConfiguration,
        /// ApplyTemplateConfiguration, CloneClientConfiguration, ManageTemplateConfigurations and
        /// ManageGroupAutoConfiguration.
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

        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_EnumerateSubKeys,

        /// <summary>
        /// Reg_EnumerateValues adds VncConnect to the ten-privilege list. So do Reg_GetExport,
        /// Reg_GetValue, Reg_OpenKey, Reg_OpenRoot and Reg_OpenRootWithName. Reg_EnumerateSubKeys
        /// and Reg_GetSubKeyMap do not.
        /// </summary>
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration, Privilege.VncConnect)]
        Reg_EnumerateValues,

        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration, Privilege.VncConnect)]
        Reg_GetExport,

        /// <summary>
        /// Reg_GetSubKeyMap keeps the ten-privilege list without VncConnect, even though it sits
        /// between members that add it.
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
        /// Rename and set members go back to the ten-privilege list without VncConnect.
        /// </summary>
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_RenameKey,

        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_RenameSubKey,

        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_RenameValue,

        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        Reg_SetValue,

        /// <summary>
        /// XMLConfig_ members from XMLConfig_GetConfigObjectId through
        /// XMLConfig_UpdateConfigBindingList use the same ten privileges as the plain Reg_ members.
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
        /// The XMLConfig_ template members here list five privileges:
        /// GenerateTemplateConfiguration, ApplyTemplateConfiguration, CloneClientConfiguration,
        /// ManageTemplateConfigurations and ManageGroupAutoConfiguration. EditClientConfiguration
        /// is not among them.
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
        /// XMLConfig_ImportTemplate is the one XMLConfig_ template member that also lists
        /// EditClientConfiguration. Its list matches the six-privilege ClientCfg_ list.
        /// </summary>
        [Privilege(Privilege.EditClientConfiguration, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_ImportTemplate,

        [Privilege(Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_CopyTemplate,

        [Privilege(Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_RenameTemplate,

        /// <summary>
        /// XMLConfig_DeleteConfig lists eight privileges. It drops RetrieveClientConfiguration and
        /// SendClientConfiguration from the ten-privilege list and keeps DeleteClientConfiguration
        /// and ResetToFactory.
        /// </summary>
        [Privilege(Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XMLConfig_DeleteConfig,

        /// <summary>
        /// The XMLConfig_ registry key members, from XMLConfig_EnumerateRegKeys through
        /// XMLConfig_DeleteRegKeyIds, return to the ten-privilege list without VncConnect.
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
        /// The prefix here is spelled XmlConfig_, not XMLConfig_. Enum.Parse matches names
        /// case-sensitively unless told to ignore case, so a lookup using the XMLConfig_ spelling
        /// would not find this member. HtmlGui_Enumerate uses the same ten privileges.
        /// </summary>
        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        XmlConfig_RetrieveHtmlGui,

        [Privilege(Privilege.RetrieveClientConfiguration, Privilege.SendClientConfiguration, Privilege.EditClientConfiguration, Privilege.DeleteClientConfiguration, Privilege.ResetToFactory, Privilege.GenerateTemplateConfiguration, Privilege.ApplyTemplateConfiguration, Privilege.CloneClientConfiguration, Privilege.ManageTemplateConfigurations, Privilege.ManageGroupAutoConfiguration)]
        HtmlGui_Enumerate,
        #endregion

        #region Win
        /// <summary>
        /// Win_IsPxeRelayEnabled and Win_IsVncPromptEnabled list only GeneralAuthorization.
        /// ENABLE_PXE_RELAY and Win_EnablePxeRelay list EnablePxeRelay, and ENABLE_VNC_PROMPT and
        /// Win_EnableVncPrompt list EnableVncPrompting.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        Win_IsPxeRelayEnabled,

        [Privilege(Privilege.GeneralAuthorization)]
        Win_IsVncPromptEnabled,

        /// <summary>
        /// COMMIT_EWF lists CommitWriteFilter, UpdateAgentSoftware and ExecuteUpdatePackage.
        /// SET_EWF_STATE lists only EnableDisableWriteFilter.
        /// </summary>
        [Privilege(Privilege.CommitWriteFilter, Privilege.UpdateAgentSoftware, Privilege.ExecuteUpdatePackage)]
        COMMIT_EWF,

        [Privilege(Privilege.EnablePxeRelay)]
        ENABLE_PXE_RELAY,

        [Privilege(Privilege.EnableVncPrompting)]
        ENABLE_VNC_PROMPT,

        [Privilege(Privilege.ExecuteUpdatePackage)]
        EXECUTE_WIN_UPDATE,

        /// <summary>
        /// INSTALL_LATEST_XTA and INSTALL_XTA both list UpdateAgentSoftware alone.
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

        [Privilege(Privilege.ConfigureAutoLogon)]
        SET_AUTO_LOGON_INFO,

        [Privilege(Privilege.EnableDisableWriteFilter)]
        SET_EWF_STATE,

        [Privilege(Privilege.CloneSystemImage)]
        SYSPREP,

        [Privilege(Privilege.TakeOwnershipOfClient)]
        TAKE_OWNERSHIP,

        /// <summary>
        /// SN_LeaseSessionIndex and SN_ReleaseSessionIndex both list SendClientConfiguration alone.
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
        /// Win_EnumProcesses lists both ViewProcesses and KillProcesses, while Win_KillProcess
        /// lists only KillProcesses. These two privileges appear on no other members here.
        /// </summary>
        [Privilege(Privilege.ViewProcesses, Privilege.KillProcesses)]
        Win_EnumProcesses,

        [Privilege(Privilege.ConfigureAutoLogon)]
        Win_GetAutoLogonInfo,

        [Privilege(Privilege.KillProcesses)]
        Win_KillProcess,

        /// <summary>
        /// Win_RetrieveAdminPassword lists SetLocalAdminPassword and ConfigureAutoLogon.
        /// Win_GetAutoLogonInfo, Win_SetAutoLogonInfo and SET_AUTO_LOGON_INFO list only
        /// ConfigureAutoLogon.
        /// </summary>
        [Privilege(Privilege.SetLocalAdminPassword, Privilege.ConfigureAutoLogon)]
        Win_RetrieveAdminPassword,

        [Privilege(Privilege.ConfigureAutoLogon)]
        Win_SetAutoLogonInfo,
        #endregion

        #region Windows Client Update
        /// <summary>
        /// WinClientUpdate_Exists, WinClientUpdate_Get and WinClientUpdate_GetList list
        /// ManageUpdatePackages and ExecuteUpdatePackage.
        /// </summary>
        [Privilege(Privilege.ManageUpdatePackages,Privilege.ExecuteUpdatePackage)]
        WinClientUpdate_Exists,

        /// <summary>
        /// WinClientUpdate_Export, WinClientUpdate_Import, WinClientUpdate_Remove,
        /// WinClientUpdate_Rename and WinClientUpdate_Save list ManageUpdatePackages alone, without
        /// ExecuteUpdatePackage.
        /// </summary>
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
        #endregion

        #region Xta
        /// <summary>
        /// All three Xta_ members list ManageAgentSofwarePackages and UpdateAgentSoftware. The
        /// privilege name is spelled as declared on the Privilege type, and the attribute argument
        /// must use the same identifier.
        /// </summary>
        [Privilege(Privilege.ManageAgentSofwarePackages, Privilege.UpdateAgentSoftware)]
        Xta_EnumeratePackages,

        [Privilege(Privilege.ManageAgentSofwarePackages, Privilege.UpdateAgentSoftware)]
        Xta_EnumeratePackageVersions,

        [Privilege(Privilege.ManageAgentSofwarePackages, Privilege.UpdateAgentSoftware)]
        Xta_GetLatestVersion,
        #endregion

        #region Firmware
        /// <summary>
        /// Firmware_EnumInstalled, Firmware_IsCompatibleWith and Firmware_IsInstalled list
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
        /// Firmware_IsDFWCompatible, Firmware_Upgrade and Firmware_FindHosts list
        /// UpdateClientFirmware alone.
        /// </summary>
        [Privilege(Privilege.UpdateClientFirmware)]
        Firmware_IsDFWCompatible,

        [Privilege(Privilege.ManageFirmwarePackages)]
        Firmware_Remove,

        [Privilege(Privilege.UpdateClientFirmware)]
        Firmware_Upgrade,

        [Privilege(Privilege.UpdateClientFirmware)]
        Firmware_FindHosts,

        /// <summary>
        /// FW_INSTALL lists ManageFirmwarePackages, like Firmware_Install. FW_UPGRADE,
        /// FW_UPGRADE_USE_PEER and FW_UPGRADE_DEFERRABLE list UpdateClientFirmware, like
        /// Firmware_Upgrade.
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

        /// <summary>
        /// START_SHADOWING and STOP_SHADOWING sit outside any region and list VncConnect alone, the
        /// same privilege as the VNC endpoint members.
        /// </summary>
        [Privilege(Privilege.VncConnect)]
        START_SHADOWING,

        [Privilege(Privilege.VncConnect)]
        STOP_SHADOWING,

        #region Recovery
        /// <summary>
        /// Each Recovery_ member from Recovery_Get through Recovery_UpdateCount lists only
        /// GeneralAuthorization, including the refresh members.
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

        /// <summary>
        /// The Share_ queries from Share_CanConnectRemoteShare through Share_SearchFileSystemInfos
        /// are placed in the Recovery region and list only GeneralAuthorization.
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

        /// <summary>
        /// SET_FOR_RECOVERY and Recovery_Add list four privileges: CloneSystemImage,
        /// DeploySystemImage, SetClientForRecoveryMode and BackupRestoreSystemImage.
        /// </summary>
        [Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage)]
        SET_FOR_RECOVERY,

        [Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage)]
        Recovery_Add,

        /// <summary>
        /// Recovery_Backup, Recovery_BackupWithCreds and Recovery_CancelTask list three privileges:
        /// CloneSystemImage, DeploySystemImage and BackupRestoreSystemImage.
        /// SetClientForRecoveryMode is not among them.
        /// </summary>
        [Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage)]
        Recovery_Backup,

        [Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage)]
        Recovery_BackupWithCreds,

        /// <summary>
        /// Recovery_DeployFirmwarePackage lists UpdateClientFirmware, DeploySystemImage and
        /// BackupRestoreSystemImage. Unlike its neighbors it does not list CloneSystemImage.
        /// </summary>
        [Privilege(Privilege.UpdateClientFirmware, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage)]
        Recovery_DeployFirmwarePackage,

        [Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage)]
        Recovery_CancelTask,
        
        /// <summary>
        /// Recovery_CanRecover lists five privileges: the four from SET_FOR_RECOVERY plus
        /// UpdateClientFirmware.
        /// </summary>
        [Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage, Privilege.UpdateClientFirmware)]
        Recovery_CanRecover,

        /// <summary>
        /// Recovery_Clear through Recovery_WakeOnLANWithIp list the same four privileges as
        /// SET_FOR_RECOVERY. This includes the PXE, CGI, shutdown and wake members.
        /// </summary>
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
        /// DeploySystemImage and BackupRestoreSystemImage. These are unlike the read-only Share_
        /// queries above, which list only GeneralAuthorization.
        /// </summary>
        [Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage)]
        Share_CreateDirectory,

        [Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage)]
        Share_GetPassword,

        [Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage)]
        Share_GetUsername,

        /// <summary>
        /// Share_UploadFileBlock and Share_DeletePath list seven privileges. They add
        /// ManageUpdatePackages, ExecuteUpdatePackage, ManageFirmwarePackages and
        /// ManageTemplateConfigurations to the three image privileges.
        /// </summary>
        [Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage, Privilege.ManageUpdatePackages, Privilege.ExecuteUpdatePackage, Privilege.ManageFirmwarePackages, Privilege.ManageTemplateConfigurations)]
        Share_UploadFileBlock,

        [Privilege(Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage, Privilege.ManageUpdatePackages, Privilege.ExecuteUpdatePackage, Privilege.ManageFirmwarePackages, Privilege.ManageTemplateConfigurations)]
        Share_DeletePath,
        #endregion
        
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

        /// <summary>
        /// IpAddress_Remove and every IPRange_ member except IPRange_GetList list
        /// ManageDiscoverySettings alone. This includes IPRange_GetBroadcastAddress and
        /// IPRange_Scan.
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
        /// IPRange_GetList is the one IPRange_ member that lists only GeneralAuthorization.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        IPRange_GetList,

        [Privilege(Privilege.ManageDiscoverySettings)]
        IPRange_Insert,

        [Privilege(Privilege.ManageDiscoverySettings)]
        IPRange_Scan,

        [Privilege(Privilege.ManageDiscoverySettings)]
        IPRange_Update,

        #region AccessControl
        /// <summary>
        /// In this region the reads and existence checks list only GeneralAuthorization. These are
        /// GetSettings, RoleExists, GetRole, GetRoles, both privilege group getters,
        /// PrivilegeSetExists and both privilege set getters.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        AccessControl_GetSettings,

        /// <summary>
        /// Saving settings lists ManageAccessPrivileges. So does every other change in this region:
        /// deleting privilege groups, inserting or updating privileges, adding, updating or
        /// deleting roles, and adding, updating or deleting privilege sets.
        /// </summary>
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
        /// AccessControl_GetAuditLog is a read, yet it lists ManageAccessPrivileges rather than
        /// GeneralAuthorization.
        /// </summary>
        [Privilege(Privilege.ManageAccessPrivileges)]
        AccessControl_GetAuditLog,
        #endregion

        #region Client Connect Agent
        /// <summary>
        /// CCA_GetList lists only GeneralAuthorization.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        CCA_GetList,

        /// <summary>
        /// CCA_Add, CCA_Update, CCA_Delete and CCA_ClearAll list ManageAccessPrivileges, the same
        /// privilege as the access control changes above.
        /// </summary>
        [Privilege(Privilege.ManageAccessPrivileges)]
        CCA_Add,

        [Privilege(Privilege.ManageAccessPrivileges)]
        CCA_Update,

        [Privilege(Privilege.ManageAccessPrivileges)]
        CCA_Delete,

        [Privilege(Privilege.ManageAccessPrivileges)]
        CCA_ClearAll,

        /// <summary>
        /// CC_NotifyCC lists only GeneralAuthorization and sits in the same region as the CCA_
        /// members.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        CC_NotifyCC,
        #endregion

        /// <summary>
        /// DOWNLOAD_LOGS sits outside any region and lists only GeneralAuthorization.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        DOWNLOAD_LOGS,

        #region Bios
        /// <summary>
        /// The Bios_ queries list ManageBiosPackages and FlashClientBios. Bios_Install,
        /// Bios_InstallFromUnc and Bios_Remove list ManageBiosPackages alone, and Bios_Flash lists
        /// only FlashClientBios.
        /// </summary>
        [Privilege(Privilege.ManageBiosPackages, Privilege.FlashClientBios)]
        Bios_EnumInstalled,

        /// <summary>
        /// These members follow the same pattern as the Firmware_ read members, with
        /// ManageBiosPackages and FlashClientBios in place of ManageFirmwarePackages and
        /// UpdateClientFirmware.
        /// </summary>
        [Privilege(Privilege.ManageBiosPackages, Privilege.FlashClientBios)]
        Bios_IsCompatibleWith,

        [Privilege(Privilege.ManageBiosPackages, Privilege.FlashClientBios)]
        Bios_IsInstalled,

        [Privilege(Privilege.ManageBiosPackages)]
        Bios_Install,

        [Privilege(Privilege.ManageBiosPackages)]
        Bios_InstallFromUnc,

        [Privilege(Privilege.ManageBiosPackages)]
        Bios_Remove,

        [Privilege(Privilege.FlashClientBios)]
        Bios_Flash,
        #endregion

        /// <summary>
        /// BIOS_INSTALL and Bios_Install are distinct names that differ in case. Both list
        /// ManageBiosPackages alone, just as FLASH_CLIENT_BIOS and Bios_Flash both list
        /// FlashClientBios alone.
        /// </summary>
        [Privilege(Privilege.ManageBiosPackages)]
        BIOS_INSTALL,

        [Privilege(Privilege.FlashClientBios)]
        FLASH_CLIENT_BIOS,

        /// <summary>
        /// SET_BIOS_PASSWORD is the only member that lists SetBiosPassword. It is also the last
        /// member before the appended queries.
        /// </summary>
        [Privilege(Privilege.SetBiosPassword)]
        SET_BIOS_PASSWORD,

        /// <summary>
        /// Queries appended after the other members, so that no earlier value changes; like the
        /// group, client-list and configuration-group queries above, each needs only general access.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClientGroup_GetRootGroupId,

        /// <summary>
        /// ThinClientGroup_GetRootGroup lists only GeneralAuthorization, like
        /// ThinClientGroup_GetRootGroupId just above it.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClientGroup_GetRootGroup,

        /// <summary>
        /// ThinClient_GetGroupClientListPaginatedWithSearch lists only GeneralAuthorization, the
        /// same as ThinClient_GetGroupClientListPaginated declared much earlier.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        ThinClient_GetGroupClientListPaginatedWithSearch,

        /// <summary>
        /// UserGroup_Get is the final member, so it holds the largest value in the enum. It is also
        /// the only member with the UserGroup_ prefix.
        /// </summary>
        [Privilege(Privilege.GeneralAuthorization)]
        UserGroup_Get,
    }
}
