using System.Drawing;
using System.Windows.Forms;

namespace Brimelio.Controls
{
    /// <summary>
    /// Message boxes of the console. The snap-in host has no message box service of its own here,
    /// so these are the Windows Forms boxes.
    /// </summary>
    public static class MmcMessageBox
    {
        /// <summary>The snap-in console the boxes belong to (kept for the host; the boxes are parented to Owner).</summary>
        public static object Console { get; set; }

        /// <summary>The window the boxes are shown over, when set.</summary>
        public static IWin32Window Owner { get; set; }

        public static DialogResult Show(string text, string caption = "", MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1,
            MessageBoxOptions options = 0)
        {
            if ((options & (MessageBoxOptions.ServiceNotification | MessageBoxOptions.DefaultDesktopOnly)) != 0)
                return MessageBox.Show(text, caption, buttons, icon, defaultButton, options);
            IWin32Window owner = Owner ?? Console as IWin32Window;
            return owner != null && !(owner is Control c && c.IsDisposed)
                ? MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, options)
                : MessageBox.Show(text, caption, buttons, icon, defaultButton, options);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption = "", MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        }
    }

    /// <summary>Asks for a password under a prompt line; OK returns it in Password.</summary>
    public class PasswordDialog : Form
    {
        private readonly TextBox passwordTextBox = new TextBox { UseSystemPasswordChar = true, Location = new Point(12, 52), Size = new Size(336, 20) };

        public PasswordDialog(string caption, string promptFormat, params object[] args)
        {
            Label prompt = new Label
            {
                Text = args == null || args.Length == 0 ? promptFormat : string.Format(promptFormat, args),
                Location = new Point(12, 10), Size = new Size(336, 38), AutoEllipsis = true
            };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 84), Size = new Size(75, 24) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 84), Size = new Size(75, 24) };
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 120);
            Controls.AddRange(new Control[] { prompt, passwordTextBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Password => passwordTextBox.Text;
    }
}
