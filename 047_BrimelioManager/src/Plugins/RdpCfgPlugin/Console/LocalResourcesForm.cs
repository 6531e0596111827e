/*
 * Dialog that edits five device-redirection flags of an RdpSettings object. Load adds one
 * checkable root node per flag, each keyed by a fixed name. OK reads each node back by the same
 * key into the settings and closes with DialogResult.OK; Cancel closes without writing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Brimelio.Manager.Plugins.RdpCfgPlugin.Console
{
    public class LocalResourcesForm : Form
    {
        /// <summary>
        /// Shared with the caller and changed in place only by okButton_Click.
        /// </summary>
        private RdpSettings settings;

        private IContainer components = null;
        private GroupBox devicesGroupBox;
        private Label label1;
        private Button okButton;
        private Button cancelButton;
        private TreeView devicesTreeView;
        private PictureBox pictureBox1;

        /// <summary>
        /// Leaves settings null, and Load reads it, so the form needs the settings overload before
        /// it is shown.
        /// </summary>
        public LocalResourcesForm()
        {
            InitializeComponent();
        }

        public LocalResourcesForm(RdpSettings settings)
            : this()
        {
            this.settings = settings;
        }

        private void LocalResourcesForm_Load(object sender, EventArgs e)
        {
            // These node keys must match the ones read in okButton_Click; the string indexer
            // returns null for an unknown key, which would make that handler throw.
            devicesTreeView.Nodes.Add("smartCards", "Smart Cards").Checked = settings.RedirectSmartcards;
            devicesTreeView.Nodes.Add("ports", "Ports").Checked = settings.RedirectComPorts;
            devicesTreeView.Nodes.Add("drives", "Drives").Checked = settings.RedirectDrives;
            devicesTreeView.Nodes.Add("pnpDevices", "Other supported Plug and Play (PnP) devices").Checked = settings.RedirectPlugNPlayDevices;
            devicesTreeView.Nodes.Add("rfxUsbDevices", "Other supported RemoteFX USB devices").Checked = settings.RedirectRemoteFxUsbDevices;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Each flag is copied straight from its node's check state, so a box left unchanged
            // writes back its original value.
            settings.RedirectSmartcards = devicesTreeView.Nodes["smartCards"].Checked;
            settings.RedirectComPorts = devicesTreeView.Nodes["ports"].Checked;
            settings.RedirectDrives = devicesTreeView.Nodes["drives"].Checked;
            settings.RedirectPlugNPlayDevices = devicesTreeView.Nodes["pnpDevices"].Checked;
            settings.RedirectRemoteFxUsbDevices = devicesTreeView.Nodes["rfxUsbDevices"].Checked;

            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LocalResourcesForm));
            devicesGroupBox = new GroupBox();
            devicesTreeView = new TreeView();
            label1 = new Label();
            okButton = new Button();
            cancelButton = new Button();
            pictureBox1 = new PictureBox();
            devicesGroupBox.SuspendLayout();
            ((ISupportInitialize)(pictureBox1)).BeginInit();
            SuspendLayout();
            // 
            // devicesGroupBox
            // 
            devicesGroupBox.Controls.Add(devicesTreeView);
            devicesGroupBox.Controls.Add(label1);
            devicesGroupBox.Location = new Point(6, 78);
            devicesGroupBox.Name = "devicesGroupBox";
            devicesGroupBox.Size = new Size(391, 234);
            devicesGroupBox.TabIndex = 0;
            devicesGroupBox.TabStop = false;
            devicesGroupBox.Text = "Local devices and resources";
            // 
            // devicesTreeView
            // 
            devicesTreeView.CheckBoxes = true;
            devicesTreeView.Location = new Point(21, 64);
            devicesTreeView.Name = "devicesTreeView";
            devicesTreeView.ShowLines = false;
            devicesTreeView.Size = new Size(349, 153);
            devicesTreeView.TabIndex = 1;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(18, 22);
            label1.Name = "label1";
            label1.Size = new Size(355, 26);
            label1.TabIndex = 0;
            label1.Text = "Choose the devices and resources on the local computer that you want to\r\nuse in the remote session.";
            // 
            // okButton
            // 
            okButton.Location = new Point(235, 323);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 1;
            okButton.Text = "&OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(318, 323);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 2;
            cancelButton.Text = "&Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            pictureBox1.Dock = DockStyle.Top;
            pictureBox1.Image = Properties.Resources.rdp_banner;
            pictureBox1.Location = new Point(0, 0);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(405, 72);
            pictureBox1.TabIndex = 6;
            pictureBox1.TabStop = false;
            // 
            // LocalResourcesForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(405, 358);
            Controls.Add(pictureBox1);
            Controls.Add(devicesGroupBox);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LocalResourcesForm";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Remote Desktop Connection";
            Load += LocalResourcesForm_Load;
            devicesGroupBox.ResumeLayout(false);
            devicesGroupBox.PerformLayout();
            ((ISupportInitialize)(pictureBox1)).EndInit();
            ResumeLayout(false);

        }

        #endregion
    }
}
