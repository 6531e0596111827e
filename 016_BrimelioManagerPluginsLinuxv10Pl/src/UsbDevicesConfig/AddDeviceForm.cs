/*
 * A modal dialog for editing one USB redirection entry. The caller passes an entry, or none. When
 * the form loads, it binds the description, vendor ID, product ID and redirect flag to a private
 * copy of that entry. The OK handler checks the fields before closing with DialogResult.OK, and
 * the caller reads the edited copy back through RedirectionInfo. Cancelling leaves the passed-in
 * entry untouched because only the clone was bound.
 */
using System;
using System.Windows.Forms;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.UsbDevicesConfig
{
    public class AddDeviceForm : Form
    {
        /// <summary>
        /// Starts as a blank entry so the form can be shown with the parameterless constructor. The
        /// Load bindings attach to whatever object this field holds at that moment, so replacing it
        /// after Load would leave the controls bound to the old object.
        /// </summary>
        protected UsbRedirectionEntry redirectionInfo = new UsbRedirectionEntry();

        public UsbRedirectionEntry RedirectionInfo
        {
            get
            {
                return redirectionInfo;
            }
            set
            {
                // Null becomes a fresh blank entry. Otherwise a shallow copy is stored, so edits
                // made in the dialog do not reach the caller's object until the caller reads this
                // property back.
                redirectionInfo = (value != null) ? (UsbRedirectionEntry)value.Clone() : new UsbRedirectionEntry();
            }
        }

        public AddDeviceForm()
        {
            InitializeComponent();
        }

        public AddDeviceForm(UsbRedirectionEntry entry)
            : this()
        {
            // Runs after InitializeComponent through the chained constructor and before Load, so
            // the bindings attach to this copy.
            RedirectionInfo = entry;
        }

        void AddDeviceForm_Load(object sender, EventArgs e)
        {
            // OnPropertyChanged pushes every text change into the entry. The VendorId and
            // ProductId setters therefore rebuild the entry's Value as the user types.
            descriptionTextBox.DataBindings.Add(new Binding("Text", redirectionInfo, "Description", true, DataSourceUpdateMode.OnPropertyChanged));
            vidTextBox.DataBindings.Add(new Binding("Text", redirectionInfo, "VendorId", true, DataSourceUpdateMode.OnPropertyChanged));
            pidTextBox.DataBindings.Add(new Binding("Text", redirectionInfo, "ProductId", true, DataSourceUpdateMode.OnPropertyChanged));
            redirectCheckBox.DataBindings.Add(new Binding("Checked", redirectionInfo, "Redirect", true, DataSourceUpdateMode.OnPropertyChanged));
        }

        /// <summary>
        /// Shared by both ID boxes; repaints the box that has just been validated.
        /// </summary>
        void UsbIdTextBox_Validated(object sender, EventArgs e)
        {
            ((TextBox)sender).Refresh();
        }

        void okButton_Click(object sender, EventArgs e)
        {
            // The description and vendor ID are mandatory, and each failure returns to its box
            // with the text selected. An empty product ID only needs confirmation.
            if (string.IsNullOrWhiteSpace(descriptionTextBox.Text))
            {
                MessageBox.Show("The device name or description is empty or invalid.\r\n" +
                        "Please enter a device name before proceeding.",
                        "Invalid Device Name",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);

                descriptionTextBox.SelectAll();
                descriptionTextBox.Focus();

                return;
            }

            if (string.IsNullOrWhiteSpace(vidTextBox.Text))
            {
                MessageBox.Show("The vendor ID is empty or invalid.\r\n" +
                        "Please enter a valid vendor ID before proceeding.",
                        "Invalid Vendor ID",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);

                vidTextBox.SelectAll();
                vidTextBox.Focus();

                return;
            }

            // Because && short-circuits, the confirmation appears only when the product ID is
            // blank. Choosing Cancel returns focus to that box and keeps the dialog open.
            if (string.IsNullOrWhiteSpace(pidTextBox.Text) &&
                (MessageBox.Show("The product ID is empty.\r\n" +
                        "Do you wisht to proceed without specifying a product ID?",
                        "Empty Product ID",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) != DialogResult.OK))
            {
                pidTextBox.SelectAll();
                pidTextBox.Focus();

                return;
            }

            // The trimmed text is written again even though the bindings already pushed the raw
            // text. For example, " 046d " becomes "046d", and the setter rebuilds Value using the
            // cached product ID.
            redirectionInfo.VendorId = vidTextBox.Text.Trim();

            // A blank product ID is not written, so an entry whose Value is "046d" keeps no
            // product part.
            if (!string.IsNullOrWhiteSpace(pidTextBox.Text))
            {
                redirectionInfo.ProductId = pidTextBox.Text.Trim();
            }

            // The OK button has no DialogResult of its own, so the result is set only after every
            // check passes. The Cancel button's DialogResult ends the dialog without running these
            // checks.
            DialogResult = DialogResult.OK;
            Close();
        }

        #region Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label separatorLabel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label separatorLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox headerIconPictureBox;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckBox redirectCheckBox;
        private System.Windows.Forms.TextBox pidTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox vidTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox descriptionTextBox;
        private System.Windows.Forms.Label label2;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            panel3 = new System.Windows.Forms.Panel();
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            separatorLabel2 = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            separatorLabel = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            headerIconPictureBox = new System.Windows.Forms.PictureBox();
            panel2 = new System.Windows.Forms.Panel();
            redirectCheckBox = new System.Windows.Forms.CheckBox();
            pidTextBox = new System.Windows.Forms.TextBox();
            label4 = new System.Windows.Forms.Label();
            vidTextBox = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            descriptionTextBox = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            panel3.SuspendLayout();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(headerIconPictureBox)).BeginInit();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // panel3
            // 
            panel3.BackColor = System.Drawing.Color.DarkGray;
            panel3.Controls.Add(okButton);
            panel3.Controls.Add(cancelButton);
            panel3.Controls.Add(separatorLabel2);
            panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            panel3.Location = new System.Drawing.Point(0, 173);
            panel3.Margin = new System.Windows.Forms.Padding(0);
            panel3.Name = "panel3";
            panel3.Size = new System.Drawing.Size(514, 56);
            panel3.TabIndex = 4;
            // 
            // okButton
            // 
            okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            okButton.Location = new System.Drawing.Point(337, 17);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 28);
            okButton.TabIndex = 4;
            okButton.Text = "&OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new System.EventHandler(okButton_Click);
            // 
            // cancelButton
            // 
            cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(422, 17);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 28);
            cancelButton.TabIndex = 3;
            cancelButton.Text = "&Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // separatorLabel2
            // 
            separatorLabel2.BackColor = System.Drawing.Color.White;
            separatorLabel2.Dock = System.Windows.Forms.DockStyle.Top;
            separatorLabel2.Location = new System.Drawing.Point(0, 0);
            separatorLabel2.Name = "separatorLabel2";
            separatorLabel2.Size = new System.Drawing.Size(514, 2);
            separatorLabel2.TabIndex = 2;
            separatorLabel2.Text = "label3";
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.Color.DarkGray;
            panel1.Controls.Add(separatorLabel);
            panel1.Controls.Add(label1);
            panel1.Controls.Add(headerIconPictureBox);
            panel1.Dock = System.Windows.Forms.DockStyle.Top;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Margin = new System.Windows.Forms.Padding(0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(514, 50);
            panel1.TabIndex = 3;
            // 
            // separatorLabel
            // 
            separatorLabel.BackColor = System.Drawing.Color.White;
            separatorLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
            separatorLabel.Location = new System.Drawing.Point(0, 48);
            separatorLabel.Name = "separatorLabel";
            separatorLabel.Size = new System.Drawing.Size(514, 2);
            separatorLabel.TabIndex = 2;
            separatorLabel.Text = "label3";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label1.ForeColor = System.Drawing.Color.Black;
            label1.Location = new System.Drawing.Point(76, 17);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(172, 16);
            label1.TabIndex = 1;
            label1.Text = "USB Device Information";
            // 
            // headerIconPictureBox
            // 
            headerIconPictureBox.Image = global::Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties.Resources.usb32;
            headerIconPictureBox.Location = new System.Drawing.Point(28, 9);
            headerIconPictureBox.Name = "headerIconPictureBox";
            headerIconPictureBox.Size = new System.Drawing.Size(32, 32);
            headerIconPictureBox.TabIndex = 0;
            headerIconPictureBox.TabStop = false;
            // 
            // panel2
            // 
            panel2.BackColor = System.Drawing.Color.DarkGray;
            panel2.Controls.Add(redirectCheckBox);
            panel2.Controls.Add(pidTextBox);
            panel2.Controls.Add(label4);
            panel2.Controls.Add(vidTextBox);
            panel2.Controls.Add(label3);
            panel2.Controls.Add(descriptionTextBox);
            panel2.Controls.Add(label2);
            panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            panel2.Location = new System.Drawing.Point(0, 50);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(514, 123);
            panel2.TabIndex = 5;
            // 
            // redirectCheckBox
            // 
            redirectCheckBox.AutoSize = true;
            redirectCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            redirectCheckBox.Location = new System.Drawing.Point(152, 91);
            redirectCheckBox.Name = "redirectCheckBox";
            redirectCheckBox.Size = new System.Drawing.Size(152, 19);
            redirectCheckBox.TabIndex = 6;
            redirectCheckBox.Text = "Redirect to VDI session";
            redirectCheckBox.UseVisualStyleBackColor = true;
            // 
            // pidTextBox
            // 
            pidTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            pidTextBox.Location = new System.Drawing.Point(377, 56);
            pidTextBox.Name = "pidTextBox";
            pidTextBox.Size = new System.Drawing.Size(120, 21);
            pidTextBox.TabIndex = 5;
            pidTextBox.Validated += new System.EventHandler(UsbIdTextBox_Validated);
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label4.Location = new System.Drawing.Point(304, 59);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(67, 15);
            label4.TabIndex = 4;
            label4.Text = "Product ID:";
            // 
            // vidTextBox
            // 
            vidTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            vidTextBox.Location = new System.Drawing.Point(152, 56);
            vidTextBox.Name = "vidTextBox";
            vidTextBox.Size = new System.Drawing.Size(120, 21);
            vidTextBox.TabIndex = 3;
            vidTextBox.Validated += new System.EventHandler(UsbIdTextBox_Validated);
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label3.Location = new System.Drawing.Point(82, 59);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(64, 15);
            label3.TabIndex = 2;
            label3.Text = "Vendor ID:";
            // 
            // descriptionTextBox
            // 
            descriptionTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            descriptionTextBox.Location = new System.Drawing.Point(152, 21);
            descriptionTextBox.Name = "descriptionTextBox";
            descriptionTextBox.Size = new System.Drawing.Size(345, 21);
            descriptionTextBox.TabIndex = 1;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label2.Location = new System.Drawing.Point(25, 24);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(121, 15);
            label2.TabIndex = 0;
            label2.Text = "Name or description:";
            // 
            // AddDeviceForm
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(514, 229);
            Controls.Add(panel2);
            Controls.Add(panel3);
            Controls.Add(panel1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            Name = "AddDeviceForm";
            Text = "USB Device Redirection Settings";
            Load += new System.EventHandler(AddDeviceForm_Load);
            panel3.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(headerIconPictureBox)).EndInit();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }

}
