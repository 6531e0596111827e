using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Client;
using Brimelio.Manager.Plugins.CitrixPlugin.Console;
using Brimelio.Manager.Plugins.CitrixPlugin.Properties;
using Microsoft.Win32;

namespace Brimelio.Manager.Plugins.CitrixPlugin
{
    /// <summary>
    /// Represents an implementation of all interfaces required by the classic 'Console' to manipulate a Citrix Receiver for Windows.
    /// </summary>
    public class CitrixPluginServerConfig : IMgrConsolePlugin
    {
        #region Static Methods

        /// <summary>
        /// Determines whether or not the given client has Receiver installed.
        /// </summary>
        /// <param name="uid">The id of the registered client.</param>
        /// <returns>true if Receiver is registered; otherwise, false.</returns>
        public static bool IsRegistered(int uid)
        {
            // Whether the client is installed is checked against a key held in resources, separate
            // from the settings key that Exists uses.
            return 0 < DBRegHelper.OpenRegKey(uid, Resources.ClientRegistrationKey, false);
        }
        #endregion

        #region Default Constructor
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CitrixPluginServerConfig()
        {
        }
        #endregion

        #region IMgrConsolePlugin Methods

        /// <summary>
        /// Gets the plugin description.
        /// </summary>
        /// <returns>A <see cref="System.String"/> containing the plugin description.</returns>
        public string GetDescription()
        {
            return CitrixPluginServerSettings.Description;
        }

        /// <summary>
        /// Gets the plugin name.
        /// </summary>
        /// <returns>A <see cref="System.String"/> containing the unique plugin name.</returns>
        public string GetPluginName()
        {
            return CitrixPluginServerSettings.Name;
        }

        /// <summary>
        /// Gets the platform name this plugin supports.
        /// </summary>
        /// <returns>A <see cref="System.String"/> containing the plugin platform name, e.g. Windows.</returns>
        public string GetPlatformName()
        {
            return "Windows";
        }

