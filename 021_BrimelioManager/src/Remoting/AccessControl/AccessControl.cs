/*
 * Defines the vocabulary for manager access control: the privileges a role can hold, the
 * categories they are grouped under, and the shape of a privilege's text and of a role's identity.
 * Each categorised Privilege member carries a PrivilegeCategory attribute and an EnumDisplay
 * attribute, so code that reads them by reflection can group privileges under their category and
 * show a name and description for each. Privilege values are implicit integers that follow
 * declaration order. Later members alias earlier ones by name, so several names can share one
 * number. IPrivilegeInfo and IAccessRole declare only read-only properties, so any state or
 * comparison logic lives in their implementations.
 */
using System;
using System.ComponentModel;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Remoting.AccessControl
{
    /// <summary>
    /// Categories exist only to group Privilege members. Each Privilege names its category through
    /// its PrivilegeCategory attribute, not through its position, so reordering members here
    /// changes no mapping, though it does change the numbers they carry.
    /// </summary>
    [Serializable]
    public enum PrivilegeCategory
    {
        /// <summary>
        /// None comes first and therefore has the value 0, the default for an unassigned field. Its
        /// empty display name and description give nothing to show.
        /// </summary>
        [EnumDisplay("", Description = "")]
        None,
        [EnumDisplay("General", Description = "General access to the manager console for monitoring and viewing client status and information.")]
        GeneralAccess,
        [EnumDisplay("Group Management", Description = "Privileges to manage thin client groups and respective client auto-configuration settings.")]
        GroupManagement,
        [EnumDisplay("Client Entry Management", Description = "Privileges to manage thin client entries including moving, copying and deleting.")]
        ClientEntryManagment,
        [EnumDisplay("Remote Operations", Description = "Privileges to perform remote system operations such as reboot, shutdown or power-on via Wake-On-LAN.")]
        RemoteOperations,
        [EnumDisplay("Client Configuration", Description = "Privileges to manage and apply individual client configurations and group automatic configuration templates.")]
        ClientConfiguration,
        [EnumDisplay("Windows Client Management", Description = "Privileges specific to Windows client management and configuration.")]
        WindowsClientManagement,
        [EnumDisplay("Linux Client Management", Description = "Privileges specific to Linux client management and configuration.")]
        LinuxClientManagement,
        [EnumDisplay("Scheduled Tasks", Description = "Privileges to manage scheduled tasks.")]
        ScheduledTasks,
        [EnumDisplay("Image Recovery", Description = "Privileges to perform client system image backup and restoration.")]
        ImageRecovery,
        [EnumDisplay("Settings Management", Description = "Privileges to configure telveNia Manager server settings.")]
        SettingsManagement,
        [EnumDisplay("Access Management", Description = "Privileges to administer access roles and privileges.")]
        AccessManagement,
        [EnumDisplay("Advanced Operations", Description = "Privileges to perform advanced remote client operations.")]
        AdvancedOperations,
    }

    /// <summary>
    /// Members without an initializer take the previous member's value plus one, starting at 0.
    /// GeneralAuthorization is 0, CreateNewGroup is 1, and so on up to FlashClientBios at 61.
    /// Inserting a member anywhere above the aliases shifts every later number. Stored or
    /// serialized values would then point at different rights, while the aliases move with their
    /// targets because they are bound by name.
    /// </summary>
    [Serializable]
    public enum Privilege
    {
        /// <summary>
        /// GeneralAuthorization is 0, so a Privilege field that was never set reads as this basic
        /// access, not as some unset marker. NONE is declared as an alias of it below.
        /// </summary>
        [PrivilegeCategory(PrivilegeCategory.GeneralAccess)]
        [EnumDisplay("General access", Description = "The ability to connect to and view the manager console.")]
        GeneralAuthorization,

        /// <summary>
        /// The group-management block runs from CreateNewGroup at 1 to RefreshGroup at 9. The
        /// aliases GroupLevelForceEdit and TcRegister share that last value.
        /// </summary>
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        [EnumDisplay("Create new group", Description = "The ability to create a thin client group")]
        CreateNewGroup,
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        [EnumDisplay("Copy group", Description = "The ability to copy a group to another location in the group tree.")]
        CopyGroup,
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        [EnumDisplay("Move group", Description = "The ability to move a group to another location in the group tree.")]
        MoveGroup,
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        [EnumDisplay("Delete group", Description = "The ability to delete a thin client from the manager.")]
        DeleteGroup,
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        [EnumDisplay("Edit group properties", Description = "The ability to view and edit thin client group settings and properties.")]
        EditGroupProperties,
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        [EnumDisplay("Manage group auto-configuration settings", Description = "The ability to manage client auto-configuration settings for groups.")]
        ManageGroupAutoConfiguration,
        /// <summary>
        /// The description names AddEditScheduledTasks as also required, but nothing in this enum
        /// links the two values (7 and 50). Each is a separate right that a role holds or lacks on
        /// its own.
        /// </summary>
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        [EnumDisplay("Add or edit scheduled tasks for a group", Description = "The ability to add or edit scheduled administrative tasks for a thin client group. The AddEditScheduledTasks privilege is required as well.")]
        AddGroupScheduledTasks,
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        [EnumDisplay("Force group repopulation", Description = "The ability to force repopulation of an auto-populated thin client group.")]
        RepopulateGroup,
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        [EnumDisplay("Refresh group and all thin entries within the group", Description = "The ability to refresh group information and all thin client entries within the group.")]
        RefreshGroup,

        /// <summary>
        /// The client-entry block runs from QueryThinClientEntries at 10 to ClearJobsLog at 17.
        /// DeleteThinClientEntry (13) and GenerateReports (16) are the targets of aliases further
        /// down.
        /// </summary>
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        [EnumDisplay("Query thin client entries", Description = "The ability to enumerate or query thin client entries within the manager database.")]
        QueryThinClientEntries,
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        [EnumDisplay("Add or edit thin client info", Description = "The ability to add or edit information into thin client comment fields.")]
        AddEditThinClientInfo,
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        [EnumDisplay("Copy thin client entry into group", Description = "The ability to copy thin client entries into organizational groups.")]
        CopyThinClientEntryIntoGroup,
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        [EnumDisplay("Delete thin client entry", Description = "The ability to delete thin client entries and configuration settings from the manager database.")]
        DeleteThinClientEntry,
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        [EnumDisplay("Move thin client entry into group", Description = "The ability to move thin client entries into organizational groups.")]
        MoveThinClientEntryIntoGroup,
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        [EnumDisplay("Remove thin client entry from group", Description = "The ability to remove thin client entries from organizational or auto-populated groups.")]
        RemoveThinClientEntryFromGroup,
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        [EnumDisplay("Generate thin client reports", Description = "The ability to generate reports from various thin client details.")]
        GenerateReports,
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        [EnumDisplay("Clear jobs log", Description = "The ability to clear thin client jobs log.")]
        ClearJobsLog,
        
        /// <summary>
        /// The remote-operation block covers values 18 to 21. ShutdownClient (20) covers both
        /// shutdown and reboot in a single right, which is why two aliases point at it.
        /// </summary>
        [PrivilegeCategory(PrivilegeCategory.RemoteOperations)]
        [EnumDisplay("Power on clients (WOL)", Description = "The ability to send power-on messages to thin clients via Wake-On-LAN.")]
        PowerOnClient,
        [PrivilegeCategory(PrivilegeCategory.RemoteOperations)]
        [EnumDisplay("Log off current console user", Description = "The ability to log off the the currently logged-on console user of the thin client. (Windows clients only)")]
        LogOffUser,
        [PrivilegeCategory(PrivilegeCategory.RemoteOperations)]
        [EnumDisplay("Shutdown and/or reboot thin client", Description = "The ability to shutdown and/or reboot thin clients.")]
        ShutdownClient,
        [PrivilegeCategory(PrivilegeCategory.RemoteOperations)]
        [EnumDisplay("Shadow thin clients via VNC", Description = "The ability to connect to thin clients via VNC.")]
        VncConnect,
        /// <summary>
        /// RenameClient sits right after the remote operations but its attribute places it in
        /// ClientConfiguration. Grouping follows the attribute, so it is listed with the
        /// configuration rights at value 22.
        /// </summary>
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        [EnumDisplay("Rename thin clients", Description = "The ability to change the hostname of thin clients and optionally join Windows clients to a domain or manage and edit automatic renaming settings.")]
        RenameClient,
        
        /// <summary>
        /// The configuration block, together with RenameClient, covers 22 to 32. Values 24 and 29
        /// separate applying a stored client configuration from applying a template.
        /// </summary>
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        [EnumDisplay("Retrieve client configuration", Description = "The ability to retrieve configuration settings from thin clients.")]
        RetrieveClientConfiguration,
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        [EnumDisplay("Apply client configuration", Description = "The ability to apply client configuration settings from manager.")]
        SendClientConfiguration,
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        [EnumDisplay("Edit client configuration", Description = "The ability to edit client and template configurations.")]
        EditClientConfiguration,
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        [EnumDisplay("Delete client configuration", Description = "The ability to delete stored client configuration from the manager.")]
        DeleteClientConfiguration,
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        [EnumDisplay("Clone client configuration", Description = "The ability to clone the configuration from one client and apply it to another.")]
        CloneClientConfiguration,
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        [EnumDisplay("Generate template configuration", Description = "The ability to generate a template from a client configuration.")]
        GenerateTemplateConfiguration,
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        [EnumDisplay("Apply template configuration", Description = "The ability to apply a template configuration to a client.")]
        ApplyTemplateConfiguration,
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        [EnumDisplay("Manage template configurations", Description = "The ability to manage template client configurations.")]
        ManageTemplateConfigurations,
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        [EnumDisplay("Reset to factory default", Description = "The ability to reset thin clients to factory default settings.")]
        ResetToFactory,
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        [EnumDisplay("Manage Configuration Groups", Description = "The ability to add, remove, and/or update client configuration groups on the \"Client Configuration\" tab.")]
        ManageConfigurationGroups,

        /// <summary>
        /// The Windows-only block spans 33 to 46. RdpConnect and ConnectToSystemDrive only open the
        /// way from the console; their descriptions note that the client still asks for its own
        /// credentials.
        /// </summary>
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        [EnumDisplay("Take ownership of client", Description = "The ability to set the current manager server as the owner of a Windows thin client.")]
        TakeOwnershipOfClient,
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        [EnumDisplay("Enable or disable write filter", Description = "The ability to enable or disable client write filter on Windows thin clients.")]
        EnableDisableWriteFilter,
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        [EnumDisplay("Commit write filter overlay to file system", Description = "The ability to commit write filter overlay to the file system on Windows thin clients.")]
        CommitWriteFilter,
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        [EnumDisplay("Manage agent software packages", Description = "The ability to manage the repository for agent software packages.")]
        ManageAgentSofwarePackages,
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        [EnumDisplay("Install or update client agent software", Description = "The ability to install or update the agent software on Windows thin clients.")]
        UpdateAgentSoftware,
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        [EnumDisplay("Set Windows client local administrator password", Description = "The ability to set the local administrator password on a Windows thin client.")]
        SetLocalAdminPassword,
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        [EnumDisplay("Configure auto-logon settings", Description = "The ability to configure the automatic logon settings on a Windows thin client.")]
        ConfigureAutoLogon,
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        [EnumDisplay("Manage Windows update packages", Description = "The ability to manage update packages for Windows thin client.")]
        ManageUpdatePackages,
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        [EnumDisplay("Execute Windows update packages", Description = "The ability to remotely execute update packages or other executables on a Windows thin client.")]
        ExecuteUpdatePackage,
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        [EnumDisplay("Enable or disable VNC prompting", Description = "The ability to enable or disable VNC prompting of the console user on Windows thin clients.")]
        EnableVncPrompting,
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        [EnumDisplay("Connect to Windows client via RDP", Description = "The ability to connect to Windows thin clients via RDP from the manager console. Appropriate credentials are still required to connect to the client device.")]
        RdpConnect,
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        [EnumDisplay("View processes on Windows client", Description = "The ability to view the current process list on Windows thin clients.")]
        ViewProcesses,
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        [EnumDisplay("Kill processes on Windows client", Description = "The ability to remotely kill processes running on Windows thin clients.")]
        KillProcesses,
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        [EnumDisplay("Connect to system drive of Windows client", Description = "The ability to connect to the system drive administrative share on Windows thin clients.  Administrator credentials are still required to access the share.")]
        ConnectToSystemDrive,

        /// <summary>
        /// The Linux block holds 47 to 49. SetBiosPassword is a separate right from the BIOS
        /// flashing in AdvancedOperations (61).
        /// </summary>
        [PrivilegeCategory(PrivilegeCategory.LinuxClientManagement)]
        [EnumDisplay("Manage client firmware packages", Description = "The ability to install or remove thin client firmware packages from the manager repository.")]
        ManageFirmwarePackages,
        [PrivilegeCategory(PrivilegeCategory.LinuxClientManagement)]
        [EnumDisplay("Update client firmware", Description = "The ability to update the firmware on thin clients.")]
        UpdateClientFirmware,
        [PrivilegeCategory(PrivilegeCategory.LinuxClientManagement)]
        [EnumDisplay("Set BIOS password", Description = "The ability to set the BIOS supervisor password on Linux thin clients.")]
        SetBiosPassword,

        /// <summary>
        /// AddEditScheduledTasks (50) and DeleteScheduledTasks (51) are the two scheduled-task
        /// rights. Four aliases below resolve to one or the other.
        /// </summary>
        [PrivilegeCategory(PrivilegeCategory.ScheduledTasks)]
        [EnumDisplay("Add or edit scheduled tasks", Description = "The ability to add or edit scheduled administrative client tasks.")]
        AddEditScheduledTasks,
        [PrivilegeCategory(PrivilegeCategory.ScheduledTasks)]
        [EnumDisplay("Delete scheduled tasks", Description = "The ability to delete scheduled administrative client tasks.")]
        DeleteScheduledTasks,

        /// <summary>
        /// The image-recovery block spans 52 to 56. CloneSystemImage (52) is also reachable under
        /// the alias CreateRecoveryImage.
        /// </summary>
        [PrivilegeCategory(PrivilegeCategory.ImageRecovery)]
        [EnumDisplay("Clone client system image via recovery mode", Description = "The ability to enable PXE boot, reboot, and backup a client's disk image via PXE recovery mode.")]
        CloneSystemImage,
        [PrivilegeCategory(PrivilegeCategory.ImageRecovery)]
        [EnumDisplay("Deploy client system image via recovery mode", Description = "The ability to enable PXE boot, reboot, and deploy a client system image via PXE recovery mode.")]
        DeploySystemImage,
        [PrivilegeCategory(PrivilegeCategory.ImageRecovery)]
        [EnumDisplay("Set client to boot into recovery mode", Description = "The ability to enable PXE boot and reboot a thin client into recovery mode for image backup or restoration.")]
        SetClientForRecoveryMode,
        [PrivilegeCategory(PrivilegeCategory.ImageRecovery)]
        [EnumDisplay("Enable or disable PXE relay functionality", Description = "The ability to enable or disable PXE relay functionality on a Windows thin client.")]
        EnablePxeRelay,
        [PrivilegeCategory(PrivilegeCategory.ImageRecovery)]
        [EnumDisplay("Create or restore system disk image backups", Description = "The ability to create or restore system disk image backups.")]
        BackupRestoreSystemImage,

        /// <summary>
        /// ManageServerSettings (57) carries two aliases. ManageDiscoverySettings (58) carries one.
        /// </summary>
        [PrivilegeCategory(PrivilegeCategory.SettingsManagement)]
        [EnumDisplay("Manage server settings", Description = "The ability to edit manager server settings.")]
        ManageServerSettings,
        [PrivilegeCategory(PrivilegeCategory.SettingsManagement)]
        [EnumDisplay("Manage discovery settings", Description = "The ability to edit client discovery settings.")]
        ManageDiscoverySettings,
        /// <summary>
        /// ManageAccessPrivileges (59) is the only member of AccessManagement. Whoever holds it can
        /// edit roles and privileges, including their own.
        /// </summary>
        [PrivilegeCategory(PrivilegeCategory.AccessManagement)]
        [EnumDisplay("Manage access privileges", Description = "The ability to add or edit manager access roles and privileges.")]
        ManageAccessPrivileges,
        /// <summary>
        /// ManageBiosPackages (60) and FlashClientBios (61) are the last members carrying
        /// attributes. Every member after them has neither a category nor display text.
        /// </summary>
        [PrivilegeCategory(PrivilegeCategory.AdvancedOperations)]
        [EnumDisplay("Manage client BIOS packages", Description = "The ability to install or remove thin client BIOS packages from the manager repository.")]
        ManageBiosPackages,
        [PrivilegeCategory(PrivilegeCategory.AdvancedOperations)]
        [EnumDisplay("Flash client BIOS", Description = "The ability to flash the BIOS on thin clients.")]
        FlashClientBios,
        // No original privilege means these; each is a column of access_privileges and a row of the
        // role admin tool.
        AccessApplications,
        /// <summary>
        /// AccessApplications takes 62, AccessControlPanel 63, and the list continues one by one up
        /// to ViewRecoveryTask at 106. Because they come after FlashClientBios, adding them left 0
        /// to 61 unchanged. A reflection lookup of PrivilegeCategory or EnumDisplay on any of them
        /// finds no attribute.
        /// </summary>
        AccessControlPanel,
        AccessDesktop,
        AccessPreferences,
        AccessRemoteComputers,
        AccessTaskbar,
        AddNewImage,
        AddTerminalRecoveryTask,
        AdministerTokens,
        AttachGroupMembers,
        AttachImage,
        AttachPolicy,
        AttachRecoveryTask,
        AttachTerminalTask,
        BITSbypass,
        CreateAppliedPolicy,
        CreateRecoveryFTPServer,
        CreateRecoveryMedia,
        CreateRecoveryTask,
        CreateScanList,
        CreateTerminalScanList,
        DeleteAppliedPolicy,
        DeleteImage,
        DeleteRecoveryFTPServer,
        DeleteRecoveryMedia,
        DeleteTerminalRecoveryTask,
        DeleteTerminalScanList,
        DisplayAuthentication,
        EditAppliedPolicy,
        EditImage,
        EditRecoveryFTPServer,
        EditRecoveryMedia,
        EditRecoveryTask,
        EditTerminalRecoveryTask,
        EditTerminalScanList,
        /// <summary>
        /// GlobalSuperUser (97), like PolicyEditorSuperUser and RecoveryTaskSuperUser, is a plain
        /// value here. Nothing in this enum makes one privilege imply another.
        /// </summary>
        GlobalSuperUser,
        ManageDaylightSaving,
        ManageNetworkPrinters,
        PolicyEditorSuperUser,
        RecoveryTaskSuperUser,
        RemoveAppliedPolicy,
        SynchronizeTerminal,
        ViewAppliedPolicy,
        ViewRecoveryMedia,
        ViewRecoveryTask,
        // Other versions' names for the basic access every role is given.
        NONE = GeneralAuthorization,
        // Other versions' names for changing the manager server settings.
        ChangeBrimelioManagerSettings = ManageServerSettings,
        /// <summary>
        /// ChangeBrimelioManagerSettings and ModifyManagerProperties are both 57, so comparing
        /// either with ManageServerSettings is true. Enum.Parse on either name yields that same
        /// value.
        /// </summary>
        ModifyManagerProperties = ManageServerSettings,
        // Other versions' names for refreshing or re-registering a group (ThinClientGroup_Refresh and _Reregister ask for them).
        GroupLevelForceEdit = RefreshGroup,
        /// <summary>
        /// GroupLevelForceEdit and TcRegister both equal RefreshGroup (9). When a value has several
        /// names, Enum.ToString does not promise which name it returns, and Enum.GetValues lists
        /// the value once per name. Code that displays or enumerates privileges has to cope with 9
        /// appearing under any of the three names.
        /// </summary>
        TcRegister = RefreshGroup,
        // Other versions' names for adding or editing a scheduled client task.
        CreateTerminalTask = AddEditScheduledTasks,
        /// <summary>
        /// CreateTerminalTask and EditTerminalTask both resolve to 50. Granting or checking either
        /// one is the same as AddEditScheduledTasks.
        /// </summary>
        EditTerminalTask = AddEditScheduledTasks,
        // Other versions' names for deleting a scheduled client task.
        DeleteTask = DeleteScheduledTasks,
        /// <summary>
        /// DeleteTask and DeleteTerminalTask both resolve to 51. Neither has a number of its own.
        /// </summary>
        DeleteTerminalTask = DeleteScheduledTasks,
        // Other versions' names for deleting client entries.
        DeleteComputer = DeleteThinClientEntry,
        /// <summary>
        /// DeleteComputer and PurgeManagedComputers resolve to 13, the same right as
        /// DeleteThinClientEntry.
        /// </summary>
        PurgeManagedComputers = DeleteThinClientEntry,
        // Other versions' names for connecting to a client's drive.
        AccessDrive = ConnectToSystemDrive,
        // Other versions' names for opening a client's remote console.
        OpenRemoteConsole = VncConnect,
        // Other versions' names for rebooting or shutting down a client.
        RestartTerminal = ShutdownClient,
        /// <summary>
        /// RestartTerminal and PoweroffTerminal both resolve to 20. A role that holds one can
        /// therefore do both, since they are the same value.
        /// </summary>
        PoweroffTerminal = ShutdownClient,
        // Other versions' names for creating a group.
        CreateSmartGroups = CreateNewGroup,
        // Other versions' names for setting up client discovery.
        AddDiscoveryTask = ManageDiscoverySettings,
        // Other versions' names for client reports.
        ViewManagerReports = GenerateReports,
        /// <summary>
        /// ViewManagerReports and CreateReportEntries resolve to 16, so viewing and creating
        /// reports are one right. Any member added after this alias block without an initializer
        /// would take the previous alias's value plus one. After CreateRecoveryImage (52) that
        /// would be 53, silently equal to DeploySystemImage.
        /// </summary>
        CreateReportEntries = GenerateReports,
        // Other versions' names for backing up a client's image through recovery mode.
        CreateRecoveryImage = CloneSystemImage
    }

    /// <summary>
    /// IPrivilegeInfo exposes only three strings and no Privilege value. It describes a privilege's
    /// text without tying implementers to this enum.
    /// </summary>
    public interface IPrivilegeInfo
    {
        /// <summary>
        /// PrivilegeName is kept separate from PrivilegeDisplayName, so a caller can keep one
        /// stable string apart from the text shown to users.
        /// </summary>
        string PrivilegeName { get; }
        string PrivilegeDisplayName { get; }
        string PrivilegeDescription { get; }
    }

    /// <summary>
    /// IEquatable&lt;IAccessRole&gt; makes each implementation define Equals(IAccessRole). Which of
    /// the properties below take part in that comparison is decided by the implementation, not
    /// here.
    /// </summary>
    public interface IAccessRole : IEquatable<IAccessRole>
    {
        /// <summary>
        /// SidString holds a security identifier in its string form, the form produced by
        /// System.Security.Principal.SecurityIdentifier.ToString.
        /// </summary>
        string SidString { get; }
        string Domain { get; }
        string Name { get; }
        /// <summary>
        /// IsGroup tells a role backed by a group of accounts apart from one backed by a single
        /// account.
        /// </summary>
        bool IsGroup { get; }
        string Description { get; }
        /// <summary>
        /// ContextType comes from System.DirectoryServices.AccountManagement. Its values Machine,
        /// Domain and ApplicationDirectory record which kind of store the role's principal belongs
        /// to.
        /// </summary>
        ContextType ContextType { get; }
    }

} // namespace Brimelio.Manager.Remoting.AccessControl
