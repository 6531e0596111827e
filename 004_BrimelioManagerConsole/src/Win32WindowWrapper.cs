using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Brimelio.Manager.Console
{
    /// <summary>
    /// Owner for dialogs opened outside a form: the host program's main window.
    /// </summary>
    public class Win32WindowWrapper : IWin32Window
    {
        public IntPtr Handle { get; } = Form.ActiveForm?.Handle ?? Process.GetCurrentProcess().MainWindowHandle;
    }
}
