using System.Windows.Forms;

namespace Brimelio.Manager.Console
{
    /// <summary>Confirms deleting thin client entries, optionally with their stored configuration.</summary>
    public class ConfirmDeleteDlg : OkCancelForm
    {
        private CheckBox deleteConfigCheckBox;

        public ConfirmDeleteDlg(string name) : base("Confirm Delete", $"Are you sure you want to delete the thin client entry '{name}'?") { AddOptions(); }

        public ConfirmDeleteDlg(int count) : base("Confirm Delete", $"Are you sure you want to delete these {count} thin client entries?") { AddOptions(); }

        private void AddOptions()
        {
            deleteConfigCheckBox = AddRow(new CheckBox { Text = "Also delete the stored client configuration" });
        }

        public bool DeleteConfig => deleteConfigCheckBox.Checked;
    }
}
