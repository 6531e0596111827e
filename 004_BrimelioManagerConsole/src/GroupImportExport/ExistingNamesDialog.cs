using System.Drawing;
using System.Windows.Forms;

namespace Brimelio.Manager.Console.GroupImportExport
{
    /// <summary>
    /// Lists group names found during an import. With overwrite choices it asks what to do with
    /// groups that already exist: OK overwrites them, No imports only the new groups, Cancel stops
    /// the import. Without choices it only reports the names (OK).
    /// </summary>
    public class ExistingNamesDialog : Form
    {
        private readonly Label textLabel = new Label { Dock = DockStyle.Top, Height = 56, Padding = new Padding(8) };

        public ExistingNamesDialog(bool overwriteChoices, string[] names)
        {
            Text = "Existing Group Name(s)";
            textLabel.Text = "The following groups already exist on the server.  Choose Overwrite to replace them, " +
                "Skip to import only the new groups, or Cancel to stop the import.";
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(420, 320);
            ListBox namesListBox = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            namesListBox.Items.AddRange(names);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            if (overwriteChoices)
            {
                buttons.Controls.Add(new Button { Text = "Cancel", DialogResult = DialogResult.Cancel });
                buttons.Controls.Add(new Button { Text = "Skip", DialogResult = DialogResult.No });
                buttons.Controls.Add(new Button { Text = "Overwrite", DialogResult = DialogResult.OK });
            }
            else
            {
                buttons.Controls.Add(new Button { Text = "OK", DialogResult = DialogResult.OK });
            }
            Controls.Add(namesListBox);
            Controls.Add(textLabel);
            Controls.Add(buttons);
        }

        public string DialogTitle { get { return Text; } set { Text = value; } }

        public string DialogText { get { return textLabel.Text; } set { textLabel.Text = value; } }
    }
}
