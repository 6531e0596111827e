/*
 * A Windows Forms dialog that edits display settings for a terminal: wallpaper, background color,
 * wallpaper position, theme, terminal mode, taskbar and desktop-icon options, and the hot-key
 * choice. The public properties read and write control state directly, except Wallpaper and
 * BgColor, which are kept in fields and only shown when the Load event fills the wallpaper list
 * and sets the preview color. The wallpaper list is built from a wallpapers folder on the
 * configured host's share, and only when the remoting client reports it can recover. Picking a
 * mode radio button enables or disables the taskbar and icon options. Valid records whether the
 * dialog was closed with Ok.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Brimelio.Manager;
using Brimelio.Manager.Logger;
using Brimelio.Manager.Client;
using Brimelio.Manager.Settings;

namespace NxcDisplayPlugin
{
    public class DisplayForm : Form
    {
        /// <summary>
        /// Set to true only by the Ok button and to false by Cancel. Closing the window any other
        /// way leaves it at its last value.
        /// </summary>
        private bool _valid = false;
        /// <summary>
        /// Maps the label shown in cbTheme to the theme class name that the Theme property
        /// exchanges with callers.
        /// </summary>
        private Dictionary<string,string> _themeMap;
        /// <summary>
        /// Holds a list entry name: "None", "Default", or a jpg file name from the wallpapers
        /// folder.
        /// </summary>
        private string _selectedBg = "Default";        
        /// <summary>
        /// Red, green and blue as two-digit hex parts separated by slashes; "3a/6e/a5" gives RGB
        /// 58, 110, 165.
        /// </summary>
        private string _selectedColor = "3a/6e/a5";
        /// <summary>
        /// Set only when recovery is possible. While it is null, the preview skips file loading and
        /// import skips the copy.
        /// </summary>
        private DirectoryInfo _dir;
        
        #region Constructor
        public DisplayForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it fills cbTheme, which must already exist.
            BuildThemeMap(); 
        }
        #endregion

        #region Private Methods
        /** 
         * Reload the background wallpapers 
         */
        private void RefreshBgList()
        {
            RemotingClient client = RemotingClient.Instance;
            // The two fixed entries always come first, ahead of any file names.
            lbBg.Items.Clear();
            lbBg.Items.Add("None");
            lbBg.Items.Add("Default");
            // Without recovery the list holds only "None" and "Default", and _dir is not reset
            // here.
            if (client.Recovery_CanRecover())
            {             
                _dir = new DirectoryInfo(ShareSettings.GetIpUncPath(ConsoleSettings.Instance.Host)+"\\wallpapers\\");
                if (_dir.Exists)
                {
                    // Only .jpg files directly in the folder are listed, by file name without the
                    // path.
                    FileInfo[] files = _dir.GetFiles("*.jpg");    
                    foreach (FileInfo f in files)
                    {
                        lbBg.Items.Add(f.Name);
                    }  
                }
            }
            // If the stored name is in the list, this raises SelectedIndexChanged, which loads the
            // matching preview.
            lbBg.SelectedItem = _selectedBg;
            pbPreview.BackColor = GetSelectedColor();
        }

        /**
         * Build a map of the theme label and the corresponding theme classname
         */
        private void BuildThemeMap()
        {
            _themeMap = new Dictionary<string, string>();
            _themeMap["telveNia 9"] = "telveNia";
            _themeMap["telveNia Dark"] = "LookXP-BOS";
            _themeMap["XP Style Blue"] = "LookXP-WXPBlue";

            // Only the labels are shown. The Theme getter maps the chosen label back to its class
            // name.
            cbTheme.Items.Clear();
            foreach (KeyValuePair<string, string> kvp in _themeMap)
            {
                cbTheme.Items.Add(kvp.Key);
            }
        }

        /**
         * Convert the hexa color string to .net RGB color
         */
        private Color GetSelectedColor()
        {
            string[] rgb = _selectedColor.Split('/');
            int red, green, blue;
            // Any part count other than three falls back to white. A part that is not hex makes
            // Int32.Parse throw, and a part above ff makes Color.FromArgb throw.
            if (rgb.Length == 3)
            {
                red = Int32.Parse(rgb[0], System.Globalization.NumberStyles.HexNumber);
                green = Int32.Parse(rgb[1], System.Globalization.NumberStyles.HexNumber);
                blue = Int32.Parse(rgb[2], System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                red = 255;
                green = 255;
                blue = 255;
            }
            return Color.FromArgb(red, green, blue);
        }
        #endregion

        #region properties

        /// <summary>
        /// The setter only stores the name. The list selection follows it on the next
        /// RefreshBgList, run at Load.
        /// </summary>
        public string Wallpaper
        {
            get { return _selectedBg; }
            set { _selectedBg = value; }
        }

        /// <summary>
        /// The value must match one of the cbPosition items exactly, including the spelling
        /// "Strech". The getter returns null when nothing is selected.
        /// </summary>
        public string WpPosition
        {
            get{ return (string)cbPosition.SelectedItem; }
            set { cbPosition.SelectedItem = value; }
        }

        /// <summary>
        /// Uses the same slash-separated hex form as _selectedColor, for example "3A/6E/A5".
        /// </summary>
        public string BgColor
        {
            get { return _selectedColor; }
            set { _selectedColor = value; }
        }

        public string Theme
        {
            // Maps the shown label to the theme class name. With no theme selected it returns null,
            // because a null key cannot be looked up in the dictionary.
            get { return cbTheme.SelectedItem == null ? null : _themeMap[(string)cbTheme.SelectedItem]; }
            // Searches by class name and selects the matching label. A value with no match leaves
            // the current selection unchanged.
            set 
            {
                foreach (KeyValuePair<string, string> kvp in _themeMap)
                {
                    if (kvp.Value.Equals(value))
                    {
                        ConsoleLog.LogMessage("++" + kvp.Value + "=" + value);
                        cbTheme.SelectedItem = kvp.Key;
                    }
                }
            }
        }

        /// <summary>
        /// The returned strings don't follow the button names: rbWBT maps to "Kiosk" and rbKiosk to
        /// "Kiosk2". If no button is checked, the getter reports "Full".
        /// </summary>
        public string Mode
        {
            get 
            {
                if (rbFull.Checked) return "Full";
                if (rbWBT.Checked) return "Kiosk";
                if (rbKiosk.Checked) return "Kiosk2";
                if (rbTBT.Checked) return "TBT";
                if (rbXDM.Checked) return "XDM";
                return "Full";
            }
            // An unrecognised string checks nothing, and a null value throws on Equals. The
            // buttons share groupBox1, so checking one unchecks the others and raises their
            // CheckedChanged handlers.
            set 
            {
                if (value.Equals("Full")) rbFull.Checked=true;
                if (value.Equals("Kiosk")) rbWBT.Checked = true;
                if (value.Equals("Kiosk2")) rbKiosk.Checked = true;
                if (value.Equals("TBT")) rbTBT.Checked = true;
                if (value.Equals("XDM")) rbXDM.Checked = true;
            }
        }

        public bool AutoHide
        {
            get { return cbAutoHide.Checked; }
            set { cbAutoHide.Checked = value; }
        }

        public bool VirtualDesktop
        {
            get { return cbVirtualDesk.Checked; }
            set { cbVirtualDesk.Checked = value; }
        }

        public bool ShowClock
        {
            get { return cbShowClock.Checked; }
            set { cbShowClock.Checked = value; }
        }

        public bool AlwaysOnTop
        {
            get { return cbOnTop.Checked; }
            set { cbOnTop.Checked = value; }
        }

        public string TaskbarPosition
        {
            get { return (string)cbTBPos.SelectedItem; }
            set { cbTBPos.SelectedItem = value; }
        }

        public bool ControlPanelIcon
        {
            get { return cbICtrlPanel.Checked; }
            set { cbICtrlPanel.Checked = value; }
        }

        public bool ConnMgrIcon
        {
            get { return cbIConnMgr.Checked; }
            set { cbIConnMgr.Checked = value; }
        }

        public bool USBDevices
        {
            get { return cbIUSB.Checked; }
            set { cbIUSB.Checked = value; }
        }

        public bool ShowExplorer
        {
            get { return cbExplorer.Checked; }
            set { cbExplorer.Checked = value; }
        }

        public bool ShowUserPartition
        {
            get { return cbUserPart.Checked; }
            set { cbUserPart.Checked = value; }
        }

        public bool PermitWrite
        {
            get { return cbPermWrite.Checked; }
            set { cbPermWrite.Checked = value; }
        }

        /// <summary>
        /// An index into the five cbHotKeys entries, or -1 for none. The ComboBox throws if the
        /// setter gets a value outside -1 to 4.
        /// </summary>
        public int HotKeys
        {
            get { return cbHotKeys.SelectedIndex; }
            set { cbHotKeys.SelectedIndex = value; }
        }

        public bool Valid
        {
            get { return _valid; }
            set { _valid = value; }
        }

        #endregion

        #region UI Events Handlers

        private void lbBg_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selection becomes null when RefreshBgList clears the items, and there is nothing
            // to preview then.
            if (lbBg.SelectedItem == null)
            {
                return;
            }
            _selectedBg = (string)lbBg.SelectedItem;
            try
            {
                if (_selectedBg.Equals("Default"))
                {
                    // "Default" shows the InitialImage resource set in InitializeComponent, not a
                    // file.
                    pbPreview.Image = pbPreview.InitialImage;
                }
                else if (_selectedBg.Equals("None"))
                {
                    // Clearing the image lets the chosen background color fill the preview.
                    pbPreview.Image = null;
                    pbPreview.BackColor = GetSelectedColor();
                }
                else
                {   
                    if (_dir != null)
                    {
                        pbPreview.Image = Image.FromFile(_dir.FullName + "\\" + (string)lbBg.SelectedItem);
                    }
               }
            }
            catch(Exception ex)
            {
                // A failed load is only logged, and the preview keeps its previous image.
                ConsoleLog.LogException(ex);
            }
        }

        private void bOk_Click(object sender, EventArgs e)
        {
            // _valid is set before Close so the caller can check Valid once the dialog has closed.
            _valid = true;
            Close();
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            _valid = false;
            Close();
        }

        private void DisplayForm_Load(object sender, EventArgs e)
        {
            RefreshBgList();
        }

        private void bImport_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.RestoreDirectory = true;
            dialog.Filter = "Jpeg pictures (*.jpg)|*.jpg";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    FileInfo source = new FileInfo(dialog.FileName);
                    if (_dir != null)
                    {
                        // Copies into the share with overwrite on, so a file of the same name is
                        // replaced. Nothing is copied while _dir is null.
                        source.CopyTo(_dir.FullName + "\\" + source.Name, true);
                    }
                }
                catch (Exception ex)
                {
                    ConsoleLog.LogException(ex);
                }
                // Reloads the list whether or not the copy worked, then reselects _selectedBg.
                RefreshBgList();
            }
        }

        private void bColor_Click(object sender, EventArgs e)
        {
            ColorDialog dialog = new ColorDialog();
            dialog.SolidColorOnly = true;
            dialog.Color = GetSelectedColor();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Each byte becomes two uppercase hex digits; R=58, G=110, B=165 gives "3A/6E/A5".
                // GetSelectedColor parses either case.
                _selectedColor = dialog.Color.R.ToString("X2")+"/"+dialog.Color.G.ToString("X2")+"/"+dialog.Color.B.ToString("X2");
                pbPreview.BackColor = GetSelectedColor();
            }
            
        }
        
        /// <summary>
        /// "Full" enables all eleven taskbar and icon controls, and "Kiosk" leaves only USB devices
        /// and the Explorer popup enabled. "Kiosk2", "TBT" and "XDM" disable all eleven, and any
        /// other string changes nothing. Checked states are left as they are, so the properties
        /// still return them.
        /// </summary>
        private void LockDesktopOptions(string mode)
        {
            if (mode == "Full")
            {
                cbAutoHide.Enabled = true;
                cbShowClock.Enabled = true;
                cbVirtualDesk.Enabled = true;
                cbOnTop.Enabled = true;
                cbTBPos.Enabled = true;
                cbICtrlPanel.Enabled = true;
                cbIConnMgr.Enabled = true;
                cbIUSB.Enabled = true;
                cbExplorer.Enabled = true;
                cbUserPart.Enabled = true;
                cbPermWrite.Enabled = true;
            }
            else if (mode == "Kiosk")
            {
                cbAutoHide.Enabled = false;
                cbShowClock.Enabled = false;
                cbVirtualDesk.Enabled = false;
                cbOnTop.Enabled = false;
                cbTBPos.Enabled = false;
                cbICtrlPanel.Enabled = false;
                cbIConnMgr.Enabled = false;
                cbIUSB.Enabled = true;
                cbExplorer.Enabled = true;
                cbUserPart.Enabled = false;
                cbPermWrite.Enabled = false;
            }
            else if (mode == "Kiosk2")
            {
                cbAutoHide.Enabled = false;
                cbShowClock.Enabled = false;
                cbVirtualDesk.Enabled = false;
                cbOnTop.Enabled = false;
                cbTBPos.Enabled = false;
                cbICtrlPanel.Enabled = false;
                cbIConnMgr.Enabled = false;
                cbIUSB.Enabled = false;
                cbExplorer.Enabled = false;
                cbUserPart.Enabled = false;
                cbPermWrite.Enabled = false;
            }
            else if (mode == "TBT")
            {
                cbAutoHide.Enabled = false;
                cbShowClock.Enabled = false;
                cbVirtualDesk.Enabled = false;
                cbOnTop.Enabled = false;
                cbTBPos.Enabled = false;
                cbICtrlPanel.Enabled = false;
                cbIConnMgr.Enabled = false;
                cbIUSB.Enabled = false;
                cbExplorer.Enabled = false;
                cbUserPart.Enabled = false;
                cbPermWrite.Enabled = false;
            }
            else if (mode == "XDM")
            {
                cbAutoHide.Enabled = false;
                cbShowClock.Enabled = false;
                cbVirtualDesk.Enabled = false;
                cbOnTop.Enabled = false;
                cbTBPos.Enabled = false;
                cbICtrlPanel.Enabled = false;
                cbIConnMgr.Enabled = false;
                cbIUSB.Enabled = false;
                cbExplorer.Enabled = false;
                cbUserPart.Enabled = false;
                cbPermWrite.Enabled = false;
            }
        }

        /// <summary>
        /// CheckedChanged fires both when a button is checked and when it is unchecked. These
        /// handlers don't test Checked and always apply their own mode.
        /// </summary>
        private void rbFull_CheckedChanged(object sender, EventArgs e)
        {
            LockDesktopOptions("Full");
        }

        private void rbWBT_CheckedChanged(object sender, EventArgs e)
        {
            LockDesktopOptions("Kiosk");
        }

        private void rbKiosk_CheckedChanged(object sender, EventArgs e)
        {
            LockDesktopOptions("Kiosk2");
        }

        private void rbTBT_CheckedChanged(object sender, EventArgs e)
        {
            LockDesktopOptions("TBT");
        }

        private void rbXDM_CheckedChanged(object sender, EventArgs e)
        {
            LockDesktopOptions("XDM");
        }
        #endregion

        #region Forms Controls
        private System.ComponentModel.IContainer components;
        private TabControl tab;
        private TabPage tabLnF;
        private Label label1;
        private ListBox lbBg;
        private PictureBox pbPreview;
        private Button bOk;
        private Button bCancel;
        private Button bImport;
        private Button bColor;
        private Label label2;
        private ComboBox cbPosition;
        private ComboBox cbTheme;
        private Label label3;
        private TabPage tabDesktop;
        private RadioButton rbXDM;
        private RadioButton rbTBT;
        private RadioButton rbKiosk;
        private RadioButton rbWBT;
        private RadioButton rbFull;
        private PictureBox pictureBox1;
        private GroupBox gbTaskbar;
        private GroupBox groupBox1;
        private ComboBox cbHotKeys;
        private Label label4;
        private CheckBox cbOnTop;
        private CheckBox cbVirtualDesk;
        private CheckBox cbShowClock;
        private CheckBox cbAutoHide;
        private GroupBox gbDesktop;
        private CheckBox cbPermWrite;
        private CheckBox cbUserPart;
        private CheckBox cbExplorer;
        private CheckBox cbIUSB;
        private CheckBox cbIConnMgr;
        private CheckBox cbICtrlPanel;
        private Label label5;
        private ComboBox cbTBPos; 

        /// <summary>
        /// Builds and places the controls and wires their events. rbFull is checked before its
        /// handler is attached, so no mode is applied at construction, and every option starts
        /// enabled. The preview's InitialImage, the mode picture and the form icon come from the
        /// form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplayForm));
            this.tab = new System.Windows.Forms.TabControl();
            this.tabLnF = new System.Windows.Forms.TabPage();
            this.cbTheme = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbPosition = new System.Windows.Forms.ComboBox();
            this.bColor = new System.Windows.Forms.Button();
            this.bImport = new System.Windows.Forms.Button();
            this.pbPreview = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lbBg = new System.Windows.Forms.ListBox();
            this.tabDesktop = new System.Windows.Forms.TabPage();
            this.gbDesktop = new System.Windows.Forms.GroupBox();
            this.cbPermWrite = new System.Windows.Forms.CheckBox();
            this.cbUserPart = new System.Windows.Forms.CheckBox();
            this.cbExplorer = new System.Windows.Forms.CheckBox();
            this.cbIUSB = new System.Windows.Forms.CheckBox();
            this.cbIConnMgr = new System.Windows.Forms.CheckBox();
            this.cbICtrlPanel = new System.Windows.Forms.CheckBox();
            this.gbTaskbar = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cbTBPos = new System.Windows.Forms.ComboBox();
            this.cbOnTop = new System.Windows.Forms.CheckBox();
            this.cbVirtualDesk = new System.Windows.Forms.CheckBox();
            this.cbShowClock = new System.Windows.Forms.CheckBox();
            this.cbAutoHide = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbHotKeys = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.rbXDM = new System.Windows.Forms.RadioButton();
            this.rbFull = new System.Windows.Forms.RadioButton();
            this.rbTBT = new System.Windows.Forms.RadioButton();
            this.rbWBT = new System.Windows.Forms.RadioButton();
            this.rbKiosk = new System.Windows.Forms.RadioButton();
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.tab.SuspendLayout();
            this.tabLnF.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPreview)).BeginInit();
            this.tabDesktop.SuspendLayout();
            this.gbDesktop.SuspendLayout();
            this.gbTaskbar.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // tab
            // 
            this.tab.Controls.Add(this.tabLnF);
            this.tab.Controls.Add(this.tabDesktop);
            this.tab.Location = new System.Drawing.Point(12, 12);
            this.tab.Name = "tab";
            this.tab.SelectedIndex = 0;
            this.tab.Size = new System.Drawing.Size(512, 380);
            this.tab.TabIndex = 0;
            // 
            // tabLnF
            // 
            this.tabLnF.Controls.Add(this.cbTheme);
            this.tabLnF.Controls.Add(this.label3);
            this.tabLnF.Controls.Add(this.label2);
            this.tabLnF.Controls.Add(this.cbPosition);
            this.tabLnF.Controls.Add(this.bColor);
            this.tabLnF.Controls.Add(this.bImport);
            this.tabLnF.Controls.Add(this.pbPreview);
            this.tabLnF.Controls.Add(this.label1);
            this.tabLnF.Controls.Add(this.lbBg);
            this.tabLnF.Location = new System.Drawing.Point(4, 22);
            this.tabLnF.Name = "tabLnF";
            this.tabLnF.Padding = new System.Windows.Forms.Padding(3);
            this.tabLnF.Size = new System.Drawing.Size(504, 354);
            this.tabLnF.TabIndex = 0;
            this.tabLnF.Text = "Appearance";
            this.tabLnF.UseVisualStyleBackColor = true;
            // 
            // cbTheme
            // 
            this.cbTheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTheme.FormattingEnabled = true;
            this.cbTheme.Location = new System.Drawing.Point(338, 290);
            this.cbTheme.Name = "cbTheme";
            this.cbTheme.Size = new System.Drawing.Size(149, 21);
            this.cbTheme.TabIndex = 8;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(286, 293);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(46, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Theme :";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(282, 246);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Position :";
            // 
            // cbPosition
            // 
            this.cbPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPosition.FormattingEnabled = true;
            this.cbPosition.Items.AddRange(new object[] {
            "Center",
            "Tile",
            "Strech"});
            this.cbPosition.Location = new System.Drawing.Point(338, 243);
            this.cbPosition.Name = "cbPosition";
            this.cbPosition.Size = new System.Drawing.Size(95, 21);
            this.cbPosition.TabIndex = 5;
            // 
            // bColor
            // 
            this.bColor.Location = new System.Drawing.Point(141, 288);
            this.bColor.Name = "bColor";
            this.bColor.Size = new System.Drawing.Size(75, 23);
            this.bColor.TabIndex = 4;
            this.bColor.Text = "Color";
            this.bColor.UseVisualStyleBackColor = true;
            this.bColor.Click += new System.EventHandler(this.bColor_Click);
            // 
            // bImport
            // 
            this.bImport.Location = new System.Drawing.Point(18, 288);
            this.bImport.Name = "bImport";
            this.bImport.Size = new System.Drawing.Size(75, 23);
            this.bImport.TabIndex = 3;
            this.bImport.Text = "Import...";
            this.bImport.UseVisualStyleBackColor = true;
            this.bImport.Click += new System.EventHandler(this.bImport_Click);
            // 
            // pbPreview
            // 
            this.pbPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbPreview.InitialImage = ((System.Drawing.Image)(resources.GetObject("pbPreview.InitialImage")));
            this.pbPreview.Location = new System.Drawing.Point(231, 26);
            this.pbPreview.Name = "pbPreview";
            this.pbPreview.Size = new System.Drawing.Size(256, 192);
            this.pbPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbPreview.TabIndex = 2;
            this.pbPreview.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Background :";
            // 
            // lbBg
            // 
            this.lbBg.FormattingEnabled = true;
            this.lbBg.Location = new System.Drawing.Point(18, 45);
            this.lbBg.Name = "lbBg";
            this.lbBg.Size = new System.Drawing.Size(198, 225);
            this.lbBg.TabIndex = 0;
            this.lbBg.SelectedIndexChanged += new System.EventHandler(this.lbBg_SelectedIndexChanged);
            // 
            // tabDesktop
            // 
            this.tabDesktop.Controls.Add(this.gbDesktop);
            this.tabDesktop.Controls.Add(this.gbTaskbar);
            this.tabDesktop.Controls.Add(this.groupBox1);
            this.tabDesktop.Location = new System.Drawing.Point(4, 22);
            this.tabDesktop.Name = "tabDesktop";
            this.tabDesktop.Padding = new System.Windows.Forms.Padding(3);
            this.tabDesktop.Size = new System.Drawing.Size(504, 354);
            this.tabDesktop.TabIndex = 1;
            this.tabDesktop.Text = "Desktop";
            this.tabDesktop.UseVisualStyleBackColor = true;
            // 
            // gbDesktop
            // 
            this.gbDesktop.Controls.Add(this.cbPermWrite);
            this.gbDesktop.Controls.Add(this.cbUserPart);
            this.gbDesktop.Controls.Add(this.cbExplorer);
            this.gbDesktop.Controls.Add(this.cbIUSB);
            this.gbDesktop.Controls.Add(this.cbIConnMgr);
            this.gbDesktop.Controls.Add(this.cbICtrlPanel);
            this.gbDesktop.Location = new System.Drawing.Point(216, 159);
            this.gbDesktop.Name = "gbDesktop";
            this.gbDesktop.Size = new System.Drawing.Size(270, 177);
            this.gbDesktop.TabIndex = 9;
            this.gbDesktop.TabStop = false;
            this.gbDesktop.Text = "Desktop Icons";
            // 
            // cbPermWrite
            // 
            this.cbPermWrite.AutoSize = true;
            this.cbPermWrite.Location = new System.Drawing.Point(22, 148);
            this.cbPermWrite.Name = "cbPermWrite";
            this.cbPermWrite.Size = new System.Drawing.Size(95, 17);
            this.cbPermWrite.TabIndex = 5;
            this.cbPermWrite.Text = "Permit to Write";
            this.cbPermWrite.UseVisualStyleBackColor = true;
            // 
            // cbUserPart
            // 
            this.cbUserPart.AutoSize = true;
            this.cbUserPart.Location = new System.Drawing.Point(22, 124);
            this.cbUserPart.Name = "cbUserPart";
            this.cbUserPart.Size = new System.Drawing.Size(119, 17);
            this.cbUserPart.TabIndex = 4;
            this.cbUserPart.Text = "Show User Partition";
            this.cbUserPart.UseVisualStyleBackColor = true;
            // 
            // cbExplorer
            // 
            this.cbExplorer.AutoSize = true;
            this.cbExplorer.Location = new System.Drawing.Point(22, 100);
            this.cbExplorer.Name = "cbExplorer";
            this.cbExplorer.Size = new System.Drawing.Size(195, 17);
            this.cbExplorer.TabIndex = 3;
            this.cbExplorer.Text = "Popup Explorer on Hotplug Devices";
            this.cbExplorer.UseVisualStyleBackColor = true;
            // 
            // cbIUSB
            // 
            this.cbIUSB.AutoSize = true;
            this.cbIUSB.Location = new System.Drawing.Point(22, 76);
            this.cbIUSB.Name = "cbIUSB";
            this.cbIUSB.Size = new System.Drawing.Size(120, 17);
            this.cbIUSB.TabIndex = 2;
            this.cbIUSB.Text = "Show USB Devices";
            this.cbIUSB.UseVisualStyleBackColor = true;
            // 
            // cbIConnMgr
            // 
            this.cbIConnMgr.AutoSize = true;
            this.cbIConnMgr.Location = new System.Drawing.Point(22, 52);
            this.cbIConnMgr.Name = "cbIConnMgr";
            this.cbIConnMgr.Size = new System.Drawing.Size(125, 17);
            this.cbIConnMgr.TabIndex = 1;
            this.cbIConnMgr.Text = "Connection Manager";
            this.cbIConnMgr.UseVisualStyleBackColor = true;
            // 
            // cbICtrlPanel
            // 
            this.cbICtrlPanel.AutoSize = true;
            this.cbICtrlPanel.Location = new System.Drawing.Point(22, 28);
            this.cbICtrlPanel.Name = "cbICtrlPanel";
            this.cbICtrlPanel.Size = new System.Drawing.Size(89, 17);
            this.cbICtrlPanel.TabIndex = 0;
            this.cbICtrlPanel.Text = "Control Panel";
            this.cbICtrlPanel.UseVisualStyleBackColor = true;
            // 
            // gbTaskbar
            // 
            this.gbTaskbar.Controls.Add(this.label5);
            this.gbTaskbar.Controls.Add(this.cbTBPos);
            this.gbTaskbar.Controls.Add(this.cbOnTop);
            this.gbTaskbar.Controls.Add(this.cbVirtualDesk);
            this.gbTaskbar.Controls.Add(this.cbShowClock);
            this.gbTaskbar.Controls.Add(this.cbAutoHide);
            this.gbTaskbar.Location = new System.Drawing.Point(216, 17);
            this.gbTaskbar.Name = "gbTaskbar";
            this.gbTaskbar.Size = new System.Drawing.Size(270, 135);
            this.gbTaskbar.TabIndex = 8;
            this.gbTaskbar.TabStop = false;
            this.gbTaskbar.Text = "Taskbar";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(19, 89);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(50, 13);
            this.label5.TabIndex = 5;
            this.label5.Text = "Position :";
            // 
            // cbTBPos
            // 
            this.cbTBPos.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTBPos.FormattingEnabled = true;
            this.cbTBPos.Items.AddRange(new object[] {
            "Bottom",
            "Top"});
            this.cbTBPos.Location = new System.Drawing.Point(75, 86);
            this.cbTBPos.Name = "cbTBPos";
            this.cbTBPos.Size = new System.Drawing.Size(121, 21);
            this.cbTBPos.TabIndex = 4;
            // 
            // cbOnTop
            // 
            this.cbOnTop.AutoSize = true;
            this.cbOnTop.Location = new System.Drawing.Point(166, 28);
            this.cbOnTop.Name = "cbOnTop";
            this.cbOnTop.Size = new System.Drawing.Size(98, 17);
            this.cbOnTop.TabIndex = 3;
            this.cbOnTop.Text = "Always On Top";
            this.cbOnTop.UseVisualStyleBackColor = true;
            // 
            // cbVirtualDesk
            // 
            this.cbVirtualDesk.AutoSize = true;
            this.cbVirtualDesk.Location = new System.Drawing.Point(22, 51);
            this.cbVirtualDesk.Name = "cbVirtualDesk";
            this.cbVirtualDesk.Size = new System.Drawing.Size(133, 17);
            this.cbVirtualDesk.TabIndex = 2;
            this.cbVirtualDesk.Text = "Show Virtual Desktops";
            this.cbVirtualDesk.UseVisualStyleBackColor = true;
            // 
            // cbShowClock
            // 
            this.cbShowClock.AutoSize = true;
            this.cbShowClock.Location = new System.Drawing.Point(166, 51);
            this.cbShowClock.Name = "cbShowClock";
            this.cbShowClock.Size = new System.Drawing.Size(83, 17);
            this.cbShowClock.TabIndex = 1;
            this.cbShowClock.Text = "Show Clock";
            this.cbShowClock.UseVisualStyleBackColor = true;
            // 
            // cbAutoHide
            // 
            this.cbAutoHide.AutoSize = true;
            this.cbAutoHide.Location = new System.Drawing.Point(22, 28);
            this.cbAutoHide.Name = "cbAutoHide";
            this.cbAutoHide.Size = new System.Drawing.Size(73, 17);
            this.cbAutoHide.TabIndex = 0;
            this.cbAutoHide.Text = "Auto Hide";
            this.cbAutoHide.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbHotKeys);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.rbXDM);
            this.groupBox1.Controls.Add(this.rbFull);
            this.groupBox1.Controls.Add(this.rbTBT);
            this.groupBox1.Controls.Add(this.rbWBT);
            this.groupBox1.Controls.Add(this.rbKiosk);
            this.groupBox1.Location = new System.Drawing.Point(15, 17);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(195, 319);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Terminal modality";
            // 
            // cbHotKeys
            // 
            this.cbHotKeys.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbHotKeys.FormattingEnabled = true;
            this.cbHotKeys.Items.AddRange(new object[] {
            "WBT Mode",
            "Alt-Tab list",
            "Alt-Tab",
            "Ctrl-Tab",
            "Shift-PageUp"});
            this.cbHotKeys.Location = new System.Drawing.Point(73, 275);
            this.cbHotKeys.Name = "cbHotKeys";
            this.cbHotKeys.Size = new System.Drawing.Size(102, 21);
            this.cbHotKeys.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 278);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Hot Keys :";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(15, 28);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(70, 230);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // rbXDM
            // 
            this.rbXDM.AutoSize = true;
            this.rbXDM.Location = new System.Drawing.Point(92, 229);
            this.rbXDM.Name = "rbXDM";
            this.rbXDM.Size = new System.Drawing.Size(49, 17);
            this.rbXDM.TabIndex = 5;
            this.rbXDM.Text = "XDM";
            this.rbXDM.UseVisualStyleBackColor = true;
            this.rbXDM.CheckedChanged += new System.EventHandler(this.rbXDM_CheckedChanged);
            // 
            // rbFull
            // 
            this.rbFull.AutoSize = true;
            this.rbFull.Checked = true;
            this.rbFull.Location = new System.Drawing.Point(91, 66);
            this.rbFull.Name = "rbFull";
            this.rbFull.Size = new System.Drawing.Size(84, 17);
            this.rbFull.TabIndex = 1;
            this.rbFull.TabStop = true;
            this.rbFull.Text = "Full Desktop";
            this.rbFull.UseVisualStyleBackColor = true;
            this.rbFull.CheckedChanged += new System.EventHandler(this.rbFull_CheckedChanged);
            // 
            // rbTBT
            // 
            this.rbTBT.AutoSize = true;
            this.rbTBT.Location = new System.Drawing.Point(92, 187);
            this.rbTBT.Name = "rbTBT";
            this.rbTBT.Size = new System.Drawing.Size(76, 17);
            this.rbTBT.TabIndex = 4;
            this.rbTBT.Text = "TBT Mode";
            this.rbTBT.UseVisualStyleBackColor = true;
            this.rbTBT.CheckedChanged += new System.EventHandler(this.rbTBT_CheckedChanged);
            // 
            // rbWBT
            // 
            this.rbWBT.AutoSize = true;
            this.rbWBT.Location = new System.Drawing.Point(91, 104);
            this.rbWBT.Name = "rbWBT";
            this.rbWBT.Size = new System.Drawing.Size(80, 17);
            this.rbWBT.TabIndex = 2;
            this.rbWBT.Text = "WBT Mode";
            this.rbWBT.UseVisualStyleBackColor = true;
            this.rbWBT.CheckedChanged += new System.EventHandler(this.rbWBT_CheckedChanged);
            // 
            // rbKiosk
            // 
            this.rbKiosk.AutoSize = true;
            this.rbKiosk.Location = new System.Drawing.Point(91, 146);
            this.rbKiosk.Name = "rbKiosk";
            this.rbKiosk.Size = new System.Drawing.Size(81, 17);
            this.rbKiosk.TabIndex = 3;
            this.rbKiosk.Text = "Kiosk Mode";
            this.rbKiosk.UseVisualStyleBackColor = true;
            this.rbKiosk.CheckedChanged += new System.EventHandler(this.rbKiosk_CheckedChanged);
            // 
            // bOk
            // 
            this.bOk.Location = new System.Drawing.Point(368, 398);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 8;
            this.bOk.Text = "&Ok";
            this.bOk.UseVisualStyleBackColor = true;
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(449, 398);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 7;
            this.bCancel.Text = "&Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // DisplayForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(536, 433);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.tab);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DisplayForm";
            this.Text = "Display Properties";
            this.Load += new System.EventHandler(this.DisplayForm_Load);
            this.tab.ResumeLayout(false);
            this.tabLnF.ResumeLayout(false);
            this.tabLnF.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPreview)).EndInit();
            this.tabDesktop.ResumeLayout(false);
            this.gbDesktop.ResumeLayout(false);
            this.gbDesktop.PerformLayout();
            this.gbTaskbar.ResumeLayout(false);
            this.gbTaskbar.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            // components is disposed only when non-null. base.Dispose then disposes the form and
            // its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
