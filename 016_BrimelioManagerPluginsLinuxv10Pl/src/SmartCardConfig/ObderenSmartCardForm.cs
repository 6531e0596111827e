using System.Windows.Forms;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.SmartCardConfig
{
    /// <summary>
    /// One check box: smart card support on or off.
    /// </summary>
    public class ObderenSmartCardForm : SettingsForm
    {
        private readonly CheckBox enabledCheckBox = new CheckBox { Text = "Enable smart card support", Dock = DockStyle.Top, Padding = new Padding(12) };

        public ObderenSmartCardForm() : base("Smart Card Settings")
        {
            grid.Visible = false;
            Controls.Add(enabledCheckBox);
            ClientSize = new System.Drawing.Size(320, 90);
        }

        public bool SmartCardEnabled
        {
            get { return enabledCheckBox.Checked; }
            set { enabledCheckBox.Checked = value; }
        }
    }
}
