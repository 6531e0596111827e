using System.Windows.Forms;

namespace Brimelio.Manager.Console.ClientConfiguration
{
    /// <summary>
    /// Edits the message a task displays on the clients: the window style (vendor specific, free
    /// text), title and content.
    /// </summary>
    public class DisplayRemoteMsgDlg : OkCancelForm
    {
        private readonly TextBox typeTextBox, titleTextBox, contentTextBox;

        public DisplayRemoteMsgDlg() : this(string.Empty, string.Empty, string.Empty) { }

        public DisplayRemoteMsgDlg(string messageType, string messageTitle, string messageContent) : base("Display Remote Message")
        {
            typeTextBox = AddRow(new TextBox { Text = messageType }, "Window style:");
            titleTextBox = AddRow(new TextBox { Text = messageTitle }, "Title:");
            contentTextBox = AddRow(new TextBox { Text = messageContent, Multiline = true, Height = 120, ScrollBars = ScrollBars.Vertical }, "Message:");
        }

        public string MessageType => typeTextBox.Text.Trim();

        public string MessageTitle => titleTextBox.Text;

        public string MessageContent => contentTextBox.Text;
    }
}
