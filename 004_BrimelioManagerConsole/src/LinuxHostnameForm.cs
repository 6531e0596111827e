using System.Windows.Forms;

namespace Brimelio.Manager.Console
{
    /// <summary>Asks for a new host name for a Linux client.</summary>
    public class LinuxHostnameForm : OkCancelForm
    {
        private readonly TextBox hostnameTextBox;

        public LinuxHostnameForm(string hostname) : base("Rename Client")
        {
            hostnameTextBox = AddRow(new TextBox { Text = hostname, MaxLength = 63 }, "Host name:");
        }

        public string Hostname => hostnameTextBox.Text.Trim();
    }
}
