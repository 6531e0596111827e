/*
 * Declares four option enums for desktop settings; most members carry an EnumDisplay label, and
 * Theme members also carry a Description string.
 */
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.DesktopConfig
{
	public enum DesktopMode
	{
		[EnumDisplay("Desktop")] Full,
		/// <summary>
		/// Display labels do not follow member names here: Kiosk shows as WBT and Kiosk2 shows as
		/// Kiosk.
		/// </summary>
		[EnumDisplay("WBT")] Kiosk,
		[EnumDisplay("Kiosk")] Kiosk2,
		[EnumDisplay("TBT")] TBT,
		[EnumDisplay("XDM")] XDM,
	}

	public enum TaskbarPosition
	{
		Bottom,
		Top
	}

    public enum Theme
    {
        [EnumDisplay("telveNia 9",Description="telveNia")] Look10zig,
        [EnumDisplay("telveNia Dark",Description="LookXP-BOS")] LookXpBos,
        [EnumDisplay("XP Style Blue",Description = "LookXP-WXPBlue")] LookXpBlue,
    }

    public enum WallpaperPosition
    {
        Center, Tile, Stretch
    }

}
