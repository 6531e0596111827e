using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.RdpCfgPlugin
{
    /// <summary>
    /// The Audio playback mode
    /// </summary>
    [Serializable]
    public enum AudioMode
    {
        /// <summary>
        /// If set, the audio output will played on this computer.
        /// </summary>
        [EnumDisplay("Play on this computer")]
        PlayOnLocal = 0,
        /// <summary>
        /// If set, audio output will be played on the remote rdp session.
        /// </summary>
        [EnumDisplay("Play on remote computer")]
        PlayOnRemote = 1,
        /// <summary>
        /// If set, audio output is not played.
        /// </summary>
        [EnumDisplay("Do not play")]
        DoNotPlay = 2
    };

    /// <summary>
    /// Screen mode
    /// </summary>
    [Serializable]
    public enum ScreenMode
    {
        /// <summary>
        /// Normal windowed mode
        /// </summary>
        Normal = 1,
        /// <summary>
        /// Full-screen mode
        /// </summary>
        FullScreen = 2
    }

    /// <summary>
    /// The Audio capture mode
    /// </summary>
    [Serializable]
    public enum AudioCaptureMode
    {
        /// <summary>
        /// Nothing is recorded from this device. This is the default value.
        /// </summary>
        [EnumDisplay(@"Do not record")]
        DoNotRecord = 0,
        /// <summary>
        /// Audio is recorded from this computer.
        /// </summary>
        [EnumDisplay(@"Record from this computer")]
        RecordFromLocal = 1
    };

    /// <summary>
    /// Keyboard Hook-mode enums used in the
    /// KeyboardHookMode property of the Remote Desktop client.
    /// </summary>
    [Serializable]
    public enum KeyboardHook
    {
        /// <summary>
        /// Windows key combinations are intercepted by local windows.
        /// For Example: pressing "Alt+Tab" while in full screen will switch to next application
        /// </summary>
        [EnumDisplay("On this computer")]
        Local = 0,
        /// <summary>
        /// Windows key combinations intercepted by Remote Desktop are sent to the remote computer.
        /// </summary>
        [EnumDisplay("On the remote computer")]
        Remote = 1,
        /// <summary>
        /// If the client is not running in full-screen mode, Remote Desktop responds to all keyboard combinations.
        /// If the client is running in full-screen mode, Remote Desktop sends the keyboard combinations
        /// to the remote desktop where they are then applied.
        /// </summary>
        [EnumDisplay("Only when using the full screen")]
        FullScreenOnly = 2
    };

    /// <summary>
    /// Gateway Credentials Source Enum Type
    /// </summary>
    [Serializable]
    public enum GatewayCredentialsSource
    {
        /// <summary>
        /// Standard NTLM
        /// </summary>
        [EnumDisplay("Ask for password (NTLM)")]
        AskForPassword = 0,
        /// <summary>
        /// Smart card (provisioned certificates for authentication)
        /// </summary>
        [EnumDisplay("Smart card")]
        SmartCard = 1,
        /// <summary>
        /// The credentials source is selected later
        /// </summary>
        [EnumDisplay("Allow me to select later")]
        SelectLater = 4,
    }

    /// <summary>
    /// Connection type
    /// </summary>
    [Serializable]
    public enum ConnectionType
    {
        /// <summary>
        /// Auto Detect setting in the Rdp client
        /// </summary>
        [EnumDisplay("Detect connection quality automatically")]
        Detect = 7,

        /// <summary>
        /// Modem (56 kilobits per second)
        /// </summary>
        [EnumDisplay("Modem (56 Kbps)")]
        Modem = 1,

        /// <summary>
        /// Low-speed broadband (256 Kbps to 2 Mbps).
        /// </summary>
        [EnumDisplay("Low-speed broadband (256 Kbps – 2 Mbps)")]
        LowBroadband = 2,

        /// <summary>
        /// Satellite (2 Mbps to 16 Mbps with high latency).
        /// </summary>
        [EnumDisplay("Satellite (2 Mbps – 16 Mbps with high latency)")]
        Satellite = 3,

        /// <summary>
        /// High-speed broadband (2 Mbps to 10 Mbps).
        /// </summary>
        [EnumDisplay("High-speed broadband (2 Mbps – 10 Mbps)")]
        HighBroadband = 4,

        /// <summary>
        /// WAN (10 Mbps or higher with high latency).
        /// </summary>
        [EnumDisplay("WAN (10 Mbps or higher with high latency)")]
        WAN = 5,

        /// <summary>
        /// LAN (10 Mbps or higher).
        /// </summary>
        [EnumDisplay("LAN (10 Mbps or higher)")]
        LAN = 6
    }

    /// <summary>
    /// Auth level type
    /// </summary>
    [Serializable]
    public enum AuthenticationLevel
    {
        /// <summary>
        /// Connect and don’t warn me.
        /// </summary>
        [EnumDisplay("Connect and don’t warn me")]
        ConnectNoWarn = 0,

        /// <summary>
        /// Do not connect
        /// </summary>
        [EnumDisplay("Do not connect")]
        DoNotConnect = 1,

        /// <summary>
        /// Warn me (always)
        /// </summary>
        [EnumDisplay("Warn me")]
        Warn = 2
    }

    /// <summary>
    /// Color depth type
    /// </summary>
    [Serializable]
    public enum ColorDepth
    {
        /// <summary>
        /// 15
        /// </summary>
        [EnumDisplay("High Color (15 bit)")]
        HighColor15 = 15,

        /// <summary>
        /// 16
        /// </summary>
        [EnumDisplay("High Color (16 bit)")]
        HighColor16 = 16,

        /// <summary>
        /// 24
        /// </summary>
        [EnumDisplay("True Color (24 bit)")]
        TrueColor = 24,

        /// <summary>
        /// 32
        /// </summary>
        [EnumDisplay("Highest Quality (32 bit)")]
        HighestQuality = 32
    }
}

namespace Brimelio.Manager.Plugins.RdpCfgPlugin
{
    /// <summary>
    /// The .rdp "gatewayprofileusagemethod": the client's default gateway settings, or those of
    /// the connection.
    /// </summary>
    [Serializable]
    public enum GatewayProfileUsage
    {
        UseDefault = 0,
        Override = 1
    }

    /// <summary>
    /// The .rdp "gatewayusagemethod"; the gateway form relies on the order of these values.
    /// </summary>
    [Serializable]
    public enum GatewayUsageMethod
    {
        DoNotUse = 0,
        DirectToRdgError = 1,
        UseGateway = 2,
        DirectBypassGateway = 4
    }
}
