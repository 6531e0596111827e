using System;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console
{
    /// <summary>
    /// The server's auto-naming entries (new name per MAC): add, edit and remove them.
    /// </summary>
    public class AutoNamingForm : Form
    {
        private readonly RemotingClient rem = RemotingClient.Instance;
        private readonly ListView entriesListView = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public AutoNamingForm()
        {
            Text = "Auto-Naming";
            Width = 560; Height = 420;
            StartPosition = FormStartPosition.CenterParent;
            foreach (string column in new[] { "MAC Address", "New Name", "Join Domain", "Domain" })
                entriesListView.Columns.Add(column, 130);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            Button closeButton = new Button { Text = "Close", DialogResult = DialogResult.OK }, removeButton = new Button { Text = "Remove" },
                editButton = new Button { Text = "Edit..." }, addButton = new Button { Text = "Add..." };
            addButton.Click += (s, e) => Edit(new EditAutoNamingEntryForm(ClientPlatform.Windows, string.Empty, string.Empty, string.Empty));
            editButton.Click += (s, e) =>
            {
                if (entriesListView.SelectedItems.Count == 1)
                    Edit(new EditAutoNamingEntryForm(ClientPlatform.Windows, (AutoNamingSettings)entriesListView.SelectedItems[0].Tag, string.Empty));
            };
            removeButton.Click += (s, e) =>
            {
                rem.AutoNaming_RemoveRange(entriesListView.SelectedItems.Cast<ListViewItem>().Select(i => (AutoNamingSettings)i.Tag).ToList());
                LoadEntries();
            };
            buttons.Controls.AddRange(new Control[] { closeButton, removeButton, editButton, addButton });
            Controls.Add(entriesListView);
            Controls.Add(buttons);
            CancelButton = closeButton;
            LoadEntries();
        }

        private void Edit(EditAutoNamingEntryForm dialog)
        {
            using (dialog)
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    rem.AutoNaming_AddSettings(dialog.Settings);
                    LoadEntries();
                }
            }
        }

        private void LoadEntries()
        {
            entriesListView.Items.Clear();
            foreach (AutoNamingSettings ans in rem.AutoNaming_GetList() ?? Enumerable.Empty<AutoNamingSettings>())
                entriesListView.Items.Add(new ListViewItem(new[] { ans.Mac, ans.NewName, ans.JoinDomain.ToString(), ans.DomainName }) { Tag = ans });
        }
    }

    /// <summary>
    /// One auto-naming entry: the client's MAC, its new name and, for Windows clients, the domain to
    /// join. OK is refused while the new name is not a valid computer name.
    /// </summary>
    public class EditAutoNamingEntryForm : OkCancelForm
    {
        private readonly TextBox macTextBox, nameTextBox, domainTextBox, ouTextBox, userTextBox, passwordTextBox;
        private readonly CheckBox joinCheckBox;

        public EditAutoNamingEntryForm(ClientPlatform platform, AutoNamingSettings ans, string domain)
            : this(platform, ans.Mac, ans.NewName, string.IsNullOrEmpty(ans.DomainName) ? domain : ans.DomainName)
        {
            joinCheckBox.Checked = ans.JoinDomain;
            ouTextBox.Text = ans.DomainOu;
            userTextBox.Text = ans.Username;
            passwordTextBox.Text = ans.Password;
        }

        public EditAutoNamingEntryForm(ClientPlatform platform, string mac, string name, string domain) : base("Auto-Naming Entry")
        {
            macTextBox = AddRow(new TextBox { Text = mac, ReadOnly = !string.IsNullOrEmpty(mac) }, "MAC address:");
            nameTextBox = AddRow(new TextBox { Text = name, MaxLength = platform == ClientPlatform.Windows ? AutoNamingSettings.WINDOWS_MAX_NAME_LENGTH : AutoNamingSettings.LINUX_MAX_NAME_LENGTH }, "New name:");
            joinCheckBox = AddRow(new CheckBox { Text = "Join domain", Enabled = platform == ClientPlatform.Windows });
            domainTextBox = AddRow(new TextBox { Text = domain }, "Domain:");
            ouTextBox = AddRow(new TextBox(), "OU:");
            userTextBox = AddRow(new TextBox(), "User name:");
            passwordTextBox = AddRow(new TextBox { UseSystemPasswordChar = true }, "Password:");
        }

        public AutoNamingSettings Settings =>
            new AutoNamingSettings(macTextBox.Text.Trim(), nameTextBox.Text.Trim(), joinCheckBox.Checked, domainTextBox.Text.Trim(), userTextBox.Text.Trim(), passwordTextBox.Text)
            { DomainOu = ouTextBox.Text.Trim() };

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && (!Settings.IsValid || macTextBox.Text.Trim().Length == 0))
            {
                MessageBox.Show(this, "Please enter the MAC address and a valid computer name.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }
}
