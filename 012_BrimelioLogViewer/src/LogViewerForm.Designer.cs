using System;
using System.Windows.Forms;

namespace Brimelio.LogViewer
{
    partial class LogViewerForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private ContextMenuStrip contextMenuStrip;
        private ToolStripContainer toolStripContainer;
        private StatusStrip statusStrip;
        private ToolStrip toolStrip;
        private Panel logPanel;
        private PrintDialog printDialog;
        private ToolStripMenuItem refreshToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripStatusLabel springToolStripStatusLabel;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel linesToolStripStatusLabel;
        private ToolStripStatusLabel toolStripStatusLabel2;
        private ToolStripStatusLabel sizeToolStripStatusLabel;
        private ToolStripStatusLabel unitsToolStripStatusLabel;
        private ToolStripStatusLabel filenameToolStripStatusLabel;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem clearToolStripMenuItem;
        private ToolStripStatusLabel toolStripStatusLabel3;
        private ToolStripStatusLabel modifiedToolStripStatusLabel;
        private OpenFileDialog openFileDialog;
        private ToolStripMenuItem findToolStripMenuItem;
        private ToolStripProgressBar loadProgressBar;
        private System.ComponentModel.BackgroundWorker loadLogBackgroundWorker;
        private ToolStripButton openToolStripButton;
        private ToolStripSeparator toolStripSeparator;
        private ToolStripButton refreshToolStripButton;
        private ToolStripButton autoRefreshToolStripButton;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripButton copyToolStripButton;
        private ToolStripButton findToolStripButton;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton emailToolStripButton;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton preferencesToolStripButton;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripDropDownButton helpToolStripDropDownButton;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStrip filterToolStrip;
        private ToolStripLabel filterToolStripLabel;
        private ToolStripComboBox filterToolStripComboBox;
        private ToolStripButton filterClearToolStripButton;
        private ToolStripButton filterApplyToolStripButton;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripButton filterClearHistoryToolStripButton;
        private LogUtils.Controls.LogView logView;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogViewerForm));
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.loadProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.filenameToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.springToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.linesToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.modifiedToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.sizeToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.unitsToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.logPanel = new System.Windows.Forms.Panel();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.refreshToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.findToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.emailToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.preferencesToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.helpToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printDialog = new System.Windows.Forms.PrintDialog();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.loadLogBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.logView = new Brimelio.LogViewer.LogUtils.Controls.LogView();
            this.autoRefreshToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.filterToolStrip = new System.Windows.Forms.ToolStrip();
            this.filterToolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.filterToolStripComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.filterClearToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.filterApplyToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.filterClearHistoryToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.contextMenuStrip.SuspendLayout();
            this.toolStripContainer.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.logPanel.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.filterToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.findToolStripMenuItem,
            this.toolStripSeparator2,
            this.refreshToolStripMenuItem,
            this.toolStripSeparator3,
            this.clearToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(146, 104);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl-C";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.copyToolStripMenuItem.Text = "&Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripButton_Click);
            // 
            // findToolStripMenuItem
            // 
            this.findToolStripMenuItem.Name = "findToolStripMenuItem";
            this.findToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.findToolStripMenuItem.Text = "&Find";
            this.findToolStripMenuItem.Click += new System.EventHandler(this.findToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(142, 6);
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.ShortcutKeyDisplayString = "F5";
            this.refreshToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.refreshToolStripMenuItem.Text = "&Refresh";
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripButton_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(142, 6);
            // 
            // clearToolStripMenuItem
            // 
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.clearToolStripMenuItem.Text = "C&lear Log File";
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click);
            // 
            // toolStripContainer
            // 
            // 
            // toolStripContainer.BottomToolStripPanel
            // 
            this.toolStripContainer.BottomToolStripPanel.Controls.Add(this.statusStrip);
            // 
            // toolStripContainer.ContentPanel
            // 
            this.toolStripContainer.ContentPanel.Controls.Add(this.logPanel);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(792, 492);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new System.Drawing.Size(792, 566);
            this.toolStripContainer.TabIndex = 0;
            this.toolStripContainer.Text = "toolStripContainer";
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.toolStrip);
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.filterToolStrip);
            // 
            // statusStrip
            // 
            this.statusStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadProgressBar,
            this.filenameToolStripStatusLabel,
            this.springToolStripStatusLabel,
            this.toolStripStatusLabel1,
            this.linesToolStripStatusLabel,
            this.toolStripStatusLabel3,
            this.modifiedToolStripStatusLabel,
            this.toolStripStatusLabel2,
            this.sizeToolStripStatusLabel,
            this.unitsToolStripStatusLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 0);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(792, 24);
            this.statusStrip.TabIndex = 0;
            // 
            // loadProgressBar
            // 
            this.loadProgressBar.Name = "loadProgressBar";
            this.loadProgressBar.Size = new System.Drawing.Size(100, 18);
            this.loadProgressBar.Visible = false;
            // 
            // filenameToolStripStatusLabel
            // 
            this.filenameToolStripStatusLabel.Margin = new System.Windows.Forms.Padding(10, 3, 0, 2);
            this.filenameToolStripStatusLabel.Name = "filenameToolStripStatusLabel";
            this.filenameToolStripStatusLabel.Size = new System.Drawing.Size(0, 19);
            // 
            // springToolStripStatusLabel
            // 
            this.springToolStripStatusLabel.Name = "springToolStripStatusLabel";
            this.springToolStripStatusLabel.Size = new System.Drawing.Size(502, 19);
            this.springToolStripStatusLabel.Spring = true;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(41, 19);
            this.toolStripStatusLabel1.Text = "Lines:";
            // 
            // linesToolStripStatusLabel
            // 
            this.linesToolStripStatusLabel.Margin = new System.Windows.Forms.Padding(0, 3, 25, 2);
            this.linesToolStripStatusLabel.Name = "linesToolStripStatusLabel";
            this.linesToolStripStatusLabel.Size = new System.Drawing.Size(13, 19);
            this.linesToolStripStatusLabel.Text = "0";
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Size = new System.Drawing.Size(62, 19);
            this.toolStripStatusLabel3.Text = "Modified:";
            // 
            // modifiedToolStripStatusLabel
            // 
            this.modifiedToolStripStatusLabel.Margin = new System.Windows.Forms.Padding(0, 3, 25, 2);
            this.modifiedToolStripStatusLabel.Name = "modifiedToolStripStatusLabel";
            this.modifiedToolStripStatusLabel.Size = new System.Drawing.Size(0, 19);
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(55, 19);
            this.toolStripStatusLabel2.Text = "File Size:";
            // 
            // sizeToolStripStatusLabel
            // 
            this.sizeToolStripStatusLabel.Name = "sizeToolStripStatusLabel";
            this.sizeToolStripStatusLabel.Size = new System.Drawing.Size(13, 19);
            this.sizeToolStripStatusLabel.Text = "0";
            // 
            // unitsToolStripStatusLabel
            // 
            this.unitsToolStripStatusLabel.Margin = new System.Windows.Forms.Padding(0, 3, 10, 2);
            this.unitsToolStripStatusLabel.Name = "unitsToolStripStatusLabel";
            this.unitsToolStripStatusLabel.Size = new System.Drawing.Size(21, 19);
            this.unitsToolStripStatusLabel.Text = "KB";
            // 
            // logPanel
            // 
            this.logPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.logPanel.Controls.Add(this.logView);
            this.logPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logPanel.Location = new System.Drawing.Point(0, 0);
            this.logPanel.Name = "logPanel";
            this.logPanel.Size = new System.Drawing.Size(792, 492);
            this.logPanel.TabIndex = 0;
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripButton,
            this.toolStripSeparator,
            this.refreshToolStripButton,
            this.autoRefreshToolStripButton,
            this.toolStripSeparator6,
            this.copyToolStripButton,
            this.findToolStripButton,
            this.toolStripSeparator4,
            this.emailToolStripButton,
            this.toolStripSeparator5,
            this.preferencesToolStripButton,
            this.toolStripSeparator1,
            this.helpToolStripDropDownButton});
            this.toolStrip.Location = new System.Drawing.Point(3, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(578, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip";
            // 
            // openToolStripButton
            // 
            this.openToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("openToolStripButton.Image")));
            this.openToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openToolStripButton.Name = "openToolStripButton";
            this.openToolStripButton.Size = new System.Drawing.Size(56, 22);
            this.openToolStripButton.Text = "Open";
            this.openToolStripButton.Click += new System.EventHandler(this.openToolStripButton_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // refreshToolStripButton
            // 
            this.refreshToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("refreshToolStripButton.Image")));
            this.refreshToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.refreshToolStripButton.Name = "refreshToolStripButton";
            this.refreshToolStripButton.Size = new System.Drawing.Size(66, 22);
            this.refreshToolStripButton.Text = "Refresh";
            this.refreshToolStripButton.Click += new System.EventHandler(this.refreshToolStripButton_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // copyToolStripButton
            // 
            this.copyToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripButton.Image")));
            this.copyToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyToolStripButton.Name = "copyToolStripButton";
            this.copyToolStripButton.Size = new System.Drawing.Size(55, 22);
            this.copyToolStripButton.Text = "Copy";
            this.copyToolStripButton.Click += new System.EventHandler(this.copyToolStripButton_Click);
            // 
            // findToolStripButton
            // 
            this.findToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("findToolStripButton.Image")));
            this.findToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.findToolStripButton.Name = "findToolStripButton";
            this.findToolStripButton.Size = new System.Drawing.Size(50, 22);
            this.findToolStripButton.Text = "Find";
            this.findToolStripButton.Click += new System.EventHandler(this.findToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // emailToolStripButton
            // 
            this.emailToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("emailToolStripButton.Image")));
            this.emailToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.emailToolStripButton.Name = "emailToolStripButton";
            this.emailToolStripButton.Size = new System.Drawing.Size(100, 22);
            this.emailToolStripButton.Text = "Email Log File";
            this.emailToolStripButton.Click += new System.EventHandler(this.emailToolStripButton_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // preferencesToolStripButton
            // 
            this.preferencesToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("preferencesToolStripButton.Image")));
            this.preferencesToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.preferencesToolStripButton.Name = "preferencesToolStripButton";
            this.preferencesToolStripButton.Size = new System.Drawing.Size(97, 22);
            this.preferencesToolStripButton.Text = "Preferences...";
            this.preferencesToolStripButton.Click += new System.EventHandler(this.preferencesToolStripButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // helpToolStripDropDownButton
            // 
            this.helpToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.helpToolStripDropDownButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripDropDownButton.Image = ((System.Drawing.Image)(resources.GetObject("helpToolStripDropDownButton.Image")));
            this.helpToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.helpToolStripDropDownButton.Name = "helpToolStripDropDownButton";
            this.helpToolStripDropDownButton.Size = new System.Drawing.Size(29, 22);
            this.helpToolStripDropDownButton.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.aboutToolStripMenuItem.Text = "&About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // printDialog
            // 
            this.printDialog.UseEXDialog = true;
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "*.log";
            this.openFileDialog.Filter = "Log Files (*.log;*.txt)|*.log;*.txt|All Files (*.*)|*.*";
            this.openFileDialog.SupportMultiDottedExtensions = true;
            this.openFileDialog.Title = "Open Log File";
            // 
            // loadLogBackgroundWorker
            // 
            this.loadLogBackgroundWorker.WorkerReportsProgress = true;
            this.loadLogBackgroundWorker.WorkerSupportsCancellation = true;
            this.loadLogBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.loadLogBackgroundWorker_DoWork);
            this.loadLogBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.loadLogBackgroundWorker_ProgressChanged);
            this.loadLogBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.loadLogBackgroundWorker_RunWorkerCompleted);
            // 
            // logView
            // 
            this.logView.AllowDrop = true;
            this.logView.CenterVisibleLine = 16;
            this.logView.ContextMenuStrip = this.contextMenuStrip;
            this.logView.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.logView.DataBindings.Add(new System.Windows.Forms.Binding("BackColor", global::Brimelio.LogViewer.Properties.Settings.Default, "LogViewBackgroundColor", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.logView.DataBindings.Add(new System.Windows.Forms.Binding("Font", global::Brimelio.LogViewer.Properties.Settings.Default, "DisplayFont", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.logView.DataBindings.Add(new System.Windows.Forms.Binding("ForeColor", global::Brimelio.LogViewer.Properties.Settings.Default, "NormalColor", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.logView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logView.FirstVisibleLine = 0;
            this.logView.Font = global::Brimelio.LogViewer.Properties.Settings.Default.DisplayFont;
            this.logView.ForeColor = global::Brimelio.LogViewer.Properties.Settings.Default.NormalColor;
            this.logView.HScrollPos = 0;
            this.logView.Location = new System.Drawing.Point(0, 0);
            this.logView.Name = "logView";
            this.logView.Size = new System.Drawing.Size(790, 490);
            this.logView.TabIndex = 0;
            this.logView.VScrollPos = 0;
            this.logView.DragDrop += new System.Windows.Forms.DragEventHandler(this.LogViewerForm_DragDrop);
            this.logView.DragEnter += new System.Windows.Forms.DragEventHandler(this.LogViewerForm_DragEnter);
            // 
            // autoRefreshToolStripButton
            // 
            this.autoRefreshToolStripButton.Checked = global::Brimelio.LogViewer.Properties.Settings.Default.AutoRefresh;
            this.autoRefreshToolStripButton.CheckState = global::Brimelio.LogViewer.Properties.Settings.Default.AutoRefresh ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked;
            this.autoRefreshToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("autoRefreshToolStripButton.Image")));
            this.autoRefreshToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.autoRefreshToolStripButton.Name = "autoRefreshToolStripButton";
            this.autoRefreshToolStripButton.Size = new System.Drawing.Size(92, 22);
            this.autoRefreshToolStripButton.Text = "AutoRefresh";
            this.autoRefreshToolStripButton.Click += new System.EventHandler(this.autoRefreshToolStripButton_Click);
            // 
            // filterToolStrip
            // 
            this.filterToolStrip.DataBindings.Add(new System.Windows.Forms.Binding("Location", global::Brimelio.LogViewer.Properties.Settings.Default, "FilterToolStripLocation", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.filterToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.filterToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.filterToolStripLabel,
            this.filterToolStripComboBox,
            this.filterClearToolStripButton,
            this.filterApplyToolStripButton,
            this.toolStripSeparator7,
            this.filterClearHistoryToolStripButton});
            this.filterToolStrip.Location = global::Brimelio.LogViewer.Properties.Settings.Default.FilterToolStripLocation;
            this.filterToolStrip.Name = "filterToolStrip";
            this.filterToolStrip.Size = new System.Drawing.Size(413, 25);
            this.filterToolStrip.TabIndex = 1;
            this.filterToolStrip.Text = "toolStrip1";
            // 
            // filterToolStripLabel
            // 
            this.filterToolStripLabel.Name = "filterToolStripLabel";
            this.filterToolStripLabel.Size = new System.Drawing.Size(36, 22);
            this.filterToolStripLabel.Text = "F&ilter:";
            // 
            // filterToolStripComboBox
            // 
            this.filterToolStripComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.filterToolStripComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.filterToolStripComboBox.Name = "filterToolStripComboBox";
            this.filterToolStripComboBox.Size = new System.Drawing.Size(200, 25);
            this.filterToolStripComboBox.SelectedIndexChanged += new System.EventHandler(this.filterToolStripComboBox_SelectedIndexChanged);
            this.filterToolStripComboBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.filterToolStripComboBox_KeyUp);
            // 
            // filterClearToolStripButton
            // 
            this.filterClearToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.filterClearToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("filterClearToolStripButton.Image")));
            this.filterClearToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.filterClearToolStripButton.Name = "filterClearToolStripButton";
            this.filterClearToolStripButton.Size = new System.Drawing.Size(38, 22);
            this.filterClearToolStripButton.Text = "C&lear";
            this.filterClearToolStripButton.Click += new System.EventHandler(this.filterClearToolStripButton_Click);
            // 
            // filterApplyToolStripButton
            // 
            this.filterApplyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.filterApplyToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("filterApplyToolStripButton.Image")));
            this.filterApplyToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.filterApplyToolStripButton.Name = "filterApplyToolStripButton";
            this.filterApplyToolStripButton.Size = new System.Drawing.Size(42, 22);
            this.filterApplyToolStripButton.Text = "Appl&y";
            this.filterApplyToolStripButton.Click += new System.EventHandler(this.filterApplyToolStripButton_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            // 
            // filterClearHistoryToolStripButton
            // 
            this.filterClearHistoryToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.filterClearHistoryToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("filterClearHistoryToolStripButton.Image")));
            this.filterClearHistoryToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.filterClearHistoryToolStripButton.Name = "filterClearHistoryToolStripButton";
            this.filterClearHistoryToolStripButton.Size = new System.Drawing.Size(77, 22);
            this.filterClearHistoryToolStripButton.Text = "Clear &history";
            this.filterClearHistoryToolStripButton.Click += new System.EventHandler(this.filterClearHistoryToolStripButton_Click);
            // 
            // LogViewerForm
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 566);
            this.Controls.Add(this.toolStripContainer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Name = "LogViewerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "LogViewer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LogViewerForm_FormClosing);
            this.Load += new System.EventHandler(this.LogViewerForm_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.LogViewerForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.LogViewerForm_DragEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LogViewerForm_KeyDown);
            this.contextMenuStrip.ResumeLayout(false);
            this.toolStripContainer.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.PerformLayout();
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.logPanel.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.filterToolStrip.ResumeLayout(false);
            this.filterToolStrip.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
