namespace Brimelio.Manager.Console.Sysprep
{
    partial class WinCloningWizard
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WinCloningWizard));
            this.cancelButton = new System.Windows.Forms.Button();
            this.nextButton = new System.Windows.Forms.Button();
            this.backButton = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.saveButton = new System.Windows.Forms.Button();
            this.saveSettingsComboBox = new System.Windows.Forms.ComboBox();
            this.editSettingsButton = new System.Windows.Forms.Button();
            this.selectSettingsComboBox = new System.Windows.Forms.ComboBox();
            this.selectSettingsContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.headerPanel = new Brimelio.Controls.HeaderPanel();
            this.adminCredentialsPanel = new Brimelio.Controls.DividerPanel();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.usernameTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.credentialsLabel = new System.Windows.Forms.Label();
            this.welcomePanel = new Brimelio.Controls.DividerPanel();
            this.welcomeLabel = new System.Windows.Forms.Label();
            this.summaryPanel = new Brimelio.Controls.DividerPanel();
            this.summaryLabel = new System.Windows.Forms.Label();
            this.saveSettingsPanel = new Brimelio.Controls.DividerPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.selectSettingsPanel = new Brimelio.Controls.DividerPanel();
            this.selectSettingsLabel = new System.Windows.Forms.Label();
            this.defaultSettingsLabel = new System.Windows.Forms.Label();
            this.editSettingsLabel = new System.Windows.Forms.Label();
            this.wes7CloningFormBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.selectSettingsContextMenuStrip.SuspendLayout();
            this.adminCredentialsPanel.SuspendLayout();
            this.welcomePanel.SuspendLayout();
            this.summaryPanel.SuspendLayout();
            this.saveSettingsPanel.SuspendLayout();
            this.selectSettingsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.wes7CloningFormBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(407, 237);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "C&ancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // nextButton
            // 
            this.nextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.nextButton.Location = new System.Drawing.Point(305, 237);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new System.Drawing.Size(80, 23);
            this.nextButton.TabIndex = 4;
            this.nextButton.Text = "&Continue >>";
            this.nextButton.UseVisualStyleBackColor = true;
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // backButton
            // 
            this.backButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.backButton.Location = new System.Drawing.Point(224, 237);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(75, 23);
            this.backButton.TabIndex = 4;
            this.backButton.Text = "<< &Back";
            this.backButton.UseVisualStyleBackColor = true;
            this.backButton.Visible = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.AutoSize = true;
            this.saveButton.Location = new System.Drawing.Point(329, 95);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 7;
            this.saveButton.Text = "&Save";
            this.toolTip.SetToolTip(this.saveButton, "Click to store the settings for later use and continue.");
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // saveSettingsComboBox
            // 
            this.saveSettingsComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.saveSettingsComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.saveSettingsComboBox.FormattingEnabled = true;
            this.saveSettingsComboBox.Location = new System.Drawing.Point(82, 97);
            this.saveSettingsComboBox.Name = "saveSettingsComboBox";
            this.saveSettingsComboBox.Size = new System.Drawing.Size(240, 21);
            this.saveSettingsComboBox.TabIndex = 6;
            this.toolTip.SetToolTip(this.saveSettingsComboBox, "Specify a new name to save the settings or select a previous set to overwrite.");
            // 
            // editSettingsButton
            // 
            this.editSettingsButton.AutoSize = true;
            this.editSettingsButton.Location = new System.Drawing.Point(328, 68);
            this.editSettingsButton.Name = "editSettingsButton";
            this.editSettingsButton.Size = new System.Drawing.Size(85, 23);
            this.editSettingsButton.TabIndex = 2;
            this.editSettingsButton.Text = "&Edit Settings...";
            this.toolTip.SetToolTip(this.editSettingsButton, "Customize the Sysprep settings.");
            this.editSettingsButton.UseVisualStyleBackColor = true;
            this.editSettingsButton.Click += new System.EventHandler(this.editSettingsButton_Click);
            // 
            // selectSettingsComboBox
            // 
            this.selectSettingsComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.selectSettingsComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.selectSettingsComboBox.ContextMenuStrip = this.selectSettingsContextMenuStrip;
            this.selectSettingsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.selectSettingsComboBox.FormattingEnabled = true;
            this.selectSettingsComboBox.Location = new System.Drawing.Point(82, 70);
            this.selectSettingsComboBox.Name = "selectSettingsComboBox";
            this.selectSettingsComboBox.Size = new System.Drawing.Size(240, 21);
            this.selectSettingsComboBox.TabIndex = 1;
            this.toolTip.SetToolTip(this.selectSettingsComboBox, "Choose <New Sysprep Settings> to use default Sysprep settings or select from previ" +
        "ously saved settings.");
            this.selectSettingsComboBox.SelectedIndexChanged += new System.EventHandler(this.selectSettingsComboBox_SelectedIndexChanged);
            // 
            // selectSettingsContextMenuStrip
            // 
            this.selectSettingsContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteSettingsToolStripMenuItem});
            this.selectSettingsContextMenuStrip.Name = "selectSettingsContextMenuStrip";
            this.selectSettingsContextMenuStrip.Size = new System.Drawing.Size(153, 26);
            this.selectSettingsContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.selectSettingsContextMenuStrip_Opening);
            // 
            // deleteSettingsToolStripMenuItem
            // 
            this.deleteSettingsToolStripMenuItem.Name = "deleteSettingsToolStripMenuItem";
            this.deleteSettingsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.deleteSettingsToolStripMenuItem.Text = "&Delete Settings";
            this.deleteSettingsToolStripMenuItem.Click += new System.EventHandler(this.deleteSettingsToolStripMenuItem_Click);
            // 
            // headerPanel
            // 
            this.headerPanel.Description = "Thin Client System Preparation and Image Backup.";
            this.headerPanel.MinimumSize = new System.Drawing.Size(200, 60);
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.Size = new System.Drawing.Size(494, 60);
            this.headerPanel.TabIndex = 0;
            this.headerPanel.Title = "Windows Sytem Image Cloning";
            // 
            // adminCredentialsPanel
            // 
            this.adminCredentialsPanel.Controls.Add(this.passwordTextBox);
            this.adminCredentialsPanel.Controls.Add(this.label3);
            this.adminCredentialsPanel.Controls.Add(this.usernameTextBox);
            this.adminCredentialsPanel.Controls.Add(this.label2);
            this.adminCredentialsPanel.Controls.Add(this.credentialsLabel);
            this.adminCredentialsPanel.Name = "adminCredentialsPanel";
            this.adminCredentialsPanel.Size = new System.Drawing.Size(494, 164);
            this.adminCredentialsPanel.TabIndex = 7;
            this.adminCredentialsPanel.VisibleChanged += new System.EventHandler(this.adminCredentialsPanel_VisibleChanged);
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Location = new System.Drawing.Point(159, 110);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(240, 20);
            this.passwordTextBox.TabIndex = 10;
            this.passwordTextBox.UseSystemPasswordChar = true;
            this.passwordTextBox.TextChanged += new System.EventHandler(this.credentials_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(97, 113);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Password:";
            // 
            // usernameTextBox
            // 
            this.usernameTextBox.Location = new System.Drawing.Point(159, 78);
            this.usernameTextBox.Name = "usernameTextBox";
            this.usernameTextBox.Size = new System.Drawing.Size(240, 20);
            this.usernameTextBox.TabIndex = 8;
            this.usernameTextBox.TextChanged += new System.EventHandler(this.credentials_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(95, 81);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(58, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Username:";
            // 
            // credentialsLabel
            // 
            this.credentialsLabel.Location = new System.Drawing.Point(28, 35);
            this.credentialsLabel.Name = "credentialsLabel";
            this.credentialsLabel.Size = new System.Drawing.Size(454, 32);
            this.credentialsLabel.TabIndex = 6;
            this.credentialsLabel.Text = "Sysprep must run as the local administrator.  Specify the local administrator cre" +
    "dentials to be used to run Sysprep on the remote system.";
            // 
            // welcomePanel
            // 
            this.welcomePanel.Controls.Add(this.welcomeLabel);
            this.welcomePanel.Name = "welcomePanel";
            this.welcomePanel.Size = new System.Drawing.Size(494, 164);
            this.welcomePanel.TabIndex = 1;
            this.welcomePanel.Visible = false;
            // 
            // welcomeLabel
            // 
            this.welcomeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.welcomeLabel.Location = new System.Drawing.Point(12, 14);
            this.welcomeLabel.Margin = new System.Windows.Forms.Padding(3);
            this.welcomeLabel.Name = "welcomeLabel";
            this.welcomeLabel.Size = new System.Drawing.Size(470, 136);
            this.welcomeLabel.TabIndex = 0;
            this.welcomeLabel.Text = resources.GetString("welcomeLabel.Text");
            this.welcomeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // summaryPanel
            // 
            this.summaryPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.summaryPanel.Controls.Add(this.summaryLabel);
            this.summaryPanel.Name = "summaryPanel";
            this.summaryPanel.Size = new System.Drawing.Size(494, 164);
            this.summaryPanel.TabIndex = 3;
            this.summaryPanel.Visible = false;
            // 
            // summaryLabel
            // 
            this.summaryLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.summaryLabel.Location = new System.Drawing.Point(51, 61);
            this.summaryLabel.Margin = new System.Windows.Forms.Padding(3);
            this.summaryLabel.Name = "summaryLabel";
            this.summaryLabel.Size = new System.Drawing.Size(392, 42);
            this.summaryLabel.TabIndex = 0;
            this.summaryLabel.Text = "Click OK to begin start the Sysprep process with the configured settings and then" +
    " clone the system image.";
            this.summaryLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // saveSettingsPanel
            // 
            this.saveSettingsPanel.Controls.Add(this.label1);
            this.saveSettingsPanel.Controls.Add(this.saveButton);
            this.saveSettingsPanel.Controls.Add(this.saveSettingsComboBox);
            this.saveSettingsPanel.Name = "saveSettingsPanel";
            this.saveSettingsPanel.Size = new System.Drawing.Size(494, 164);
            this.saveSettingsPanel.TabIndex = 6;
            this.saveSettingsPanel.Visible = false;
            this.saveSettingsPanel.VisibleChanged += new System.EventHandler(this.saveSettingsPanel_VisibleChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(44, 46);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(406, 42);
            this.label1.TabIndex = 5;
            this.label1.Text = "Sysprep settings have been changed. Enter a new name to save the settings as or s" +
    "elect a previous set to overwrite, and click \"Save\" to store the settings for later use.";
            // 
            // selectSettingsPanel
            // 
            this.selectSettingsPanel.Controls.Add(this.selectSettingsLabel);
            this.selectSettingsPanel.Controls.Add(this.editSettingsButton);
            this.selectSettingsPanel.Controls.Add(this.selectSettingsComboBox);
            this.selectSettingsPanel.Controls.Add(this.defaultSettingsLabel);
            this.selectSettingsPanel.Controls.Add(this.editSettingsLabel);
            this.selectSettingsPanel.Name = "selectSettingsPanel";
            this.selectSettingsPanel.Size = new System.Drawing.Size(494, 164);
            this.selectSettingsPanel.TabIndex = 2;
            this.selectSettingsPanel.Visible = false;
            this.selectSettingsPanel.VisibleChanged += new System.EventHandler(this.selectSettingsPanel_VisibleChanged);
            // 
            // selectSettingsLabel
            // 
            this.selectSettingsLabel.AutoSize = true;
            this.selectSettingsLabel.Location = new System.Drawing.Point(42, 36);
            this.selectSettingsLabel.Name = "selectSettingsLabel";
            this.selectSettingsLabel.Size = new System.Drawing.Size(411, 13);
            this.selectSettingsLabel.TabIndex = 0;
            this.selectSettingsLabel.Text = "Configure new settings for Sysprep or select from a previously saved configuratio" +
    "n set.";
            // 
            // defaultSettingsLabel
            // 
            this.defaultSettingsLabel.Location = new System.Drawing.Point(79, 102);
            this.defaultSettingsLabel.Name = "defaultSettingsLabel";
            this.defaultSettingsLabel.Size = new System.Drawing.Size(334, 26);
            this.defaultSettingsLabel.TabIndex = 3;
            this.defaultSettingsLabel.Text = "Click the \"Edit Settings\" button to customize the Sysprep settings or \"Next\" to p" +
    "roceed with the default settings.";
            this.defaultSettingsLabel.Visible = false;
            // 
            // editSettingsLabel
            // 
            this.editSettingsLabel.Location = new System.Drawing.Point(79, 102);
            this.editSettingsLabel.Name = "editSettingsLabel";
            this.editSettingsLabel.Size = new System.Drawing.Size(325, 26);
            this.editSettingsLabel.TabIndex = 4;
            this.editSettingsLabel.Text = "Click the \"Edit Settings\" button to customize the Sysprep settings.";
            this.editSettingsLabel.Visible = false;
            // 
            // wes7CloningFormBindingSource
            // 
            this.wes7CloningFormBindingSource.DataSource = typeof(Brimelio.Manager.Console.Sysprep.WinCloningWizard);
            // 
            // WinCloningWizard
            // 
            this.AcceptButton = this.nextButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(494, 272);
            this.Controls.Add(this.welcomePanel);
            this.Controls.Add(this.headerPanel);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.nextButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.adminCredentialsPanel);
            this.Controls.Add(this.summaryPanel);
            this.Controls.Add(this.saveSettingsPanel);
            this.Controls.Add(this.selectSettingsPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WinCloningWizard";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Clone System Image";
            this.Load += new System.EventHandler(this.WinCloningWizard_Load);
            this.selectSettingsContextMenuStrip.ResumeLayout(false);
            this.adminCredentialsPanel.ResumeLayout(false);
            this.adminCredentialsPanel.PerformLayout();
            this.welcomePanel.ResumeLayout(false);
            this.summaryPanel.ResumeLayout(false);
            this.saveSettingsPanel.ResumeLayout(false);
            this.saveSettingsPanel.PerformLayout();
            this.selectSettingsPanel.ResumeLayout(false);
            this.selectSettingsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.wes7CloningFormBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button nextButton;
        private System.Windows.Forms.Button backButton;
        private Brimelio.Controls.HeaderPanel headerPanel;
        private System.Windows.Forms.ToolTip toolTip;
        private Brimelio.Controls.DividerPanel selectSettingsPanel;
        private Brimelio.Controls.DividerPanel summaryPanel;
        private System.Windows.Forms.Label summaryLabel;
        private Brimelio.Controls.DividerPanel welcomePanel;
        private System.Windows.Forms.Label welcomeLabel;
        private System.Windows.Forms.Label selectSettingsLabel;
        private System.Windows.Forms.Label defaultSettingsLabel;
        private System.Windows.Forms.Label editSettingsLabel;
        private Brimelio.Controls.DividerPanel saveSettingsPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox selectSettingsComboBox;
        private System.Windows.Forms.ContextMenuStrip selectSettingsContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem deleteSettingsToolStripMenuItem;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.ComboBox saveSettingsComboBox;
        private Brimelio.Controls.DividerPanel adminCredentialsPanel;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox usernameTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label credentialsLabel;
        private System.Windows.Forms.Button editSettingsButton;
        private System.Windows.Forms.BindingSource wes7CloningFormBindingSource;
    }
}
