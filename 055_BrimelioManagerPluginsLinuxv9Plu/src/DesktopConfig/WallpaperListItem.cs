/*
 * Describes the wallpaper choices for a picker: a display name, the path that goes into
 * WallpaperPath, and a preview image. NewBindingList builds a new list on every read, so each
 * caller can change its copy freely. The list always starts with the None item, followed by four
 * stock wallpapers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties; 

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.DesktopConfig
{
    public class WallpaperListItem
    {
        public string DisplayName { get; set; }
        public string PathValue { get; set; }
        public Image Sample { get; set; }

        /// <summary>
        /// The None item has an empty path. Save stores an empty WALLPAPER for it, because "" is
        /// neither the name "None" nor the path "Default".
        /// </summary>
        public WallpaperListItem()
        {
            DisplayName = "None";
            PathValue = "";
            Sample = null;
        }

        public WallpaperListItem(String displayName, string pathValue, Image sample)
        {
            DisplayName = displayName;
            PathValue = pathValue;
            Sample = sample;
        }

        //
        // desktop wallpapers
        //
        public static List<WallpaperListItem> NewBindingList
        {
            get
            {
                // Stock paths take the form "/usr/X11R6/wallpapers/rbt.jpg". They fall outside
                // /config/files, so the GetWallpaperFrom methods return "" for them.
                return new List<WallpaperListItem>
                {
                    new WallpaperListItem(),//the None item
                    new WallpaperListItem
                    {
                        DisplayName = "telveNia",
                        PathValue = ObderenDesktopSettings.STOCK_WALLPAPER_DIRECTORY + "/telvenia.jpg",
                        Sample = Resources._telvenia
                    },
                    new WallpaperListItem
                    {
                        DisplayName = "Easy Blue",
                        PathValue = ObderenDesktopSettings.STOCK_WALLPAPER_DIRECTORY + "/easyblue.jpg",
                        Sample = Resources.easyblue
                    },
                    new WallpaperListItem
                    {
                        DisplayName = "RBT",
                        PathValue = ObderenDesktopSettings.STOCK_WALLPAPER_DIRECTORY + "/rbt.jpg",
                        Sample = Resources.rbt
                    },
                    new WallpaperListItem
                    {
                        DisplayName = "WaitingForSunset",
                        PathValue = ObderenDesktopSettings.STOCK_WALLPAPER_DIRECTORY + "/waitingforsunset.jpg",
                        Sample = Resources.waitingforsunset
                    }
                };
            }
        }
    }
}
