/*
 * Wraps a Windows Script Host shortcut: the constructor asks the shell object for a shortcut at a
 * path and sets its target, the properties read and write the shortcut's fields, and Create saves
 * it to disk. Both the constructor and Create show an error box and rethrow on failure, so callers
 * still get the exception.
 */
using IWshRuntimeLibrary;
using System;
using System.Windows.Forms;

namespace Brimelio.Manager.Toolkit
{
    public class MgrShortcut
    {
        #region Data Members

        private IWshShortcut _shortcut;
        private WshShellClass _WshShell = new WshShellClass();

        #endregion

        #region Public Methods

        public MgrShortcut(string shortcutPath, string targetPath)
        {
            try
            {
                if (string.IsNullOrEmpty(shortcutPath))
                {
                    // A null or empty path lands in the catch below, so it shows the same error
                    // box before being rethrown.
                    throw new ArgumentNullException();
                }
                
                // CreateShortcut only returns an object for the path; nothing is written until
                // Create calls Save, so properties set in between all end up in the file.
                _shortcut = (IWshShortcut) _WshShell.CreateShortcut(shortcutPath);
                _shortcut.TargetPath = targetPath;
            }
                        
            catch (Exception ex)
            {
                // ServiceNotification lets the box show on the active desktop even when no user is
                // logged on.
                MessageBox.Show(
                    "Failed to create shortcut. (" + ex.Message + ")",
                    "Shortcut Creation Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.ServiceNotification);

                throw ex;
            }
        }

        public string ShortcutPath
        {
            // Every property goes through _shortcut, so each one relies on the constructor having
            // succeeded.
            get { return _shortcut.FullName; }
        }

        public string TargetPath
        {
            get { return _shortcut.TargetPath; }
            set { _shortcut.TargetPath = value; }
        }        

        public string Arguments
        {
            get { return _shortcut.Arguments; }
            set { _shortcut.Arguments = value; }
        }

        public string Description
        {
            get { return _shortcut.Description; }
            set { _shortcut.Description = value; }
        }

        public string WorkingDirectory
        {
            get { return _shortcut.WorkingDirectory; }
            set { _shortcut.WorkingDirectory = value; }
        }

        public string IconLocation
        {
            get { return _shortcut.IconLocation; }
            set { _shortcut.IconLocation = value; }
        }

        public string HotKey
        {
            get { return _shortcut.Hotkey; }
            set { _shortcut.Hotkey = value; }
        }

        public int WindowStyle
        {
            get { return _shortcut.WindowStyle; }
            set { _shortcut.WindowStyle = value; }
        }

        public void Create()
        {
            try
            {
                _shortcut.Save();
            }

            catch (Exception ex)
            {
                MessageBox.Show(
                    "Failed to create shortcut. (" + ex.Message + ")",
                    "Shortcut Creation Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.ServiceNotification);

                throw ex;
            }
        }

        #endregion
    }
}
