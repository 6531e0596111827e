/*
 * Lets a property grid pick an update's file through a modal open-file dialog, which starts in
 * that update's own folder on the shared location when the share is reachable and the folder
 * exists.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common.WinClientUpdate
{
    [Serializable]
    internal class UpdateFileNameEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The edited object must be a WinUpdate: its Name picks the subfolder under
            // WinUpdates, and its UpdateFile preselects the current file in the dialog.
            WinUpdate update = (WinUpdate)context.Instance;
            ShareSettings settings = ShareSettings.Instance;
            string initialDirectory = "";

            if (settings.ShareAccessible)
            {
                initialDirectory = Path.Combine(settings.ShareUncPath, "WinUpdates", update.Name);
                // A missing folder resets the start directory to empty, so the dialog opens in its
                // default location.
                if (!Directory.Exists(initialDirectory))
                    initialDirectory = "";
            }

            using (OpenFileDialog ofd = new OpenFileDialog { Title = "Select Update File", Filter = "Update Files (*.bat;*.cab;*.exe;*.msi;*.msu;*.ps1;*.reg;*.vbs)|*.bat;*.cab;*.exe;*.msi;*.msu;*.ps1;*.reg;*.vbs|All Files (*.*)|*.*", InitialDirectory = initialDirectory, FileName = update.UpdateFile })
            {
                if (DialogResult.OK == ofd.ShowDialog())
                {
                    value = ofd.FileName;
                }
            }
            // When the dialog is cancelled, the incoming value is handed back and the property
            // stays as it was.
            return value;
        }
    }
}
