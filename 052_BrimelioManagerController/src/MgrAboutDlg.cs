/*
 * Shows an about dialog whose contents depend on which of two Windows services is installed. If
 * the manager service exists, the dialog shows the core DLL's version and lists matching DLL and
 * EXE files from the executable's folder, its relay subfolder and its plugins folder, each with an
 * architecture tag and version. Otherwise, if only the relay service exists, the title, caption
 * and version come from the relay executable. Any exception during loading is logged, and the
 * dialog keeps whatever was filled in so far. Selected list rows can be copied to the clipboard
 * from the context menu or with Ctrl+C.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.Service;
using Brimelio.Manager.Console;

namespace Brimelio.Manager.Controller
{
    public class MgrAboutDlg : Form
    {
        private const string CORE_NAME = "MgrCore.dll";
        private const string PLUGINS_SUBFOLDER = "plugins";
        private const string WS_REALY_EXE = "MgrWsRelay.exe";

        /// <summary>
        /// Only files whose names start with one of these prefixes, compared case-insensitively,
        /// are listed from the executable and relay folders.
        /// </summary>
        private static readonly string[] filePrefixes = new string[] { "Mgr", "Tz", "Xtc", "Newtonsoft", "Microsoft", "MySql" };

        private IContainer components;
        private PictureBox logoPictureBox;
        private TextBox aboutTextBox;
        private TextBox versionTextBox;
        private TextBox textBox3;
        private Button okButton;
        private ListView modulesListView;
        private ColumnHeader _name;
        private ColumnHeader _version;
        private ContextMenuStrip modulesContextMenu;
        private ToolStripMenuItem copyToolStripMenuItem;
        private TextBox x64TextBox;

        /// <summary>
        /// Set during Load; the manager check wins, and if neither service exists the dialog keeps
        /// its designer defaults.
        /// </summary>
        private bool MgrServiceExists { get; set; }
        private bool WsRelayServiceExists { get; set; }

        public MgrAboutDlg()
        {
            InitializeComponent();
        }

        private void MgrAboutDlg_Load(object sender, EventArgs e)
        {
            try {
                MgrServiceExists = WindowsService.ServiceExists(Properties.Resources.MGR_SERVICE_NAME);
                WsRelayServiceExists = WindowsService.ServiceExists(Properties.Resources.WS_RELAY_SERVICE_NAME);

                // Folder of the executing assembly; the core, relay and plugin paths are all built
                // from it.
                var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var wsRelayPath = Path.Combine(assemblyPath, "MgrWsRelay");

                if (MgrServiceExists) {
                    var core = FileVersionInfo.GetVersionInfo(Path.Combine(assemblyPath, CORE_NAME));
                    var version = core.ProductVersion.Replace(',', '.').Replace(" ", "");
                    versionTextBox.Text = version;

                    // Reflects the bitness of the running process, not of the operating system.
                    x64TextBox.Visible = Environment.Is64BitProcess;

                    var filePaths = Directory.GetFiles(assemblyPath, "*.dll").Concat(Directory.GetFiles(assemblyPath, "*.exe"));
                    if (Directory.Exists(wsRelayPath)) {
                        filePaths = filePaths.Concat(Directory.GetFiles(wsRelayPath, "*.exe"));
                    }

                    foreach (var filePath in filePaths) {
                        var filename = Path.GetFileName(filePath);
                        if (filePrefixes.Any(prefix => filename.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))) {
                            try {
                                // Managed assemblies report their architecture through their
                                // assembly name, and other files use the unmanaged check; an
                                // exception from either is swallowed and the row is still added,
                                // only without a tag.
                                if (AssemblyHelper.IsManagedAssembly(filePath)) {
                                    var processorArchitecture = AssemblyName.GetAssemblyName(filePath).ProcessorArchitecture;
                                    if (processorArchitecture == ProcessorArchitecture.Amd64) {
                                        filename += " *64";
                                    } else if (processorArchitecture == ProcessorArchitecture.IA64) {
                                        filename += " *IA64";
                                    }
                                } else {
                                    if (AssemblyHelper.IsUnmanagedDll64Bit(filePath).Value)
                                        filename += " *64";
                                }
                            } catch {
                                // Other DLLs can't be checked for processor architecture
                            }

                            var fileVersionInfo = FileVersionInfo.GetVersionInfo(filePath);

                            // Falls back to FileVersion when ProductVersion is empty; if both are
                            // missing, the row shows an empty version.
                            version = fileVersionInfo?.ProductVersion?.Replace(',', '.').Replace(" ", "") ?? string.Empty;

                            if (string.IsNullOrEmpty(version)) {
                                version = fileVersionInfo?.FileVersion?.Replace(',', '.').Replace(" ", "") ?? string.Empty;
                            }

                            if (!string.IsNullOrWhiteSpace(version)) {
                                // Drops everything from the '+' on, so "4.5.0+build" becomes
                                // "4.5.0"; a '+' at index 0 or 1 is left in place.
                                var plusIndex = version.IndexOf('+');
                                if (plusIndex > 1) {
                                    version = version.Substring(0, plusIndex);
                                }
                            }

                            modulesListView.Items.Add(new ListViewItem(new string[] { filename, version }));
                        }
                    }

                    // Unlike the loop above, plugin files are not filtered by prefix or guarded
                    // per file: a non-managed DLL, a missing plugins folder or a null FileVersion
                    // throws into the outer catch and ends loading, leaving only the rows added so
                    // far.
                    foreach (var filePath in Directory.GetFiles(Path.Combine(assemblyPath, PLUGINS_SUBFOLDER), "*.dll")) {
                        var filename = Path.GetFileName(filePath);

                        var processorArchitecture = AssemblyName.GetAssemblyName(filePath).ProcessorArchitecture;
                        if (processorArchitecture == ProcessorArchitecture.Amd64) {
                            filename += " *64";
                        } else if (processorArchitecture == ProcessorArchitecture.IA64) {
                            filename += " *IA64";
                        }

                        var fileVersionInfo = FileVersionInfo.GetVersionInfo(filePath);
                        version = fileVersionInfo.FileVersion.Replace(',', '.').Replace(" ", "");

                        modulesListView.Items.Add(new ListViewItem(new string[] { filename, version }));
                    }
                } else if (WsRelayServiceExists) {
                    // Reached only when the manager service is absent, so the relay's title, text
                    // and version replace the manager defaults.
                    this.Text = Properties.Resources.WS_RELAY_ABOUT_TITLE;
                    aboutTextBox.Text = Properties.Resources.WS_RELAY_ABOUT_TEXT;

                    var fileVersionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(wsRelayPath, WS_REALY_EXE));
                    var version = fileVersionInfo.ProductVersion.Replace(',', '.').Replace(" ", "");
                    versionTextBox.Text = version;
                }
            }
            catch (Exception ex) {
                Log.LogException(ex, true);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void CopyModuleInfo()
        {
            var copied = new StringBuilder();
            if (modulesListView.SelectedItems.Count < 1)
                return;

            for (var i = 0; i < modulesListView.SelectedItems.Count; i++) {
                if (i > 0)
                    copied.Append("\r\n");
                copied.AppendFormat("{0} v{1}", modulesListView.SelectedItems[i].SubItems[0].Text,
                                    modulesListView.SelectedItems[i].SubItems[1].Text);
            }

            Clipboard.SetText(copied.ToString());
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyModuleInfo();
        }

        private void modulesListView_KeyUp(object sender, KeyEventArgs e)
        {
            // Ctrl+A selects every row, which a following Ctrl+C copies through CopyModuleInfo.
            if (e.Control && e.KeyCode == Keys.A) {
                foreach (ListViewItem item in modulesListView.Items) {
                    item.Selected = true;
                }
            } else if (e.Control && e.KeyCode == Keys.C) {
                CopyModuleInfo();
            }
        }

        private void modulesContextMenu_Opening(object sender, CancelEventArgs e)
        {
            // Cancelling the opening means Copy is only offered when at least one row is selected.
            e.Cancel = modulesListView.SelectedItems.Count < 1;
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the context menu, which was created with it in InitializeComponent.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires every handler, including Load, so the constructor must call
        /// it before the form is shown. okButton is both AcceptButton and CancelButton, so Enter
        /// and Esc both close the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(MgrAboutDlg));
            logoPictureBox = new PictureBox();
            aboutTextBox = new TextBox();
            versionTextBox = new TextBox();
            textBox3 = new TextBox();
            okButton = new Button();
            modulesListView = new ListView();
            _name = new ColumnHeader();
            _version = new ColumnHeader();
            modulesContextMenu = new ContextMenuStrip(components);
            copyToolStripMenuItem = new ToolStripMenuItem();
            x64TextBox = new TextBox();
            ((ISupportInitialize)logoPictureBox).BeginInit();
            modulesContextMenu.SuspendLayout();
            SuspendLayout();
            //
            // logoPictureBox
            //
            logoPictureBox.BackColor = Color.White;
            logoPictureBox.BorderStyle = BorderStyle.FixedSingle;
            logoPictureBox.Image = Properties.Resources._telvenia_side_8bit;
            logoPictureBox.Location = new Point(26, 26);
            logoPictureBox.Margin = new Padding(9, 9, 9, 9);
            logoPictureBox.Name = "logoPictureBox";
            logoPictureBox.Size = new Size(301, 220);
            logoPictureBox.TabIndex = 0;
            logoPictureBox.TabStop = false;
            //
            // aboutTextBox
            //
            aboutTextBox.BackColor = SystemColors.ControlLight;
            aboutTextBox.BorderStyle = BorderStyle.None;
            aboutTextBox.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            aboutTextBox.Location = new Point(26, 268);
            aboutTextBox.Margin = new Padding(9, 9, 9, 9);
            aboutTextBox.Name = "aboutTextBox";
            aboutTextBox.ReadOnly = true;
            aboutTextBox.Size = new Size(317, 26);
            aboutTextBox.TabIndex = 1;
            aboutTextBox.TabStop = false;
            aboutTextBox.Text = "telveNia Manager Server";
            //
            // versionTextBox
            //
            versionTextBox.BackColor = SystemColors.ControlLight;
            versionTextBox.BorderStyle = BorderStyle.None;
            versionTextBox.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            versionTextBox.Location = new Point(141, 314);
            versionTextBox.Margin = new Padding(0, 9, 9, 9);
            versionTextBox.Name = "versionTextBox";
            versionTextBox.ReadOnly = true;
            versionTextBox.Size = new Size(202, 26);
            versionTextBox.TabIndex = 3;
            versionTextBox.TabStop = false;
            versionTextBox.Text = "2.x.x.x";
            //
            // textBox3
            //
            textBox3.BackColor = SystemColors.ControlLight;
            textBox3.BorderStyle = BorderStyle.None;
            textBox3.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            textBox3.Location = new Point(26, 314);
            textBox3.Margin = new Padding(0, 9, 2, 9);
            textBox3.Name = "textBox3";
            textBox3.ReadOnly = true;
            textBox3.Size = new Size(114, 26);
            textBox3.TabIndex = 2;
            textBox3.TabStop = false;
            textBox3.Text = "Version:";
            //
            // okButton
            //
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            okButton.DialogResult = DialogResult.Cancel;
            okButton.Location = new Point(627, 426);
            okButton.Margin = new Padding(6, 6, 6, 6);
            okButton.Name = "okButton";
            okButton.Size = new Size(138, 42);
            okButton.TabIndex = 0;
            okButton.Text = "&OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(okButton_Click);
            //
            // modulesListView
            //
            modulesListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            modulesListView.Columns.AddRange(new ColumnHeader[] { _name, _version });
            modulesListView.ContextMenuStrip = modulesContextMenu;
            modulesListView.FullRowSelect = true;
            modulesListView.HideSelection = false;
            modulesListView.Location = new Point(359, 26);
            modulesListView.Margin = new Padding(6, 6, 6, 6);
            modulesListView.Name = "modulesListView";
            modulesListView.Size = new Size(402, 386);
            modulesListView.TabIndex = 4;
            modulesListView.TabStop = false;
            modulesListView.UseCompatibleStateImageBehavior = false;
            modulesListView.View = View.Details;
            modulesListView.KeyUp += new KeyEventHandler(modulesListView_KeyUp);
            //
            // _name
            //
            _name.Text = "Module Name";
            _name.Width = 120;
            //
            // _version
            //
            _version.Text = "Version";
            _version.Width = 80;
            //
            // modulesContextMenu
            //
            modulesContextMenu.ImageScalingSize = new Size(28, 28);
            modulesContextMenu.Items.AddRange(new ToolStripItem[] { copyToolStripMenuItem });
            modulesContextMenu.Name = "cmsModules";
            modulesContextMenu.Size = new Size(134, 40);
            modulesContextMenu.Opening += new CancelEventHandler(modulesContextMenu_Opening);
            //
            // copyToolStripMenuItem
            //
            copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            copyToolStripMenuItem.Size = new Size(133, 36);
            copyToolStripMenuItem.Text = "Copy";
            copyToolStripMenuItem.Click += new EventHandler(copyToolStripMenuItem_Click);
            //
            // x64TextBox
            //
            x64TextBox.BackColor = SystemColors.ControlLight;
            x64TextBox.BorderStyle = BorderStyle.None;
            x64TextBox.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            x64TextBox.Location = new Point(26, 360);
            x64TextBox.Margin = new Padding(0, 9, 9, 9);
            x64TextBox.Name = "x64TextBox";
            x64TextBox.ReadOnly = true;
            x64TextBox.Size = new Size(114, 26);
            x64TextBox.TabIndex = 5;
            x64TextBox.TabStop = false;
            x64TextBox.Text = "64-bit";
            x64TextBox.Visible = false;
            //
            // MgrAboutDlg
            //
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(11F, 24F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.ControlLight;
            CancelButton = okButton;
            ClientSize = new Size(792, 491);
            Controls.Add(x64TextBox);
            Controls.Add(modulesListView);
            Controls.Add(okButton);
            Controls.Add(textBox3);
            Controls.Add(versionTextBox);
            Controls.Add(aboutTextBox);
            Controls.Add(logoPictureBox);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(6, 6, 6, 6);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MgrAboutDlg";
            Text = "telveNia Manager Server";
            Load += new EventHandler(MgrAboutDlg_Load);
            ((ISupportInitialize)logoPictureBox).EndInit();
            modulesContextMenu.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
