using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// Zero is the enum default, so an unset platform reads as Unknown.
    /// </summary>
    [Serializable]
    public enum ClientPlatform
    {
        [EnumDisplay("<Unknown>")]
        Unknown = 0,
        Windows = 1,
        Linux = 2,
        [EnumDisplay("Windows CE")]
        WinCE = 3,
        [EnumDisplay("Trusted Zero Client")]
        PHAROS = 4,
        Linux_163 = 5,
        Linux_164 = 6,
        // Other names of no platform in particular.
        Any = Unknown,
        Default = Unknown,
        // Other names of the Windows platform (the Windows and secure agents register under it).
        XTC = Windows,
        Win64 = Windows,
        WinXP = Windows,
        WindowsEmbedded = Windows,
        Brimelio = Windows,
        // Other names of the Linux platform (the template, remote-operation and firmware code give it these).
        LTrax = Linux,
        LinuxTC = Linux,
        Linux_ARM = Linux,
        Linux_X86 = Linux,
        Linux_x86_64 = Linux,
        OBDEREN = Linux,
        WyseX = Linux,
        Android = Linux,
        // The console's name for the Linux thin client (its template, firmware and log menus).
        ARMV7 = Linux,
        // Other names of the WinCE platform (WtcAgentManager registers its WinCE devices under XpeArm).
        XpeArm = WinCE,
        Cpm21 = WinCE,
        // No original platform means these.
        MgrThinClient = 7,
        NOS,
        Unlisted,
        Web,
        Wyse,
        XLC,
        X86,
        ARM,
        Select = 16,
        Advantage,
        Standard,
        Ceres,
        CentOS,
        Mac,
        RASPBIAN,
        ThinOS,
        WE,
        Other
    }
}
