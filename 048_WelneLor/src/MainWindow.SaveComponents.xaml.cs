/*
 * Saves five groups of settings held on telveVia, and returns true when a group is saved or
 * skipped and false when an error was shown. SaveMsSettings, SaveImageStoreSettings,
 * SaveMcSettings and SaveCcSettings share one pattern: raise isSaving, go on only when the group
 * is installed and either changed or isInstall is set, validate, call the matching telveVia save
 * method, then offer a restart, with any exception turned into an error dialog and a false result.
 * SaveWcSettings follows the same pattern but checks only WcHasChanged. The finally blocks lower
 * isSaving and show "Save OK" on success. Passing isApplyingSettings as true suppresses most
 * prompts. The methods share state through telveVia: SaveMsSettings clears ImageStoreHasTested,
 * which SaveImageStoreSettings reads, and SaveCcSettings checks MsHasChanged before offering its
 * own restart.
 */
using System;
using System.ServiceProcess;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using Brimelio.Manager.Toolkit;
using Microsoft.Win32;
using System.Windows.Controls;
using NetFwTypeLib;
using System.DirectoryServices.ActiveDirectory;

namespace WelneLor
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns true when MsIsInstalled is false, when nothing changed outside install, or when
        /// MsSaveSettings succeeds. It returns false only through the catch, which also shows the
        /// error. The DNS SRV step runs before the save, and its failures are reported but never
        /// stop the save. isApplyingSettings only suppresses the restart prompt here.
        /// </summary>
        public async Task<bool> SaveMsSettings(bool isApplyingSettings = false)
        {
            bool saveOK = false;
            // dlgResult is reused for each yes/no prompt below; only the latest answer is read.
            bool dlgResult = false;
            // isSaving stays raised for the whole call and is lowered in finally, so it is cleared
            // after success, after a skip and after an exception.
            isSaving = true;
            try
            {
                if (this.telveVia.MsIsInstalled)
                {
                    // isInstall forces the save even when MsHasChanged is false, so first-time
                    // setup writes every setting.
                    if (this.telveVia.MsHasChanged || isInstall)
                    {
                        this.SetLoadingText("Saving Manager Settings...");
                        try
                        {
                            // The domain lookup and SRV queries run on a worker thread so the
                            // window keeps responding. The await means the settings save below
                            // starts only after this step ends.
                            await Task.Run(async () =>
                            {
                                Domain computerDomain = null;
                                // GetComputerDomain throws when the machine has no domain. The
                                // catch turns that into null, and a null domain skips every SRV
                                // prompt below.
                                try
                                {
                                    computerDomain = System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain();
                                }
                                catch
                                {
                                    computerDomain = null;
                                }
                                // The SRV step runs only when the selected adapter lists at least
                                // one DNS server. With a null or empty list, no lookup is made.
                                if (telveVia.MsMgrSettings.SelectedNetAdapter.DnsServers != null && telveVia.MsMgrSettings.SelectedNetAdapter.DnsServers.Count > 0)
                                {
                                    this.SetLoadingText("Verifying DNS SRV record...");
                                    bool pointsTooOtherServer;
                                    // SrvRecordExists also reports, through pointsTooOtherServer,
                                    // whether the found record targets another host. The same
                                    // service name is used for the lookup, the delete and the add.
                                    if (DnsSrvHelper.SrvRecordExists("_tzmgr_discovery._udp", out pointsTooOtherServer))
                                    {
                                        // During install, finding any existing record turns
                                        // MsAutoDiscovery off before any prompt and whatever the
                                        // answer.
                                        if (isInstall)
                                        {
                                            telveVia.MsAutoDiscovery = false;
                                        }
                                        // The replace prompt is offered only when
                                        // pointsTooOtherServer is false and a domain was found. In
                                        // every other case an existing record is left as it is.
                                        if (!pointsTooOtherServer && computerDomain != null)
                                        {
                                            // The resolved host name is used only in the prompt
                                            // text.
                                            string theirDNSHostName = DnsSrvHelper.ResolveSrvRecord("_tzmgr_discovery._udp", null);
                                            dlgResult = ShowYesNoDialog("telveNia Manager DNS SRV Record", $"A DNS Service record exists for telveNia Manager, but it points to a different computer (\"{theirDNSHostName}\").\r\n\r\nDo you want telveNia Manager to try to update the DNS SRV record to point to this server instead?", "Yes", "No");
                                            if (dlgResult)
                                            {
                                                this.SetLoadingText("Updating telveNia Manager DNS SRV record...");
                                                // Old records are deleted first, and the new one is
                                                // added only when the delete reports success. A
                                                // failed delete leaves the existing record in place
                                                // and no add is tried.
                                                if (NetAdapterExtension.DeleteExistingSrvRecords(telveVia.MsMgrSettings.SelectedNetAdapter, "_tzmgr_discovery._udp"))
                                                {
                                                    // The values 0, 100 and 52500 are passed to
                                                    // AddDnsSrvRecord as they stand. A false result is
                                                    // reported as a likely permission problem, and the
                                                    // save continues.
                                                    if (!NetAdapterExtension.AddDnsSrvRecord(telveVia.MsMgrSettings.SelectedNetAdapter, "_tzmgr_discovery._udp", 0, 100, 52500))
                                                    {
                                                        ShowErrorDialog("telveNia Manager DNS SRV Record", $"Unable to add SRV record, possibly access denied.");
                                                    }
                                                }
                                                else
                                                {
                                                    ShowErrorDialog("telveNia Manager DNS SRV Record", $"Unable to delete existing SRV record, possibly access denied.");
                                                }
                                            }
                                        }
                                    }
                                    else if (computerDomain != null)
                                    {
                                        // ask the user to put a SRV record in place
                                        dlgResult = ShowYesNoDialog("telveNia Manager DNS SRV Record", $"A DNS Service record can be added to point to this telveNia Manager server to aid in client discovery.\r\n\r\nDo you want telveNia Manager to try to create this DNS SRV record?", "Yes", "No");
                                        // This prompt is reached only when no record exists and
                                        // the machine has a domain.
                                        if (dlgResult)
                                        {
                                            this.SetLoadingText("Creating telveNia Manager DNS SRV record...");
                                            if (!NetAdapterExtension.AddDnsSrvRecord(telveVia.MsMgrSettings.SelectedNetAdapter, "_tzmgr_discovery._udp", 0, 100, 52500))
                                            {
                                                ShowErrorDialog("telveNia Manager DNS SRV Record", $"Unable to add SRV record, possibly access denied.");
                                            }
                                            // In this branch MsAutoDiscovery is turned off during
                                            // install only when the user agreed to create the
                                            // record. In the existing-record branch above it is
                                            // turned off without asking.
                                            if (isInstall)
                                            {
                                                telveVia.MsAutoDiscovery = false;
                                            }
                                        }
                                    }
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            // Any exception from the SRV step, including one thrown by its
                            // dialogs, is shown here, and the settings save below still runs.
                            ShowErrorDialog("telveNia Manager DNS SRV Record", $"Error occurred verifying SRV record: {ex.Message}");
                        }

                        // A false result from MsSaveSettings is turned into an exception so that
                        // the outer catch shows a single error and returns false.
                        saveOK = telveVia.MsSaveSettings();
                        if (!saveOK)
                        {
                            throw new ApplicationException("Failed to save the Manager Server settings");
                        }
                        else
                        {
                            // A restart is offered only when the service is running and the call
                            // is neither in applying mode nor part of an install. Otherwise the
                            // settings are stored without a restart.
                            if (telveVia.MsIsServiceRunning && !isApplyingSettings && !isInstall)
                            {
                                dlgResult = ShowYesNoDialog("Restart telveNia Manager Service", "The telveNia Manager service will need to be restarted in order for the new settings to take effect.\r\n\r\nDo you wish to restart the manager service now?", "Yes", "No");
                                if (dlgResult == true)
                                {
                                    this.SetLoadingText("Restarting Manager Server...");
                                    // The restart runs on a worker thread and is awaited, so
                                    // "Settings Saved" appears only after MsRestartService
                                    // returns.
                                    await Task.Run(() => { telveVia.MsRestartService(); });
                                    this.SetLoadingText("Settings Saved");
                                    // ImageStoreHasTested is cleared after a restart and whenever
                                    // no restart prompt applies, so the next
                                    // SaveImageStoreSettings asks for a test again. Declining the
                                    // restart leaves the flag as it was.
                                    telveVia.ImageStoreHasTested = false;
                                }
                                else
                                {
                                    this.SetLoadingText("Restart needed...");
                                }
                            }
                            else
                            {
                                telveVia.ImageStoreHasTested = false;
                            }
                        }
                    }
                    else
                    {
                        // When nothing changed and no install is running, the call counts as
                        // success without writing anything.
                        saveOK = true;
                    }
                }
                else
                {
                    // User skipped the Manager Server password, ignore Manger and return true so the other settings can be applied.
                    saveOK = true;
                }
            }
            catch (Exception ex)
            {
                // saveOK is reset here because an exception thrown after a successful
                // MsSaveSettings, such as from the restart, would otherwise leave it true.
                saveOK = false;
                this.SetLoadingText("Saving Error");
                ShowErrorDialog("Manager Server Save Error", "There was an error while applying the settings.\n\rError: " + ex.Message);
            }
            finally
            {
                isSaving = false;
                if (saveOK)
                {
                    // "Save OK" is also shown for skipped groups, because saveOK is true for them
                    // as well.
                    this.SetLoadingText("Save OK");
                }
            }
            return saveOK;
        }
        
        /// <summary>
        /// Chooses among three paths before saving. An untested interactive save asks whether to
        /// test first. An install always tests and requires the test to pass. Any other case,
        /// either already tested or in applying mode, saves directly. A false save result throws in
        /// interactive mode but only shows a dialog in applying mode; both ways the method returns
        /// false.
        /// </summary>
        public async Task<bool> SaveImageStoreSettings(bool isApplyingSettings = false)
        {
            bool saveOK = false;
            isSaving = true;
            try
            {
                if (this.telveVia.MsIsInstalled)
                {
                    if (this.telveVia.ImageStoreHasChanged || isInstall)
                    {
                        // Example: with ImageStoreHasTested false, isApplyingSettings false and
                        // isInstall false, the user is asked to test. If any of the three differs,
                        // this branch is skipped.
                        if (!telveVia.ImageStoreHasTested && !isApplyingSettings && !isInstall)
                        {
                            bool hasTested = false;
                            bool useImageStore = ShowYesNoDialog("Image Store Settings", "The Image Store setting have not been tested, would you like to test these settings now?", "Yes", "No");
                            if (useImageStore)
                            {
                                // The test is awaited. On failure the exception carries
                                // ImageStoreSharePath, so the catch shows which share failed and
                                // nothing is saved.
                                hasTested = await TestImageStoreSettings();
                                if (hasTested)
                                {
                                    saveOK = telveVia.MsSaveImageStoreSettings();
                                }
                                else
                                {
                                    throw new ApplicationException("Unable to connect to \"" + telveVia.ImageStoreSharePath + "\".\r\n\r\nPlease verify this computer has network connectivity and the specified values are correct.");
                                }
                            }
                            else
                            {
                                if (isInstall && !NetShare.Exists("ImageStore"))
                                {
                                    throw new ApplicationException("First time setup requires an Image Store location to be specified and tested.");
                                }
                                else
                                {
                                    // Declining the test saves the settings untested.
                                    saveOK = telveVia.MsSaveImageStoreSettings();
                                }
                            }
                        }
                        else if (isInstall)
                        {
                            // During install the test is mandatory, whatever ImageStoreHasTested
                            // says.
                            var isTested = await TestImageStoreSettings();
                            if (isTested)
                            {
                                saveOK = telveVia.MsSaveImageStoreSettings();
                            }
                            else
                            {
                                throw new ApplicationException("Unable to connect to \"" + telveVia.ImageStoreSharePath + "\".\r\n\r\nPlease verify this computer has network connectivity and the specified values are correct.." + " The telveNia Manager requires that the ImageStore share be setup correctly.");
                            }
                        }
                        else
                        {
                            // This branch is reached outside install when the settings were
                            // already tested or isApplyingSettings is true, and it saves without a
                            // new test.
                            saveOK = telveVia.MsSaveImageStoreSettings();
                        }
                        // Here saveOK is false only when MsSaveImageStoreSettings returned false.
                        if (saveOK)
                        {
                            loadingText.Text = "Image Store Settings Saved";
                        }
                        else
                        {
                            // In applying mode the failure is shown without throwing, so the
                            // status text is not switched to "Saving Error". saveOK stays false
                            // either way.
                            if (!isApplyingSettings)
                            {
                                throw new ApplicationException("Failed to save the Image Store settings, Image Store settings are invalid.");
                            }
                            else
                            {
                                ShowErrorDialog("Image Store Error", "Failed to save the Image Store settings, Image Store settings are invalid.");
                            }
                        }
                    }
                    else
                    {
                        // When nothing changed and no install is running, the call counts as
                        // success and nothing is written.
                        saveOK = true;
                    }
                }
                else
                {
                    // User skipped the Manager Server password, ignore Manger and return true so the other settings can be applied.
                    saveOK = true;
                }
            }
            catch (Exception ex)
            {
                loadingText.Text = "Saving Error";
                ShowErrorDialog("Image Store Save Error", "There was an error while applying the settings.\n\rError: " + ex.Message);
                // saveOK is reset because an exception can follow a successful
                // MsSaveImageStoreSettings, for example from setting the status text.
                saveOK = false;
            }
            finally
            {
                isSaving = false;
                if (saveOK)
                {
                    loadingText.Text = "Save OK";
                }
            }
            return saveOK;
        }

        /// <summary>
        /// Returns true unless an exception is thrown. When McIsInstalled is false or nothing
        /// changed, control falls through to the shared success line. The boolean result of
        /// McSaveSettings is not read here.
        /// </summary>
        public async Task<bool> SaveMcSettings(bool isApplyingSettings = false)
        {
            bool saveOK = false;
            isSaving = true;
            try
            {
                if (this.telveVia.McIsInstalled)
                {
                    if (this.telveVia.McHasChanged || isInstall)
                    {
                        loadingText.Text = "Saving Manager Console...";
                        // GroupBy with Count() == 1 keeps only values that appear exactly once, so
                        // a repeated value is dropped completely. For example, items "a","b","a"
                        // give "b". Cast<string> throws for any item that is not a string, and the
                        // catch below reports it.
                        var items = mcManagerHostCombo.Items.Cast<string>().GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();
                        // The list is built from the combo box before Task.Run, because WPF
                        // controls may only be read on their own thread. The worker only touches
                        // the list and telveVia.
                        await Task.Run(() =>
                        {
                            // The current host is appended when missing. For example, "b" with
                            // McMgrHost "c" gives "b","c", which is then stored as the history.
                            if (!items.Contains(telveVia.McMgrHost))
                            {
                                items.Add(telveVia.McMgrHost);
                            }
                            telveVia.McMgrHistory = items.ToArray();
                            telveVia.McSaveSettings();
                        });
                        // The reload notice and the status text appear only in interactive mode,
                        // and the notice is also skipped during install. ShowErrorDialog with an
                        // "OK" button is used here as a plain message.
                        if (!isApplyingSettings)
                        {
                            if (!isInstall)
                            {
                                ShowErrorDialog("telveNia Manager Console", "Please reload any open Manager Console windows to apply the new settings", "OK");
                            }
                            loadingText.Text = "Settings Saved";
                        }
                    }
                }
                // This line is reached also when McIsInstalled is false or nothing changed.
                saveOK = true;
            }
            catch (Exception ex)
            {
                loadingText.Text = "Saving Error";
                ShowErrorDialog("Save Error", "There was an error while applying the settings.\n\rError: " + ex.Message);
                saveOK = false;
            }
            finally
            {
                isSaving = false;
                if (saveOK)
                {
                    loadingText.Text = "Save OK";
                }
            }
            return saveOK;
        }
        
        /// <summary>
        /// Checks the ports before anything is written. It then builds both host histories, creates
        /// shortcuts, checks the internal port against the web console port, saves, and finally
        /// decides between a restart prompt and an automatic start. Every failure is thrown and
        /// shown by the catch. CcHasChanged is cleared only at the end of a full success.
        /// </summary>
        public async Task<bool> SaveCcSettings(bool isApplyingSettings = false)
        {
            bool saveOK = false;
            isSaving = true;
            try
            {
                if (this.telveVia.CcIsInstalled)
                {
                    if (this.telveVia.CcHasChanged || isInstall)
                    {
                        loadingText.Text = "Saving Secure Connector...";

                        // A port is checked only when its changed flag is set and it differs from
                        // previousTelveVia. This way, saving again the port the running service
                        // already holds does not fail as "in use".
                        if (telveVia.CcPortHasChanged && telveVia.CcPort != previousTelveVia.CcPort)
                        {
                            if (!telveVia.IsPortAvailable(telveVia.CcPort))
                            {
                                throw new ApplicationException(String.Format("The specified Secure Connector Port ({0}) is in use. Please select a different port number.", telveVia.CcPort));
                            }
                        }
                        
                        // The internal web console port is checked only when internal access is
                        // enabled. SaveWcSettings repeats the same check.
                        if (telveVia.CcWcInternalPortHasChanged && telveVia.CcWcEnableInternal && telveVia.CcWcInternalPort != previousTelveVia.CcWcInternalPort)
                        {
                            if (!telveVia.IsPortAvailable(telveVia.CcWcInternalPort))
                            {
                                throw new ApplicationException(String.Format("The specified Internal Web Console Port ({0}) is in use. Please select a different port number.", telveVia.CcWcInternalPort));
                            }
                        }

                        // The same once-only filter as the other histories applies here.
                        // CcWcAddress is appended when missing.
                        var items = ccWcAddressCombo.Items.Cast<string>().GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();
                        if (!items.Contains(telveVia.CcWcAddress)) { items.Add(telveVia.CcWcAddress); }
                        telveVia.CcWcHistory = items.ToArray();
                        
                        // items is given a new list for the manager host history. The previous
                        // list was already copied into CcWcHistory by ToArray.
                        items = ccManagerHostCombo.Items.Cast<string>().GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();
                        if (!items.Contains(telveVia.CcMgrHost)) { items.Add(telveVia.CcMgrHost); }
                        telveVia.CcMgrHistory = items.ToArray();
                        
                        // The shortcuts are created before the port-clash check and before the
                        // save, so they stay in place even when either of those throws.
                        telveVia.CcCreateStartupFolderShortcut();

                        // The web console shortcuts are refreshed here too when WcIsInstalled is
                        // set.
                        if (telveVia.WcIsInstalled)
                        {
                            telveVia.WcCreateDesktopShortcut();
                            telveVia.WcCreateStartupFolderShortcut();
                        }

                        // This check applies only when CcWcDisableExternal is set. For example, an
                        // internal port of 8080 with WcCcPort 8080 throws, while 8081 passes.
                        if (telveVia.CcWcDisableExternal && (telveVia.CcWcInternalPort == telveVia.WcCcPort))
                        {
                            throw new ApplicationException("The specified internal port number cannot be the same external port.");
                        }
                        
                        // A false result becomes an exception, so CcHasChanged stays set and the
                        // catch reports the failure.
                        saveOK = telveVia.CcSaveSettings();
                        if (!saveOK)
                        {
                            throw new ApplicationException("Failed to save the Secure Connector settings.");
                        }
                        
                        // restartHandled records that the user was asked, so the automatic start
                        // below does not run after a declined restart.
                        bool restartHandled = false;
                        if (!isApplyingSettings)
                        {
                            // The prompt appears only when MsIsInstalled is false or MsHasChanged
                            // is false, outside applying mode and outside install.
                            if (!telveVia.MsIsInstalled || !telveVia.MsHasChanged)
                            {
                                if (!isInstall)
                                {
                                    restartHandled = true;
                                    bool resultRestart = ShowYesNoDialog("Confirm Secure Connector Restart", "The telveNia Secure Connector must be restarted before the new settings can take effect. Do you want to restart the telveNia Secure Connector?\n\nNote - This will affect all current users connected to the Secure Connector.", "Yes", "No");
                                    if (resultRestart)
                                    {
                                        loadingText.Text = "Restarting Secure Connector...";
                                        await Task.Run(() => { telveVia.CcRestartService(); });
                                    }
                                }
                            }
                        }
                        
                        // Without a prompt, the connector is started automatically only when
                        // MsIsInstalled is false and its service is not running. CcRestartService
                        // is also used for that start.
                        if (!restartHandled && !telveVia.MsIsInstalled && !telveVia.CcIsServiceRunning())
                        {
                            loadingText.Text = "Starting Secure Connector...";
                            await Task.Run(() => { telveVia.CcRestartService(); });
                        }
                        
                        // The flag is cleared only after every step above succeeded. Any failure
                        // keeps the group marked for the next save.
                        telveVia.CcHasChanged = false;
                    }
                }
                // This line is reached also when CcIsInstalled is false or nothing changed.
                saveOK = true;
            }
            catch (Exception ex)
            {
                loadingText.Text = "Saving Error";
                ShowErrorDialog("Save Error", "There was an error while applying the settings.\n\rError: " + ex.Message);
                saveOK = false;
            }
            finally
            {
                isSaving = false;
                if (saveOK)
                {
                    loadingText.Text = "Save OK";
                }
            }
            return saveOK;
        }

        /// <summary>
        /// Unlike the other save methods, this one does not check an installed flag, and isInstall
        /// does not force it to run. Only WcHasChanged does. The steps are: port checks, a firewall
        /// rule update, the same-host port rules against the connector, then the history, save and
        /// shortcuts on a worker thread, then an optional site rebind.
        /// </summary>
        public async Task<bool> SaveWcSettings(bool isApplyingSettings = false)
        {
            // Pause in milliseconds between status messages so each one can be read. The firewall
            // path adds three pauses, or five when a rule is found, which is 0.75 s or 1.25 s.
            int sleepDelay = 250;
            bool saveOK = false;
            isSaving = true;
            try
            {
                if (this.telveVia.WcHasChanged)
                {
                    loadingText.Text = "Saving Web Console...";
                    
                    if (telveVia.CcWcInternalPortHasChanged && telveVia.CcWcEnableInternal && telveVia.CcWcInternalPort != previousTelveVia.CcWcInternalPort)
                    {
                        if (!telveVia.IsPortAvailable(telveVia.CcWcInternalPort))
                        {
                            throw new ApplicationException(String.Format("The specified Internal Web Console Port ({0}) is in use. Please select a different port number.", telveVia.CcWcInternalPort));
                        }
                    }
                    
                    if (telveVia.WcPortHasChanged && telveVia.WcPort != previousTelveVia.WcPort)
                    {
                        if (!telveVia.IsPortAvailable(telveVia.WcPort))
                        {
                            throw new ApplicationException(String.Format("The specified Web Console Port ({0}) is in use. Please select a different port number.", telveVia.WcPort));
                        }
                    }
                    // fwHelper stays null when AdvFirewallHelper.Instance throws, and that skips
                    // the rule update below.
                    AdvFirewallHelper fwHelper = null;
                    try
                    {
                        fwHelper = AdvFirewallHelper.Instance;

                        // A false result is thrown and caught right below, so firewall setup
                        // failures are shown but never stop the save.
                        if (!MgrFirewallHelper.Instance.InitWebFirewallRule(telveVia.WcPort))
                            throw new ApplicationException("Manager Server, failed to initialize Firewall API.");
                    }
                    catch (Exception ex)
                    {
                        ShowErrorDialog("Firewall Rule Error", "Failed to initialize Firewall API.\n\rError:" + ex.Message);
                    }

                    // The rule update needs all three of these: NeedToUpdateWebFwRule returning
                    // true, a helper instance, and IsSupported returning true.
                    // NeedToUpdateWebFwRule is called even when fwHelper is null.
                    if (MgrFirewallHelper.Instance.NeedToUpdateWebFwRule(telveVia.WcPort) && fwHelper != null && AdvFirewallHelper.IsSupported())
                    {
                        loadingText.Text = "Initializing Firewall API...";
                        await Task.Delay(sleepDelay);
                        loadingText.Text = "Firewall API initialized";
                        await Task.Delay(sleepDelay);

                        INetFwRule rule = MgrFirewallHelper.Instance.FWWebTcpInRule;
                        if (rule != null)
                        {
                            loadingText.Text = "Updating '" + rule.Name + "' rule...";
                            await Task.Delay(sleepDelay);
                            try
                            {
                                // A failed UpdateRule is reported, and the save goes on.
                                fwHelper.UpdateRule(rule);
                            }
                            catch (Exception ex)
                            {
                                ShowErrorDialog("Firewall Rule Error", "Failed to update '" + rule.Name + "' rule.", ex.Message);
                            }
                            loadingText.Text = "Successfully updated '" + rule.Name + "' rule.";
                            await Task.Delay(sleepDelay);
                        }
                        loadingText.Text = "Successfully updated firewall rules for telveNia Manager Web Console.";
                        await Task.Delay(sleepDelay);
                    }
                    
                    // The same-host port rules apply only when the connector is installed on this
                    // machine.
                    if (telveVia.CcIsInstalled)
                    {
                        bool isCcHostWc = false;
                        IPHostEntry hostEntry = Dns.GetHostEntry(""); // get local hostentry
                        IPAddress ipAddress;
                        // TryParse leaves ipAddress null when CcWcAddress is not an IP literal,
                        // which selects the host name comparison.
                        IPAddress.TryParse(telveVia.CcWcAddress, out ipAddress);
                        if (ipAddress != null)
                        {
                            // compare all the now known addresses
                            isCcHostWc = hostEntry.AddressList.Contains(ipAddress);
                        }
                        else
                        {
                            // A name counts as this host when it equals the local host name
                            // exactly, case included, or is "localhost" in any case.
                            isCcHostWc = (hostEntry.HostName == telveVia.CcWcAddress || telveVia.CcWcAddress.Equals("localhost", StringComparison.OrdinalIgnoreCase));
                        }

                        // When the connector's web console address is this machine, WcPort must
                        // differ from CcPort and equal CcWcPort. Example: with CcPort 443 and
                        // CcWcPort 8443, a WcPort of 8443 passes, 443 fails the first rule and
                        // 9000 fails the second.
                        if (isCcHostWc)
                        {
                            if (telveVia.CcPort == telveVia.WcPort)
                            {
                                throw new ApplicationException("The specified Web Console port cannot be the same as the Secure Connector. Please choose a different port or select another Web Console host.");
                            }
                            else if (telveVia.CcWcPort != telveVia.WcPort)
                            {
                                throw new ApplicationException("The specified Web Console port does not match the defined Secure Connector Web Console port. Please check the specified ports or select another Web Console host.");
                            }
                        }
                    }
                    
                    // Both histories are read from the combo boxes on the UI thread, with the same
                    // once-only filter, before the worker starts.
                    var managerHostHistory = wcManagerHostCombo.Items.Cast<string>().GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();
                    var ccHostHistory = wcCcHostCombo.Items.Cast<string>().GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();
                    // The save and the shortcut creation run together on a worker thread. An
                    // exception there surfaces at the await and reaches the outer catch.
                    await Task.Run(() =>
                    {

                        if (!managerHostHistory.Contains(telveVia.WcMgrHost))
                        {
                            managerHostHistory.Add(telveVia.WcMgrHost);
                        }
                        
                        if (!ccHostHistory.Contains(telveVia.WcCcHost))
                        {
                            ccHostHistory.Add(telveVia.WcCcHost);
                        }
                        
                        telveVia.WcMgrHistory = managerHostHistory.ToArray();
                        telveVia.WcCcHistory = ccHostHistory.ToArray();

                        telveVia.WcSaveSettings();

                        telveVia.WcCreateDesktopShortcut();
                        telveVia.WcCreateStartupFolderShortcut();
                    });
                    
                    // In applying mode the site is not rebound here.
                    if (!isApplyingSettings)
                    {
                        bool restartSite = ShowYesNoDialog("Confirm Website Restart", "The Web Console site must be restarted before the new settings can take effect. Do you want to save your settings and restart the website?\n\nNote - This will logoff all current users from the websites.", "Yes", "No");
						
                        if (restartSite)
                        {
                            await Task.Run(() =>
                            {
                                // WcSetSitePort runs off the UI thread and is awaited before
                                // WcHasChanged is cleared.
                                telveVia.WcSetSitePort();
                            });
                            // WcHasChanged stays set while applying settings or when the restart
                            // is declined, so a later interactive save still rebinds the site.
                            telveVia.WcHasChanged = false;
                        }
                    }
                }
                // This line is reached also when WcHasChanged is false.
                saveOK = true;
            }
            catch (Exception ex)
            {
                loadingText.Text = "Saving Error";
                ShowErrorDialog("Save Error", "There was an error while applying the settings.\n\rError: " + ex.Message);
                // saveOK is reset so that a failure after any earlier step still returns false.
                saveOK = false;
            }
            finally
            {
                isSaving = false;
                if (saveOK)
                {
                    loadingText.Text = "Save OK";
                }
            }
            return saveOK;
        }
    }
}
