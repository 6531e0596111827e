/*
 * Applies pending settings changes in a fixed order: Image Store, Manager Server, Manager Console,
 * then Web Console and Secure Connector. Each section runs only when the shared telveVia object
 * reports that its settings changed. While it runs, isSaving is set and a loading overlay reports
 * progress through loadingText. Blocking work such as saving, service restarts and DNS or firewall
 * updates runs through Task.Run, so the UI thread stays free between yes/no dialogs. The
 * isApplyingSettings flag skips most prompts and restarts. An exception that escapes a section
 * stops all later sections, shows one Save Error dialog and makes the method return false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;
using Brimelio.Manager.Toolkit;
using System.Management;
using NetFwTypeLib;
namespace WelneLor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Applys user settings
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SaveSettings()
        {
            // Prevent form from closing while applying
            isSaving = true;

            // Pause in milliseconds after each firewall status message so the text stays on screen
            // long enough to read; it is used only in the Manager Server firewall steps.
            int delay = 250;

            // The overlay is awaited before any work starts, so it is on screen before the first
            // section runs; its result is discarded.
            _ = await LoadingMainWindow(true, "Saving...", true, "right", 0.25, 0, cancelEnable: true);

            // Every section below shares this try, so a throw in an early section skips all later
            // ones, while the finally block always clears isSaving and dismisses the overlay.
            try
            {
                // Stays false unless MsSaveImageStoreSettings runs and succeeds, so a failed
                // connection test ends in the failure handling below.
                bool retv = false;

                // Image Store
                if (telveVia.ImageStoreHasChanged)
                {
                    loadingText.Text = "Saving Image Store...";
                    // The direct-save branch runs when the settings were already tested, when
                    // applying silently, or when the user answers No to testing; only a Yes answer
                    // leads to the test-then-save branch below.
                    if (telveVia.ImageStoreHasTested || isApplyingSettings || ShowYesNoDialog("Image Store Settings", "The Image Store setting have not been tested, would you like to test these settings now?", "Yes", "No") == false)
                    {
                        // True only when the user has just declined to test during an install. In
                        // that case an untested location is accepted only if an "ImageStore"
                        // network share already exists.
                        if (!(telveVia.ImageStoreHasTested || isApplyingSettings) && isInstall == true)
                        {
                            // Without an existing share, first-time setup cannot go on, so the
                            // whole save is aborted.
                            if (!NetShare.Exists("ImageStore"))
                            {
                                throw new ApplicationException("First time setup requires an Image Store location to be specified and tested.");
                            }
                            else
                            {
                                retv = telveVia.MsSaveImageStoreSettings();
                            }
                        }
                        else
                        {
                            retv = telveVia.MsSaveImageStoreSettings();
                        }
                    }
                    else
                    {
                        // The connection test is awaited before anything is saved, so a failed
                        // test leaves the stored Image Store settings unchanged.
                        if (await TestImageStoreSettings())
                        {
                            retv = telveVia.MsSaveImageStoreSettings();
                        }
                        else
                        {
                            // After this dialog retv is still false, so the check below also fails
                            // the save and a second Save Error dialog follows.
                            ShowErrorDialog("telveNia Manager Share - Connection Error", $"Unable to connect to \"{telveVia.ImageStoreSharePath}\".\r\n\r\nPlease verify this computer has network connectivity and the specified values are correct.");
                        }
                    }

                    // When applying silently, a failed Image Store save only reports an error and
                    // the later sections still run; in interactive use it aborts the whole save.
                    if (retv)
                    {
                        loadingText.Text = "Image Store Settings Saved";
                    }
                    else if (isApplyingSettings)
                    {
                        ShowErrorDialog("Image Store Error", $"Failed to save the Image Store settings, Image Store settings are invalid.");
                    }
                    else
                    {
                        throw new ApplicationException("Failed to save the Image Store settings, Image Store settings are invalid.");
                    }
                }

                // Manager Server
                if (telveVia.MsHasChanged)
                {
                    loadingText.Text = "Saving Manager Server...";
                    // Unlike the Image Store, a failed Manager Server save aborts the whole save
                    // even during silent apply.
                    if (!telveVia.MsSaveSettings())
                    {
                        throw new ApplicationException("Failed to save the Manager Server settings");
                    }

                    bool ownSvrRecord = false;
                    // The DNS record, firewall rules and service restart are handled only in
                    // interactive saves; a silent apply just stores the settings.
                    if (!isApplyingSettings)
                    {
                        // Update DNS SVR Record
                        try
                        {
                            // The SRV record is handled only when the selected adapter lists at
                            // least one DNS server; with a null or empty list this step is skipped
                            // with no prompt.
                            if (telveVia.MsMgrSettings.SelectedNetAdapter.DnsServers != null && telveVia.MsMgrSettings.SelectedNetAdapter.DnsServers.Count > 0)
                            {
                                // An existing record is only replaced when this call returns
                                // true; when it returns false, creating one is offered.
                                if (NetAdapterExtension.DnsSrvRecordExists(telveVia.MsMgrSettings.SelectedNetAdapter, "_tzmgr_discovery._udp", ref ownSvrRecord))
                                {
                                    // When the existing record already belongs to this server,
                                    // nothing is changed and no prompt is shown.
                                    if (!ownSvrRecord)
                                    {
                                        if (ShowYesNoDialog("telveNia Manager DNS Service Record", "An existing Microsoft DNS Service record exists for the telveNia Manager, but it points to a different server.\r\n\r\nDo you wish to allow telveNia Manager to update the service record to point to this server instead?", "Yes", "No"))
                                        {
                                            loadingText.Text = "Updating Manager Server...";
                                            // Old records are deleted before the new one is added,
                                            // so after a Yes answer only the record pointing to
                                            // this server should remain.
                                            await Task.Run((() =>
                                            {
                                                NetAdapterExtension.DeleteExistingSrvRecords(telveVia.MsMgrSettings.SelectedNetAdapter, "_tzmgr_discovery._udp");
                                                NetAdapterExtension.AddDnsSrvRecord(telveVia.MsMgrSettings.SelectedNetAdapter, "_tzmgr_discovery._udp", 0, 100, 52500);
                                            }));
                                        }
                                    }
                                }
                                else if (ShowYesNoDialog("telveNia Manager DNS Service Record", "A Microsoft DNS Service record can be added to point to this telveNia Manager server facilitating discovery by allowing new clients to automatically locate and register with this manager server.\r\n\r\nDo you wish to allow telveNia Manager to create this service record?", "Yes", "No"))
                                {
                                    loadingText.Text = "Updating Manager Server...";
                                    await Task.Run((() =>
                                    {
                                        // Uses the same service name and numeric arguments as the
                                        // replace branch, so both paths create the same record.
                                        NetAdapterExtension.AddDnsSrvRecord(telveVia.MsMgrSettings.SelectedNetAdapter, "_tzmgr_discovery._udp", 0, 100, 52500);
                                    }));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A DNS failure is only written to the debug output and never stops
                            // the save; the firewall and restart steps still run.
                            Debug.WriteLine($"Warning: Failed to update DNS SRV record, {ex.Message}");
                        }
                        // Check if Firewall API is supported
                        if (AdvFirewallHelper.IsSupported() && MgrFirewallHelper.Instance.NeedToUpdateFirewall())
                        {
                            AdvFirewallHelper oChosenRule = null;
                            loadingText.Text = "Initializing Firewall API...";
                            // The firewall steps run only when the Firewall API is supported and
                            // the helper reports that an update is needed.
                            await Task.Delay(delay);

                            try
                            {
                                // The assignment inside the condition captures
                                // AdvFirewallHelper.Instance for the loop below; the loop needs
                                // both a successful rule initialisation and a non-null instance.
                                if (!MgrFirewallHelper.Instance.InitFirewallRules() || (oChosenRule = AdvFirewallHelper.Instance) == null)
                                {
                                    throw new ApplicationException("Manager Server, failed to initialize Firewall API.");
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure while initialising, including the exception thrown
                                // just above, is rethrown as an ApplicationException, which aborts
                                // the remaining sections.
                                throw new ApplicationException("Manager Server, Failed to initialize Firewall API.\n\rError:" + ex.Message);
                            }
                            loadingText.Text = "Firewall API initialized";
                            await Task.Delay(delay);

                            // Loop through and update all firewall rules
                            foreach (INetFwRule oRule in MgrFirewallHelper.Instance.FWRules)
                            {
                                // Update Manager Firewall Rule
                                loadingText.Text = $"Updating '{MgrFirewallHelper.Instance.FWServiceInRule.Name}' rule...";
                                // Each rule costs two delays, one before and one after its update,
                                // so three rules add 6 × 250 = 1500 ms on top of the three other
                                // 250 ms firewall pauses.
                                await Task.Delay(delay);

                                try
                                {
                                    // Rules are updated one at a time; the first failing rule
                                    // stops the loop, so rules after it are left unchanged.
                                    oChosenRule.UpdateRule(oRule);
                                }
                                catch (Exception ex)
                                {
                                    // The original exception is kept as the inner exception, but
                                    // the Save Error dialog shows only the outer message with the
                                    // rule name.
                                    throw new ApplicationException($"Failed to update '{oRule.Name}' rule.", ex);
                                }

                                // Show Message
                                loadingText.Text = $"Successfully updated '{MgrFirewallHelper.Instance.FWServiceInRule.Name}' rule.";
                                await Task.Delay(delay);
                            }

                            // Show Message
                            loadingText.Text = "Successfully updated firewall rules for telveNia Manager.";
                            await Task.Delay(delay);

                            // We're Done
                            oChosenRule = null;

                        }

                        // A restart is offered only when the service is already running; a stopped
                        // service simply gets the new settings the next time it starts.
                        if (telveVia.MsIsServiceRunning)
                        {
                            if (ShowYesNoDialog("Restart telveNia Manager Service", "The telveNia Manager service will need to be restarted in order for the new settings to take effect.\r\n\r\nDo you wish to restart the manager service now?", "Yes", "No"))
                            {
                                loadingText.Text = "Restarting Manager Server...";
                                // The service restart runs on a worker thread and is awaited
                                // before the status text changes, so "Settings Saved" appears only
                                // after the restart returns.
                                await Task.Run((() => { telveVia.MsRestartService(); }));
                                loadingText.Text = "Settings Saved";
                                // The tested flag is reset after the new settings take effect, so
                                // a later Image Store change has to be tested again.
                                telveVia.ImageStoreHasTested = false;
                            }
                            else
                            {
                                loadingText.Text = "Restart needed...";
                            }
                        }
                        else
                        {
                            // A stopped service takes the new settings on its next start, so the
                            // tested flag is reset here too.
                            telveVia.ImageStoreHasTested = false;
                        }
                    }
                }

                // Update Manager Console
                if (telveVia.McHasChanged)
                {
                    loadingText.Text = "Updating Manager Console...";
                    // Unlike the other sections, the console has no service to restart; it only
                    // saves its settings and asks the user to reload open console windows.
                    await Task.Delay(delay);

                    // Save Settings
                    loadingText.Text = "Saving Manager Console...";
                    // The history is built and saved off the UI thread; the combo's Items are read
                    // on the UI thread before this background task starts.
                    string[] mcItems = mcManagerHostCombo.Items.Cast<string>().ToArray();
                    await Task.Run((() =>
                    {
                        // Keeps only the entries that occur exactly once and drops every copy of a
                        // repeated one: Items ["a","b","a"] gives ["b"], and the current host is
                        // then appended if it is missing, so host "c" gives ["b","c"].
                        List<string> update_history = mcItems.GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();

                        if (!update_history.Contains(telveVia.McMgrHost))
                        {
                            update_history.Add(telveVia.McMgrHost);
                        }

                        // The history has to be assigned before McSaveSettings, so the same call
                        // writes both the host list and the other console settings.
                        telveVia.McMgrHistory = update_history.ToArray();
                        telveVia.McSaveSettings();
                    }));

                    // A silent apply skips the reload notice and leaves the status text unchanged.
                    if (!isApplyingSettings)
                    {
                        // The notice is shown through the error dialog helper with a single OK
                        // button; the false argument is passed as given.
                        ShowErrorDialog("telveNia Manager Console", "Please reload any open Manager Console windows to apply the new settings", "OK", false);
                        loadingText.Text = "Settings Saved";
                    }
                }

                // Web Console
                if (telveVia.WcHasChanged && telveVia.CcHasChanged && !isApplyingSettings)
                {
                    // Check if port is available
                    if (telveVia.WcPortHasChanged && telveVia.IsPortAvailable(telveVia.WcPort) == false)
                    {
                        // The port is checked only when it changed, so an unchanged port that is
                        // in use by the site itself does not block the save.
                        throw new ApplicationException("The specified Web Console Port in use. Please select a different port number.");
                    }

                    // This branch covers a change to both the Web Console and the Secure Connector
                    // in an interactive save; the website is handled first and the Secure
                    // Connector gets its own prompt afterwards.
                    if (ShowYesNoDialog("Confirm Website Restart", "The Web Console site must be restarted before the new settings can take effect. Do you want to save your settings and restart the website?\r\n\r\nNote - This will logoff all current users from the websites.", "Yes", "No"))
                    {
                        loadingText.Text = "Saving Web Console...";
                        // Items is copied on the UI thread before Task.Run, for the same reason as
                        // the Manager Console history above.
                        string[] wcItems = wcManagerHostCombo.Items.Cast<string>().ToArray();
                        // The history, settings and both shortcuts are written in one background
                        // task, before the site port is applied.
                        await Task.Run((() =>
                        {
                            List<string> update_history = wcItems.GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();

                            if (!update_history.Contains(telveVia.WcMgrHost))
                            {
                                update_history.Add(telveVia.WcMgrHost);
                            }

                            telveVia.WcMgrHistory = update_history.ToArray();
                            telveVia.WcSaveSettings();
                            telveVia.WcCreateDesktopShortcut();
                            telveVia.WcCreateStartupFolderShortcut();
                        }));

                        // The site port is applied only after the settings are saved, and the
                        // status text moves straight on to "Settings Saved".
                        await Task.Run((() => { telveVia.WcSetSitePort(); }));
                        loadingText.Text = "Restarting Web Console...";

                        // Set flags back to false
                        loadingText.Text = "Settings Saved";
                        // Both flags are cleared only after a confirmed restart, so a later port
                        // check sees only newer changes.
                        telveVia.WcPortHasChanged = false;
                        telveVia.WcHasChanged = false;
                    }
                    else
                    {
                        // Declining keeps WcHasChanged true, so the website restart is still
                        // pending; the Secure Connector prompt below is still shown.
                        loadingText.Text = "Restart Needed...";

                        // Set flag as restart needed
                        telveVia.WcHasChanged = true;
                    }

                    // Update Secure Connector
                    if (ShowYesNoDialog("Confirm Secure Connector Restart", "The telveNia Secure Connector must be restarted before the new settings can take effect. Do you want to restart the telveNia Secure Connector?\n\nNote - This will affect all current users connected to the Secure Connector.", "Yes", "No"))
                    {
                        loadingText.Text = "Saving Secure Connector...";
                        // Both combo lists are copied on the UI thread, because the background
                        // task below builds two separate histories from them.
                        string[] ccWcItems = ccWcAddressCombo.Items.Cast<string>().ToArray();
                        string[] ccMgrItems = ccManagerHostCombo.Items.Cast<string>().ToArray();
                        // Both histories go through the same keep-once rule as the Manager Console
                        // history, each followed by its current value when missing.
                        await Task.Run((() =>
                        {
                            // Wc
                            List<string> wc_update_history = ccWcItems.GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();

                            if (!wc_update_history.Contains(telveVia.CcWcAddress))
                            {
                                wc_update_history.Add(telveVia.CcWcAddress);
                            }

                            telveVia.CcWcHistory = wc_update_history.ToArray();


                            // Ms
                            List<string> update_history = ccMgrItems.GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();

                            if (!update_history.Contains(telveVia.CcMgrHost))
                            {
                                update_history.Add(telveVia.CcMgrHost);
                            }

                            telveVia.CcMgrHistory = update_history.ToArray();

                            // Save
                            telveVia.CcSaveSettings();
                            telveVia.CcCreateStartupFolderShortcut();

                            // The Web Console shortcuts are recreated here only when that
                            // component is installed.
                            if (telveVia.WcIsInstalled)
                            {
                                telveVia.WcCreateDesktopShortcut();
                                telveVia.WcCreateStartupFolderShortcut();
                            }
                        }));
                        loadingText.Text = "Restarting Secure Connector...";
                        // The connector service is restarted only after its settings and shortcuts
                        // are written, so it starts with the new values.
                        await Task.Run((() => { telveVia.CcRestartService(); }));

                        // Set flags back to false
                        loadingText.Text = "Settings Saved";
                        // Only a confirmed restart clears the flag; declining keeps CcHasChanged
                        // true so the restart is still pending.
                        telveVia.CcHasChanged = false;
                    }
                    else
                    {
                        loadingText.Text = "Restart Needed...";
                        // Setting the flag to true here keeps a pending restart marked, since the
                        // new settings have not been saved or applied yet.
                        telveVia.CcHasChanged = true;
                    }
                }
                else
                {
                    // If we don't need to restart web console we check secure connector
                    if (telveVia.CcHasChanged && isApplyingSettings == false)
                    {
                        // This path is reached when only the Secure Connector changed, or when
                        // both changed during a silent apply, which goes to the next branch
                        // instead.
                        if (ShowYesNoDialog("Confirm Secure Connector Restart", "The telveNia Secure Connector must be restarted before the new settings can take effect. Do you want to restart the telveNia Secure Connector?\n\nNote - This will affect all current users connected to the Secure Connector.", "Yes", "No"))
                        {
                            loadingText.Text = "Saving Secure Connector...";
                            string[] ccWcItems = ccWcAddressCombo.Items.Cast<string>().ToArray();
                            string[] ccMgrItems = ccManagerHostCombo.Items.Cast<string>().ToArray();
                            await Task.Run((() =>
                            {
                                // Wc
                                List<string> wc_update_history = ccWcItems.GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();

                                if (!wc_update_history.Contains(telveVia.CcWcAddress))
                                {
                                    wc_update_history.Add(telveVia.CcWcAddress);
                                }

                                telveVia.CcWcHistory = wc_update_history.ToArray();


                                // Ms
                                List<string> update_history = ccMgrItems.GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();

                                if (!update_history.Contains(telveVia.CcMgrHost))
                                {
                                    update_history.Add(telveVia.CcMgrHost);
                                }

                                telveVia.CcMgrHistory = update_history.ToArray();

                                // Save
                                telveVia.CcSaveSettings();
                                telveVia.CcCreateStartupFolderShortcut();

                                if (telveVia.WcIsInstalled)
                                {
                                    telveVia.WcCreateDesktopShortcut();
                                    telveVia.WcCreateStartupFolderShortcut();
                                }
                            }));
                            loadingText.Text = "Restarting Secure Connector...";
                            await Task.Run((() => { telveVia.CcRestartService(); }));

                            // Set flags back to false
                            loadingText.Text = "Settings Saved";
                            telveVia.CcHasChanged = false;
                        }
                        else
                        {
                            loadingText.Text = "Secure Connector Restart Needed...";
                            // Set flag as restart needed
                            telveVia.CcHasChanged = true;
                        }
                    }
                    else
                    {
                        // Update History
                        if (telveVia.CcHasChanged)
                        {
                            // During a silent apply the connector settings are saved without a
                            // restart or history rebuild, and the flag stays true so a restart is
                            // still pending.
                            telveVia.CcSaveSettings();
                            telveVia.CcHasChanged = true;
                        }

                    }

                    // Update Web Console
                    if (telveVia.WcHasChanged)
                    {
                        // Check if port is available
                        if (telveVia.WcPortHasChanged && telveVia.IsPortAvailable(telveVia.WcPort) == false)
                        {
                            // The same port check as above also applies to the silent apply path,
                            // so an unavailable port aborts the save before anything is written.
                            throw new ApplicationException("The specified Web Console Port in use. Please select a different port number.");
                        }
                        // Only interactive saves rebuild the history, recreate shortcuts and
                        // restart the site; a silent apply just stores the settings below.
                        if (isApplyingSettings == false)
                        {
                            if (ShowYesNoDialog("Confirm Website Restart", "The Web Console site must be restarted before the new settings can take effect. Do you want to save your settings and restart the website?\n\nNote - This will logoff all current users from the websites.", "Yes", "No"))
                            {
                                loadingText.Text = "Saving Web Console...";
                                string[] wcItems = wcManagerHostCombo.Items.Cast<string>().ToArray();
                                await Task.Run((() =>
                                {
                                    List<string> update_history = wcItems.GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();

                                    if (!update_history.Contains(telveVia.WcMgrHost))
                                    {
                                        update_history.Add(telveVia.WcMgrHost);
                                    }

                                    telveVia.WcMgrHistory = update_history.ToArray();
                                    telveVia.WcSaveSettings();
                                    telveVia.WcCreateDesktopShortcut();
                                    telveVia.WcCreateStartupFolderShortcut();
                                }));
                                loadingText.Text = "Restarting Web Console...";
                                await Task.Run((() => { telveVia.WcSetSitePort(); }));

                                // A changed Web Console port also calls for a Secure Connector
                                // restart, offered only when the connector is installed and the
                                // port actually changed.
                                if (telveVia.CcIsInstalled && telveVia.WcPortHasChanged)
                                {
                                    if (ShowYesNoDialog("Confirm Secure Connector Restart", "The telveNia Secure Connector must be restarted before the new settings can take effect. Do you want to restart the telveNia Secure Connector?\n\nNote - This will affect all current users connected to the Secure Connector.", "Yes", "No"))
                                    {
                                        loadingText.Text = "Restarting Secure Connector...";
                                        await Task.Run((() => { telveVia.CcRestartService(); }));
                                    }
                                    else
                                    {
                                        loadingText.Text = "Restart Needed...";
                                    }
                                }

                                // Set flags back to false
                                loadingText.Text = "Settings Saved";
                                // The port flag is cleared only after the port check above has
                                // read it, so the Secure Connector prompt sees the change first.
                                telveVia.WcPortHasChanged = false;
                                telveVia.WcHasChanged = false;
                            }
                            else
                            {
                                loadingText.Text = "Web Console Restart Needed...";
                                telveVia.WcHasChanged = true;
                            }
                        }
                        else
                        {
                            // The silent apply writes the Web Console settings without touching
                            // the site port or shortcuts, and leaves the flag set so the restart
                            // is still pending.
                            telveVia.WcSaveSettings();
                            telveVia.WcHasChanged = true;
                        }
                    }
                }

                // Reached when no exception escaped any section, including cases where the user
                // declined restarts or a silent Image Store save failed.
                return true;
            }
            catch (Exception ex)
            {
                // Every exception that escapes a section ends here, so the caller gets false and
                // the user sees the message of the exception that stopped the save.
                loadingText.Text = "Saving Error";
                ShowErrorDialog("Save Error", $"There was an error while applying the settings.\n\rError: {ex.Message}");
                return false;
            }
            finally
            {
                // Clearing the flag here lets the window close again, whether the save succeeded
                // or failed.
                isSaving = false;
                // The task that hides the overlay is not awaited, so the method returns while the
                // overlay is still being dismissed.
                _ = LoadingMainWindow(false, null, true, "right", 0.25, 1000);
            }
        }
    }
}
