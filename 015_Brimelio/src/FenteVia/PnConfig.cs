/*
 * Shows a tabbed settings dialog for one connection and exposes each setting as a public property,
 * so a caller sets the properties, shows the form, then reads them back. Most properties hold no
 * copy of their own: the getter and setter read or write a control directly. A few setters also
 * switch dependent fields on or off, and matching CheckedChanged handlers keep that in step when
 * the user clicks instead. OK and Cancel both close the form and record the outcome in Valid,
 * which the caller checks before trusting the values.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace FenteVia
{
    public class PnConfig : Form
    {
        /// <summary>
        /// Outcome flag behind Valid: false until OK is accepted, and set back to false by Cancel.
        /// </summary>
        private bool _valid = false;
        /// <summary>
        /// Stays null, because InitializeComponent here builds no component container; Dispose
        /// checks for null before using it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button bOk;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.TabControl tab;
        private System.Windows.Forms.TabPage tabMain;
        private System.Windows.Forms.TextBox tbConnName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage tabCred;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbUser;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbDomain;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton rbPromptCred;
        private System.Windows.Forms.RadioButton rbUseCred;
        private System.Windows.Forms.TabPage tabConn;
        private System.Windows.Forms.TabPage tabApps;
        private System.Windows.Forms.TabPage tabDisplay;
        private System.Windows.Forms.TabPage tabClient;
        private System.Windows.Forms.TabPage tabExp;
        private System.Windows.Forms.CheckBox cbCaching;
        private System.Windows.Forms.CheckBox cbThemes;
        private System.Windows.Forms.CheckBox cbAnimation;
        private System.Windows.Forms.CheckBox cbDragging;
        private System.Windows.Forms.CheckBox cbDesktopBackground;
        private System.Windows.Forms.TextBox tbClientName;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox cbPrinters;
        private System.Windows.Forms.CheckBox cbSC;
        private System.Windows.Forms.CheckBox cbPortMapping;
        private System.Windows.Forms.CheckBox cbDriveMapping;
        private System.Windows.Forms.CheckBox cbMouse;
        private System.Windows.Forms.CheckBox cbSound;
        private System.Windows.Forms.ComboBox cbColorQuality;
        private System.Windows.Forms.ComboBox cbWindowMode;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label lbGrant;
        private System.Windows.Forms.RadioButton rbSpecApp;
        private System.Windows.Forms.RadioButton rbPromptApp;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox cbPubApps;
        private System.Windows.Forms.CheckBox cbPubDesktops;
        private System.Windows.Forms.TextBox tbAppName;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox tbGw;
        private System.Windows.Forms.CheckBox cbSSL;
        private System.Windows.Forms.CheckBox cbNAT;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox cbProtocol;
        private System.Windows.Forms.TextBox tbPort;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox tbBroker0;
        private System.Windows.Forms.Label label10;

        /// <summary>
        /// Focus is set after InitializeComponent because tbConnName is only created there.
        /// </summary>
        public PnConfig()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //
            // Control getting focus
            //
            ActiveControl = tbConnName;
        }
        /// <summary>
        /// Whatever is currently typed in the box; a TextBox returns an empty string rather than
        /// null when blank.
        /// </summary>
        public string ConnectionName
        {
            get
            {
                return tbConnName.Text;
            }
            set
            {
                tbConnName.Text = value;
            }
        }

        public string UserName
        {
            get
            {
                return tbUser.Text;
            }
            set
            {
                tbUser.Text = value;
            }
        }


        /// <summary>
        /// Returns the typed text unmasked; UseSystemPasswordChar only hides the characters on
        /// screen.
        /// </summary>
        public string Password
        {
            get
            {
                return tbPassword.Text;
            }
            set
            {
                tbPassword.Text = value;
            }
        }

        public string Domain
        {
            get
            {
                return tbDomain.Text;
            }
            set
            {
                tbDomain.Text = value;
            }
        }

        /// <summary>
        /// The setter calls UseSavedCred itself because CheckedChanged fires only on a change. For
        /// example, both radios start unchecked, so setting false leaves rbUseCred unchanged, no
        /// event fires, and without the direct call the user, password and domain boxes would stay
        /// enabled. The getter also returns false when neither radio is checked.
        /// </summary>
        public bool ReuseCredentials
        {
            get
            {
                return rbUseCred.Checked;
            }
            set
            {
                rbUseCred.Checked = value;
                rbPromptCred.Checked = !value;
                UseSavedCred(value);
            }
        }

        public string Broker0
        {
            get
            {
                return tbBroker0.Text;
            }
            set
            {
                tbBroker0.Text = value;
            }
        }
        /// <summary>
        /// Uses Text, not SelectedIndex, and the combo box accepts typing, so the value may be
        /// HTTP, HTTPS or any other typed string.
        /// </summary>
        public string Protocol
        {
            get
            {
                return cbProtocol.Text;
            }
            set
            {
                cbProtocol.Text = value;
            }
        }

        /// <summary>
        /// Passed through as raw text; a caller that needs a number must parse it.
        /// </summary>
        public string Port
        {
            get
            {
                return tbPort.Text;
            }
            set
            {
                tbPort.Text = value;
            }
        }

        public bool Nat
        {
            get
            {
                return cbNAT.Checked;
            }
            set
            {
                cbNAT.Checked = value;
            }
        }

        /// <summary>
        /// Sets tbGw.Enabled directly for the same reason as ReuseCredentials. tbGw starts enabled
        /// and cbSSL unchecked, so setting false fires no CheckedChanged, and only this line
        /// disables the gateway box.
        /// </summary>
        public bool Ssl
        {
            get
            {
                return cbSSL.Checked;
            }
            set
            {
                cbSSL.Checked = value;
                tbGw.Enabled = value;
            }

        }
        public string SslGateway
        {
            get
            {
                return tbGw.Text;
            }
            set
            {
                tbGw.Text = value;
            }
        }

        public bool AccessDesktop
        {
            get
            {
                return cbPubDesktops.Checked;
            }
            set
            {
                cbPubDesktops.Checked = value;
            }
        }
        public bool AccessApplication
        {
            get
            {
                return cbPubApps.Checked;
            }
            set
            {
                cbPubApps.Checked = value;
            }
        }

        /// <summary>
        /// Sets both radios explicitly and enables tbAppName only when a name is to be specified.
        /// Both radios start unchecked, so reading before any set or click returns false, the same
        /// as choosing a specific application.
        /// </summary>
        public bool PromptApplication
        {
            get
            {
                return rbPromptApp.Checked;
            }
            set
            {
                rbPromptApp.Checked = value;
                rbSpecApp.Checked = !value;
                tbAppName.Enabled = !value;
            }
        }

        public string ApplicationName
        {
            get
            {
                return tbAppName.Text;
            }
            set
            {
                tbAppName.Text = value;
            }
        }

        /// <summary>
        /// A position in the window-size list: 0 is "Full screen", 1 to 3 are the fixed sizes in
        /// list order. It reads -1 when nothing is selected or text was typed, and setting an index
        /// outside -1 to 3 throws ArgumentOutOfRangeException.
        /// </summary>
        public int WindowType
        {
            get
            {
                return cbWindowMode.SelectedIndex;
            }
            set
            {
                cbWindowMode.SelectedIndex = value;
            }
        }

        /// <summary>
        /// A position in the colour list: 0 is "Automatic", 1 is "8" and 4 is "24". It reads -1
        /// when nothing is selected, and setting an index outside -1 to 4 throws.
        /// </summary>
        public int Colors
        {
            get
            {
                return cbColorQuality.SelectedIndex;
            }
            set
            {
                cbColorQuality.SelectedIndex= value;
            }
        }

        public bool OffScreenBackWin
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public string ClientName
        {
            get
            {
                return tbClientName.Text;
            }
            set
            {
                tbClientName.Text = value;
            }
        }

        /// <summary>
        /// True means the box is ticked to stop sending mouse movements, the opposite sense to the
        /// Map and Enable properties.
        /// </summary>
        public bool DisableMouse
        {
            get
            {
                return cbMouse.Checked;
            }
            set
            {
                cbMouse.Checked = value;
            }
        }

        public bool MapSound
        {
            get
            {
                return cbSound.Checked;
            }
            set
            {
                cbSound.Checked = value;
            }
        }

        public bool MapDrives
        {
            get
            {
                return cbDriveMapping.Checked;
            }
            set
            {
                cbDriveMapping.Checked = value;
            }
        }
        public bool MapPorts
        {
            get
            {
                return cbPortMapping.Checked;
            }
            set
            {
                cbPortMapping.Checked = value;
            }
        }
        public bool MapSmartCards
        {
            get
            {
                return cbSC.Checked;
            }
            set
            {
                cbSC.Checked = value;
            }
        }
        public bool MapPrinters
        {
            get
            {
                return cbPrinters.Checked;
            }
            set
            {
                cbPrinters.Checked = value;
            }
        }
        public bool EnableDragging
        {
            get
            {
                return cbDragging.Checked;
            }
            set
            {
                cbDragging.Checked = value;
            }
        }
        public bool EnableAnimation
        {
            get
            {
                return cbAnimation.Checked;
            }
            set
            {
                cbAnimation.Checked = value;
            }
        }
        public bool EnableBackground
        {
            get
            {
                return cbDesktopBackground.Checked;
            }
            set
            {
                cbDesktopBackground.Checked = value;
            }
        }
        public bool EnableBitmapCaching
        {
            get
            {
                return cbCaching.Checked;
            }
            set
            {
                cbCaching.Checked = value;
            }
        }
        public bool EnableTheme
        {
            get
            {
                return cbThemes.Checked;
            }
            set
            {
                cbThemes.Checked = value;
            }
        }
        /// <summary>
        /// Apart from this setter, only the two button handlers change the flag; closing the form
        /// any other way leaves its last value.
        /// </summary>
        public bool Valid
        {
            get
            {
                return _valid;
            }
            set
            {
                _valid = value;
            }
        }

        /// <summary>
        /// Gate for bOk_Click: a false result would keep the dialog open and leave Valid unchanged.
        /// </summary>
        private bool ValidateForm()
        {
            return true;
        }

        /// <summary>
        /// Also runs on Enter, since bOk is the AcceptButton. No DialogResult is assigned on this
        /// path, so Valid is what records that OK was accepted.
        /// </summary>
        private void bOk_Click(object sender, System.EventArgs e)
        {
            if (ValidateForm()) {
                _valid = true;
                Close();
            }
        }
        /// <summary>
        /// Also runs on Escape through CancelButton; bCancel's DialogResult of Cancel applies as
        /// well when the form is shown with ShowDialog.
        /// </summary>
        private void bCancel_Click(object sender, System.EventArgs e)
        {
            _valid = false;
            Close();
        }

        /// <summary>
        /// Only enables or disables the three boxes. Their text is kept, so UserName, Password and
        /// Domain still return what was typed even while prompting is chosen.
        /// </summary>
        public void UseSavedCred(bool use)
        {
            tbUser.Enabled = use;
            tbPassword.Enabled = use;
            tbDomain.Enabled = use;
        }

        /// <summary>
        /// Only rbUseCred is wired. The two credential radios share tabCred, so choosing
        /// rbPromptCred unchecks rbUseCred, this fires, and the fields are disabled.
        /// </summary>
        private void rbUseCred_CheckedChanged(object sender, System.EventArgs e)
        {
            UseSavedCred(rbUseCred.Checked);
        }

        /// <summary>
        /// Only rbSpecApp is wired. Selecting rbPromptApp unchecks it within tabApps, which fires
        /// this and disables the name box.
        /// </summary>
        private void rbSpecApp_CheckedChanged(object sender, System.EventArgs e)
        {
            tbAppName.Enabled = rbSpecApp.Checked;
        }

        /// <summary>
        /// Keeps the gateway box usable only while RDP-over-SSL is ticked, matching what the Ssl
        /// setter does.
        /// </summary>
        private void cbSSL_CheckedChanged(object sender, System.EventArgs e)
        {
            tbGw.Enabled = cbSSL.Checked;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit Dispose; when disposing is false, the
            // method goes straight to the base class.
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnConfig));
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.tab = new System.Windows.Forms.TabControl();
            this.tabMain = new System.Windows.Forms.TabPage();
            this.tbConnName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabCred = new System.Windows.Forms.TabPage();
            this.rbPromptCred = new System.Windows.Forms.RadioButton();
            this.rbUseCred = new System.Windows.Forms.RadioButton();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbUser = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbDomain = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tabConn = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tbGw = new System.Windows.Forms.TextBox();
            this.cbSSL = new System.Windows.Forms.CheckBox();
            this.cbNAT = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbProtocol = new System.Windows.Forms.ComboBox();
            this.tbPort = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.tbBroker0 = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.tabApps = new System.Windows.Forms.TabPage();
            this.tbAppName = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.rbSpecApp = new System.Windows.Forms.RadioButton();
            this.rbPromptApp = new System.Windows.Forms.RadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.cbPubApps = new System.Windows.Forms.CheckBox();
            this.cbPubDesktops = new System.Windows.Forms.CheckBox();
            this.lbGrant = new System.Windows.Forms.Label();
            this.tabDisplay = new System.Windows.Forms.TabPage();
            this.cbColorQuality = new System.Windows.Forms.ComboBox();
            this.cbWindowMode = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.tabClient = new System.Windows.Forms.TabPage();
            this.cbPrinters = new System.Windows.Forms.CheckBox();
            this.cbSC = new System.Windows.Forms.CheckBox();
            this.cbPortMapping = new System.Windows.Forms.CheckBox();
            this.cbDriveMapping = new System.Windows.Forms.CheckBox();
            this.cbMouse = new System.Windows.Forms.CheckBox();
            this.cbSound = new System.Windows.Forms.CheckBox();
            this.tbClientName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tabExp = new System.Windows.Forms.TabPage();
            this.cbCaching = new System.Windows.Forms.CheckBox();
            this.cbThemes = new System.Windows.Forms.CheckBox();
            this.cbAnimation = new System.Windows.Forms.CheckBox();
            this.cbDragging = new System.Windows.Forms.CheckBox();
            this.cbDesktopBackground = new System.Windows.Forms.CheckBox();
            this.tab.SuspendLayout();
            this.tabMain.SuspendLayout();
            this.tabCred.SuspendLayout();
            this.tabConn.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabApps.SuspendLayout();
            this.tabDisplay.SuspendLayout();
            this.tabClient.SuspendLayout();
            this.tabExp.SuspendLayout();
            this.SuspendLayout();
            // 
            // bOk
            // 
            this.bOk.Location = new System.Drawing.Point(275, 324);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 9;
            this.bOk.Text = "&Ok";
            this.bOk.UseVisualStyleBackColor = true;
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(356, 324);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 8;
            this.bCancel.Text = "&Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // tab
            // 
            this.tab.Controls.Add(this.tabMain);
            this.tab.Controls.Add(this.tabCred);
            this.tab.Controls.Add(this.tabConn);
            this.tab.Controls.Add(this.tabApps);
            this.tab.Controls.Add(this.tabDisplay);
            this.tab.Controls.Add(this.tabClient);
            this.tab.Controls.Add(this.tabExp);
            this.tab.Location = new System.Drawing.Point(12, 12);
            this.tab.Name = "tab";
            this.tab.SelectedIndex = 0;
            this.tab.Size = new System.Drawing.Size(419, 306);
            this.tab.TabIndex = 7;
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tbConnName);
            this.tabMain.Controls.Add(this.label1);
            this.tabMain.Location = new System.Drawing.Point(4, 22);
            this.tabMain.Name = "tabMain";
            this.tabMain.Padding = new System.Windows.Forms.Padding(3);
            this.tabMain.Size = new System.Drawing.Size(411, 280);
            this.tabMain.TabIndex = 0;
            this.tabMain.Text = "General";
            this.tabMain.UseVisualStyleBackColor = true;
            // 
            // tbConnName
            // 
            this.tbConnName.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.tbConnName.Location = new System.Drawing.Point(136, 64);
            this.tbConnName.Name = "tbConnName";
            this.tbConnName.Size = new System.Drawing.Size(174, 20);
            this.tbConnName.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(32, 67);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Connection Name :";
            // 
            // tabCred
            // 
            this.tabCred.Controls.Add(this.rbPromptCred);
            this.tabCred.Controls.Add(this.rbUseCred);
            this.tabCred.Controls.Add(this.tbPassword);
            this.tabCred.Controls.Add(this.label4);
            this.tabCred.Controls.Add(this.tbUser);
            this.tabCred.Controls.Add(this.label3);
            this.tabCred.Controls.Add(this.tbDomain);
            this.tabCred.Controls.Add(this.label2);
            this.tabCred.Location = new System.Drawing.Point(4, 22);
            this.tabCred.Name = "tabCred";
            this.tabCred.Padding = new System.Windows.Forms.Padding(3);
            this.tabCred.Size = new System.Drawing.Size(411, 280);
            this.tabCred.TabIndex = 1;
            this.tabCred.Text = "Credentials";
            this.tabCred.UseVisualStyleBackColor = true;
            // 
            // rbPromptCred
            // 
            this.rbPromptCred.AutoSize = true;
            this.rbPromptCred.Location = new System.Drawing.Point(39, 212);
            this.rbPromptCred.Name = "rbPromptCred";
            this.rbPromptCred.Size = new System.Drawing.Size(331, 17);
            this.rbPromptCred.TabIndex = 11;
            this.rbPromptCred.TabStop = true;
            this.rbPromptCred.Text = "Always prompt for credentials whenever the connection is started";
            this.rbPromptCred.UseVisualStyleBackColor = true;
            // 
            // rbUseCred
            // 
            this.rbUseCred.AutoSize = true;
            this.rbUseCred.Location = new System.Drawing.Point(39, 176);
            this.rbUseCred.Name = "rbUseCred";
            this.rbUseCred.Size = new System.Drawing.Size(251, 17);
            this.rbUseCred.TabIndex = 10;
            this.rbUseCred.TabStop = true;
            this.rbUseCred.Text = "Use these credentials whenever the connection";
            this.rbUseCred.UseVisualStyleBackColor = true;
            this.rbUseCred.CheckedChanged += new System.EventHandler(this.rbUseCred_CheckedChanged);
            // 
            // tbPassword
            // 
            this.tbPassword.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.tbPassword.Location = new System.Drawing.Point(102, 87);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.Size = new System.Drawing.Size(205, 20);
            this.tbPassword.TabIndex = 9;
            this.tbPassword.UseSystemPasswordChar = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(36, 90);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(59, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Password :";
            // 
            // tbUser
            // 
            this.tbUser.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.tbUser.Location = new System.Drawing.Point(102, 51);
            this.tbUser.Name = "tbUser";
            this.tbUser.Size = new System.Drawing.Size(205, 20);
            this.tbUser.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(34, 54);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(61, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Username :";
            // 
            // tbDomain
            // 
            this.tbDomain.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.tbDomain.Location = new System.Drawing.Point(102, 122);
            this.tbDomain.Name = "tbDomain";
            this.tbDomain.Size = new System.Drawing.Size(205, 20);
            this.tbDomain.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(47, 125);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(49, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Domain :";
            // 
            // tabConn
            // 
            this.tabConn.Controls.Add(this.groupBox2);
            this.tabConn.Controls.Add(this.groupBox1);
            this.tabConn.Location = new System.Drawing.Point(4, 22);
            this.tabConn.Name = "tabConn";
            this.tabConn.Padding = new System.Windows.Forms.Padding(3);
            this.tabConn.Size = new System.Drawing.Size(411, 280);
            this.tabConn.TabIndex = 2;
            this.tabConn.Text = "Connectivity";
            this.tabConn.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tbGw);
            this.groupBox2.Controls.Add(this.cbSSL);
            this.groupBox2.Controls.Add(this.cbNAT);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Location = new System.Drawing.Point(6, 139);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(399, 135);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Connection Options";
            // 
            // tbGw
            // 
            this.tbGw.Location = new System.Drawing.Point(134, 91);
            this.tbGw.Name = "tbGw";
            this.tbGw.Size = new System.Drawing.Size(246, 20);
            this.tbGw.TabIndex = 3;
            // 
            // cbSSL
            // 
            this.cbSSL.AutoSize = true;
            this.cbSSL.Location = new System.Drawing.Point(23, 57);
            this.cbSSL.Name = "cbSSL";
            this.cbSSL.Size = new System.Drawing.Size(192, 17);
            this.cbSSL.TabIndex = 2;
            this.cbSSL.Text = "Enable RDP-over-SSL connectivity";
            this.cbSSL.UseVisualStyleBackColor = true;
            this.cbSSL.CheckedChanged += new System.EventHandler(this.cbSSL_CheckedChanged);
            // 
            // cbNAT
            // 
            this.cbNAT.AutoSize = true;
            this.cbNAT.Location = new System.Drawing.Point(23, 34);
            this.cbNAT.Name = "cbNAT";
            this.cbNAT.Size = new System.Drawing.Size(307, 17);
            this.cbNAT.TabIndex = 1;
            this.cbNAT.Text = "Enable NAT support for firewall traverl (Terminal server only)";
            this.cbNAT.UseVisualStyleBackColor = true;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(20, 94);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(108, 13);
            this.label13.TabIndex = 0;
            this.label13.Text = "SSL Gateway FQDN:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbProtocol);
            this.groupBox1.Controls.Add(this.tbPort);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.tbBroker0);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Location = new System.Drawing.Point(6, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(398, 127);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Connection Broker Settings";
            // 
            // cbProtocol
            // 
            this.cbProtocol.FormattingEnabled = true;
            this.cbProtocol.Items.AddRange(new object[] {
            "HTTP",
            "HTTPS"});
            this.cbProtocol.Location = new System.Drawing.Point(94, 77);
            this.cbProtocol.Name = "cbProtocol";
            this.cbProtocol.Size = new System.Drawing.Size(121, 21);
            this.cbProtocol.TabIndex = 6;
            // 
            // tbPort
            // 
            this.tbPort.Location = new System.Drawing.Point(280, 77);
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(100, 20);
            this.tbPort.TabIndex = 5;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(245, 80);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(29, 13);
            this.label12.TabIndex = 3;
            this.label12.Text = "Port:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(39, 80);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(49, 13);
            this.label11.TabIndex = 2;
            this.label11.Text = "Protocol:";
            // 
            // tbBroker0
            // 
            this.tbBroker0.Location = new System.Drawing.Point(94, 26);
            this.tbBroker0.Name = "tbBroker0";
            this.tbBroker0.Size = new System.Drawing.Size(286, 20);
            this.tbBroker0.TabIndex = 1;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(7, 29);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(81, 13);
            this.label10.TabIndex = 0;
            this.label10.Text = "Broker address:";
            // 
            // tabApps
            // 
            this.tabApps.Controls.Add(this.tbAppName);
            this.tabApps.Controls.Add(this.label9);
            this.tabApps.Controls.Add(this.rbSpecApp);
            this.tabApps.Controls.Add(this.rbPromptApp);
            this.tabApps.Controls.Add(this.label8);
            this.tabApps.Controls.Add(this.cbPubApps);
            this.tabApps.Controls.Add(this.cbPubDesktops);
            this.tabApps.Controls.Add(this.lbGrant);
            this.tabApps.Location = new System.Drawing.Point(4, 22);
            this.tabApps.Name = "tabApps";
            this.tabApps.Padding = new System.Windows.Forms.Padding(3);
            this.tabApps.Size = new System.Drawing.Size(411, 280);
            this.tabApps.TabIndex = 3;
            this.tabApps.Text = "Applications";
            this.tabApps.UseVisualStyleBackColor = true;
            // 
            // tbAppName
            // 
            this.tbAppName.Location = new System.Drawing.Point(27, 227);
            this.tbAppName.Name = "tbAppName";
            this.tbAppName.Size = new System.Drawing.Size(324, 20);
            this.tbAppName.TabIndex = 7;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(24, 199);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(197, 13);
            this.label9.TabIndex = 6;
            this.label9.Text = "Published Desktop or Application Name:";
            // 
            // rbSpecApp
            // 
            this.rbSpecApp.AutoSize = true;
            this.rbSpecApp.Location = new System.Drawing.Point(27, 160);
            this.rbSpecApp.Name = "rbSpecApp";
            this.rbSpecApp.Size = new System.Drawing.Size(284, 17);
            this.rbSpecApp.TabIndex = 5;
            this.rbSpecApp.TabStop = true;
            this.rbSpecApp.Text = "Specify the desired desktop or application to be started";
            this.rbSpecApp.UseVisualStyleBackColor = true;
            this.rbSpecApp.CheckedChanged += new System.EventHandler(this.rbSpecApp_CheckedChanged);
            // 
            // rbPromptApp
            // 
            this.rbPromptApp.AutoSize = true;
            this.rbPromptApp.Location = new System.Drawing.Point(27, 127);
            this.rbPromptApp.Name = "rbPromptApp";
            this.rbPromptApp.Size = new System.Drawing.Size(324, 17);
            this.rbPromptApp.TabIndex = 4;
            this.rbPromptApp.TabStop = true;
            this.rbPromptApp.Text = "Prompt the user for the desired published desktop or application";
            this.rbPromptApp.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(24, 97);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(252, 13);
            this.label8.TabIndex = 3;
            this.label8.Text = "Specify the desired published desktop or application";
            // 
            // cbPubApps
            // 
            this.cbPubApps.AutoSize = true;
            this.cbPubApps.Location = new System.Drawing.Point(220, 50);
            this.cbPubApps.Name = "cbPubApps";
            this.cbPubApps.Size = new System.Drawing.Size(131, 17);
            this.cbPubApps.TabIndex = 2;
            this.cbPubApps.Text = "Published applications";
            this.cbPubApps.UseVisualStyleBackColor = true;
            // 
            // cbPubDesktops
            // 
            this.cbPubDesktops.AutoSize = true;
            this.cbPubDesktops.Location = new System.Drawing.Point(27, 50);
            this.cbPubDesktops.Name = "cbPubDesktops";
            this.cbPubDesktops.Size = new System.Drawing.Size(118, 17);
            this.cbPubDesktops.TabIndex = 1;
            this.cbPubDesktops.Text = "Published desktops";
            this.cbPubDesktops.UseVisualStyleBackColor = true;
            // 
            // lbGrant
            // 
            this.lbGrant.AutoSize = true;
            this.lbGrant.Location = new System.Drawing.Point(24, 24);
            this.lbGrant.Name = "lbGrant";
            this.lbGrant.Size = new System.Drawing.Size(185, 13);
            this.lbGrant.TabIndex = 0;
            this.lbGrant.Text = "Grant the user access to the following";
            // 
            // tabDisplay
            // 
            this.tabDisplay.Controls.Add(this.cbColorQuality);
            this.tabDisplay.Controls.Add(this.cbWindowMode);
            this.tabDisplay.Controls.Add(this.label7);
            this.tabDisplay.Controls.Add(this.label6);
            this.tabDisplay.Location = new System.Drawing.Point(4, 22);
            this.tabDisplay.Name = "tabDisplay";
            this.tabDisplay.Padding = new System.Windows.Forms.Padding(3);
            this.tabDisplay.Size = new System.Drawing.Size(411, 280);
            this.tabDisplay.TabIndex = 4;
            this.tabDisplay.Text = "Display";
            this.tabDisplay.UseVisualStyleBackColor = true;
            // 
            // cbColorQuality
            // 
            this.cbColorQuality.FormattingEnabled = true;
            this.cbColorQuality.Items.AddRange(new object[] {
            "Automatic",
            "8",
            "15",
            "16",
            "24"});
            this.cbColorQuality.Location = new System.Drawing.Point(157, 92);
            this.cbColorQuality.Name = "cbColorQuality";
            this.cbColorQuality.Size = new System.Drawing.Size(176, 21);
            this.cbColorQuality.TabIndex = 3;
            // 
            // cbWindowMode
            // 
            this.cbWindowMode.FormattingEnabled = true;
            this.cbWindowMode.Items.AddRange(new object[] {
            "Full screen",
            "640x480",
            "800x600",
            "1024x768"});
            this.cbWindowMode.Location = new System.Drawing.Point(157, 43);
            this.cbWindowMode.Name = "cbWindowMode";
            this.cbWindowMode.Size = new System.Drawing.Size(176, 21);
            this.cbWindowMode.TabIndex = 2;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(61, 95);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(64, 13);
            this.label7.TabIndex = 1;
            this.label7.Text = "Color quality";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(58, 46);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(67, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Window size";
            // 
            // tabClient
            // 
            this.tabClient.Controls.Add(this.cbPrinters);
            this.tabClient.Controls.Add(this.cbSC);
            this.tabClient.Controls.Add(this.cbPortMapping);
            this.tabClient.Controls.Add(this.cbDriveMapping);
            this.tabClient.Controls.Add(this.cbMouse);
            this.tabClient.Controls.Add(this.cbSound);
            this.tabClient.Controls.Add(this.tbClientName);
            this.tabClient.Controls.Add(this.label5);
            this.tabClient.Location = new System.Drawing.Point(4, 22);
            this.tabClient.Name = "tabClient";
            this.tabClient.Padding = new System.Windows.Forms.Padding(3);
            this.tabClient.Size = new System.Drawing.Size(411, 280);
            this.tabClient.TabIndex = 5;
            this.tabClient.Text = "Client";
            this.tabClient.UseVisualStyleBackColor = true;
            // 
            // cbPrinters
            // 
            this.cbPrinters.AutoSize = true;
            this.cbPrinters.Location = new System.Drawing.Point(37, 213);
            this.cbPrinters.Name = "cbPrinters";
            this.cbPrinters.Size = new System.Drawing.Size(97, 17);
            this.cbPrinters.TabIndex = 7;
            this.cbPrinters.Text = "Enable Printers";
            this.cbPrinters.UseVisualStyleBackColor = true;
            // 
            // cbSC
            // 
            this.cbSC.AutoSize = true;
            this.cbSC.Location = new System.Drawing.Point(37, 189);
            this.cbSC.Name = "cbSC";
            this.cbSC.Size = new System.Drawing.Size(114, 17);
            this.cbSC.TabIndex = 6;
            this.cbSC.Text = "Enable Smart Card";
            this.cbSC.UseVisualStyleBackColor = true;
            // 
            // cbPortMapping
            // 
            this.cbPortMapping.AutoSize = true;
            this.cbPortMapping.Location = new System.Drawing.Point(37, 165);
            this.cbPortMapping.Name = "cbPortMapping";
            this.cbPortMapping.Size = new System.Drawing.Size(125, 17);
            this.cbPortMapping.TabIndex = 5;
            this.cbPortMapping.Text = "Enable Port Mapping";
            this.cbPortMapping.UseVisualStyleBackColor = true;
            // 
            // cbDriveMapping
            // 
            this.cbDriveMapping.AutoSize = true;
            this.cbDriveMapping.Location = new System.Drawing.Point(37, 141);
            this.cbDriveMapping.Name = "cbDriveMapping";
            this.cbDriveMapping.Size = new System.Drawing.Size(131, 17);
            this.cbDriveMapping.TabIndex = 4;
            this.cbDriveMapping.Text = "Enable Drive Mapping";
            this.cbDriveMapping.UseVisualStyleBackColor = true;
            // 
            // cbMouse
            // 
            this.cbMouse.AutoSize = true;
            this.cbMouse.Location = new System.Drawing.Point(37, 117);
            this.cbMouse.Name = "cbMouse";
            this.cbMouse.Size = new System.Drawing.Size(236, 17);
            this.cbMouse.TabIndex = 3;
            this.cbMouse.Text = "Disable sending mouse movements to server";
            this.cbMouse.UseVisualStyleBackColor = true;
            // 
            // cbSound
            // 
            this.cbSound.AutoSize = true;
            this.cbSound.Location = new System.Drawing.Point(37, 93);
            this.cbSound.Name = "cbSound";
            this.cbSound.Size = new System.Drawing.Size(91, 17);
            this.cbSound.TabIndex = 2;
            this.cbSound.Text = "Enable sound";
            this.cbSound.UseVisualStyleBackColor = true;
            // 
            // tbClientName
            // 
            this.tbClientName.Location = new System.Drawing.Point(105, 35);
            this.tbClientName.Name = "tbClientName";
            this.tbClientName.Size = new System.Drawing.Size(219, 20);
            this.tbClientName.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(34, 38);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(65, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Client name:";
            // 
            // tabExp
            // 
            this.tabExp.Controls.Add(this.cbCaching);
            this.tabExp.Controls.Add(this.cbThemes);
            this.tabExp.Controls.Add(this.cbAnimation);
            this.tabExp.Controls.Add(this.cbDragging);
            this.tabExp.Controls.Add(this.cbDesktopBackground);
            this.tabExp.Location = new System.Drawing.Point(4, 22);
            this.tabExp.Name = "tabExp";
            this.tabExp.Padding = new System.Windows.Forms.Padding(3);
            this.tabExp.Size = new System.Drawing.Size(411, 280);
            this.tabExp.TabIndex = 6;
            this.tabExp.Text = "Experience";
            this.tabExp.UseVisualStyleBackColor = true;
            // 
            // cbCaching
            // 
            this.cbCaching.AutoSize = true;
            this.cbCaching.Location = new System.Drawing.Point(29, 147);
            this.cbCaching.Name = "cbCaching";
            this.cbCaching.Size = new System.Drawing.Size(134, 17);
            this.cbCaching.TabIndex = 4;
            this.cbCaching.Text = "Enable bitmap caching";
            this.cbCaching.UseVisualStyleBackColor = true;
            // 
            // cbThemes
            // 
            this.cbThemes.AutoSize = true;
            this.cbThemes.Location = new System.Drawing.Point(29, 124);
            this.cbThemes.Name = "cbThemes";
            this.cbThemes.Size = new System.Drawing.Size(96, 17);
            this.cbThemes.TabIndex = 3;
            this.cbThemes.Text = "Enable themes";
            this.cbThemes.UseVisualStyleBackColor = true;
            // 
            // cbAnimation
            // 
            this.cbAnimation.AutoSize = true;
            this.cbAnimation.Location = new System.Drawing.Point(29, 101);
            this.cbAnimation.Name = "cbAnimation";
            this.cbAnimation.Size = new System.Drawing.Size(196, 17);
            this.cbAnimation.TabIndex = 2;
            this.cbAnimation.Text = "Enable menu and window animation";
            this.cbAnimation.UseVisualStyleBackColor = true;
            // 
            // cbDragging
            // 
            this.cbDragging.AutoSize = true;
            this.cbDragging.Location = new System.Drawing.Point(29, 78);
            this.cbDragging.Name = "cbDragging";
            this.cbDragging.Size = new System.Drawing.Size(163, 17);
            this.cbDragging.TabIndex = 1;
            this.cbDragging.Text = "Show window while gragging";
            this.cbDragging.UseVisualStyleBackColor = true;
            // 
            // cbDesktopBackground
            // 
            this.cbDesktopBackground.AutoSize = true;
            this.cbDesktopBackground.Location = new System.Drawing.Point(29, 55);
            this.cbDesktopBackground.Name = "cbDesktopBackground";
            this.cbDesktopBackground.Size = new System.Drawing.Size(160, 17);
            this.cbDesktopBackground.TabIndex = 0;
            this.cbDesktopBackground.Text = "Enable desktop background";
            this.cbDesktopBackground.UseVisualStyleBackColor = true;
            // 
            // PnConfig
            // 
            this.AcceptButton = this.bOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(443, 358);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.tab);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "PnConfig";
            this.Text = "ProvisionNetworks Connection";
            this.tab.ResumeLayout(false);
            this.tabMain.ResumeLayout(false);
            this.tabMain.PerformLayout();
            this.tabCred.ResumeLayout(false);
            this.tabCred.PerformLayout();
            this.tabConn.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabApps.ResumeLayout(false);
            this.tabApps.PerformLayout();
            this.tabDisplay.ResumeLayout(false);
            this.tabDisplay.PerformLayout();
            this.tabClient.ResumeLayout(false);
            this.tabClient.PerformLayout();
            this.tabExp.ResumeLayout(false);
            this.tabExp.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
