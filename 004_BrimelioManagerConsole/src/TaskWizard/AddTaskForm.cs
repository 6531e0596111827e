/*
 * Runs a step-by-step dialog that fills in a ScheduledTask through four panels: task, deferral
 * options, schedule and summary. Load resolves the target's platform through the remoting client,
 * binds most controls straight to the task's properties, and fills the action list.
 * nextButton_Click checks the current panel by name, asks follow-up dialogs for details, and adds
 * or removes the deferral panel before moving on. The schedule step writes the start time and days
 * back to the task, then ShowSummaryPanel displays the result. Finish sets Valid and
 * DialogResult.OK so the caller can read Task after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Recovery;
using Brimelio.Manager.Console.WinClientUpdate;
using System.IO;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Console.ClientConfiguration;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Remoting.AccessControl;

namespace Brimelio.Manager.Console.TaskWizard
{
    public partial class AddTaskForm : Form
    {
        /// <summary>
        /// Text for the next button on every panel but the summary, where FinishButtonText replaces
        /// it.
        /// </summary>
        const string NextButtonText = "&Next >";
        const string FinishButtonText = "&Finish";

        /// <summary>
        /// Becomes true only when Finish is pressed on the summary panel, and is set back to false
        /// when schedule checks fail.
        /// </summary>
        public bool Valid { get; private set; }
        public ScheduledTask Task { get; private set; }

        /// <summary>
        /// Only one of these is filled in by Load: tc for a single client, grp for a group. Later
        /// steps use them to choose dialog constructors and to run the BIOS compatibility check.
        /// </summary>
        ThinClient tc;
        ThinClientGroup grp;
        ClientPlatform platform;
        private BiosInfo biosPackage;

        /// <summary>
        /// Every lookup and privilege check in this form goes through this shared remoting
        /// instance.
        /// </summary>
        private RemotingClient rem = RemotingClient.Instance;

        /// <summary>
        /// Builds the controls only. Each public constructor chains here and then sets Task, which
        /// Load reads first.
        /// </summary>
        private AddTaskForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the wizard on an existing task object. Edits go directly into that object through
        /// data binding.
        /// </summary>
        public AddTaskForm(ScheduledTask task) : this()
        {
            Task = task;
        }

        /// <summary>
        /// A new group task starts one minute from now. Load then uses that time as the earliest
        /// start the pickers will allow.
        /// </summary>
        public AddTaskForm(int grpid, string name) : this()
        {
            Task = new ScheduledTask(DateTime.Now.AddMinutes(1)) { IsGroup = true, GroupId = grpid, TargetName = name };
        }

        public AddTaskForm(string tcid, string name) : this()
        {
            Task = new ScheduledTask(DateTime.Now.AddMinutes(1)) { IsGroup = false, ClientId = tcid, TargetName = name };
        }

        private void AddTaskForm_Load(object sender, EventArgs e)
        {
            // Looks up the group first when the task targets a positive group id. If that fails,
            // it falls back to the client id. The platform found here limits which actions are
            // listed and whether the deferral panel is shown.
            if (Task.IsGroup && Task.GroupId > 0 && null != (grp = rem.ThinClientGroup_Get(Task.GroupId)))
                platform = grp.Platform;
            else if (!Task.ClientId.IsEmpty())
            {
                if (null != (tc = rem.ThinClient_Get(Task.ClientId)))
                    platform = tc.Platform;
            }

            // A group id of 0 is treated as the whole client group and gets its own window title.
            if (Task.IsGroup && Task.GroupId == 0)
                Text = "Add Scheduled Task for Entire Thin Clients Group";
            else if (!Task.TargetName.IsEmpty())
                Text = "Add Scheduled Task for '" + Task.TargetName + "'";

            taskNameTextBox.DataBindings.Add("Text", Task, "Name", true, DataSourceUpdateMode.OnPropertyChanged);
            BindingList<EnumComboBoxItem> taskActionComboBoxData = new BindingList<EnumComboBoxItem>();
            // An action is listed only if it has an associated privilege and the current user
            // holds it. BIOS flashing also needs the console setting to be on.
            foreach (TaskAction taskAction in EnumHelper.GetValues<TaskAction>())
            {
                Privilege? privilege =  AccessControlTool.GetAssociatedPrivilege(taskAction);
                if (privilege.HasValue && rem.HasPrivilege(privilege.Value))
                {
                    if (privilege.Value == Privilege.FlashClientBios && !ConsoleSettings.Instance.ShowBiosOperations)
                        continue;

                    // With an Unknown platform, every permitted action is shown. Otherwise the
                    // action's tag is read as text, and it must contain the platform's name.
                    if (platform == ClientPlatform.Unknown || ((EnumTag.GetTag(taskAction) as string).Contains(platform.GetName())))
                        taskActionComboBoxData.Add(new EnumComboBoxItem(taskAction, EnumHelper.GetDisplayName(taskAction)));
                }
            }
            taskActionComboBox.DataSource = taskActionComboBoxData;
            taskActionComboBox.DisplayMember = "Display";
            taskActionComboBox.ValueMember = "Value";
            taskActionComboBox.DataBindings.Add("SelectedValue", Task, "Action", true, DataSourceUpdateMode.OnPropertyChanged);

            acceptTimeoutNumericUpDown.DataBindings.Add("Value", Task, "AcceptTimeout", true, DataSourceUpdateMode.OnPropertyChanged);
            idlePeriodNumericUpDown.DataBindings.Add("Value", Task, "IdlePeriod", true, DataSourceUpdateMode.OnPropertyChanged);
            maxDeferralTimeNumericUpDown.DataBindings.Add("Value", Task, "MaxDeferralTime", true, DataSourceUpdateMode.OnPropertyChanged);

            // The cast requires Task.StartDateTime to have a value. The task's start becomes the
            // earliest time that can be picked.
            startTimePicker.MinDate = (DateTime)Task.StartDateTime;
            startTimePicker.DataBindings.Add("Value", Task, "StartDateTime", true, DataSourceUpdateMode.OnPropertyChanged);
            // The date picker starts on, and cannot go before, the date part of the start time.
            // Only the time picker carries the bound value.
            startDatePicker.MinDate = (startDatePicker.Value = startTimePicker.Value.Date);
            startDatePicker.ValueChanged += (dateSender, dateArgs) =>
            {
                // Adjust time if needed
                DateTime newTime = startDatePicker.Value.Date.Add(startTimePicker.Value.TimeOfDay);
                // Merges the chosen date with the current time of day and clamps the result to the
                // minimum. For example, if MinDate is 10:31 today and the picker shows 09:00,
                // choosing today gives 10:31.
                startTimePicker.Value = (newTime > startTimePicker.MinDate ? newTime : startTimePicker.MinDate);
            };

            frequencyComboBox.DataSource = Manager.Toolkit.EnumHelper.GetBindingList<TaskFrequency>();
            frequencyComboBox.DisplayMember = "Display";
            frequencyComboBox.ValueMember = "Value";
            frequencyComboBox.DataBindings.Add("SelectedValue", Task, "Frequency", true, DataSourceUpdateMode.OnPropertyChanged);
            frequencyComboBox.SelectedIndexChanged += (freqSender, freqArgs) =>
            {
                // The interval panel and the days group sit at the same spot, so at most one is
                // shown. Once and Daily hide both.
                intervalPanel.Visible = (TaskFrequency.OnInterval == (TaskFrequency)frequencyComboBox.SelectedValue);
                weeklyDaysGroupBox.Visible = (TaskFrequency.Weekly == (TaskFrequency)frequencyComboBox.SelectedValue);
            };

            intervalNumericUpDown.DataBindings.Add("Value", Task, "Interval", true, DataSourceUpdateMode.OnPropertyChanged);

            // Each day box carries its DayOfWeek in Tag. These boxes are not bound, so their state
            // is read back in the schedule step.
            sunCheckBox.Tag = DayOfWeek.Sunday;
            sunCheckBox.Checked = Task.DaysOfWeek.Contains((DayOfWeek)sunCheckBox.Tag);
            monCheckBox.Tag = DayOfWeek.Monday;
            monCheckBox.Checked = Task.DaysOfWeek.Contains((DayOfWeek)monCheckBox.Tag);
            tueCheckBox.Tag = DayOfWeek.Tuesday;
            tueCheckBox.Checked = Task.DaysOfWeek.Contains((DayOfWeek)tueCheckBox.Tag);
            wedCheckBox.Tag = DayOfWeek.Wednesday;
            wedCheckBox.Checked = Task.DaysOfWeek.Contains((DayOfWeek)wedCheckBox.Tag);
            thurCheckBox.Tag = DayOfWeek.Thursday;
            thurCheckBox.Checked = Task.DaysOfWeek.Contains((DayOfWeek)thurCheckBox.Tag);
            friCheckBox.Tag = DayOfWeek.Friday;
            friCheckBox.Checked = Task.DaysOfWeek.Contains((DayOfWeek)friCheckBox.Tag);
            satCheckBox.Tag = DayOfWeek.Saturday;
            satCheckBox.Checked = Task.DaysOfWeek.Contains((DayOfWeek)satCheckBox.Tag);

            panelManager.SelectedPanel = taskPanel;
            taskActionComboBox.Focus();
        }

        /// <summary>
        /// Shows the selected action's description in parentheses, or nothing when the description
        /// is blank after trimming.
        /// </summary>
        private void taskActionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            string desc = EnumHelper.GetDescription(Task.Action).Trim();
            actionDescriptionLabel.Text = !desc.IsEmpty() ? "(" + desc + ")" : String.Empty;
        }

        /// <summary>
        /// Builds readable text for the name, the action with its chosen details, and the schedule.
        /// It then jumps straight to the summary panel instead of stepping the index.
        /// </summary>
        private void ShowSummaryPanel()
        {
            summaryNameLabel.Text = Task.Name;

            StringBuilder sbAction = new StringBuilder(EnumHelper.GetDisplayName(Task.Action));
            switch(Task.Action)
            {
                // Adds the firmware name, then one line each for a factory reset and for the
                // peer-host source. A blank FwUpdateHostId means any available peer.
                case TaskAction.UpdateFirmware:
                    if (!Task.Firmware.IsEmpty())
                        sbAction.AppendLine("\r\nFirmware: \"" + Task.Firmware + "\"\r\n");
                    if (Task.DoFactory)
                        sbAction.AppendLine("- Reset to facotry default first.");
                    if (Task.FwUpdateUsePeer)
                    {
                        if (!Task.FwUpdateHostId.IsEmpty())
                            sbAction.AppendLine("- Get firmware from selected peer host.");
                        else
                            sbAction.AppendLine("- Get firmware from available peer host.");
                    }
                    break;
                case TaskAction.DeployImage:
                    // Leading and trailing slashes of either kind are trimmed from the image name
                    // for display only.
                    if (!Task.ImageName.IsEmpty())
                        sbAction.Append("\r\nImage: \"" + Task.ImageName.Trim(new char[]{'/', '\\'}) + "\"");
                    break;
                case TaskAction.ExecuteUpdate:
                    if (!Task.UpdateName.IsEmpty())
                        sbAction.Append("\r\nUpdate: \"" + Task.UpdateName + "\"");
                    break;
                case TaskAction.CfgSavePlatformSettings: 
                    if (!Task.UpdateName.IsEmpty())
                        sbAction.Append("\r\nTemplate: \"" + Task.UpdateName + "\"");
                    break;
                // Uses the package chosen in this session when one is held. Otherwise, as when
                // editing an existing task, it falls back to the stored name.
                case TaskAction.FlashClientBios:
                    if (!Task.UpdateName.IsEmpty())
                    {
                        if (biosPackage != null)
                            sbAction.Append("\r\nBIOS: \"" + biosPackage.Name + "\" (" + biosPackage.ModelString + " " + biosPackage.VersionString + ")");
                        else
                            sbAction.Append("\r\nBIOS: \"" + Task.UpdateName + "\"");
                    }
                    break;
            }

            summaryOperationLabel.Text = sbAction.ToString();

            // StartDateTime must have a value here. The schedule step sets it just before calling
            // this method.
            if (Task.Frequency == TaskFrequency.Once)
                summaryOccurrenceLabel.Text = "Task will run once at " + Task.StartDateTime.Value.ToLongTimeString() + " on " + Task.StartDateTime.Value.ToShortDateString();
            else if (Task.Frequency == TaskFrequency.OnInterval)
                summaryOccurrenceLabel.Text = String.Format("Task will run every {0} minute(s) beginning at {1} on {2}", Task.Interval, Task.StartDateTime.Value.ToLongTimeString(), Task.StartDateTime.Value.ToShortDateString());
            else if (Task.Frequency == TaskFrequency.Daily)
                summaryOccurrenceLabel.Text = "Task will run every day at " + Task.StartDateTime.Value.ToLongTimeString() + " beginning on " + Task.StartDateTime.Value.ToShortDateString();
            else if (Task.Frequency == TaskFrequency.Weekly)
                summaryOccurrenceLabel.Text = "Task will run on " + Task.DaysOfWeekCsvString  + " at " + Task.StartDateTime.Value.ToLongTimeString() + " beginning on " + Task.StartDateTime.Value.ToShortDateString();
            else
                summaryOccurrenceLabel.Text = String.Empty;
            panelManager.SelectedPanel = summaryPanel;
        }

        /// <summary>
        /// Acts on the current panel's Name, so renaming a panel in the designer breaks this
        /// switch. Any early return leaves the wizard on the same panel and skips the button
        /// updates at the end.
        /// </summary>
        private void nextButton_Click(object sender, EventArgs e)
        {
            switch (panelManager.SelectedPanel.Name)
            {
                case "taskPanel":
                    switch (Task.Action)
                    {
                        // None is never accepted as an action. The user stays on the task panel.
                        case TaskAction.None:
                            System.Windows.Forms.MessageBox.Show(this, "The specified task is invalid. Please select a valid task before proceeding.", "Invalid Task", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            taskActionComboBox.Focus();
                            return;
                        case TaskAction.UpdateFirmware:
                            // A group target opens the group form of the dialog, and a client
                            // target the client form. Besides firmware choices, the dialog's
                            // deferral and reboot settings are copied into the task.
                            FirmwareDialog fwdlg = (grp != null ? new FirmwareDialog(grp) : new FirmwareDialog(Task.ClientId));
                            using (fwdlg)
                            {
                                fwdlg.AcceptButtonText = "OK";
                                if (DialogResult.OK != fwdlg.ShowDialog(this))
                                    return;
                                Task.Firmware = fwdlg.SelectedFirmwareName;
                                Task.DoFactory = fwdlg.DoFactory;
                                Task.FwUpdateUsePeer = fwdlg.UsePeer;
                                Task.FwUpdateHostId = fwdlg.UsePeer ? fwdlg.SelectedHostId : String.Empty;
                                Task.CanDefer = fwdlg.CanDefer;
                                Task.AcceptTimeout = fwdlg.AcceptTimeout;
                                Task.IdlePeriod = fwdlg.IdlePeriod;
                                Task.OnReboot = fwdlg.OnReboot;
                                Task.MaxDeferralTime = fwdlg.MaxDeferralTime;
                            }
                            break;
                        case TaskAction.DeployImage:
                            ImageDlg imgdlg = new ImageDlg();
                            using (imgdlg)
                            {
                                imgdlg.Title = "Select the System Image File";
                                // If the user cancels, the wizard stays put. An image-store path
                                // is kept as a relative path. Any other file is kept with the user
                                // name and password from the dialog.
                                if (!imgdlg.ShowRestore(true))
                                    return;
                                if (imgdlg.IsImageStorePath)
                                    Task.ImageName = imgdlg.RelativePath;
                                else
                                {
                                    Task.ImageName = imgdlg.FileName;
                                    Task.Username = imgdlg.Username;
                                    Task.Password = imgdlg.Password;
                                }
                            }
                            break;
                        case TaskAction.ExecuteUpdate:
                            UpdateListForm updlg = new UpdateListForm(UpdateListForm.Mode.Select);
                            using (updlg)
                            {
                                if (DialogResult.OK != updlg.ShowDialog(this))
                                    return;
                                Task.UpdateName = updlg.SelectedUpdate.Name;
                            }
                            break;
                        case TaskAction.CfgSavePlatformSettings:
                            CfgTemplateDlg cfgdlg = new CfgTemplateDlg(ClientPlatform.Unknown, CfgTemplateDlg.Mode.Apply);
                            using (cfgdlg)
                            {
                                if (DialogResult.OK != cfgdlg.ShowDialog(this))
                                    return;
                                Task.UpdateName = cfgdlg.TemplateName;
                            }
                            break;
                        case TaskAction.BlockingRemoteMessage:
                            DisplayRemoteMsgDlg remoteMessageDlg = new DisplayRemoteMsgDlg();
                            using (remoteMessageDlg)
                            {
                                if (DialogResult.OK != remoteMessageDlg.ShowDialog(this))
                                    return;
                                Task.MessageType = remoteMessageDlg.MessageType;
                                Task.MessageTitle = remoteMessageDlg.MessageTitle;
                                Task.MessageContent = remoteMessageDlg.MessageContent;
                            }
                            break;
                        case TaskAction.FlashClientBios:
                            // After OK, the chosen package needs a warning confirmation. If no
                            // package was chosen, UpdateName stays as it was and the wizard still
                            // goes on.
                            BiosPackageDialog pkdlg = grp != null ? new BiosPackageDialog(grp, true) : new BiosPackageDialog(Task.ClientId, true);
                            using (pkdlg)
                            {
                                if (DialogResult.OK != pkdlg.ShowDialog(this))
                                    return;

                                biosPackage = pkdlg.SelectedBiosPackage;
                                if (biosPackage != null)
                                {
                                    if (System.Windows.Forms.MessageBox.Show(this, "Flashing an incorrect or corrupted BIOS can be dangerous and cause your device(s) to no longer be usable.\r\nPlease be certain that you have selected the appropriate BIOS package before proceeding.\r\n" + biosPackage.ModelString + " " + biosPackage.VersionString + " \"" + biosPackage.Name + "\"\r\n\r\nNOTE: This operation can take several minutes, and the client will reboot when completed.\r\n\r\nAre you certain you wish to continue?", "Confirm BIOS flash", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) != System.Windows.Forms.DialogResult.OK)
                                        return;

                                    // The compatibility check needs a single known client. For
                                    // group targets the check is skipped.
                                    if (tc != null && !biosPackage.IsCompatibleWith(tc.BiosModel))
                                    {
                                        System.Windows.Forms.MessageBox.Show(this, "The selected BIOS package \"" + biosPackage.Name + "\" (" + biosPackage.ModelString + " " + biosPackage.VersionString + ") is incompatible with this client.\r\n", "Incompatible BIOS", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                                        return;
                                    }

                                    Task.UpdateName = biosPackage.Name;
                                }
                            }
                            break;
                    }

                    // A blank name takes the action's display name. Setting Text pushes it into
                    // Task.Name through the binding.
                    if (String.IsNullOrWhiteSpace(taskNameTextBox.Text.Trim()))
                        taskNameTextBox.Text = EnumHelper.GetDisplayName(Task.Action);

                    // The deferral panel is kept at index 1 only for Linux targets running Reboot,
                    // Shutdown or CfgSavePlatformSettings. Otherwise it is removed, so the next
                    // step moves straight to scheduling.
                    if (platform == ClientPlatform.Linux)
                    {
                        if (Task.Action == TaskAction.Reboot || Task.Action == TaskAction.Shutdown || Task.Action == TaskAction.CfgSavePlatformSettings)
                        {
                            if (!panelManager.Panels.Contains(deferralOptionsPanel))
                                panelManager.InsertPanel(1, deferralOptionsPanel);
                        }
                        else
                        {
                            // Remove deferralOptionsPanel if it is available, since it's only used for reboots, shutdown, and settings
                            if (panelManager.Panels.Contains(deferralOptionsPanel))
                                panelManager.RemovePanel(deferralOptionsPanel);
                        }
                    }
                    else
                    {
                        // Remove deferralOptionsPanel if it is available, since only Linux clients currently support such options
                        if (panelManager.Panels.Contains(deferralOptionsPanel))
                            panelManager.RemovePanel(deferralOptionsPanel);
                    }

                    // Moves to whichever panel now follows the task panel, which depends on the
                    // insert or removal above.
                    panelManager.SelectedIndex++;
                    break;
                case "deferralOptionsPanel":
                    panelManager.SelectedIndex++;
                    break;
                case "schedulePanel":
                    // Checks the date first, then the full time, against the clock at click time.
                    // A start that was valid when the form opened can have passed by now.
                    if (DateTime.Today > startTimePicker.Value.Date)
                    {
                        System.Windows.Forms.MessageBox.Show("The specified date has already passed. Please specify a future date before proceeding.", "Scheduled Date Has Passed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        startDatePicker.Focus();
                        Valid = false;
                        return;
                    }
                    else if (DateTime.Now > startTimePicker.Value)
                    {
                        System.Windows.Forms.MessageBox.Show("The specified time has already passed. Please specify a future time before proceeding.", "Scheduled Time Has Passed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        startTimePicker.Focus();
                        Valid = false;
                        return;
                    }
                    // Written back explicitly so the task holds the picker's final value,
                    // including any clamping done by the date handler.
                    Task.StartDateTime = startTimePicker.Value;
                    
                    if (Task.Frequency == TaskFrequency.Weekly)
                    {
                        // Every child of the group box is cast to CheckBox, so adding any other
                        // control type there would throw. The days are sorted by number, Sunday
                        // (0) through Saturday (6). For example, checking Friday and Monday gives
                        // Monday, Friday.
                        var checkedDays = from cb in weeklyDaysGroupBox.Controls.Cast<CheckBox>() where cb.Checked select cb;
                        if (checkedDays.Any())
                            Task.DaysOfWeek = (from cb in checkedDays select (DayOfWeek) cb.Tag).OrderBy(d => (int)d).ToList();
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("You have not chosen any days on which to execute the task. Please specify at least one day before proceeding.", "No Days Specified", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            sunCheckBox.Focus();
                            Valid = false;
                            return;
                        }
                    }
                    else if (Task.Frequency == TaskFrequency.Once)
                        Task.DaysOfWeek = new List<DayOfWeek> { startTimePicker.Value.DayOfWeek };
                    else
                        Task.DaysOfWeek = ScheduledTask.EveryDay;

                    // Once gets just the start day, and Daily or interval tasks get EveryDay. The
                    // summary is built only after DaysOfWeek is final.
                    ShowSummaryPanel();
                    break;
                case "summaryPanel":
                    // The only place that closes the form with OK.
                    Valid = true;
                    DialogResult = DialogResult.OK;
                    Close();
                    break;
            }

            // Back is off on the first panel, and the next button reads Finish only on the summary
            // panel.
            backButton.Enabled = (panelManager.SelectedPanel != taskPanel);
            nextButton.Text = (panelManager.SelectedPanel != summaryPanel ? NextButtonText : FinishButtonText);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            // Steps back one panel with no checks. Values already written to the task stay as they
            // are.
            panelManager.SelectedIndex--;

            backButton.Enabled = (panelManager.SelectedPanel != taskPanel);
            nextButton.Text = (panelManager.SelectedPanel != summaryPanel ? NextButtonText : FinishButtonText);
        }

        private void panelManager_SelectedIndexChanged(object sender, EventArgs e)
        {
            // HeaderStrings always lists four entries, including deferral options. When that panel
            // has been removed, later indices shift up by one. For example, the summary at index 2
            // maps to entry 3.
            int headerIndex = panelManager.SelectedIndex;
            if (headerIndex > 0 && !panelManager.Panels.Contains(deferralOptionsPanel))
                headerIndex++;
            headerPanel.Title = HeaderStrings[headerIndex][0];
            headerPanel.Description = HeaderStrings[headerIndex][1];
        }

        private void canDeferCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // CanDefer is set here by hand because the check box is not data-bound. Max deferral
            // is available while either deferral or idle waiting is on.
            Task.CanDefer = canDeferCheckBox.Checked;
            acceptTimeoutNumericUpDown.Enabled = canDeferCheckBox.Checked;
            maxDeferralTimeNumericUpDown.Enabled = canDeferCheckBox.Checked || afterIdleCheckBox.Checked;
        }

        private void afterIdleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            idlePeriodNumericUpDown.Enabled = afterIdleCheckBox.Checked;
            // Turning idle waiting off resets the period to 0. The binding then passes that 0 to
            // Task.IdlePeriod.
            if (!afterIdleCheckBox.Checked)
                idlePeriodNumericUpDown.Value = 0;
            maxDeferralTimeNumericUpDown.Enabled = canDeferCheckBox.Checked || afterIdleCheckBox.Checked;
        }
    }
}
