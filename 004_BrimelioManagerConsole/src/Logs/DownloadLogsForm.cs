using System.Windows.Forms;

namespace Brimelio.Manager.Console.Logs
{
    /// <summary>Names the log package a client uploads; Filename is the name after OK.</summary>
    public class DownloadLogsForm : OkCancelForm
    {
        private readonly TextBox fileTextBox;

        public DownloadLogsForm(string filename) : base("Download Logs", "The client's log package is saved on the server under this name:")
        {
            fileTextBox = AddRow(new TextBox { Text = filename }, "File name:");
        }

        public string Filename => fileTextBox.Text.Trim();
    }
}
