/*
 * A settings dialog edits console connection and refresh settings and, when connected to the
 * server, manages the discovery IP ranges kept there. The General tab values are loaded from
 * ConsoleSettings and the application settings in SettingsForm_Load. Each edit calls HasChanged,
 * which compares them with the stored values and enables Apply. ApplySettings validates and writes
 * them back, and OK, Apply and Reload all route through it. IP range actions call the shared
 * RemotingClient in rem, often from ProgressDialogBox workers. UpdateIpRangeListView then reloads
 * rangeList and the list view from the server and recomputes which toolbar buttons are enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using FileInfo = System.IO.FileInfo;
using Color = System.Drawing.Color;
using MessageBox = System.Windows.Forms.MessageBox;
using Settings = Brimelio.Manager.Settings;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;
using DataGridViewRow = System.Windows.Forms.DataGridViewRow;
using Image = System.Drawing.Image;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using StreamWriter = System.IO.StreamWriter;
using TimeSpan = System.TimeSpan;

// ReSharper disable LocalizableElement

namespace Brimelio.Manager.Console
{
    public partial class SettingsForm : Form
    {
        #region Properties

        /// <summary>
        /// Read by the caller after the form closes; set by HasChanged when any stored value
        /// differs from the fields.
        /// </summary>
        public bool SettingsChanged { get; private set; }
        /// <summary>
        /// Set when the host, port, interval or config-view choice differs from storage, or when
        /// Reload Console is pressed, so the caller can reconnect and rebuild the console.
        /// </summary>
        public bool ReloadConsole { get; private set; }
        /// <summary>
        /// Set only by scanButton_Click just before the form closes.
        /// </summary>
        public bool ScanNow { get; private set; }

        /// <summary>
        /// Applied in SettingsForm_Load, so it must be set before the form is shown. True shows
        /// Reload Console and the scan buttons and hides the form icon.
        /// </summary>
        public bool RunAsDialog { get; set; }
        /// <summary>
        /// When true, Load never touches RemotingClient and removes the Discovery tab, so rem stays
        /// null.
        /// </summary>
        public bool DontConnectToServer { get; set; }

        /// <summary>
        /// Assigned from RemotingClient.Instance in Load; every IP range call (enable, insert,
        /// update, delete, scan, list) goes through it.
        /// </summary>
        private RemotingClient rem;
        #endregion

        private OLVListItem rightClickedItem;

        public static string GetSubnetMask(string ipaddress)
        {
            var firstOctet = GetFirtsOctet(ipaddress);
            if (firstOctet >= 000 && firstOctet <= 127)
            {
                //A class
                return "255.0.0.0";
            }
            else if (firstOctet >= 128 && firstOctet <= 191)
            {
                //B class
                return "255.255.0.0";
            }
            else if (firstOctet >= 192 && firstOctet <= 223)
            {
                //C class
                return "255.255.255.0";
            }
            return "0.0.0.0";
        }

        /// <summary>
        /// Returns the first byte of the parsed address, or 0 when parsing fails, so callers cannot
        /// tell "0.x.x.x" from invalid input.
        /// </summary>
        public static uint GetFirtsOctet(string ipAddress)
        {
            if(IPAddress.TryParse(ipAddress, out var parsedAddress))
            {
                return parsedAddress.GetAddressBytes()[0];
            }

            return 0;
        }
		
        /// <summary>
        /// Holds the last list fetched from the server by UpdateIpRangeListView; Enable all and
        /// Disable all iterate this list rather than the list view's objects.
        /// </summary>
        private List<IpRange> rangeList = new List<IpRange>();

        /// <summary>
        /// InitListView needs the designer-created columns, so InitializeComponent must run first.
        /// </summary>
        public SettingsForm(bool runAsDialog = true)
        {
            InitializeComponent();
            InitListView();

            RunAsDialog = runAsDialog;
        }

        /// <summary>
        /// Overrides the designer's LabelEdit so edits go only through the cell-edit events, and
        /// sets the sort and check-box behaviour.
        /// </summary>
        private void InitListView()
        {
            ipRangeObjectListView.LabelEdit = false;

            // SORT:
            ipRangeObjectListView.PrimarySortColumn = startOlvColumn;

            // The check-box column sorts on the Enabled aspect with Start ascending as
            // tie-breaker. The three address columns use IpAddressColumnComparer, which receives
            // the previous sort column and order as its secondary key.
            ipRangeObjectListView.CustomSorter = (column, order) =>
            {
                if (column == checkedOlvColumn)
                {
                    ipRangeObjectListView.ListViewItemSorter = new ColumnComparer(new OLVColumn("Enabled", "Enabled"), order, startOlvColumn, SortOrder.Ascending);
                }
                else if (column == startOlvColumn || column == endOlvColumn || column == maskOlvColumn)
                {
                    ipRangeObjectListView.ListViewItemSorter = new IpAddressColumnComparer(column, order, ipRangeObjectListView.LastSortColumn, ipRangeObjectListView.LastSortOrder);
                }
            };


            // Toggling a row's check box writes Enabled on the IpRange, pushes it to the server,
            // and returns the resulting state for the list view to draw.
            ipRangeObjectListView.CheckStatePutter = (rowItem, checkState) =>
            {
                var range = rowItem as IpRange;

                range.Enabled = (checkState == CheckState.Checked);
                rem.IPRange_Enable(range, range.Enabled);

                if (!range.Enabled) return CheckState.Unchecked;
                else return CheckState.Checked;
            };
        }

        /// <summary>
        /// Recomputes SettingsChanged from scratch on each call and mirrors it onto the Apply
        /// button. Any exception makes it report no change.
        /// </summary>
        private bool HasChanged()
        {
            try
            {
                var host = hostComboBox.Text.Trim();

                // Host comparison ignores case, so "LocalHost" against a stored "localhost" counts
                // as unchanged.
                SettingsChanged = !host.EqualsIgnoreCase(ConsoleSettings.Instance.Host);

                // Side effect: the typed host is added to the front of the drop-down history, so
                // ApplySettings later saves it with the history.
                if (!hostComboBox.Items.Contains(host))
                {
                    hostComboBox.Items.Insert(0, host);
                }

                // Compared as text, so "011132" differs from a stored 11132 even though both parse
                // to the same port.
                SettingsChanged |= (portTextBox.Text.Trim().CompareTo(ConsoleSettings.Instance.Port.ToString()) != 0);
                // RefreshInterval is stored in milliseconds; 120000 ms becomes 120 seconds for
                // comparison with the spinner.
                SettingsChanged |= (intervalNumericUpDown.Value != (decimal)TimeSpan.FromMilliseconds(ConsoleSettings.Instance.RefreshInterval).TotalSeconds);
                SettingsChanged |= (showConfigViewCheckBox.Checked != ConsoleSettings.Instance.ShowConfigView);

                // Only the checks above request a console reload; the warnings option below counts
                // as a change but does not.
                if (SettingsChanged)
                    ReloadConsole = true;

                // The check box mirrors whether both prompts are currently shown, so any
                // difference from that pair counts as a change.
                SettingsChanged |= (showAllWarningsCheckBox.Checked != (Manager.Console.Properties.Settings.Default.ShowReregisterPrompt && Manager.Console.Properties.Settings.Default.ShowTemplateInfoMessage));
                    
                applyButton.Enabled = SettingsChanged;


                return SettingsChanged;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks host first, then port. On the first empty field it warns, focuses that field and
        /// returns false; any exception also returns false.
        /// </summary>
        private bool ValidateFields()
        {
            try
            {
                if (hostComboBox.Text.IsEmpty())
                {
                    MessageBox.Show(
                        "Please enter the address of the manager into the appropriate fields.", "No Host Specified", 
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    hostComboBox.SelectAll();
                    hostComboBox.Focus();

                    return false;
                }

                if (portTextBox.Text.IsEmpty())
                {
                    MessageBox.Show(
                        "Please enter the port number into the appropriate fields.", "No Port Specified",
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    portTextBox.SelectAll();
                    portTextBox.Focus();

                    return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Validation runs first so an empty field blocks saving even when nothing else changed.
        /// HasChanged then refreshes the history, and returns true with nothing written when no
        /// value differs.
        /// </summary>
        private bool ApplySettings()
        {
            if (!ValidateFields()) return false;
            if (!HasChanged()) return true;

            try
            {
                Settings.ConsoleSettings.Instance.Host = hostComboBox.Text.Trim();

                // Copies the whole drop-down, including the host HasChanged may just have
                // inserted, into the saved history.
                if (hostComboBox.Items.Count > 0)
                {
                    var temp = new string[hostComboBox.Items.Count];
                    hostComboBox.Items.CopyTo(temp, 0);

                    Settings.ConsoleSettings.Instance.History = temp;
                }

                // int.Parse throws on non-numeric text; the catch below turns that into false,
                // which keeps okButton_Click from closing.
                Settings.ConsoleSettings.Instance.Port = int.Parse(portTextBox.Text.Trim());
                // Converts seconds back to milliseconds for storage, e.g. 90 becomes 90000.
                Settings.ConsoleSettings.Instance.RefreshInterval = (int)TimeSpan.FromSeconds((double)intervalNumericUpDown.Value).TotalMilliseconds;
                Settings.ConsoleSettings.Instance.ShowConfigView = showConfigViewCheckBox.Checked;
                Settings.ConsoleSettings.Instance.Save();

                // Only re-enables the two prompts; leaving the box unchecked does not hide them.
                if (showAllWarningsCheckBox.Checked == true)
                {
                    Manager.Console.Properties.Settings.Default.ShowReregisterPrompt = true;
                    Manager.Console.Properties.Settings.Default.ShowTemplateInfoMessage = true;
                    Manager.Console.Properties.Settings.Default.Save();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Marshals to the UI thread first because it is also called from ProgressDialogBox workers
        /// in Enable all and Disable all.
        /// </summary>
        private void UpdateIpRangeListView()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() =>
                    UpdateIpRangeListView()
                ));

                return;
            }

            // Replaces rangeList with the server's list. On null the list view keeps its previous
            // objects, and only the button states below are recomputed.
            if ((rangeList = rem.IPRange_GetList()) != null) 
            {
                ipRangeObjectListView.BeginUpdate();

                ipRangeObjectListView.SetObjects(rangeList, true);
                // Sort applies the CustomSorter from InitListView with the current primary column.
                ipRangeObjectListView.Sort();

                ipRangeObjectListView.EndUpdate();
            }

            // Export and Scan all depend only on having rows; the later assignment on the next
            // lines overrides scanAllToolStripButton.
            exportToolStripButton.Enabled = scanAllToolStripButton.Enabled = ipRangeObjectListView.Items.Count > 0;
            enableAllToolStripButton.Enabled = (ipRangeObjectListView.Items.Count > 0) && ((ipRangeObjectListView.Objects.Cast<IpRange>().Any(r => !r.Enabled))); // object list contains at least one disabled item
            // Scan all and Disable all end up enabled only when at least one range is enabled.
            disableAllToolStripButton.Enabled = scanAllToolStripButton.Enabled = (ipRangeObjectListView.Items.Count > 0) && ((ipRangeObjectListView.Objects.Cast<IpRange>().Any(r => r.Enabled))); // object list contains at least one enabled item
        }

        /// <summary>
        /// A non-blank type string produces "Please enter a valid &lt;type&gt;."; a blank one gives
        /// the generic IP address message.
        /// </summary>
        private void HandleInvalidIp(string typeString = "")
        {
            if (!String.IsNullOrWhiteSpace(typeString))
            {
                MessageBox.Show(
                    "Please enter a valid " + typeString + ".",
                    "Invalid Value",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
            }
            else
            {
                MessageBox.Show(
                    "Please enter a valid IP address.",
                    "IP Address not valid",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
            }
        }

        #region Event Handlers

        /// <summary>
        /// Fills the General fields from storage, decides whether the Discovery tab is shown, and
        /// resets the add-range fields. The wait cursor is restored in finally even if loading
        /// throws.
        /// </summary>
        private void SettingsForm_Load(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                ShowIcon = !RunAsDialog;
                reloadButton.Visible = RunAsDialog;

                scanSelectedToolStripButton.Visible = scanAllToolStripButton.Visible = RunAsDialog;

                hostComboBox.Text = ConsoleSettings.Instance.Host;
                hostComboBox.Items.AddRange(ConsoleSettings.Instance.History);

                portTextBox.Text = ConsoleSettings.Instance.Port.ToString();
                // Assigning Value can raise ValueChanged and the other change events, which call
                // HasChanged; Apply is disabled afterwards to cancel that.
                intervalNumericUpDown.Value = (decimal)TimeSpan.FromMilliseconds(ConsoleSettings.Instance.RefreshInterval).TotalSeconds;
                showConfigViewCheckBox.Checked = ConsoleSettings.Instance.ShowConfigView;
                showAllWarningsCheckBox.Checked = (Manager.Console.Properties.Settings.Default.ShowReregisterPrompt && Manager.Console.Properties.Settings.Default.ShowTemplateInfoMessage);
                // When both prompts are already shown there is nothing to re-enable, so the box is
                // locked.
                showAllWarningsCheckBox.Enabled = !showAllWarningsCheckBox.Checked;

                applyButton.Enabled = false;

                if (DontConnectToServer)
                {
                    if (settingsTabControl.TabPages.Contains(discoveryTabPage))
                        settingsTabControl.TabPages.Remove(discoveryTabPage);
                }
                else
                {
                    rem = RemotingClient.Instance;

                    // Insert the page only if connected to server.
                    if (rem != null && rem.Running && rem.HasPrivilege(Privilege.ManageDiscoverySettings))
                    {
                        if (!settingsTabControl.TabPages.Contains(discoveryTabPage))
                        {
                            // Index 1 places Discovery between General and Advanced, matching the
                            // designer order.
                            settingsTabControl.TabPages.Insert(1, discoveryTabPage);
                        }
                    }
                    else
                    {
                        if (settingsTabControl.TabPages.Contains(discoveryTabPage))
                            settingsTabControl.TabPages.Remove(discoveryTabPage);
                    }
                }

                // Clear on intialization
                startRangeTextBox.Clear();
                endRangeTextBox.Clear();
                netMaskTextBox.Clear();

                // Called with nulls to set the edit, delete and scan-selected buttons for the
                // initial empty selection.
                ipRangeObjectListView_SelectedIndexChanged(null, null);
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The range list is fetched from the server only when the Discovery tab is selected, not
        /// on load.
        /// </summary>
        private void settingsTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (settingsTabControl.SelectedTab == discoveryTabPage)
                UpdateIpRangeListView();
        }

        /// <summary>
        /// Host edits are re-evaluated only on Enter, not on every keystroke.
        /// </summary>
        private void hostComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                HasChanged();
        }

        private void portTextBox_TextChanged(object sender, EventArgs e)
        {
            HasChanged();            
        }

        private void intervalNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            HasChanged();
        }

        private void showConfigViewCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            HasChanged();
        }

        private void startRangeTextBox_TextChanged(object sender, EventArgs e)
        {
            var splits = startRangeTextBox.Text.Split('.');

            var tempEndRange = "";

            saveButton.Enabled = splits.All(s => !s.IsEmpty());

            // COPY EACH OCTET:
            for (int i = 0; i < splits.Length; i++)
            {
                if (i > 0) tempEndRange += ".";

                // An empty octet leaves only its separator, so "192..1.10" yields "192..1.254".
                if (String.IsNullOrWhiteSpace(splits[i]))
                {
                    tempEndRange = tempEndRange ?? "";
                    continue;
                }

                if (i == (splits.Length - 1))
                {
                    // 255.255.255.0 subnet mask means default end range is never .255; default to .254
                    tempEndRange += "254";
                    continue;
                }
                else
                {
                    tempEndRange += splits[i];
                }
            }

            // SET END RANGE
            endRangeTextBox.Text = tempEndRange;
        }

        /// <summary>
        /// Clears the form's accept button while an IP field has focus, so Enter reaches
        /// IPAddressControl_KeyDown instead of pressing OK.
        /// </summary>
        private void IPAddressControl_Enter(object sender, EventArgs e)
        {
            AcceptButton = null;
        }

        /// <summary>
        /// Restores OK as the accept button once focus leaves the IP fields.
        /// </summary>
        private void IPAddressControl_Leave(object sender, EventArgs e)
        {
            AcceptButton = okButton;
        }

        /// <summary>
        /// Enter in any of the three address fields acts like the Save button.
        /// </summary>
        private void IPAddressControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                saveButton_Click(null, null);
        }

        private void ipRangeObjectListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            editToolStripButton.Enabled = deleteToolStripButton.Enabled = scanSelectedToolStripButton.Enabled = (ipRangeObjectListView.SelectedItems.Count > 0);
        }

        /// <summary>
        /// Only Export is refreshed here; the enable, disable and scan buttons are updated in
        /// UpdateIpRangeListView and ItemChecked.
        /// </summary>
        private void ipRangeObjectListView_ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            exportToolStripButton.Enabled = ipRangeObjectListView.Items.Count > 0;
        }

        private void ipRangeObjectListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            enableAllToolStripButton.Enabled = (ipRangeObjectListView.Items.Count > 0) && ((ipRangeObjectListView.Objects.Cast<IpRange>().Any(r => !r.Enabled))); // object list contains at least one disabled item
            disableAllToolStripButton.Enabled = scanAllToolStripButton.Enabled = (ipRangeObjectListView.Items.Count > 0) && ((ipRangeObjectListView.Objects.Cast<IpRange>().Any(r => r.Enabled))); // object list contains at least one enabled item
        }

        private void ipRangeObjectListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                deleteToolStripButton_Click(sender, null);
            }
        }

        /// <summary>
        /// Menu items are enabled when the menu opens, using the same rules as the toolbar.
        /// </summary>
        private void ipRangeContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            exportToolStripMenuItem.Enabled = ipRangeObjectListView.Items.Count > 0;

            editToolStripMenuItem.Enabled = deleteToolStripMenuItem.Enabled = scanSelectedToolStripMenuItem.Enabled = (ipRangeObjectListView.SelectedObjects.Count > 0);
            enableAllToolStripMenuItem.Enabled = (ipRangeObjectListView.Items.Count > 0) && ((ipRangeObjectListView.Objects.Cast<IpRange>().Any(r => !r.Enabled))); // object list contains at least one disabled item
            disableAllToolStripMenuItem.Enabled = scanAllToolStripMenuItem.Enabled = (ipRangeObjectListView.Items.Count > 0) && ((ipRangeObjectListView.Objects.Cast<IpRange>().Any(r => r.Enabled))); // object list contains at least one enabled item
        }

        /// <summary>
        /// Sends the server both the unchanged range and an edited copy. The row object is changed
        /// only after IPRange_Update returns. If it throws, the message is shown and the edit is
        /// cancelled, so the row keeps its old value.
        /// </summary>
        private void ipRangeObjectListView_CellEditFinishing(object sender, CellEditEventArgs e)
        {
            try
            {
                if (!e.Cancel && e.Value != null && !e.Value.Equals(e.NewValue))
                {
                    var original = e.RowObject as IpRange;

                    var newRange = new IpRange(original.Start, original.End, original.SubnetMask, original.Enabled);

                    // Assign the new value from the editor to whichever property the column is named after.
                    e.Column.PutValue(newRange, e.NewValue);

                    rem.IPRange_Update(original, newRange);

                    e.Column.PutValue(e.RowObject, e.NewValue);
                    ipRangeObjectListView.RefreshObject(e.RowObject);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Invalid IP Address", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Rejects blank or unparsable text before CellEditFinishing runs; every editable column
        /// holds an address, so one check covers Start, End and Subnet Mask.
        /// </summary>
        private void ipRangeObjectListView_CellEditValidating(object sender, CellEditEventArgs e)
        {
            IPAddress parsedStartAddress = null;

            if (String.IsNullOrWhiteSpace(e.NewValue as string) || !IPAddress.TryParse(e.NewValue as string, out parsedStartAddress)) // process if string was not entered or failed to parse
            {
                MessageBox.Show(this, "Please enter a valid IP address.", "Invalid IP Address", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                e.Cancel = true;
            }
        }

        /// <summary>
        /// Column index 1 is Start in the designer's column order; nothing happens unless
        /// rightClickedItem is set.
        /// </summary>
        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (rightClickedItem != null)
                ipRangeObjectListView.StartCellEdit(rightClickedItem, 1);
        }

        /// <summary>
        /// Asks for confirmation and then inserts the ranges on a worker. Each line goes through
        /// IpRange.ParseCsvString, and lines that return null are skipped without stopping the
        /// import.
        /// </summary>
        private void importToolStripButton_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == importFileDialog.ShowDialog(this))
            {
                if (!File.Exists(importFileDialog.FileName))
                {
                    MessageBox.Show(this, "The specified file, '" + importFileDialog.FileName + "' does not exist.",
                        "Invalid Import File", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }

                if (DialogResult.OK == MessageBox.Show(this,
                    "Are you sure you wish to import the IP address ranges from the specified file, \"" + importFileDialog.FileName + "\"?",
                    "Import File", MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                {
                    var progDialog = new ProgressDialogBox("IP Range Import", "Importing IP address ranges...");

                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        var lines = File.ReadAllLines(importFileDialog.FileName);

                        if (lines.Length == 0)
                        {
                            // An empty file sets a false result, which the completion handler
                            // reports as a failed import.
                            workArgs.Result = false;
                            return;
                        }

                        // Progress starts at 2 of lines + 2; for a 10-line file it runs from 2 to
                        // 12 as each line is processed.
                        progDialog.UpdateProgress(2, lines.Length + 2);

                        for (var i = 0; i < lines.Length; i++)
                        {
                            var ipRange = IpRange.ParseCsvString(lines[i]);

                            if (ipRange != null)
                                rem.IPRange_Insert(ipRange);

                            progDialog.Increment();
                        }

                        workArgs.Result = true;
                    };

                    // Runs whether the work failed or not, so the list is reloaded from the server
                    // even after a partial import.
                    progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                    {
                        if (doneArgs.Error != null)
                        {
                            ConsoleLog.LogException(doneArgs.Error, true);

                            MessageBox.Show(string.Format("Error occurred while importing IP ranges from '{0}'.\r\n({1})",
                                importFileDialog.FileName, doneArgs.Error),
                                "IP Range Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else if (!ConfigBool.IsTrue(doneArgs.Result))
                        {
                            MessageBox.Show("Failed to import IP ranges from '" + importFileDialog.FileName + "'.",
                                "IP Range Import Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        // Every time the panel is refreshed, make sure it loads the current concept of
                        // what's on the server.
                        UpdateIpRangeListView();
                    };

                    progDialog.ShowDialog(this);                    
                }
            }
        }

        /// <summary>
        /// Writes one ToCsvString line per object in the list view's Objects collection,
        /// overwriting any existing file.
        /// </summary>
        private void exportToolStripButton_Click(object sender, EventArgs e)
        {
            if (ipRangeObjectListView.Items.Count < 1) return;

            if (DialogResult.OK == exportFileDialog.ShowDialog(this))
            {
                var progDialog = new ProgressDialogBox("IP Range Export", "Exporting IP address ranges...");

                progDialog.DoWork += (workSender, workArgs) =>
                {
                    progDialog.UpdateProgress(0, ipRangeObjectListView.Items.Count + 2);

                    using (TextWriter tw = File.CreateText(exportFileDialog.FileName))
                    {
                        foreach (IpRange range in ipRangeObjectListView.Objects)
                        {
                            tw.WriteLine(range.ToCsvString());

                            progDialog.Increment();
                        }
                    }
                };

                progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                {
                    if (doneArgs.Error != null)
                    {
                        ConsoleLog.LogException(doneArgs.Error, true);

                        MessageBox.Show(string.Format("Error occurred while exporting IP ranges to '{0}'.\r\n({1})",
                            exportFileDialog.FileName, doneArgs.Error),
                            "IP Range Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                };

                progDialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// Shows the add-range overlay and focuses Start IP, so typing there auto-fills End IP.
        /// </summary>
        private void addToolStripButton_Click(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() =>
                {
                    addRangePanel.Visible = true;
                    startRangeTextBox.Focus();
                }));

                return;
            }

            addRangePanel.Visible = true;
            startRangeTextBox.Focus();
        }

        /// <summary>
        /// Opens the Start cell of the first selected row for in-place editing.
        /// </summary>
        private void editToolStripButton_Click(object sender, EventArgs e)
        {
            if (ipRangeObjectListView.SelectedObjects.Count > 0)
            {
                var selectedIndex = ipRangeObjectListView.SelectedItems[0].Index;
                ipRangeObjectListView.StartCellEdit(ipRangeObjectListView.GetItem(selectedIndex), 1);
            }
        }

        /// <summary>
        /// One selected object gets a prompt naming its range. More than one gets a prompt with the
        /// count. Otherwise result stays None and nothing is deleted. Each selected range is then
        /// deleted on the server one by one before the list is reloaded.
        /// </summary>
        private void deleteToolStripButton_Click(object sender, EventArgs e)
        {
            var result = DialogResult.None;

            if (ipRangeObjectListView.SelectedObject != null)
            {
                var ipRange = ipRangeObjectListView.SelectedObject as IpRange;

                result = MessageBox.Show(
                    "Are you certain you wish to delete the IP range '" + ipRange.AddressRange + "'?",
                    "Delete Range",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            }
            else if (ipRangeObjectListView.SelectedObjects.Count > 1)
            {
                result = MessageBox.Show(string.Format("Are you certain you wish to delete these {0} ranges?", ipRangeObjectListView.SelectedObjects.Count),
                    "Delete Ranges",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            }

            if (result == DialogResult.Yes)
            {
                foreach(IpRange range in ipRangeObjectListView.SelectedObjects)
                {
                    rem.IPRange_Delete(range);
                }

                UpdateIpRangeListView();
            }
        }

        /// <summary>
        /// Copies the selection to an array on the UI thread before the worker starts, so the scan
        /// uses the ranges selected at click time.
        /// </summary>
        private void scanSelectedToolStripButton_Click(object sender, EventArgs e)
        {
            if (ipRangeObjectListView.SelectedObjects.Count > 0)
            {
                var p = new ProgressDialogBox(null, ("Scanning selected IP range" + (ipRangeObjectListView.SelectedObjects.Count > 1 ? "s..." : "...")));
                var selectedRanges = ipRangeObjectListView.SelectedObjects.OfType<IpRange>().ToArray();
                p.DoWork += (workSender, workArgs) =>
                {
                    rem.IPRange_Scan(selectedRanges);
                };

                p.ShowDialog(null);
            }
        }

        private void scanAllToolStripButton_Click(object sender, EventArgs e)
        {
            if (ipRangeObjectListView.Items.Count > 0)
            {
                // This query is deferred; it is evaluated at Count() and again by ToArray() inside
                // the worker.
                var enabledRanges = ipRangeObjectListView.Objects.Cast<IpRange>().Where(r => r.Enabled);

                if (enabledRanges != null && enabledRanges.Count() > 0)
                {
                    var p = new ProgressDialogBox("Scanning all enabled IP ranges...");
                    p.DoWork += (workSender, workArgs) =>
                    {
                        rem.IPRange_Scan(enabledRanges.ToArray());
                    };

                    p.ShowDialog(null);
                }
            }
        }

        /// <summary>
        /// Works on rangeList, the last list fetched from the server, then reloads the view;
        /// UpdateIpRangeListView invokes onto the UI thread from the worker.
        /// </summary>
        private void enableAllToolStripButton_Click(object sender, EventArgs e)
        {
            if (ipRangeObjectListView.Items.Count > 0)
            {
                var p = new ProgressDialogBox("Enabling all IP ranges...");
                p.DoWork += (workSender, workArgs) =>
                {
                    Thread.Sleep(1000);

                    foreach (IpRange range in rangeList)
                    {
                        rem.IPRange_Enable(range, true);
                    }

                    UpdateIpRangeListView();
                };

                p.ShowDialog(null);
            }
        }

        /// <summary>
        /// Mirror of Enable all with false; it also works on rangeList and reloads through Invoke.
        /// </summary>
        private void disableAllToolStripButton_Click(object sender, EventArgs e)
        {
            if (ipRangeObjectListView.Items.Count > 0)
            {
                var p = new ProgressDialogBox("Disabling all IP ranges...");
                p.DoWork += (workSender, workArgs) =>
                {
                    Thread.Sleep(1000);

                    foreach (IpRange range in rangeList)
                    {
                        rem.IPRange_Enable(range, false);
                    }

                    UpdateIpRangeListView();
                };

                p.ShowDialog(null);
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            IPAddress result = null;

            if (!IPAddress.TryParse(startRangeTextBox.Text, out result) || result.Equals(IPAddress.Any))
            {
                HandleInvalidIp("");
                startRangeTextBox.Select();
                return;
            }

            if (!IPAddress.TryParse(endRangeTextBox.Text, out result) || result.Equals(IPAddress.Any))
            {
                HandleInvalidIp("");
                endRangeTextBox.Select();
                return;
            }

            if (!IPAddress.TryParse(netMaskTextBox.Text, out result) || result.Equals(IPAddress.Any))
            {
                HandleInvalidIp("subnet mask");
                netMaskTextBox.Select();
                return;
            }

            var p = new ProgressDialogBox("Adding IP address range...");
            p.DoWork += (workSender, workArgs) =>
            {
                Thread.Sleep(1000);

                // Parsing and re-formatting stores the addresses in IPAddress's canonical text
                // form; new ranges are always inserted enabled.
                rem.IPRange_Insert(new IpRange(IPAddress.Parse(startRangeTextBox.Text).ToString(),
                    IPAddress.Parse(endRangeTextBox.Text).ToString(),
                    IPAddress.Parse(netMaskTextBox.Text).ToString(), true));
            };

            // ShowDialog is modal, so the fields are cleared and the panel hidden only after the
            // progress dialog closes.
            p.ShowDialog(null);

            // Clear on intialization
            startRangeTextBox.Clear();
            endRangeTextBox.Clear();
            netMaskTextBox.Clear();
            saveButton.Select();

            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() =>
                {
                    addRangePanel.Visible = false;
                }));
            }
            else
            {
                addRangePanel.Visible = false;
            }

            UpdateIpRangeListView();
        }

        /// <summary>
        /// Discards the typed range and hides the overlay without contacting the server.
        /// </summary>
        private void addCancelButton_Click(object sender, EventArgs e)
        {
            // Clear on intialization
            startRangeTextBox.Clear();
            endRangeTextBox.Clear();
            netMaskTextBox.Clear();

            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() =>
                {
                    addRangePanel.Visible = false;
                }));

                return;
            }

            addRangePanel.Visible = false;
        }

        private void scanButton_Click(object sender, EventArgs e)
        {
            ScanNow = true;

            this.Close();
        }

        /// <summary>
        /// Reload always sets ReloadConsole and closes with OK. Changed settings are applied first,
        /// but a failed apply does not stop the close.
        /// </summary>
        private void reloadButton_Click(object sender, EventArgs e)
        {
            ReloadConsole = true;

            if (HasChanged())
                ApplySettings();

            DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Calling HasChanged after saving recomputes the Apply button against the newly stored
        /// values.
        /// </summary>
        private void applyButton_Click(object sender, EventArgs e)
        {
            ApplySettings();
            HasChanged();
        }

        /// <summary>
        /// Stays open when ApplySettings fails, for example on an empty field or a non-numeric
        /// port.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (HasChanged())
            {
                if (!ApplySettings())
                {
                    return;
                }
            }

            DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// The dialog shares this form's remoting client and is disposed when it closes.
        /// </summary>
        private void groupImportButton_Click(object sender, EventArgs e)
        {
            using (var groupImportExportForm = new GroupImportExport.GroupImportExportForm(rem))
            {
                groupImportExportForm.ShowDialog(this);
            }
        }

        private void groupExportButton_Click(object sender, EventArgs e)
        {
            exportFileDialog.DefaultExt = "json";
            exportFileDialog.Filter = "JSON file (*.jsib)|*.json|All Files (*.*)|*.*";
            exportFileDialog.Title = "Specify the path to which to export the selected groups settings";

            if (DialogResult.OK == exportFileDialog.ShowDialog(this))
            {
                string jsonString = JsonConvert.SerializeObject(rem.ThinClientGroup_Get(27));
            }
        }
        #endregion
    }
}
