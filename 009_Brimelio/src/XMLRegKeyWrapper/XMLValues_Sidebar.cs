/*
 * Declares the sidebar settings group: a "System" category and eight XMLValueAttribute fields. Six
 * of them are bool switches, and two, type and position, stay strings through the default Type.
 */
namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("sidebar", "Sidebar")]
    public class XMLValues_Sidebar
    {
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("System");

        /// <summary>
        /// XMLValues_NetworkShare also uses the Name "enable", so value names are unique only
        /// within one class.
        /// </summary>
        public XMLValueAttribute EnableSidebar = new XMLValueAttribute
        {
            Name = "enable",
            Description = "Enable the Sidebar/Taskbar",
            Type = "bool"
        };

        /// <summary>
        /// No Type is set, so this field and SidebarPosition keep the default "string" and no
        /// encoding flag.
        /// </summary>
        public XMLValueAttribute SidebarType = new XMLValueAttribute
        {
            Name = "type",
            Description = "Type of sidebar to display"
        };

        public XMLValueAttribute SidebarPosition = new XMLValueAttribute
        {
            Name = "position",
            Description = "Position of the sidebar"
        };

        public XMLValueAttribute EnableAutoHide = new XMLValueAttribute
        {
            Name = "autohide",
            Description = "Enable auto hiding of the sidebar",
            Type = "bool"
        };

        public XMLValueAttribute ShowApplicationIcons = new XMLValueAttribute
        {
            Name = "appicons",
            Description = "Enable showing of application icons in the sidebar",
            Type = "bool"
        };

        public XMLValueAttribute ShowAppicationText = new XMLValueAttribute
        {
            Name = "apptext",
            Description = "Enable showing application text in the sidebar",
            Type = "bool"
        };

        public XMLValueAttribute ShowTooltips = new XMLValueAttribute
        {
            Name = "tooltips",
            Description = "Enable showing tooltips in the sidebar",
            Type = "bool"
        };

        /// <summary>
        /// "alwaysOnTop" keeps mixed case, unlike the other lowercase names here, and XML names are
        /// case-sensitive, so it must be matched exactly.
        /// </summary>
        public XMLValueAttribute AlwaysOnTop = new XMLValueAttribute
        {
            Name = "alwaysOnTop",
            Description = "Always show the sidebar on top of other windows",
            Type = "bool"
        };
    }
}
