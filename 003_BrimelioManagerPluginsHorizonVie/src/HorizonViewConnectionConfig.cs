namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Windows.Forms;

	using Brimelio.Manager.Client;
	using Brimelio.Manager.Common;
	using Brimelio.Manager.Console;
	using Brimelio.Manager.Logging;
	using Brimelio.Manager.Plugins.HorizonViewPlugin.Console;
	using Brimelio.Manager.Toolkit;


    /// <summary>
    /// Plug-in console implementation class for the Horizon View Connection settings.
    /// </summary>
    [Serializable]
    public class HorizonViewConnectionConfig : HorizonViewConfig, IMgrWebConsolePlugin, IMgrConsolePlugin
    {
        ///////////////////////////////////////////////////////////////////////////////
        #region IMgrConsolePlugin Members

        /// <summary>
	    /// Provides a textual description for the plug-in.
	    /// </summary>
	    /// <returns>A textual description for the plug-in input by the developer.</returns>
	    public string GetDescription()
	    {
		    return "VMware Horizon View Connection";
	    }


	    /// <summary>
	    /// Gets the short name for the plug-in.
	    /// </summary>
	    /// <returns>A short name for the plug-in input by the developer.</returns>
	    public string GetPluginName()
	    {
		    return "HorizonViewConnection";
	    }


	    /// <summary>
	    /// Returns the platform identification key (e.g. "Windows")
	    /// </summary>
	    /// <returns>The platform this plug-in is implemented on.</returns>
	    public string GetPlatformName()
	    {
		    return "Windows";
	    }

	    /// <summary>
	    /// Returns a platform specific icon.
	    /// </summary>
	    /// <param name="type">One of the <see cref="MgrConsolePluginIconType"/> icon types.</param>
	    /// <returns>A square icon that represents the platform.</returns>
	    public Image GetIcon(MgrConsolePluginIconType type)
	    {
		    switch (type)
		    {
			    case MgrConsolePluginIconType.LARGE:
				    return Brimelio.Manager.Plugins.HorizonViewPlugin.Properties.Resources.horizon32;

			    case MgrConsolePluginIconType.ALT_LARGE:
				    return Brimelio.Manager.Plugins.HorizonViewPlugin.Properties.Resources.horizon32_alt;

			    case MgrConsolePluginIconType.SMALL:
				    return Brimelio.Manager.Plugins.HorizonViewPlugin.Properties.Resources.horizon16;
		    }

		    return null;
	    }


	    /// <summary>
	    /// Returns a value indicating whether the specific operation is supported by this plug-in.
	    /// </summary>
	    /// <param name="uid">The user or group ID.</param>
	    /// <param name="op">One of the <see cref="MgrConsolePluginOperation"/> operation types.</param>
	    /// <returns>True if the operation is allowed, false otherwise.</returns>
	    public bool CanDo(int uid, MgrConsolePluginOperation op)
	    {
		    return true;
	    }


	    /// <summary>
	    /// Instructs the plug-in to display a form to allow a user to create a new
	    /// connection.
	    /// </summary>
	    /// <param name="console">A reference to the console object.</param>
	    /// <param name="uid">The user or group ID.</param>
	    public void New(IMgrConsole console, int uid)
		{
            // Unlike the edit path, a new connection is saved on OK whether or not the form
            // reports a change.
            HorizonConnectionSettings hcs = new HorizonConnectionSettings();
			// Set default as 'Create desktop shortcut'

			hcs.DesktopShortcut = true;
            // Create a new settings form
            HorizonConnectionForm form = new HorizonConnectionForm(hcs);
            if (DialogResult.OK == form.ShowDialog((IWin32Window)console))
            {
                // Save the plug-in's settings to the database.
                form.Settings.Save(uid);
            }
        }


	    /// <summary>
	    /// Instructs the plug-in to display a form to allow a user to edit an existing
	    /// connection.
	    /// </summary>
	    /// <param name="console">A reference to the console object.</param>
	    /// <param name="uid">The user or group ID.</param>
	    /// <param name="name">The name of the connection to edit.</param>
		public void Edit(IMgrConsole console, int uid, string name)
		{
            // Create a settings form for the specified connection
            HorizonConnectionForm form = new HorizonConnectionForm(new HorizonConnectionSettings(uid, name));
            if ((DialogResult.OK == form.ShowDialog((IWin32Window)console)) && (form.Changed == true))
            {
                // A connection is stored under its name, so a rename would otherwise leave the old
                // entry behind. The compare ignores case, so a change only in letter case does not
                // delete the old entry before the save.
                if (form.OriginalSettings.ConnectionName.EqualsIgnoreCase(form.Settings.ConnectionName) == false)
                {
                    // Remove the old one because the name has changed.
                    HorizonConnectionSettings.Delete(uid, form.OriginalSettings.ConnectionName);
                }

                // Save the plug-in's settings to the database.
                form.Settings.Save(uid);
            }
        }


	    /// <summary>
	    /// Enumerates a list of connections for a particular group or user.
	    /// </summary>
	    /// <param name="uid">The user or group ID.</param>
	    /// <returns>One of the <see cref="MgrConsolePluginConnection"/> types.</returns>
	    [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidPassingBadlyFormedGUIDsToCOM", Justification = "Always returns valid GUID")]
        public List<ClientConnection> EnumerateConnections(int uid)
        {
            // Unlike client policies, each user or group can have many named connections, so the
            // name passed to Exists, Copy and Delete selects one of them.
            return HorizonConnectionSettings.EnumerateConnections(uid);
        }


	    /// <summary>
	    /// Returns a value indicating if the named connection exists.
	    /// </summary>
	    /// <param name="uid">The user or group ID.</param>
	    /// <param name="connName">The name of the connection.</param>
	    /// <returns>True if the specified connection exists.</returns>
	    public bool Exists(int uid, string connName)
        {
            return HorizonConnectionSettings.Exists(uid, connName);
        }


	    /// <summary>
	    /// Returns a value indicating if the group has any client registered for use.
	    /// </summary>
	    /// <param name="uid">The user or group ID.</param>
	    /// <returns>True if registered, false otherwise.</returns>
	    public bool HasClient(int uid)
        {
            return IsRegistered(uid);
        }


	    /// <summary>
	    /// Directs the plug-in to copy a specific connection settings from the source user
	    /// ID to the destination.
	    /// </summary>
	    /// <param name="srcid">The source user or group ID.</param>
	    /// <param name="name">The name of connection to copy.</param>
	    /// <param name="dstid">The destination user or group ID.</param>
	    public void Copy(int srcid, string name, int dstid)
        {
            HorizonConnectionSettings.Copy(srcid, name, dstid);
        }


	    /// <summary>
	    /// Directs the plug-in to delete a specific connection settings from the user ID
	    /// group.
	    /// </summary>
	    /// <param name="uid">The uid.</param>
	    /// <param name="name">The name of connection to delete.</param>
	    public void Delete(int uid, string name)
        {
            HorizonConnectionSettings.Delete(uid, name);
        }
        #endregion


        ///////////////////////////////////////////////////////////////////////////////
        #region IMgrWebConisolePlugin Members

        /// <summary>
        /// The plug-in short name displayed on the web console.
        /// </summary>
        public string Name
        {
            get
            {
                return GetPluginName();
            }
        }

        /// <summary>
        /// The platform on which the plug-in is implemented.
        /// </summary>
        public string PlatformName
        {
            get
            {
                return GetPlatformName();
            }
        }

        /// <summary>
        /// The plug-in long display name for the web console.
        /// </summary>
        public string Description
        {
            get
            {
                return GetDescription();
            }
        }


		/// <summary>
		/// Returns a string representing the JavaScript the web console must
		/// use to implement an AJAX based interface for this plug-in.
		/// </summary>
		/// <returns>JavaScript contents.</returns>
		public string GetJavaScript()
		{
			return Brimelio.Manager.Plugins.HorizonViewPlugin.Properties.Resources.HorizonConnectionSettingsJS;
		}


        /// <summary>
        /// Returns the XML definition for the plug-in webconsole interface. Not used
        /// any more.
        /// </summary>
        /// <returns>An empty string</returns>
        public string GetXmlDefinition()
        {
            return "";
        }


        /// <summary>
        /// Creates and returns a new <see cref="HorizonConnectionSettings"/> instance for
        /// the web console. This instance will not have any default values.
        /// </summary>
        /// <param name="uid">User or group id.</param>
        /// <returns>An initialised <see cref="HorizonConnectionSettings"/> instance</returns>
        public object GetNewSettings(int uid)
        {
			// Set default as 'Create desktop shortcut'

			return new HorizonConnectionSettings() { DesktopShortcut = true };
		}


        /// <summary>
        /// Retrieves and returns the settings for the requested connection.
        /// </summary>
        /// <param name="uid">User or group id.</param>
        /// <param name="name">Connection name.</param>
        /// <returns>Requested <see cref="HorizonConnectionSettings"/> instance</returns>
        public object GetSettings(int uid, string name)
        {
            // Loads the named connection for this uid; how a name that does not exist is handled
            // depends on that constructor.
            return new HorizonConnectionSettings(uid, name);
        }


        /// <summary>
        /// Save updated connection values.
        /// </summary>
        /// <param name="uid">User or group id.</param>
        /// <param name="settings">Settings to be saved to the requested user or group.</param>
        public void SaveSettings(int uid, object settings)
        {
            (settings as HorizonConnectionSettings).Save(uid);
        }
        #endregion
    }
}
