/*
 * Provides two grid helpers for Windows client updates: an editor that lets the update name be
 * typed into a small multiline dialog, and a converter that reads and writes ExecutionLevel values
 * through the toolkit's enum helpers.
 */
using System;
using WindowsForms = System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

namespace Brimelio.Manager.Common.WinClientUpdate
{
    [Serializable]
    internal class WinUpdateNameEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // The DropDown style gives the grid a dropdown arrow, but EditValue still opens a
            // dialog through the editor service.
            return UITypeEditorEditStyle.DropDown;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            WindowsForms.Design.IWindowsFormsEditorService service = (WindowsForms.Design.IWindowsFormsEditorService)provider.GetService(typeof(WindowsForms.Design.IWindowsFormsEditorService));
            if (service != null)
            {
                using (WindowsForms.Form frmDrop = new WindowsForms.Form { Text = "Update Name", FormBorderStyle = WindowsForms.FormBorderStyle.FixedDialog, ShowIcon = false, MaximizeBox = false, MinimizeBox = false })
                {
                    using (WindowsForms.TextBox txtDrop = new WindowsForms.TextBox { Text = (string)value, Dock = WindowsForms.DockStyle.Fill, Multiline = true })
                    {
                        using (WindowsForms.Button btnOK = new WindowsForms.Button { Text = "OK", Dock = WindowsForms.DockStyle.Bottom })
                        {
                            // Windows Forms docks controls in reverse z-order, so adding the Fill
                            // text box before the Bottom button lets the button reserve its strip
                            // first while the text box takes the remaining space.
                            frmDrop.Controls.Add(txtDrop);
                            frmDrop.Controls.Add(btnOK);

                            // AcceptButton, together with the button's DialogResult, closes the
                            // dialog with OK. Because the text box leaves AcceptsReturn unset,
                            // pressing Enter also triggers OK, and closing the dialog any other
                            // way keeps the old value.
                            frmDrop.AcceptButton = btnOK;
                            btnOK.DialogResult = WindowsForms.DialogResult.OK;

                            if (service.ShowDialog(frmDrop) == WindowsForms.DialogResult.OK)
                            {
                                value = txtDrop.Text;
                            }
                        }
                    }
                }
            }
            return value;
        }
    }

    [Serializable]
    public class ExecutionLevelConverter : EnumConverter
    {
        public ExecutionLevelConverter()
              : base(typeof(ExecutionLevel))
        {
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                string sv = value as string;
                // Blank or whitespace-only text is rejected with ArgumentNullException instead of
                // being parsed.
                if (String.IsNullOrWhiteSpace(sv.Trim()))
                {
                    throw new ArgumentNullException("ExecutionLevel");
                }

                // Text that TryParse cannot map falls through to EnumConverter, which handles
                // standard member names and throws for anything else.
                if (Toolkit.EnumHelper.TryParse(sv, out ExecutionLevel el, true))
                {
                    return el;
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type targetType)
        {
            if (typeof(string) == targetType)
            {
                // Every string target goes through the helper's display name rather than the plain
                // enum member name.
                return Toolkit.EnumHelper.GetDisplayName(value as Enum);
            }

            return base.ConvertTo(context, culture, value, targetType);
        }
    }
}
