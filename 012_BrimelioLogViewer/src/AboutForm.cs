using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Brimelio.LogViewer
{
    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            AssemblyName name = Assembly.GetExecutingAssembly().GetName();
            Text = "About Log Viewer";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 90);
            var ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(210, 55) };
            Controls.Add(new Label() { Text = "Northwind Log Viewer\r\nVersion " + name.Version, Location = new Point(12, 12), AutoSize = true });
            Controls.Add(ok);
            AcceptButton = CancelButton = ok;
        }
    }
}
