using System.Windows.Forms;

namespace Brimelio.Manager.Console.ClientConfiguration
{
    /// <summary>Name and comment of a new or renamed configuration group. Valid needs a name.</summary>
    public class GrpForm : OkCancelForm
    {
        private readonly TextBox nameTextBox, commentTextBox;

        public GrpForm() : this(string.Empty, string.Empty) { }

        public GrpForm(string name, string comment) : base(name.Length == 0 ? "New Group" : "Group Properties")
        {
            nameTextBox = AddRow(new TextBox { Text = name }, "Group name:");
            commentTextBox = AddRow(new TextBox { Text = comment }, "Comment:");
        }

        public new bool Valid => base.Valid && GroupName.Length > 0;

        public string GroupName => nameTextBox.Text.Trim();

        public string Comment => commentTextBox.Text;
    }
}
