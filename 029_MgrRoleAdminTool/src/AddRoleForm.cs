using System;
using System.Collections.Generic;
using System.Drawing;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace MgrRoleAdminTool
{
    /// <summary>
    /// Picks the accounts to create roles for, or with usersOnly the users to add to a role group.
    /// The local accounts of this machine are listed to be checked; other accounts are typed in as
    /// "DOMAIN\name" (or a plain local name), separated by semicolons, and looked up on OK.
    /// </summary>
    public class AddRoleForm : Form
    {
        private readonly bool usersOnly;
        private readonly HeaderPanel headerPanel = new HeaderPanel { Dock = DockStyle.Top, Height = 64 };
        private readonly CheckedListBox accountsListBox = new CheckedListBox { CheckOnClick = true, Location = new Point(12, 76), Size = new Size(396, 200) };
        private readonly TextBox namesTextBox = new TextBox { Location = new Point(12, 300), Size = new Size(396, 20) };

        public AddRoleForm(bool usersOnly)
        {
            this.usersOnly = usersOnly;

            Text = "Select Accounts";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(420, 366);

            var namesLabel = new Label { Text = usersOnly ? "Other users (DOMAIN\\name; ...):" : "Other users or groups (DOMAIN\\name; ...):", AutoSize = true, Location = new Point(12, 282) };
            var okButton = new Button { Text = "OK", Location = new Point(252, 332), Size = new Size(75, 24) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(333, 332), Size = new Size(75, 24) };
            okButton.Click += okButton_Click;

            Controls.AddRange(new Control[] { headerPanel, accountsListBox, namesLabel, namesTextBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public string HeadTitle { get { return headerPanel.Title; } set { headerPanel.Title = value; } }

        public string HeaderDescription { get { return headerPanel.Description; } set { headerPanel.Description = value; } }

        /// <summary>
        /// The checked and the typed accounts; set when the dialog closes with OK.
        /// </summary>
        public List<Principal> SelectedPrincipals { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var accounts = new List<Principal>();

            try
            {
                if (!usersOnly)
                    accounts.AddRange(LocalAccountHelper.EnumerateLocalGroups() ?? new List<Principal>());

                accounts.AddRange(LocalAccountHelper.EnumerateLocalUsers() ?? new List<Principal>());
            }
            catch (Exception x)
            {
                // Where the account API is missing (Mono) the list stays empty.
                Log.LogException(x, true);
            }

            accountsListBox.Items.AddRange(accounts.ToArray());
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            var principals = accountsListBox.CheckedItems.Cast<Principal>().ToList();

            foreach (var name in namesTextBox.Text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).Where(n => n.Length > 0))
            {
                Principal principal = null;

                try
                {
                    principal = FindPrincipal(name);
                }
                catch { }

                if (principal == null)
                {
                    MessageBox.Show(this, $"The {(usersOnly ? "user" : "account")} \"{name}\" could not be found.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                if (!principals.Contains(principal))
                    principals.Add(principal);
            }

            SelectedPrincipals = principals;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// "DOMAIN\name" is looked up in that domain, a plain name among this machine's accounts.
        /// With usersOnly a group is not accepted.
        /// </summary>
        private Principal FindPrincipal(string name)
        {
            var parts = name.Replace('/', '\\').Split('\\');
            var context = parts.Length > 1 ? new PrincipalContext(ContextType.Domain, parts[0]) : new PrincipalContext(ContextType.Machine);
            var principal = Principal.FindByIdentity(context, parts[parts.Length - 1]);

            return usersOnly && !(principal is UserPrincipal) ? null : principal;
        }
    }
}
