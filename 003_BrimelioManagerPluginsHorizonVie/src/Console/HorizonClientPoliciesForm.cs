using System;
using System.Windows.Forms;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.HorizonViewPlugin.Console
{
    /// <summary>
    /// Edits a copy of a group's client policies, one property grid per settings block; Settings
    /// holds the edited copy and Changed tells whether it differs from the policies given.
    /// </summary>
    public class HorizonClientPoliciesForm : Form
    {
        private readonly HorizonClientPolicies originalSettings;
        private TabControl tabControl;

        public HorizonClientPolicies Settings { get; private set; }

        public bool Changed
        {
            get { return !originalSettings.Equals(Settings); }
        }

        public HorizonClientPoliciesForm(HorizonClientPolicies settings)
        {
            originalSettings = settings ?? new HorizonClientPolicies();
            Settings = originalSettings.DeepCopy<HorizonClientPolicies>();
            InitializeComponent();
            AddPage("General", Settings);
            AddPage("Scripting", Settings.ClientScriptingSettings);
            AddPage("Security", Settings.SecuritySettings);
            AddPage("USB", Settings.UsbSettings);
            AddPage("PCoIP", Settings.PcoipSettings);
            AddPage("RDP", Settings.RdpSettings);
        }

        private void InitializeComponent()
        {
            tabControl = new TabControl { Dock = DockStyle.Fill };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { cancelButton, okButton });
            Controls.Add(tabControl);
            Controls.Add(buttons);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(560, 520);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Horizon Client Policies";
        }

        private void AddPage(string title, object settings)
        {
            TabPage page = new TabPage(title);
            page.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = settings, ToolbarVisible = false });
            tabControl.TabPages.Add(page);
        }
    }
}
