/*
 * Provides a dialog that edits a remote desktop connection's settings object across six tabbed
 * pages and keeps a most-recently-used list of computer names in the registry. On Load it opens a
 * key under the local machine hive, and PopulateFields then copies every setting into the
 * controls. Save runs ValidateFields and then CommitSettings, which copies the controls back into
 * the same settings object and rewrites the computer list. Several handlers keep controls in step
 * with each other: paired shortcut check boxes exclude each other, the resolution slider maps onto
 * a fixed resolution table whose last step means full screen, and the performance preset combo and
 * its seven check boxes update each other.
 */
namespace Brimelio.Manager.Console.Plugins.RdpCfgPlugin
{
    using Microsoft.Win32;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using Brimelio.Manager.Console.Plugins.RdpCfgPlugin.Properties;

    public class RdpCfgForm : Form
    {
        /// <summary>
        /// Registry key opened in RdpCfgForm_Load. It stays null if opening fails, and the registry
        /// reads and writes below then throw into their own catch blocks.
        /// </summary>
        private RegistryKey _rKey = null;
        private string _sessionName = "";
        /// <summary>
        /// Result of the last ValidateFields call, exposed through Valid; it is true until a
        /// validation fails.
        /// </summary>
        private bool _valid = true;
        private IContainer components;
        private ImageList colorStripImageList;
        private PictureBox bannerPictureBox;
        private TabControl rdpTabControl;
        private TabPage generalTabPage;
        private TabPage displayTabPage;
        private Button saveButton;
        private Button cancelButton;
        private Button helpButton;
        private GroupBox logonGroupBox;
        private PictureBox logonPictureBox;
        private Label label2;
        private Label label1;
        private TextBox usernameTextBox;
        private Label label3;
        private ComboBox computerComboBox;
        private ToolTip toolTip1;
        private GroupBox connectionGroupBox;
        private PictureBox connPictureBox;
        private Label label4;
        private FolderBrowserDialog folderBrowserDialog1;
        private TextBox connNameTextBox;
        private Label label5;
        private CheckBox allUsersStartCheckBox;
        private CheckBox allUsersDeskCheckBox;
        private GroupBox deskSizeGroupBox;
        private GroupBox colorsGroupBox;
        private CheckBox connBarCheckBox;
        private PictureBox deskPictureBox;
        private PictureBox colorsPictureBox;
        private TabPage localResourcesTabPage;
        private TabPage programsTabPage;
        private TabPage experieanceTabPage;
        private TabPage advancedTabPage;
        private Label label6;
        private TrackBar resolutionTrackBar;
        private Label label7;
        private Label label8;
        private Label resolutionLabel;
        private ComboBox colorsComboBox;
        private PictureBox colorStripPictureBox;
        private Label label9;
        private GroupBox soundGroupBox;
        private GroupBox keyboardGroupBox;
        private GroupBox resourcesGroupBox;
        private PictureBox soundPictureBox;
        private PictureBox keyboardPictureBox;
        private ComboBox soundComboBox;
        private ComboBox keyboardComboBox;
        private Label label10;
        private PictureBox devicesPictureBox;
        private Label label11;
        private CheckBox clipboardCheckBox;
        private CheckBox printersCheckBox;
        private CheckBox smartCardsCheckBox;
        private CheckBox plugPlayDevicesCheckBox;
        private CheckBox serialportsCheckBox;
        private CheckBox drivesCheckBox;
        private GroupBox startProgramGroupBox;
        private PictureBox programsPictureBox;
        private CheckBox startProgramCheckBox;
        private Label startupPathLabel;
        private TextBox programPathTextBox;
        private Label programPathLabel;
        private TextBox startupPathTextBox;
        private GroupBox performanceGroupBox;
        private CheckBox reconnectCheckBox;
        private PictureBox pictureBox1;
        private ComboBox performanceComboBox;
        private Label label14;
        private Label label15;
        private GroupBox authenticationGroupBox;
        private GroupBox fromAnywhereGroupBox;
        private PictureBox pictureBox3;
        private PictureBox pictureBox2;
        private ComboBox authenticationComboBox;
        private Label label17;
        private Label label16;
        private Button gatewaySettingsButton;
        private Label label18;
        private CheckBox bitmapCachingCheckBox;
        private CheckBox themesCheckBox;
        private CheckBox menuAnimsCheckBox;
        private CheckBox fullWindowDragCheckBox;
        private CheckBox desktopCompositionCheckBox;
        private CheckBox fontSmoothingCheckBox;
        private CheckBox wallpaperCheckBox;
        private GroupBox groupBox1;
        private CheckBox currentUserStartCheckBox;
        private CheckBox currentUserDeskCheckBox;
        /// <summary>
        /// Settings object edited in place. PopulateFields creates a fresh one when none was passed
        /// in, and GatewayForm receives this same instance.
        /// </summary>
        private RdpSettings _settings = null;
        /// <summary>
        /// Set by resolutionTrackBar_Scroll when the slider sits at its maximum. CommitSettings
        /// turns it into ScreenMode 2, otherwise 1.
        /// </summary>
        private bool _fullScreen = false;
        /// <summary>
        /// Resolution table indexed by slider position, so its 14 entries must stay in step with
        /// the slider's Maximum of 13.
        /// </summary>
        private ArrayList _resolutions = new ArrayList();

        /// <summary>
        /// The table is filled after InitializeComponent, in ascending order from 640x480 to
        /// 2048x1536; index 2, for example, is 1024x768.
        /// </summary>
        public RdpCfgForm()
        {
            this.InitializeComponent();
            this._resolutions.Add(new DisplayResolution(640, 480));
            this._resolutions.Add(new DisplayResolution(800, 600));
            this._resolutions.Add(new DisplayResolution(0x400, 0x300));
            this._resolutions.Add(new DisplayResolution(0x480, 0x360));
            this._resolutions.Add(new DisplayResolution(0x500, 720));
            this._resolutions.Add(new DisplayResolution(0x500, 0x400));
            this._resolutions.Add(new DisplayResolution(0x578, 0x41a));
            this._resolutions.Add(new DisplayResolution(0x5a0, 900));
            this._resolutions.Add(new DisplayResolution(0x640, 0x41a));
            this._resolutions.Add(new DisplayResolution(0x640, 0x4b0));
            this._resolutions.Add(new DisplayResolution(0x708, 0x5a0));
            this._resolutions.Add(new DisplayResolution(0x780, 0x4b0));
            this._resolutions.Add(new DisplayResolution(0x780, 0x5a0));
            this._resolutions.Add(new DisplayResolution(0x800, 0x600));
        }

        /// <summary>
        /// Chained to the parameterless constructor so the controls and the resolution table exist
        /// before the settings are stored.
        /// </summary>
        public RdpCfgForm(RdpSettings settings) : this()
        {
            this._settings = settings;
        }

        public string SessionName
        {
            get
            {
                return this._sessionName;
            }
            set
            {
                this._sessionName = value;
            }
        }

        public bool Valid
        {
            get
            {
                return this._valid;
            }
        }

        /// <summary>
        /// Copies every control back into _settings. It relies on ValidateFields having run first,
        /// so the typed computer name is already in the combo list.
        /// </summary>
        private void CommitSettings()
        {
            this._settings.FullAddress = this.computerComboBox.Text;
            try
            {
                // The first ten combo entries are written as string values named MRU_PREFIX plus
                // their index, so an entry that ValidateFields inserted at position 0 becomes the
                // first value. Any exception here is swallowed, and the remaining fields are still
                // committed.
                RegistryKey key = this._rKey.CreateSubKey(Resources.SERVERS_SUBKEY);
                for (int i = 0; i < 10; i++)
                {
                    key.SetValue(Resources.MRU_PREFIX + i, this.computerComboBox.Items[i], RegistryValueKind.String);
                }
            }
            catch
            {
            }
            this._settings.Username = this.usernameTextBox.Text;
            this._settings.ConnectionName = this.connNameTextBox.Text;
            this._settings.AllUserDesktopShortcut = this.allUsersDeskCheckBox.Checked ? 1 : 0;
            this._settings.AllUserStartMenuShortcut = this.allUsersStartCheckBox.Checked ? 1 : 0;
            this._settings.CurrentUserDesktopShortcut = this.currentUserDeskCheckBox.Checked ? 1 : 0;
            this._settings.CurrentUserStartMenuShortcut = this.currentUserStartCheckBox.Checked ? 1 : 0;
            if (this._fullScreen)
            {
                this._settings.ScreenMode = 2;
            }
            else
            {
                this._settings.ScreenMode = 1;
            }
            // Width and height come from the table entry under the slider even in full screen
            // mode; at position 13 that is 2048x1536, stored alongside ScreenMode 2.
            this._settings.DesktopWidth = ((DisplayResolution)this._resolutions[this.resolutionTrackBar.Value]).width;
            this._settings.DesktopHeight = ((DisplayResolution)this._resolutions[this.resolutionTrackBar.Value]).height;
            // The combo index becomes a bits-per-pixel value through ColorDepths; PopulateFields
            // goes the other way through ColorDepthIndex.
            this._settings.SessionBpp = this._settings.ColorDepths[this.colorsComboBox.SelectedIndex];
            this._settings.DisplayConnectionBar = this.connBarCheckBox.Checked ? 1 : 0;
            // Audio, keyboard and authentication settings are stored as raw combo indexes, so the
            // order of the items added in InitializeComponent is the stored encoding.
            this._settings.AudioMode = this.soundComboBox.SelectedIndex;
            this._settings.KeyboardHook = this.keyboardComboBox.SelectedIndex;
            this._settings.RedirectPrinters = this.printersCheckBox.Checked ? 1 : 0;
            this._settings.RedirectClibboard = this.clipboardCheckBox.Checked ? 1 : 0;
            this._settings.RedirectSmartcards = this.smartCardsCheckBox.Checked ? 1 : 0;
            this._settings.RedirectComPorts = this.serialportsCheckBox.Checked ? 1 : 0;
            this._settings.RedirectDrives = this.drivesCheckBox.Checked ? 1 : 0;
            // Drive and device redirection store "*" when enabled and an empty string otherwise.
            this._settings.DrivesToRedirect = this.drivesCheckBox.Checked ? "*" : "";
            this._settings.RedirectPosDevices = this.plugPlayDevicesCheckBox.Checked ? 1 : 0;
            this._settings.DevicesToRedirect = this.plugPlayDevicesCheckBox.Checked ? "*" : "";
            this._settings.RemoteApplicationMode = this.startProgramCheckBox.Checked ? 1 : 0;
            this._settings.AlternateShell = this.programPathTextBox.Text;
            this._settings.ShellWorkingDir = this.startupPathTextBox.Text;
            // The Disable settings are inverted: a checked box means the feature is allowed, so it
            // stores 0.
            this._settings.DisableWallpaper = this.wallpaperCheckBox.Checked ? 0 : 1;
            this._settings.AllowFontSmoothing = this.fontSmoothingCheckBox.Checked ? 1 : 0;
            this._settings.AllowDeskComposition = this.desktopCompositionCheckBox.Checked ? 1 : 0;
            this._settings.DisableFullWindowDrag = this.fullWindowDragCheckBox.Checked ? 0 : 1;
            this._settings.DisableMenuAnims = this.menuAnimsCheckBox.Checked ? 0 : 1;
            this._settings.DisableThemes = this.themesCheckBox.Checked ? 0 : 1;
            this._settings.BitmapCachePersist = this.bitmapCachingCheckBox.Checked ? 1 : 0;
            this._settings.AutoReconnect = this.reconnectCheckBox.Checked ? 1 : 0;
            this._settings.AuthLevel = this.authenticationComboBox.SelectedIndex;
        }

