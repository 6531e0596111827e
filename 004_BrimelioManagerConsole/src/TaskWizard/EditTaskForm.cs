/*
 * Dialog for creating or editing a scheduled task aimed at one thin client or a group. The Task
 * setter keeps the object passed in for comparison, and all editing goes to the object returned by
 * Clone(). The Load handler binds the controls to that working copy and builds the action list
 * from the target's platform and the user's privileges. Action-specific settings come from child
 * dialogs opened by the settings button, and the description box is rebuilt after each action
 * change or dialog. OK runs ValidateFields, which can reopen the settings dialog, and sets
 * DialogResult.OK only when every check passes.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Console.TaskWizard
{
    /// <summary>
    /// After editing, the result is exposed through Valid, Task and Changed; DialogResult.OK is set
    /// only after a passing validation.
    /// </summary>
    public class EditTaskForm : Form
    {
        /// <summary>
        /// BIOS package picked in the BIOS dialog while this form is open; it only adds model and
        /// version to the description, and it goes back to null when the user changes action.
        /// </summary>
        BiosInfo biosPackage;
        /// <summary>
        /// The task given to the Task setter, kept as passed so Changed can compare the edited copy
        /// against it.
        /// </summary>
        ScheduledTask originalTask;
        /// <summary>
        /// Working copy produced by Clone(); every binding, handler and child dialog in this form
        /// reads and writes this object.
        /// </summary>
        ScheduledTask task;
        private IContainer components;
        private Label label1;
        private TextBox nameTextBox;
        private Label label2;
        private ComboBox taskActionComboBox;
        private DateTimePicker startTimePicker;
        private Label label3;
        private DateTimePicker startDatePicker;
        private Label label4;
        private Panel daysPanel;
        private CheckBox sunCheckBox;
        private CheckBox satCheckBox;
        private CheckBox friCheckBox;
        private CheckBox thurCheckBox;
        private CheckBox wedCheckBox;
        private CheckBox tueCheckBox;
        private CheckBox monCheckBox;
        private ComboBox frequencyComboBox;
        private Label lTaskType;
        private TextBox descriptionTextBox;
        private Button cancelButton;
        private Button okButton;
        private Label label5;
        private Button actionSettingsButton;
        private Label label6;
        private Label label7;
        private NumericUpDown intervalNumericUpDown;
        private Button advancedSettingsButton;
        private Panel intervalPanel;

        /// <summary>
        /// Outcome of the latest ValidateFields run; stays false until that method has passed once.
        /// </summary>
        public bool Valid { get; private set; }
        /// <summary>
        /// The setter stores the value in originalTask and its Clone() in task, so the bindings and
        /// dialogs edit the copy and not the passed object.
        /// </summary>
        public ScheduledTask Task { get { return task; } private set { task = (ScheduledTask)(originalTask = value).Clone(); } }
        /// <summary>
        /// True when there is no original, or when Equals reports a difference from the working
        /// copy; what counts as equal is decided by ScheduledTask.Equals.
        /// </summary>
        public bool Changed { get { return null == originalTask || !originalTask.Equals(Task); } }

        /// <summary>
        /// Used for privilege checks when building the action list; the Load handler fetches groups
        /// and clients through RemotingClient.Instance directly.
        /// </summary>
        RemotingClient rem = RemotingClient.Instance;
        /// <summary>
        /// Every public constructor chains here, so each day checkbox carries its DayOfWeek in Tag
        /// before Load or any day handler reads it.
        /// </summary>
        EditTaskForm()
        {
            InitializeComponent();

            // This replaces the empty Tag set by the designer; the day handler and the sync loops
            // cast Tag to DayOfWeek, so every box in daysPanel needs one.
            sunCheckBox.Tag = DayOfWeek.Sunday;
            monCheckBox.Tag = DayOfWeek.Monday;
            tueCheckBox.Tag = DayOfWeek.Tuesday;
            wedCheckBox.Tag = DayOfWeek.Wednesday;
            thurCheckBox.Tag = DayOfWeek.Thursday;
            friCheckBox.Tag = DayOfWeek.Friday;
            satCheckBox.Tag = DayOfWeek.Saturday;
        }

        /// <summary>
        /// Edits an existing task; Load later fills the controls from its clone.
        /// </summary>
        public EditTaskForm(ScheduledTask task) : this() { Task = task; }
        /// <summary>
        /// New group task starting one minute from now; a grpid of 0 is titled by Load as the
        /// entire thin clients group.
        /// </summary>
        public EditTaskForm(int grpid, string name) : this() { Task = new ScheduledTask(DateTime.Now.AddMinutes(1)) { IsGroup = true, GroupId = grpid, TargetName = name }; }
        /// <summary>
        /// New task for the single client identified by tcid, also starting one minute from now.
        /// </summary>
        public EditTaskForm(string tcid, string name) : this() { Task = new ScheduledTask(DateTime.Now.AddMinutes(1)) { IsGroup = false, ClientId = tcid, TargetName = name }; }

        /// <summary>
        /// Checks the working copy in a fixed order (name, schedule, then action settings) and
        /// stops at the first problem with a warning, storing the outcome in Valid. On success it
        /// also resets Status to 0 and Message to empty.
        /// </summary>
        private bool ValidateFields()
        {
            if (Task.Name.IsEmpty())
            {
                MessageBox.Show("The field 'name' is empty or invalid", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Valid = false;
            }

            // One-off and interval tasks need a future start. startTimePicker holds the full date
            // and time, because it is bound to StartDateTime and date changes are merged into it.
            if (TaskFrequency.Once == Task.Frequency || TaskFrequency.OnInterval == Task.Frequency)
            {
                // The whole-day comparison runs first, so a past day gets the date message and
                // moves focus to the date picker.
                if (DateTime.Today > startTimePicker.Value.Date)
                {
                    MessageBox.Show("The specified date has already passed. Please specify a future date before proceeding.", "Scheduled Date Has Passed",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    startDatePicker.Focus();
                    return Valid = false;
                }
                // Catches an earlier time on the same day: with now at 10:00 and the picker at
                // 09:30 today, the date test above passes and this one fails.
                if (DateTime.Now > startTimePicker.Value)
                {
                    MessageBox.Show("The specified time has already passed. Please specify a future time before proceeding.", "Scheduled Time Has Passed",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    startTimePicker.Focus();
                    return Valid = false;
                }
            }
            else if (TaskFrequency.Weekly == Task.Frequency && Task.DaysOfWeek.Count < 1)
            {
                // Weekly tasks need at least one day; focus moves to the first box in the days
                // panel.
                MessageBox.Show("You have not chosen any days on which to execute the task. Please specify at least one day before proceeding.", "No Days Specified",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                sunCheckBox.Focus();
                return Valid = false;
            }
            // Actions that need a selection reopen the settings dialog through
            // taskSettingsButton_Click and fail; complete ones jump to the RcDelete case, the
            // single success exit.
            switch (Task.Action)
            {
                case TaskAction.Shutdown:
                case TaskAction.Reboot:
                case TaskAction.Wake:
                case TaskAction.WakeAndDeploy:
                    // These actions take no options, so any options left from an earlier action
                    // are dropped before the task is accepted.
                    Task.Options.Clear();
                    // goto case sends these actions into the shared RcDelete success path once
                    // their options are cleared.
                    goto case TaskAction.RcDelete;

                case TaskAction.UpdateFirmware:
                    // A firmware name must be set; if it is, control continues on the success
                    // path.
                    if (!Task.Firmware.IsEmpty()) goto case TaskAction.RcDelete;
                    MessageBox.Show("You have chosen to schedule a device firmware update, but no firmware has been specified.\r\nPlease select a firmware before proceeding.",
                                                "No Firmware Specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Null sender and args are enough, because the handler only reads the action
                    // selected in the combo box.
                    taskSettingsButton_Click(null, null);
                    return Valid = false;

                case TaskAction.DeployImage:
                    if (!Task.ImageName.IsEmpty()) goto case TaskAction.RcDelete;
                    MessageBox.Show("You have chosen to schedule an image deployment, but no image has been specified.\r\nPlease select an image before proceeding.",
                        "No Image Specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    taskSettingsButton_Click(null, null);
                    return Valid = false;

                case TaskAction.ExecuteUpdate:
                    if (!Task.UpdateName.IsEmpty()) goto case TaskAction.RcDelete;
                    MessageBox.Show("You have chosen to schedule a Windows update, but no update has been specified.\r\nPlease select an update before proceeding.",
                                                "No Update Specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    taskSettingsButton_Click(null, null);
                    return Valid = false;

                case TaskAction.ApplyTemplateConfig:
                    // Templates and BIOS packages are stored in UpdateName, the same field Windows
                    // updates use; a user change of action clears it so no other action's value
                    // passes this check.
                    if (!Task.UpdateName.IsEmpty()) goto case TaskAction.RcDelete;
                    MessageBox.Show("You have chosen to schedule application of a template configuration, but no template has been specified.\r\nPlease select a template before proceeding.",
                                                "No Template Specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    taskSettingsButton_Click(null, null);
                    return Valid = false;

                case TaskAction.DisplayRemoteMessage:
                    // The title and the content must both be present; if either is empty the check
                    // fails.
                    if (!Task.MessageTitle.IsEmpty() && !Task.MessageContent.IsEmpty()) goto case TaskAction.RcDelete;
                    MessageBox.Show("You have chosen to schedule a remote message, but no message or title has been specified.\r\nPlease enter a valid message or title before proceeding.",
                            "No message or title Specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    taskSettingsButton_Click(null, null);
                    return Valid = false;

                case TaskAction.FlashClientBios:
                    // The BIOS package name is held in UpdateName, so this check reads the same
                    // field as ExecuteUpdate and ApplyTemplateConfig.
                    if (!Task.UpdateName.IsEmpty()) goto case TaskAction.RcDelete;
                    MessageBox.Show("You have chosen to schedule a BIOS flash, but no BIOS package has been specified.\r\nPlease select a BIOS before proceeding.",
                                                "No BIOS Specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    taskSettingsButton_Click(null, null);
                    return Valid = false;


                // Shared success path: clears Status and Message, then marks the task valid.
                case TaskAction.RcDelete:
                case TaskAction.RcInstall:
                    Task.Status = 0;
                    Task.Message = String.Empty;
                    return Valid = true;

                // Reached when the selected action matches no case above, including actions this
                // switch does not list.
                default:
                    MessageBox.Show("No task action has been selected. Please select a valid task action before proceeding.", "Invalid Task", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    taskActionComboBox.Focus();
                    return Valid = false;


            }
        }

        /// <summary>
        /// Finds the target's platform, sets the title and a default name, binds the controls to
        /// the working copy and fills the action list. Each change handler is called once by hand
        /// before it is subscribed, so the loaded state is applied without running the user-change
        /// path.
        /// </summary>
        private void EditTaskForm_Load(object sender, EventArgs e)
        {
            ThinClient thinClient = null;
            ThinClientGroup thinClientGroup = null;
            ClientPlatform platform = ClientPlatform.Unknown;

            // The group is looked up only for a positive id. If that lookup returns null, the
            // client branch is tried instead, and platform stays Unknown when neither lookup gives
            // a result.
            if (Task.IsGroup && Task.GroupId > 0
                && null != (thinClientGroup = RemotingClient.Instance.ThinClientGroup_Get(Task.GroupId)))
            {
                platform = thinClientGroup.Platform;
            }
            else if (!Task.ClientId.IsEmpty())
            {
                if (null != (thinClient = RemotingClient.Instance.ThinClient_Get(Task.ClientId)))
                {
                    platform = thinClient.Platform;
                }
            }

            // A group task with GroupId 0 gets the entire-group title; otherwise the target name
            // is shown when there is one.
            if (Task.IsGroup && 0 == Task.GroupId)
            {
                this.Text = "  Scheduled Task for Entire Thin Clients Group";
            }
            else if (!Task.TargetName.IsEmpty())
            {
                this.Text = String.Format("  Scheduled Task for '{0}'", Task.TargetName);
            }

            // A task without a name takes the display name of its current action.
            if (Task.Name.IsEmpty())
            {
                Task.Name = EnumHelper.GetDisplayName<TaskAction>(Task.Action);
            }

            // OnValidation writes the name back only when the text box validates, for example when
            // it loses focus; the other bindings below write back on every change.
            nameTextBox.DataBindings.Add("Text", Task, "Name", true, DataSourceUpdateMode.OnValidation);

            // The frequency list shows its Display text, and its Value is bound to Task.Frequency.
            frequencyComboBox.DataSource = EnumHelper.GetBindingList<TaskFrequency>();
            frequencyComboBox.DisplayMember = "Display";
            frequencyComboBox.ValueMember = "Value";
            frequencyComboBox.DataBindings.Add("SelectedValue", Task, "Frequency", true, DataSourceUpdateMode.OnPropertyChanged);
            // Applies the panel enable state for the loaded frequency before the handler is
            // attached.
            frequencyComboBox_SelectedIndexChanged(null, null);
            frequencyComboBox.SelectedIndexChanged += new EventHandler(frequencyComboBox_SelectedIndexChanged);

            // The time picker is bound to the whole StartDateTime; the date picker is not bound
            // and only feeds its date into the time picker.
            startTimePicker.DataBindings.Add("Value", Task, "StartDateTime", true, DataSourceUpdateMode.OnPropertyChanged);
            startDatePicker.Value = Task.StartDateTime.Value.Date;
            startDatePicker.ValueChanged += delegate (object dateSender, EventArgs dateArgs)
            {
                // Keeps the time of day and swaps in the new date: picking 5 March while the time
                // picker shows 14:30 gives 5 March 14:30, which the binding then writes to
                // StartDateTime.
                startTimePicker.Value = startDatePicker.Value.Date.Add(startTimePicker.Value.TimeOfDay);
            };

            intervalNumericUpDown.DataBindings.Add("Value", Task, "Interval", true, DataSourceUpdateMode.OnPropertyChanged);
            // Checked states are set before the handlers below are attached, so loading does not
            // rewrite DaysOfWeek.
            foreach (CheckBox checkBox in daysPanel.Controls)
            {
                checkBox.Checked = Task.DaysOfWeek.Contains((DayOfWeek)checkBox.Tag);
            }
            sunCheckBox.CheckedChanged += new EventHandler(DaysOfWeekCheckBox_CheckedChanged);
            monCheckBox.CheckedChanged += new EventHandler(DaysOfWeekCheckBox_CheckedChanged);
            tueCheckBox.CheckedChanged += new EventHandler(DaysOfWeekCheckBox_CheckedChanged);
            wedCheckBox.CheckedChanged += new EventHandler(DaysOfWeekCheckBox_CheckedChanged);
            thurCheckBox.CheckedChanged += new EventHandler(DaysOfWeekCheckBox_CheckedChanged);
            friCheckBox.CheckedChanged += new EventHandler(DaysOfWeekCheckBox_CheckedChanged);
            satCheckBox.CheckedChanged += new EventHandler(DaysOfWeekCheckBox_CheckedChanged);

            BindingList<EnumComboBoxItem> taskActionBindingList = new BindingList<EnumComboBoxItem>();

            // An action is offered only if its privilege lookup gives a value the user holds. BIOS
            // flashing also needs ShowBiosOperations, and with a known platform the action's
            // string tag must contain the platform name.
            foreach (TaskAction taskAction in EnumHelper.GetValues<TaskAction>())
            {
                var priv = global::Brimelio.Manager.Remoting.AccessControl.AccessControlTool.GetAssociatedPrivilege(taskAction);
                if (null != priv && rem.HasPrivilege(priv.Value))
                {
                    if (global::Brimelio.Manager.Remoting.AccessControl.Privilege.FlashClientBios == priv.Value && !Settings.ConsoleSettings.Instance.ShowBiosOperations)
                        continue;

                    // An unknown platform, such as group id 0 or a lookup that found nothing,
                    // lists every privileged action.
                    if (ClientPlatform.Unknown == platform
                        || (EnumTag.GetTag(taskAction) as string).Contains(platform.GetName()))
                    {
                        // Each item pairs the enum value with its display text; the combo box uses
                        // Value as SelectedValue, and the binding writes that value to Action.
                        taskActionBindingList.Add(new EnumComboBoxItem(taskAction, EnumHelper.GetDisplayName<TaskAction>(taskAction)));
                    }
                }
            }
            taskActionComboBox.DataSource = taskActionBindingList;
            taskActionComboBox.DisplayMember = "Display";
            taskActionComboBox.ValueMember = "Value";
            taskActionComboBox.DataBindings.Add("SelectedValue", Task, "Action", true, DataSourceUpdateMode.OnPropertyChanged);
            // The null sender marks the first call, so the stored UpdateName and biosPackage are
            // kept and the description shows the existing selection.
            taskActionComboBox_SelectedIndexChanged(null, null);
            taskActionComboBox.SelectedIndexChanged += new EventHandler(taskActionComboBox_SelectedIndexChanged);

            nameTextBox.SelectAll();
            nameTextBox.Focus();
        }

        /// <summary>
        /// Enables the days panel only for Weekly and the interval panel only for OnInterval,
        /// reading the frequency from the task.
        /// </summary>
        void frequencyComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            daysPanel.Enabled = TaskFrequency.Weekly == Task.Frequency;
            intervalPanel.Enabled = TaskFrequency.OnInterval == Task.Frequency;
        }

        /// <summary>
        /// Opens the cron editor with the task's six schedule strings and writes all six back on
        /// OK. Re-checking the boxes raises CheckedChanged for each box whose state changes, which
        /// runs DaysOfWeekCheckBox_CheckedChanged.
        /// </summary>
        void advancedSettingsButton_Click(object sender, EventArgs e)
        {
            using (EditCronForm editCronForm = new EditCronForm(Task.HourString, Task.MinuteString, Task.DayString, Task.MonthString, Task.YearString, Task.DaysOfWeekIntString))
            {
                if (DialogResult.OK == editCronForm.ShowDialog(this))
                {
                    Task.HourString = editCronForm.Hour;
                    Task.MinuteString = editCronForm.Minute;
                    Task.DayString = editCronForm.DayOfMonth;
                    Task.MonthString = editCronForm.Month;
                    Task.YearString = editCronForm.Year;
                    Task.DaysOfWeekIntString = editCronForm.DayOfWeek;
                    foreach (CheckBox checkBox in daysPanel.Controls)
                    {
                        checkBox.Checked = Task.DaysOfWeek.Contains((DayOfWeek)checkBox.Tag);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds DaysOfWeek from all of the boxes, not only the sender, so the result does not
        /// depend on the order in which boxes were clicked.
        /// </summary>
        private void DaysOfWeekCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (Task.Frequency == TaskFrequency.Weekly)
            {
                // The Cast expects daysPanel to hold only CheckBox controls, as the designer
                // builds it.
                IEnumerable<CheckBox> checkedDays = daysPanel.Controls.Cast<CheckBox>().Where(cb => cb.Checked);
                if (checkedDays.Any())
                {
                    // Sorted by enum value, with Sunday as 0: checking Friday and then Monday
                    // stores [Monday, Friday].
                    Task.DaysOfWeek = checkedDays.Select(cb => (DayOfWeek)cb.Tag).OrderBy(d => (int)d).ToList();
                }
                else
                {
                    Task.DaysOfWeek = ScheduledTask.NoDays;
                }
            }
            else
            {
                // Any frequency other than Weekly stores EveryDay whenever a box changes.
                Task.DaysOfWeek = ScheduledTask.EveryDay;
            }
        }

        /// <summary>
        /// Rebuilds the description from the action's base text plus whatever settings the task
        /// already holds. A user change of action first clears the shared UpdateName so one
        /// action's choice is not carried over to another.
        /// </summary>
        void taskActionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (null != sender)
            {
                Task.UpdateName = String.Empty;
                biosPackage = null;
            }
            // Starts from the action's description text; each case sets the settings button
            // caption and appends only what the task already holds.
            StringBuilder description = new StringBuilder(EnumHelper.GetDescription<TaskAction>((TaskAction)taskActionComboBox.SelectedValue));
            switch ((TaskAction)taskActionComboBox.SelectedValue)
            {
                case TaskAction.RcDelete:
                case TaskAction.RcInstall:
                    actionSettingsButton.Text = "Options...";
                    actionSettingsButton.Enabled = true;
                    break;
                case TaskAction.UpdateFirmware:
                    actionSettingsButton.Text = "Firmware...";
                    actionSettingsButton.Enabled = true;
                    if (!Task.Firmware.IsEmpty())
                    {
                        description.AppendFormat("\r\nFirmware: \"{0}\"\r\n", Task.Firmware);
                        description.AppendLine();
                    }
                    if (Task.DoFactory)
                    {
                        description.AppendLine("- Reset to facotry default first.");
                    }
                    if (Task.FwUpdateUsePeer)
                    {
                        if (!Task.FwUpdateHostId.IsEmpty())
                            description.AppendLine("- Get firmware from selected peer host.");
                        else
                            description.AppendLine("- Get firmware from available peer host.");
                    }
                    break;
                case TaskAction.DeployImage:
                    actionSettingsButton.Text = "Image...";
                    actionSettingsButton.Enabled = true;
                    if (!Task.ImageName.IsEmpty())
                    {
                        // Slashes are trimmed from both ends only for display; ImageName itself
                        // keeps them.
                        description.AppendFormat("\r\nImage: \"{0}\"", Task.ImageName.Trim('/', '\\'));
                    }
                    break;
                case TaskAction.ExecuteUpdate:
                    actionSettingsButton.Text = "Update...";
                    actionSettingsButton.Enabled = true;
                    if (!Task.UpdateName.IsEmpty())
                    {
                        description.AppendFormat("\r\nUpdate: \"{0}\"", Task.UpdateName);
                    }
                    break;
                case TaskAction.ApplyTemplateConfig:
                    actionSettingsButton.Text = "Template...";
                    actionSettingsButton.Enabled = true;
                    if (!Task.UpdateName.IsEmpty())
                    {
                        description.AppendFormat("\r\nTemplate: \"{0}\"", Task.UpdateName);
                    }
                    break;
                case TaskAction.DisplayRemoteMessage:
                    actionSettingsButton.Text = "Message...";
                    actionSettingsButton.Enabled = true;
                    if (!Task.MessageTitle.IsEmpty()) { description.AppendFormat("\r\nMessage: \"{0}\"", Task.MessageTitle); }
                    break;
                case TaskAction.FlashClientBios:
                    actionSettingsButton.Text = "BIOS Package...";
                    actionSettingsButton.Enabled = true;
                    if (!Task.UpdateName.IsEmpty())
                    {
                        // biosPackage is set only after a pick in the BIOS dialog during this
                        // session, so a loaded task shows just its UpdateName.
                        if (biosPackage != null)
                            description.Append("\r\nBIOS: \"" + biosPackage.Name + "\" (" + biosPackage.ModelString + " " + biosPackage.VersionString + ")");
                        else
                            description.Append("\r\nBIOS: \"" + Task.UpdateName + "\"");
                    }
                    else
                    {
                        description.Append("\r\nNO BIOS PACKAGE SELECTED");
                    }
                    break;
                // Actions without settings disable the button and get the generic caption.
                default:
                    actionSettingsButton.Text = "Settings...";
                    actionSettingsButton.Enabled = false;
                    break;
            }
            descriptionTextBox.Text = description.ToString();
        }

        /// <summary>
        /// Opens the settings dialog for the selected action and copies task values into it.
        /// Results are written back only when the dialog returns OK, and the description is then
        /// replaced with the base text plus the new selection. ValidateFields also calls this with
        /// null arguments.
        /// </summary>
        void taskSettingsButton_Click(object sender, EventArgs e)
        {
            StringBuilder description = new StringBuilder(EnumHelper.GetDescription<TaskAction>((TaskAction)taskActionComboBox.SelectedValue));
            switch ((TaskAction)taskActionComboBox.SelectedValue)
            {
                case TaskAction.RcDelete:
                case TaskAction.RcInstall:
                    // Deferral settings go from the task into the form, and come back only when
                    // the form returns OK.
                    using (DeferrableRebootOpForm rebootForm = new DeferrableRebootOpForm(true))
                    {
                        rebootForm.AcceptButtonText = "OK";

                        rebootForm.CanDefer = Task.CanDefer;
                        rebootForm.AcceptTimeout = Task.AcceptTimeout;
                        rebootForm.IdlePeriod = Task.IdlePeriod;

                        rebootForm.MaxDeferralTime = Task.MaxDeferralTime;

                        if (DialogResult.OK == rebootForm.ShowDialog(this))
                        {
                            Task.CanDefer = rebootForm.CanDefer;
                            Task.AcceptTimeout = rebootForm.AcceptTimeout;
                            Task.IdlePeriod = rebootForm.IdlePeriod;
                            Task.MaxDeferralTime = rebootForm.MaxDeferralTime;
                        }
                    }
                    break;
                case TaskAction.UpdateFirmware:
                    MessageBox.Show("Please make certain to select an appropriate firmware package for the target thin client(s). Thin clients should only be upgraded with compatible firmware versions.",
                        "Firmware Compatibility", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // A task for a single client opens the dialog for that client; group tasks and
                    // tasks without a client get the general dialog.
                    using (FirmwareDialog fwDialog = !Task.IsGroup && !Task.ClientId.IsEmpty() ? new FirmwareDialog(Task.ClientId) : new FirmwareDialog())
                    {
                        fwDialog.AcceptButtonText = "OK";
                        fwDialog.DoFactory = Task.DoFactory;
                        fwDialog.UsePeer = Task.FwUpdateUsePeer;
                        fwDialog.CanDefer = Task.CanDefer;
                        fwDialog.AcceptTimeout = Task.AcceptTimeout;
                        fwDialog.IdlePeriod = Task.IdlePeriod;
                        fwDialog.OnReboot = Task.OnReboot;
                        fwDialog.MaxDeferralTime = Task.MaxDeferralTime;
                        fwDialog.SelectedFirmwareName = Task.Firmware;

                        if (DialogResult.OK == fwDialog.ShowDialog(this))
                        {
                            Task.Firmware = fwDialog.SelectedFirmwareName;
                            Task.DoFactory = fwDialog.DoFactory;
                            Task.FwUpdateUsePeer = fwDialog.UsePeer;
                            // The peer host id is kept only while peer download is on; turning
                            // peer download off clears any earlier host.
                            Task.FwUpdateHostId = fwDialog.UsePeer ? fwDialog.SelectedHostId : String.Empty;
                            Task.CanDefer = fwDialog.CanDefer;
                            Task.AcceptTimeout = fwDialog.AcceptTimeout;
                            Task.IdlePeriod = fwDialog.IdlePeriod;
                            Task.OnReboot = fwDialog.OnReboot;
                            Task.MaxDeferralTime = fwDialog.MaxDeferralTime;

                            if (!Task.Firmware.IsEmpty())
                            {
                                description.AppendFormat("\r\nFirmware: \"{0}\"\r\n", Task.Firmware);
                                description.AppendLine();
                            }
                            if (Task.DoFactory)
                            {
                                description.AppendLine("- Reset to facotry default first.");
                            }
                            if (Task.FwUpdateUsePeer)
                            {
                                if (!Task.FwUpdateHostId.IsEmpty())
                                    description.AppendLine("- Get firmware from selected peer host.");
                                else
                                    description.AppendLine("- Get firmware from available peer host.");
                            }

                        }
                    }
                    break;
                case TaskAction.DeployImage:
                    // The dialog is created here and then disposed by the using block below.
                    Recovery.ImageDlg imageDlg = new Recovery.ImageDlg() { Title = "Select the System Image File" };

                    using (Recovery.ImageDlg imgDlg1 = imageDlg)
                    {
                        if (imgDlg1.ShowRestore(true))
                        {
                            // An image store selection keeps a relative path; any other file keeps
                            // its file name plus the username and password entered in the dialog.
                            if (imgDlg1.IsImageStorePath)
                            {
                                Task.ImageName = imgDlg1.RelativePath;
                            }
                            else
                            {
                                Task.ImageName = imgDlg1.FileName;
                                Task.Username = imgDlg1.Username;
                                Task.Password = imgDlg1.Password;
                            }
                            if (!Task.ImageName.IsEmpty()) { description.AppendFormat("\r\nImage: \"{0}\"", Task.ImageName.Trim('/', '\\')); }
                        }
                    }
                    break;
                case TaskAction.ExecuteUpdate:
                    using (WinClientUpdate.UpdateListForm updateListForm = new WinClientUpdate.UpdateListForm(WinClientUpdate.UpdateListForm.Mode.Select))
                    {
                        if (DialogResult.OK == updateListForm.ShowDialog(this))
                        {
                            // The chosen update goes into UpdateName, the field also used for
                            // templates and BIOS packages.
                            Task.UpdateName = updateListForm.SelectedUpdate.Name;
                            if (!Task.UpdateName.IsEmpty())
                            {
                                description.AppendFormat("\r\nUpdate: \"{0}\"", Task.UpdateName);
                            }
                        }
                    }
                    break;
                case TaskAction.ApplyTemplateConfig:
                    // The template choice is saved only if the reboot options form that follows is
                    // also accepted; cancelling either one leaves UpdateName and the deferral
                    // settings as they were.
                    using (ClientConfiguration.CfgTemplateDlg cfgTemplateDlg = new ClientConfiguration.CfgTemplateDlg(ClientPlatform.Unknown, ClientConfiguration.CfgTemplateDlg.Mode.Apply))
                    {
                        if (DialogResult.OK == cfgTemplateDlg.ShowDialog(this))
                        {
                            using (DeferrableRebootOpForm rebootForm = new DeferrableRebootOpForm(true))
                            {
                                rebootForm.AcceptButtonText = "OK";

                                rebootForm.CanDefer = Task.CanDefer;
                                rebootForm.AcceptTimeout = Task.AcceptTimeout;
                                rebootForm.IdlePeriod = Task.IdlePeriod;
                                rebootForm.MaxDeferralTime = Task.MaxDeferralTime;

                                if (DialogResult.OK == rebootForm.ShowDialog(this))
                                {
                                    Task.UpdateName = cfgTemplateDlg.TemplateName;
                                    if (!Task.UpdateName.IsEmpty())
                                    {
                                        description.AppendFormat("\r\nTemplate: \"{0}\"", Task.UpdateName);
                                    }
                                    Task.CanDefer = rebootForm.CanDefer;
                                    Task.AcceptTimeout = rebootForm.AcceptTimeout;
                                    Task.IdlePeriod = rebootForm.IdlePeriod;
                                    Task.MaxDeferralTime = rebootForm.MaxDeferralTime;
                                }
                            }
                        }
                    }
                    break;
                case TaskAction.DisplayRemoteMessage:
                    using (var msgDlg = new ClientConfiguration.DisplayRemoteMsgDlg(Task.MessageType, Task.MessageTitle, Task.MessageContent))
                    {
                        // Cancelling returns before the description is rewritten, so the box keeps
                        // its current text.
                        if (DialogResult.OK != msgDlg.ShowDialog(this)) return;
                        Task.MessageType = msgDlg.MessageType;
                        Task.MessageTitle = msgDlg.MessageTitle;
                        Task.MessageContent = msgDlg.MessageContent;
                    }
                    break;
                case TaskAction.FlashClientBios:

                    // Uses the same client-specific choice as the firmware dialog. Both the name
                    // and the package object are kept, so the description can show model and
                    // version.
                    using (BiosPackageDialog biosDialog = !Task.IsGroup && !Task.ClientId.IsEmpty() ? new BiosPackageDialog(Task.ClientId, true) : new BiosPackageDialog(true))
                    {
                        if (DialogResult.OK == biosDialog.ShowDialog(this))
                        {

                            Task.UpdateName = biosDialog.SelectedBiosName;
                            biosPackage = biosDialog.SelectedBiosPackage;

                            if (!Task.UpdateName.IsEmpty())
                            {
                                if (biosPackage != null)
                                    description.Append("\r\nBIOS: \"" + biosPackage.Name +"\" (" + biosPackage.ModelString + " " + biosPackage.VersionString + ")");
                                else
                                    description.Append("\r\nBIOS: \"" + Task.UpdateName + "\"");
                            }
                            else
                            {
                                description.Append("\r\nNO BIOS PACKAGE SELECTED");
                            }

                        }
                    }
                    break;
            }
            descriptionTextBox.Text = description.ToString();
        }

        /// <summary>
        /// On a passing validation the form closes with DialogResult.OK, and when e is a
        /// KeyEventArgs the key press is also marked handled and suppressed. On failure the form
        /// stays open for corrections.
        /// </summary>
        void okButton_Click(object sender, EventArgs e)
        {
            // This compares the exact type, so a subclass of KeyEventArgs is treated like a plain
            // click.
            var kargs = e.GetType() == typeof(KeyEventArgs) ? e as KeyEventArgs : null;
            if (ValidateFields())
            {
                if (kargs != null)
                {
                    kargs.SuppressKeyPress = true;
                    kargs.Handled = true;
                }
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true; base.Dispose then releases the
            // form and its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditTaskForm));
            this.label1 = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.taskActionComboBox = new System.Windows.Forms.ComboBox();
            this.startTimePicker = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.startDatePicker = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.daysPanel = new System.Windows.Forms.Panel();
            this.sunCheckBox = new System.Windows.Forms.CheckBox();
            this.satCheckBox = new System.Windows.Forms.CheckBox();
            this.friCheckBox = new System.Windows.Forms.CheckBox();
            this.thurCheckBox = new System.Windows.Forms.CheckBox();
            this.wedCheckBox = new System.Windows.Forms.CheckBox();
            this.tueCheckBox = new System.Windows.Forms.CheckBox();
            this.monCheckBox = new System.Windows.Forms.CheckBox();
            this.frequencyComboBox = new System.Windows.Forms.ComboBox();
            this.lTaskType = new System.Windows.Forms.Label();
            this.descriptionTextBox = new System.Windows.Forms.TextBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.actionSettingsButton = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.intervalNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.advancedSettingsButton = new System.Windows.Forms.Button();
            this.intervalPanel = new System.Windows.Forms.Panel();
            this.daysPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.intervalNumericUpDown)).BeginInit();
            this.intervalPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 21);
            this.label1.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Task &Name:";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.nameTextBox.Location = new System.Drawing.Point(83, 18);
            this.nameTextBox.Margin = new System.Windows.Forms.Padding(3, 3, 12, 3);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(259, 20);
            this.nameTextBox.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 49);
            this.label2.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "&Frequency:";
            // 
            // taskActionComboBox
            // 
            this.taskActionComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.taskActionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.taskActionComboBox.FormattingEnabled = true;
            this.taskActionComboBox.Location = new System.Drawing.Point(83, 229);
            this.taskActionComboBox.Margin = new System.Windows.Forms.Padding(5);
            this.taskActionComboBox.Name = "taskActionComboBox";
            this.taskActionComboBox.Size = new System.Drawing.Size(259, 21);
            this.taskActionComboBox.TabIndex = 12;
            // 
            // startTimePicker
            // 
            this.startTimePicker.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.startTimePicker.CustomFormat = "h:mm tt";
            this.startTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.startTimePicker.Location = new System.Drawing.Point(83, 107);
            this.startTimePicker.Margin = new System.Windows.Forms.Padding(5);
            this.startTimePicker.Name = "startTimePicker";
            this.startTimePicker.ShowUpDown = true;
            this.startTimePicker.Size = new System.Drawing.Size(259, 20);
            this.startTimePicker.TabIndex = 8;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 111);
            this.label3.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Start &Time:";
            // 
            // startDatePicker
            // 
            this.startDatePicker.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.startDatePicker.Location = new System.Drawing.Point(83, 77);
            this.startDatePicker.Margin = new System.Windows.Forms.Padding(5);
            this.startDatePicker.Name = "startDatePicker";
            this.startDatePicker.Size = new System.Drawing.Size(259, 20);
            this.startDatePicker.TabIndex = 6;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 81);
            this.label4.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(58, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "Start &Date:";
            // 
            // daysPanel
            // 
            this.daysPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.daysPanel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.daysPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.daysPanel.Controls.Add(this.sunCheckBox);
            this.daysPanel.Controls.Add(this.satCheckBox);
            this.daysPanel.Controls.Add(this.friCheckBox);
            this.daysPanel.Controls.Add(this.thurCheckBox);
            this.daysPanel.Controls.Add(this.wedCheckBox);
            this.daysPanel.Controls.Add(this.tueCheckBox);
            this.daysPanel.Controls.Add(this.monCheckBox);
            this.daysPanel.Enabled = false;
            this.daysPanel.Location = new System.Drawing.Point(12, 165);
            this.daysPanel.Name = "daysPanel";
            this.daysPanel.Size = new System.Drawing.Size(330, 56);
            this.daysPanel.TabIndex = 10;
            // 
            // sunCheckBox
            // 
            this.sunCheckBox.AutoSize = true;
            this.sunCheckBox.Location = new System.Drawing.Point(12, 7);
            this.sunCheckBox.Name = "sunCheckBox";
            this.sunCheckBox.Size = new System.Drawing.Size(62, 17);
            this.sunCheckBox.TabIndex = 0;
            this.sunCheckBox.Tag = "";
            this.sunCheckBox.Text = "S&unday";
            this.sunCheckBox.UseVisualStyleBackColor = true;
            // 
            // satCheckBox
            // 
            this.satCheckBox.AutoSize = true;
            this.satCheckBox.Location = new System.Drawing.Point(157, 30);
            this.satCheckBox.Name = "satCheckBox";
            this.satCheckBox.Size = new System.Drawing.Size(68, 17);
            this.satCheckBox.TabIndex = 6;
            this.satCheckBox.Text = "&Saturday";
            this.satCheckBox.UseVisualStyleBackColor = true;
            // 
            // friCheckBox
            // 
            this.friCheckBox.AutoSize = true;
            this.friCheckBox.Location = new System.Drawing.Point(88, 30);
            this.friCheckBox.Name = "friCheckBox";
            this.friCheckBox.Size = new System.Drawing.Size(54, 17);
            this.friCheckBox.TabIndex = 5;
            this.friCheckBox.Text = "&Friday";
            this.friCheckBox.UseVisualStyleBackColor = true;
            // 
            // thurCheckBox
            // 
            this.thurCheckBox.AutoSize = true;
            this.thurCheckBox.Location = new System.Drawing.Point(12, 30);
            this.thurCheckBox.Name = "thurCheckBox";
            this.thurCheckBox.Size = new System.Drawing.Size(70, 17);
            this.thurCheckBox.TabIndex = 4;
            this.thurCheckBox.Text = "T&hursday";
            this.thurCheckBox.UseVisualStyleBackColor = true;
            // 
            // wedCheckBox
            // 
            this.wedCheckBox.AutoSize = true;
            this.wedCheckBox.Location = new System.Drawing.Point(231, 7);
            this.wedCheckBox.Name = "wedCheckBox";
            this.wedCheckBox.Size = new System.Drawing.Size(83, 17);
            this.wedCheckBox.TabIndex = 3;
            this.wedCheckBox.Text = "&Wednesday";
            this.wedCheckBox.UseVisualStyleBackColor = true;
            // 
            // tueCheckBox
            // 
            this.tueCheckBox.AutoSize = true;
            this.tueCheckBox.Location = new System.Drawing.Point(158, 7);
            this.tueCheckBox.Name = "tueCheckBox";
            this.tueCheckBox.Size = new System.Drawing.Size(67, 17);
            this.tueCheckBox.TabIndex = 2;
            this.tueCheckBox.Text = "&Tuesday";
            this.tueCheckBox.UseVisualStyleBackColor = true;
            // 
            // monCheckBox
            // 
            this.monCheckBox.AutoSize = true;
            this.monCheckBox.Location = new System.Drawing.Point(88, 7);
            this.monCheckBox.Name = "monCheckBox";
            this.monCheckBox.Size = new System.Drawing.Size(64, 17);
            this.monCheckBox.TabIndex = 1;
            this.monCheckBox.Text = "&Monday";
            this.monCheckBox.UseVisualStyleBackColor = true;
            // 
            // frequencyComboBox
            // 
            this.frequencyComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.frequencyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.frequencyComboBox.FormattingEnabled = true;
            this.frequencyComboBox.Location = new System.Drawing.Point(83, 46);
            this.frequencyComboBox.Margin = new System.Windows.Forms.Padding(5);
            this.frequencyComboBox.Name = "frequencyComboBox";
            this.frequencyComboBox.Size = new System.Drawing.Size(178, 21);
            this.frequencyComboBox.TabIndex = 3;
            // 
            // lTaskType
            // 
            this.lTaskType.AutoSize = true;
            this.lTaskType.Location = new System.Drawing.Point(9, 232);
            this.lTaskType.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.lTaskType.Name = "lTaskType";
            this.lTaskType.Size = new System.Drawing.Size(67, 13);
            this.lTaskType.TabIndex = 11;
            this.lTaskType.Text = "Task &Action:";
            // 
            // descriptionTextBox
            // 
            this.descriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.descriptionTextBox.BackColor = System.Drawing.SystemColors.ControlLight;
            this.descriptionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.descriptionTextBox.Location = new System.Drawing.Point(83, 289);
            this.descriptionTextBox.Margin = new System.Windows.Forms.Padding(5);
            this.descriptionTextBox.Multiline = true;
            this.descriptionTextBox.Name = "descriptionTextBox";
            this.descriptionTextBox.ReadOnly = true;
            this.descriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.descriptionTextBox.Size = new System.Drawing.Size(259, 64);
            this.descriptionTextBox.TabIndex = 15;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(267, 361);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 17;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(186, 361);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 16;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(9, 291);
            this.label5.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(63, 13);
            this.label5.TabIndex = 14;
            this.label5.Text = "Description:";
            // 
            // actionSettingsButton
            // 
            this.actionSettingsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.actionSettingsButton.Enabled = false;
            this.actionSettingsButton.Location = new System.Drawing.Point(267, 258);
            this.actionSettingsButton.Name = "actionSettingsButton";
            this.actionSettingsButton.Size = new System.Drawing.Size(75, 23);
            this.actionSettingsButton.TabIndex = 13;
            this.actionSettingsButton.Text = "&Settings...";
            this.actionSettingsButton.UseVisualStyleBackColor = true;
            this.actionSettingsButton.Click += new System.EventHandler(this.taskSettingsButton_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(195, 9);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(44, 13);
            this.label6.TabIndex = 2;
            this.label6.Text = "Minutes";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(9, 9);
            this.label7.Margin = new System.Windows.Forms.Padding(5);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(45, 13);
            this.label7.TabIndex = 0;
            this.label7.Text = "&Interval:";
            // 
            // intervalNumericUpDown
            // 
            this.intervalNumericUpDown.Location = new System.Drawing.Point(83, 7);
            this.intervalNumericUpDown.Margin = new System.Windows.Forms.Padding(5);
            this.intervalNumericUpDown.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.intervalNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.intervalNumericUpDown.Name = "intervalNumericUpDown";
            this.intervalNumericUpDown.Size = new System.Drawing.Size(104, 20);
            this.intervalNumericUpDown.TabIndex = 1;
            this.intervalNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // advancedSettingsButton
            // 
            this.advancedSettingsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.advancedSettingsButton.Enabled = false;
            this.advancedSettingsButton.Location = new System.Drawing.Point(267, 44);
            this.advancedSettingsButton.Name = "advancedSettingsButton";
            this.advancedSettingsButton.Size = new System.Drawing.Size(75, 23);
            this.advancedSettingsButton.TabIndex = 4;
            this.advancedSettingsButton.Text = "&Settings...";
            this.advancedSettingsButton.UseVisualStyleBackColor = true;
            this.advancedSettingsButton.Visible = false;
            this.advancedSettingsButton.Click += new System.EventHandler(this.advancedSettingsButton_Click);
            // 
            // intervalPanel
            // 
            this.intervalPanel.Controls.Add(this.intervalNumericUpDown);
            this.intervalPanel.Controls.Add(this.label7);
            this.intervalPanel.Controls.Add(this.label6);
            this.intervalPanel.Enabled = false;
            this.intervalPanel.Location = new System.Drawing.Point(0, 130);
            this.intervalPanel.Name = "intervalPanel";
            this.intervalPanel.Size = new System.Drawing.Size(356, 37);
            this.intervalPanel.TabIndex = 9;
            // 
            // EditTaskForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(354, 396);
            this.Controls.Add(this.daysPanel);
            this.Controls.Add(this.intervalPanel);
            this.Controls.Add(this.advancedSettingsButton);
            this.Controls.Add(this.actionSettingsButton);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.descriptionTextBox);
            this.Controls.Add(this.frequencyComboBox);
            this.Controls.Add(this.lTaskType);
            this.Controls.Add(this.startTimePicker);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.startDatePicker);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.taskActionComboBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditTaskForm";
            this.ShowIcon = false;
            this.Text = "  Scheduled Task";
            this.Load += new System.EventHandler(this.EditTaskForm_Load);
            this.daysPanel.ResumeLayout(false);
            this.daysPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.intervalNumericUpDown)).EndInit();
            this.intervalPanel.ResumeLayout(false);
            this.intervalPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #endregion
    }
}
