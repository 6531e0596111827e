/*
 * Edits and stores BlueZone iSeries display session settings for a user, either through a modal
 * form in the manager console or through the web console's settings calls. Every path first checks
 * the inherited remoting object and opens the user's root key with Reg_OpenRoot, treating only a
 * positive key id as success. It then builds a BzIDisplaySettings bound to that connection and
 * key, and loads or saves it. The last settings object built is kept in a field, and each entry
 * point overwrites it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Brimelio.Controls;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.BlueZonePlugin.Console;

namespace Brimelio.Manager.Plugins.BlueZonePlugin
{
    [Serializable]
    public class BzIDisplayCfg : BzISeriesCfg, IMgrWebConsolePlugin
    {
        #region Private Members

        /// <summary>
        /// Replaced by Edit, New, GetNewSettings and GetSettings. SaveSettings(int, object) leaves
        /// it untouched because its parameter of the same name hides this field.
        /// </summary>
        protected BzIDisplaySettings settings;

        #endregion

        #region protected Members

        /// <summary>
        /// Resource string that names display sessions. New and GetNewSettings read the same
        /// resource directly and pass it to GetAvailableIndex to build new session names.
        /// </summary>
        public override String KeyBase
        {
            get
            {
                return Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.iSeriesDisplayKeyBase;
            }            
        }

        #endregion

        #region Public Constructors
        #endregion    
    
        
            #region IMgrWebConsolePlugin Members
        
                #region public methods
        
                    /// <summary>
                    /// Returned by GetPluginName, and through it by the Name property.
                    /// </summary>
                    public const string NAME = "BzIDisplayCfg";
                    public const string DESCRIPTION = "BlueZone iSeries Display Connection";
                    public string GetPluginName() { return NAME; }
                    public string GetDescription() { return DESCRIPTION; }
                    /// <summary>
                    /// Icons not matched by a case, meaning any enum value other than LARGE,
                    /// ALT_LARGE or SMALL, produce null, so callers must allow for a missing image.
                    /// </summary>
                    public Image GetIcon(MgrConsolePluginIconType type)
                    {
                        switch (type)
                        {
                            case MgrConsolePluginIconType.LARGE:
                                return Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.bzad32.ToBitmap();
                            case MgrConsolePluginIconType.ALT_LARGE:
                                return Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.bzad32_alt.ToBitmap();
                            case MgrConsolePluginIconType.SMALL:
                                return Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.bzad16.ToBitmap();
                            default:
                                return null;
                        }//switch
                    }
                    /// <summary>
                    /// Loads the named session's settings under a progress box, shows the edit form
                    /// modally over the console, and writes back only when the form returns OK.
                    /// Cancelling discards the in-memory edits without any save.
                    /// </summary>
                    public void Edit(IMgrConsole console, int uid, string connName)
                    {
                        int clientKeyId = -1;

                        if (remoting != null)
                        {
                            // Reg_OpenRoot is called with false here, as in GetSettings. A result
                            // of zero or below ends the method silently with no form shown.
                            if (0 < (clientKeyId = remoting.Reg_OpenRoot(uid, false)))
                            {
                                settings = new BzIDisplaySettings(remoting, clientKeyId, connName);

                                ProgressDialogBox dlg = ProgressDialogBox.Show("Loading BlueZone iSeries Display Session settings...");
                                settings.GetSettings();
                                dlg.Complete();

                                BzIseriesDisplayForm styForm = new BzIseriesDisplayForm(settings);
                                // The form edits the same settings instance passed to its
                                // constructor, so SaveSettings writes whatever the user changed.
                                if (DialogResult.OK == styForm.ShowDialog(console))
                                {
                                    dlg = ProgressDialogBox.Show("Saving BlueZone iSeries Display Session settings...");
                                    settings.SaveSettings();
                                    dlg.Complete();
                                }//if
                            }//if
                        }//if
                    }//Edit

                    /// <summary>
                    /// Creates a fresh, unnamed settings object and shows the form. A session name
                    /// is assigned and the settings saved only after the user confirms.
                    /// </summary>
                    public void New(IMgrConsole console, int uid)
                    {
                        int clientKeyId = -1;

                        BzIseriesDisplayForm styForm = null;

                        if (remoting != null)
                        {
                            // Opened with true, as in GetNewSettings and SaveSettings, unlike the
                            // false used when reading an existing session.
                            if (0 < (clientKeyId = remoting.Reg_OpenRoot(uid, true)))
                            {
                                settings = new BzIDisplaySettings(remoting, clientKeyId);
                                styForm = new BzIseriesDisplayForm(settings);

                                // The name is the key base followed by the next index from
                                // GetAvailableIndex for this user. For example, if that index is
                                // 3, the name is the key base string with "3" appended.
                                if (DialogResult.OK == styForm.ShowDialog(console))
                                {
                                    //settings name and path is only filled in here,
                                    //actual saving is done after settings step
                                    settings.SessionName =
                                        Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.iSeriesDisplayKeyBase
                                        + GetAvailableIndex(Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.iSeriesDisplayKeyBase, uid).ToString();

                                    ProgressDialogBox dlg = ProgressDialogBox.Show("Saving BlueZone iSeries Display Session settings...");
                                    settings.SaveSettings();
                                    dlg.Complete();
                                }//if
                            }//if
                        }//if
                    }//New
                #endregion

            #endregion
        
            #region IMgrSessionPlugin Members
        
                /// <summary>
                /// These properties only delegate: Name and Description return the constants above,
                /// and PlatformName comes from the inherited GetPlatformName.
                /// </summary>
                public string Name { get { return GetPluginName(); } }
                public string PlatformName { get { return GetPlatformName(); } }
                public string Description { get { return GetDescription(); } }
                public string GetJavaScript() { return Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.BzIDisplaySettingsJS; }
                /// <summary>
                /// No XML definition is supplied, so callers get an empty string rather than null.
                /// </summary>
                public string GetXmlDefinition() { return String.Empty; }     
        
                /// <summary>
                /// Builds a settings object already named with the next free index, but neither
                /// loads nor saves it. Returns null when remoting is missing or the key does not
                /// open.
                /// </summary>
                public object GetNewSettings(int uid)
                {
                    int clientKeyId = -1;
        
                    if (remoting != null)
                    {
                        if (0 < (clientKeyId = remoting.Reg_OpenRoot(uid, true)))
                        {
                            return settings = new BzIDisplaySettings(remoting, clientKeyId,
                                Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.iSeriesDisplayKeyBase
                                + GetAvailableIndex(Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.iSeriesDisplayKeyBase, uid).ToString());
                        }//if
                    }//if
                    
                    return null;
                }//GetNewSettings

                /// <summary>
                /// Loads the stored settings for the given session name and returns them. Returns
                /// null on the same failures as GetNewSettings.
                /// </summary>
                public object GetSettings(int uid, string name)
                {
                    int clientKeyId = -1;
        
                    if (remoting != null)
                    {
                        if (0 < (clientKeyId = remoting.Reg_OpenRoot(uid, false))) 
                        {
                            settings = new BzIDisplaySettings(remoting, clientKeyId, name);
								
			    settings.GetSettings();
                            
                            return settings;
                        }//if
                    }//if
        
                    return null;
                }//GetSettings

                /// <summary>
                /// Saves a settings object that came back from the web console. An object of any
                /// other type, or null, is ignored without error.
                /// </summary>
                public void SaveSettings(int uid, object settings)
                {
                    int clientKeyId = -1;
        
                    if (remoting != null)
                    {
                        if (0 < (clientKeyId = remoting.Reg_OpenRoot(uid, true)))
                        {
                            BzIDisplaySettings jStySet = settings as BzIDisplaySettings;

                            if (jStySet != null)
                            {
                                // The remoting connection and key id opened here are assigned onto
                                // the object before saving, so the write goes through this
                                // instance's connection and this user's freshly opened key.
                                jStySet.Remoting = remoting;
                                jStySet.ClientKeyId = clientKeyId;
                                jStySet.SaveSettings();
                            }//if
                        }//if
                    }//if
                }//SaveSettings
            #endregion
    }
}
