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
        AD,
        ActiveDirectoryBased,
        ConfigManager,
        // A template's group (the server reads and writes templates under these names too).
        ConfigTemplate = Template,
        ConfigurationSet = Template,
        Domain = 21,
        ExportGroup,
        Group,
        Location,
        ManagerRoot,
        Organisation,
        Organization,
        Roaming,
        SA,
        TC,
        TCRoot,
        TempCloneConfig,
        Templates = TemplateRoot,
        ThinClientRoot = 34,
        User,
        WinCETemplate = Template,
        Xf4GlobalGroup = 37,
        XmlGroup,
        ConfigurationWindows,
        ConfigurationLinuxDebian,
        ConfigurationLinuxWinCE,
        Hierarchical,
        Department,
        Policy,
        CfgDefault,
        CfgGroup,
        ClientConfig,
        ComputerGroupsRoot,
        ComputerRoot,
        DomainMachinesGroup,
        GROUP_CFG_TEMPLATE,
        ImageTemp,
        LegacyConfig,
        LegacyGroup,
        MachinesGroup,
        WINDOWS,
        Workstations,
        XmlConfig
    }
}
