using System;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public enum TaskFrequency : int
    {
        /// <summary>
        /// Values after Once are implicit, numbered from 0 in order; append new ones at the end.
        /// </summary>
        Once = 0,
        
        [Brimelio.Manager.Toolkit.EnumDisplay("On Interval")]
        OnInterval, // (e.g. every 15 minutes for 8 hours)
        Daily,
        Weekly,     // (e.g. every Monday)
    }
}
