/*
 * Lays out the update settings dialog: a header, a property grid showing the settings, and OK and
 * Cancel buttons. It wires the grid's value changes, the OK click and the form's Load event to the
 * dialog's logic, and Dispose releases the component container.
 */
namespace Brimelio.Manager.Console.WinClientUpdate
{
    partial class EditUpdateForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private Brimelio.Controls.HeaderPanel headerPanel;
        /// <summary>
        /// It is the form's AcceptButton, so Enter also runs its validate, copy and save handler.
        /// </summary>
        private System.Windows.Forms.Button okButton;
        /// <summary>
        /// Its Cancel DialogResult and its role as CancelButton let it or Esc close the dialog
        /// without saving.
        /// </summary>
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.PropertyGrid settingsPropertyGrid;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region - - - - - - Windows Form Designer generated code - - - - - -

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditUpdateForm));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.headerPanel = new Brimelio.Controls.HeaderPanel();
            this.settingsPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(245, 437);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(80, 23);
            this.okButton.TabIndex = 8;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(347, 437);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 10;
            this.cancelButton.Text = "C&ancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // headerPanel
            // 
            this.headerPanel.Description = "Configure application installation or system update settings for Windows clients.";
            this.headerPanel.MinimumSize = new System.Drawing.Size(200, 52);
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.Size = new System.Drawing.Size(434, 56);
            this.headerPanel.TabIndex = 6;
            this.headerPanel.Title = "Windows Update Settings";
            // 
            // settingsPropertyGrid
            // 
            this.settingsPropertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.settingsPropertyGrid.Location = new System.Drawing.Point(0, 56);
            this.settingsPropertyGrid.Margin = new System.Windows.Forms.Padding(3, 3, 3, 9);
            this.settingsPropertyGrid.Name = "settingsPropertyGrid";
            this.settingsPropertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.settingsPropertyGrid.Size = new System.Drawing.Size(434, 369);
            this.settingsPropertyGrid.TabIndex = 0;
            this.settingsPropertyGrid.ToolbarVisible = false;
            this.settingsPropertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.settingsPropertyGrid_PropertyValueChanged);
            // 
            // EditUpdateForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(434, 472);
            this.Controls.Add(this.settingsPropertyGrid);
            this.Controls.Add(this.headerPanel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateSettingsForm";
            this.ShowIcon = false;
            this.Text = "Windows Update Settings";
            this.Load += new System.EventHandler(this.EditUpdateForm_Load);
            this.ResumeLayout(false);

        }

        #endregion - - - - - - Windows Form Designer generated code - - - - - -
    }
}
