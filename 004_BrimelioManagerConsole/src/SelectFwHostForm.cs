using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console
{
    /// <summary>Picks the peer client that hosts a firmware for Distributed Firmware Versioning.</summary>
    public class SelectFwHostForm : OkCancelForm
    {
        private readonly ListBox hostListBox;

        public SelectFwHostForm(ThinClient client, string firmwareName) : base("Select Firmware Host", "Clients that can serve \"" + firmwareName + "\" to " + client.Name + ":")
        {
            hostListBox = AddRow(new ListBox { Height = 180, DisplayMember = nameof(ThinClient.Name) });
            hostListBox.Items.AddRange((RemotingClient.Instance.Firmware_FindHosts(client.Id, firmwareName) ?? new System.Collections.Generic.List<ThinClient>()).ToArray());
        }

        public ThinClient SelectedHost => Valid ? hostListBox.SelectedItem as ThinClient : null;
    }
}
