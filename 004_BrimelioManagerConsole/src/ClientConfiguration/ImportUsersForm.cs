using System;
using System.DirectoryServices;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Console.ClientConfiguration
{
    /// <summary>
    /// Lists the user accounts of the current Active Directory domain; the checked ones are
    /// SelectedUsers. LoadList runs off the UI thread and only fills the list it is given.
    /// </summary>
    public class ImportUsersForm : OkCancelForm
    {
        private readonly CheckedListBox usersListBox;
        private string[] users = new string[0];

        public ImportUsersForm() : base("Import Domain Users", "Check the users to import:")
        {
            usersListBox = AddRow(new CheckedListBox { Height = 240, CheckOnClick = true });
        }

        public string Domain { get; private set; } = string.Empty;

        public string[] SelectedUsers => usersListBox.CheckedItems.Cast<string>().ToArray();

        public void LoadList()
        {
            try
            {
                using (DirectoryEntry root = new DirectoryEntry())
                using (DirectorySearcher searcher = new DirectorySearcher(root, "(&(objectCategory=person)(objectClass=user))", new[] { "sAMAccountName" }))
                {
                    Domain = Environment.UserDomainName;
                    users = searcher.FindAll().Cast<SearchResult>()
                        .Where(r => r.Properties["sAMAccountName"].Count > 0)
                        .Select(r => r.Properties["sAMAccountName"][0].ToString()).OrderBy(n => n).ToArray();
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            usersListBox.Items.AddRange(users);
            base.OnLoad(e);
        }
    }
}
