/*
 * Edits the SolriZa TCP/IP settings held in a SolrizaSettings object: a default user ID, a
 * password with a case-sensitivity flag, and a list of host systems with one checked as the
 * default. The settings constructor stores the object and fills the controls through
 * PopulateSettings. ValidateSettings checks the password pair and the default host, and
 * CommitSettings copies the user fields back. Add, edit and remove change _settings.HostConfigList
 * directly, rebuild the list view, commit and call UpdateHostsRegistry. Enabled-state handlers
 * chain user ID to password to confirmation, and _invalidField carries the control to focus into
 * the VisibleChanged handler.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Brimelio.Manager.Console.Plugins.SolrizaPlugin
{
    /// <summary>
    /// TcpipBasicPage: Process control for Basic TCP/IP 5250 emulation.
    /// </summary>
    public class TcpipBasicPage : SettingsPage, ISettingsPage
    {
        #region Designer Fields
        /// <summary>
        /// Owns the tooltip created in InitializeComponent, so disposing it in Dispose also
        /// releases the tooltip.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.CheckBox caseSensitiveCheckBox;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox passwordTextBox2;
        private System.Windows.Forms.ListView hostListView;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox passwordTextBox1;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.TextBox userIdTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.GroupBox hostsGroupBox;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.GroupBox userIdGroupBox;
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires every handler the page relies on, and it starts the
        /// confirmation box and the Edit and Remove buttons disabled until the handlers enable
        /// them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.caseSensitiveCheckBox = new System.Windows.Forms.CheckBox();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.label3 = new System.Windows.Forms.Label();
            this.passwordTextBox2 = new System.Windows.Forms.TextBox();
            this.hostListView = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.label2 = new System.Windows.Forms.Label();
            this.passwordTextBox1 = new System.Windows.Forms.TextBox();
            this.removeButton = new System.Windows.Forms.Button();
            this.userIdTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.editButton = new System.Windows.Forms.Button();
            this.hostsGroupBox = new System.Windows.Forms.GroupBox();
            this.addButton = new System.Windows.Forms.Button();
            this.userIdGroupBox = new System.Windows.Forms.GroupBox();
            this.hostsGroupBox.SuspendLayout();
            this.userIdGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // caseSensitiveCheckBox
            // 
            this.caseSensitiveCheckBox.AutoSize = true;
            this.caseSensitiveCheckBox.Location = new System.Drawing.Point(252, 46);
            this.caseSensitiveCheckBox.Name = "caseSensitiveCheckBox";
            this.caseSensitiveCheckBox.Size = new System.Drawing.Size(94, 17);
            this.caseSensitiveCheckBox.TabIndex = 7;
            this.caseSensitiveCheckBox.Text = "Case-sensitive";
            this.toolTip.SetToolTip(this.caseSensitiveCheckBox, "Enable/Disable case-sensitivity for password.");
            this.caseSensitiveCheckBox.UseVisualStyleBackColor = true;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Default";
            this.columnHeader1.Width = 50;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 72);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(94, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Confirm Password:";
            // 
            // passwordTextBox2
            // 
            this.passwordTextBox2.Enabled = false;
            this.passwordTextBox2.Location = new System.Drawing.Point(107, 69);
            this.passwordTextBox2.MaxLength = 10;
            this.passwordTextBox2.Name = "passwordTextBox2";
            this.passwordTextBox2.Size = new System.Drawing.Size(130, 20);
            this.passwordTextBox2.TabIndex = 5;
            this.passwordTextBox2.UseSystemPasswordChar = true;
            this.passwordTextBox2.EnabledChanged += new System.EventHandler(this.passwordTextBox2_EnabledChanged);
            // 
            // hostListView
            // 
            this.hostListView.CheckBoxes = true;
            this.hostListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.hostListView.FullRowSelect = true;
            this.hostListView.GridLines = true;
            this.hostListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.hostListView.HideSelection = false;
            this.hostListView.Location = new System.Drawing.Point(3, 16);
            this.hostListView.Name = "hostListView";
            this.hostListView.Size = new System.Drawing.Size(381, 211);
            this.hostListView.TabIndex = 0;
            this.hostListView.UseCompatibleStateImageBehavior = false;
            this.hostListView.View = System.Windows.Forms.View.Details;
            this.hostListView.SelectedIndexChanged += new System.EventHandler(this.hostListView_SelectedIndexChanged);
            this.hostListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.hostListView_ItemCheck);
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "System Name";
            this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.columnHeader2.Width = 90;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "DNS Name/IP Address";
            this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.columnHeader3.Width = 132;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "User ID";
            this.columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.columnHeader4.Width = 90;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Password:";
            // 
            // passwordTextBox1
            // 
            this.passwordTextBox1.Location = new System.Drawing.Point(107, 43);
            this.passwordTextBox1.MaxLength = 10;
            this.passwordTextBox1.Name = "passwordTextBox1";
            this.passwordTextBox1.Size = new System.Drawing.Size(130, 20);
            this.passwordTextBox1.TabIndex = 2;
            this.passwordTextBox1.UseSystemPasswordChar = true;
            this.passwordTextBox1.TextChanged += new System.EventHandler(this.passwordTextBox1_TextChanged);
            this.passwordTextBox1.EnabledChanged += new System.EventHandler(this.passwordTextBox1_EnabledChanged);
            // 
            // removeButton
            // 
            this.removeButton.Enabled = false;
            this.removeButton.Location = new System.Drawing.Point(306, 233);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(75, 23);
            this.removeButton.TabIndex = 1;
            this.removeButton.Text = "&Remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // userIdTextBox
            // 
            this.userIdTextBox.Location = new System.Drawing.Point(107, 17);
            this.userIdTextBox.Name = "userIdTextBox";
            this.userIdTextBox.Size = new System.Drawing.Size(130, 20);
            this.userIdTextBox.TabIndex = 1;
            this.userIdTextBox.TextChanged += new System.EventHandler(this.userIdTextBox_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(83, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Default User ID:";
            // 
            // editButton
            // 
            this.editButton.Enabled = false;
            this.editButton.Location = new System.Drawing.Point(225, 233);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(75, 23);
            this.editButton.TabIndex = 2;
            this.editButton.Text = "&Edit";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // hostsGroupBox
            // 
            this.hostsGroupBox.Controls.Add(this.addButton);
            this.hostsGroupBox.Controls.Add(this.editButton);
            this.hostsGroupBox.Controls.Add(this.removeButton);
            this.hostsGroupBox.Controls.Add(this.hostListView);
            this.hostsGroupBox.Location = new System.Drawing.Point(4, 111);
            this.hostsGroupBox.Name = "hostsGroupBox";
            this.hostsGroupBox.Size = new System.Drawing.Size(387, 262);
            this.hostsGroupBox.TabIndex = 3;
            this.hostsGroupBox.TabStop = false;
            this.hostsGroupBox.Text = "Host Systems";
            // 
            // addButton
            // 
            this.addButton.Location = new System.Drawing.Point(144, 233);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(75, 23);
            this.addButton.TabIndex = 3;
            this.addButton.Text = "&Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // userIdGroupBox
            // 
            this.userIdGroupBox.Controls.Add(this.caseSensitiveCheckBox);
            this.userIdGroupBox.Controls.Add(this.label3);
            this.userIdGroupBox.Controls.Add(this.passwordTextBox2);
            this.userIdGroupBox.Controls.Add(this.label2);
            this.userIdGroupBox.Controls.Add(this.passwordTextBox1);
            this.userIdGroupBox.Controls.Add(this.userIdTextBox);
            this.userIdGroupBox.Controls.Add(this.label1);
            this.userIdGroupBox.Location = new System.Drawing.Point(4, 4);
            this.userIdGroupBox.Name = "userIdGroupBox";
            this.userIdGroupBox.Size = new System.Drawing.Size(387, 100);
            this.userIdGroupBox.TabIndex = 2;
            this.userIdGroupBox.TabStop = false;
            this.userIdGroupBox.Text = "User ID";
            // 
            // TcpipBasicPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.hostsGroupBox);
            this.Controls.Add(this.userIdGroupBox);
            this.Name = "TcpipBasicPage";
            this.Load += new System.EventHandler(this.TcpipBasicPage_Load);
            this.VisibleChanged += new System.EventHandler(this.TcpipBasicPage_VisibleChanged);
            this.hostsGroupBox.ResumeLayout(false);
            this.userIdGroupBox.ResumeLayout(false);
            this.userIdGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region Constructor(s)
        /// <summary>
        /// For compiler use only.
        /// </summary>
        public TcpipBasicPage()
        {
            // Builds the controls only; _settings stays unset, so PopulateSettings would return
            // false for a page made this way.
            InitializeComponent();
        }

        /// <summary>
        /// Constructs a new TcpipBasicPage.
        /// </summary>
        /// <param name="settings">5250 Settings</param>
        public TcpipBasicPage(SolrizaSettings settings)
            : this()
        {
            // Chaining to this() runs InitializeComponent first, so the controls exist before
            // PopulateSettings writes into them.
            _settings = settings;
            PopulateSettings();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Populates the list of host systems
        /// </summary>
        private void PopulateHostsListView()
        {
            // Clearing first lets add, edit and remove call this again without duplicating rows.
            this.hostListView.Items.Clear();
            if (_settings.HostConfigList != null && _settings.HostConfigList.Count > 0)
            {
                foreach (HostConfig config in _settings.HostConfigList)
                {
                    ListViewItem item = new ListViewItem();
                    // The row's check box marks the default host, found by matching SystemName
                    // against DefaultHostName.
                    item.Checked = (config.SystemName == _settings.DefaultHostName);
                    // The item's own text fills the "Default" column, so the system name lands at
                    // SubItems[1], which removeButton_Click reads for its prompt.
                    item.SubItems.Add(config.SystemName);
                    // A DNS name is shown in preference to the IP address when both exist.
                    if (!String.IsNullOrEmpty(config.HostDNSName))
                    {
                        item.SubItems.Add(config.HostDNSName);
                    }
                    else
                    {
                        item.SubItems.Add(config.HostIPAddress);
                    }
                    item.SubItems.Add(config.UserID);
                    this.hostListView.Items.Add(item);
                }
                // Checking a row that is already in the list raises hostListView_ItemCheck, so a
                // lone host also becomes DefaultHostName.
                if (this.hostListView.Items.Count == 1)
                    this.hostListView.Items[0].Checked = true;
            }
        }
        #endregion

        #region ISettingsPage Members
        /// <summary>
        /// Populates the page controls using the supplied 5250 settings.
        /// </summary>
        public bool PopulateSettings()
        {
            // Only a page built without settings reaches this, and its controls are left
            // untouched.
            if (_settings == null)
                return false;

            // The user ID goes first because it can enable passwordTextBox1, and enabling that box
            // clears its text; setting the password afterwards keeps it.
            this.userIdTextBox.Text = _settings.DefaultUserId;
            // The inner assignment runs first: passwordTextBox1's TextChanged can enable
            // passwordTextBox2, which clears it, and only then does passwordTextBox2 receive the
            // same password, so both boxes match.
            this.passwordTextBox2.Text = this.passwordTextBox1.Text = _settings.DefaultPassword;
            this.caseSensitiveCheckBox.Checked = _settings.EnableCaseSensitivity;

            this.PopulateHostsListView();

            return true;
        }
        /// <summary>
        /// Vaidates the modified input.
        /// </summary>
        public bool ValidateSettings()
        {
            // password fields must match
            if (this.passwordTextBox1.Enabled && this.passwordTextBox2.Enabled && 
                this.passwordTextBox1.Text != this.passwordTextBox2.Text)
            {
                // The mismatch check applies only while both boxes are enabled; an empty password
                // leaves the confirmation box disabled and skips it.
                MessageBox.Show("Please verify the same password has been entered into both fields.",
                                "Passwords Do Not Match", MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button1);
                // Calling the VisibleChanged handler directly focuses and selects the bad field at
                // once, and that handler resets _invalidField afterwards.
                _invalidField = this.passwordTextBox1;
                this.TcpipBasicPage_VisibleChanged(null, null);
                return false;
            }
            // password must contain valid characters
            foreach (char c in this.passwordTextBox1.Text)
            {
                // An empty password passes, because the loop never runs.
                if (!(Char.IsLetterOrDigit(c)))
                {
                    MessageBox.Show("Passwords can only contain numbers and letters. (0-9, a-z, and A-Z)",
                                    "Invalid Password Characters", MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                    MessageBoxDefaultButton.Button1);
                    _invalidField = this.passwordTextBox1;
                    this.TcpipBasicPage_VisibleChanged(null, null);
                    return false;
                }
            }
            // without a default host, the user must confirm saving
            if (!(String.IsNullOrEmpty(_settings.DefaultHostName)))
            {
                // default host exists.
            }
            else
            {
                // no default host exists
                DialogResult result = MessageBox.Show("A Default Host Sytem has not been specified.\nDo you wish to save settings anyway?\n\nClick \"OK\" to proceed\nor \"Cancel\" to go back and change settings.",
                                "No Default Host System", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button2);
                // Cancel is the default button, so pressing Enter returns the user to the page
                // with the host list focused.
                if (result == DialogResult.Cancel)
                {
                    _invalidField = this.hostListView;
                    this.TcpipBasicPage_VisibleChanged(null, null);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Updates the 5250 settings with any changes made.
        /// </summary>
        public bool CommitSettings()
        {
            // Only the user fields are copied here, because host list changes are written into
            // _settings as they happen. The method always returns true.
            _settings.DefaultUserId = this.userIdTextBox.Text;
            _settings.DefaultPassword = this.passwordTextBox1.Text;
            _settings.EnableCaseSensitivity = this.caseSensitiveCheckBox.Checked;
            return true;
        }
        #endregion

        #region GUI Events
        /// <summary>
        /// Initialize control settings.
        /// </summary>
        private void TcpipBasicPage_Load(object sender, EventArgs e)
        {
            // Syncs the password box with the user ID loaded by PopulateSettings. For example, an
            // empty user ID disables the password box, which in turn disables the confirmation box
            // and the check box.
            this.userIdTextBox_TextChanged(sender, e);
        }
        /// <summary>
        /// Invalid option checking when page gets control focus.
        /// </summary>
        private void TcpipBasicPage_VisibleChanged(object sender, EventArgs e)
        {
            // The field is focused only while the page is shown, but _invalidField is reset in
            // every case so an old target is never focused later.
            if (this.Visible)
            {
                if (_invalidField != null)
                {
                    _invalidField.Focus();
                    // The exact type comparison means a subclass of TextBox is focused but not
                    // selected.
                    if (_invalidField.GetType() == typeof(TextBox))
                    {
                        ((TextBox)_invalidField).SelectAll();
                    }
                }
            }
            _invalidField = null;
        }

        private void userIdTextBox_TextChanged(object sender, EventArgs e)
        {
            this.passwordTextBox1.Enabled = !(String.IsNullOrEmpty(this.userIdTextBox.Text));
        }

        private void passwordTextBox1_EnabledChanged(object sender, EventArgs e)
        {
            if (this.passwordTextBox1.Enabled)
            {
                this.passwordTextBox1.Text = "";
            }
            else
            {
                this.passwordTextBox2.Enabled = this.passwordTextBox1.Enabled;
            }
            this.caseSensitiveCheckBox.Enabled = this.passwordTextBox1.Enabled;
        }

        private void passwordTextBox1_TextChanged(object sender, EventArgs e)
        {
            // The confirmation box is usable only once a password has been typed.
            this.passwordTextBox2.Enabled = !(String.IsNullOrEmpty(this.passwordTextBox1.Text));
        }

        private void passwordTextBox2_EnabledChanged(object sender, EventArgs e)
        {
            // Each time the confirmation box becomes enabled it starts empty.
            if (this.passwordTextBox2.Enabled)
            {
                this.passwordTextBox2.Text = "";
            }
        }

        private void hostListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Edit and Remove need at least one selected row.
            if (this.hostListView.SelectedItems.Count == 0)
            {
                this.editButton.Enabled = false;
                this.removeButton.Enabled = false;
                return;
            }
            this.editButton.Enabled = true;
            this.removeButton.Enabled = true;
        }

        private void hostListView_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (e.NewValue != CheckState.Checked)
                return;

            // The row index doubles as the HostConfigList index, because PopulateHostsListView
            // adds rows in list order.
            HostConfig hostConfig = (HostConfig)_settings.HostConfigList[e.Index];
            _settings.DefaultHostName = hostConfig.SystemName;
            hostConfig.IsDefaultHost = true;
            // uncheck all the others
            foreach (ListViewItem lvi in this.hostListView.Items)
            {
                if (e.Index != lvi.Index)
                {
                    ((HostConfig)_settings.HostConfigList[lvi.Index]).IsDefaultHost = false;
                    lvi.Checked = false;
                }
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            // The new ID is one past the count, matching the 1-based numbering that
            // removeButton_Click restores after each removal.
            HostConfig host = new HostConfig(this._settings.HostConfigList.Count + 1);
            TcpipHostForm hostForm = new TcpipHostForm(host, true);
            // The host is added and saved only when the dialog returns OK.
            if (DialogResult.OK == hostForm.ShowDialog(this))
            {
                _settings.HostConfigList.Add(host);
                this.PopulateHostsListView();
                this.CommitSettings();
                _settings.UpdateHostsRegistry();
            }
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            if (this.hostListView.SelectedItems.Count == 0)
                return;

            // Each selected host is edited in place. The dialog result is ignored, so the refresh
            // and the registry update below happen even after a cancel.
            foreach (int selectedIndex in this.hostListView.SelectedIndices)
            {
                TcpipHostForm hostForm = new TcpipHostForm((HostConfig)_settings.HostConfigList[selectedIndex]);
                hostForm.ShowDialog(this);
            }
            this.PopulateHostsListView();
            this.CommitSettings();
            _settings.UpdateHostsRegistry();
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            if (this.hostListView.SelectedItems.Count == 0)
                return;

            // The index advances only when a removal is declined; a removed row leaves
            // SelectedItems, so the same index then points at the next selected row.
            int index = 0;
            while (index < this.hostListView.SelectedItems.Count)
            {
                DialogResult result = MessageBox.Show("Are you sure you want to remove \"" + this.hostListView.SelectedItems[index].SubItems[1].Text + "\"?",
                                                "Remove Host System?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                                MessageBoxDefaultButton.Button2);
                if (result == DialogResult.No)
                {
                    index++;
                    continue;
                }
                // When the default row is removed, the row above is checked, or the row below if
                // this is the first row. For example, removing checked row 0 of 3 checks row 1,
                // and through ItemCheck that host becomes DefaultHostName.
                if (this.hostListView.SelectedItems[index].Checked)
                {
                    if (this.hostListView.SelectedIndices[index] > 0)
                    {
                        this.hostListView.Items[this.hostListView.SelectedIndices[index] - 1].Checked = true;
                    }
                    else
                    {
                        if (this.hostListView.Items.Count >= 2)
                        {
                            this.hostListView.Items[this.hostListView.SelectedIndices[index] + 1].Checked = true;
                        }
                    }
                }
                // The settings entry is removed before the list view row, while SelectedIndices
                // still maps the row to its list position.
                this._settings.HostConfigList.RemoveAt(this.hostListView.SelectedIndices[index]);
                // re-sort the 'id' numbers
                for (int i = 0; i < this._settings.HostConfigList.Count; i++)
                {
                    ((HostConfig)this._settings.HostConfigList[i]).ID = i + 1;
                }
                this.hostListView.SelectedItems[index].Remove();
                // With no hosts left, no default can remain.
                if (this.hostListView.Items.Count == 0)
                {
                    _settings.DefaultHostName = "";
                }
            }
            // Saves the user fields and rewrites the host registry once, after all prompts.
            CommitSettings();
            _settings.UpdateHostsRegistry();
        }
        #endregion
    } // end of TcpipBasicPage ctor/class
} // end of Brimelio.Manager.Console.Plugins.SolrizaPlugin
