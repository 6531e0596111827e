using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// Explicit numbers are what gets serialized; add new kinds at the end rather than renumber.
    /// </summary>
    [Serializable]
    public enum ConfigGroupType
    {
        /// <summary>
        /// Zero is the default, so an unset kind shows the caption Other, not None.
        /// </summary>
        [EnumDisplay("Other")]
        None = 0,
        [EnumDisplay("Thin clients")]
        ThinClientsRoot = 1,
        /// <summary>
        /// Roots occupy 1 to 3; group, member and template kinds follow them.
        /// </summary>
        [EnumDisplay("Domain users")]
        DomainRoot = 2,
        [EnumDisplay("Templates")]
        TemplateRoot = 3,
        [EnumDisplay("Client group")]
        ThinClientGroup = 4,
        [EnumDisplay("Automatic group")]
        AutoConfigGroup = 5,
        [EnumDisplay("Domain group")]
        DomainGroup = 6,
        [EnumDisplay("Client")]
        ThinClient = 7,
        [EnumDisplay("Domain user")]
        DomainUser = 8,
        [EnumDisplay("Local user")]
        LocalUser = 9,
        [EnumDisplay("Roaming user")]
        RoamingUser = 10,
        [EnumDisplay("Template")]
        Template = 11,
        [EnumDisplay("XmlConfig Client")]
        XmlConfigClient = 12,
        [EnumDisplay("XmlConfig Group")]
        XmlConfigGroup = 13,
        [EnumDisplay("XmlConfig Template")]
        XmlConfigTemplate = 14,
        [EnumDisplay("XmlConfig Template Defaults")]
        XmlConfig_Default_Template = 15,
        // Other names of the thin clients root (the server makes it and files new clients under it by these names).
        ThinClientRoot = ThinClientsRoot,
        TCRoot = ThinClientsRoot,
        Organisation = ThinClientsRoot,
        Organization = ThinClientsRoot,
        ManagerRoot = ThinClientsRoot,
        Location = ThinClientsRoot,
        Hierarchical = ThinClientsRoot,
        ComputerGroupsRoot = ThinClientsRoot,
        // Other names of the domain users root.
        AD = DomainRoot,
        ComputerRoot = DomainRoot,
        // Other names of the templates root.
        Templates = TemplateRoot,
        SA = TemplateRoot,
        WINDOWS = TemplateRoot,
        ConfigManager = TemplateRoot,
        // Other names of a thin client group.
        Group = ThinClientGroup,
        MachinesGroup = ThinClientGroup,
        // Other names of a domain group (the console captions Domain as the domain/roaming user group).
        Domain = DomainGroup,
        ActiveDirectoryBased = DomainGroup,
        // Other names of a thin client.
        TC = ThinClient,
        Workstations = ThinClient,
        // Other names of a domain user.
        User = DomainUser,
        // Other names of a roaming user.
        Roaming = RoamingUser,
        // Other names of a template's group (the server reads and writes templates under these names too).
        ConfigTemplate = Template,
        ConfigurationSet = Template,
        WinCETemplate = Template,
        GROUP_CFG_TEMPLATE = Template,
        TempCloneConfig = Template,
        // Other names of an XmlConfig group.
        XmlGroup = XmlConfigGroup,
        // No original kind means these.
        ExportGroup = 16,
        Xf4GlobalGroup,
        ConfigurationWindows,
        ConfigurationLinuxDebian,
        ConfigurationLinuxWinCE,
        Policy,
        Department,
        CfgDefault,
        CfgGroup,
        ClientConfig,
        DomainMachinesGroup,
        ImageTemp,
        LegacyConfig,
        LegacyGroup,
        XmlConfig
    }
}
