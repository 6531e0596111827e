/*
 * Edits and stores BlueZone iSeries printer session settings for a user, either in a modal console
 * form or through web console settings calls that return and accept a BzIPrinterSettings object.
 * Each entry point needs the inherited remoting object and a positive key id from Reg_OpenRoot for
 * the user before it touches settings. It then reads or writes through the settings object's own
 * GetSettings and SaveSettings. The most recently built settings object is held in a private
 * field.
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
    public class BzIPrinterCfg : BzISeriesCfg, IMgrWebConsolePlugin
    {
        #region Private Members
        /// <summary>
        /// Overwritten by Edit, New, GetNewSettings and GetSettings. The SaveSettings parameter
        /// with the same name hides it, so that method does not change it.
        /// </summary>
        private BzIPrinterSettings settings;
        #endregion	
	
        #region protected Members

        /// <summary>
        /// Resource string that names printer sessions. New and GetNewSettings also read it
        /// directly as the prefix for generated session names.
        /// </summary>
        public override String KeyBase
        {
            get
            {
                return Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.iSeriesPrinterKeyBase;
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
                    public const string NAME = "BzIPrinterCfg";
                    public const string DESCRIPTION = "BlueZone iSeries Printer Connection";
                    public string GetPluginName() { return NAME; }
                    public string GetDescription() { return DESCRIPTION; }
                    /// <summary>
                    /// Returns null for any icon type other than LARGE, ALT_LARGE and SMALL.
                    /// </summary>
                    public Image GetIcon(MgrConsolePluginIconType type)
                    {
                        switch (type)
                        {
                            case MgrConsolePluginIconType.LARGE:
                                return Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.bzap32.ToBitmap();
                            case MgrConsolePluginIconType.ALT_LARGE:
                                return Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.bzap32_alt.ToBitmap();
                            case MgrConsolePluginIconType.SMALL:
                                return Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.bzap16.ToBitmap();
                            default:
                                return null;
                        }//switch
                    }
                    /// <summary>
                    /// Loads the named printer session under a progress box, shows the printer form
                    /// modally, and saves only on OK. Any other dialog result leaves the stored
                    /// settings unchanged.
                    /// </summary>
                    public void Edit(IMgrConsole console, int uid, string connName)
                    {
                        int clientKeyId = -1;

                        if (remoting != null)
                        {
                            // Opened with false for reading an existing session. A non-positive
                            // key id skips everything without feedback.
                            if (0 < (clientKeyId = remoting.Reg_OpenRoot(uid, false)))
                            {
                                settings = new BzIPrinterSettings(remoting, clientKeyId, connName);

                                ProgressDialogBox dlg = ProgressDialogBox.Show("Loading BlueZone iSeries Printer Session settings...");
                                settings.GetSettings();
                                dlg.Complete();

                                BzIseriesPrinterForm styForm = new BzIseriesPrinterForm(settings);
                                // The form works on the same settings instance, so a save after OK
                                // writes the edited values.
                                if (DialogResult.OK == styForm.ShowDialog(console))
                                {
                                    dlg = ProgressDialogBox.Show("Saving BlueZone iSeries Printer Session settings...");
                                    settings.SaveSettings();
                                    dlg.Complete();
                                }//if
                            }//if
                        }//if
                    }//Edit

                    /// <summary>
                    /// Starts from an unnamed settings object and assigns its session name only
                    /// after the user confirms the form. Cancelling creates nothing.
                    /// </summary>
                    public void New(IMgrConsole console, int uid)
                    {
                        int clientKeyId = -1;

                        BzIseriesPrinterForm styForm = null;

                        if (remoting != null)
                        {
                            if (0 < (clientKeyId = remoting.Reg_OpenRoot(uid, true)))
                            {
                                settings = new BzIPrinterSettings(remoting, clientKeyId);
                                styForm = new BzIseriesPrinterForm(settings);

                                // The new name is the printer key base plus the index from
                                // GetAvailableIndex. For example, an index of 0 yields the key
                                // base followed by "0".
                                if (DialogResult.OK == styForm.ShowDialog(console))
                                {
                                    //settings name and path is only filled in here,
                                    //actual saving is done after settings step
                                    settings.SessionName =
                                        Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.iSeriesPrinterKeyBase
                                        + GetAvailableIndex(Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.iSeriesPrinterKeyBase, uid).ToString();

                                    ProgressDialogBox dlg = ProgressDialogBox.Show("Saving BlueZone iSeries Printer Session settings...");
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
                /// These only delegate: Name and Description return the constants above, and
                /// PlatformName comes from the inherited GetPlatformName.
                /// </summary>
                public string Name { get { return GetPluginName(); } }
                public string PlatformName { get { return GetPlatformName(); } }
                public string Description { get { return GetDescription(); } }
                public string GetJavaScript() { return Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.BzIPrinterSettingsJS; }
                /// <summary>
                /// An empty string, not null, signals that no XML definition is provided.
                /// </summary>
                public string GetXmlDefinition() { return String.Empty; }     
        
                /// <summary>
                /// Returns a settings object named with the next available index, without reading
                /// or writing it. Returns null if remoting is null or Reg_OpenRoot gives zero or
                /// less.
                /// </summary>
                public object GetNewSettings(int uid)
                {
                    int clientKeyId = -1;
        
                    if (remoting != null)
                    {
                        if (0 < (clientKeyId = remoting.Reg_OpenRoot(uid, true)))
                        {
                            return settings = new BzIPrinterSettings(remoting, clientKeyId,
                                Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.iSeriesPrinterKeyBase
                                + GetAvailableIndex(Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources.iSeriesPrinterKeyBase, uid).ToString());
                        }//if
                    }//if
                    
                    return null;
                }//GetNewSettings

                /// <summary>
                /// Reads the stored settings for the given name before returning them, and returns
                /// null on the same failures as GetNewSettings.
                /// </summary>
                public object GetSettings(int uid, string name)
                {
                    int clientKeyId = -1;
        
                    if (remoting != null)
                    {
                        if (0 < (clientKeyId = remoting.Reg_OpenRoot(uid, false))) 
                        {
                            settings = new BzIPrinterSettings(remoting, clientKeyId, name);
								
							settings.GetSettings();
                            
                            return settings;
                        }//if
                    }//if
        
                    return null;
                }//GetSettings

                /// <summary>
                /// Accepts the object the web console sends back. It saves only a
                /// BzIPrinterSettings, and anything else, including null, is silently ignored.
                /// </summary>
                public void SaveSettings(int uid, object settings)
                {
                    int clientKeyId = -1;
        
                    if (remoting != null)
                    {
                        if (0 < (clientKeyId = remoting.Reg_OpenRoot(uid, true)))
                        {
                            BzIPrinterSettings jStySet = settings as BzIPrinterSettings;

                            if (jStySet != null)
                            {
                                // The object is rebound to this instance's remoting connection and
                                // the key just opened, so the save does not depend on the
                                // connection or key it held before.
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
