/*
 * Classifies configuration objects into root, group, single-item and XmlConfig kinds, each
 * carrying an EnumDisplay label for display.
 */
using System;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public enum ConfigGroupType : int
    {
        /// <summary>
        /// None is the zero default but displays as Other.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumDisplay("Other")]
        None = 0,
        
        /// <summary>
        /// Values after None are implicit, so ThinClientsRoot is 1 and each later member adds one;
        /// inserting a member shifts every number after it.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumDisplay("Thin clients")]
        ThinClientsRoot,
        [Brimelio.Manager.Toolkit.EnumDisplay("Domain users")]
        DomainRoot,
        [Brimelio.Manager.Toolkit.EnumDisplay("Templates")]
        TemplateRoot,
        [Brimelio.Manager.Toolkit.EnumDisplay("Client group")]
        ThinClientGroup,
        [Brimelio.Manager.Toolkit.EnumDisplay("Automatic group")]
        AutoConfigGroup,
        [Brimelio.Manager.Toolkit.EnumDisplay("Domain group")]
        DomainGroup,

        /// <summary>
        /// Single items continue the count, from ThinClient at 7 through Template at 11.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumDisplay("Client")]
        ThinClient,
        [Brimelio.Manager.Toolkit.EnumDisplay("Domain user")]
        DomainUser,
        [Brimelio.Manager.Toolkit.EnumDisplay("Local user")]
        LocalUser,
        [Brimelio.Manager.Toolkit.EnumDisplay("Roaming user")]
        RoamingUser,
        [Brimelio.Manager.Toolkit.EnumDisplay("Template")]
        Template,

        /// <summary>
        /// XmlConfig kinds run from 12 up to XmlConfig_Default_Template at 15.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumDisplay("XmlConfig Client")]
        XmlConfigClient,
        [Brimelio.Manager.Toolkit.EnumDisplay("XmlConfig Group")]
        XmlConfigGroup,
        [Brimelio.Manager.Toolkit.EnumDisplay("XmlConfig Template")]
        XmlConfigTemplate,
        [Brimelio.Manager.Toolkit.EnumDisplay("XmlConfig Template Defaults")]
        XmlConfig_Default_Template
    }
}