        /// <summary>
        /// Gets the plugin icon.
        /// </summary>
        /// <param name="type">The type of icon to return</param>
        /// <returns>An <see cref="Image"/> corresponding to the plugin icon.</returns>
        public Image GetIcon(MgrConsolePluginIconType type)
        {
            // Icon types not listed return null.
            switch (type)
            {
                case MgrConsolePluginIconType.LARGE:
                    return Resources.citrix32;

                case MgrConsolePluginIconType.ALT_LARGE:
                    return Resources.citrix32_alt;

                case MgrConsolePluginIconType.SMALL:
                    return Resources.citrix16;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Determines whether or not this plugin is able to perform the specified operation. 
        /// </summary>
        /// <param name="uid">The id of the registered client.</param>
        /// <param name="op">An <see cref="MgrConsolePluginOperation"/> representing the requested operation.</param>
        /// <returns>true if plugin can perform the specified operation; otherwise, false.</returns>
        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            //  All operations supported

            return true;
        }

        /// <summary>
        /// Processes "New" requests.
        /// </summary>
        /// <param name="console">An <see cref="IMgrConsole"/> of the 'Console' executable context for presenting and interacting with the user, as necessary.</param>
        /// <param name="uid">The id of the registered client.</param>
        public void New(IMgrConsole console, int uid)
        {
            // A new entry starts from default settings. Nothing is saved on cancel or when the
            // form reports invalid input.
            CitrixPluginServerForm form = new CitrixPluginServerForm(new CitrixPluginServerSettings());
            if (DialogResult.OK == form.ShowDialog(console))
            {
                if (form.Valid)
                {
                    form.Settings.Save(uid);
                }
            }
        }

        /// <summary>
        /// Processes "Edit" requests.
        /// </summary>
        /// <param name="console">An <see cref="IMgrConsole"/> of the 'Console' executable context for presenting and interacting with the user, as necessary.</param>
        /// <param name="uid">The id of the registered client.</param>
        /// <param name="name">The name of the client connection previously selected by the user.</param>
        public void Edit(IMgrConsole console, int uid, string name)
        {
            // Load returns null when the client has no saved settings, and that null is what the
            // form receives.
            CitrixPluginServerForm form = new CitrixPluginServerForm(CitrixPluginServerSettings.Load(uid));
            if (DialogResult.OK == form.ShowDialog(console))
            {
                if (form.Valid)
                {
                    // Saving only when something changed avoids rewriting unchanged values.
                    if (form.Changed)
                    {
                        form.Settings.Save(uid);
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates saved <see cref="ClientConnection"/> for the given client.
        /// </summary>
        /// <param name="uid">The id of the client to return <see cref="ClientConnection"/> list.</param>
        /// <returns>A list of <see cref="ClientConnection"/> instances for the given client id.</returns>
        public List<ClientConnection> EnumerateConnections(int uid)
        {
            return CitrixPluginServerSettings.Enumerate(uid);
        }

        /// <summary>
        /// Determines whether or not a client connection exists for the given client id.
        /// </summary>
        /// <param name="uid">The id of the client to query.</param>
        /// <param name="connName">A <see cref="System.String"/> containing the name of the client connection to test.</param>
        /// <returns>true if the client has saved settings; otherwise, false.</returns>
        public bool Exists(int uid, string connName)
        {
            // connName is not used because each client holds at most one connection.
            return CitrixPluginServerSettings.Exists(uid);
        }

        /// <summary>
        /// Determines whether or not a client has this plugin installed (registered).
        /// </summary>
        /// <param name="uid">The id of the client to query.</param>
        /// <returns>true if the client has this plugin registered; otherwise, false.</returns>
        public bool HasClient(int uid)
        {
            return IsRegistered(uid);
        }

        /// <summary>
        /// Copies one client's settings from one registered id to another.
        /// </summary>
        /// <param name="srcid">The id of the registered client that will have its settings copied.</param>
        /// <param name="name">The Name of the client connection being copied.</param>
        /// <param name="dstid">The id of the registered client to be _assigned_ the copied settings.</param>
        public void Copy(int srcid, string name, int dstid)
        {
            // name is not used; the whole settings key of the source is copied.
            CitrixPluginServerSettings.Copy(srcid, dstid);
        }

        /// <summary>
        /// Deletes one client's settings.
        /// </summary>
        /// <param name="uid">The id of the registered client.</param>
        /// <param name="name">The name of the client connection to delete.</param>
        public void Delete(int uid, string name)
        {
            // name is not used; every setting for the client is removed.
            CitrixPluginServerSettings.Delete(uid);
        }
        #endregion

        #region IMgrConsolePlugin Interface Properties
        /// <summary>
        /// Gets the name of the plugin.
        /// </summary>
        public string Name
        {
            get { return this.GetPluginName(); }
        }

        /// <summary>
        /// Gets the platform name this plugin supports.
        /// </summary>
        public string PlatformName
        {
            get { return this.GetPlatformName(); }
        }

        /// <summary>
        /// Gets the plugin description.
        /// </summary>
        public string Description
        {
            get { return this.GetDescription(); }
        }
        #endregion

        #region Grid JavaScript Methods

        /// <summary>
        /// Gets <see cref="System.String"/> containing the JavaScript the plugin implements to represent the view rendered by the Grid extension when this plugin is selected.
        /// </summary>
        /// <returns><see cref="System.String"/> containing the JavaScript the plugin implements to represent the view.</returns>
        public string GetJavaScript()
        {
            return Resources.CitrixPluginServerSettingsJS;
        }

        /// <summary>
        /// Gets instance of a settings object with defaults.
        /// </summary>
        /// <returns>A <see cref="CitrixPluginServerSettings"/> containing new default settings</returns>
        public object GetNewSettings(int uid)
        {
            // uid is not used; new settings are always the defaults.
            return new CitrixPluginServerSettings();
        }

        /// <summary>
        /// Gets an existing settings instance for the given client and connection name.
        /// </summary>
        /// <param name="uid">The id of the client whose existing settings to load.</param>
        /// <param name="name">The name of the client connection whose settings to load.</param>
        /// <returns>A <see cref="CitrixPluginServerSettings"/> containing existing settings</returns>
        public object GetSettings(int uid, string name)
        {
            // name is not used, and the result is null when the client has no saved settings.
            return CitrixPluginServerSettings.Load(uid);
        }

        /// <summary>
        /// Saves given settings for the given client.
        /// </summary>
        /// <param name="uid">The id of the client to save the given settings.</param>
        public void SaveSettings(int uid, object settings)
        {
            (settings as CitrixPluginServerSettings).Save(uid);
        }
        #endregion
    }
}
