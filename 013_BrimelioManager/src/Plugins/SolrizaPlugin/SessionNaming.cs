using System;

namespace Brimelio.Manager.Plugins.SolrizaPlugin
{
    /// <summary>
    /// Patterns showing how to construct the session name for the plugin implementation.
    /// </summary>
    [Serializable]
    public enum SessionNaming
    {

        /// <summary>
        /// Sessions are named with a fixed value.
        /// </summary> 
        Fixed = 0,

        /// <summary>
        /// The task identifier is used for the session name.
        /// </summary> 
        IdBased = 1,

        /// <summary>
        /// Three parts are combined into the session name.
        /// </summary> 
        ThreePartRule = 2
    }
}
