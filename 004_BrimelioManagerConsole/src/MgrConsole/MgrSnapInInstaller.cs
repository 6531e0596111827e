using System.ComponentModel;
using System.Security.Permissions;
using Microsoft.ManagementConsole;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console;

namespace MgrConsole 
{
    /// <summary>
    /// The installer component for your snap-in.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class MgrSnapInInstaller : SnapInInstaller 
    {
        /// <summary>
        /// Registers the snap-in with MMC during installation; no extra setup is needed.
        /// </summary>
        public MgrSnapInInstaller() {}
    }
    
}
