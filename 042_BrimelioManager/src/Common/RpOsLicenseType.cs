/*
 * Int license kinds with EnumDisplay labels; NONE at 0 is what an unset field holds.
 */
using System;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public enum RposLicenseType : int
    {
        [Brimelio.Manager.Toolkit.EnumDisplay("None")]
        NONE = 0,

        [Brimelio.Manager.Toolkit.EnumDisplay("Free")]
        FREE = 1,

        [Brimelio.Manager.Toolkit.EnumDisplay("Paid")]
        PAID = 2
    }
}
