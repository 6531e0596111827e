using System.Windows.Forms;

namespace Brimelio.Manager.Console
{
    /// <summary>
    /// Asks for a new local administrator password for a Windows client; with several clients it
    /// offers to use the same password for all of them. OK needs two equal entries.
    /// </summary>
    public class AdminPasswordForm : OkCancelForm
    {
        private readonly TextBox passwordTextBox, confirmTextBox;
        private readonly CheckBox applyToAllCheckBox;

        public AdminPasswordForm(string clientName, bool multiple) : base("Set Administrator Password", $"New local administrator password for '{clientName}':")
        {
            passwordTextBox = AddRow(new TextBox { UseSystemPasswordChar = true }, "Password:");
            confirmTextBox = AddRow(new TextBox { UseSystemPasswordChar = true }, "Confirm:");
            applyToAllCheckBox = AddRow(new CheckBox { Text = "Use this password for all selected clients", Visible = multiple });
        }

        public string Password => passwordTextBox.Text;

        public bool ApplyToAll => applyToAllCheckBox.Visible && applyToAllCheckBox.Checked;

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && passwordTextBox.Text != confirmTextBox.Text)
            {
                MessageBox.Show(this, "The passwords do not match.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }
}
