/*
 * Pairs each selectable Theme with a sample image and a display name for a picker. The static
 * BindingList is one shared list of three fixed entries, so any change made to it through one
 * caller is seen by every other caller.
 */
using System.Collections.Generic;
using System.Drawing;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.DesktopConfig
{
    public class ThemeListItem
    {        
        public Theme Value { get; set; }
        public string DisplayName
        {
            // Recomputed through EnumHelper on every read; no name is stored.
            get { return EnumHelper.GetDisplayName<Theme>(Value); }
        }
        public Image Sample { get; set; }

        //
        // desktop themes
        //
        private static List<ThemeListItem> bindingList = new List<ThemeListItem>
        {
            new ThemeListItem()
            {
                Value = Theme.Look10zig,
                Sample = Resources.Look_telveNia
            },
            new ThemeListItem()
            {
                Value = Theme.LookXpBos,
                Sample = Resources.LookXP_BOS
            },
            new ThemeListItem()
            {
                Value = Theme.LookXpBlue,
                Sample = Resources.LookXP_WXPBlue
            }
        };
        public static List<ThemeListItem> BindingList
        {
            get { return bindingList; }
        }
    }
}
