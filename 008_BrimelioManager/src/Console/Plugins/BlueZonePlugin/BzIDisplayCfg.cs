using System;
using System.Collections;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using PelteVel;
using Brimelio.Manager.Console.Controls;
using Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties;

namespace Brimelio.Manager.Console.Plugins.BlueZonePlugin
{
    /// <summary>
    /// Console configuration plug-in for the BlueZone iSeries Display client
    /// </summary>
    public class BzIDisplayCfg : BzISeriesCfg, IMgrConsolePlugin
    {
        #region properties

        /// <summary>
        /// The server registers a client by joining the registration key with this name, so
        /// changing it stops matching registrations already stored for a group.
        /// </summary>
        public static string _name = "BzIDisplayCfg";
        public static string _description = "BlueZone iSeries Display Connection";

        /// <summary>
        /// Holds the settings from the latest Edit or New call. Each call replaces it.
        /// </summary>
        protected BzIDisplaySettings _settings;

        #endregion

        #region public methods

        /// <summary>
        /// Return the name of the plugin
        /// </summary>
        /// <returns>plugin name</returns>
        public string GetPluginName()
        {
            return _name;
        }

        /// <summary>
        /// Return the description of the plugin
        /// </summary>
        /// <returns>plugin description</returns>
        public string GetDescription()
        {
            return _description;
        }

        /// <summary>
        /// Return the iamge icon of the plugin
        /// </summary>
        /// <param name="type">requested icon type</param>
        /// <returns>Bitmap icon of the plugin</returns>
        public System.Drawing.Image GetIcon(MgrConsolePluginIconType type)
        {
            // Only the three listed icon types have images. Any other type returns null.
            switch (type)
            {
                case MgrConsolePluginIconType.Large:
                    return Resources.bzad32.ToBitmap();

                case MgrConsolePluginIconType.Large_Alt:
                    return Resources.bzad32_alt.ToBitmap();

                case MgrConsolePluginIconType.Small:
                    return Resources.bzad16.ToBitmap();

                default:
                    return null;
            }
        }

        /// <summary>
        /// Return the platform name which the plugin will apply to
        /// </summary>
        /// <returns>platform name</returns>
        public string GetPlatformName()
        {
            return base.GetPlatformName();
        }

        /// <summary>
        /// Return whether or not the plug-in can do a certain operation
        /// </summary>
        /// <param name="op">MgrConsolePluginOperation</param>
        /// <returns>true if can, false if not</returns>
        public bool CanDo(MgrConsolePluginOperation op)
        {
            return base.CanDo(op);
        }

        public void Copy(int srcId, string name, int dstId)
        {
            base.Copy(srcId, name, dstId);
        }

        /// <summary>
        /// Delete a specific configuration or group
        /// </summary>
        /// <param name="uid">group Id</param>
        /// <param name="name">configuration name</param>
        public void Delete(int uid, string name)
        {
            base.Delete(uid, name);
        }

        /// <summary>
        /// Enumerate existing configurations of this plug-in for this group
        /// </summary>
        /// <param name="uid">group Id</param>
        /// <returns>ArrayList of configurations in string format</returns>
        public ArrayList EnumerateConnections(int uid)
        {
            // Lists connections by the display key prefix, so printer sessions in the same group
            // do not appear here.
            return EnumerateConnections(Resources.iSeriesDisplayKeyBase, uid);
        }

        /// <summary>
        /// Return whether or not a configuration by that name exists for this group
        /// </summary>
        /// <param name="uid">group Id</param>
        /// <param name="name">configuration name</param>
        /// <returns>true if exists, false if not</returns>
        public bool Exist(int uid, string name)
        {
            return base.Exist(uid, name);
        }

        /// <summary>
        /// Return whether or not the group has a client
        /// </summary>
        /// <param name="uid">group Id</param>
        /// <returns>true if has, false if not</returns>
        public bool HasClient(int uid)
        {
            return base.HasClient(uid);
        }

        /// <summary>
        /// Edit a specific configuration for this group
        /// </summary>
        /// <param name="console">IMgrConsole interface</param>
        /// <param name="uid">group Id</param>
        /// <param name="connName">configuration name</param>
        public void Edit(IMgrConsole console, int uid, string connName)
        {
            // -1 is the failure value returned by Reg_OpenRoot and is checked below.
            int groupId = -1;
            BzIseriesDisplayForm cfgForm = null;
            DialogResult dlgRes = DialogResult.None;

            // Without a remoting connection or a group root key there is nothing to load, so the
            // method returns without showing a dialog.
            if (null == _remoting || -1 == (groupId = _remoting.Reg_OpenRoot(uid)))
            {
                return;
            }

            _settings = new BzIDisplaySettings(_remoting, groupId, connName);
            // The progress form calls the method named by the string on the settings object.
            // "GetSettings" must match a method on that object.
            ProgressForm.DoProgressJob("Loading BlueZone iSeries Display Session settings...", _settings, "GetSettings", null);

            cfgForm = new BzIseriesDisplayForm(_settings);
            dlgRes = cfgForm.ShowDialog();

            // Cancelling discards the edits and nothing is written back.
            if (dlgRes == DialogResult.OK)
            {
                ProgressForm.DoProgressJob("Saving BlueZone iSeries Display Session settings...", _settings, "SaveSettings", null);
            }
        }

        /// <summary>
        /// Add a new configuration to this group
        /// </summary>
        /// <param name="console">IMgrConsole interface</param>
        /// <param name="uid">group Id</param>
        public void New(IMgrConsole console, int uid)
        {
            int groupId = -1;
            BzIseriesDisplayForm cfgForm = null;
            DialogResult dlgRes = DialogResult.None;

            if (null == _remoting || -1 == (groupId = _remoting.Reg_OpenRoot(uid)))
            {
                return;
            }

            // A new settings object has no session name until the dialog is accepted.
            _settings = new BzIDisplaySettings(_remoting, groupId);

            cfgForm = new BzIseriesDisplayForm(_settings);
            dlgRes = cfgForm.ShowDialog();

            if (dlgRes == DialogResult.OK)
            {
                // The name is assigned only after OK, so a cancelled dialog uses no index. The
                // name is the key prefix followed by the free index, for example prefix + "3". The
                // server later reads that suffix back to name the shortcut and build its "/S"
                // argument.
                _settings.SessionName = Resources.iSeriesDisplayKeyBase + GetAvailableIndex(Resources.iSeriesDisplayKeyBase, uid);
                ProgressForm.DoProgressJob("Saving BlueZone iSeries Display Session settings...", _settings, "SaveSettings", null);
            }
        }

        #endregion
    }
}
