using System.Windows.Forms;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console
{
    /// <summary>Edits a client's tag and comment; Changed tells whether OK changed either.</summary>
    public class InfoForm : OkCancelForm
    {
        private readonly TextBox tagTextBox, commentTextBox;

        public InfoForm(ThinClient tc) : base("Thin Client Information - " + tc.Name)
        {
            ThinClient = tc;
            tagTextBox = AddRow(new TextBox { Text = tc.Tag }, "Tag:");
            commentTextBox = AddRow(new TextBox { Text = tc.Comment, Multiline = true, Height = 80 }, "Comment:");
        }

        public ThinClient ThinClient { get; }

        public bool Changed { get; private set; }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && (tagTextBox.Text != ThinClient.Tag || commentTextBox.Text != ThinClient.Comment))
            {
                ThinClient.Tag = tagTextBox.Text;
                ThinClient.Comment = commentTextBox.Text;
                Changed = true;
            }
            base.OnFormClosing(e);
        }
    }
}
