/*
 * An unset field of this type reads as Enabled, since Enabled is 0; NotAvailable uses -1.
 */
using System;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public enum EWFState : int
    {
        [Brimelio.Manager.Toolkit.EnumDisplay("N/A")]
        NotAvailable = -1,

        [Brimelio.Manager.Toolkit.EnumDisplay("Enabled")]
        Enabled = 0,

        [Brimelio.Manager.Toolkit.EnumDisplay("Disabled")]
        Disabled =  1
    }
}
