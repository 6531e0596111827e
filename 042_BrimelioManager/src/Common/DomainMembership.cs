/*
 * Int membership states; Unknown at 0 is the unset default.
 */
using System;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public enum DomainMembership : int
    {
        Unknown = 0,
        Unjoined = 1,
        Workgroup = 2,
        Domain = 3
    }
 }
