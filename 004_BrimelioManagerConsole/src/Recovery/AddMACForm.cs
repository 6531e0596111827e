using System.Net.NetworkInformation;
using System.Windows.Forms;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Console.Recovery
{
    /// <summary>
    /// Asks for a MAC address to add to the recovery list (offering the addresses seen before),
    /// or, in find mode, for the text to search the recovery list for.
    /// </summary>
    public class AddMACForm : Form
    {
        private readonly ComboBox macComboBox = new ComboBox { Left = 12, Top = 30, Width = 260 };
        private readonly Label promptLabel = new Label { Left = 12, Top = 10, Width = 260 };
        private bool findMode;

        public AddMACForm() : this(null) { }

        public AddMACForm(string[] history)
        {
            Text = "Add MAC Address";
            promptLabel.Text = "MAC address:";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(284, 95);
            if (history != null)
                macComboBox.Items.AddRange(history);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 116, Top = 62 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 197, Top = 62 };
            Controls.AddRange(new Control[] { promptLabel, macComboBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>Search text instead of an address to add: any text is taken.</summary>
        public bool FindMode
        {
            get { return findMode; }
            set
            {
                findMode = value;
                Text = value ? "Find MAC Address" : "Add MAC Address";
                promptLabel.Text = value ? "Find MAC address containing:" : "MAC address:";
            }
        }

        /// <summary>The address without separators in add mode; the typed text in find mode.</summary>
        public string MAC => FindMode ? macComboBox.Text.Trim() : macComboBox.Text.CleanUpMAC();

        /// <summary>True when the entry is a 6-byte MAC address (find mode: any text).</summary>
        public bool Valid => FindMode ? MAC.Length > 0 : !NetUtils.ParseMAC(macComboBox.Text).Equals(PhysicalAddress.None);
    }
}
