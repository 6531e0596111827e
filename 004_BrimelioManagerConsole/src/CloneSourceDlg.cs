using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console
{
    /// <summary>Picks which of the selected clients is the source of a configuration clone.</summary>
    public class CloneSourceDlg : OkCancelForm
    {
        private readonly ComboBox sourceComboBox;
        private readonly List<ThinClient> clients;

        public CloneSourceDlg(List<ThinClient> clients) : base("Clone Configuration", "Choose the client whose configuration is cloned to the other selected clients:")
        {
            this.clients = clients;
            sourceComboBox = AddRow(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, "Source client:");
            sourceComboBox.Items.AddRange(clients.Select(tc => (object)tc.Name).ToArray());
            if (clients.Count > 0) sourceComboBox.SelectedIndex = 0;
        }

        public string SourceId => sourceComboBox.SelectedIndex >= 0 ? clients[sourceComboBox.SelectedIndex].Id : string.Empty;
    }
}
