/*
 * Lists the categories that Privilege members are assigned through the PrivilegeCategory
 * attribute, each with display text and a description, declared in the same order as the privilege
 * blocks.
 */
using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Remoting.AccessControl
{
    /// <summary>
    /// Values are implicit, so None is 0 and AdvancedOperations is 12. Inserting a member anywhere
    /// shifts every later value and changes what serialized values decode to, so new categories
    /// belong at the end.
    /// </summary>
    [Serializable]
    public enum PrivilegeCategory
    {
        /// <summary>
        /// None is the default value and has empty display text and description. No Privilege
        /// member is assigned it, so it stands for an unset category.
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

        /// <summary>
        /// Covers the server and discovery settings privileges, Privilege members 56 and 57.
        /// </summary>
        [EnumDisplay("Settings Management", Description = "Privileges to configure Fabrikam Console server settings.")]
        SettingsManagement,

        [EnumDisplay("Access Management", Description = "Privileges to administer access roles and privileges.")]
        AccessManagement,

        [EnumDisplay("Advanced Operations", Description = "Privileges to perform advanced remote client operations.")]
        AdvancedOperations
    }
}
