/*
 * Int operation states with display labels; ANY at -1 displays as Unknown, and QUEUED at 0 is the
 * unset default.
 */
using System;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public enum ThinClientOperationStatus : int
    {
        [Brimelio.Manager.Toolkit.EnumDisplay("Unknown")]
        ANY = -1,

        [Brimelio.Manager.Toolkit.EnumDisplay("Queued")]
        QUEUED = 0,

        /// <summary>
        /// Later members are implicit: IN_PROGRESS 1, FAILED 2, SUCCEEDED 3, DEFERRED 4, PENDING 5,
        /// PENDING_REBOOT 6, CANCELLED 7.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumDisplay("In progress")]
        IN_PROGRESS,

        [Brimelio.Manager.Toolkit.EnumDisplay("FAILED")]
        FAILED,

        [Brimelio.Manager.Toolkit.EnumDisplay("Succeeded")]
        SUCCEEDED,

        [Brimelio.Manager.Toolkit.EnumDisplay("Deferred")]
        DEFERRED,

        [Brimelio.Manager.Toolkit.EnumDisplay("Pending")]
        PENDING,

        [Brimelio.Manager.Toolkit.EnumDisplay("Pending reboot")]
        PENDING_REBOOT,

        [Brimelio.Manager.Toolkit.EnumDisplay("Cancelled")]
        CANCELLED
    }
}
