using System.Windows.Forms;

namespace Brimelio.Manager.Console.ClientConfiguration
{
    /// <summary>
    /// Explains configuration templates before the template dialogs open; the user may turn the
    /// message off for later openings.
    /// </summary>
    public class TemplateInfoMessageBox : OkCancelForm
    {
        private readonly CheckBox alwaysShowCheckBox;

        public TemplateInfoMessageBox() : base("Configuration Templates",
            "A configuration template is a client configuration stored on the server.  Applying a template sends its " +
            "settings to the selected clients; templates can also be applied automatically to a group's clients.")
        {
            alwaysShowCheckBox = AddRow(new CheckBox { Text = "Always show this message", Checked = true });
        }

        public bool AlwaysShowMessage => alwaysShowCheckBox.Checked;
    }
}
