using System;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common.WinClientUpdate;

namespace Brimelio.Manager.Console.WinClientUpdate
{
    /// <summary>
    /// The Windows update packages on the server. Manage adds, edits and removes them; Select picks
    /// one (SelectedUpdate) and closes with OK.
    /// </summary>
    public class UpdateListForm : Form
    {
        public enum Mode { Manage, Select }

        private readonly RemotingClient rem = RemotingClient.Instance;
        private readonly ListView updateListView = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };

        public UpdateListForm(Mode mode)
        {
            Text = mode == Mode.Select ? "Select Windows Update" : "Windows Updates";
            Width = 560; Height = 400;
            StartPosition = FormStartPosition.CenterParent;
            updateListView.Columns.Add("Name", 200);
            updateListView.Columns.Add("Command line", 320);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            Button closeButton = new Button { Text = mode == Mode.Select ? "Cancel" : "Close", DialogResult = DialogResult.Cancel };
            buttons.Controls.Add(closeButton);
            CancelButton = closeButton;
            if (mode == Mode.Select)
            {
                Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.Add(okButton);
                AcceptButton = okButton;
                updateListView.DoubleClick += (s, e) => { if (SelectedUpdate != null) { DialogResult = DialogResult.OK; } };
            }
            else
            {
                Button removeButton = new Button { Text = "Remove" }, editButton = new Button { Text = "Edit..." }, addButton = new Button { Text = "Add..." };
                addButton.Click += (s, e) => { using (var form = new AddUpdateForm()) form.ShowDialog(this); LoadUpdates(); };
                editButton.Click += (s, e) => { if (SelectedUpdate != null) using (var form = new EditUpdateForm(SelectedUpdate)) form.ShowDialog(this); LoadUpdates(); };
                removeButton.Click += (s, e) => { if (SelectedUpdate != null) rem.WinClientUpdate_Remove(SelectedUpdate.Name); LoadUpdates(); };
                buttons.Controls.AddRange(new Control[] { removeButton, editButton, addButton });
            }
            Controls.Add(updateListView);
            Controls.Add(buttons);
            LoadUpdates();
        }

        public WinUpdate SelectedUpdate => updateListView.SelectedItems.Count > 0 ? (WinUpdate)updateListView.SelectedItems[0].Tag : null;

        private void LoadUpdates()
        {
            updateListView.Items.Clear();
            foreach (WinUpdate update in rem.WinClientUpdate_GetList() ?? Enumerable.Empty<WinUpdate>())
                updateListView.Items.Add(new ListViewItem(new[] { update.Name, update.CommandLine }) { Tag = update });
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && SelectedUpdate == null) e.Cancel = true;
            base.OnFormClosing(e);
        }
    }
}
