/*
 * Edits the manager server's settings through a tabbed dialog that works on the shared
 * MgrSettings.Instance. SettingDialog_Load copies that object's values into the controls. It then
 * calls the CheckedChanged handlers directly so that the enabled and disabled states of dependent
 * controls match the loaded values. OK runs ApplySettings, which validates the fields, copies the
 * control values back, saves them, and then may offer a DNS service record update, a firewall
 * update and a service restart, in that order. The settings field is only assigned in Load, so
 * every other method that uses it depends on Load having run first. The export button writes the
 * relay code from the registry into a .reg file.
 */
using System;
using System.Windows.Forms;
using Brimelio.Manager.Toolkit;
using System.Linq;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using System.IO;
using Brimelio.Manager.Controller.Properties;
using Brimelio.Manager.Toolkit.Service;
using System.Drawing;
using Microsoft.Win32;
using System.ServiceProcess;

namespace Brimelio.Manager.Controller
{
    public partial class SettingDialog : Form
    {
        #region Private Fields
        /// <summary>
        /// Assigned in SettingDialog_Load to the shared settings instance rather than a copy.
        /// Changes made through it, including the data-bound logging level, go to that shared
        /// object directly.
        /// </summary>
        private MgrSettings settings;
        #endregion
        #region Constructors
        public SettingDialog()
        {
            InitializeComponent();
        }
        #endregion

