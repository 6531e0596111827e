namespace Brimelio.LogViewer {
    partial class PreferencesForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.colorsGroupBox = new System.Windows.Forms.GroupBox();
            this.bgColorRichTextBox = new System.Windows.Forms.RichTextBox();
            this.bgColorButton = new System.Windows.Forms.Button();
            this.bgColorLabel = new System.Windows.Forms.Label();
            this.normalRichTextBox = new System.Windows.Forms.RichTextBox();
            this.normalColorButton = new System.Windows.Forms.Button();
            this.normalColorLabel = new System.Windows.Forms.Label();
            this.errorRichTextBox = new System.Windows.Forms.RichTextBox();
            this.warningRichTextBox = new System.Windows.Forms.RichTextBox();
            this.debugRichTextBox = new System.Windows.Forms.RichTextBox();
            this.displayFontRichTextBox = new System.Windows.Forms.RichTextBox();
            this.errorColorButton = new System.Windows.Forms.Button();
            this.warningColorButton = new System.Windows.Forms.Button();
            this.debugColorButton = new System.Windows.Forms.Button();
            this.displayFontButton = new System.Windows.Forms.Button();
            this.errorColorLabel = new System.Windows.Forms.Label();
            this.warningColorLabel = new System.Windows.Forms.Label();
            this.debugColorLabel = new System.Windows.Forms.Label();
            this.displayFontLabel = new System.Windows.Forms.Label();
            this.fontDialog = new System.Windows.Forms.FontDialog();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.defaultsButton = new System.Windows.Forms.Button();
            this.colorDialog = new System.Windows.Forms.ColorDialog();
            this.darkThemeButton = new System.Windows.Forms.Button();
            this.colorsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // colorsGroupBox
            // 
            this.colorsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.colorsGroupBox.Controls.Add(this.bgColorRichTextBox);
            this.colorsGroupBox.Controls.Add(this.bgColorButton);
            this.colorsGroupBox.Controls.Add(this.bgColorLabel);
            this.colorsGroupBox.Controls.Add(this.normalRichTextBox);
            this.colorsGroupBox.Controls.Add(this.normalColorButton);
            this.colorsGroupBox.Controls.Add(this.normalColorLabel);
            this.colorsGroupBox.Controls.Add(this.errorRichTextBox);
            this.colorsGroupBox.Controls.Add(this.warningRichTextBox);
            this.colorsGroupBox.Controls.Add(this.debugRichTextBox);
            this.colorsGroupBox.Controls.Add(this.displayFontRichTextBox);            
            this.colorsGroupBox.Controls.Add(this.errorColorButton);
            this.colorsGroupBox.Controls.Add(this.warningColorButton);
            this.colorsGroupBox.Controls.Add(this.debugColorButton);
            this.colorsGroupBox.Controls.Add(this.displayFontButton);
            this.colorsGroupBox.Controls.Add(this.errorColorLabel);
            this.colorsGroupBox.Controls.Add(this.warningColorLabel);
            this.colorsGroupBox.Controls.Add(this.debugColorLabel);
            this.colorsGroupBox.Controls.Add(this.displayFontLabel);
            this.colorsGroupBox.Location = new System.Drawing.Point(12, 12);
            this.colorsGroupBox.Name = "colorsGroupBox";
            this.colorsGroupBox.Size = new System.Drawing.Size(450, 273);
            this.colorsGroupBox.TabIndex = 0;
            this.colorsGroupBox.TabStop = false;
            this.colorsGroupBox.Text = "Font:";
            // 
            // bgColorRichTextBox
            // 
            this.bgColorRichTextBox.Location = new System.Drawing.Point(106, 66);
            this.bgColorRichTextBox.Margin = new System.Windows.Forms.Padding(3, 12, 3, 0);
            this.bgColorRichTextBox.Multiline = false;
            this.bgColorRichTextBox.Name = "bgColorRichTextBox";
            this.bgColorRichTextBox.ReadOnly = true;
            this.bgColorRichTextBox.Size = new System.Drawing.Size(254, 28);
            this.bgColorRichTextBox.TabIndex = 16;
            this.bgColorRichTextBox.TabStop = false;
            this.bgColorRichTextBox.Text = "";
            // 
            // bgColorButton
            // 
            this.bgColorButton.Location = new System.Drawing.Point(366, 69);
            this.bgColorButton.Name = "bgColorButton";
            this.bgColorButton.Size = new System.Drawing.Size(75, 23);
            this.bgColorButton.TabIndex = 17;
            this.bgColorButton.Text = "Set Color...";
            this.bgColorButton.UseVisualStyleBackColor = true;
            this.bgColorButton.Click += new System.EventHandler(this.bgColorButton_Click);
            // 
            // bgColorLabel
            // 
            this.bgColorLabel.AutoSize = true;
            this.bgColorLabel.Location = new System.Drawing.Point(15, 74);
            this.bgColorLabel.Margin = new System.Windows.Forms.Padding(12, 12, 3, 3);
            this.bgColorLabel.Name = "bgColorLabel";
            this.bgColorLabel.Size = new System.Drawing.Size(62, 13);
            this.bgColorLabel.TabIndex = 15;
            this.bgColorLabel.Text = "Back Color:";
            // 
            // normalRichTextBox
            // 
            this.normalRichTextBox.Location = new System.Drawing.Point(106, 106);
            this.normalRichTextBox.Margin = new System.Windows.Forms.Padding(3, 12, 3, 0);
            this.normalRichTextBox.Multiline = false;
            this.normalRichTextBox.Name = "normalRichTextBox";
            this.normalRichTextBox.ReadOnly = true;
            this.normalRichTextBox.Size = new System.Drawing.Size(254, 28);
            this.normalRichTextBox.TabIndex = 13;
            this.normalRichTextBox.TabStop = false;
            this.normalRichTextBox.Text = "Normal log entry text";
            // 
            // normalColorButton
            // 
            this.normalColorButton.Location = new System.Drawing.Point(366, 109);
            this.normalColorButton.Name = "normalColorButton";
            this.normalColorButton.Size = new System.Drawing.Size(75, 23);
            this.normalColorButton.TabIndex = 14;
            this.normalColorButton.Text = "Set Color...";
            this.normalColorButton.UseVisualStyleBackColor = true;
            this.normalColorButton.Click += new System.EventHandler(this.normalColorButton_Click);
            // 
            // normalColorLabel
            // 
            this.normalColorLabel.AutoSize = true;
            this.normalColorLabel.Location = new System.Drawing.Point(15, 114);
            this.normalColorLabel.Margin = new System.Windows.Forms.Padding(12, 12, 3, 3);
            this.normalColorLabel.Name = "normalColorLabel";
            this.normalColorLabel.Size = new System.Drawing.Size(70, 13);
            this.normalColorLabel.TabIndex = 12;
            this.normalColorLabel.Text = "Normal Color:";
            // 
            // errorRichTextBox
            // 
            this.errorRichTextBox.Location = new System.Drawing.Point(106, 226);
            this.errorRichTextBox.Margin = new System.Windows.Forms.Padding(3, 12, 3, 0);
            this.errorRichTextBox.Multiline = false;
            this.errorRichTextBox.Name = "errorRichTextBox";
            this.errorRichTextBox.ReadOnly = true;
            this.errorRichTextBox.Size = new System.Drawing.Size(254, 28);
            this.errorRichTextBox.TabIndex = 10;
            this.errorRichTextBox.TabStop = false;
            this.errorRichTextBox.Text = "Error log entry text";
            // 
            // warningRichTextBox
            // 
            this.warningRichTextBox.Location = new System.Drawing.Point(106, 186);
            this.warningRichTextBox.Margin = new System.Windows.Forms.Padding(3, 12, 3, 0);
            this.warningRichTextBox.Multiline = false;
            this.warningRichTextBox.Name = "warningRichTextBox";
            this.warningRichTextBox.ReadOnly = true;
            this.warningRichTextBox.Size = new System.Drawing.Size(254, 28);
            this.warningRichTextBox.TabIndex = 7;
            this.warningRichTextBox.TabStop = false;
            this.warningRichTextBox.Text = "Warning log entry text";
            // 
            // debugRichTextBox
            // 
            this.debugRichTextBox.Location = new System.Drawing.Point(106, 146);
            this.debugRichTextBox.Margin = new System.Windows.Forms.Padding(3, 12, 3, 0);
            this.debugRichTextBox.Multiline = false;
            this.debugRichTextBox.Name = "debugRichTextBox";
            this.debugRichTextBox.ReadOnly = true;
            this.debugRichTextBox.Size = new System.Drawing.Size(254, 28);
            this.debugRichTextBox.TabIndex = 4;
            this.debugRichTextBox.TabStop = false;
            this.debugRichTextBox.Text = "Debug log entry text";
            // 
            // displayFontRichTextBox
            // 
            this.displayFontRichTextBox.Location = new System.Drawing.Point(106, 26);
            this.displayFontRichTextBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.displayFontRichTextBox.Multiline = false;
            this.displayFontRichTextBox.Name = "displayFontRichTextBox";
            this.displayFontRichTextBox.ReadOnly = true;
            this.displayFontRichTextBox.Size = new System.Drawing.Size(254, 28);
            this.displayFontRichTextBox.TabIndex = 1;
            this.displayFontRichTextBox.TabStop = false;
            this.displayFontRichTextBox.Text = "";
            // 
            // errorColorButton
            // 
            this.errorColorButton.Location = new System.Drawing.Point(366, 229);
            this.errorColorButton.Name = "errorColorButton";
            this.errorColorButton.Size = new System.Drawing.Size(75, 23);
            this.errorColorButton.TabIndex = 11;
            this.errorColorButton.Text = "Set Color...";
            this.errorColorButton.UseVisualStyleBackColor = true;
            this.errorColorButton.Click += new System.EventHandler(this.errorColorButton_Click);
            // 
            // warningColorButton
            // 
            this.warningColorButton.Location = new System.Drawing.Point(366, 189);
            this.warningColorButton.Name = "warningColorButton";
            this.warningColorButton.Size = new System.Drawing.Size(75, 23);
            this.warningColorButton.TabIndex = 8;
            this.warningColorButton.Text = "Set Color...";
            this.warningColorButton.UseVisualStyleBackColor = true;
            this.warningColorButton.Click += new System.EventHandler(this.warningColorButton_Click);
            // 
            // debugColorButton
            // 
            this.debugColorButton.Location = new System.Drawing.Point(366, 149);
            this.debugColorButton.Name = "debugColorButton";
            this.debugColorButton.Size = new System.Drawing.Size(75, 23);
            this.debugColorButton.TabIndex = 5;
            this.debugColorButton.Text = "Set Color...";
            this.debugColorButton.UseVisualStyleBackColor = true;
            this.debugColorButton.Click += new System.EventHandler(this.debugColorButton_Click);
            // 
            // displayFontButton
            // 
            this.displayFontButton.Location = new System.Drawing.Point(366, 29);
            this.displayFontButton.Margin = new System.Windows.Forms.Padding(3, 3, 12, 3);
            this.displayFontButton.Name = "displayFontButton";
            this.displayFontButton.Size = new System.Drawing.Size(75, 23);
            this.displayFontButton.TabIndex = 2;
            this.displayFontButton.Text = "Set Font...";
            this.displayFontButton.UseVisualStyleBackColor = true;
            this.displayFontButton.Click += new System.EventHandler(this.displayFontButton_Click);
            // 
            // errorColorLabel
            // 
            this.errorColorLabel.AutoSize = true;
            this.errorColorLabel.Location = new System.Drawing.Point(15, 234);
            this.errorColorLabel.Margin = new System.Windows.Forms.Padding(12, 12, 3, 3);
            this.errorColorLabel.Name = "errorColorLabel";
            this.errorColorLabel.Size = new System.Drawing.Size(59, 13);
            this.errorColorLabel.TabIndex = 9;
            this.errorColorLabel.Text = "Error Color:";
            // 
            // warningColorLabel
            // 
            this.warningColorLabel.AutoSize = true;
            this.warningColorLabel.Location = new System.Drawing.Point(15, 194);
            this.warningColorLabel.Margin = new System.Windows.Forms.Padding(12, 12, 3, 3);
            this.warningColorLabel.Name = "warningColorLabel";
            this.warningColorLabel.Size = new System.Drawing.Size(77, 13);
            this.warningColorLabel.TabIndex = 6;
            this.warningColorLabel.Text = "Warning Color:";
            // 
            // debugColorLabel
            // 
            this.debugColorLabel.AutoSize = true;
            this.debugColorLabel.Location = new System.Drawing.Point(15, 154);
            this.debugColorLabel.Margin = new System.Windows.Forms.Padding(12, 12, 3, 3);
            this.debugColorLabel.Name = "debugColorLabel";
            this.debugColorLabel.Size = new System.Drawing.Size(69, 13);
            this.debugColorLabel.TabIndex = 3;
            this.debugColorLabel.Text = "Debug Color:";
            // 
            // displayFontLabel
            // 
            this.displayFontLabel.AutoSize = true;
            this.displayFontLabel.Location = new System.Drawing.Point(15, 34);
            this.displayFontLabel.Margin = new System.Windows.Forms.Padding(12, 12, 3, 3);
            this.displayFontLabel.Name = "displayFontLabel";
            this.displayFontLabel.Size = new System.Drawing.Size(68, 13);
            this.displayFontLabel.TabIndex = 0;
            this.displayFontLabel.Text = "Display Font:";
            // 
            // fontDialog
            // 
            this.fontDialog.AllowScriptChange = false;
            this.fontDialog.AllowVerticalFonts = false;
            this.fontDialog.FontMustExist = true;
            this.fontDialog.ShowEffects = false;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(387, 291);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(306, 291);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // defaultsButton
            // 
            this.defaultsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.defaultsButton.AutoSize = true;
            this.defaultsButton.Location = new System.Drawing.Point(12, 291);
            this.defaultsButton.Name = "defaultsButton";
            this.defaultsButton.Size = new System.Drawing.Size(98, 23);
            this.defaultsButton.TabIndex = 3;
            this.defaultsButton.Text = "Load Default";
            this.defaultsButton.UseVisualStyleBackColor = true;
            this.defaultsButton.Click += new System.EventHandler(this.defaultsButton_Click);
            // 
            // darkThemeButton
            // 
            this.darkThemeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.darkThemeButton.AutoSize = true;
            this.darkThemeButton.Location = new System.Drawing.Point(118, 291);
            this.darkThemeButton.Name = "darkThemeButton";
            this.darkThemeButton.Size = new System.Drawing.Size(98, 23);
            this.darkThemeButton.TabIndex = 4;
            this.darkThemeButton.Text = "Dark Theme";
            this.darkThemeButton.UseVisualStyleBackColor = true;
            this.darkThemeButton.Click += new System.EventHandler(this.darkThemeButton_Click);
            // 
            // PreferencesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(474, 326);
            this.Controls.Add(this.darkThemeButton);
            this.Controls.Add(this.defaultsButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.colorsGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PreferencesForm";
            this.Text = "LogViewer Preferences";
            this.Load += new System.EventHandler(this.PreferencesForm_Load);
            this.colorsGroupBox.ResumeLayout(false);
            this.colorsGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox colorsGroupBox;
        private System.Windows.Forms.Button errorColorButton;
        private System.Windows.Forms.Button warningColorButton;
        private System.Windows.Forms.Button debugColorButton;
        private System.Windows.Forms.Button displayFontButton;
        private System.Windows.Forms.Label errorColorLabel;
        private System.Windows.Forms.Label warningColorLabel;
        private System.Windows.Forms.Label debugColorLabel;
        private System.Windows.Forms.Label displayFontLabel;
        private System.Windows.Forms.FontDialog fontDialog;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button defaultsButton;
        private System.Windows.Forms.RichTextBox displayFontRichTextBox;
        private System.Windows.Forms.RichTextBox errorRichTextBox;
        private System.Windows.Forms.RichTextBox warningRichTextBox;
        private System.Windows.Forms.RichTextBox debugRichTextBox;
        private System.Windows.Forms.ColorDialog colorDialog;
        private System.Windows.Forms.Button normalColorButton;
        private System.Windows.Forms.Label normalColorLabel;
        private System.Windows.Forms.RichTextBox normalRichTextBox;
        private System.Windows.Forms.Button darkThemeButton;
        private System.Windows.Forms.RichTextBox bgColorRichTextBox;
        private System.Windows.Forms.Button bgColorButton;
        private System.Windows.Forms.Label bgColorLabel;
    }
}
