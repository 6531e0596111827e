using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using Brimelio.Manager.Common;
using Brimelio.Controls;

namespace Brimelio.Manager.Console.TaskWizard
{
    partial class AddTaskForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddTaskForm));
            this.backButton = new System.Windows.Forms.Button();
            this.nextButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.canDeferCheckBox = new System.Windows.Forms.CheckBox();
            this.maxDeferralLabel = new System.Windows.Forms.Label();
            this.maxDeferralTimeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.afterIdleCheckBox = new System.Windows.Forms.CheckBox();
            this.idlePeriodNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.acceptTimeoutNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.acceptTimeoutLabel = new System.Windows.Forms.Label();
            this.panelManager = new Brimelio.Controls.PanelManager();
            this.taskPanel = new Brimelio.Controls.ManagedPanel();
            this.actionDescriptionLabel = new System.Windows.Forms.Label();
            this.taskNameTextBox = new System.Windows.Forms.TextBox();
            this.taskNameLabel = new System.Windows.Forms.Label();
            this.taskActionComboBox = new System.Windows.Forms.ComboBox();
            this.taskActionLabel = new System.Windows.Forms.Label();
            this.deferralOptionsPanel = new Brimelio.Controls.ManagedPanel();
            this.label4 = new System.Windows.Forms.Label();
            this.maxDeferralMinutesLabel = new System.Windows.Forms.Label();
            this.idleMinutesLabel = new System.Windows.Forms.Label();
            this.acceptTimeoutSecondsLabel = new System.Windows.Forms.Label();
            this.schedulePanel = new Brimelio.Controls.ManagedPanel();
            this.weeklyDaysGroupBox = new System.Windows.Forms.GroupBox();
            this.sunCheckBox = new System.Windows.Forms.CheckBox();
            this.satCheckBox = new System.Windows.Forms.CheckBox();
            this.friCheckBox = new System.Windows.Forms.CheckBox();
            this.thurCheckBox = new System.Windows.Forms.CheckBox();
            this.wedCheckBox = new System.Windows.Forms.CheckBox();
            this.tueCheckBox = new System.Windows.Forms.CheckBox();
            this.monCheckBox = new System.Windows.Forms.CheckBox();
            this.intervalPanel = new System.Windows.Forms.Panel();
            this.intervalNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.intervalLabel = new System.Windows.Forms.Label();
            this.minutesLabel = new System.Windows.Forms.Label();
            this.frequencyComboBox = new System.Windows.Forms.ComboBox();
            this.frequencyLabel = new System.Windows.Forms.Label();
            this.startTimePicker = new System.Windows.Forms.DateTimePicker();
            this.startTimeLabel = new System.Windows.Forms.Label();
            this.startDatePicker = new System.Windows.Forms.DateTimePicker();
            this.startDateLabel = new System.Windows.Forms.Label();
            this.summaryPanel = new Brimelio.Controls.ManagedPanel();
            this.summaryOccurrenceLabel = new System.Windows.Forms.Label();
            this.summaryOperationLabel = new System.Windows.Forms.Label();
            this.summaryNameLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.headerPanel = new Brimelio.Controls.HeaderPanel();
            ((System.ComponentModel.ISupportInitialize)(this.maxDeferralTimeNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.idlePeriodNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.acceptTimeoutNumericUpDown)).BeginInit();
            this.panelManager.SuspendLayout();
            this.taskPanel.SuspendLayout();
            this.deferralOptionsPanel.SuspendLayout();
            this.schedulePanel.SuspendLayout();
            this.weeklyDaysGroupBox.SuspendLayout();
            this.intervalPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.intervalNumericUpDown)).BeginInit();
            this.summaryPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // backButton
            // 
            this.backButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.backButton.Enabled = false;
            this.backButton.Location = new System.Drawing.Point(167, 262);
            this.backButton.Margin = new System.Windows.Forms.Padding(5);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(75, 23);
            this.backButton.TabIndex = 2;
            this.backButton.Text = "< &Back";
            this.backButton.UseVisualStyleBackColor = true;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // nextButton
            // 
            this.nextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.nextButton.Location = new System.Drawing.Point(247, 262);
            this.nextButton.Margin = new System.Windows.Forms.Padding(5);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new System.Drawing.Size(75, 23);
            this.nextButton.TabIndex = 3;
            this.nextButton.Text = NextButtonText;
            this.nextButton.UseVisualStyleBackColor = true;
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(332, 262);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(5);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // canDeferCheckBox
            // 
            this.canDeferCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.canDeferCheckBox.AutoSize = true;
            this.canDeferCheckBox.Location = new System.Drawing.Point(67, 56);
            this.canDeferCheckBox.Margin = new System.Windows.Forms.Padding(3, 9, 3, 3);
            this.canDeferCheckBox.Name = "canDeferCheckBox";
            this.canDeferCheckBox.Size = new System.Drawing.Size(217, 17);
            this.canDeferCheckBox.TabIndex = 42;
            this.canDeferCheckBox.Text = "Allow user to postpone shutdown/reboot";
            this.toolTip1.SetToolTip(this.canDeferCheckBox, "Enable this option to allow the user to postpone the shutdown/reboot until a more convenient time.");
            this.canDeferCheckBox.UseVisualStyleBackColor = true;
            this.canDeferCheckBox.CheckedChanged += new System.EventHandler(this.canDeferCheckBox_CheckedChanged);
            // 
            // maxDeferralLabel
            // 
            this.maxDeferralLabel.AutoSize = true;
            this.maxDeferralLabel.Location = new System.Drawing.Point(71, 156);
            this.maxDeferralLabel.Name = "maxDeferralLabel";
            this.maxDeferralLabel.Size = new System.Drawing.Size(120, 13);
            this.maxDeferralLabel.TabIndex = 51;
            this.maxDeferralLabel.Text = "Maximum Deferral Time:";
            this.toolTip1.SetToolTip(this.maxDeferralLabel, resources.GetString("maxDeferralLabel.ToolTip"));
            this.maxDeferralLabel.Visible = false;
            // 
            // maxDeferralTimeNumericUpDown
            // 
            this.maxDeferralTimeNumericUpDown.Enabled = false;
            this.maxDeferralTimeNumericUpDown.Location = new System.Drawing.Point(197, 154);
            this.maxDeferralTimeNumericUpDown.Margin = new System.Windows.Forms.Padding(3, 12, 3, 3);
            this.maxDeferralTimeNumericUpDown.Maximum = new decimal(new int[] {1440, 0, 0, 0});
            this.maxDeferralTimeNumericUpDown.Name = "maxDeferralTimeNumericUpDown";
            this.maxDeferralTimeNumericUpDown.Size = new System.Drawing.Size(56, 20);
            this.maxDeferralTimeNumericUpDown.TabIndex = 49;
            this.toolTip1.SetToolTip(this.maxDeferralTimeNumericUpDown, resources.GetString("maxDeferralTimeNumericUpDown.ToolTip"));
            this.maxDeferralTimeNumericUpDown.Visible = false;
            // 
            // afterIdleCheckBox
            // 
            this.afterIdleCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.afterIdleCheckBox.AutoSize = true;
            this.afterIdleCheckBox.Location = new System.Drawing.Point(67, 120);
            this.afterIdleCheckBox.Name = "afterIdleCheckBox";
            this.afterIdleCheckBox.Size = new System.Drawing.Size(162, 17);
            this.afterIdleCheckBox.TabIndex = 48;
            this.afterIdleCheckBox.Text = "Proceed after device idle for:";
            this.toolTip1.SetToolTip(this.afterIdleCheckBox, resources.GetString("afterIdleCheckBox.ToolTip"));
            this.afterIdleCheckBox.UseVisualStyleBackColor = true;
            this.afterIdleCheckBox.CheckedChanged += new System.EventHandler(this.afterIdleCheckBox_CheckedChanged);
            // 
            // idlePeriodNumericUpDown
            // 
            this.idlePeriodNumericUpDown.Enabled = false;
            this.idlePeriodNumericUpDown.Location = new System.Drawing.Point(235, 119);
            this.idlePeriodNumericUpDown.Margin = new System.Windows.Forms.Padding(3, 12, 3, 3);
            this.idlePeriodNumericUpDown.Maximum = new decimal(new int[] {1440, 0, 0, 0});
            this.idlePeriodNumericUpDown.Name = "idlePeriodNumericUpDown";
            this.idlePeriodNumericUpDown.Size = new System.Drawing.Size(56, 20);
            this.idlePeriodNumericUpDown.TabIndex = 46;
            this.toolTip1.SetToolTip(this.idlePeriodNumericUpDown, "Specify an idle timeout period in minutes.  The shutdown will only proceed\r\nif o" +
        "r after the device has not received any user input for the specified length of ti" +
        "me.\r\nMaximum: 1440 minutes (24 hours)");
            // 
            // acceptTimeoutNumericUpDown
            // 
            this.acceptTimeoutNumericUpDown.Enabled = false;
            this.acceptTimeoutNumericUpDown.Location = new System.Drawing.Point(189, 82);
            this.acceptTimeoutNumericUpDown.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.acceptTimeoutNumericUpDown.Maximum = new decimal(new int[] {120, 0, 0, 0});
            this.acceptTimeoutNumericUpDown.Name = "acceptTimeoutNumericUpDown";
            this.acceptTimeoutNumericUpDown.Size = new System.Drawing.Size(56, 20);
            this.acceptTimeoutNumericUpDown.TabIndex = 44;
            this.toolTip1.SetToolTip(this.acceptTimeoutNumericUpDown, "Specify the amount of time to wait for user response before the prompt is automat" +
        "ically accepted,\r\nand the system proceeds with the shutdown.  Default: 30 second" +
        "s, Maximum: 120 seconds");
            this.acceptTimeoutNumericUpDown.Value = new decimal(new int[] {30, 0, 0, 0});
            // 
            // acceptTimeoutLabel
            // 
            this.acceptTimeoutLabel.AutoSize = true;
            this.acceptTimeoutLabel.Location = new System.Drawing.Point(91, 84);
            this.acceptTimeoutLabel.Name = "acceptTimeoutLabel";
            this.acceptTimeoutLabel.Size = new System.Drawing.Size(92, 13);
            this.acceptTimeoutLabel.TabIndex = 43;
            this.acceptTimeoutLabel.Text = "Auto-accept after:";
            this.toolTip1.SetToolTip(this.acceptTimeoutLabel, "Specify the amount of time to wait for user response before the prompt is automat" +
        "ically accepted,\r\nand the system proceeds with the shutdown.  Default: 30 second" +
        "s, Maximum: 120 seconds");
            // 
            // panelManager
            // 
            this.panelManager.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelManager.BorderSides = Brimelio.Controls.BorderSide.Left | Brimelio.Controls.BorderSide.Right;
            this.panelManager.Controls.Add(this.taskPanel);
            this.panelManager.Controls.Add(this.deferralOptionsPanel);
            this.panelManager.Controls.Add(this.schedulePanel);
            this.panelManager.Controls.Add(this.summaryPanel);
            this.panelManager.Location = new System.Drawing.Point(0, 60);
            this.panelManager.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panelManager.Name = "panelManager";
            this.panelManager.SelectedIndex = 0;
            this.panelManager.SelectedPanel = this.taskPanel;
            this.panelManager.Size = new System.Drawing.Size(414, 194);
            this.panelManager.TabIndex = 0;
            this.panelManager.SelectedIndexChanged += new System.EventHandler(this.panelManager_SelectedIndexChanged);
            // 
            // taskPanel
            // 
            this.taskPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.taskPanel.Controls.Add(this.actionDescriptionLabel);
            this.taskPanel.Controls.Add(this.taskNameTextBox);
            this.taskPanel.Controls.Add(this.taskNameLabel);
            this.taskPanel.Controls.Add(this.taskActionComboBox);
            this.taskPanel.Controls.Add(this.taskActionLabel);
            this.taskPanel.Location = new System.Drawing.Point(0, 0);
            this.taskPanel.Name = "taskPanel";
            this.taskPanel.Size = new System.Drawing.Size(414, 194);
            // 
            // actionDescriptionLabel
            // 
            this.actionDescriptionLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.actionDescriptionLabel.Location = new System.Drawing.Point(22, 112);
            this.actionDescriptionLabel.Name = "actionDescriptionLabel";
            this.actionDescriptionLabel.Size = new System.Drawing.Size(378, 71);
            this.actionDescriptionLabel.TabIndex = 4;
            // 
            // taskNameTextBox
            // 
            this.taskNameTextBox.Location = new System.Drawing.Point(13, 34);
            this.taskNameTextBox.Margin = new System.Windows.Forms.Padding(5);
            this.taskNameTextBox.Name = "taskNameTextBox";
            this.taskNameTextBox.Size = new System.Drawing.Size(387, 20);
            this.taskNameTextBox.TabIndex = 1;
            // 
            // taskNameLabel
            // 
            this.taskNameLabel.AutoSize = true;
            this.taskNameLabel.Location = new System.Drawing.Point(12, 16);
            this.taskNameLabel.Margin = new System.Windows.Forms.Padding(5);
            this.taskNameLabel.Name = "taskNameLabel";
            this.taskNameLabel.Size = new System.Drawing.Size(38, 13);
            this.taskNameLabel.TabIndex = 0;
            this.taskNameLabel.Text = "&Name:";
            // 
            // taskActionComboBox
            // 
            this.taskActionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.taskActionComboBox.FormattingEnabled = true;
            this.taskActionComboBox.Location = new System.Drawing.Point(13, 86);
            this.taskActionComboBox.Margin = new System.Windows.Forms.Padding(5);
            this.taskActionComboBox.Name = "taskActionComboBox";
            this.taskActionComboBox.Size = new System.Drawing.Size(240, 21);
            this.taskActionComboBox.TabIndex = 3;
            this.taskActionComboBox.SelectedIndexChanged += new System.EventHandler(this.taskActionComboBox_SelectedIndexChanged);
            // 
            // taskActionLabel
            // 
            this.taskActionLabel.AutoSize = true;
            this.taskActionLabel.Location = new System.Drawing.Point(12, 68);
            this.taskActionLabel.Margin = new System.Windows.Forms.Padding(5);
            this.taskActionLabel.Name = "taskActionLabel";
            this.taskActionLabel.Size = new System.Drawing.Size(40, 13);
            this.taskActionLabel.TabIndex = 2;
            this.taskActionLabel.Text = "&Action:";
            // 
            // deferralOptionsPanel
            // 
            this.deferralOptionsPanel.Controls.Add(this.label4);
            this.deferralOptionsPanel.Controls.Add(this.canDeferCheckBox);
            this.deferralOptionsPanel.Controls.Add(this.maxDeferralLabel);
            this.deferralOptionsPanel.Controls.Add(this.maxDeferralMinutesLabel);
            this.deferralOptionsPanel.Controls.Add(this.maxDeferralTimeNumericUpDown);
            this.deferralOptionsPanel.Controls.Add(this.afterIdleCheckBox);
            this.deferralOptionsPanel.Controls.Add(this.idleMinutesLabel);
            this.deferralOptionsPanel.Controls.Add(this.idlePeriodNumericUpDown);
            this.deferralOptionsPanel.Controls.Add(this.acceptTimeoutSecondsLabel);
            this.deferralOptionsPanel.Controls.Add(this.acceptTimeoutNumericUpDown);
            this.deferralOptionsPanel.Controls.Add(this.acceptTimeoutLabel);
            this.deferralOptionsPanel.Location = new System.Drawing.Point(0, 0);
            this.deferralOptionsPanel.Name = "deferralOptionsPanel";
            this.deferralOptionsPanel.Size = new System.Drawing.Size(414, 194);
            this.deferralOptionsPanel.Text = "Deferral Options";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(51, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(313, 13);
            this.label4.TabIndex = 52;
            this.label4.Text = "NOTE: Deferral options are only supported with Linux thin clients.";
            // 
            // maxDeferralMinutesLabel
            // 
            this.maxDeferralMinutesLabel.AutoSize = true;
            this.maxDeferralMinutesLabel.Location = new System.Drawing.Point(259, 156);
            this.maxDeferralMinutesLabel.Name = "maxDeferralMinutesLabel";
            this.maxDeferralMinutesLabel.Size = new System.Drawing.Size(43, 13);
            this.maxDeferralMinutesLabel.TabIndex = 50;
            this.maxDeferralMinutesLabel.Text = "minutes";
            this.maxDeferralMinutesLabel.Visible = false;
            // 
            // idleMinutesLabel
            // 
            this.idleMinutesLabel.AutoSize = true;
            this.idleMinutesLabel.Location = new System.Drawing.Point(297, 121);
            this.idleMinutesLabel.Name = "idleMinutesLabel";
            this.idleMinutesLabel.Size = new System.Drawing.Size(43, 13);
            this.idleMinutesLabel.TabIndex = 47;
            this.idleMinutesLabel.Text = "minutes";
            // 
            // acceptTimeoutSecondsLabel
            // 
            this.acceptTimeoutSecondsLabel.AutoSize = true;
            this.acceptTimeoutSecondsLabel.Location = new System.Drawing.Point(251, 84);
            this.acceptTimeoutSecondsLabel.Name = "acceptTimeoutSecondsLabel";
            this.acceptTimeoutSecondsLabel.Size = new System.Drawing.Size(47, 13);
            this.acceptTimeoutSecondsLabel.TabIndex = 45;
            this.acceptTimeoutSecondsLabel.Text = "seconds";
            // 
            // schedulePanel
            // 
            this.schedulePanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.schedulePanel.Controls.Add(this.weeklyDaysGroupBox);
            this.schedulePanel.Controls.Add(this.intervalPanel);
            this.schedulePanel.Controls.Add(this.frequencyComboBox);
            this.schedulePanel.Controls.Add(this.frequencyLabel);
            this.schedulePanel.Controls.Add(this.startTimePicker);
            this.schedulePanel.Controls.Add(this.startTimeLabel);
            this.schedulePanel.Controls.Add(this.startDatePicker);
            this.schedulePanel.Controls.Add(this.startDateLabel);
            this.schedulePanel.Location = new System.Drawing.Point(0, 0);
            this.schedulePanel.Name = "schedulePanel";
            this.schedulePanel.Size = new System.Drawing.Size(414, 194);
            this.schedulePanel.Text = "One-time";
            // 
            // weeklyDaysGroupBox
            // 
            this.weeklyDaysGroupBox.Controls.Add(this.sunCheckBox);
            this.weeklyDaysGroupBox.Controls.Add(this.satCheckBox);
            this.weeklyDaysGroupBox.Controls.Add(this.friCheckBox);
            this.weeklyDaysGroupBox.Controls.Add(this.thurCheckBox);
            this.weeklyDaysGroupBox.Controls.Add(this.wedCheckBox);
            this.weeklyDaysGroupBox.Controls.Add(this.tueCheckBox);
            this.weeklyDaysGroupBox.Controls.Add(this.monCheckBox);
            this.weeklyDaysGroupBox.Location = new System.Drawing.Point(12, 103);
            this.weeklyDaysGroupBox.Margin = new System.Windows.Forms.Padding(5);
            this.weeklyDaysGroupBox.Name = "weeklyDaysGroupBox";
            this.weeklyDaysGroupBox.Size = new System.Drawing.Size(390, 74);
            this.weeklyDaysGroupBox.TabIndex = 18;
            this.weeklyDaysGroupBox.TabStop = false;
            this.weeklyDaysGroupBox.Text = "Days";
            this.weeklyDaysGroupBox.Visible = false;
            // 
            // sunCheckBox
            // 
            this.sunCheckBox.AutoSize = true;
            this.sunCheckBox.Location = new System.Drawing.Point(86, 46);
            this.sunCheckBox.Name = "sunCheckBox";
            this.sunCheckBox.Size = new System.Drawing.Size(62, 17);
            this.sunCheckBox.TabIndex = 7;
            this.sunCheckBox.Text = "S&unday";
            this.sunCheckBox.UseVisualStyleBackColor = true;
            // 
            // satCheckBox
            // 
            this.satCheckBox.AutoSize = true;
            this.satCheckBox.Location = new System.Drawing.Point(14, 46);
            this.satCheckBox.Name = "satCheckBox";
            this.satCheckBox.Size = new System.Drawing.Size(68, 17);
            this.satCheckBox.TabIndex = 6;
            this.satCheckBox.Text = "&Saturday";
            this.satCheckBox.UseVisualStyleBackColor = true;
            // 
            // friCheckBox
            // 
            this.friCheckBox.AutoSize = true;
            this.friCheckBox.Location = new System.Drawing.Point(322, 23);
            this.friCheckBox.Name = "friCheckBox";
            this.friCheckBox.Size = new System.Drawing.Size(54, 17);
            this.friCheckBox.TabIndex = 4;
            this.friCheckBox.Text = "&Friday";
            this.friCheckBox.UseVisualStyleBackColor = true;
            // 
            // thurCheckBox
            // 
            this.thurCheckBox.AutoSize = true;
            this.thurCheckBox.Location = new System.Drawing.Point(246, 23);
            this.thurCheckBox.Name = "thurCheckBox";
            this.thurCheckBox.Size = new System.Drawing.Size(70, 17);
            this.thurCheckBox.TabIndex = 3;
            this.thurCheckBox.Text = "T&hursday";
            this.thurCheckBox.UseVisualStyleBackColor = true;
            // 
            // wedCheckBox
            // 
            this.wedCheckBox.AutoSize = true;
            this.wedCheckBox.Location = new System.Drawing.Point(157, 23);
            this.wedCheckBox.Name = "wedCheckBox";
            this.wedCheckBox.Size = new System.Drawing.Size(83, 17);
            this.wedCheckBox.TabIndex = 2;
            this.wedCheckBox.Text = "&Wednesday";
            this.wedCheckBox.UseVisualStyleBackColor = true;
            // 
            // tueCheckBox
            // 
            this.tueCheckBox.AutoSize = true;
            this.tueCheckBox.Location = new System.Drawing.Point(84, 23);
            this.tueCheckBox.Name = "tueCheckBox";
            this.tueCheckBox.Size = new System.Drawing.Size(67, 17);
            this.tueCheckBox.TabIndex = 1;
            this.tueCheckBox.Text = "&Tuesday";
            this.tueCheckBox.UseVisualStyleBackColor = true;
            // 
            // monCheckBox
            // 
            this.monCheckBox.AutoSize = true;
            this.monCheckBox.Location = new System.Drawing.Point(14, 23);
            this.monCheckBox.Name = "monCheckBox";
            this.monCheckBox.Size = new System.Drawing.Size(64, 17);
            this.monCheckBox.TabIndex = 0;
            this.monCheckBox.Text = "&Monday";
            this.monCheckBox.UseVisualStyleBackColor = true;
            // 
            // intervalPanel
            // 
            this.intervalPanel.Controls.Add(this.intervalNumericUpDown);
            this.intervalPanel.Controls.Add(this.intervalLabel);
            this.intervalPanel.Controls.Add(this.minutesLabel);
            this.intervalPanel.Location = new System.Drawing.Point(12, 103);
            this.intervalPanel.Name = "intervalPanel";
            this.intervalPanel.Size = new System.Drawing.Size(390, 28);
            this.intervalPanel.TabIndex = 22;
            this.intervalPanel.Visible = false;
            // 
            // intervalNumericUpDown
            // 
            this.intervalNumericUpDown.Location = new System.Drawing.Point(77, 3);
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
            this.intervalNumericUpDown.Size = new System.Drawing.Size(100, 20);
            this.intervalNumericUpDown.TabIndex = 19;
            this.intervalNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // intervalLabel
            // 
            this.intervalLabel.AutoSize = true;
            this.intervalLabel.Location = new System.Drawing.Point(16, 5);
            this.intervalLabel.Margin = new System.Windows.Forms.Padding(5);
            this.intervalLabel.Name = "intervalLabel";
            this.intervalLabel.Size = new System.Drawing.Size(51, 13);
            this.intervalLabel.TabIndex = 20;
            this.intervalLabel.Text = "Interval : ";
            // 
            // minutesLabel
            // 
            this.minutesLabel.AutoSize = true;
            this.minutesLabel.Location = new System.Drawing.Point(180, 5);
            this.minutesLabel.Name = "minutesLabel";
            this.minutesLabel.Size = new System.Drawing.Size(43, 13);
            this.minutesLabel.TabIndex = 21;
            this.minutesLabel.Text = "minutes";
            // 
            // frequencyComboBox
            // 
            this.frequencyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.frequencyComboBox.FormattingEnabled = true;
            this.frequencyComboBox.Location = new System.Drawing.Point(89, 74);
            this.frequencyComboBox.Name = "frequencyComboBox";
            this.frequencyComboBox.Size = new System.Drawing.Size(200, 21);
            this.frequencyComboBox.TabIndex = 17;
            // 
            // frequencyLabel
            // 
            this.frequencyLabel.AutoSize = true;
            this.frequencyLabel.Location = new System.Drawing.Point(16, 77);
            this.frequencyLabel.Margin = new System.Windows.Forms.Padding(5);
            this.frequencyLabel.Name = "frequencyLabel";
            this.frequencyLabel.Size = new System.Drawing.Size(63, 13);
            this.frequencyLabel.TabIndex = 16;
            this.frequencyLabel.Text = "Frequency :";
            // 
            // startTimePicker
            // 
            this.startTimePicker.CustomFormat = "h:mm tt";
            this.startTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.startTimePicker.Location = new System.Drawing.Point(89, 44);
            this.startTimePicker.Margin = new System.Windows.Forms.Padding(5);
            this.startTimePicker.Name = "startTimePicker";
            this.startTimePicker.ShowUpDown = true;
            this.startTimePicker.Size = new System.Drawing.Size(200, 20);
            this.startTimePicker.TabIndex = 15;
            // 
            // startTimeLabel
            // 
            this.startTimeLabel.AutoSize = true;
            this.startTimeLabel.Location = new System.Drawing.Point(18, 48);
            this.startTimeLabel.Margin = new System.Windows.Forms.Padding(5);
            this.startTimeLabel.Name = "startTimeLabel";
            this.startTimeLabel.Size = new System.Drawing.Size(61, 13);
            this.startTimeLabel.TabIndex = 14;
            this.startTimeLabel.Text = "Start Time :";
            // 
            // startDatePicker
            // 
            this.startDatePicker.Location = new System.Drawing.Point(89, 14);
            this.startDatePicker.Margin = new System.Windows.Forms.Padding(5);
            this.startDatePicker.Name = "startDatePicker";
            this.startDatePicker.Size = new System.Drawing.Size(200, 20);
            this.startDatePicker.TabIndex = 13;
            // 
            // startDateLabel
            // 
            this.startDateLabel.AutoSize = true;
            this.startDateLabel.Location = new System.Drawing.Point(18, 18);
            this.startDateLabel.Margin = new System.Windows.Forms.Padding(5);
            this.startDateLabel.Name = "startDateLabel";
            this.startDateLabel.Size = new System.Drawing.Size(61, 13);
            this.startDateLabel.TabIndex = 12;
            this.startDateLabel.Text = "Start Date :";
            // 
            // summaryPanel
            // 
            this.summaryPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.summaryPanel.Controls.Add(this.summaryOccurrenceLabel);
            this.summaryPanel.Controls.Add(this.summaryOperationLabel);
            this.summaryPanel.Controls.Add(this.summaryNameLabel);
            this.summaryPanel.Controls.Add(this.label3);
            this.summaryPanel.Controls.Add(this.label2);
            this.summaryPanel.Controls.Add(this.label1);
            this.summaryPanel.Location = new System.Drawing.Point(0, 0);
            this.summaryPanel.Name = "summaryPanel";
            this.summaryPanel.Size = new System.Drawing.Size(414, 194);
            this.summaryPanel.Text = "Summary";
            // 
            // summaryOccurrenceLabel
            // 
            this.summaryOccurrenceLabel.BackColor = System.Drawing.Color.WhiteSmoke;
            this.summaryOccurrenceLabel.Location = new System.Drawing.Point(94, 134);
            this.summaryOccurrenceLabel.Margin = new System.Windows.Forms.Padding(5);
            this.summaryOccurrenceLabel.Name = "summaryOccurrenceLabel";
            this.summaryOccurrenceLabel.Size = new System.Drawing.Size(306, 42);
            this.summaryOccurrenceLabel.TabIndex = 11;
            this.summaryOccurrenceLabel.Text = "schedule";
            // 
            // summaryOperationLabel
            // 
            this.summaryOperationLabel.AutoEllipsis = true;
            this.summaryOperationLabel.BackColor = System.Drawing.Color.WhiteSmoke;
            this.summaryOperationLabel.Location = new System.Drawing.Point(94, 46);
            this.summaryOperationLabel.Margin = new System.Windows.Forms.Padding(1, 5, 5, 5);
            this.summaryOperationLabel.Name = "summaryOperationLabel";
            this.summaryOperationLabel.Size = new System.Drawing.Size(306, 78);
            this.summaryOperationLabel.TabIndex = 10;
            this.summaryOperationLabel.Text = "description";
            // 
            // summaryNameLabel
            // 
            this.summaryNameLabel.BackColor = System.Drawing.Color.WhiteSmoke;
            this.summaryNameLabel.Location = new System.Drawing.Point(94, 18);
            this.summaryNameLabel.Margin = new System.Windows.Forms.Padding(5);
            this.summaryNameLabel.Name = "summaryNameLabel";
            this.summaryNameLabel.Size = new System.Drawing.Size(306, 18);
            this.summaryNameLabel.TabIndex = 9;
            this.summaryNameLabel.Text = "name";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label3.Location = new System.Drawing.Point(20, 134);
            this.label3.Margin = new System.Windows.Forms.Padding(5);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Schedule:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label2.Location = new System.Drawing.Point(20, 46);
            this.label2.Margin = new System.Windows.Forms.Padding(5, 5, 2, 5);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(66, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Operation:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label1.Location = new System.Drawing.Point(20, 19);
            this.label1.Margin = new System.Windows.Forms.Padding(5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Name:";
            // 
            // headerPanel
            // 
            this.headerPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.headerPanel.Description = "Specify a name and select the type of task you would like to schedule.";
            this.headerPanel.ForeColor = System.Drawing.Color.White;
            this.headerPanel.MinimumSize = new System.Drawing.Size(200, 60);
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.Size = new System.Drawing.Size(414, 60);
            this.headerPanel.TabIndex = 1;
            this.headerPanel.Title = "Task";
            // 
            // AddTaskForm
            // 
            this.AcceptButton = this.nextButton;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(414, 292);
            this.Controls.Add(this.panelManager);
            this.Controls.Add(this.headerPanel);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.nextButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddTaskForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add Scheduled Task Wizard";
            this.Load += new System.EventHandler(this.AddTaskForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.maxDeferralTimeNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.idlePeriodNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.acceptTimeoutNumericUpDown)).EndInit();
            this.panelManager.ResumeLayout(false);
            this.taskPanel.ResumeLayout(false);
            this.taskPanel.PerformLayout();
            this.deferralOptionsPanel.ResumeLayout(false);
            this.deferralOptionsPanel.PerformLayout();
            this.schedulePanel.ResumeLayout(false);
            this.schedulePanel.PerformLayout();
            this.weeklyDaysGroupBox.ResumeLayout(false);
            this.weeklyDaysGroupBox.PerformLayout();
            this.intervalPanel.ResumeLayout(false);
            this.intervalPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.intervalNumericUpDown)).EndInit();
            this.summaryPanel.ResumeLayout(false);
            this.summaryPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
        
        private HeaderPanel headerPanel;
        private Button backButton;
        private Button nextButton;
        private Button cancelButton;
        private PanelManager panelManager;
        private ManagedPanel taskPanel;
        private ComboBox taskActionComboBox;
        private Label taskActionLabel;
        private ManagedPanel schedulePanel;
        private ManagedPanel summaryPanel;
        private DateTimePicker startTimePicker;
        private Label startTimeLabel;
        private DateTimePicker startDatePicker;
        private Label startDateLabel;
        private static List<string[]> HeaderStrings = new List<string[]>() {
            new string[] {"Task", "Specify a name and select the type of task you would like to schedule."},
            new string[] {"Deferral Options", "Configure options to allow task postponment."},
            new string[] {"Schedule", "Specify a start date, time and how often you wish the task to run."},
            new string[] {"Summary", "Here are the details of your scheduled task."} };
        private TextBox taskNameTextBox;
        private Label taskNameLabel;
        private ComboBox frequencyComboBox;
        private Label frequencyLabel;
        private GroupBox weeklyDaysGroupBox;
        private CheckBox sunCheckBox;
        private CheckBox satCheckBox;
        private CheckBox friCheckBox;
        private CheckBox thurCheckBox;
        private CheckBox wedCheckBox;
        private CheckBox tueCheckBox;
        private CheckBox monCheckBox;
        private Label minutesLabel;
        private Label intervalLabel;
        private NumericUpDown intervalNumericUpDown;
        private Panel intervalPanel;
        private Label summaryOccurrenceLabel;
        private Label summaryOperationLabel;
        private Label summaryNameLabel;
        private Label label3;
        private Label label2;
        private Label label1;
        private Label actionDescriptionLabel;
        private ManagedPanel deferralOptionsPanel;
        private CheckBox afterIdleCheckBox;
        private CheckBox canDeferCheckBox;
        private Label maxDeferralLabel;
        private Label maxDeferralMinutesLabel;
        private NumericUpDown maxDeferralTimeNumericUpDown;
        private Label idleMinutesLabel;
        private NumericUpDown idlePeriodNumericUpDown;
        private Label acceptTimeoutSecondsLabel;
        private NumericUpDown acceptTimeoutNumericUpDown;
        private Label acceptTimeoutLabel;
        private ToolTip toolTip1;

        private Label label4;
    }
}
