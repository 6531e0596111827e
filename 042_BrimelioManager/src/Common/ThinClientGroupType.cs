/*
 * Int group kinds; Search uses -1, leaving Root as the zero default.
 */
using System;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public enum ThinClientGroupType : int
    {
        Search = -1,
        Root = 0,
        Logical = 1,
        AutoConfig = 2
    }
}