        #region Private Methods
        private bool ValidateFields()
        {
            // The adapter is written into settings before any check runs. A validation failure
            // further down still leaves the new adapter stored in the shared instance.
            settings.SelectedNetAdapter = (NetAdapter)adapterComboBox.SelectedItem;

            if (remotingPortTextBox.Text.IsEmpty())
            {
                MessageBox.Show("Please enter the port number into the appropriate fields.",
                    "No Port Specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                remotingPortTextBox.SelectAll();
                remotingPortTextBox.Focus();
                return false;
            }

            // The Enabled state stands in for "TFTP server enabled", because
            // enableTftpCheckBox_CheckedChanged ties it to that checkbox. The root path is only
            // checked while that server is on.
            if(tftpRootTextBox.Enabled)
            {
                if(tftpRootTextBox.Text.IsEmpty())
                {

                    MessageBox.Show("Please specify a valid local folder for the TFTP root path.",
                        "No TFTP Root Specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    tftpRootTextBox.SelectAll();
                    tftpRootTextBox.Focus();
                    return false;
                }

                // The path is trimmed before the existence check, matching the trimmed value that
                // ApplySettings stores.
                if(!new DirectoryInfo(tftpRootTextBox.Text.Trim()).Exists)
                {
                    MessageBox.Show("The specified TFTP root path does not exist.",
                        "Invalid TFTP Root Path", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    tftpRootTextBox.SelectAll();
                    tftpRootTextBox.Focus();
                    return false; 
                }
            }

            // A blank MTU is accepted and means the system default. Text that does not parse, or
            // parses to 0 or less, skips the range check below and is not rejected here.
            if(tftpMtuTextBox.Enabled && !tftpMtuTextBox.Text.IsEmpty())
            {
                var mtu = 0;
                if(int.TryParse(tftpMtuTextBox.Text, out mtu) && mtu > 0)
                {
                    // Example: 70000 exceeds ushort.MaxValue (65535) and is rejected, as is any
                    // value below MINIMUM_MTU.
                    if(mtu < MgrSettings.MINIMUM_MTU || mtu > ushort.MaxValue)
                    {
                        MessageBox.Show($"The specified TFTP MTU value is invalid.\r\n" +
                            $"Please specify a value between {MgrSettings.MINIMUM_MTU} and {ushort.MaxValue}." +
                            $" Or leave this field blank to use the system default.",
                            "Invalid TFTP MTU Value Specified", 
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        tftpMtuTextBox.SelectAll();
                        tftpMtuTextBox.Focus();
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the result of settings.Save(); the DNS, firewall and restart steps that follow
        /// do not change it. Any exception is logged and turns into false, so okButton_Click keeps
        /// the dialog open. The finally block restores the cursor even on the early return after a
        /// failed validation.
        /// </summary>
        private bool ApplySettings()
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                if (!ValidateFields())
                {
                    return false;
                }
                
                settings.SelectedNetAdapter = (NetAdapter)adapterComboBox.SelectedItem;
                settings.RemotingPort = remotingPortTextBox.Value;

                settings.AutoDiscovery = autoDiscoveryCheckBox.Checked;
                settings.DiscoveryIntervalSeconds = (int)dscvIntervalNumericUpDown.Value;
                settings.DiscoveryTimeoutSeconds = (int)dscvTimeoutNumericUpDown.Value;
                settings.DiscoveryBroadcast = broadcastCheckBox.Checked;

                settings.ICMPDiscovery = icmpCheckBox.Checked;
                settings.ICMPDiscoveryTimeout = (int)icmpTimeoutNumericUpDown.Value;
                settings.TCPDiscovery = cmTcpCheckBox.Checked;
                settings.AgentRpcTimeoutSeconds = (int)rpcTimeoutNumericUpDown.Value;

                settings.WOLPort = (int)wolPortNumericUpDown.Value;

                settings.BootServerEnabled = enableBootServerCheckBox.Checked;

                settings.TFTPHost = tftpHostTextBox.Text.Trim();
                settings.TFTPServerEnabled = enableTftpCheckBox.Checked;
                settings.TFTPRootPath = tftpRootTextBox.Text.Trim();
                settings.TFTPTimeoutSeconds = (int)tftpTimeoutNumericUpDown.Value;
                settings.TFTPMtu = tftpMtuTextBox.Value;
                settings.TFTPAllowWrite = tftpAllowWriteCheckBox.Checked;
                settings.TFTPAllowOverwrite = tftpAllowOverwriteCheckBox.Checked;

                // Saving happens before the prompts below, so the restart offered at the end runs
                // after the new values are stored.
                var result = settings.Save();

                // The DNS record step only runs when the selected adapter reports at least one DNS
                // server.
                if(settings.SelectedNetAdapter.DnsServers != null && settings.SelectedNetAdapter.DnsServers.Count > 0)
                {
                    var isDifferentServer = false;
                    // There are three outcomes. A record that points to another server is deleted
                    // and re-added, but only if the user agrees. A record that points to this
                    // server is left untouched. When no record exists, the user is offered one.
                    if(settings.SelectedNetAdapter.DnsSrvRecordExists("_tzmgr_discovery._udp", out isDifferentServer))
                    {
                        if(isDifferentServer && DialogResult.Yes == MessageBox.Show(this, 
                            "An existing Microsoft DNS Service record exists for the telveNia Manager, but it points to a different server.\r\n\r\n" +
                            "Do you wish to allow telveNia Manager to update the service record to point to this server instead?",
                            "telveNia Manager DNS Service Record",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1))
                        {
                            settings.SelectedNetAdapter.DeleteExistingSrvRecords("_tzmgr_discovery._udp");
                            settings.SelectedNetAdapter.AddDnsSrvRecord("_tzmgr_discovery._udp", 0, 100, 52500);
                        }
                    }
                    else if(DialogResult.Yes == MessageBox.Show(this,
                            "A Microsoft DNS Service record can be added to point to this telveNia Manager server " +
                            "facilitating discovery by allowing new clients to automatically locate and register with this manager server.\r\n\r\n" +
                            "Do you wish to allow telveNia Manager to create this service record?",
                            "telveNia Manager DNS Service Record",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                    {
                        settings.SelectedNetAdapter.AddDnsSrvRecord("_tzmgr_discovery._udp", 0, 100, 52500);
                    }
                }

                // The firewall dialog receives the settings that were just saved.
                if (MgrFirewallHelper.Instance.NeedToUpdateFirewall())
                {
                    FirewallUpdateDialog.DoFirewallUpdate(settings);
                }

                // The restart is offered only when the service is installed and running, and it
                // needs the user's consent.
                if (IsServiceRunning() && DialogResult.Yes == MessageBox.Show(this, 
                    "The telveNia Manager service will need to be restarted in order for the new settings to take effect.\r\n\r\n" +
                    "Do you wish to restart the manager service now?", "Restart telveNia Manager Service",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                {
                    RestartService();
                }

                return result;
            } 
            catch (Exception ex)
            {
                Log.LogError("Error applying settings. ({0})", ex);
                return false;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Errors anywhere in loading are logged by the catch below. Every assignment after the
        /// failing line is then skipped, and those controls keep their designer defaults.
        /// </summary>
        private void SettingDialog_Load(object sender, EventArgs e)
        {
            settings = MgrSettings.Instance;

            try
            {
                using(var g = CreateGraphics())
                {
                    // The drop-down is widened to the widest adapter display string plus 5 pixels.
                    // An empty adapter list makes Max throw, which ends the load through the
                    // catch.
                    adapterComboBox.DropDownWidth = settings.NetAdapters
                        .Select(a => g.MeasureString(a.DisplayString, adapterComboBox.Font).ToSize())
                        .Max(s => s.Width + 5);
                }

                adapterComboBox.DataSource = settings.NetAdapters;
                adapterComboBox.DisplayMember = "DisplayString";
                adapterComboBox.ValueMember = "Id";
                // The combo box selects by Id through ValueMember, so the adapter objects don't
                // need to be the same instances.
                adapterComboBox.SelectedValue = settings.SelectedNetAdapter.Id;
                remotingPortTextBox.SetIntegerValue(settings.RemotingPort);

                wsRelayTextBox.Text = settings.WsRelayCode.ToString();
                exportWsRelayCodeButton.Enabled = !wsRelayTextBox.Text.IsEmpty();

                autoDiscoveryCheckBox.Checked = settings.AutoDiscovery;
                dscvIntervalNumericUpDown.Value = settings.DiscoveryIntervalSeconds;
                dscvTimeoutNumericUpDown.Value = settings.DiscoveryTimeoutSeconds;
                // Called directly because assigning Checked to its current value raises no
                // CheckedChanged. Without this call the interval controls could keep a stale
                // enabled state.
                autoDiscoveryCheckBox_CheckedChanged(null, null);

                broadcastCheckBox.Checked = settings.DiscoveryBroadcast;
                icmpCheckBox.Checked = settings.ICMPDiscovery;
                icmpTimeoutNumericUpDown.Value = settings.ICMPDiscoveryTimeout;
                cmTcpCheckBox.Checked = settings.TCPDiscovery;
                rpcTimeoutNumericUpDown.Value = settings.AgentRpcTimeoutSeconds;

                wolPortNumericUpDown.Value = settings.WOLPort;

                enableBootServerCheckBox.Checked = settings.BootServerEnabled;
                // This handler forces enableTftpCheckBox.Checked to match the boot server
                // checkbox. That is why the saved TFTP state has to be assigned after this call;
                // assigning it earlier would overwrite it.
                enableBootServerCheckBox_CheckedChanged(null, null);

                tftpHostTextBox.Text = settings.TFTPHost;
                enableTftpCheckBox.Checked = settings.TFTPServerEnabled;
                // When the boot server is off, this can still turn the TFTP controls on if the
                // saved TFTP value is true, because this handler only looks at
                // enableTftpCheckBox.Checked.
                enableTftpCheckBox_CheckedChanged(null, null);

                toolTip.SetToolTip(tftpRootTextBox, $"The local file path where TFTP files are stored.\r\nDefault: '{settings.InstallationPath}\\tftp'");
                tftpRootTextBox.Text = settings.TFTPRootPath;
                tftpTimeoutNumericUpDown.Value = settings.TFTPTimeoutSeconds;
                // An MTU below the minimum, for example 0, is shown as an empty box, which the
                // dialog treats as the system default.
                if (settings.TFTPMtu < MgrSettings.MINIMUM_MTU)
                {
                    tftpMtuTextBox.Text = "";
                }
                else
                {
                    tftpMtuTextBox.SetIntegerValue(settings.TFTPMtu);
                }

                tftpAllowWriteCheckBox.Checked = settings.TFTPAllowWrite;
                // This must run before the overwrite value is assigned, because the handler clears
                // the overwrite checkbox whenever upload is off.
                tftpAllowWriteCheckBox_CheckedChanged(null, null);
                tftpAllowOverwriteCheckBox.Checked = settings.TFTPAllowOverwrite;


                loggingLevelComboBox.DataSource = EnumHelper.GetBindingList<Level>();
                loggingLevelComboBox.DisplayMember = "Display";
                loggingLevelComboBox.ValueMember = "Value";
                // The logging level is data-bound with OnPropertyChanged, so each new selection is
                // written to settings immediately and not in ApplySettings.
                loggingLevelComboBox.DataBindings.Add("SelectedValue", settings, "LoggingLevel", true, DataSourceUpdateMode.OnPropertyChanged);

                // Sets the initial dialog size for whichever tab is selected.
                tab_SelectedIndexChanged(null, null);

            } 
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // A failed validation or save returns early, so the dialog stays open and keeps the
            // user's input.
            if (!ApplySettings())
            {
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
        
        private void tab_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The Advanced tab needs the taller MaximumSize (528 pixels high). The other tabs use
            // MinimumSize (480 pixels).
            if (tab.SelectedTab == tabAdvanced)
            {
                Size = MaximumSize;
                tabAdvanced.Invalidate();
            }
            else
            {
                Size = MinimumSize;
            }
        }

        private void autoDiscoveryCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The chained assignment gives the label, the spin box and the unit label the
            // checkbox's state in a single statement.
            discoveryIntervalLabel.Enabled = dscvIntervalNumericUpDown.Enabled = intervalSecondsLabel.Enabled = autoDiscoveryCheckBox.Checked;
        }

        private void enableBootServerCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Setting enableTftpCheckBox.Checked here raises its own CheckedChanged whenever the
            // value changes, which cascades into the TFTP field states.
            enableTftpCheckBox.Checked = enableTftpCheckBox.Enabled = tftpHostTextBox.Enabled = tftpHostLabel.Enabled =
                enableBootServerCheckBox.Checked;
        }

        private void enableTftpCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (enableTftpCheckBox.Checked)
            {
                // An empty host box is filled with "localhost". A non-empty box is reset to the
                // saved settings.TFTPHost value, so any unsaved text in it is replaced.
                tftpHostTextBox.Text = tftpHostTextBox.Text.IsEmpty() ? "localhost" : settings.TFTPHost;
            }
            // Every TFTP detail control follows the TFTP checkbox. The overwrite checkbox is then
            // further limited by tftpAllowWriteCheckBox_CheckedChanged.
            tftpRootLabel.Enabled = tftpRootTextBox.Enabled = tftpRootBrowseButton.Enabled =
                tftpTimeoutLabel.Enabled = tftpTimeoutNumericUpDown.Enabled = tftpSecondsLabel.Enabled =
                tftpMtuLabel.Enabled = tftpMtuTextBox.Enabled = mtuDefaultLabel.Enabled =
                tftpAllowWriteCheckBox.Enabled = tftpAllowOverwriteCheckBox.Enabled = enableTftpCheckBox.Checked;
        }

        private void tftpRootBrowseButton_Click(object sender, EventArgs e)
        {
            var path = tftpRootTextBox.Text.Trim();

            tftpFolderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
            tftpFolderBrowserDialog.ShowNewFolderButton = true;
            // Starts the browser at the path currently typed in the box. If the user cancels, the
            // text box stays unchanged.
            tftpFolderBrowserDialog.SelectedPath = path;

            if(DialogResult.OK == tftpFolderBrowserDialog.ShowDialog())
            {
                tftpRootTextBox.Text = tftpFolderBrowserDialog.SelectedPath;
            }
        }

        private void tftpAllowWriteCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Overwrite only makes sense when uploads are allowed. Turning uploads off also
            // unchecks overwrite, so a hidden "true" value is never saved.
            tftpAllowOverwriteCheckBox.Enabled = tftpAllowWriteCheckBox.Checked;
            if(!tftpAllowWriteCheckBox.Checked)
            {
                tftpAllowOverwriteCheckBox.Checked = false;
            }
        }
        #endregion

        #region Private Service Helpers
        /// <summary>
        /// Determines whether the manager service is installed and running.
        /// </summary>
        private bool IsServiceRunning()
        {
            using (var sc = new ServiceControllerEx(Resources.MGR_SERVICE_NAME))
            {
                // A service that is not installed counts as not running, so no restart is offered.
                return (sc.IsInstalled && sc.Status == ServiceControllerStatus.Running);
            }
        }

        private void RestartService()
        {
            // The state is checked again because the service may have changed since the prompt.
            // The dialog hides first, and the service is started only when StopService reports
            // success.
            if (IsServiceRunning())
            {
                Hide();
                if (MgrCtrl.StopService(false))
                {
                    MgrCtrl.StartService();
                }
            }
        }

        /// <summary>
        /// Reads the relay code from the registry at export time rather than from wsRelayTextBox.
        /// Nothing is written, and no message appears, when the key or the value is absent or
        /// empty.
        /// </summary>
        private void exportWsRelayCodeButton_Click(object sender, EventArgs e)
        {
            Stream myStream = null;
            var sd = new SaveFileDialog()
            {
                Title = "telveNia Secure Connector Code Export",
                InitialDirectory = ShareSettings.Instance.ShareUncPath,
                CheckPathExists = true,
                DefaultExt = ".reg",
                Filter = "Registry Export (*.reg)|*.reg|All Files (*.*)|*.*",
                FilterIndex = 0,
                FileName = "WsRelayCode.reg"
            };

            try
            {
                if (sd.ShowDialog() == DialogResult.OK)
                {
                    // The 64-bit registry view is opened read-only, so the key is found regardless
                    // of the bitness of this process.
                    using(var reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(
                        "SOFTWARE\\telveNia\\MgrWsRelay\\Current Version", false))
                    {
                        if(reg != null)
                        {
                            var WsRelayCode = reg.GetValue("WsRelayCode", "") as string;

                            if(!WsRelayCode.IsEmpty())
                            {
                                // OpenFile creates or overwrites the file chosen in the dialog.
                                // The lines follow the .reg text format: a version header, a
                                // bracketed key path, then a name="value" pair.
                                using (TextWriter tw = new StreamWriter(sd.OpenFile()))
                                {
                                    tw.WriteLine("Windows Registry Editor Version 5.00");
                                    tw.WriteLine();
                                    // RegistryKey.Name includes the hive prefix, so the exported
                                    // key path begins with HKEY_LOCAL_MACHINE.
                                    tw.WriteLine("[{0}]", reg.Name);
                                    tw.WriteLine("\"WsRelayCode\"=\"{0}\"", WsRelayCode);
                                    tw.WriteLine();
                                }
                                MessageBox.Show(this, $"The Secure Connector authorization code has been successfully exported to the file, \"{sd.FileName}\"", 
                                    "Export Succeeded");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Dialog, registry and file errors all end here and are reported to the user
                // instead of being thrown.
                MessageBox.Show(this, $"An error occurred while exporting Secure Connector authorization code. ({ex.Message})", "Export Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (myStream != null)
                {
                    myStream.Close();
                    myStream = null;
                }
                // The save dialog is disposed on every path, including after an exception.
                sd?.Dispose();
            }
        }
        #endregion
    }
}
