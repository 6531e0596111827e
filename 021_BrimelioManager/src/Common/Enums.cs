/*
 * Defines the numeric codes the manager uses for client platforms, group, status, operation and
 * task types, Windows version data, firmware generations and scheduling. Members without an
 * explicit value take the previous member's value plus one, so a member's number can depend on
 * every member before it. Many enums add alias members that reuse an existing value. An alias
 * compares equal to its target, and the two cannot both be case labels in one switch. Display
 * text, platform tags and required privileges are attached to members as attributes.
 */
using System;
using System.ComponentModel;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// Members after NOS are numbered by position, from PKOS at 1 to Xlinux at 13, so inserting a
    /// member anywhere but the end renumbers every member after it. NOS_64 and PKOS_64 carry
    /// display text because the hyphenated form cannot be an identifier.
    /// </summary>
    [Serializable()]
    public enum LinuxPlatform : int
    {
        NOS = 0,
        PKOS,
        RPOS,
        TBT,
        [EnumDisplay("NOS-64")]
        NOS_64,
        [EnumDisplay("PKOS-64")]
        PKOS_64,
        BalenaOS,
        EmbeddedTC,
        Linux,
        Obderen,
        TcPlus,
        ThinClient,
        Ubuntu,
        Xlinux
    }

    /// <summary>
    /// None is 0, which is what an unset field holds, and it is shown as Unknown. The others count
    /// up from NOS_C at 1 to NXC5000 at 8.
    /// </summary>
    [Serializable()]
    public enum XmlConfigPlatform : int
    {
        [EnumDisplay("Unknown")]
        None = 0,
        [EnumDisplay("NOS-C")]
        NOS_C,
        [EnumDisplay("NOS-M")]
        NOS_M,
        [EnumDisplay("NOS-O")]
        NOS_V,
        [EnumDisplay("PKOS")]
        PKOS,
        [EnumDisplay("RPOS")]
        RPOS,
        E10_K5,
        ThinClient,
        NXC5000
    }

    /// <summary>
    /// Default_Template takes 4, one past Template. RESERVED_TEMPLATE is pinned to Template's 3
    /// rather than continuing the count, so it adds no new value.
    /// </summary>
    [Serializable()]
    public enum XmlConfigObjectType : int
    {
        [EnumDisplay("Other")]
        None = 0,
        [EnumDisplay("XmlConfig Client")]
        Client,
        [EnumDisplay("XmlConfig Group")]
        Group,
        [EnumDisplay("XmlConfig Template")]
        Template,
        [EnumDisplay("XmlConfig Template Defaults")]
        Default_Template,
        // The name the server saves XML templates under.
        RESERVED_TEMPLATE = Template
    }

    /// <summary>
    /// Search at -1 lies outside the 0 to 2 range of the real group types. AutoConfiguration is a
    /// second name for 2.
    /// </summary>
    [Serializable()]
    public enum ThinClientGroupType : int
    {
        Search = -1,
        Root = 0,
        Logical = 1,
        AutoConfig = 2,
        AutoConfiguration = AutoConfig
    }

    /// <summary>
    /// Unknown is 0, so a membership that was never assigned reads as Unknown.
    /// </summary>
    [Serializable()]
    public enum DomainMembership : int
    {
        Unknown = 0,
        Unjoined,
        Workgroup,
        Domain,
    }

    [Serializable()]
    public enum RposLicenseType : int
    {
        [EnumDisplay("None")]
        NONE = 0,
        [EnumDisplay("Free")]
        FREE,
        [EnumDisplay("Paid")]
        PAID,
        // The licence that needs a support subscription for firmware updates.
        Rpl = FREE,
        /// <summary>
        /// Rpl and Rposv1 both equal FREE's 1, so a stored 1 cannot tell the three names apart, and
        /// converting it to text may yield any of them.
        /// </summary>
        Rposv1 = FREE
    }

    /// <summary>
    /// The online states take 0 to 2 and the offline states take 3 to 5 in the same order. Each
    /// offline value is therefore its online counterpart plus 3, e.g. OnlineOwned 1 and
    /// OfflineOwned 4.
    /// </summary>
    [Serializable()]
    public enum ThinClientStatus : int
    {
        [EnumDisplay("Online - Secure Client")]
        WsClientOnline = 0,
        [EnumDisplay("Online")]
        OnlineOwned,
        [EnumDisplay("Online - Not Owned")]
        OnlineNotOwned,
        [EnumDisplay("Offline - Secure Client")]
        WsClientOffline,
        [EnumDisplay("Offline")]
        OfflineOwned,
        [EnumDisplay("Offline - Not Owned")]
        OfflineNotOwned
    }

    /// <summary>
    /// ANY at -1 sits below every real status; those run from QUEUED at 0 to CANCELLED at 7.
    /// </summary>
    [Serializable()]
    public enum ThinClientOperationStatus : int
    {
        [EnumDisplay("Unknown")]
        ANY = -1,
        [EnumDisplay("Queued")]
        QUEUED = 0,
        [EnumDisplay("In progress")]
        IN_PROGRESS,
        [EnumDisplay("FAILED")]
        FAILED,
        [EnumDisplay("Succeeded")]
        SUCCEEDED,
        [EnumDisplay("Deferred")]
        DEFERRED,
        [EnumDisplay("Pending")]
        PENDING,
        [EnumDisplay("Pending reboot")]
        PENDING_REBOOT,
        [EnumDisplay("Cancelled")]
        CANCELLED,
        // A job that timed out has failed; one uploading or warned of a bad name goes on.
        TimedOut = FAILED,
        Uploading = IN_PROGRESS,
        Warned = IN_PROGRESS,
        Warning = IN_PROGRESS
    }

    /// <summary>
    /// Values follow declaration order, from NONE at 0 through SET_BIOS_PASSWORD at 44, then Any at
    /// 45 through CfgSendAndReboot at 56. Every member after that is an explicit alias of one of
    /// these.
    /// </summary>
    [Serializable()]
    public enum ThinClientOperationType : int
    {
        [EnumDisplay("None")]
        NONE = 0,
        [EnumDisplay("Take ownership")]
        TAKE_OWNERSHIP,
        [EnumDisplay("Prepare for recovery")]
        SET_FOR_RECOVERY,
        [EnumDisplay("Reseal Windows system")]
        RESEAL,
        [EnumDisplay("Reset to factory defaults")]
        FACTORY,
        [EnumDisplay("Log off current user")]
        LOGOFF_ACTIVE_USER,
        [EnumDisplay("Shut down")]
        SYSTEM_SHUTDOWN,
        [EnumDisplay("Cancel shutdown")]
        CANCEL_SHUTDOWN,
        [EnumDisplay("Retrieve client configuration")]
        PULL_CFG,
        [EnumDisplay("Send client configuration")]
        PUSH_CFG,
        [EnumDisplay("Set write filter state")]
        SET_EWF_STATE,
        [EnumDisplay("EWF commit changes")]
        COMMIT_EWF,
        [EnumDisplay("Start shadowing services")]
        START_SHADOWING,
        [EnumDisplay("Stop shadowing services")]
        STOP_SHADOWING,
        [EnumDisplay("Update firmware")]
        FW_UPGRADE,
        [EnumDisplay("Validate signed firmware")]
        FW_VALIDATION,
        [EnumDisplay("Prepare firmware")]
        FW_INSTALL,
        [EnumDisplay("Install XTC Agent")]
        INSTALL_XTA,
        [EnumDisplay("Install latest XTC Agent")]
        INSTALL_LATEST_XTA,
        [EnumDisplay("Set local administrator password")]
        SET_ADMIN_PASSWORD,
        [EnumDisplay("Rename")]
        SET_COMPUTER_NAME,
        [EnumDisplay("Set AutoLogon options")]
        SET_AUTO_LOGON_INFO,
        [EnumDisplay("Set PXE relay state")]
        ENABLE_PXE_RELAY,
        [EnumDisplay("Generate configuration template")]
        GENERATE_CFG_TEMPLATE,
        [EnumDisplay("Apply configuration template")]
        APPLY_CFG_TEMPLATE,
        [EnumDisplay("Clone client configuration")]
        CLONE_CLIENT_CFG,
        [EnumDisplay("Sysprep Windows client")]
        SYSPREP,
        [EnumDisplay("Join client to domain")]
        JOIN_DOMAIN,
        [EnumDisplay("Rename client and join domain")]
        RENAME_AND_JOIN_DOMAIN,
        [EnumDisplay("Join client to workgroup")]
        JOIN_WORKGROUP,
        [EnumDisplay("Rename client in domain")]
        RENAME_IN_DOMAIN,
        [EnumDisplay("Unjoin client from domain")]
        UNJOIN_DOMAIN_OR_WORKGROUP,
        [EnumDisplay("Execute Windows client update")]
        EXECUTE_WIN_UPDATE,
        [EnumDisplay("Power On (WOL)")]
        WAKE_ON_LAN,
        [EnumDisplay("Set VNC prompting state")]
        ENABLE_VNC_PROMPT,
        /// <summary>
        /// APPLY_CFG_TEMPLATE and QUEUED_APPLY_CFG_TEMPLATE_DEFERRABLE use the same display text.
        /// The text alone therefore does not identify which of the values 24, 35 or 39 is meant.
        /// </summary>
        [EnumDisplay("Apply configuration template")]
        QUEUED_APPLY_CFG_TEMPLATE,
        [EnumDisplay("Apply group auto-config template")]
        APPLY_GROUP_AUTO_CFG_TEMPLATE,
        [EnumDisplay("Update firmware using peer (DFV)")]
        FW_UPGRADE_USE_PEER,
        [EnumDisplay("Deferrable firmware update")]
        FW_UPGRADE_DEFERRABLE,
        [EnumDisplay("Apply configuration template")]
        QUEUED_APPLY_CFG_TEMPLATE_DEFERRABLE,
        [EnumDisplay("Download log package")]
        DOWNLOAD_LOGS,
        [EnumDisplay("Display remote message")]
        DISPLAY_REMOTE_MESSAGE,
        [EnumDisplay("Flash client BIOS")]
        FLASH_CLIENT_BIOS,
        [EnumDisplay("Remove client override settings")]
        REMOVE_CLIENT_CFG_OVERRIDES,
        [EnumDisplay("Set BIOS password")]
        SET_BIOS_PASSWORD,
        /// <summary>
        /// Any is 45 here, unlike ANY at -1 in the status enum. This member and the eleven after it
        /// carry no display text.
        /// </summary>
        Any,
        ApplyMasterConfiguration,
        ClientProvisioning,
        DownFirmware2Host,
        FIRMWARE_ROLLBACK,
        RestartAgent,
        TcInstall,
        ThinOSFwUpdate,
        ThinOSOsUpdate,
        XmlConfig,
        XpInstall,
        CfgSendAndReboot,
        // Names that other versions of the code give to the members above
        RPC_RemoteControl_TakeOwnership = TAKE_OWNERSHIP,
        RPC_SetForRecovery = SET_FOR_RECOVERY,
        RPC_EnableMaintenance = RESEAL,
        RPC_BeginCfgMode = FACTORY,
        RPC_UserLogoff = LOGOFF_ACTIVE_USER,
        RPC_Shutdown = SYSTEM_SHUTDOWN,
        RPC_CancelShutdown = CANCEL_SHUTDOWN,
        RPC_CfgPull = PULL_CFG,
        RPC_CfgPush = PUSH_CFG,
        RPC_EwfStateConfigure = SET_EWF_STATE,
        RPC_EwfCommit = COMMIT_EWF,
        RPC_RemoteControl_StartShadow = START_SHADOWING,
        RPC_RemoteControl_StopShadow = STOP_SHADOWING,
        /// <summary>
        /// FW_UPGRADE's value 14 has seven further names across this alias list, so converting 14
        /// to text may give any one of the eight.
        /// </summary>
        FirmwareUpgrade = FW_UPGRADE,
        FirmwareUpdate = FW_UPGRADE,
        UpdateFirmware = FW_UPGRADE,
        FwImageClassicType = FW_UPGRADE,
        FirmwareInstall = FW_INSTALL,
        PxeRelayEnable = ENABLE_PXE_RELAY,
        RPC_CfgTemplateGenerate = GENERATE_CFG_TEMPLATE,
        RPC_CfgTemplateApply = APPLY_CFG_TEMPLATE,
        SysprepJoin = SYSPREP,
        UnjoinDomain = UNJOIN_DOMAIN_OR_WORKGROUP,
        RPC_PowerOn = WAKE_ON_LAN,
        EnableVncViewPrompt = ENABLE_VNC_PROMPT,
        RPC_ApplyCfgTemplateWake = QUEUED_APPLY_CFG_TEMPLATE,
        FirmwareUpgradeSpecific = FW_UPGRADE_USE_PEER,
        FirmwareUpgradeBios = FW_UPGRADE_USE_PEER,
        PeerFirmwareUpdate = FW_UPGRADE_USE_PEER,
        UpdateFirmwareWithPeer = FW_UPGRADE_USE_PEER,
        FwImageCraneEVFc = FW_UPGRADE_USE_PEER,
        FirmwareUpgradeAuto = FW_UPGRADE_DEFERRABLE,
        FirmwareUpgradeMsOsImage = FW_UPGRADE_DEFERRABLE,
        FirmwareUpdate_Deferred = FW_UPGRADE_DEFERRABLE,
        DeferrableFirmwareUpdate = FW_UPGRADE_DEFERRABLE,
        UpdateFirmwareDefer = FW_UPGRADE_DEFERRABLE,
        FwImageCraneEVMixed = FW_UPGRADE_DEFERRABLE,
        RPC_ApplyCfgTemplateWakeUsingMACs = QUEUED_APPLY_CFG_TEMPLATE_DEFERRABLE,
        FlashBios = FLASH_CLIENT_BIOS,
        ClearClientCfgOverrides = REMOVE_CLIENT_CFG_OVERRIDES,
        Generic = TAKE_OWNERSHIP,
        Shadow = START_SHADOWING,
        CancelShadow = STOP_SHADOWING,
        DoFactory = FACTORY,
        FactoryReset = FACTORY,
        FactorySet = FACTORY,
        RestoreFactory = FACTORY,
        LogOffUser = LOGOFF_ACTIVE_USER,
        LogoffUser = LOGOFF_ACTIVE_USER,
        Shutdown = SYSTEM_SHUTDOWN,
        RebootOrShutdown = SYSTEM_SHUTDOWN,
        PullConfig = PULL_CFG,
        PushConfig = PUSH_CFG,
        EnableWriteFilter = SET_EWF_STATE,
        ThinClientWriteFilterPersistent = SET_EWF_STATE,
        CommitOverlay = COMMIT_EWF,
        UpgradeFirmware = FW_UPGRADE,
        ClientFirmwareUpgrade = FW_UPGRADE,
        FIRMWARE_UPDATE = FW_UPGRADE,
        ValidateMgrPackageFile = FW_VALIDATION,
        UpdateXtcAgent = INSTALL_LATEST_XTA,
        ChangeComputerName = SET_COMPUTER_NAME,
        RenameDevice = SET_COMPUTER_NAME,
        ApplyTemplate = APPLY_CFG_TEMPLATE,
        ApplyTemplates = APPLY_CFG_TEMPLATE,
        SysPrep_Settings = SYSPREP,
        Unjoin = UNJOIN_DOMAIN_OR_WORKGROUP,
        ExecuteUpdatePackage = EXECUTE_WIN_UPDATE,
        Hotfix = EXECUTE_WIN_UPDATE,
        RebootToPXE = SET_FOR_RECOVERY,
        RestoreReboot = SET_FOR_RECOVERY,
        UserApprove = ENABLE_VNC_PROMPT,
        WindowsFirmwareActivate = DISPLAY_REMOTE_MESSAGE,
        DisplayMessage = DISPLAY_REMOTE_MESSAGE,
        FLASH_BIOS = FLASH_CLIENT_BIOS,
        BiosUpdate = FLASH_CLIENT_BIOS,
        BIOSPasswordUpdate = SET_BIOS_PASSWORD,
        ApplyConfiguration = PUSH_CFG,
        GetUIData = PUSH_CFG,
        Refresh = PULL_CFG,
        /// <summary>
        /// A member added after this one without a value would take 37, FW_UPGRADE_USE_PEER's
        /// number, because an implicit value is the previous member's plus one. A new operation
        /// needs an explicit number or a place before the aliases.
        /// </summary>
        ApplyCfgTemplateBulk = APPLY_GROUP_AUTO_CFG_TEMPLATE
    }

	/// <summary>
	/// Roles run from 0 to 5: standalone before member, workstation before server, then the two
	/// domain controller roles.
	/// </summary>
	[Serializable()]
	public enum DirectoryServiceRole : int
	{
		StandaloneWorkstation = 0,
		MemberWorkstation,
		StandaloneServer,
		MemberServer,
		BackupDomainController,
		PrimaryDomainController
	}

	/// <summary>
	/// Pending is 0, so an unset task status reads as Pending. InProgress through Inactive follow
	/// at 1 to 4.
	/// </summary>
	[Serializable()]
	public enum TzTaskStatus : int
	{
		Pending = 0,
		[EnumDisplay("In progress")]
		InProgress,
		Succeeded,
		Failed,
		Inactive,
	}

	/// <summary>
	/// Backed by a byte, like the product type field of the version structure. Each of the values 1
	/// to 3 has two names, while 0 has none, so a zeroed field matches no named member.
	/// </summary>
	[Serializable()]
	public enum ProductType : byte
	{
		NT_Workstation = 1,
		WinNT = 1,
		NT_DomainController = 2,
		LanmanNT = 2,
		NT_Server = 3,
		ServerNT = 3
	}

	/// <summary>
	/// Flag bits combine by OR, e.g. Enterprise | Terminal gives 0x12. Bits 0x8, 0x800 and 0x1000
	/// are unassigned. WHServer is the top bit 0x8000, which makes the number negative in the
	/// signed short suite mask of the version structure.
	/// </summary>
	[Serializable(), Flags]
	public enum ProductSuite : ushort
	{
		SmallBusiness = 0x00000001,
		Enterprise = 0x00000002,
		BackOffice = 0x00000004,
		Terminal = 0x00000010,
		SmallBusinessRestricted = 0x00000020,
		EmbeddedNT = 0x00000040,
		DataCenter = 0x00000080,
		SingleUserTS = 0x00000100,
		Personal = 0x00000200,
		Blade = 0x00000400,
		StorageServer = 0x00002000,
		ComputeServer = 0x00004000,
		WHServer = 0x00008000,
	}

    /// <summary>
    /// Values are explicit and not contiguous, so a new generation needs its own number; numeric
    /// comparisons follow these numbers, e.g. OBDEREN16 at 16 is above OBDEREN12 at 12.
    /// </summary>
    public enum FirmwareGeneration : int
    {
        /// <summary>
        /// NONE at 0 is what an unset generation holds.
        /// </summary>
        NONE    = 0,
        CMCE    = 5,
        WTC     = 7,
        CMLX    = 8,
        OBDEREN     = 9,
        OBDEREN10    = 10,
        OBDEREN11    = 11,
        OBDEREN12   = 12,
        OBDEREN16    = 16,
        // The generations under the names the server's install, dispatch and CM upgrade code give
        // them: CE5 and Gen3 are CMCE, Gen3Dual (old 4.0 CM Agent, .installed) and Nxg are CMLX,
        // Gen2 (WTC agent) is WTC, Gen5..Gen5E are the OBDEREN generations in order.
        CE5 = CMCE,
        Gen2 = WTC,
        Gen3 = CMCE,
        Gen3Dual = CMLX,
        Gen5 = OBDEREN,
        Gen5A = OBDEREN10,
        Gen5C = OBDEREN11,
        Gen5D = OBDEREN12,
        Gen5E = OBDEREN16,
        Nxg = CMLX,
        /// <summary>
        /// Android and Linux_v2 are numbered above every OBDEREN value, so a test such as
        /// generation &gt;= OBDEREN also matches them.
        /// </summary>
        Android = 27,
        Linux_v2 = 28
    }

    /// <summary>
    /// Once at 0 is what an unset frequency reads as; OnInterval, Daily and Weekly follow at 1 to
    /// 3.
    /// </summary>
    [Serializable()]
	public enum TaskFrequency : int
	{
		Once = 0,
		[EnumDisplay("On Interval")]
		OnInterval,
		Daily,
		Weekly,
	}

	/// <summary>
	/// Actions 0 to 13 have explicit numbers, and RcDelete, RcInstall and BiosGetSetting count on
	/// from there as 14 to 16. The attributes give each action its display text, a comma-separated
	/// tag of the platforms it applies to, and the privilege it requires.
	/// </summary>
	[Serializable()]
	public enum TaskAction : int
	{
		[EnumTag("Unknown, Linux, WinCE, Windows"),  Privilege(Privilege.GeneralAuthorization)]
        None = 0,

		[EnumDisplay("Power-on client", Description = "Power on client using Wake-On-LAN.")]
		[EnumTag("Unknown, Linux, WinCE, Windows")]
        [Privilege(Privilege.PowerOnClient)]
        Wake = 1,

		[Privilege(Privilege.LogOffUser)]
        [EnumDisplay("Logoff active user", Description = "Logoff the currently logged-on user from a Windows client.")]
		[EnumTag("Windows ")]
        Logoff = 2,

        /// <summary>
        /// Reboot and Shutdown are checked against the same ShutdownClient privilege.
        /// </summary>
        [Privilege(Privilege.ShutdownClient)]
        [EnumTag("Linux, WinCE, Windows")]
        [EnumDisplay("Reboot client", Description = " ")]
        Reboot = 3,

        [EnumTag("Linux, WinCE, Windows")]
        [EnumDisplay("Shutdown client", Description = " ")]
        [Privilege(Privilege.ShutdownClient)]
		Shutdown = 4,

		[EnumTag("Windows")]
        [Privilege(Privilege.UpdateAgentSoftware)]
        [EnumDisplay("Update XTC Agent on client", Description = "Update XTC Agent to latest version on Windows client.")]
		UpdateXtcAgent = 5,

		[Privilege(Privilege.UpdateClientFirmware)]
		[EnumDisplay("Update device firmware", Description = "Update firmware on Linux or Windows CE device.")]
		[EnumTag("Linux, WinCE")]
		UpdateFirmware = 6,

        [EnumDisplay("Deploy system image", Description = "Deploy system image using PXE recovery.")]
		[EnumTag("Windows")]
        [Privilege(Privilege.DeploySystemImage)]
		DeployImage = 7,

		[EnumTag("Windows")]
        [EnumDisplay("Execute update", Description = "Execute system or application update on Windows client.")]
		[Privilege(Privilege.ExecuteUpdatePackage)]
		ExecuteUpdate = 8,

        /// <summary>
        /// Applying a template is checked against the same privilege as ExecuteUpdate.
        /// </summary>
        [Privilege(Privilege.ExecuteUpdatePackage)]
        [EnumTag("Linux, WinCE")]
        [EnumDisplay("Apply template configuration", Description = "Apply a template configuration to Linux or Windows CE device.")]
        ApplyTemplateConfig = 9,

        [EnumTag("Linux, WinCE")]
        [Privilege(Privilege.ResetToFactory)]
        [EnumDisplay("Reset to factory default", Description = "Reset Linux or Windows CE device to factory default.")]
        FactoryDefault = 10,

        /// <summary>
        /// Displaying a message is checked against the send-configuration privilege.
        /// </summary>
        [Privilege(Privilege.SendClientConfiguration)]
        [EnumTag("Linux")]
        [EnumDisplay("Display a message on client", Description = "Display a message on Linux thin client.")]
        DisplayRemoteMessage = 11,

        [EnumTag("Linux")]
        [EnumDisplay("Flash client BIOS", Description = "Excecute BIOS flash on remote Linux client(s).")]
        [Privilege(Privilege.FlashClientBios)]
        FlashClientBios = 12,
        /// <summary>
        /// WakeAndDeploy and the three members after it carry no display text, platform tag or
        /// privilege.
        /// </summary>
        WakeAndDeploy = 13,
        RcDelete,
        RcInstall,
        BiosGetSetting,
        // The names the task list and the add-task wizard give the actions above.
        DownloadImage = DeployImage,
        BlockingRemoteMessage = DisplayRemoteMessage,
        /// <summary>
        /// A member added after this one without a value would take 10, FactoryDefault's number,
        /// because an implicit value is the previous member's plus one.
        /// </summary>
        CfgSavePlatformSettings = ApplyTemplateConfig
	}
}
