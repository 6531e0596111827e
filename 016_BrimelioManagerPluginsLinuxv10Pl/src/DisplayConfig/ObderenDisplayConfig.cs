/*
 * Console plugin exposing a client's display configuration, index 0 only, through the
 * IMgrConsolePlugin operations. Edit loads the reported status with its saved overrides and opens
 * ObderenDisplayForm, Delete removes saved configurations, and Copy duplicates one. Edit after a
 * confirmed, changed dialog and Delete both refresh the client's config uuid, while Copy does not.
 * Which key counts as existing depends on whether the uid's config group is a client XML group.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.Linux_v10_Plugin;
using Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig
{
    public class ObderenDisplayConfig : IMgrConsolePlugin
    {
        public const string PLUGIN_NAME = "ObderenDisplay_v10";
        public const string DESCRIPTION = "Display";

        private DisplayStatus displayStatus = null;

        public ObderenDisplayConfig()
        {
        }

        public string GetPluginName()
        {
            return( PLUGIN_NAME );
        }

        public string GetDescription()
        {
            return( DESCRIPTION );
        }

        /// <summary>
        /// SMALL gives display16, ALT_LARGE display32_alt, and any other type display32.
        /// </summary>
        public Image GetIcon( MgrConsolePluginIconType type )
        {
            if( type == MgrConsolePluginIconType.SMALL )
            {
                return( Resources.display16 );
            }

            if( type == MgrConsolePluginIconType.ALT_LARGE )
            {
                return( Resources.display32_alt );
            }

            return( Resources.display32 );
        }

        /// <summary>
        /// New opens the same dialog as Edit, with an empty name.
        /// </summary>
        public void New( IMgrConsole console, int uid )
        {
            Edit( console, uid, "" );
        }

        /// <summary>
        /// The name is not used; the dialog gets the status for index 0, which is null if loading
        /// failed, and the uuid is refreshed only when the dialog returns OK and reports changed
        /// values.
        /// </summary>
        public void Edit( IMgrConsole console, int uid, string name )
        {
            this.displayStatus = DisplayStatus.LoadFromDatabase( uid, 0 );

            ObderenDisplayForm dlg = new ObderenDisplayForm( this.displayStatus );

            if( DialogResult.OK == dlg.ShowDialog( console ) && dlg.ValuesChanged == true )
            {
                RemotingClient.Instance.ClientCfg_UpdateConfigUuid( uid );
            }
        }

        /// <summary>
        /// Clears every display_N.cfg configuration of the client except its DPMS values, then
        /// refreshes the uuid.
        /// </summary>
        public void Delete( int uid, string name )
        {
            DisplaySettings.DeleteAll( uid );

            RemotingClient.Instance.ClientCfg_UpdateConfigUuid( uid );
        }

        /// <summary>
        /// Only index 0 is copied, to index 0 of the destination client.
        /// </summary>
        public void Copy( int srcId, string name, int dstId )
        {
            DisplaySettings.Copy( srcId, 0, dstId, 0 );
        }

        public bool CanDo( int uid, MgrConsolePluginOperation op )
        {
            if( op == MgrConsolePluginOperation.ADD )
            {
                ConfigGroup group = RemotingClient.Instance.ConfigGroup_Get( uid );

                // Saving is refused for client config groups. Every other operation except Edit is
                // always allowed.
                if( null != group && group.Type == ConfigGroupType.XmlConfigClient )
                {
                    return( false );
                }
            }
            else if( op == MgrConsolePluginOperation.EDIT )
            {
                // Edit needs the client-reported key display_0.stat.
                return( DisplayStatus.Exists( uid ) );
            }

            return( true );
        }

        public bool HasClient( int uid )
        {
            return( DisplayStatus.Exists( uid ) );
        }

        /// <summary>
        /// Client XML groups are checked for the reported status key, all others for a saved
        /// configuration at index 0 holding values beyond the DPMS ones.
        /// </summary>
        public bool Exists( int uid, string name )
        {
            ConfigGroup group = RemotingClient.Instance.ConfigGroup_Get( uid );

            if( group != null && group.Type == ConfigGroupType.XmlConfigClient )
            {
                return( DisplayStatus.Exists( uid ) );
            }

            return( DisplaySettings.Exists( uid ) );
        }

        public string GetPlatformName()
        {
            return( Resources.PlatformName );
        }

        /// <summary>
        /// One connection for this plugin when Exists holds, otherwise an empty list.
        /// </summary>
        public List<ClientConnection> EnumerateConnections( int uid )
        {
            if( Exists( uid, "" ) )
            {
                return( new List<ClientConnection>( new ClientConnection[]
                {
                    new ClientConnection( PLUGIN_NAME, DESCRIPTION, uid )
                } ) );
            }

            return( new List<ClientConnection>() );
        }
    }
}
