using System;

namespace Brimelio.Manager.Common
{ 
    [Serializable]
    public enum ClientPlatform : int
    {
        /// <summary>
        /// EnumDisplay supplies the UI text; members without it show their own name.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumDisplay("<Unknown>")]
        Unknown = 0,
        /// <summary>
        /// Values are fixed numbers, so reordering members does not change stored values.
        /// </summary>
        Windows = 1,            // XTC 4.x, XTCPlus, XTC Agent/XML Config Managed
        Linux = 2,              // PK v2.1.x, PK v2.3
        [Brimelio.Manager.Toolkit.EnumDisplay("Windows CE")]
        WinCE = 3,              // CMCE, CMLX, XTC, OBDEREN, WTC
        [Brimelio.Manager.Toolkit.EnumDisplay("Trusted Zero Client")]
        PHAROS  = 4,            // Linux devices managed by Pharos
        Linux_163 = 5,          // PK v2.1.6
        Linux_164 = 6           // PK v2.1.7
    }
}
