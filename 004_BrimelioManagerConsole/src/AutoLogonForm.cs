using System.Windows.Forms;

namespace Brimelio.Manager.Console
{
    /// <summary>
    /// Edits a Windows client's automatic logon: on/off, forced, and the account it uses. With
    /// several clients (Multiple) it offers to apply the settings to all of them, each client
    /// then logging on to its own machine account domain.
    /// </summary>
    public class AutoLogonForm : OkCancelForm
    {
        private readonly CheckBox enableCheckBox, forceCheckBox, applyToAllCheckBox;
        private readonly TextBox domainTextBox, usernameTextBox, passwordTextBox;

        public AutoLogonForm(string clientName, bool enabled, bool force, string domain, string username, string password)
            : base("Automatic Logon", $"Automatic logon settings for '{clientName}':")
        {
            enableCheckBox = AddRow(new CheckBox { Text = "Enable automatic logon", Checked = enabled });
            forceCheckBox = AddRow(new CheckBox { Text = "Force automatic logon", Checked = force });
            domainTextBox = AddRow(new TextBox { Text = domain }, "Domain:");
            usernameTextBox = AddRow(new TextBox { Text = username }, "User name:");
            passwordTextBox = AddRow(new TextBox { Text = password, UseSystemPasswordChar = true }, "Password:");
            applyToAllCheckBox = AddRow(new CheckBox { Text = "Apply to all selected clients", Visible = false });
        }

        public bool Multiple { get { return applyToAllCheckBox.Visible; } set { applyToAllCheckBox.Visible = value; } }

        public bool ApplyToAll => Multiple && applyToAllCheckBox.Checked;

        public bool EnableAutoLogon => enableCheckBox.Checked;

        public bool ForceAutoLogon => forceCheckBox.Checked;

        public string Domain => domainTextBox.Text.Trim();

        public string Username => usernameTextBox.Text.Trim();

        public string Password => passwordTextBox.Text;
    }
}
