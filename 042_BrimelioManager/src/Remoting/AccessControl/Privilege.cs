/*
 * Defines every manager access privilege as a numbered, serializable enum member. Each member
 * carries an EnumDisplay attribute with its display name and description, and a PrivilegeCategory
 * attribute that places it in one category of the companion enum. The numbers run from 0 through
 * 60 with no gaps. The members sit in contiguous blocks per category, in the same order the
 * categories are declared. Attribute data can only be reached through reflection, so the display
 * text and the category travel with each member, and every member has exactly one category.
 */
using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Remoting.AccessControl
{
    /// <summary>
    /// Explicit numbers keep each privilege's underlying int fixed even if members are reordered or
    /// inserted. A serialized value maps back by number, so renumbering an existing member would
    /// change what previously saved values mean. A cast such as (Privilege)99 also succeeds without
    /// error, so any integer read from outside is not guaranteed to name a member here unless it is
    /// checked, for example with Enum.IsDefined.
    /// </summary>
    [Serializable]
    public enum Privilege
    {
        /// <summary>
        /// Because its value is 0, default(Privilege), an uninitialized Privilege field and an
        /// unset array slot all read as GeneralAuthorization. Its category, GeneralAccess, holds
        /// only this one member.
        /// </summary>
        [EnumDisplay("General access", Description = "The ability to connect to and view the manager console.")]
        [PrivilegeCategory(PrivilegeCategory.GeneralAccess)]
        GeneralAuthorization = 0,

        /// <summary>
        /// Members 1 through 9 form the GroupManagement block, covering creating, copying, moving,
        /// deleting, editing, auto-configuring, scheduling, repopulating and refreshing groups.
        /// </summary>
        [EnumDisplay("Create new group", Description = "The ability to create a thin client group")]
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        CreateNewGroup = 1,

        [EnumDisplay("Copy group", Description = "The ability to copy a group to another location in the group tree.")]
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        CopyGroup = 2,

        [EnumDisplay("Move group", Description = "The ability to move a group to another location in the group tree.")]
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        MoveGroup = 3,

        [EnumDisplay("Delete group", Description = "The ability to delete a thin client from the manager.")]
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        DeleteGroup = 4,

        [EnumDisplay("Edit group properties", Description = "The ability to view and edit thin client group settings and properties.")]
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        EditGroupProperties = 5,

        [EnumDisplay("Manage group auto-configuration settings", Description = "The ability to manage client auto-configuration settings for groups.")]
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        ManageGroupAutoConfiguration = 6,

        /// <summary>
        /// Its description says AddEditScheduledTasks (49) is required as well. That dependency
        /// exists only in the description string, because nothing in this enum links the two
        /// values, so holding 7 alone says nothing here about 49.
        /// </summary>
        [EnumDisplay("Add or edit scheduled tasks for a group", Description = "The ability to add or edit scheduled administrative tasks for a thin client group. The AddEditScheduledTasks privilege is required as well.")]
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        AddGroupScheduledTasks = 7,

        /// <summary>
        /// Repopulation applies to auto-populated groups, while RefreshGroup (9) is the separate
        /// member that refreshes a group together with every entry in it.
        /// </summary>
        [EnumDisplay("Force group repopulation", Description  = "The ability to force repopulation of an auto-populated thin client group.")]
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        RepopulateGroup = 8,

        [EnumDisplay("Refresh group and all thin entries within the group", Description = "The ability to refresh group information and all thin client entries within the group.")]
        [PrivilegeCategory(PrivilegeCategory.GroupManagement)]
        RefreshGroup = 9,

        /// <summary>
        /// Members 10 through 17 form the ClientEntryManagment block, which, going by the
        /// descriptions, deals with entries in the manager database.
        /// </summary>
        [EnumDisplay("Query thin client entries", Description = "The ability to enumerate or query thin client entries within the manager database.")]
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        QueryThinClientEntries = 10,

        [EnumDisplay("Add or edit thin client info", Description = "The ability to add or edit information into thin client comment fields.")]
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        AddEditThinClientInfo = 11,

        /// <summary>
        /// Copying into a group (12), moving into a group (14) and removing from a group (15) are
        /// separate members, so none of them implies another within this enum.
        /// </summary>
        [EnumDisplay("Copy thin client entry into group", Description = "The ability to copy thin client entries into organizational groups.")]
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        CopyThinClientEntryIntoGroup = 12,

        [EnumDisplay("Delete thin client entry", Description = "The ability to delete thin client entries and configuration settings from the manager database.")]
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        DeleteThinClientEntry = 13,

        [EnumDisplay("Move thin client entry into group", Description = "The ability to move thin client entries into organizational groups.")]
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        MoveThinClientEntryIntoGroup = 14,

        [EnumDisplay("Remove thin client entry from group", Description = "The ability to remove thin client entries from organizational or auto-populated groups.")]
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        RemoveThinClientEntryFromGroup = 15,

        [EnumDisplay("Generate thin client reports", Description = "The ability to generate reports from various thin client details.")]
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        GenerateReports = 16,

        /// <summary>
        /// Classed under ClientEntryManagment rather than ScheduledTasks, so it is grouped with the
        /// entry privileges wherever categories are read.
        /// </summary>
        [EnumDisplay("Clear jobs log", Description = "The ability to clear thin client jobs log.")]
        [PrivilegeCategory(PrivilegeCategory.ClientEntryManagment)]
        ClearJobsLog = 17,

        /// <summary>
        /// Members 18 through 21 form the RemoteOperations block, starting with Wake-On-LAN
        /// power-on.
        /// </summary>
        [EnumDisplay("Power on clients (WOL)", Description = "The ability to send power-on messages to thin clients via Wake-On-LAN.")]
        [PrivilegeCategory(PrivilegeCategory.RemoteOperations)]
        PowerOnClient = 18,

        /// <summary>
        /// The description limits this to Windows clients even though the member sits in
        /// RemoteOperations, not WindowsClientManagement, so the category alone does not tell which
        /// platforms a privilege covers.
        /// </summary>
        [EnumDisplay("Log off current console user", Description = "The ability to log off the the currently logged-on console user of the thin client. (Windows clients only)")]
        [PrivilegeCategory(PrivilegeCategory.RemoteOperations)]
        LogOffUser = 19,

        [EnumDisplay("Shutdown and/or reboot thin client", Description = "The ability to shutdown and/or reboot thin clients.")]
        [PrivilegeCategory(PrivilegeCategory.RemoteOperations)]
        ShutdownClient = 20,

        /// <summary>
        /// Connecting over VNC (21) is distinct from EnableVncPrompting (42), which controls
        /// prompting of the Windows console user, and the two sit in different categories.
        /// </summary>
        [EnumDisplay("Shadow thin clients via VNC", Description = "The ability to connect to thin clients via VNC.")]
        [PrivilegeCategory(PrivilegeCategory.RemoteOperations)]
        VncConnect = 21,

        /// <summary>
        /// One member covers several actions, according to its description: changing the hostname,
        /// optionally joining Windows clients to a domain, and managing automatic renaming
        /// settings. It opens the ClientConfiguration block, members 22 through 32.
        /// </summary>
        [EnumDisplay("Rename thin clients", Description = "The ability to change the hostname of thin clients and optionally join Windows clients to a domain or manage and edit automatic renaming settings.")]
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        RenameClient = 22,

        [EnumDisplay("Retrieve client configuration", Description = "The ability to retrieve configuration settings from thin clients.")]
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        RetrieveClientConfiguration = 23,

        /// <summary>
        /// The member name says Send while the display text says Apply. For example, (Privilege)24
        /// is SendClientConfiguration and shows as "Apply client configuration", so a search by
        /// name and a search by display text use different words.
        /// </summary>
        [EnumDisplay("Apply client configuration", Description = "The ability to apply client configuration settings from manager.")]
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        SendClientConfiguration = 24,

        /// <summary>
        /// Covers both client configurations and template configurations, while generating (28),
        /// applying (29) and managing (30) templates each have their own member.
        /// </summary>
        [EnumDisplay("Edit client configuration", Description = "The ability to edit client and template configurations.")]
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        EditClientConfiguration = 25,

        [EnumDisplay("Delete client configuration", Description = "The ability to delete stored client configuration from the manager.")]
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        DeleteClientConfiguration = 26,

        [EnumDisplay("Clone client configuration", Description = "The ability to clone the configuration from one client and apply it to another.")]
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        CloneClientConfiguration = 27,

        [EnumDisplay("Generate template configuration", Description = "The ability to generate a template from a client configuration.")]
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        GenerateTemplateConfiguration = 28,

        [EnumDisplay("Apply template configuration", Description = "The ability to apply a template configuration to a client.")]
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        ApplyTemplateConfiguration = 29,

        [EnumDisplay("Manage template configurations", Description = "The ability to manage template client configurations.")]
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        ManageTemplateConfigurations = 30,

        [EnumDisplay("Reset to factory default", Description = "The ability to reset thin clients to factory default settings.")]
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        ResetToFactory = 31,

        [EnumDisplay("Manage Configuration Groups", Description = "The ability to add, remove, and/or update client configuration groups on the \"Client Configuration\" tab.")]
        [PrivilegeCategory(PrivilegeCategory.ClientConfiguration)]
        ManageConfigurationGroups = 32,

        /// <summary>
        /// Members 33 through 46 form the WindowsClientManagement block, which at fourteen members
        /// is the largest.
        /// </summary>
        [EnumDisplay("Take ownership of client", Description = "The ability to set the current manager server as the owner of a Windows thin client.")]
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        TakeOwnershipOfClient = 33,

        /// <summary>
        /// Enabling or disabling the write filter (34) and committing its overlay (35) are separate
        /// members, so a role can be given one without the other.
        /// </summary>
        [EnumDisplay("Enable or disable write filter", Description = "The ability to enable or disable client write filter on Windows thin clients.")]
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        EnableDisableWriteFilter = 34,

        [EnumDisplay("Commit write filter overlay to file system", Description = "The ability to commit write filter overlay to the file system on Windows thin clients.")]
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        CommitWriteFilter = 35,

        /// <summary>
        /// Managing a package repository is split from acting on clients. This split holds for
        /// agent packages (36, 37), update packages (40, 41), firmware (47, 48) and BIOS (59, 60).
        /// </summary>
        [EnumDisplay("Manage agent software packages", Description = "The ability to manage the repository for agent software packages.")]
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        ManageAgentSofwarePackages = 36,

        [EnumDisplay("Install or update client agent software", Description = "The ability to install or update the agent software on Windows thin clients.")]
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        UpdateAgentSoftware = 37,

        [EnumDisplay("Set Windows client local administrator password", Description = "The ability to set the local administrator password on a Windows thin client.")]
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        SetLocalAdminPassword = 38,

        [EnumDisplay("Configure auto-logon settings", Description = "The ability to configure the automatic logon settings on a Windows thin client.")]
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        ConfigureAutoLogon = 39,

        [EnumDisplay("Manage Windows update packages", Description = "The ability to manage update packages for Windows thin client.")]
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        ManageUpdatePackages = 40,

        /// <summary>
        /// Its description reaches beyond update packages to any executable run remotely on a
        /// Windows client.
        /// </summary>
        [EnumDisplay("Execute Windows update packages", Description = "The ability to remotely execute update packages or other executables on a Windows thin client.")]
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        ExecuteUpdatePackage = 41,

        [EnumDisplay("Enable or disable VNC prompting", Description = "The ability to enable or disable VNC prompting of the console user on Windows thin clients.")]
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        EnableVncPrompting = 42,

        /// <summary>
        /// According to the description, this covers starting an RDP session from the console. The
        /// client still asks for its own credentials, so the privilege does not by itself give
        /// access to the device.
        /// </summary>
        [EnumDisplay("Connect to Windows client via RDP", Description = "The ability to connect to Windows thin clients via RDP from the manager console. Appropriate credentials are still required to connect to the client device.")]
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        RdpConnect = 43,

        /// <summary>
        /// Viewing (44) and killing (45) processes are separate members, so a role can see process
        /// lists without being able to end processes.
        /// </summary>
        [EnumDisplay("View processes on Windows client", Description = "The ability to view the current process list on Windows thin clients.")]
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        ViewProcesses = 44,

        [EnumDisplay("Kill processes on Windows client", Description = "The ability to remotely kill processes running on Windows thin clients.")]
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        KillProcesses = 45,

        /// <summary>
        /// As with RdpConnect, administrator credentials are still needed for the administrative
        /// share, and this member covers only reaching it from the console.
        /// </summary>
        [EnumDisplay("Connect to system drive of Windows client", Description = "The ability to connect to the system drive administrative share on Windows thin clients.  Administrator credentials are still required to access the share.")]
        [PrivilegeCategory(PrivilegeCategory.WindowsClientManagement)]
        ConnectToSystemDrive = 46,

        /// <summary>
        /// Members 47 and 48 form the LinuxClientManagement block, although neither description
        /// mentions Linux. They cover the firmware repository and firmware updates.
        /// </summary>
        [EnumDisplay("Manage client firmware packages", Description = "The ability to install or remove thin client firmware packages from the manager repository.")]
        [PrivilegeCategory(PrivilegeCategory.LinuxClientManagement)]
        ManageFirmwarePackages = 47,

        [EnumDisplay("Update client firmware", Description = "The ability to update the firmware on thin clients.")]
        [PrivilegeCategory(PrivilegeCategory.LinuxClientManagement)]
        UpdateClientFirmware = 48,

        /// <summary>
        /// Members 49 and 50 form the ScheduledTasks block. Member 49 is also the prerequisite
        /// named in the description of AddGroupScheduledTasks (7).
        /// </summary>
        [EnumDisplay("Add or edit scheduled tasks", Description = "The ability to add or edit scheduled administrative client tasks.")]
        [PrivilegeCategory(PrivilegeCategory.ScheduledTasks)]
        AddEditScheduledTasks = 49,

        [EnumDisplay("Delete scheduled tasks", Description = "The ability to delete scheduled administrative client tasks.")]
        [PrivilegeCategory(PrivilegeCategory.ScheduledTasks)]
        DeleteScheduledTasks = 50,

        /// <summary>
        /// Members 51 through 55 form the ImageRecovery block. Members 51 to 53 each involve
        /// enabling PXE boot and rebooting the client, with 51 and 52 going on to back up or deploy
        /// an image in recovery mode.
        /// </summary>
        [EnumDisplay("Clone client system image via recovery mode", Description = "The ability to enable PXE boot, reboot, and backup a client's disk image via PXE recovery mode.")]
        [PrivilegeCategory(PrivilegeCategory.ImageRecovery)]
        CloneSystemImage = 51,

        [EnumDisplay("Deploy client system image via recovery mode", Description = "The ability to enable PXE boot, reboot, and deploy a client system image via PXE recovery mode.")]
        [PrivilegeCategory(PrivilegeCategory.ImageRecovery)]
        DeploySystemImage = 52,

        [EnumDisplay("Set client to boot into recovery mode", Description = "The ability to enable PXE boot and reboot a thin client into recovery mode for image backup or restoration.")]
        [PrivilegeCategory(PrivilegeCategory.ImageRecovery)]
        SetClientForRecoveryMode = 53,

        /// <summary>
        /// Placed in ImageRecovery, though its description restricts it to Windows clients.
        /// </summary>
        [EnumDisplay("Enable or disable PXE relay functionality", Description = "The ability to enable or disable PXE relay functionality on a Windows thin client.")]
        [PrivilegeCategory(PrivilegeCategory.ImageRecovery)]
        EnablePxeRelay = 54,

        [EnumDisplay("Create or restore system disk image backups", Description = "The ability to create or restore system disk image backups.")]
        [PrivilegeCategory(PrivilegeCategory.ImageRecovery)]
        BackupRestoreSystemImage = 55,

        /// <summary>
        /// Members 56 and 57 form the SettingsManagement block, with server settings and discovery
        /// settings granted separately.
        /// </summary>
        [EnumDisplay("Manage server settings", Description = "The ability to edit manager server settings.")]
        [PrivilegeCategory(PrivilegeCategory.SettingsManagement)]
        ManageServerSettings = 56,

        [EnumDisplay("Manage discovery settings", Description = "The ability to edit client discovery settings.")]
        [PrivilegeCategory(PrivilegeCategory.SettingsManagement)]
        ManageDiscoverySettings = 57,

        /// <summary>
        /// The only AccessManagement member. Its description covers adding or editing the access
        /// roles and privileges themselves.
        /// </summary>
        [EnumDisplay("Manage access privileges", Description = "The ability to add or edit manager access roles and privileges.")]
        [PrivilegeCategory(PrivilegeCategory.AccessManagement)]
        ManageAccessPrivileges = 58,

        /// <summary>
        /// Members 59 and 60 form the AdvancedOperations block: BIOS repository management and BIOS
        /// flashing.
        /// </summary>
        [EnumDisplay("Manage client BIOS packages", Description = "The ability to install or remove thin client BIOS packages from the manager repository.")]
        [PrivilegeCategory(PrivilegeCategory.AdvancedOperations)]
        ManageBiosPackages = 59,

        /// <summary>
        /// This is the last member and has no trailing comma. A member added after it needs a comma
        /// here and the next free number, 61.
        /// </summary>
        [EnumDisplay("Flash client BIOS", Description = "The ability to flash the BIOS on thin clients.")]
        [PrivilegeCategory(PrivilegeCategory.AdvancedOperations)]
        FlashClientBios = 60
    }
}
