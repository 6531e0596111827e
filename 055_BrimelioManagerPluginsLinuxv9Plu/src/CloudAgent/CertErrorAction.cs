/*
 * Lists the three values of CertErrorAction, each tagged with an EnumDisplay label: Warn, Reject
 * or Accept.
 */
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.CloudAgent
{
    // Prop types
    public enum CertErrorAction { 
        [EnumDisplay("Warn")]
        warn,
        [EnumDisplay("Reject")]
        reject,
        [EnumDisplay("Accept")]
        accept 
    };     
}
