namespace Brimelio.Manager.Console.Plugins.SolrizaPlugin
{
    partial class SessionNamingPage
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SessionNamingPage));
            this.p1Label = new System.Windows.Forms.Label();
            this.p1ComboBox = new System.Windows.Forms.ComboBox();
            this.p1CharactersLabel = new System.Windows.Forms.Label();
            this.p1UpDown = new System.Windows.Forms.NumericUpDown();
            this.p1TextLabel = new System.Windows.Forms.Label();
            this.p1TextBox = new System.Windows.Forms.TextBox();
            this.p2Label = new System.Windows.Forms.Label();
            this.p2ComboBox = new System.Windows.Forms.ComboBox();
            this.p2CharactersLabel = new System.Windows.Forms.Label();
            this.p2UpDown = new System.Windows.Forms.NumericUpDown();
            this.sessionNamingGroupBox = new System.Windows.Forms.GroupBox();
            this.permNameCheckBox = new System.Windows.Forms.CheckBox();
            this.idBasedCheckBox = new System.Windows.Forms.CheckBox();
            this.threePartCheckBox = new System.Windows.Forms.CheckBox();
            this.permNameGroupBox = new System.Windows.Forms.GroupBox();
            this.idBasedGroupBox = new System.Windows.Forms.GroupBox();
            this.idLabel = new System.Windows.Forms.Label();
            this.idBasedComboBox = new System.Windows.Forms.ComboBox();
            this.idBasedDynCheckBox = new System.Windows.Forms.CheckBox();
            this.threePartGroupBox = new System.Windows.Forms.GroupBox();
            this.p2TextLabel = new System.Windows.Forms.Label();
            this.p2TextBox = new System.Windows.Forms.TextBox();
            this.indexLabel = new System.Windows.Forms.Label();
            this.indexComboBox = new System.Windows.Forms.ComboBox();
            this.threePartDynCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.formatTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.sampleTextBox = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.p1UpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.p2UpDown)).BeginInit();
            this.sessionNamingGroupBox.SuspendLayout();
            this.idBasedGroupBox.SuspendLayout();
            this.threePartGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // p1Label
            // 
            this.p1Label.AutoSize = true;
            this.p1Label.Location = new System.Drawing.Point(7, 46);
            this.p1Label.Name = "p1Label";
            this.p1Label.Size = new System.Drawing.Size(38, 13);
            this.p1Label.TabIndex = 0;
            this.p1Label.Text = "Part 1:";
            // 
            // p1ComboBox
            // 
            this.p1ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.p1ComboBox.FormattingEnabled = true;
            this.p1ComboBox.Items.AddRange(new object[] {
            "Initial Characters of User Name",
            "Initial Characters of Computer Name",
            "Custom Text"});
            this.p1ComboBox.Location = new System.Drawing.Point(51, 43);
            this.p1ComboBox.Name = "p1ComboBox";
            this.p1ComboBox.Size = new System.Drawing.Size(196, 21);
            this.p1ComboBox.TabIndex = 1;
            this.toolTip1.SetToolTip(this.p1ComboBox, "Select the pattern for the first segment.  Choose from using the initial character" +
                    "s\r\nfrom the User Name or Computer Name or specifying custom text.");
            this.p1ComboBox.SelectedIndexChanged += new System.EventHandler(this.p1ComboBox_SelectedIndexChanged);
            // 
            // p1CharactersLabel
            // 
            this.p1CharactersLabel.AutoSize = true;
            this.p1CharactersLabel.Location = new System.Drawing.Point(256, 47);
            this.p1CharactersLabel.Name = "p1CharactersLabel";
            this.p1CharactersLabel.Size = new System.Drawing.Size(61, 13);
            this.p1CharactersLabel.TabIndex = 2;
            this.p1CharactersLabel.Text = "Characters:";
            this.p1CharactersLabel.Visible = false;
            // 
            // p1UpDown
            // 
            this.p1UpDown.Location = new System.Drawing.Point(322, 44);
            this.p1UpDown.Maximum = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.p1UpDown.Name = "p1UpDown";
            this.p1UpDown.Size = new System.Drawing.Size(32, 20);
            this.p1UpDown.TabIndex = 3;
            this.p1UpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.toolTip1.SetToolTip(this.p1UpDown, "Number of Characters to use. (8 Max)");
            this.p1UpDown.Visible = false;
            this.p1UpDown.ValueChanged += new System.EventHandler(this.p1UpDown_ValueChanged);
            // 
            // p1TextLabel
            // 
            this.p1TextLabel.AutoSize = true;
            this.p1TextLabel.Location = new System.Drawing.Point(253, 47);
            this.p1TextLabel.Name = "p1TextLabel";
            this.p1TextLabel.Size = new System.Drawing.Size(31, 13);
            this.p1TextLabel.TabIndex = 4;
            this.p1TextLabel.Text = "Text:";
            this.p1TextLabel.Visible = false;
            // 
            // p1TextBox
            // 
            this.p1TextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.p1TextBox.Location = new System.Drawing.Point(290, 44);
            this.p1TextBox.MaxLength = 8;
            this.p1TextBox.Name = "p1TextBox";
            this.p1TextBox.Size = new System.Drawing.Size(70, 20);
            this.p1TextBox.TabIndex = 5;
            this.toolTip1.SetToolTip(this.p1TextBox, "Specify custom text (8 Characters Max) to include in the session names.\r\n\r\nText m" +
                    "ust begin with a letter and then can include any alphanumeric combination.");
            this.p1TextBox.Visible = false;
            this.p1TextBox.TextChanged += new System.EventHandler(this.p1TextBox_TextChanged);
            // 
            // p2Label
            // 
            this.p2Label.AutoSize = true;
            this.p2Label.Location = new System.Drawing.Point(7, 83);
            this.p2Label.Name = "p2Label";
            this.p2Label.Size = new System.Drawing.Size(38, 13);
            this.p2Label.TabIndex = 6;
            this.p2Label.Text = "Part 2:";
            // 
            // p2ComboBox
            // 
            this.p2ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.p2ComboBox.FormattingEnabled = true;
            this.p2ComboBox.Items.AddRange(new object[] {
            "Initial Characters of User Name",
            "Initial Characters of Computer Name",
            "Custom Text"});
            this.p2ComboBox.Location = new System.Drawing.Point(51, 80);
            this.p2ComboBox.Name = "p2ComboBox";
            this.p2ComboBox.Size = new System.Drawing.Size(196, 21);
            this.p2ComboBox.TabIndex = 7;
            this.toolTip1.SetToolTip(this.p2ComboBox, "Select the pattern for the second segment.  Choose from using the initial charact" +
                    "ers\r\nfrom the User Name or Computer Name or specifying custom text.");
            this.p2ComboBox.SelectedIndexChanged += new System.EventHandler(this.p2ComboBox_SelectedIndexChanged);
            // 
            // p2CharactersLabel
            // 
            this.p2CharactersLabel.AutoSize = true;
            this.p2CharactersLabel.Location = new System.Drawing.Point(256, 83);
            this.p2CharactersLabel.Name = "p2CharactersLabel";
            this.p2CharactersLabel.Size = new System.Drawing.Size(61, 13);
            this.p2CharactersLabel.TabIndex = 8;
            this.p2CharactersLabel.Text = "Characters:";
            this.p2CharactersLabel.Visible = false;
            // 
            // p2UpDown
            // 
            this.p2UpDown.Location = new System.Drawing.Point(322, 80);
            this.p2UpDown.Maximum = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.p2UpDown.Name = "p2UpDown";
            this.p2UpDown.Size = new System.Drawing.Size(32, 20);
            this.p2UpDown.TabIndex = 9;
            this.p2UpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.toolTip1.SetToolTip(this.p2UpDown, "Number of Characters to use. (8 Max)");
            this.p2UpDown.Visible = false;
            this.p2UpDown.ValueChanged += new System.EventHandler(this.p2UpDown_ValueChanged);
            // 
            // sessionNamingGroupBox
            // 
            this.sessionNamingGroupBox.Controls.Add(this.permNameCheckBox);
            this.sessionNamingGroupBox.Controls.Add(this.idBasedCheckBox);
            this.sessionNamingGroupBox.Controls.Add(this.threePartCheckBox);
            this.sessionNamingGroupBox.Controls.Add(this.permNameGroupBox);
            this.sessionNamingGroupBox.Controls.Add(this.idBasedGroupBox);
            this.sessionNamingGroupBox.Controls.Add(this.threePartGroupBox);
            this.sessionNamingGroupBox.Location = new System.Drawing.Point(0, 0);
            this.sessionNamingGroupBox.Name = "sessionNamingGroupBox";
            this.sessionNamingGroupBox.Size = new System.Drawing.Size(394, 376);
            this.sessionNamingGroupBox.TabIndex = 1;
            this.sessionNamingGroupBox.TabStop = false;
            this.sessionNamingGroupBox.Text = "Session Naming";
            this.sessionNamingGroupBox.VisibleChanged += new System.EventHandler(this.SessionNamingPage_VisibleChanged);
            // 
            // permNameCheckBox
            // 
            this.permNameCheckBox.AutoSize = true;
            this.permNameCheckBox.Location = new System.Drawing.Point(17, 39);
            this.permNameCheckBox.Name = "permNameCheckBox";
            this.permNameCheckBox.Size = new System.Drawing.Size(352, 17);
            this.permNameCheckBox.TabIndex = 0;
            this.permNameCheckBox.Text = "Use session names specified via SolriZa Emulation Configurator.\r\n";
            this.toolTip1.SetToolTip(this.permNameCheckBox, "If this option is selected, session names are defined by the session properties c" +
                    "onfigured with\r\nthe SolriZa Emulation Configurator on the server or locally on t" +
                    "he client if policies permit.");
            this.permNameCheckBox.UseVisualStyleBackColor = true;
            this.permNameCheckBox.CheckedChanged += new System.EventHandler(this.SessionNamingCheckBox_CheckedChanged);
            // 
            // idBasedCheckBox
            // 
            this.idBasedCheckBox.AutoSize = true;
            this.idBasedCheckBox.Location = new System.Drawing.Point(17, 93);
            this.idBasedCheckBox.Name = "idBasedCheckBox";
            this.idBasedCheckBox.Size = new System.Drawing.Size(344, 17);
            this.idBasedCheckBox.TabIndex = 2;
            this.idBasedCheckBox.Text = "Generate session names from either User Name or Computer Name.";
            this.toolTip1.SetToolTip(this.idBasedCheckBox, resources.GetString("idBasedCheckBox.ToolTip"));
            this.idBasedCheckBox.UseVisualStyleBackColor = true;
            this.idBasedCheckBox.CheckedChanged += new System.EventHandler(this.SessionNamingCheckBox_CheckedChanged);
            // 
            // threePartCheckBox
            // 
            this.threePartCheckBox.AutoSize = true;
            this.threePartCheckBox.Location = new System.Drawing.Point(17, 172);
            this.threePartCheckBox.Name = "threePartCheckBox";
            this.threePartCheckBox.Size = new System.Drawing.Size(285, 17);
            this.threePartCheckBox.TabIndex = 4;
            this.threePartCheckBox.Text = "Generate session names from a three-part format string.";
            this.toolTip1.SetToolTip(this.threePartCheckBox, resources.GetString("threePartCheckBox.ToolTip"));
            this.threePartCheckBox.UseVisualStyleBackColor = true;
            this.threePartCheckBox.CheckedChanged += new System.EventHandler(this.SessionNamingCheckBox_CheckedChanged);
            // 
            // permNameGroupBox
            // 
            this.permNameGroupBox.Location = new System.Drawing.Point(7, 20);
            this.permNameGroupBox.Name = "permNameGroupBox";
            this.permNameGroupBox.Size = new System.Drawing.Size(374, 48);
            this.permNameGroupBox.TabIndex = 1;
            this.permNameGroupBox.TabStop = false;
            this.permNameGroupBox.Text = "Permanent Session Names";
            // 
            // idBasedGroupBox
            // 
            this.idBasedGroupBox.Controls.Add(this.idLabel);
            this.idBasedGroupBox.Controls.Add(this.idBasedComboBox);
            this.idBasedGroupBox.Controls.Add(this.idBasedDynCheckBox);
            this.idBasedGroupBox.Location = new System.Drawing.Point(6, 74);
            this.idBasedGroupBox.Name = "idBasedGroupBox";
            this.idBasedGroupBox.Size = new System.Drawing.Size(374, 72);
            this.idBasedGroupBox.TabIndex = 3;
            this.idBasedGroupBox.TabStop = false;
            this.idBasedGroupBox.Text = "Identity-Based Session Naming";
            // 
            // idLabel
            // 
            this.idLabel.AutoSize = true;
            this.idLabel.Location = new System.Drawing.Point(16, 46);
            this.idLabel.Name = "idLabel";
            this.idLabel.Size = new System.Drawing.Size(29, 13);
            this.idLabel.TabIndex = 0;
            this.idLabel.Text = "Use:";
            // 
            // idBasedComboBox
            // 
            this.idBasedComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.idBasedComboBox.FormattingEnabled = true;
            this.idBasedComboBox.Items.AddRange(new object[] {
            "Initial Characters of User Name",
            "Initial Characters of Computer Name"});
            this.idBasedComboBox.Location = new System.Drawing.Point(51, 43);
            this.idBasedComboBox.Name = "idBasedComboBox";
            this.idBasedComboBox.Size = new System.Drawing.Size(196, 21);
            this.idBasedComboBox.TabIndex = 1;
            this.toolTip1.SetToolTip(this.idBasedComboBox, "Select the pattern for the first segment.  Choose from using the initial character" +
                    "s\r\nfrom the User Name or Computer Name or specifying custom text.");
            this.idBasedComboBox.SelectedIndexChanged += new System.EventHandler(this.idBasedComboBox_SelectedIndexChanged);
            // 
            // idBasedDynCheckBox
            // 
            this.idBasedDynCheckBox.AutoSize = true;
            this.idBasedDynCheckBox.Location = new System.Drawing.Point(257, 37);
            this.idBasedDynCheckBox.Name = "idBasedDynCheckBox";
            this.idBasedDynCheckBox.Size = new System.Drawing.Size(98, 30);
            this.idBasedDynCheckBox.TabIndex = 2;
            this.idBasedDynCheckBox.Text = "Enable Server-\r\nAssigned Index";
            this.toolTip1.SetToolTip(this.idBasedDynCheckBox, "If enabled, this option enables the Manager Server to generate distinct indices f" +
                    "or the session names.");
            this.idBasedDynCheckBox.UseVisualStyleBackColor = true;
            // 
            // threePartGroupBox
            // 
            this.threePartGroupBox.Controls.Add(this.p1Label);
            this.threePartGroupBox.Controls.Add(this.p1ComboBox);
            this.threePartGroupBox.Controls.Add(this.p1CharactersLabel);
            this.threePartGroupBox.Controls.Add(this.p1UpDown);
            this.threePartGroupBox.Controls.Add(this.p1TextLabel);
            this.threePartGroupBox.Controls.Add(this.p1TextBox);
            this.threePartGroupBox.Controls.Add(this.p2Label);
            this.threePartGroupBox.Controls.Add(this.p2ComboBox);
            this.threePartGroupBox.Controls.Add(this.p2CharactersLabel);
            this.threePartGroupBox.Controls.Add(this.p2UpDown);
            this.threePartGroupBox.Controls.Add(this.p2TextLabel);
            this.threePartGroupBox.Controls.Add(this.p2TextBox);
            this.threePartGroupBox.Controls.Add(this.indexLabel);
            this.threePartGroupBox.Controls.Add(this.indexComboBox);
            this.threePartGroupBox.Controls.Add(this.threePartDynCheckBox);
            this.threePartGroupBox.Controls.Add(this.label1);
            this.threePartGroupBox.Controls.Add(this.formatTextBox);
            this.threePartGroupBox.Controls.Add(this.label2);
            this.threePartGroupBox.Controls.Add(this.sampleTextBox);
            this.threePartGroupBox.Location = new System.Drawing.Point(7, 153);
            this.threePartGroupBox.Name = "threePartGroupBox";
            this.threePartGroupBox.Size = new System.Drawing.Size(374, 216);
            this.threePartGroupBox.TabIndex = 5;
            this.threePartGroupBox.TabStop = false;
            this.threePartGroupBox.Text = "Three-part Rule Session Naming";
            // 
            // p2TextLabel
            // 
            this.p2TextLabel.AutoSize = true;
            this.p2TextLabel.Location = new System.Drawing.Point(253, 82);
            this.p2TextLabel.Name = "p2TextLabel";
            this.p2TextLabel.Size = new System.Drawing.Size(31, 13);
            this.p2TextLabel.TabIndex = 10;
            this.p2TextLabel.Text = "Text:";
            this.p2TextLabel.Visible = false;
            // 
            // p2TextBox
            // 
            this.p2TextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.p2TextBox.Location = new System.Drawing.Point(290, 80);
            this.p2TextBox.MaxLength = 8;
            this.p2TextBox.Name = "p2TextBox";
            this.p2TextBox.Size = new System.Drawing.Size(70, 20);
            this.p2TextBox.TabIndex = 11;
            this.toolTip1.SetToolTip(this.p2TextBox, "Specify custom text (8 Characters Max) to include in the session names.\r\n\r\nText m" +
                    "ust begin with a letter and then can include any alphanumeric combination.");
            this.p2TextBox.Visible = false;
            this.p2TextBox.TextChanged += new System.EventHandler(this.p2TextBox_TextChanged);
            // 
            // indexLabel
            // 
            this.indexLabel.AutoSize = true;
            this.indexLabel.Location = new System.Drawing.Point(7, 120);
            this.indexLabel.Name = "indexLabel";
            this.indexLabel.Size = new System.Drawing.Size(36, 13);
            this.indexLabel.TabIndex = 12;
            this.indexLabel.Text = "Index:";
            // 
            // indexComboBox
            // 
            this.indexComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.indexComboBox.FormattingEnabled = true;
            this.indexComboBox.Items.AddRange(new object[] {
            "Double-Digit Index  (01-32)",
            "\'D\' or \'P\' Prefix + Single-Digit Index  (1-9)"});
            this.indexComboBox.Location = new System.Drawing.Point(51, 117);
            this.indexComboBox.Name = "indexComboBox";
            this.indexComboBox.Size = new System.Drawing.Size(196, 21);
            this.indexComboBox.TabIndex = 13;
            this.toolTip1.SetToolTip(this.indexComboBox, "Select the format for session name indices. Choose either to use double-digit ind" +
                    "ex from 01-32 or\r\nuse a prefix \'D\' for display or \'P\' for printer and a single-d" +
                    "igit index from 1-9");
            this.indexComboBox.SelectedIndexChanged += new System.EventHandler(this.indexComboBox_SelectedIndexChanged);
            // 
            // threePartDynCheckBox
            // 
            this.threePartDynCheckBox.AutoSize = true;
            this.threePartDynCheckBox.Location = new System.Drawing.Point(259, 112);
            this.threePartDynCheckBox.Name = "threePartDynCheckBox";
            this.threePartDynCheckBox.Size = new System.Drawing.Size(98, 30);
            this.threePartDynCheckBox.TabIndex = 14;
            this.threePartDynCheckBox.Text = "Enable Server-\r\nAssigned Index";
            this.toolTip1.SetToolTip(this.threePartDynCheckBox, "If enabled, this option enables the Manager Server to generate distinct indices f" +
                    "or the session names.");
            this.threePartDynCheckBox.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(44, 161);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 13);
            this.label1.TabIndex = 15;
            this.label1.Text = "Format String:";
            // 
            // formatTextBox
            // 
            this.formatTextBox.Location = new System.Drawing.Point(47, 177);
            this.formatTextBox.MaxLength = 10;
            this.formatTextBox.Name = "formatTextBox";
            this.formatTextBox.ReadOnly = true;
            this.formatTextBox.Size = new System.Drawing.Size(120, 20);
            this.formatTextBox.TabIndex = 16;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(208, 161);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(116, 13);
            this.label2.TabIndex = 17;
            this.label2.Text = "Sample Session Name:";
            // 
            // sampleTextBox
            // 
            this.sampleTextBox.Location = new System.Drawing.Point(211, 177);
            this.sampleTextBox.MaxLength = 10;
            this.sampleTextBox.Name = "sampleTextBox";
            this.sampleTextBox.ReadOnly = true;
            this.sampleTextBox.Size = new System.Drawing.Size(120, 20);
            this.sampleTextBox.TabIndex = 18;
            // 
            // SessionNamingPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sessionNamingGroupBox);
            this.Name = "SessionNamingPage";
            ((System.ComponentModel.ISupportInitialize)(this.p1UpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.p2UpDown)).EndInit();
            this.sessionNamingGroupBox.ResumeLayout(false);
            this.sessionNamingGroupBox.PerformLayout();
            this.idBasedGroupBox.ResumeLayout(false);
            this.idBasedGroupBox.PerformLayout();
            this.threePartGroupBox.ResumeLayout(false);
            this.threePartGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label p1Label;
        private System.Windows.Forms.ComboBox p1ComboBox;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label p1CharactersLabel;
        private System.Windows.Forms.NumericUpDown p1UpDown;
        private System.Windows.Forms.Label p1TextLabel;
        private System.Windows.Forms.TextBox p1TextBox;
        private System.Windows.Forms.Label p2Label;
        private System.Windows.Forms.ComboBox p2ComboBox;
        private System.Windows.Forms.Label p2CharactersLabel;
        private System.Windows.Forms.NumericUpDown p2UpDown;
        private System.Windows.Forms.GroupBox sessionNamingGroupBox;
        private System.Windows.Forms.CheckBox permNameCheckBox;
        private System.Windows.Forms.CheckBox idBasedCheckBox;
        private System.Windows.Forms.CheckBox threePartCheckBox;
        private System.Windows.Forms.GroupBox permNameGroupBox;
        private System.Windows.Forms.GroupBox idBasedGroupBox;
        private System.Windows.Forms.Label idLabel;
        private System.Windows.Forms.ComboBox idBasedComboBox;
        private System.Windows.Forms.CheckBox idBasedDynCheckBox;
        private System.Windows.Forms.GroupBox threePartGroupBox;
        private System.Windows.Forms.Label p2TextLabel;
        private System.Windows.Forms.TextBox p2TextBox;
        private System.Windows.Forms.Label indexLabel;
        private System.Windows.Forms.ComboBox indexComboBox;
        private System.Windows.Forms.CheckBox threePartDynCheckBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox formatTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox sampleTextBox;

    }
}
