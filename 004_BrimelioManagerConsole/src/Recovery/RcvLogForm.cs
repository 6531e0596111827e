using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Client;

namespace Brimelio.Manager.Console.Recovery
{
    /// <summary>The server's recovery log for one MAC address.</summary>
    public class RcvLogForm : Form
    {
        public RcvLogForm(string mac)
        {
            Text = "Recovery Log - " + mac;
            Width = 600; Height = 400;
            Controls.Add(new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Text = RemotingClient.Instance.Recovery_GetLog(mac) ?? string.Empty });
        }
    }

    /// <summary>
    /// MAC addresses to add to the recovery list, separated by commas, semicolons or new lines.
    /// MacList holds the 12-hex-digit addresses, upper case, without separators.
    /// </summary>
    public class RcvImportForm : OkCancelForm
    {
        private readonly TextBox macTextBox;

        public RcvImportForm() : base("Import Recovery MAC List", "MAC addresses:")
        {
            macTextBox = AddRow(new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Height = 200 });
        }

        public List<string> MacList =>
            macTextBox.Text.Split(new[] { ',', ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(mac => mac.Trim().Replace(":", "").Replace("-", "").ToUpperInvariant())
                .Where(mac => mac.Length == 12 && mac.All(Uri.IsHexDigit)).Distinct().ToList();
    }
}
