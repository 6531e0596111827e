using System.Drawing;
using System.Windows.Forms;

namespace Brimelio.Manager.Data.Backup
{
    /// <summary>
    /// Shows the command-line switches (-h, or switches that do not parse).
    /// </summary>
    public class UsageForm : Form
    {
        public UsageForm()
        {
            Text = "Manager Data Backup - Usage";
            ClientSize = new Size(460, 210);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            var ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(370, 175) };
            Controls.Add(new Label()
            {
                AutoSize = true,
                Location = new Point(12, 12),
                Font = new Font(FontFamily.GenericMonospace, 9),
                Text = "MgrDbBackup [options] <output folder>\r\n\r\n" +
                       "  -s, --silent      Back up without showing progress or errors.\r\n" +
                       "  -z, --zip         Compress the backup into an archive.\r\n" +
                       "  -d, --date        Append the date to the backup name (yyyyMMdd).\r\n" +
                       "  -t, --time        Append the time to the backup name (HHmm).\r\n" +
                       "  -f, --overwrite   Overwrite a backup of the same name.\r\n" +
                       "  -h, --help        Show this help."
            });
            ok.Click += (s, e) => Close();
            Controls.Add(ok);
            AcceptButton = CancelButton = ok;
        }
    }
}
