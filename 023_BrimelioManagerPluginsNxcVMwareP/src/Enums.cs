using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.NxcVMwarePlugin
{
    /// <summary>
    /// How the desktop window is shown; kept on the device as the DWord "Mode".
    /// </summary>
    public enum DisplayMode
    {
        [EnumDisplay("Prompt")]
        Prompt = 0,
        [EnumDisplay("Full Screen")]
        FullScreen = 1,
        [EnumDisplay("Window")]
        Window = 2
    }

    /// <summary>
    /// Preferred display protocol; kept on the device by name.
    /// </summary>
    public enum Protocol
    {
        [EnumDisplay("RDP")]
        RDP,
        [EnumDisplay("PCoIP")]
        PCOIP
    }

    /// <summary>
    /// RDP experience level; kept on the device by name.
    /// </summary>
    public enum RdpExperience
    {
        [EnumDisplay("Modem (56 Kbps)")]
        Modem,
        [EnumDisplay("Broadband")]
        Broadband,
        [EnumDisplay("LAN (10 Mbps or higher)")]
        LAN
    }
}
