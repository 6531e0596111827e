/*
 * Builds Windows shortcut (.lnk) files through the Windows Script Host shell COM object. The
 * constructor creates an in-memory shortcut for a path, forcing the .lnk extension, and sets its
 * target. The properties read and write the shortcut's fields, and Create saves it to disk. A
 * failure while constructing or saving shows an error box and then rethrows.
 */
using System;
using System.Text;

namespace Brimelio.Manager.Toolkit
{
    public class WshShortcut
    {
        public const string FILE_EXT = @".lnk";
        /// <summary>
        /// Concatenates the ToString of each argument and appends ".lnk" unless the result already
        /// ends with it: ("Report", 2) gives "Report2.lnk" and ("a", ".lnk") gives "a.lnk". This
        /// check is case-sensitive, so "Report.LNK" becomes "Report.LNK.lnk". A null element throws
        /// NullReferenceException.
        /// </summary>
        public static string FormatFileName(params object[] args)
        {
            if (args == null)
                throw new ArgumentNullException("Invalid format paramaters.", "args");
            if (args.Length == 0)
                throw new ArgumentException("Invalid format paramaters.", "args");

            StringBuilder sb = new StringBuilder();
            foreach (object arg in args)
            {
                sb.Append(arg.ToString());
            }
            if (!sb.ToString().EndsWith(FILE_EXT))
                sb.Append(FILE_EXT);
            return sb.ToString();
        }

        private IWshRuntimeLibrary.WshShell wshShell = new IWshRuntimeLibrary.WshShellClass();
        private IWshRuntimeLibrary.IWshShortcut shortcut;

        public WshShortcut(string shortcutPath, string targetPath)
        {
            try
            {
                if (StringExtensions.IsEmpty(shortcutPath))
                    throw new ArgumentNullException();

                // This extension check ignores case, so "Desk.LNK" is kept as is while "Desk"
                // becomes "Desk.lnk".
                this.shortcut = (IWshRuntimeLibrary.IWshShortcut)wshShell.CreateShortcut(shortcutPath.EndsWith(FILE_EXT, StringComparison.OrdinalIgnoreCase) ? shortcutPath : shortcutPath + FILE_EXT);
                this.shortcut.TargetPath = targetPath;
            }
            catch (Exception exception)
            {
                // ServiceNotification shows the box on the active desktop even when the process
                // has no interactive session.
                System.Windows.Forms.MessageBox.Show("Failed to create shortcut. (" + exception.Message + ")", "Shortcut Creation Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.ServiceNotification);
                throw exception;
            }
        }

        public string ShortcutPath
        {
            get { return this.shortcut.FullName; }
        }

        /// <summary>
        /// The setters only change the in-memory shortcut; nothing reaches disk until Create calls
        /// Save.
        /// </summary>
        public string TargetPath
        {
            set { this.shortcut.TargetPath = value; }
            get { return this.shortcut.TargetPath; }
        }

        public string Arguments
        {
            set { this.shortcut.Arguments = value; }
            get { return this.shortcut.Arguments; }
        }

        public string Description
        {
            set { this.shortcut.Description = value; }
            get { return this.shortcut.Description; }
        }

        public string WorkingDirectory
        {
            set { this.shortcut.WorkingDirectory = value; }
            get { return this.shortcut.WorkingDirectory; }
        }

        public string IconLocation
        {
            set { this.shortcut.IconLocation = value; }
            get { return this.shortcut.IconLocation; }
        }

        public string HotKey
        {
            set { this.shortcut.Hotkey = value; }
            get { return this.shortcut.Hotkey; }
        }

        public int WindowStyle
        {
            set { this.shortcut.WindowStyle = value; }
            get { return this.shortcut.WindowStyle; }
        }

        public void Create()
        {
            try
            {
                // Writes the shortcut file at ShortcutPath with all values set so far.
                this.shortcut.Save();
            }
            catch (Exception exception)
            {
                System.Windows.Forms.MessageBox.Show("Failed to create shortcut. (" + exception.Message + ")", "Error Creating Shortcut", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.ServiceNotification);
                throw exception;
            }
        }
    }
}
