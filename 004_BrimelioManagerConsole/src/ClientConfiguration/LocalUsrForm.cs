using System.Collections.Generic;
using System.Windows.Forms;

namespace Brimelio.Manager.Console.ClientConfiguration
{
    /// <summary>Name and comment of a local user; SetNames fills the names offered. Valid needs a name.</summary>
    public class LocalUsrForm : OkCancelForm
    {
        private readonly ComboBox nameComboBox;
        private readonly TextBox commentTextBox;

        public LocalUsrForm() : this(string.Empty, string.Empty) { }

        public LocalUsrForm(string name, string comment) : base(name.Length == 0 ? "New Local User" : "Local User Properties")
        {
            nameComboBox = AddRow(new ComboBox { Text = name }, "User name:");
            commentTextBox = AddRow(new TextBox { Text = comment }, "Comment:");
        }

        public void SetNames(List<string> names)
        {
            nameComboBox.Items.Clear();
            if (names != null) nameComboBox.Items.AddRange(names.ToArray());
        }

        public new bool Valid => base.Valid && UserName.Length > 0;

        public string UserName => nameComboBox.Text.Trim();

        public string Comment => commentTextBox.Text;
    }
}
