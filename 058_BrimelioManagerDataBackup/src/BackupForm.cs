using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brimelio.Manager.Models;

namespace Brimelio.Manager.Data.Backup
{
    /// <summary>
    /// The backup run without -s: the options to check or change, then the backup with its
    /// progress and outcome.
    /// </summary>
    public class BackupForm : Form
    {
        readonly BackupOptions options;
        readonly TextBox outputPath = new TextBox() { Location = new Point(100, 12), Width = 250 };
        readonly CheckBox compress = new CheckBox() { Text = "Compress (-z)", Location = new Point(12, 45), AutoSize = true };
        readonly CheckBox appendDate = new CheckBox() { Text = "Append date (-d)", Location = new Point(12, 70), AutoSize = true };
        readonly CheckBox appendTime = new CheckBox() { Text = "Append time (-t)", Location = new Point(200, 70), AutoSize = true };
        readonly CheckBox overwrite = new CheckBox() { Text = "Overwrite (-f)", Location = new Point(200, 45), AutoSize = true };
        readonly ProgressBar progress = new ProgressBar() { Location = new Point(12, 100), Width = 420, Style = ProgressBarStyle.Continuous };
        readonly Label status = new Label() { Location = new Point(12, 130), Width = 420, Height = 35 };
        readonly Button browse = new Button() { Text = "...", Location = new Point(360, 10), Width = 30 };
        readonly Button backup = new Button() { Text = "Back Up", Location = new Point(276, 170) };
        readonly Button close = new Button() { Text = "Close", DialogResult = DialogResult.Cancel, Location = new Point(357, 170) };
        readonly BackgroundWorker worker = new BackgroundWorker();

        public BackupForm() : this("", false, false, false, false)
        {
        }

        public BackupForm(string outputDir, bool compress, bool appendDate, bool appendTime, bool overwrite)
        {
            options = new BackupOptions() { OutputPath = outputDir, Compress = compress, AppendDate = appendDate, AppendTime = appendTime, Overwrite = overwrite };
            Text = "Manager Data Backup";
            ClientSize = new Size(444, 205);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.AddRange(new Control[] { new Label() { Text = "Output folder:", Location = new Point(12, 15), AutoSize = true },
                outputPath, browse, this.compress, this.overwrite, this.appendDate, this.appendTime, progress, status, backup, close });
            CancelButton = close;
            outputPath.Text = options.OutputPath;
            this.compress.Checked = options.Compress;
            this.appendDate.Checked = options.AppendDate;
            this.appendTime.Checked = options.AppendTime;
            this.overwrite.Checked = options.Overwrite;

            browse.Click += (s, e) =>
            {
                using (var dlg = new FolderBrowserDialog() { SelectedPath = outputPath.Text })
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        outputPath.Text = dlg.SelectedPath;
            };
            backup.Click += (s, e) => StartBackup();
            close.Click += (s, e) => Close();
            worker.DoWork += (s, e) =>
            {
                var o = (BackupOptions)e.Argument;
                e.Result = MgrDbBackup.DoBackup(o.OutputPath, o.Compress, o.AppendDate, o.AppendTime, o.Overwrite);
            };
            worker.RunWorkerCompleted += (s, e) =>
            {
                progress.Style = ProgressBarStyle.Continuous;
                progress.Value = progress.Maximum;
                status.Text = e.Error != null ? "Backup failed: " + e.Error.Message
                    : (bool)e.Result ? "Backup completed." : "Backup failed; see the event log.";
                backup.Enabled = close.Enabled = true;
            };
        }

        public BackupOptions Options => options;

        /// <summary>
        /// Takes the options from the controls and runs the backup in the background.
        /// </summary>
        public void StartBackup()
        {
            options.OutputPath = outputPath.Text.Trim();
            options.Compress = compress.Checked;
            options.AppendDate = appendDate.Checked;
            options.AppendTime = appendTime.Checked;
            options.Overwrite = overwrite.Checked;
            backup.Enabled = close.Enabled = false;
            progress.Style = ProgressBarStyle.Marquee;
            status.Text = new BackupState("Backing up...").StatusMessage;
            worker.RunWorkerAsync(options);
        }

        public bool Busy => worker.IsBusy;

        public string StatusText => status.Text;
    }
}
