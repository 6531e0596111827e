using System.Drawing;
using System.Windows.Forms;

namespace Brimelio.Manager.Console.Recovery
{
    /// <summary>
    /// Asks for the user name and password to reach an image share.
    /// </summary>
    public class CredentialsDialog : Form
    {
        private readonly TextBox userTextBox = new TextBox { Location = new Point(90, 12), Width = 190 };
        private readonly TextBox passwordTextBox = new TextBox { Location = new Point(90, 40), Width = 190, UseSystemPasswordChar = true };

        public CredentialsDialog()
        {
            Text = "Enter Credentials";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(292, 104);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(124, 70) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(205, 70) };
            Controls.AddRange(new Control[] {
                new Label { Text = "User name:", Location = new Point(12, 15), AutoSize = true }, userTextBox,
                new Label { Text = "Password:", Location = new Point(12, 43), AutoSize = true }, passwordTextBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Username => userTextBox.Text;

        public string Password => passwordTextBox.Text;
    }
}
