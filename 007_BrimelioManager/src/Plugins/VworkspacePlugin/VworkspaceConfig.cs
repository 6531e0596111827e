/*
 * Adapts the FarmSettings registry storage to the desktop and web console plugin interfaces, and
 * most members forward straight to FarmSettings static methods. The desktop New and Edit paths
 * show a VworkspaceConfigForm modally and save only when it closes with OK. The web members hand
 * out and accept FarmSettings objects directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Plugins.VworkspacePlugin.Console;

namespace Brimelio.Manager.Plugins.VworkspacePlugin
{
    /// <summary>
    /// Manage Vworkspace Connections from the Manager Console
    /// </summary>
    [Serializable]
    public class VworkspaceConfig : IMgrConsolePlugin, IMgrWebConsolePlugin
    {
        /// <summary>
        /// PLUGIN_NAME is also the first segment of the registry path that FarmSettings reads and
        /// writes.
        /// </summary>
        public string GetPluginName()
        {
            return FarmSettings.PLUGIN_NAME;
        }

        public string GetPlatformName()
        {
            return "Windows";
        }

        public string GetDescription()
        {
            return FarmSettings.DESCRIPTION;
        }

        public Image GetIcon( MgrConsolePluginIconType type )
        {
            switch ( type )
            {
                case MgrConsolePluginIconType.ALT_LARGE:
                    return Properties.Resources.quest32_alt;
                default:
                    return Properties.Resources.quest32;
            }
        }

        /// <summary>
        /// The id matches the subkey Save picks for a name not yet in use. For example, with Farm1
        /// and Farm3 taken, the form gets id 2 and Save creates Farm2. If the user types an
        /// existing farm's name, Save overwrites that farm instead.
        /// </summary>
        public void New( IMgrConsole console, int uid )
        {
            VworkspaceConfigForm newSettingsForm = new VworkspaceConfigForm(
                new FarmSettings( FarmSettings.GetAvailableId( uid ) ) );
            if ( DialogResult.OK == newSettingsForm.ShowDialog( console ) )
            {
                newSettingsForm.Settings.Save( uid );
            }
        }

        /// <summary>
        /// name is a display name, and Load throws for an unknown one. Nothing is written unless
        /// the dialog returns OK and the form reports a change.
        /// </summary>
        public void Edit( IMgrConsole console, int uid, string name )
        {
            VworkspaceConfigForm vsform = new VworkspaceConfigForm( FarmSettings.Load( uid, name ) );
            if ( DialogResult.OK == vsform.ShowDialog( console ) && vsform.Changed )
            {
                // A rename must delete the old entry first, because Save picks the subkey by the
                // new Name. Without the delete, the old subkey would stay behind as a second farm.
                // The renamed farm takes the lowest free number, which can be the one just freed.
                if ( !vsform.Settings.Name.EqualsIgnoreCase( name ) )
                {
                    FarmSettings.Delete( uid, name );
                }
                vsform.Settings.Save( uid );
            }
        }

        public List<ClientConnection> EnumerateConnections( int uid )
        {
            return FarmSettings.EnumerateConnections( uid );
        }

        public void Delete( int uid, string name )
        {
            FarmSettings.Delete( uid, name );
        }

        public void Copy( int srcid, string name, int dstid )
        {
            FarmSettings.Copy( srcid, name, dstid );
        }

        public bool Exists( int uid, string name )
        {
            return FarmSettings.Exists( uid, name );
        }

        /// <summary>
        /// True when the user root opens and the key named in the ClientRegistrationKey resource
        /// can be opened under it without write access.
        /// </summary>
        public bool HasClient( int uid )
        {
            int key = -1;
            RemotingClient client = RemotingClient.Instance;
            if ( 0 < ( key = client.Reg_OpenRoot( uid, false ) ) )
            {
                return 0 < client.Reg_OpenKey(
                    key,
                    Properties.Resources.ClientRegistrationKey,
                    false );
            }
            return false;
        }

        /// <summary>
        /// Every operation is allowed for every user.
        /// </summary>
        public bool CanDo( int uid, MgrConsolePluginOperation op )
        {
            return true;
        }

        #region IMgrWebConsolePlugin Members

        public string Name
        {
            get { return this.GetPluginName(); }
        }

        public string PlatformName
        {
            get { return this.GetPlatformName(); }
        }

        public string Description
        {
            get { return this.GetDescription(); }
        }

        public string GetJavaScript()
        {
            return global::Brimelio.Manager.Plugins.VworkspacePlugin.Properties.Resources.FarmSettingsJS;
        }

        public string GetXmlDefinition()
        {
            return String.Empty;
        }

        /// <summary>
        /// Gives a fresh settings object with the same next free id that New uses.
        /// </summary>
        public object GetNewSettings( int uid )
        {
            return new FarmSettings( FarmSettings.GetAvailableId( uid ) );
        }

        public object GetSettings( int uid, string name )
        {
            return FarmSettings.Load( uid, name );
        }

        /// <summary>
        /// settings is expected to be a FarmSettings instance. The boolean result of Save is
        /// discarded.
        /// </summary>
        public void SaveSettings( int uid, object settings )
        {
            ( settings as FarmSettings ).Save( uid );
        }

        #endregion
    }
}
