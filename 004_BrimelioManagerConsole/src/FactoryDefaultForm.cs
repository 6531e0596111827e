using System.Windows.Forms;

namespace Brimelio.Manager.Console
{
    /// <summary>
    /// Confirms resetting clients to factory defaults: whether to delete the configuration stored
    /// on the server, and whether to do a full reset.
    /// </summary>
    public class FactoryDefaultForm : OkCancelForm
    {
        private CheckBox deleteConfigCheckBox, fullResetCheckBox;

        public FactoryDefaultForm(string name) : base("Factory Default", $"Reset '{name}' to its factory default settings?") { AddOptions(); }

        public FactoryDefaultForm(int count) : base("Factory Default", $"Reset the {count} selected clients to their factory default settings?") { AddOptions(); }

        private void AddOptions()
        {
            deleteConfigCheckBox = AddRow(new CheckBox { Text = "Delete the client configuration stored on the server" });
            fullResetCheckBox = AddRow(new CheckBox { Text = "Full reset (also clear user data)" });
        }

        public bool DeleteConfig => deleteConfigCheckBox.Checked;

        public bool FullReset => fullResetCheckBox.Checked;
    }
}
