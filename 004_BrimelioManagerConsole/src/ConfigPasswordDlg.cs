using Brimelio.Controls;

namespace Brimelio.Manager.Console
{
    /// <summary>Asks for a configuration or ownership password (the controls' password dialog).</summary>
    public class ConfigPasswordDlg : PasswordDialog
    {
        public ConfigPasswordDlg(string title, string caption) : base(title, caption) { }
    }
}
