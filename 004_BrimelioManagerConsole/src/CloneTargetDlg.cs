using System.Windows.Forms;

namespace Brimelio.Manager.Console
{
    /// <summary>
    /// Options for applying a cloned configuration to the target client(s): send it now or on
    /// the next check-in, and for a single target whether to give it a new host name.
    /// </summary>
    public class CloneTargetDlg : OkCancelForm
    {
        private readonly CheckBox pushCheckBox, changeHostnameCheckBox;
        private readonly TextBox hostnameTextBox;

        public CloneTargetDlg() : base("Clone Configuration")
        {
            pushCheckBox = AddRow(new CheckBox { Text = "Send the configuration to the client(s) now" });
            changeHostnameCheckBox = AddRow(new CheckBox { Text = "Change the target's host name" });
            hostnameTextBox = AddRow(new TextBox { Enabled = false }, "New host name:");
            changeHostnameCheckBox.CheckedChanged += (s, e) => hostnameTextBox.Enabled = changeHostnameCheckBox.Checked;
        }

        /// <summary>Several targets: no host name change is offered.</summary>
        public bool MultipleTargets
        {
            get { return !changeHostnameCheckBox.Visible; }
            set { changeHostnameCheckBox.Visible = hostnameTextBox.Visible = !value; }
        }

        public bool PushImmediately { get { return pushCheckBox.Checked; } set { pushCheckBox.Checked = value; } }

        public string CurrentHostname { get { return hostnameTextBox.Text; } set { hostnameTextBox.Text = value; } }

        public bool ChangeHostname => !MultipleTargets && changeHostnameCheckBox.Checked;

        public string NewHostname => ChangeHostname ? hostnameTextBox.Text.Trim() : string.Empty;
    }
}
