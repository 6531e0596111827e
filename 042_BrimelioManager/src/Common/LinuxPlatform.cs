using System;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// Type of PKOS - each type of platform has different data files for the update process.  A part of the 
    /// portable Client data model.
    /// </summary>
    [Serializable]
    public enum LinuxPlatform : int
    {
        /// <summary>
        /// Members after NOS are numbered implicitly from 1; insert new ones only at the end to
        /// keep stored values.
        /// </summary>
        NOS = 0,        // PK v2.1.6
        PKOS,           // PK v2.1.7
        RPOS,           // PK v2.3.0
        TBT,

        /// <summary>
        /// Display names replace the underscores with hyphens.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumDisplay("NOS-64")]
        NOS_64,
        [Brimelio.Manager.Toolkit.EnumDisplay("PKOS-64")]
        PKOS_64
    }

}
