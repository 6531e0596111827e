namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;

    using Brimelio.Manager.Client;
    using Brimelio.Manager.Console;
    using Brimelio.Manager.Logging;

    /// <summary>
    /// The strict static implementation class for a managed VMware View Clients.
    /// </summary>
    [Serializable]
    public class HorizonViewConfig
    {
        /// <summary>
        /// Verify if a user's or group's clients are registered for remote management by checking 
        /// inventory subkeys.
        /// </summary>
        /// <param name="uid">User or group ID.</param>
        /// <returns>True if registered, false otherwise.</returns>
        public static bool IsRegistered(int uid)
        {
            // Check to see if a view_client key exists within the inventory.
            return (DBRegHelper.OpenRegKey(uid, Properties.Resources.ClientRegistrationKey, false) > 0);
        }
    }
}