        /// <summary>
        /// The five strip images are keyed in the same order as the five color items, so the
        /// selected index picks the matching image.
        /// </summary>
        private void colorsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.colorStripPictureBox.Image = this.colorStripImageList.Images[this.colorsComboBox.SelectedIndex];
        }

        private void computerComboBox_Validated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Makes the two desktop-shortcut boxes mutually exclusive. Unchecking the other box raises
        /// this handler again, but that box is now unchecked, so nothing more happens and there is
        /// no loop.
        /// </summary>
        private void deskCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (((CheckBox)sender).Checked)
            {
                if (((CheckBox)sender).Name == "allUsersDeskCheckBox")
                {
                    this.currentUserDeskCheckBox.Checked = false;
                }
                else if (((CheckBox)sender).Name == "currentUserDeskCheckBox")
                {
                    this.allUsersDeskCheckBox.Checked = false;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gateway options are edited on the same settings object this dialog holds.
        /// </summary>
        private void gatewaySettingsButton_Click(object sender, EventArgs e)
        {
            GatewayForm form = new GatewayForm(this._settings);
            form.ShowDialog();
        }

        private void helpButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Builds the control tree and its layout. Besides layout, it wires one handler to both
        /// desktop boxes, another to both Start menu boxes, a single handler to all seven
        /// performance boxes, and Load and Shown on the form. The slider Maximum of 13 matches the
        /// resolution table. Cancel closes with DialogResult.Cancel without calling CommitSettings.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RdpCfgForm));
            this.colorStripImageList = new ImageList(this.components);
            this.bannerPictureBox = new PictureBox();
            this.rdpTabControl = new TabControl();
            this.generalTabPage = new TabPage();
            this.connectionGroupBox = new GroupBox();
            this.groupBox1 = new GroupBox();
            this.currentUserStartCheckBox = new CheckBox();
            this.allUsersDeskCheckBox = new CheckBox();
            this.currentUserDeskCheckBox = new CheckBox();
            this.allUsersStartCheckBox = new CheckBox();
            this.connNameTextBox = new TextBox();
            this.label5 = new Label();
            this.label4 = new Label();
            this.connPictureBox = new PictureBox();
            this.logonGroupBox = new GroupBox();
            this.usernameTextBox = new TextBox();
            this.label3 = new Label();
            this.computerComboBox = new ComboBox();
            this.label2 = new Label();
            this.label1 = new Label();
            this.logonPictureBox = new PictureBox();
            this.displayTabPage = new TabPage();
            this.connBarCheckBox = new CheckBox();
            this.colorsGroupBox = new GroupBox();
            this.label9 = new Label();
            this.colorStripPictureBox = new PictureBox();
            this.colorsComboBox = new ComboBox();
            this.colorsPictureBox = new PictureBox();
            this.deskSizeGroupBox = new GroupBox();
            this.resolutionLabel = new Label();
            this.label8 = new Label();
            this.label7 = new Label();
            this.resolutionTrackBar = new TrackBar();
            this.label6 = new Label();
            this.deskPictureBox = new PictureBox();
            this.localResourcesTabPage = new TabPage();
            this.resourcesGroupBox = new GroupBox();
            this.plugPlayDevicesCheckBox = new CheckBox();
            this.serialportsCheckBox = new CheckBox();
            this.drivesCheckBox = new CheckBox();
            this.smartCardsCheckBox = new CheckBox();
            this.clipboardCheckBox = new CheckBox();
            this.printersCheckBox = new CheckBox();
            this.label11 = new Label();
            this.devicesPictureBox = new PictureBox();
            this.keyboardGroupBox = new GroupBox();
            this.keyboardComboBox = new ComboBox();
            this.label10 = new Label();
            this.keyboardPictureBox = new PictureBox();
            this.soundGroupBox = new GroupBox();
            this.soundComboBox = new ComboBox();
            this.soundPictureBox = new PictureBox();
            this.programsTabPage = new TabPage();
            this.startProgramGroupBox = new GroupBox();
            this.startupPathTextBox = new TextBox();
            this.startupPathLabel = new Label();
            this.programPathTextBox = new TextBox();
            this.programPathLabel = new Label();
            this.startProgramCheckBox = new CheckBox();
            this.programsPictureBox = new PictureBox();
            this.experieanceTabPage = new TabPage();
            this.reconnectCheckBox = new CheckBox();
            this.performanceGroupBox = new GroupBox();
            this.bitmapCachingCheckBox = new CheckBox();
            this.themesCheckBox = new CheckBox();
            this.menuAnimsCheckBox = new CheckBox();
            this.fullWindowDragCheckBox = new CheckBox();
            this.desktopCompositionCheckBox = new CheckBox();
            this.fontSmoothingCheckBox = new CheckBox();
            this.wallpaperCheckBox = new CheckBox();
            this.label15 = new Label();
            this.performanceComboBox = new ComboBox();
            this.label14 = new Label();
            this.pictureBox1 = new PictureBox();
            this.advancedTabPage = new TabPage();
            this.fromAnywhereGroupBox = new GroupBox();
            this.gatewaySettingsButton = new Button();
            this.label18 = new Label();
            this.pictureBox3 = new PictureBox();
            this.authenticationGroupBox = new GroupBox();
            this.authenticationComboBox = new ComboBox();
            this.label17 = new Label();
            this.label16 = new Label();
            this.pictureBox2 = new PictureBox();
            this.saveButton = new Button();
            this.cancelButton = new Button();
            this.helpButton = new Button();
            this.toolTip1 = new ToolTip(this.components);
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            ((ISupportInitialize) this.bannerPictureBox).BeginInit();
            this.rdpTabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            this.connectionGroupBox.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize) this.connPictureBox).BeginInit();
            this.logonGroupBox.SuspendLayout();
            ((ISupportInitialize) this.logonPictureBox).BeginInit();
            this.displayTabPage.SuspendLayout();
            this.colorsGroupBox.SuspendLayout();
            ((ISupportInitialize) this.colorStripPictureBox).BeginInit();
            ((ISupportInitialize) this.colorsPictureBox).BeginInit();
            this.deskSizeGroupBox.SuspendLayout();
            ((ISupportInitialize) this.resolutionTrackBar).BeginInit();
            ((ISupportInitialize) this.deskPictureBox).BeginInit();
            this.localResourcesTabPage.SuspendLayout();
            this.resourcesGroupBox.SuspendLayout();
            ((ISupportInitialize) this.devicesPictureBox).BeginInit();
            this.keyboardGroupBox.SuspendLayout();
            ((ISupportInitialize) this.keyboardPictureBox).BeginInit();
            this.soundGroupBox.SuspendLayout();
            ((ISupportInitialize) this.soundPictureBox).BeginInit();
            this.programsTabPage.SuspendLayout();
            this.startProgramGroupBox.SuspendLayout();
            ((ISupportInitialize) this.programsPictureBox).BeginInit();
            this.experieanceTabPage.SuspendLayout();
            this.performanceGroupBox.SuspendLayout();
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            this.advancedTabPage.SuspendLayout();
            this.fromAnywhereGroupBox.SuspendLayout();
            ((ISupportInitialize) this.pictureBox3).BeginInit();
            this.authenticationGroupBox.SuspendLayout();
            ((ISupportInitialize) this.pictureBox2).BeginInit();
            base.SuspendLayout();
            this.colorStripImageList.ImageStream = (ImageListStreamer) resources.GetObject("colorStripImageList.ImageStream");
            this.colorStripImageList.TransparentColor = Color.Transparent;
            this.colorStripImageList.Images.SetKeyName(0, "colors256.bmp");
            this.colorStripImageList.Images.SetKeyName(1, "colors15bit.bmp");
            this.colorStripImageList.Images.SetKeyName(2, "colors16bit.bmp");
            this.colorStripImageList.Images.SetKeyName(3, "colors24bit.bmp");
            this.colorStripImageList.Images.SetKeyName(4, "colors32bit.bmp");
            this.bannerPictureBox.Image = Resources.rdp_banner;
            this.bannerPictureBox.Location = new Point(0, 0);
            this.bannerPictureBox.Name = "bannerPictureBox";
            this.bannerPictureBox.Size = new Size(0x195, 0x48);
            this.bannerPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            this.bannerPictureBox.TabIndex = 0;
            this.bannerPictureBox.TabStop = false;
            this.rdpTabControl.Controls.Add(this.generalTabPage);
            this.rdpTabControl.Controls.Add(this.displayTabPage);
            this.rdpTabControl.Controls.Add(this.localResourcesTabPage);
            this.rdpTabControl.Controls.Add(this.programsTabPage);
            this.rdpTabControl.Controls.Add(this.experieanceTabPage);
            this.rdpTabControl.Controls.Add(this.advancedTabPage);
            this.rdpTabControl.Location = new Point(6, 0x50);
            this.rdpTabControl.Name = "rdpTabControl";
            this.rdpTabControl.SelectedIndex = 0;
            this.rdpTabControl.Size = new Size(0x188, 0x142);
            this.rdpTabControl.TabIndex = 1;
            this.generalTabPage.BackColor = SystemColors.ControlLightLight;
            this.generalTabPage.Controls.Add(this.connectionGroupBox);
            this.generalTabPage.Controls.Add(this.logonGroupBox);
            this.generalTabPage.Location = new Point(4, 0x16);
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.Padding = new Padding(3);
            this.generalTabPage.Size = new Size(0x180, 0x128);
            this.generalTabPage.TabIndex = 0;
            this.generalTabPage.Text = "General";
            this.connectionGroupBox.Controls.Add(this.groupBox1);
            this.connectionGroupBox.Controls.Add(this.connNameTextBox);
            this.connectionGroupBox.Controls.Add(this.label5);
            this.connectionGroupBox.Controls.Add(this.label4);
            this.connectionGroupBox.Controls.Add(this.connPictureBox);
            this.connectionGroupBox.Location = new Point(5, 120);
            this.connectionGroupBox.Name = "connectionGroupBox";
            this.connectionGroupBox.Size = new Size(0x177, 170);
            this.connectionGroupBox.TabIndex = 1;
            this.connectionGroupBox.TabStop = false;
            this.connectionGroupBox.Text = "Connection settings";
            this.groupBox1.Controls.Add(this.currentUserStartCheckBox);
            this.groupBox1.Controls.Add(this.allUsersDeskCheckBox);
            this.groupBox1.Controls.Add(this.currentUserDeskCheckBox);
            this.groupBox1.Controls.Add(this.allUsersStartCheckBox);
            this.groupBox1.Location = new Point(0x10, 0x56);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(0x156, 0x4a);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Create shortcut(s)";
            this.currentUserStartCheckBox.AutoSize = true;
            this.currentUserStartCheckBox.Location = new Point(0xad, 0x2a);
            this.currentUserStartCheckBox.Name = "currentUserStartCheckBox";
            this.currentUserStartCheckBox.Size = new Size(0xa4, 0x11);
            this.currentUserStartCheckBox.TabIndex = 7;
            this.currentUserStartCheckBox.Text = "On Current User's Start Menu";
            this.toolTip1.SetToolTip(this.currentUserStartCheckBox, "Create a shortcut to the connection on the Start menu for all users.");
            this.currentUserStartCheckBox.UseVisualStyleBackColor = true;
            this.currentUserStartCheckBox.CheckedChanged += new EventHandler(this.startCheckBox_CheckedChanged);
            this.allUsersDeskCheckBox.AutoSize = true;
            this.allUsersDeskCheckBox.Location = new Point(15, 0x13);
            this.allUsersDeskCheckBox.Name = "allUsersDeskCheckBox";
            this.allUsersDeskCheckBox.Size = new Size(0x7f, 0x11);
            this.allUsersDeskCheckBox.TabIndex = 4;
            this.allUsersDeskCheckBox.Text = "On All Users Desktop";
            this.toolTip1.SetToolTip(this.allUsersDeskCheckBox, "Create a shortcut to the connection on the desktop for all users.");
            this.allUsersDeskCheckBox.UseVisualStyleBackColor = true;
            this.allUsersDeskCheckBox.CheckedChanged += new EventHandler(this.deskCheckBox_CheckedChanged);
            this.currentUserDeskCheckBox.AutoSize = true;
            this.currentUserDeskCheckBox.Location = new Point(15, 0x2a);
            this.currentUserDeskCheckBox.Name = "currentUserDeskCheckBox";
            this.currentUserDeskCheckBox.Size = new Size(152, 0x11);
            this.currentUserDeskCheckBox.TabIndex = 6;
            this.currentUserDeskCheckBox.Text = "On Current User's Desktop";
            this.currentUserDeskCheckBox.UseVisualStyleBackColor = true;
            this.currentUserDeskCheckBox.CheckedChanged += new EventHandler(this.deskCheckBox_CheckedChanged);
            this.allUsersStartCheckBox.AutoSize = true;
            this.allUsersStartCheckBox.Location = new Point(0xad, 0x13);
            this.allUsersStartCheckBox.Name = "allUsersStartCheckBox";
            this.allUsersStartCheckBox.Size = new Size(0x8b, 0x11);
            this.allUsersStartCheckBox.TabIndex = 5;
            this.allUsersStartCheckBox.Text = "On All Users Start Menu";
            this.toolTip1.SetToolTip(this.allUsersStartCheckBox, "Create a shortcut to the connection on the Start menu for all users.");
            this.allUsersStartCheckBox.UseVisualStyleBackColor = true;
            this.allUsersStartCheckBox.CheckedChanged += new EventHandler(this.startCheckBox_CheckedChanged);
            this.connNameTextBox.Location = new Point(0x80, 0x37);
            this.connNameTextBox.Name = "connNameTextBox";
            this.connNameTextBox.Size = new Size(0xdb, 20);
            this.connNameTextBox.TabIndex = 3;
            this.toolTip1.SetToolTip(this.connNameTextBox, "Specify the name to save the connection as.");
            this.label5.AutoSize = true;
            this.label5.Location = new Point(0x40, 0x3a);
            this.label5.Name = "label5";
            this.label5.Size = new Size(0x26, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Name:";
            this.label4.AutoSize = true;
            this.label4.Location = new Point(0x40, 20);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x112, 0x1a);
            this.label4.TabIndex = 1;
            this.label4.Text = "Specify the name for the current connection settings and\r\nselect where to create shortcuts for the connection.";
            this.connPictureBox.Image = Resources.conn_settings;
            this.connPictureBox.Location = new Point(0x12, 20);
            this.connPictureBox.Name = "connPictureBox";
            this.connPictureBox.Size = new Size(0x20, 0x20);
            this.connPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            this.connPictureBox.TabIndex = 0;
            this.connPictureBox.TabStop = false;
            this.logonGroupBox.Controls.Add(this.usernameTextBox);
            this.logonGroupBox.Controls.Add(this.label3);
            this.logonGroupBox.Controls.Add(this.computerComboBox);
            this.logonGroupBox.Controls.Add(this.label2);
            this.logonGroupBox.Controls.Add(this.label1);
            this.logonGroupBox.Controls.Add(this.logonPictureBox);
            this.logonGroupBox.Location = new Point(5, 6);
            this.logonGroupBox.Name = "logonGroupBox";
            this.logonGroupBox.Size = new Size(0x177, 0x6c);
            this.logonGroupBox.TabIndex = 0;
            this.logonGroupBox.TabStop = false;
            this.logonGroupBox.Text = "Logon settings";
            this.usernameTextBox.Location = new Point(0x80, 0x4b);
            this.usernameTextBox.Name = "usernameTextBox";
            this.usernameTextBox.Size = new Size(0xdb, 20);
            this.usernameTextBox.TabIndex = 5;
            this.toolTip1.SetToolTip(this.usernameTextBox, "Specify the default user name to use for this connection. Make certain\r\nto include the domain or computer name.  i.e. domain\\user");
            this.label3.AutoSize = true;
            this.label3.Location = new Point(0x40, 0x4e);
            this.label3.Name = "label3";
            this.label3.Size = new Size(61, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "User name:";
            this.computerComboBox.AutoCompleteSource = AutoCompleteSource.RecentlyUsedList;
            this.computerComboBox.FormattingEnabled = true;
            this.computerComboBox.Location = new Point(0x80, 0x2a);
            this.computerComboBox.Name = "computerComboBox";
            this.computerComboBox.Size = new Size(0xdb, 0x15);
            this.computerComboBox.TabIndex = 3;
            this.toolTip1.SetToolTip(this.computerComboBox, "Enter the name or IP address of the remote computer.");
            this.computerComboBox.Validated += new EventHandler(this.computerComboBox_Validated);
            this.label2.AutoSize = true;
            this.label2.Location = new Point(0x40, 0x2d);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x37, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "&Computer:";
            this.label1.AutoSize = true;
            this.label1.Location = new Point(0x40, 20);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x103, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Enter the name or IP address of the remote computer.";
            this.logonPictureBox.Image = Resources.logon;
            this.logonPictureBox.Location = new Point(0x12, 20);
            this.logonPictureBox.Name = "logonPictureBox";
            this.logonPictureBox.Size = new Size(0x20, 0x20);
            this.logonPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            this.logonPictureBox.TabIndex = 0;
            this.logonPictureBox.TabStop = false;
            this.displayTabPage.BackColor = SystemColors.ControlLightLight;
            this.displayTabPage.Controls.Add(this.connBarCheckBox);
            this.displayTabPage.Controls.Add(this.colorsGroupBox);
            this.displayTabPage.Controls.Add(this.deskSizeGroupBox);
            this.displayTabPage.Location = new Point(4, 0x16);
            this.displayTabPage.Name = "displayTabPage";
            this.displayTabPage.Padding = new Padding(3);
            this.displayTabPage.Size = new Size(0x180, 0x128);
            this.displayTabPage.TabIndex = 1;
            this.displayTabPage.Text = "Display";
            this.connBarCheckBox.AutoSize = true;
            this.connBarCheckBox.Location = new Point(6, 250);
            this.connBarCheckBox.Name = "connBarCheckBox";
            this.connBarCheckBox.Size = new Size(0x110, 0x11);
            this.connBarCheckBox.TabIndex = 2;
            this.connBarCheckBox.Text = "&Display the connection bar when in full screen mode";
            this.connBarCheckBox.UseVisualStyleBackColor = true;
            this.colorsGroupBox.Controls.Add(this.label9);
            this.colorsGroupBox.Controls.Add(this.colorStripPictureBox);
            this.colorsGroupBox.Controls.Add(this.colorsComboBox);
            this.colorsGroupBox.Controls.Add(this.colorsPictureBox);
            this.colorsGroupBox.Location = new Point(5, 0x7f);
            this.colorsGroupBox.Name = "colorsGroupBox";
            this.colorsGroupBox.Size = new Size(0x177, 0x75);
            this.colorsGroupBox.TabIndex = 1;
            this.colorsGroupBox.TabStop = false;
            this.colorsGroupBox.Text = "&Colors";
            this.label9.AutoSize = true;
            this.label9.Location = new Point(0x40, 0x48);
            this.label9.Name = "label9";
            this.label9.Size = new Size(280, 0x1a);
            this.label9.TabIndex = 4;
            this.label9.Text = "Note: Settings on the remote computer might override this \r\nsetting.";
            this.colorStripPictureBox.BorderStyle = BorderStyle.Fixed3D;
            this.colorStripPictureBox.Image = Resources.colors256;
            this.colorStripPictureBox.Location = new Point(0x43, 0x2f);
            this.colorStripPictureBox.Name = "colorStripPictureBox";
            this.colorStripPictureBox.Size = new Size(170, 0x13);
            this.colorStripPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            this.colorStripPictureBox.TabIndex = 3;
            this.colorStripPictureBox.TabStop = false;
            this.colorsComboBox.FormattingEnabled = true;
            ComboBox.ObjectCollection items = this.colorsComboBox.Items;
            object[] objArray1 = new object[5];
            objArray1[0] = "256 Colors";
            objArray1[1] = "High Color (15 bit)";
            objArray1[2] = "High Color (16 bit)";
            objArray1[3] = "True Color (24 bit)";
            objArray1[4] = "Highest Quality (32 bit)";
            items.AddRange(objArray1);
            this.colorsComboBox.Location = new Point(0x43, 20);
            this.colorsComboBox.Name = "colorsComboBox";
            this.colorsComboBox.Size = new Size(170, 0x15);
            this.colorsComboBox.TabIndex = 2;
            this.colorsComboBox.Text = "256 Colors";
            this.colorsComboBox.SelectedIndexChanged += new EventHandler(this.colorsComboBox_SelectedIndexChanged);
            this.colorsPictureBox.Image = Resources.colors;
            this.colorsPictureBox.Location = new Point(0x12, 20);
            this.colorsPictureBox.Name = "colorsPictureBox";
            this.colorsPictureBox.Size = new Size(0x20, 0x20);
            this.colorsPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            this.colorsPictureBox.TabIndex = 1;
            this.colorsPictureBox.TabStop = false;
            this.deskSizeGroupBox.Controls.Add(this.resolutionLabel);
            this.deskSizeGroupBox.Controls.Add(this.label8);
            this.deskSizeGroupBox.Controls.Add(this.label7);
            this.deskSizeGroupBox.Controls.Add(this.resolutionTrackBar);
            this.deskSizeGroupBox.Controls.Add(this.label6);
            this.deskSizeGroupBox.Controls.Add(this.deskPictureBox);
            this.deskSizeGroupBox.Location = new Point(5, 6);
            this.deskSizeGroupBox.Name = "deskSizeGroupBox";
            this.deskSizeGroupBox.Size = new Size(0x177, 0x73);
            this.deskSizeGroupBox.TabIndex = 0;
            this.deskSizeGroupBox.TabStop = false;
            this.deskSizeGroupBox.Text = "&Remote desktop size";
            this.resolutionLabel.Location = new Point(0x6d, 0x59);
            this.resolutionLabel.Name = "resolutionLabel";
            this.resolutionLabel.Size = new Size(0x9d, 13);
            this.resolutionLabel.TabIndex = 5;
            this.resolutionLabel.Text = "640 by 480 pixels";
            this.resolutionLabel.TextAlign = ContentAlignment.TopCenter;
            this.label8.AutoSize = true;
            this.label8.Location = new Point(0x110, 0x3a);
            this.label8.Name = "label8";
            this.label8.Size = new Size(0x1f, 13);
            this.label8.TabIndex = 4;
            this.label8.Text = "More";
            this.label7.AutoSize = true;
            this.label7.Location = new Point(0x4a, 0x3a);
            this.label7.Name = "label7";
            this.label7.Size = new Size(0x1d, 13);
            this.label7.TabIndex = 3;
            this.label7.Text = "Less";
            this.resolutionTrackBar.BackColor = SystemColors.ControlLightLight;
            this.resolutionTrackBar.Location = new Point(0x6d, 0x35);
            this.resolutionTrackBar.Maximum = 13;
            this.resolutionTrackBar.Name = "resolutionTrackBar";
            this.resolutionTrackBar.Size = new Size(0x9d, 0x2d);
            this.resolutionTrackBar.TabIndex = 2;
            this.resolutionTrackBar.Scroll += new EventHandler(this.resolutionTrackBar_Scroll);
            this.label6.AutoSize = true;
            this.label6.Location = new Point(0x40, 20);
            this.label6.Name = "label6";
            this.label6.Size = new Size(0x12a, 0x1a);
            this.label6.TabIndex = 1;
            this.label6.Text = "Choose the size of your remote desktop. Drag the slider all the\r\nway to the right to go fullscreen.";
            this.deskPictureBox.Image = Resources.desktop;
            this.deskPictureBox.Location = new Point(0x12, 20);
            this.deskPictureBox.Name = "deskPictureBox";
            this.deskPictureBox.Size = new Size(0x20, 0x20);
            this.deskPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            this.deskPictureBox.TabIndex = 0;
            this.deskPictureBox.TabStop = false;
            this.localResourcesTabPage.BackColor = SystemColors.ControlLightLight;
            this.localResourcesTabPage.Controls.Add(this.resourcesGroupBox);
            this.localResourcesTabPage.Controls.Add(this.keyboardGroupBox);
            this.localResourcesTabPage.Controls.Add(this.soundGroupBox);
            this.localResourcesTabPage.Location = new Point(4, 0x16);
            this.localResourcesTabPage.Name = "localResourcesTabPage";
            this.localResourcesTabPage.Padding = new Padding(3);
            this.localResourcesTabPage.Size = new Size(0x180, 0x128);
            this.localResourcesTabPage.TabIndex = 2;
            this.localResourcesTabPage.Text = "Local Resources";
            this.resourcesGroupBox.Controls.Add(this.plugPlayDevicesCheckBox);
            this.resourcesGroupBox.Controls.Add(this.serialportsCheckBox);
            this.resourcesGroupBox.Controls.Add(this.drivesCheckBox);
            this.resourcesGroupBox.Controls.Add(this.smartCardsCheckBox);
            this.resourcesGroupBox.Controls.Add(this.clipboardCheckBox);
            this.resourcesGroupBox.Controls.Add(this.printersCheckBox);
            this.resourcesGroupBox.Controls.Add(this.label11);
            this.resourcesGroupBox.Controls.Add(this.devicesPictureBox);
            this.resourcesGroupBox.Location = new Point(5, 0x9f);
            this.resourcesGroupBox.Name = "resourcesGroupBox";
            this.resourcesGroupBox.Size = new Size(0x177, 0x80);
            this.resourcesGroupBox.TabIndex = 2;
            this.resourcesGroupBox.TabStop = false;
            this.resourcesGroupBox.Text = "Local devices and resources";
            this.plugPlayDevicesCheckBox.AutoSize = true;
            this.plugPlayDevicesCheckBox.Location = new Point(0x43, 0x65);
            this.plugPlayDevicesCheckBox.Name = "plugPlayDevicesCheckBox";
            this.plugPlayDevicesCheckBox.Size = new Size(0xb7, 0x11);
            this.plugPlayDevicesCheckBox.TabIndex = 7;
            this.plugPlayDevicesCheckBox.Text = "Supported &Plug and Play devices";
            this.plugPlayDevicesCheckBox.UseVisualStyleBackColor = true;
            this.serialportsCheckBox.AutoSize = true;
            this.serialportsCheckBox.Location = new Point(0x9d, 0x4e);
            this.serialportsCheckBox.Name = "serialportsCheckBox";
            this.serialportsCheckBox.Size = new Size(78, 0x11);
            this.serialportsCheckBox.TabIndex = 6;
            this.serialportsCheckBox.Text = "Serial po&rts";
            this.serialportsCheckBox.UseVisualStyleBackColor = true;
            this.drivesCheckBox.AutoSize = true;
            this.drivesCheckBox.Location = new Point(0x43, 0x4e);
            this.drivesCheckBox.Name = "drivesCheckBox";
            this.drivesCheckBox.Size = new Size(0x38, 0x11);
            this.drivesCheckBox.TabIndex = 5;
            this.drivesCheckBox.Text = "&Drives";
            this.drivesCheckBox.UseVisualStyleBackColor = true;
            this.smartCardsCheckBox.AutoSize = true;
            this.smartCardsCheckBox.Location = new Point(0xf7, 0x36);
            this.smartCardsCheckBox.Name = "smartCardsCheckBox";
            this.smartCardsCheckBox.Size = new Size(0x52, 0x11);
            this.smartCardsCheckBox.TabIndex = 4;
            this.smartCardsCheckBox.Text = "S&mart cards";
            this.smartCardsCheckBox.UseVisualStyleBackColor = true;
            this.clipboardCheckBox.AutoSize = true;
            this.clipboardCheckBox.Location = new Point(0x9d, 0x36);
            this.clipboardCheckBox.Name = "clipboardCheckBox";
            this.clipboardCheckBox.Size = new Size(70, 0x11);
            this.clipboardCheckBox.TabIndex = 3;
            this.clipboardCheckBox.Text = "C&lipboard";
            this.clipboardCheckBox.UseVisualStyleBackColor = true;
            this.printersCheckBox.AutoSize = true;
            this.printersCheckBox.Location = new Point(0x43, 0x36);
            this.printersCheckBox.Name = "printersCheckBox";
            this.printersCheckBox.Size = new Size(0x3d, 0x11);
            this.printersCheckBox.TabIndex = 2;
            this.printersCheckBox.Text = "Prin&ters";
            this.printersCheckBox.UseVisualStyleBackColor = true;
            this.label11.AutoSize = true;
            this.label11.Location = new Point(0x40, 0x10);
            this.label11.Name = "label11";
            this.label11.Size = new Size(280, 0x1a);
            this.label11.TabIndex = 1;
            this.label11.Text = "Select the devices and resources you want to use in your \r\nremote session:";
            this.devicesPictureBox.Image = Resources.devices;
            this.devicesPictureBox.Location = new Point(0x12, 20);
            this.devicesPictureBox.Name = "devicesPictureBox";
            this.devicesPictureBox.Size = new Size(0x20, 0x20);
            this.devicesPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            this.devicesPictureBox.TabIndex = 0;
            this.devicesPictureBox.TabStop = false;
            this.keyboardGroupBox.Controls.Add(this.keyboardComboBox);
            this.keyboardGroupBox.Controls.Add(this.label10);
            this.keyboardGroupBox.Controls.Add(this.keyboardPictureBox);
            this.keyboardGroupBox.Location = new Point(5, 0x48);
            this.keyboardGroupBox.Name = "keyboardGroupBox";
            this.keyboardGroupBox.Size = new Size(0x177, 0x51);
            this.keyboardGroupBox.TabIndex = 1;
            this.keyboardGroupBox.TabStop = false;
            this.keyboardGroupBox.Text = "&Keyboard";
            this.keyboardComboBox.FormattingEnabled = true;
            ComboBox.ObjectCollection collection2 = this.keyboardComboBox.Items;
            object[] objArray2 = new object[3];
            objArray2[0] = "On the local computer";
            objArray2[1] = "On the remote computer";
            objArray2[2] = "In full screen mode only";
            collection2.AddRange(objArray2);
            this.keyboardComboBox.Location = new Point(0x43, 0x33);
            this.keyboardComboBox.Name = "keyboardComboBox";
            this.keyboardComboBox.Size = new Size(0xf6, 0x15);
            this.keyboardComboBox.TabIndex = 2;
            this.label10.AutoSize = true;
            this.label10.Location = new Point(0x40, 0x10);
            this.label10.Name = "label10";
            this.label10.Size = new Size(0xa5, 0x1a);
            this.label10.TabIndex = 1;
            this.label10.Text = "Apply Windows key combinations\r\n(for example ALT+TAB)";
            this.keyboardPictureBox.Image = Resources.keyboard;
            this.keyboardPictureBox.Location = new Point(0x12, 20);
            this.keyboardPictureBox.Name = "keyboardPictureBox";
            this.keyboardPictureBox.Size = new Size(0x20, 0x20);
            this.keyboardPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            this.keyboardPictureBox.TabIndex = 0;
            this.keyboardPictureBox.TabStop = false;
            this.soundGroupBox.Controls.Add(this.soundComboBox);
            this.soundGroupBox.Controls.Add(this.soundPictureBox);
            this.soundGroupBox.Location = new Point(5, 6);
            this.soundGroupBox.Name = "soundGroupBox";
            this.soundGroupBox.Size = new Size(0x177, 60);
            this.soundGroupBox.TabIndex = 0;
            this.soundGroupBox.TabStop = false;
            this.soundGroupBox.Text = "Remote com&puter sound";
            this.soundComboBox.FormattingEnabled = true;
            ComboBox.ObjectCollection collection3 = this.soundComboBox.Items;
            object[] objArray3 = new object[3];
            objArray3[0] = "Bring to local computer";
            objArray3[1] = "Do not play";
            objArray3[2] = "Leave at remote computer";
            collection3.AddRange(objArray3);
            this.soundComboBox.Location = new Point(0x43, 0x16);
            this.soundComboBox.Name = "soundComboBox";
            this.soundComboBox.Size = new Size(0xf6, 0x15);
            this.soundComboBox.TabIndex = 1;
            this.soundPictureBox.Image = Resources.sound;
            this.soundPictureBox.Location = new Point(0x12, 20);
            this.soundPictureBox.Name = "soundPictureBox";
            this.soundPictureBox.Size = new Size(0x20, 0x20);
            this.soundPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            this.soundPictureBox.TabIndex = 0;
            this.soundPictureBox.TabStop = false;
            this.programsTabPage.BackColor = SystemColors.ControlLightLight;
            this.programsTabPage.Controls.Add(this.startProgramGroupBox);
            this.programsTabPage.Location = new Point(4, 0x16);
            this.programsTabPage.Name = "programsTabPage";
            this.programsTabPage.Padding = new Padding(3);
            this.programsTabPage.Size = new Size(0x180, 0x128);
            this.programsTabPage.TabIndex = 3;
            this.programsTabPage.Text = "Programs";
            this.startProgramGroupBox.Controls.Add(this.startupPathTextBox);
            this.startProgramGroupBox.Controls.Add(this.startupPathLabel);
            this.startProgramGroupBox.Controls.Add(this.programPathTextBox);
            this.startProgramGroupBox.Controls.Add(this.programPathLabel);
            this.startProgramGroupBox.Controls.Add(this.startProgramCheckBox);
            this.startProgramGroupBox.Controls.Add(this.programsPictureBox);
            this.startProgramGroupBox.Location = new Point(5, 6);
            this.startProgramGroupBox.Name = "startProgramGroupBox";
            this.startProgramGroupBox.Size = new Size(0x177, 0x97);
            this.startProgramGroupBox.TabIndex = 0;
            this.startProgramGroupBox.TabStop = false;
            this.startProgramGroupBox.Text = "Start a program";
            this.startupPathTextBox.Enabled = false;
            this.startupPathTextBox.Location = new Point(0x43, 0x6e);
            this.startupPathTextBox.Name = "startupPathTextBox";
            this.startupPathTextBox.Size = new Size(280, 20);
            this.startupPathTextBox.TabIndex = 5;
            this.startupPathLabel.AutoSize = true;
            this.startupPathLabel.Enabled = false;
            this.startupPathLabel.Location = new Point(0x40, 0x5e);
            this.startupPathLabel.Name = "startupPathLabel";
            this.startupPathLabel.Size = new Size(0x86, 13);
            this.startupPathLabel.TabIndex = 4;
            this.startupPathLabel.Text = "S&tart in the following folder:";
            this.programPathTextBox.Enabled = false;
            this.programPathTextBox.Location = new Point(0x43, 0x3e);
            this.programPathTextBox.Name = "programPathTextBox";
            this.programPathTextBox.Size = new Size(280, 20);
            this.programPathTextBox.TabIndex = 3;
            this.programPathLabel.AutoSize = true;
            this.programPathLabel.Enabled = false;
            this.programPathLabel.Location = new Point(0x40, 0x2e);
            this.programPathLabel.Name = "programPathLabel";
            this.programPathLabel.Size = new Size(0x8b, 13);
            this.programPathLabel.TabIndex = 2;
            this.programPathLabel.Text = "&Program path and file name:";
            this.startProgramCheckBox.AutoSize = true;
            this.startProgramCheckBox.Location = new Point(0x43, 20);
            this.startProgramCheckBox.Name = "startProgramCheckBox";
            this.startProgramCheckBox.Size = new Size(0xde, 0x11);
            this.startProgramCheckBox.TabIndex = 1;
            this.startProgramCheckBox.Text = "St&art the following program on connection";
            this.startProgramCheckBox.UseVisualStyleBackColor = true;
            this.startProgramCheckBox.CheckedChanged += new EventHandler(this.startProgramCheckBox_CheckedChanged);
            this.programsPictureBox.Image = Resources.programs;
            this.programsPictureBox.Location = new Point(0x12, 20);
            this.programsPictureBox.Name = "programsPictureBox";
            this.programsPictureBox.Size = new Size(0x20, 0x20);
            this.programsPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            this.programsPictureBox.TabIndex = 0;
            this.programsPictureBox.TabStop = false;
            this.experieanceTabPage.BackColor = SystemColors.ControlLightLight;
            this.experieanceTabPage.Controls.Add(this.reconnectCheckBox);
            this.experieanceTabPage.Controls.Add(this.performanceGroupBox);
            this.experieanceTabPage.Location = new Point(4, 0x16);
            this.experieanceTabPage.Name = "experieanceTabPage";
            this.experieanceTabPage.Padding = new Padding(3);
            this.experieanceTabPage.Size = new Size(0x180, 0x128);
            this.experieanceTabPage.TabIndex = 4;
            this.experieanceTabPage.Text = "Experience";
            this.reconnectCheckBox.AutoSize = true;
            this.reconnectCheckBox.Location = new Point(5, 0x108);
            this.reconnectCheckBox.Name = "reconnectCheckBox";
            this.reconnectCheckBox.Size = new Size(0xc3, 0x11);
            this.reconnectCheckBox.TabIndex = 1;
            this.reconnectCheckBox.Text = "R&econnect if connection is dropped";
            this.reconnectCheckBox.UseVisualStyleBackColor = true;
            this.performanceGroupBox.Controls.Add(this.bitmapCachingCheckBox);
            this.performanceGroupBox.Controls.Add(this.themesCheckBox);
            this.performanceGroupBox.Controls.Add(this.menuAnimsCheckBox);
            this.performanceGroupBox.Controls.Add(this.fullWindowDragCheckBox);
            this.performanceGroupBox.Controls.Add(this.desktopCompositionCheckBox);
            this.performanceGroupBox.Controls.Add(this.fontSmoothingCheckBox);
            this.performanceGroupBox.Controls.Add(this.wallpaperCheckBox);
            this.performanceGroupBox.Controls.Add(this.label15);
            this.performanceGroupBox.Controls.Add(this.performanceComboBox);
            this.performanceGroupBox.Controls.Add(this.label14);
            this.performanceGroupBox.Controls.Add(this.pictureBox1);
            this.performanceGroupBox.Location = new Point(5, 6);
            this.performanceGroupBox.Name = "performanceGroupBox";
            this.performanceGroupBox.Size = new Size(0x177, 0xfc);
            this.performanceGroupBox.TabIndex = 0;
            this.performanceGroupBox.TabStop = false;
            this.performanceGroupBox.Text = "&Performance";
            this.bitmapCachingCheckBox.AutoSize = true;
            this.bitmapCachingCheckBox.Location = new Point(0x43, 0xde);
            this.bitmapCachingCheckBox.Name = "bitmapCachingCheckBox";
            this.bitmapCachingCheckBox.Size = new Size(0x63, 0x11);
            this.bitmapCachingCheckBox.TabIndex = 10;
            this.bitmapCachingCheckBox.Text = "Bitm&ap caching";
            this.bitmapCachingCheckBox.UseVisualStyleBackColor = true;
            this.bitmapCachingCheckBox.CheckedChanged += new EventHandler(this.performanceCheckBox_CheckedChanged);
            this.themesCheckBox.AutoSize = true;
            this.themesCheckBox.Location = new Point(0x43, 0xc7);
            this.themesCheckBox.Name = "themesCheckBox";
            this.themesCheckBox.Size = new Size(0x40, 0x11);
            this.themesCheckBox.TabIndex = 9;
            this.themesCheckBox.Text = "&Themes";
            this.themesCheckBox.UseVisualStyleBackColor = true;
            this.themesCheckBox.CheckedChanged += new EventHandler(this.performanceCheckBox_CheckedChanged);
            this.menuAnimsCheckBox.AutoSize = true;
            this.menuAnimsCheckBox.Location = new Point(0x43, 0xb1);
            this.menuAnimsCheckBox.Name = "menuAnimsCheckBox";
            this.menuAnimsCheckBox.Size = new Size(0xa1, 0x11);
            this.menuAnimsCheckBox.TabIndex = 8;
            this.menuAnimsCheckBox.Text = "&Menu and window animation";
            this.menuAnimsCheckBox.UseVisualStyleBackColor = true;
            this.menuAnimsCheckBox.CheckedChanged += new EventHandler(this.performanceCheckBox_CheckedChanged);
            this.fullWindowDragCheckBox.AutoSize = true;
            this.fullWindowDragCheckBox.Location = new Point(0x43, 0x9b);
            this.fullWindowDragCheckBox.Name = "fullWindowDragCheckBox";
            this.fullWindowDragCheckBox.Size = new Size(0xdb, 0x11);
            this.fullWindowDragCheckBox.TabIndex = 7;
            this.fullWindowDragCheckBox.Text = "&Show contents of window while dragging";
            this.fullWindowDragCheckBox.UseVisualStyleBackColor = true;
            this.fullWindowDragCheckBox.CheckedChanged += new EventHandler(this.performanceCheckBox_CheckedChanged);
            this.desktopCompositionCheckBox.AutoSize = true;
            this.desktopCompositionCheckBox.Location = new Point(0x43, 0x85);
            this.desktopCompositionCheckBox.Name = "desktopCompositionCheckBox";
            this.desktopCompositionCheckBox.Size = new Size(0x7d, 0x11);
            this.desktopCompositionCheckBox.TabIndex = 6;
            this.desktopCompositionCheckBox.Text = "&Desktop composition";
            this.desktopCompositionCheckBox.UseVisualStyleBackColor = true;
            this.desktopCompositionCheckBox.CheckedChanged += new EventHandler(this.performanceCheckBox_CheckedChanged);
            this.fontSmoothingCheckBox.AutoSize = true;
            this.fontSmoothingCheckBox.Location = new Point(0x43, 0x6f);
            this.fontSmoothingCheckBox.Name = "fontSmoothingCheckBox";
            this.fontSmoothingCheckBox.Size = new Size(0x62, 0x11);
            this.fontSmoothingCheckBox.TabIndex = 5;
            this.fontSmoothingCheckBox.Text = "&Font smoothing";
            this.fontSmoothingCheckBox.UseVisualStyleBackColor = true;
            this.fontSmoothingCheckBox.CheckedChanged += new EventHandler(this.performanceCheckBox_CheckedChanged);
            this.wallpaperCheckBox.AutoSize = true;
            this.wallpaperCheckBox.Location = new Point(0x43, 0x59);
            this.wallpaperCheckBox.Name = "wallpaperCheckBox";
            this.wallpaperCheckBox.Size = new Size(0x7e, 0x11);
            this.wallpaperCheckBox.TabIndex = 4;
            this.wallpaperCheckBox.Text = "Desktop &background";
            this.wallpaperCheckBox.UseVisualStyleBackColor = true;
            this.wallpaperCheckBox.CheckedChanged += new EventHandler(this.performanceCheckBox_CheckedChanged);
            this.label15.AutoSize = true;
            this.label15.Location = new Point(0x40, 70);
            this.label15.Name = "label15";
            this.label15.Size = new Size(0x61, 13);
            this.label15.TabIndex = 3;
            this.label15.Text = "Allow the following:";
            this.performanceComboBox.FormattingEnabled = true;
            ComboBox.ObjectCollection collection4 = this.performanceComboBox.Items;
            object[] objArray4 = new object[5];
            objArray4[0] = "Modem (28.8 Kbps)";
            objArray4[1] = "Modem (56 Kbps)";
            objArray4[2] = "Broadband (128 Kbps - 1.5 Mbps)";
            objArray4[3] = "LAN (10 Mbps or higher)";
            objArray4[4] = "Custom";
            collection4.AddRange(objArray4);
            this.performanceComboBox.Location = new Point(0x43, 40);
            this.performanceComboBox.Name = "performanceComboBox";
            this.performanceComboBox.Size = new Size(0xed, 0x15);
            this.performanceComboBox.TabIndex = 2;
            this.performanceComboBox.SelectedIndexChanged += new EventHandler(this.performanceComboBox_SelectedIndexChanged);
            this.label14.AutoSize = true;
            this.label14.Location = new Point(0x40, 20);
            this.label14.Name = "label14";
            this.label14.Size = new Size(0x10b, 13);
            this.label14.TabIndex = 1;
            this.label14.Text = "Choose the connection speed to optimize performance.";
            this.pictureBox1.Image = Resources.performance;
            this.pictureBox1.Location = new Point(0x12, 20);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(0x20, 0x20);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.advancedTabPage.BackColor = SystemColors.ControlLightLight;
            this.advancedTabPage.Controls.Add(this.fromAnywhereGroupBox);
            this.advancedTabPage.Controls.Add(this.authenticationGroupBox);
            this.advancedTabPage.Location = new Point(4, 0x16);
            this.advancedTabPage.Name = "advancedTabPage";
            this.advancedTabPage.Padding = new Padding(3);
            this.advancedTabPage.Size = new Size(0x180, 0x128);
            this.advancedTabPage.TabIndex = 5;
            this.advancedTabPage.Text = "Advanced";
            this.fromAnywhereGroupBox.Controls.Add(this.gatewaySettingsButton);
            this.fromAnywhereGroupBox.Controls.Add(this.label18);
            this.fromAnywhereGroupBox.Controls.Add(this.pictureBox3);
            this.fromAnywhereGroupBox.Location = new Point(5, 0xbd);
            this.fromAnywhereGroupBox.Name = "fromAnywhereGroupBox";
            this.fromAnywhereGroupBox.Size = new Size(0x177, 0x58);
            this.fromAnywhereGroupBox.TabIndex = 1;
            this.fromAnywhereGroupBox.TabStop = false;
            this.fromAnywhereGroupBox.Text = "Connect from anywhere";
            this.gatewaySettingsButton.Location = new Point(0x43, 0x34);
            this.gatewaySettingsButton.Name = "gatewaySettingsButton";
            this.gatewaySettingsButton.Size = new Size(0x62, 0x17);
            this.gatewaySettingsButton.TabIndex = 2;
            this.gatewaySettingsButton.Text = "S&ettings...";
            this.gatewaySettingsButton.UseVisualStyleBackColor = true;
            this.gatewaySettingsButton.Click += new EventHandler(this.gatewaySettingsButton_Click);
            this.label18.AutoSize = true;
            this.label18.Location = new Point(0x40, 20);
            this.label18.Name = "label18";
            this.label18.Size = new Size(0x12d, 0x1a);
            this.label18.TabIndex = 1;
            this.label18.Text = "Configure settings to connect through TS Gateway when I am \r\nworking remotely.";
            this.pictureBox3.Image = Resources.rdp;
            this.pictureBox3.Location = new Point(0x12, 20);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new Size(0x20, 0x20);
            this.pictureBox3.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox3.TabIndex = 0;
            this.pictureBox3.TabStop = false;
            this.authenticationGroupBox.Controls.Add(this.authenticationComboBox);
            this.authenticationGroupBox.Controls.Add(this.label17);
            this.authenticationGroupBox.Controls.Add(this.label16);
            this.authenticationGroupBox.Controls.Add(this.pictureBox2);
            this.authenticationGroupBox.Location = new Point(5, 6);
            this.authenticationGroupBox.Name = "authenticationGroupBox";
            this.authenticationGroupBox.Size = new Size(0x177, 0xb1);
            this.authenticationGroupBox.TabIndex = 0;
            this.authenticationGroupBox.TabStop = false;
            this.authenticationGroupBox.Text = "Server authentication";
            this.authenticationComboBox.FormattingEnabled = true;
            ComboBox.ObjectCollection collection5 = this.authenticationComboBox.Items;
            object[] objArray5 = new object[3];
            objArray5[0] = "Connnect and don't warn user";
            objArray5[1] = "Warn user";
            objArray5[2] = "Do not connect";
            collection5.AddRange(objArray5);
            this.authenticationComboBox.Location = new Point(0x43, 0x75);
            this.authenticationComboBox.Name = "authenticationComboBox";
            this.authenticationComboBox.Size = new Size(0x121, 0x15);
            this.authenticationComboBox.TabIndex = 3;
            this.label17.AutoSize = true;
            this.label17.Location = new Point(0x40, 0x57);
            this.label17.Name = "label17";
            this.label17.Size = new Size(0x107, 0x1a);
            this.label17.TabIndex = 2;
            this.label17.Text = "If the actual verification does not meet minimum policy \r\nrequirements:";
            this.label16.AutoSize = true;
            this.label16.Location = new Point(0x40, 20);
            this.label16.Name = "label16";
            this.label16.Size = new Size(0x124, 0x34);
            this.label16.TabIndex = 1;
            this.label16.Text = "Server authentication verifies that you are connecting to the \r\nintended remote computer. The strength of the verification \r\nrequired to connect is determined by your system security \r\npolicy.";
            this.pictureBox2.Image = Resources.authentication;
            this.pictureBox2.Location = new Point(0x12, 20);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new Size(0x20, 0x20);
            this.pictureBox2.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 0;
            this.pictureBox2.TabStop = false;
            this.saveButton.Location = new Point(0xa1, 408);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new Size(0x4b, 0x17);
            this.saveButton.TabIndex = 2;
            this.saveButton.Text = "&Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new EventHandler(this.saveButton_Click);
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(0xf2, 408);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(0x4b, 0x17);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.helpButton.Location = new Point(0x143, 408);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new Size(0x4b, 0x17);
            this.helpButton.TabIndex = 5;
            this.helpButton.Text = "&Help";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += new EventHandler(this.helpButton_Click);
            base.AcceptButton = this.saveButton;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.cancelButton;
            base.ClientSize = new Size(0x195, 0x1b7);
            base.Controls.Add(this.helpButton);
            base.Controls.Add(this.cancelButton);
            base.Controls.Add(this.saveButton);
            base.Controls.Add(this.rdpTabControl);
            base.Controls.Add(this.bannerPictureBox);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.Name = "RdpCfgForm";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Remote Desktop Connection Configuration";
            base.Load += new EventHandler(this.RdpCfgForm_Load);
            base.Shown += new EventHandler(this.RdpCfgForm_Shown);
            ((ISupportInitialize) this.bannerPictureBox).EndInit();
            this.rdpTabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.connectionGroupBox.ResumeLayout(false);
            this.connectionGroupBox.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((ISupportInitialize) this.connPictureBox).EndInit();
            this.logonGroupBox.ResumeLayout(false);
            this.logonGroupBox.PerformLayout();
            ((ISupportInitialize) this.logonPictureBox).EndInit();
            this.displayTabPage.ResumeLayout(false);
            this.displayTabPage.PerformLayout();
            this.colorsGroupBox.ResumeLayout(false);
            this.colorsGroupBox.PerformLayout();
            ((ISupportInitialize) this.colorStripPictureBox).EndInit();
            ((ISupportInitialize) this.colorsPictureBox).EndInit();
            this.deskSizeGroupBox.ResumeLayout(false);
            this.deskSizeGroupBox.PerformLayout();
            ((ISupportInitialize) this.resolutionTrackBar).EndInit();
            ((ISupportInitialize) this.deskPictureBox).EndInit();
            this.localResourcesTabPage.ResumeLayout(false);
            this.resourcesGroupBox.ResumeLayout(false);
            this.resourcesGroupBox.PerformLayout();
            ((ISupportInitialize) this.devicesPictureBox).EndInit();
            this.keyboardGroupBox.ResumeLayout(false);
            this.keyboardGroupBox.PerformLayout();
            ((ISupportInitialize) this.keyboardPictureBox).EndInit();
            this.soundGroupBox.ResumeLayout(false);
            this.soundGroupBox.PerformLayout();
            ((ISupportInitialize) this.soundPictureBox).EndInit();
            this.programsTabPage.ResumeLayout(false);
            this.startProgramGroupBox.ResumeLayout(false);
            this.startProgramGroupBox.PerformLayout();
            ((ISupportInitialize) this.programsPictureBox).EndInit();
            this.experieanceTabPage.ResumeLayout(false);
            this.experieanceTabPage.PerformLayout();
            this.performanceGroupBox.ResumeLayout(false);
            this.performanceGroupBox.PerformLayout();
            ((ISupportInitialize) this.pictureBox1).EndInit();
            this.advancedTabPage.ResumeLayout(false);
            this.fromAnywhereGroupBox.ResumeLayout(false);
            this.fromAnywhereGroupBox.PerformLayout();
            ((ISupportInitialize) this.pictureBox3).EndInit();
            this.authenticationGroupBox.ResumeLayout(false);
            this.authenticationGroupBox.PerformLayout();
            ((ISupportInitialize) this.pictureBox2).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Maps the seven check box states to a preset, testing 28 Kbps, 56 Kbps, 128 Kbps and 10
        /// Mbps in turn and falling back to Custom (index 4). Setting SelectedIndex raises
        /// performanceComboBox_SelectedIndexChanged, which runs that preset's setter; the boxes
        /// already match that preset, so the setter changes nothing and the recursion stops there.
        /// </summary>
        private void performanceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.Is28Kbps)
            {
                this.performanceComboBox.SelectedIndex = 0;
            }
            else if (this.Is56Kbps)
            {
                this.performanceComboBox.SelectedIndex = 1;
            }
            else if (this.Is128Kbps)
            {
                this.performanceComboBox.SelectedIndex = 2;
            }
            else if (this.Is10Mbps)
            {
                this.performanceComboBox.SelectedIndex = 3;
            }
            else
            {
                this.performanceComboBox.SelectedIndex = 4;
            }
        }

        /// <summary>
        /// Applies the chosen preset through its Is setter. Each check box change calls back into
        /// performanceCheckBox_CheckedChanged, and partway through, the boxes usually read as
        /// Custom, whose index 4 has no case here. The last change settles the combo on the chosen
        /// preset: going from all boxes on to 28 Kbps shows Custom until the last box turns off,
        /// then index 0.
        /// </summary>
        private void performanceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (this.performanceComboBox.SelectedIndex)
            {
                case 0:
                    this.Is28Kbps = true;
                    return;

                case 1:
                    this.Is56Kbps = true;
                    return;

                case 2:
                    this.Is128Kbps = true;
                    return;

                case 3:
                    this.Is10Mbps = true;
                    return;
            }
        }

        /// <summary>
        /// Fills every control from _settings and is called once from RdpCfgForm_Load, after the
        /// registry key has been opened.
        /// </summary>
        private void PopulateFields()
        {
            RegistryKey key = null;
            string serverName = "";
            string[] valueNames = null;
            if (this._settings == null)
            {
                this._settings = new RdpSettings();
            }
            try
            {
                // Rebuilds the computer list from every non-empty value under the servers subkey.
                // If _rKey is null or a value is not a string, the exception is swallowed and the
                // list keeps whatever was added so far.
                key = this._rKey.CreateSubKey(Resources.SERVERS_SUBKEY);
                this.computerComboBox.Items.Clear();
                if (key.ValueCount > 0)
                {
                    valueNames = key.GetValueNames();
                    foreach (string valueName in valueNames)
                    {
                        if (!string.IsNullOrEmpty(serverName = (string) key.GetValue(valueName)))
                        {
                            this.computerComboBox.Items.Add(serverName);
                        }
                    }
                }
            }
            catch
            {
            }
            // The saved address is shown, and appended to the list when missing, so it is offered
            // even if the registry held no entry for it.
            this.computerComboBox.Text = this._settings.FullAddress;
            if (!string.IsNullOrEmpty(this._settings.FullAddress) && !this.computerComboBox.Items.Contains(this._settings.FullAddress))
            {
                this.computerComboBox.Items.Add(this._settings.FullAddress);
            }
            // Autocomplete is switched to the list items only after the list has been filled.
            this.computerComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            this.computerComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.usernameTextBox.Text = this._settings.Username;
            this.connNameTextBox.Text = this._settings.ConnectionName;
            // These assignments fire the exclusion handlers. If both desktop settings are 1,
            // checking the current-user box after the all-users box leaves only the current-user
            // box checked.
            this.allUsersDeskCheckBox.Checked = this._settings.AllUserDesktopShortcut == 1;
            this.allUsersStartCheckBox.Checked = this._settings.AllUserStartMenuShortcut == 1;
            this.currentUserDeskCheckBox.Checked = this._settings.CurrentUserDesktopShortcut == 1;
            this.currentUserStartCheckBox.Checked = this._settings.CurrentUserStartMenuShortcut == 1;
            // Looks the stored size up in the table. When IndexOf finds no entry it returns -1,
            // and Math.Max lifts that to the slider Minimum of 0, which is 640x480.
            this.resolutionTrackBar.Value = Math.Max(this.resolutionTrackBar.Minimum, this._resolutions.IndexOf(new DisplayResolution(this._settings.DesktopWidth, this._settings.DesktopHeight)));
            // Setting Value from code does not raise Scroll, so the handler is called directly to
            // refresh the label and _fullScreen.
            this.resolutionTrackBar_Scroll(null, null);
            // ColorDepthIndex turns the stored bits per pixel into a combo index, which also swaps
            // the strip image through colorsComboBox_SelectedIndexChanged.
            this.colorsComboBox.SelectedIndex = this._settings.ColorDepthIndex[this._settings.SessionBpp];
            this.connBarCheckBox.Checked = this._settings.DisplayConnectionBar == 1;
            this.soundComboBox.SelectedIndex = this._settings.AudioMode;
            this.keyboardComboBox.SelectedIndex = this._settings.KeyboardHook;
            this.printersCheckBox.Checked = this._settings.RedirectPrinters == 1;
            this.clipboardCheckBox.Checked = this._settings.RedirectClibboard == 1;
            this.smartCardsCheckBox.Checked = this._settings.RedirectSmartcards == 1;
            this.drivesCheckBox.Checked = this._settings.RedirectDrives == 1;
            this.serialportsCheckBox.Checked = this._settings.RedirectComPorts == 1;
            this.plugPlayDevicesCheckBox.Checked = this._settings.RedirectPosDevices == 1;
            this.startProgramCheckBox.Checked = this._settings.RemoteApplicationMode == 1;
            this.programPathTextBox.Text = this._settings.AlternateShell;
            this.startupPathTextBox.Text = this._settings.ShellWorkingDir;
            // Disable values are read inverted, mirroring CommitSettings: any value other than 1
            // leaves the box checked.
            this.wallpaperCheckBox.Checked = this._settings.DisableWallpaper != 1;
            this.fontSmoothingCheckBox.Checked = this._settings.AllowFontSmoothing == 1;
            this.desktopCompositionCheckBox.Checked = this._settings.AllowDeskComposition == 1;
            this.fullWindowDragCheckBox.Checked = this._settings.DisableFullWindowDrag != 1;
            this.menuAnimsCheckBox.Checked = this._settings.DisableMenuAnims != 1;
            this.themesCheckBox.Checked = this._settings.DisableThemes != 1;
            this.bitmapCachingCheckBox.Checked = this._settings.BitmapCachePersist == 1;
            // Called directly because the combo must show a preset even when no performance box
            // changed state. With all seven boxes off, for example, no event fires, and this call
            // resolves to Custom.
            this.performanceCheckBox_CheckedChanged(null, null);
            this.reconnectCheckBox.Checked = this._settings.AutoReconnect == 1;
            this.authenticationComboBox.SelectedIndex = this._settings.AuthLevel;
        }

        /// <summary>
        /// At the slider's maximum the label reads Full Screen and no size is shown. Otherwise the
        /// label shows the table entry; position 1, for example, gives "800 by 600 pixels".
        /// </summary>
        private void resolutionTrackBar_Scroll(object sender, EventArgs e)
        {
            if (this.resolutionTrackBar.Value == this.resolutionTrackBar.Maximum)
            {
                this._fullScreen = true;
                this.resolutionLabel.Text = "Full Screen";
            }
            else
            {
                this._fullScreen = false;
                DisplayResolution resolution = (DisplayResolution) this._resolutions[this.resolutionTrackBar.Value];
                this.resolutionLabel.Text = resolution.width.ToString() + " by " + resolution.height.ToString() + " pixels";
            }
        }

        /// <summary>
        /// Creates or opens the key under the local machine hive. A failure is reported, but
        /// PopulateFields still runs, so the form opens with the settings values and an empty
        /// computer list.
        /// </summary>
        private void RdpCfgForm_Load(object sender, EventArgs e)
        {
            try
            {
                this._rKey = Registry.LocalMachine.CreateSubKey(Resources.REG_MAIN_KEY_PATH);
            }
            catch (Exception exception)
            {
                MessageBox.Show("Exception occurred loading registry data. (" + exception.Message + ")", "RDP Configuration Plugin Error");
            }
            this.PopulateFields();
        }

        /// <summary>
        /// Focus is set in Shown rather than Load because a control can take focus only once the
        /// form is visible.
        /// </summary>
        private void RdpCfgForm_Shown(object sender, EventArgs e)
        {
            this.computerComboBox.Focus();
        }

        /// <summary>
        /// The dialog closes with OK only after validation passes and the controls have been copied
        /// into the settings; a failed validation keeps it open.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            if (this.ValidateFields())
            {
                this.CommitSettings();
                base.DialogResult = DialogResult.OK;
                base.Close();
            }
        }

        /// <summary>
        /// Makes the two Start menu shortcut boxes mutually exclusive, in the same way
        /// deskCheckBox_CheckedChanged does for the desktop pair.
        /// </summary>
        private void startCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (((CheckBox)sender).Checked)
            {
                if (((CheckBox)sender).Name == "allUsersStartCheckBox")
                {
                    this.currentUserStartCheckBox.Checked = false;
                }
                else if (((CheckBox)sender).Name == "currentUserStartCheckBox")
                {
                    this.allUsersStartCheckBox.Checked = false;
                }
            }
        }

        /// <summary>
        /// The program path and start folder controls are enabled only while the box is checked.
        /// Their text is kept while disabled and is still committed.
        /// </summary>
        private void startProgramCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.programPathLabel.Enabled = this.startProgramCheckBox.Checked;
            this.programPathTextBox.Enabled = this.startProgramCheckBox.Checked;
            this.startupPathLabel.Enabled = this.startProgramCheckBox.Checked;
            this.startupPathTextBox.Enabled = this.startProgramCheckBox.Checked;
        }

        /// <summary>
        /// Rejects an empty computer name by showing an error, focusing the combo and returning
        /// false. Otherwise a blank connection name defaults to the computer text, and an unlisted
        /// computer is inserted at the top: list [a, b] with text c becomes [c, a, b], so
        /// CommitSettings saves it first.
        /// </summary>
        private bool ValidateFields()
        {
            if (string.IsNullOrEmpty(this.computerComboBox.Text))
            {
                MessageBox.Show(this, "A valid remote computer name or IP address must be specified.", "Remote Desktop Connection", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.generalTabPage.Show();
                this.computerComboBox.SelectAll();
                this.computerComboBox.Focus();
                return (this._valid = false);
            }
            if (string.IsNullOrEmpty(this.connNameTextBox.Text))
            {
                this.connNameTextBox.Text = this.computerComboBox.Text;
            }
            if (!this.computerComboBox.Items.Contains(this.computerComboBox.Text))
            {
                this.computerComboBox.Items.Insert(0, this.computerComboBox.Text);
            }
            return (this._valid = true);
        }

        /// <summary>
        /// 10 Mbps preset: true only when all seven boxes are checked. As with each preset setter,
        /// assigning false does nothing.
        /// </summary>
        private bool Is10Mbps
        {
            get => 
                (((this.bitmapCachingCheckBox.Checked && this.themesCheckBox.Checked) && (this.menuAnimsCheckBox.Checked && this.fullWindowDragCheckBox.Checked)) && ((this.desktopCompositionCheckBox.Checked && this.fontSmoothingCheckBox.Checked) && this.wallpaperCheckBox.Checked));

            set
            {
                if (value)
                {
                    this.bitmapCachingCheckBox.Checked = true;
                    this.themesCheckBox.Checked = true;
                    this.menuAnimsCheckBox.Checked = true;
                    this.fullWindowDragCheckBox.Checked = true;
                    this.desktopCompositionCheckBox.Checked = true;
                    this.fontSmoothingCheckBox.Checked = true;
                    this.wallpaperCheckBox.Checked = true;
                }
            }
        }

        /// <summary>
        /// 128 Kbps preset: the first five boxes are on, and font smoothing and desktop background
        /// are off.
        /// </summary>
        private bool Is128Kbps
        {
            get => 
                ((((this.bitmapCachingCheckBox.Checked && this.themesCheckBox.Checked) && (this.menuAnimsCheckBox.Checked && this.fullWindowDragCheckBox.Checked)) && (this.desktopCompositionCheckBox.Checked && !this.fontSmoothingCheckBox.Checked)) && !this.wallpaperCheckBox.Checked);

            set
            {
                if (value)
                {
                    this.bitmapCachingCheckBox.Checked = true;
                    this.themesCheckBox.Checked = true;
                    this.menuAnimsCheckBox.Checked = true;
                    this.fullWindowDragCheckBox.Checked = true;
                    this.desktopCompositionCheckBox.Checked = true;
                    this.fontSmoothingCheckBox.Checked = false;
                    this.wallpaperCheckBox.Checked = false;
                }
            }
        }

        /// <summary>
        /// 28 Kbps preset: only bitmap caching is on.
        /// </summary>
        private bool Is28Kbps
        {
            get => 
                (((this.bitmapCachingCheckBox.Checked && !this.themesCheckBox.Checked) && (!this.menuAnimsCheckBox.Checked && !this.fullWindowDragCheckBox.Checked)) && ((!this.desktopCompositionCheckBox.Checked && !this.fontSmoothingCheckBox.Checked) && !this.wallpaperCheckBox.Checked));

            set
            {
                if (value)
                {
                    this.bitmapCachingCheckBox.Checked = true;
                    this.themesCheckBox.Checked = false;
                    this.menuAnimsCheckBox.Checked = false;
                    this.fullWindowDragCheckBox.Checked = false;
                    this.desktopCompositionCheckBox.Checked = false;
                    this.fontSmoothingCheckBox.Checked = false;
                    this.wallpaperCheckBox.Checked = false;
                }
            }
        }

        /// <summary>
        /// 56 Kbps preset: bitmap caching and themes are on, and the other five boxes are off.
        /// </summary>
        private bool Is56Kbps
        {
            get => 
                (((this.bitmapCachingCheckBox.Checked && this.themesCheckBox.Checked) && (!this.menuAnimsCheckBox.Checked && !this.fullWindowDragCheckBox.Checked)) && ((!this.desktopCompositionCheckBox.Checked && !this.fontSmoothingCheckBox.Checked) && !this.wallpaperCheckBox.Checked));

            set
            {
                if (value)
                {
                    this.bitmapCachingCheckBox.Checked = true;
                    this.themesCheckBox.Checked = true;
                    this.menuAnimsCheckBox.Checked = false;
                    this.fullWindowDragCheckBox.Checked = false;
                    this.desktopCompositionCheckBox.Checked = false;
                    this.fontSmoothingCheckBox.Checked = false;
                    this.wallpaperCheckBox.Checked = false;
                }
            }
        }
    }
}
