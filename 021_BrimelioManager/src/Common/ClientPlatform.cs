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
        Any,
        Brimelio,
        Cpm21,
        // The Linux platform under the names the template and remote-operation code give it.
        LTrax = Linux,
        LinuxTC = Linux,
        Linux_ARM = 12,
        Linux_X86,
        Linux_x86_64,
        MgrThinClient,
        NOS,
        OBDEREN,
        Unlisted,
        Web,
        Win64,
        WinXP,
        WindowsEmbedded,
        Wyse,
        XLC,
        XTC,
        XpeArm,
        X86,
        ARM,
        ARMV7,
        Select,
        Advantage,
        Standard,
        Ceres,
        CentOS,
        Mac,
        Android,
        RASPBIAN,
        WyseX,
        ThinOS,
        WE,
        Other,
        Default
    }
}
