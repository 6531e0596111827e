/*
 * Edits one network connection in a modal tabbed dialog covering security settings, static IP and
 * DNS addresses, host entries and, for wired links only, speed and duplex. The caller's object is
 * kept as the original, and a clone receives every edit through data bindings set to
 * OnPropertyChanged, so the original is never written and can be used to restore values. The Load
 * handler wires all bindings, then runs the security handler once. That handler shows only the
 * panels the chosen mode needs, and each panel's VisibleChanged handler attaches or drops its own
 * bindings. The OK button only sets DialogResult; the caller then reads Connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig {
  public class ObderenNetConnectionForm : Form {
    private const string DEFAULT_TITLE = "Network Settings : ";
    private const string WIRELESS_TITLE = "Wireless Network Settings : ";
    private const string NO_CERT = "none";
    /// <summary>
    /// The object handed in, never written by this form; the PAC, static IP and static DNS handlers
    /// copy values back from it.
    /// </summary>
    private NetConnection origConn;
    /// <summary>
    /// Working copy that every binding and handler writes to, and the edited result the caller
    /// reads through Connection.
    /// </summary>
    private NetConnection connection;
    /// <summary>
    /// Single Binding objects created in Load from connection: keyBinding serves both the wireless
    /// key and passphrase boxes, passBinding both the key password and password boxes; each box
    /// adds its binding when its panel is shown and clears it when hidden.
    /// </summary>
    private Binding keyBinding;
    private Binding passBinding;
    /// <summary>
    /// Certificate names; when the constructor receives null, Load reads them for the connection's
    /// UID.
    /// </summary>
    private List<string> certList;
    /// <summary>
    /// Items built from certList with CertificateListItem.None at index 0; stays null if certList
    /// is still null after Load's lookup, and then the three certificate combos get no data source.
    /// </summary>
    private List<CertificateListItem> certBindingList;
    private IContainer components;
    private Button cancelButton;
    private Button okButton;
    private TabControl tabControl;
    private TabPage securityTabPage;
    private TabPage tcpIpTabPage;
    private ComboBox securityComboBox;
    private Label label2;
    private Label dividerLabel1;
    private Label label1;
    private TabPage hostsTabPage;
    private TabPage advancedTabPage;
    private ComboBox clCertComboBox;
    private Label label7;
    private ComboBox caCertComboBox;
    private Label label6;
    private ComboBox privateKeyComboBox;
    private Label label5;
    private CheckBox showPrivateKeyPassCheckBox;
    private ToolTip toolTip1;
    private TextBox privateKeyPassTextBox;
    private Label label4;
    private TextBox identityTextBox;
    private Label label3;
    private FlowLayoutPanel securitySettingsPanel;
    private Panel identityPanel;
    private Panel privateKeyPassPanel;
    private Panel privateKeyPanel;
    private Panel caCertPanel;
    private Panel clCertPanel;
    private Panel wirelessKeyPanel;
    private TextBox wirelessKeyTextBox;
    private Label label9;
    private CheckBox showWirelessKeyCheckBox;
    private Panel encryptionPanel;
    private ComboBox encryptionComboBox;
    private Label label8;
    private Panel passphrasePanel;
    private TextBox passphraseTextBox;
    private Label label10;
    private CheckBox showPassphraseCheckBox;
    private Panel passwordPanel;
    private TextBox passwordTextBox;
    private Label label11;
    private CheckBox showPasswordCheckBox;
    private Panel pacPanel;
    private ComboBox pacComboBox;
    private Label label12;
    private Label label13;
    private Label label14;
    private TextBox hostsTextBox;
    private Label label15;
    private Label label16;
    private Panel staticDnsPanel;
    private Label label21;
    private IPAddressControl secondaryDnsIpAddressControl;
    private IPAddressControl primaryDnsIpAddressControl;
    private Label label22;
    private Panel staticIpPanel;
    private Label label20;
    private Label label19;
    private IPAddressControl gatewayIpAddressControl;
    private IPAddressControl netmaskIpAddressControl;
    private IPAddressControl staticIpAddressControl;
    private Label label18;
    private CheckBox staticDnsCheckBox;
    private CheckBox staticIpCheckBox;
    private Label label17;
    private Label label23;
    private Label label24;
    private ComboBox advPropComboBox;
    private ListBox advPropListBox;
    private Label label26;
    private Label label25;

    #region Instance Properties

    public NetConnection OriginalConnection {
      get { return origConn; }
    }

    public NetConnection Connection {
      get { return connection; }
      // The assigned object becomes the original and its Clone the working copy, so bindings never
      // touch the caller's object.
      set { connection = (NetConnection)(origConn = value).Clone(); }
    }

    #endregion

    /// <summary>
    /// The clone is made here, before Load runs; certs may be omitted so that Load fetches them
    /// from the network configuration instead.
    /// </summary>
    public ObderenNetConnectionForm(NetConnection connection, System.Collections.Generic.List<string> certs = null) {
      InitializeComponent();
      Connection = connection;
      certList = certs;
    }

    /// <summary>
    /// keyBinding and passBinding must exist before securityComboBox_SelectedIndexChanged runs at
    /// the end, because the panels it shows add those bindings to their text boxes.
    /// </summary>
    private void ObderenNetConnectionForm_Load( object sender, EventArgs e ) {
      keyBinding = new Binding( "Text", connection, "PlainKey", true, DataSourceUpdateMode.OnPropertyChanged );
      passBinding = new Binding( "Text", connection, "PlainPassword", true, DataSourceUpdateMode.OnPropertyChanged );

      if (certList == null)
      {
          certList = NetworkConfig.GetConfigCerts(connection.UID);
      }

      // Any connection that is not a WiredConnection takes the wireless path, with the wireless
      // title, the wireless security list and no Advanced tab.
      if ( connection is WiredConnection ) {
        Text                          = DEFAULT_TITLE + connection.DisplayName;
        securityComboBox.DataSource   = EnumHelper.GetBindingList<WiredSecurity>();
        securityComboBox.DisplayMember = "Display";
        securityComboBox.ValueMember  = "Value";
        securityComboBox.DataBindings.Add( new Binding( "SelectedValue", connection as WiredConnection, "WireSecurity", true, DataSourceUpdateMode.OnPropertyChanged ) );

        if ( !tabControl.TabPages.Contains( advancedTabPage ) ) {
          tabControl.TabPages.Add( advancedTabPage );
        }

        // The list holds one property; SelectedIndex is assigned after subscribing so the handler
        // runs at once and binds the value combo.
        advPropListBox.Items.Add( "Speed & Duplex" );
        advPropListBox.SelectedIndexChanged += advPropListBox_SelectedIndexChanged;
        advPropListBox.SelectedIndex = 0;
      }
      else {
        Text                           = WIRELESS_TITLE + connection.DisplayName;
        securityComboBox.DataSource    = EnumHelper.GetBindingList<WirelessSecurity>();
        securityComboBox.DisplayMember = "Display";
        securityComboBox.ValueMember   = "Value";
        securityComboBox.DataBindings.Add( new Binding( "SelectedValue", connection as WirelessConnection, "WirelessSecurity", true, DataSourceUpdateMode.OnPropertyChanged ) );

        if ( tabControl.TabPages.Contains( advancedTabPage ) ) {
          tabControl.TabPages.Remove( advancedTabPage );
        }
      }

      // The encryption combo is filled but not bound: encryptionPanel_VisibleChanged selects the
      // current value and encryptionComboBox_SelectedIndexChanged writes changes back.
      encryptionComboBox.DataSource = NetConnection.EncryptionType;

      identityTextBox.DataBindings.Add( new Binding( "Text", connection, "PlainIdentity", true, DataSourceUpdateMode.OnPropertyChanged ) );

      if ( certList != null ) {
        certBindingList                 = ( from cert in certList
                                            select new CertificateListItem(cert) ).ToList();

        // Contains relies on CertificateListItem's equality; None is inserted only when no equal
        // item is present, making it the first choice in all three combos.
        if ( !certBindingList.Contains( CertificateListItem.None ) ) {
          certBindingList.Insert( 0, CertificateListItem.None );
        }

        // Each combo gets its own Clone() result instead of certBindingList itself; combos bound
        // to one list object share a position through the form's BindingContext, so choosing in
        // one would move the others.
        privateKeyComboBox.DataSource   = certBindingList.Clone();
        privateKeyComboBox.DisplayMember = "DisplayName";
        privateKeyComboBox.ValueMember  = "Value";
        privateKeyComboBox.DataBindings.Add( new Binding( "SelectedValue", connection, "PlainKey", true, DataSourceUpdateMode.OnPropertyChanged ) );

        caCertComboBox.DataSource       = certBindingList.Clone();
        caCertComboBox.DisplayMember     = "DisplayName";
        caCertComboBox.ValueMember      = "Value";
        caCertComboBox.DataBindings.Add( new Binding( "SelectedValue", connection, "PlainCACert", true, DataSourceUpdateMode.OnPropertyChanged ) );

        clCertComboBox.DataSource       = certBindingList.Clone();
        clCertComboBox.DisplayMember     = "DisplayName";
        clCertComboBox.ValueMember      = "Value";
        clCertComboBox.DataBindings.Add( new Binding( "SelectedValue", connection, "PlainCLCert", true, DataSourceUpdateMode.OnPropertyChanged ) );
      }
      
      // The PAC combo holds only the automatic entry and shows its Key.
      pacComboBox.Items.Add( NetConnection.AutomaticPAC );
      pacComboBox.DisplayMember = "Key";
      pacComboBox.ValueMember   = "Value";
      pacComboBox.SelectedItem  = NetConnection.AutomaticPAC;

      // Subscribed first, then called directly with null arguments, which the handler does not
      // use, to show the panels for the mode already held by the connection.
      securityComboBox.SelectedIndexChanged += securityComboBox_SelectedIndexChanged;
      securityComboBox_SelectedIndexChanged( null, null );

      staticIpAddressControl.DataBindings.Add( new Binding( "Text", connection, "IpAddress", true, DataSourceUpdateMode.OnPropertyChanged ) );
      netmaskIpAddressControl.DataBindings.Add( new Binding( "Text", connection, "NetMask", true, DataSourceUpdateMode.OnPropertyChanged ) );
      gatewayIpAddressControl.DataBindings.Add( new Binding( "Text", connection, "Gateway", true, DataSourceUpdateMode.OnPropertyChanged ) );
      // If UseStaticIp is false, Checked does not change, CheckedChanged does not fire and
      // staticIpPanel stays disabled as the designer left it; if true, the handler enables it and
      // refills the fields from origConn.
      staticIpCheckBox.Checked = connection.UseStaticIp;
      
      primaryDnsIpAddressControl.DataBindings.Add( new Binding( "Text", connection, "DNS1", true, DataSourceUpdateMode.OnPropertyChanged ) );
      secondaryDnsIpAddressControl.DataBindings.Add( new Binding( "Text", connection, "DNS2", true, DataSourceUpdateMode.OnPropertyChanged ) );
      // When UseStaticIp was true, the static IP handler above already checked this box, which set
      // UseStaticDns to true, so this line then changes nothing.
      staticDnsCheckBox.Checked = connection.UseStaticDns;

      // Binds the multiline box's Lines array, one host entry per line.
      hostsTextBox.DataBindings.Add( new Binding( "Lines", connection, "HostEntries", true, DataSourceUpdateMode.OnPropertyChanged ) );
    }

    /// <summary>
    /// Every child of securitySettingsPanel is cast to Panel, hidden, and has its show checkboxes
    /// unchecked, which makes the show handlers mask their text boxes again. Only after this reset
    /// are the panels for the selected mode made visible.
    /// </summary>
    private void securityComboBox_SelectedIndexChanged( object sender, EventArgs e ) {
      foreach ( Panel panel in securitySettingsPanel.Controls ) {
        panel.Visible = false;

        foreach ( var control in panel.Controls.Cast<Control>().Where( cb => cb is CheckBox ) ) {
          ( (CheckBox)control ).Checked = false;
        }
      }

      if ( connection is WiredConnection ) {
        var security = (WiredSecurity)securityComboBox.SelectedValue;

        // Unsecured wired connections leave every panel hidden.
        if ( security == WiredSecurity.unsecured ) {
          return;
        }

        // The early return above means security is always above unsecured here, so these panels are
        // always shown for wired security. Only wired_tls adds the client certificate and private
        // key.
        identityPanel.Visible = caCertPanel.Visible = privateKeyPassPanel.Visible = security > WiredSecurity.unsecured;
        clCertPanel.Visible = privateKeyPanel.Visible = ( security == WiredSecurity.wired_tls );
      }
      else {
        // Values with no case fall to default and keep all panels hidden. No case shows
        // wirelessKeyPanel with passphrasePanel, or passwordPanel with privateKeyPassPanel, so
        // each shared Binding is wanted by at most one visible box at a time.
        switch ( (WirelessSecurity)securityComboBox.SelectedValue ) {
          case WirelessSecurity.wep:
          case WirelessSecurity.wep_shared:
            wirelessKeyPanel.Visible = true;
            break;
          case WirelessSecurity.wpa:
            encryptionPanel.Visible = true;
            passphrasePanel.Visible = true;
            break;
          case WirelessSecurity.wpa_key:
            encryptionPanel.Visible = true;
            wirelessKeyPanel.Visible = true;
            break;
          case WirelessSecurity.wpa2:
            passphrasePanel.Visible = true;
            break;
          case WirelessSecurity.wpa2_key:
            wirelessKeyPanel.Visible = true;
            break;
          case WirelessSecurity.eap_tls:
            encryptionPanel.Visible = true;
            identityPanel.Visible = true;
            privateKeyPassPanel.Visible = true;
            privateKeyPanel.Visible = true;
            caCertPanel.Visible = true;
            clCertPanel.Visible = true;
            break;
          case WirelessSecurity.eap_leap:
            encryptionPanel.Visible = true;
            identityPanel.Visible = true;
            passwordPanel.Visible = true;
            break;
          case WirelessSecurity.eap_fast:
            identityPanel.Visible = true;
            passwordPanel.Visible = true;
            pacPanel.Visible = true;
            break;
          case WirelessSecurity.peap_gtc:
            identityPanel.Visible = true;
            passwordPanel.Visible = true;
            break;
          case WirelessSecurity.peap_mschapv2:
            identityPanel.Visible = true;
            privateKeyPassPanel.Visible = true;
            caCertPanel.Visible = true;
            break;
          default:
            break;
        }
      }
    }

    /// <summary>
    /// Widens the drop-down list, never the closed combo, to fit its widest item. Example:
    /// DropDownWidth 201, items measuring 180 and 260 pixels, more items than MaxDropDownItems and
    /// a 17-pixel scrollbar give 277. Width only grows because it starts from the current
    /// DropDownWidth.
    /// </summary>
    private void AdjustWidthComboBox_DropDown( object sender, EventArgs e ) {
      ComboBox senderComboBox = sender as ComboBox;
      int width = senderComboBox.DropDownWidth;
      int newWidth = 0;
      // The scrollbar width is added to each item only when the list has more items than it can
      // show without scrolling.
      int vertScrollBarWidth = ( senderComboBox.Items.Count > senderComboBox.MaxDropDownItems ) ? SystemInformation.VerticalScrollBarWidth : 0;

      foreach ( object item in senderComboBox.Items ) {
        newWidth = TextRenderer.MeasureText( item.ToString(), senderComboBox.Font ).Width + vertScrollBarWidth;

        if ( newWidth > width ) {
          width = newWidth;
        }
      }

      senderComboBox.DropDownWidth = width;
    }

    /// <summary>
    /// Checked shows the text in plain form; unchecking, including the reset in the security
    /// handler, masks it again.
    /// </summary>
    private void showPrivateKeyPassCheckBox_CheckedChanged( object sender, EventArgs e ) {
      CheckBox check = sender as CheckBox;
      privateKeyPassTextBox.UseSystemPasswordChar = !check.Checked;
    }

    private void showWirelessKeyCheckBox_CheckedChanged( object sender, EventArgs e ) {
      CheckBox check = sender as CheckBox;
      wirelessKeyTextBox.UseSystemPasswordChar = !check.Checked;
    }

    private void showPassphraseCheckBox_CheckedChanged( object sender, EventArgs e ) {
      CheckBox check = sender as CheckBox;
      passphraseTextBox.UseSystemPasswordChar = !check.Checked;
    }

    private void showPasswordCheckBox_CheckedChanged( object sender, EventArgs e ) {
      CheckBox check = sender as CheckBox;
      passwordTextBox.UseSystemPasswordChar = !check.Checked;
    }

    /// <summary>
    /// SelectedItem is set before subscribing, so this programmatic selection is not written back;
    /// unsubscribing on hide stops the combo from changing connection while the panel is unused.
    /// </summary>
    private void encryptionPanel_VisibleChanged( object sender, EventArgs e ) {
      if ( encryptionPanel.Visible ) {
        encryptionComboBox.SelectedItem = connection.Encryption;
        encryptionComboBox.SelectedIndexChanged += encryptionComboBox_SelectedIndexChanged;
      }
      else {
        encryptionComboBox.SelectedIndexChanged -= encryptionComboBox_SelectedIndexChanged;
      }
    }

    private void encryptionComboBox_SelectedIndexChanged( object sender, EventArgs e ) {
      // The as cast yields null when the selected item is not a string.
      connection.Encryption = encryptionComboBox.SelectedItem as string;
    }

    /// <summary>
    /// passBinding is also used by passwordPanel_VisibleChanged; hiding clears this box's bindings.
    /// If Add throws ArgumentException, the box ends up with no bindings at all.
    /// </summary>
    private void privateKeyPassPanel_VisibleChanged( object sender, EventArgs e ) {
      if ( privateKeyPassPanel.Visible ) {
        try {
          privateKeyPassTextBox.DataBindings.Add( passBinding );
        }
        catch ( ArgumentException ) {
          privateKeyPassTextBox.DataBindings.Clear();
        }
      }
      else {
        privateKeyPassTextBox.DataBindings.Clear();
      }
    }

    /// <summary>
    /// keyBinding is also used by passphrasePanel_VisibleChanged; an ArgumentException from Add
    /// leaves this box unbound.
    /// </summary>
    private void wirelessKeyPanel_VisibleChanged( object sender, EventArgs e ) {
      if ( wirelessKeyPanel.Visible ) {
        try {
          wirelessKeyTextBox.DataBindings.Add( keyBinding );
        }
        catch ( ArgumentException ) {
          wirelessKeyTextBox.DataBindings.Clear();
        }
      }
      else {
        wirelessKeyTextBox.DataBindings.Clear();
      }
    }

    /// <summary>
    /// Same pattern as the wireless key panel, using the same keyBinding.
    /// </summary>
    private void passphrasePanel_VisibleChanged( object sender, EventArgs e ) {
      if ( passphrasePanel.Visible ) {
        try {
          passphraseTextBox.DataBindings.Add( keyBinding );
        }
        catch ( ArgumentException ) {
          passphraseTextBox.DataBindings.Clear();
        }
      }
      else {
        passphraseTextBox.DataBindings.Clear();
      }
    }

    /// <summary>
    /// Same pattern as the key password panel, using the same passBinding.
    /// </summary>
    private void passwordPanel_VisibleChanged( object sender, EventArgs e ) {
      if ( passwordPanel.Visible ) {
        try {
          passwordTextBox.DataBindings.Add( passBinding );
        }
        catch ( ArgumentException ) {
          passwordTextBox.DataBindings.Clear();
        }
      }
      else {
        passwordTextBox.DataBindings.Clear();
      }
    }

    /// <summary>
    /// Showing selects the only PAC entry and forces Encryption to the automatic PAC value; hiding
    /// puts back the encryption held when the dialog opened, dropping any other choice made
    /// meanwhile.
    /// </summary>
    private void pacPanel_VisibleChanged( object sender, EventArgs e ) {
      if ( pacPanel.Visible ) {
        pacComboBox.SelectedIndex = 0;
        connection.Encryption = NetConnection.AutomaticPAC.Value;
      }
      else {
        connection.Encryption = origConn.Encryption;
      }
    }

    /// <summary>
    /// Checking refills address, mask and gateway from origConn, checks static DNS and disables
    /// that checkbox, so static DNS cannot be turned off while static IP is on. Unchecking clears
    /// the three fields and re-enables the DNS checkbox but leaves it checked.
    /// </summary>
    private void staticIpCheckBox_CheckedChanged( object sender, EventArgs e ) {
      CheckBox checkBox = sender as CheckBox;
      connection.UseStaticIp = checkBox.Checked;

      staticIpPanel.Enabled = checkBox.Checked;
      staticDnsCheckBox.Enabled = !checkBox.Checked;

      if ( checkBox.Checked ) {
        staticDnsCheckBox.Checked = true;
        staticIpAddressControl.Text = origConn.IpAddress;
        netmaskIpAddressControl.Text = origConn.NetMask;
        gatewayIpAddressControl.Text = origConn.Gateway;
      }
      else {
        staticIpAddressControl.Clear();
        netmaskIpAddressControl.Clear();
        gatewayIpAddressControl.Clear();
      }
    }

    /// <summary>
    /// Checking refills both DNS fields from origConn; unchecking clears them, and UseStaticDns
    /// follows the box either way.
    /// </summary>
    private void staticDnsCheckBox_CheckedChanged( object sender, EventArgs e ) {
      CheckBox checkBox = sender as CheckBox;
      connection.UseStaticDns = checkBox.Checked;

      staticDnsPanel.Enabled = checkBox.Checked;

      if ( checkBox.Checked ) {
        primaryDnsIpAddressControl.Text = origConn.DNS1;
        secondaryDnsIpAddressControl.Text = origConn.DNS2;
      }
      else {
        primaryDnsIpAddressControl.Clear();
        secondaryDnsIpAddressControl.Clear();
      }
    }

    /// <summary>
    /// Clears the combo's bindings first so a previous SelectedValue binding does not stay attached
    /// across the data source change; any item other than "Speed &amp; Duplex" leaves the combo
    /// unbound.
    /// </summary>
    private void advPropListBox_SelectedIndexChanged( object sender, EventArgs e ) {
      advPropComboBox.DataBindings.Clear();

      if ( advPropListBox.SelectedItem.Equals( "Speed & Duplex" ) ) {
        advPropComboBox.DataSource = EnumHelper.GetBindingList<SpeedAndDuplex>();
        advPropComboBox.DisplayMember = "Display";
        advPropComboBox.ValueMember = "Value";
        advPropComboBox.DataBindings.Add( new Binding( "SelectedValue", connection as WiredConnection, "LinkSpeed", true, DataSourceUpdateMode.OnPropertyChanged ) );
      }
    }

    /// <summary>
    /// The designer gives the OK button no DialogResult, so this assignment is what closes the
    /// modal dialog; cancel uses the designer's DialogResult.Cancel and CancelButton.
    /// </summary>
    private void okButton_Click( object sender, EventArgs e ) {
      DialogResult = DialogResult.OK;
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing ) {
      // components holds the tooltip; it is disposed only on an explicit Dispose call, not from
      // the finalizer path.
      if ( disposing && ( components != null ) ) {
        components.Dispose();
      }

      base.Dispose( disposing );
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      cancelButton = new System.Windows.Forms.Button();
      okButton = new System.Windows.Forms.Button();
      tabControl = new System.Windows.Forms.TabControl();
      securityTabPage = new System.Windows.Forms.TabPage();
      securityComboBox = new System.Windows.Forms.ComboBox();
      label2 = new System.Windows.Forms.Label();
      dividerLabel1 = new System.Windows.Forms.Label();
      label1 = new System.Windows.Forms.Label();
      securitySettingsPanel = new System.Windows.Forms.FlowLayoutPanel();
      encryptionPanel = new System.Windows.Forms.Panel();
      encryptionComboBox = new System.Windows.Forms.ComboBox();
      label8 = new System.Windows.Forms.Label();
      identityPanel = new System.Windows.Forms.Panel();
      label3 = new System.Windows.Forms.Label();
      identityTextBox = new System.Windows.Forms.TextBox();
      privateKeyPassPanel = new System.Windows.Forms.Panel();
      privateKeyPassTextBox = new System.Windows.Forms.TextBox();
      label4 = new System.Windows.Forms.Label();
      showPrivateKeyPassCheckBox = new System.Windows.Forms.CheckBox();
      privateKeyPanel = new System.Windows.Forms.Panel();
      label5 = new System.Windows.Forms.Label();
      privateKeyComboBox = new System.Windows.Forms.ComboBox();
      caCertPanel = new System.Windows.Forms.Panel();
      label6 = new System.Windows.Forms.Label();
      caCertComboBox = new System.Windows.Forms.ComboBox();
      clCertPanel = new System.Windows.Forms.Panel();
      clCertComboBox = new System.Windows.Forms.ComboBox();
      label7 = new System.Windows.Forms.Label();
      wirelessKeyPanel = new System.Windows.Forms.Panel();
      wirelessKeyTextBox = new System.Windows.Forms.TextBox();
      label9 = new System.Windows.Forms.Label();
      showWirelessKeyCheckBox = new System.Windows.Forms.CheckBox();
      passphrasePanel = new System.Windows.Forms.Panel();
      passphraseTextBox = new System.Windows.Forms.TextBox();
      label10 = new System.Windows.Forms.Label();
      showPassphraseCheckBox = new System.Windows.Forms.CheckBox();
      passwordPanel = new System.Windows.Forms.Panel();
      passwordTextBox = new System.Windows.Forms.TextBox();
      label11 = new System.Windows.Forms.Label();
      showPasswordCheckBox = new System.Windows.Forms.CheckBox();
      pacPanel = new System.Windows.Forms.Panel();
      pacComboBox = new System.Windows.Forms.ComboBox();
      label12 = new System.Windows.Forms.Label();
      tcpIpTabPage = new System.Windows.Forms.TabPage();
      staticDnsPanel = new System.Windows.Forms.Panel();
      label21 = new System.Windows.Forms.Label();
      label22 = new System.Windows.Forms.Label();
      staticIpPanel = new System.Windows.Forms.Panel();
      label20 = new System.Windows.Forms.Label();
      label19 = new System.Windows.Forms.Label();
      label18 = new System.Windows.Forms.Label();
      staticDnsCheckBox = new System.Windows.Forms.CheckBox();
      staticIpCheckBox = new System.Windows.Forms.CheckBox();
      label17 = new System.Windows.Forms.Label();
      label13 = new System.Windows.Forms.Label();
      label14 = new System.Windows.Forms.Label();
      hostsTabPage = new System.Windows.Forms.TabPage();
      hostsTextBox = new System.Windows.Forms.TextBox();
      label15 = new System.Windows.Forms.Label();
      label16 = new System.Windows.Forms.Label();
      advancedTabPage = new System.Windows.Forms.TabPage();
      advPropComboBox = new System.Windows.Forms.ComboBox();
      advPropListBox = new System.Windows.Forms.ListBox();
      label26 = new System.Windows.Forms.Label();
      label25 = new System.Windows.Forms.Label();
      label23 = new System.Windows.Forms.Label();
      label24 = new System.Windows.Forms.Label();
      toolTip1 = new System.Windows.Forms.ToolTip( components );
      secondaryDnsIpAddressControl = new Brimelio.Controls.IPAddressControl();
      primaryDnsIpAddressControl = new Brimelio.Controls.IPAddressControl();
      gatewayIpAddressControl = new Brimelio.Controls.IPAddressControl();
      netmaskIpAddressControl = new Brimelio.Controls.IPAddressControl();
      staticIpAddressControl = new Brimelio.Controls.IPAddressControl();
      tabControl.SuspendLayout();
      securityTabPage.SuspendLayout();
      securitySettingsPanel.SuspendLayout();
      encryptionPanel.SuspendLayout();
      identityPanel.SuspendLayout();
      privateKeyPassPanel.SuspendLayout();
      privateKeyPanel.SuspendLayout();
      caCertPanel.SuspendLayout();
      clCertPanel.SuspendLayout();
      wirelessKeyPanel.SuspendLayout();
      passphrasePanel.SuspendLayout();
      passwordPanel.SuspendLayout();
      pacPanel.SuspendLayout();
      tcpIpTabPage.SuspendLayout();
      staticDnsPanel.SuspendLayout();
      staticIpPanel.SuspendLayout();
      hostsTabPage.SuspendLayout();
      advancedTabPage.SuspendLayout();
      SuspendLayout();
      // 
      // cancelButton
      // 
      cancelButton.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
      cancelButton.DialogResult = DialogResult.Cancel;
      cancelButton.Location = new System.Drawing.Point(297, 377);
      cancelButton.Name = "cancelButton";
      cancelButton.Size = new System.Drawing.Size(75, 23);
      cancelButton.TabIndex = 2;
      cancelButton.Text = "&Cancel";
      cancelButton.UseVisualStyleBackColor = true;
      // 
      // okButton
      // 
      okButton.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
      okButton.Location = new System.Drawing.Point(216, 377);
      okButton.Name = "okButton";
      okButton.Size = new System.Drawing.Size(75, 23);
      okButton.TabIndex = 1;
      okButton.Text = "&OK";
      okButton.UseVisualStyleBackColor = true;
      okButton.Click += okButton_Click;
      // 
      // tabControl
      //      
      tabControl.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
      tabControl.Controls.Add( securityTabPage );
      tabControl.Controls.Add( tcpIpTabPage );
      tabControl.Controls.Add( hostsTabPage );
      tabControl.Controls.Add( advancedTabPage );
      tabControl.Location = new System.Drawing.Point(12, 12);
      tabControl.Name = "tabControl";
      tabControl.SelectedIndex = 0;
      tabControl.Size = new System.Drawing.Size(360, 359);
      tabControl.TabIndex = 0;
      // 
      // securityTabPage
      // 
      securityTabPage.BackColor = System.Drawing.SystemColors.Control;
      securityTabPage.Controls.Add(securityComboBox);
      securityTabPage.Controls.Add(label2);
      securityTabPage.Controls.Add(dividerLabel1);
      securityTabPage.Controls.Add(label1);
      securityTabPage.Controls.Add(securitySettingsPanel);
      securityTabPage.Location = new System.Drawing.Point(4, 22);
      securityTabPage.Name = "securityTabPage";
      securityTabPage.Padding = new Padding(3);
      securityTabPage.Size = new System.Drawing.Size(352, 333);
      securityTabPage.TabIndex = 0;
      securityTabPage.Text = "Security";
      // 
      // securityComboBox
      // 
      securityComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      securityComboBox.FormattingEnabled = true;
      securityComboBox.Location = new System.Drawing.Point(96, 57);
      securityComboBox.Name = "securityComboBox";
      securityComboBox.Size = new System.Drawing.Size(235, 21);
      securityComboBox.TabIndex = 3;
      // 
      // label2
      // 
      label2.AutoSize = true;
      label2.Location = new System.Drawing.Point(15, 60);
      label2.Name = "label2";
      label2.Size = new System.Drawing.Size(75, 13);
      label2.TabIndex = 2;
      label2.Text = "Security Mode";
      // 
      // dividerLabel1
      // 
      dividerLabel1.BorderStyle = BorderStyle.Fixed3D;
      dividerLabel1.Location = new System.Drawing.Point(9, 40);
      dividerLabel1.Margin = new Padding(6, 12, 6, 12);
      dividerLabel1.Name = "dividerLabel1";
      dividerLabel1.Size = new System.Drawing.Size(334, 2);
      dividerLabel1.TabIndex = 1;
      dividerLabel1.Text = "-----";
      // 
      // label1
      // 
      label1.AutoSize = true;
      label1.Location = new System.Drawing.Point(15, 15);
      label1.Margin = new Padding(12, 12, 3, 0);
      label1.Name = "label1";
      label1.Size = new System.Drawing.Size(261, 13);
      label1.TabIndex = 0;
      label1.Text = "Specify the authentication and encryption parameters.";
      // 
      // securitySettingsPanel
      // 
      securitySettingsPanel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
      securitySettingsPanel.Controls.Add( encryptionPanel );
      securitySettingsPanel.Controls.Add( identityPanel );
      securitySettingsPanel.Controls.Add( privateKeyPassPanel );
      securitySettingsPanel.Controls.Add( privateKeyPanel );
      securitySettingsPanel.Controls.Add( caCertPanel );
      securitySettingsPanel.Controls.Add( clCertPanel );
      securitySettingsPanel.Controls.Add( wirelessKeyPanel );
      securitySettingsPanel.Controls.Add( passphrasePanel );
      securitySettingsPanel.Controls.Add( passwordPanel );
      securitySettingsPanel.Controls.Add( pacPanel );
      securitySettingsPanel.FlowDirection = FlowDirection.TopDown;
      securitySettingsPanel.Location = new System.Drawing.Point(3, 96);
      securitySettingsPanel.Margin = new Padding(3, 15, 3, 3);
      securitySettingsPanel.Name = "securitySettingsPanel";
      securitySettingsPanel.Size = new System.Drawing.Size(346, 234);
      securitySettingsPanel.TabIndex = 4;
      // 
      // encryptionPanel
      // 
      encryptionPanel.Controls.Add( encryptionComboBox );
      encryptionPanel.Controls.Add( label8 );
      encryptionPanel.Location = new System.Drawing.Point(3, 3);
      encryptionPanel.Name = "encryptionPanel";
      encryptionPanel.Size = new System.Drawing.Size(340, 33);
      encryptionPanel.TabIndex = 0;
      encryptionPanel.Visible = false;
      encryptionPanel.VisibleChanged += new EventHandler( encryptionPanel_VisibleChanged );
      // 
      // encryptionComboBox
      // 
      encryptionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      encryptionComboBox.FormattingEnabled = true;
      encryptionComboBox.Location = new System.Drawing.Point(98, 6);
      encryptionComboBox.Margin = new Padding(3, 6, 3, 6);
      encryptionComboBox.Name = "encryptionComboBox";
      encryptionComboBox.Size = new System.Drawing.Size(201, 21);
      encryptionComboBox.TabIndex = 1;
      // 
      // label8
      // 
      label8.AutoSize = true;
      label8.Location = new System.Drawing.Point(35, 9);
      label8.Name = "label8";
      label8.Size = new System.Drawing.Size(57, 13);
      label8.TabIndex = 0;
      label8.Text = "Encryption";
      label8.TextAlign = ContentAlignment.MiddleRight;
      // 
      // identityPanel
      // 
      identityPanel.Controls.Add( label3 );
      identityPanel.Controls.Add( identityTextBox );
      identityPanel.Location = new System.Drawing.Point(3, 42);
      identityPanel.Name = "identityPanel";
      identityPanel.Size = new System.Drawing.Size(340, 32);
      identityPanel.TabIndex = 1;
      identityPanel.Visible = false;
      // 
      // label3
      // 
      label3.AutoSize = true;
      label3.Location = new System.Drawing.Point(51, 8);
      label3.Name = "label3";
      label3.Size = new System.Drawing.Size(41, 13);
      label3.TabIndex = 0;
      label3.Text = "Identity";
      label3.TextAlign = ContentAlignment.MiddleRight;
      // 
      // identityTextBox
      // 
      identityTextBox.Location = new System.Drawing.Point(98, 6);
      identityTextBox.Margin = new Padding(3, 6, 3, 6);
      identityTextBox.Name = "identityTextBox";
      identityTextBox.Size = new System.Drawing.Size(201, 20);
      identityTextBox.TabIndex = 1;
      // 
      // privateKeyPassPanel
      // 
      privateKeyPassPanel.Controls.Add( privateKeyPassTextBox );
      privateKeyPassPanel.Controls.Add( label4 );
      privateKeyPassPanel.Controls.Add( showPrivateKeyPassCheckBox );
      privateKeyPassPanel.Location = new System.Drawing.Point(3, 80);
      privateKeyPassPanel.Name = "privateKeyPassPanel";
      privateKeyPassPanel.Size = new System.Drawing.Size(340, 32);
      privateKeyPassPanel.TabIndex = 2;
      privateKeyPassPanel.Visible = false;
      privateKeyPassPanel.VisibleChanged += new EventHandler( privateKeyPassPanel_VisibleChanged );
      // 
      // privateKeyPassTextBox
      // 
      privateKeyPassTextBox.Location = new System.Drawing.Point(98, 6);
      privateKeyPassTextBox.Margin = new Padding(3, 6, 3, 6);
      privateKeyPassTextBox.Name = "privateKeyPassTextBox";
      privateKeyPassTextBox.Size = new System.Drawing.Size(201, 20);
      privateKeyPassTextBox.TabIndex = 1;
      privateKeyPassTextBox.UseSystemPasswordChar = true;
      // 
      // label4
      // 
      label4.AutoSize = true;
      label4.Location = new System.Drawing.Point(18, 9);
      label4.Name = "label4";
      label4.Size = new System.Drawing.Size(74, 13);
      label4.TabIndex = 0;
      label4.Text = "Key Password";
      label4.TextAlign = ContentAlignment.MiddleRight;
      // 
      // showPrivateKeyPassCheckBox
      // 
      showPrivateKeyPassCheckBox.AutoSize = true;
      showPrivateKeyPassCheckBox.Location = new System.Drawing.Point(310, 9);
      showPrivateKeyPassCheckBox.Name = "showPrivateKeyPassCheckBox";
      showPrivateKeyPassCheckBox.Size = new System.Drawing.Size(15, 14);
      showPrivateKeyPassCheckBox.TabIndex = 2;
      toolTip1.SetToolTip( showPrivateKeyPassCheckBox, "Show password" );
      showPrivateKeyPassCheckBox.UseVisualStyleBackColor = true;
      showPrivateKeyPassCheckBox.CheckedChanged += new EventHandler( showPrivateKeyPassCheckBox_CheckedChanged );
      // 
      // privateKeyPanel
      // 
      privateKeyPanel.Controls.Add(label5);
      privateKeyPanel.Controls.Add(privateKeyComboBox);
      privateKeyPanel.Location = new System.Drawing.Point(3, 118);
      privateKeyPanel.Name = "privateKeyPanel";
      privateKeyPanel.Size = new System.Drawing.Size(340, 33);
      privateKeyPanel.TabIndex = 3;
      privateKeyPanel.Visible = false;
      // 
      // label5
      // 
      label5.AutoSize = true;
      label5.Location = new System.Drawing.Point(31, 9);
      label5.Name = "label5";
      label5.Size = new System.Drawing.Size(61, 13);
      label5.TabIndex = 0;
      label5.Text = "Private Key";
      label5.TextAlign = ContentAlignment.MiddleRight;
      // 
      // privateKeyComboBox
      // 
      privateKeyComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      privateKeyComboBox.FormattingEnabled = true;
      privateKeyComboBox.Location = new System.Drawing.Point(98, 6);
      privateKeyComboBox.Margin = new Padding(3, 6, 3, 6);
      privateKeyComboBox.Name = "privateKeyComboBox";
      privateKeyComboBox.Size = new System.Drawing.Size(201, 21);
      privateKeyComboBox.TabIndex = 1;
      privateKeyComboBox.DropDown += new EventHandler( AdjustWidthComboBox_DropDown );
      // 
      // caCertPanel
      // 
      caCertPanel.Controls.Add(label6);
      caCertPanel.Controls.Add(caCertComboBox);
      caCertPanel.Location = new System.Drawing.Point(3, 157);
      caCertPanel.Name = "caCertPanel";
      caCertPanel.Size = new System.Drawing.Size(340, 33);
      caCertPanel.TabIndex = 4;
      caCertPanel.Visible = false;
      // 
      // label6
      // 
      label6.AutoSize = true;
      label6.Location = new System.Drawing.Point(21, 9);
      label6.Name = "label6";
      label6.Size = new System.Drawing.Size(71, 13);
      label6.TabIndex = 0;
      label6.Text = "CA Certificate";
      label6.TextAlign = ContentAlignment.MiddleRight;
      // 
      // caCertComboBox
      // 
      caCertComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      caCertComboBox.FormattingEnabled = true;
      caCertComboBox.Location = new System.Drawing.Point(98, 6);
      caCertComboBox.Margin = new Padding(3, 6, 3, 6);
      caCertComboBox.Name = "caCertComboBox";
      caCertComboBox.Size = new System.Drawing.Size(201, 21);
      caCertComboBox.TabIndex = 1;
      caCertComboBox.DropDown += new EventHandler( AdjustWidthComboBox_DropDown );
      // 
      // clCertPanel
      // 
      clCertPanel.Controls.Add(clCertComboBox);
      clCertPanel.Controls.Add(label7);
      clCertPanel.Location = new System.Drawing.Point(3, 196);
      clCertPanel.Name = "clCertPanel";
      clCertPanel.Size = new System.Drawing.Size(340, 33);
      clCertPanel.TabIndex = 5;
      clCertPanel.Visible = false;
      // 
      // clCertComboBox
      // 
      clCertComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      clCertComboBox.FormattingEnabled = true;
      clCertComboBox.Location = new System.Drawing.Point(98, 6);
      clCertComboBox.Margin = new Padding(3, 6, 3, 6);
      clCertComboBox.Name = "clCertComboBox";
      clCertComboBox.Size = new System.Drawing.Size(201, 21);
      clCertComboBox.TabIndex = 1;
      clCertComboBox.DropDown += new EventHandler( AdjustWidthComboBox_DropDown );
      // 
      // label7
      // 
      label7.AutoSize = true;
      label7.Location = new System.Drawing.Point(9, 9);
      label7.Name = "label7";
      label7.Size = new System.Drawing.Size(83, 13);
      label7.TabIndex = 0;
      label7.Text = "Client Certificate";
      label7.TextAlign = ContentAlignment.MiddleRight;
      // 
      // wirelessKeyPanel
      // 
      wirelessKeyPanel.Controls.Add( wirelessKeyTextBox );
      wirelessKeyPanel.Controls.Add( label9 );
      wirelessKeyPanel.Controls.Add( showWirelessKeyCheckBox );
      wirelessKeyPanel.Location = new System.Drawing.Point(349, 3);
      wirelessKeyPanel.Name = "wirelessKeyPanel";
      wirelessKeyPanel.Size = new System.Drawing.Size(340, 32);
      wirelessKeyPanel.TabIndex = 6;
      wirelessKeyPanel.Visible = false;
      wirelessKeyPanel.VisibleChanged += new EventHandler( wirelessKeyPanel_VisibleChanged );
      // 
      // wirelessKeyTextBox
      // 
      wirelessKeyTextBox.Location = new System.Drawing.Point(98, 6);
      wirelessKeyTextBox.Margin = new Padding(3, 6, 3, 6);
      wirelessKeyTextBox.Name = "wirelessKeyTextBox";
      wirelessKeyTextBox.Size = new System.Drawing.Size(201, 20);
      wirelessKeyTextBox.TabIndex = 1;
      wirelessKeyTextBox.UseSystemPasswordChar = true;
      // 
      // label9
      // 
      label9.AutoSize = true;
      label9.Location = new System.Drawing.Point(67, 10);
      label9.Name = "label9";
      label9.Size = new System.Drawing.Size(25, 13);
      label9.TabIndex = 0;
      label9.Text = "Key";
      label9.TextAlign = ContentAlignment.MiddleRight;
      // 
      // showWirelessKeyCheckBox
      // 
      showWirelessKeyCheckBox.AutoSize = true;
      showWirelessKeyCheckBox.Location = new System.Drawing.Point(310, 9);
      showWirelessKeyCheckBox.Name = "showWirelessKeyCheckBox";
      showWirelessKeyCheckBox.Size = new System.Drawing.Size(15, 14);
      showWirelessKeyCheckBox.TabIndex = 2;
      toolTip1.SetToolTip( showWirelessKeyCheckBox, "Show password" );
      showWirelessKeyCheckBox.UseVisualStyleBackColor = true;
      showWirelessKeyCheckBox.CheckedChanged += new EventHandler( showWirelessKeyCheckBox_CheckedChanged );
      // 
      // passphrasePanel
      // 
      passphrasePanel.Controls.Add( passphraseTextBox );
      passphrasePanel.Controls.Add( label10 );
      passphrasePanel.Controls.Add( showPassphraseCheckBox );
      passphrasePanel.Location = new System.Drawing.Point(349, 41);
      passphrasePanel.Name = "passphrasePanel";
      passphrasePanel.Size = new System.Drawing.Size(340, 32);
      passphrasePanel.TabIndex = 7;
      passphrasePanel.Visible = false;
      passphrasePanel.VisibleChanged += new EventHandler( passphrasePanel_VisibleChanged );
      // 
      // passphraseTextBox
      // 
      passphraseTextBox.Location = new System.Drawing.Point(98, 6);
      passphraseTextBox.Margin = new Padding(3, 6, 3, 6);
      passphraseTextBox.Name = "passphraseTextBox";
      passphraseTextBox.Size = new System.Drawing.Size(201, 20);
      passphraseTextBox.TabIndex = 1;
      passphraseTextBox.UseSystemPasswordChar = true;
      // 
      // label10
      // 
      label10.AutoSize = true;
      label10.Location = new System.Drawing.Point(30, 9);
      label10.Name = "label10";
      label10.Size = new System.Drawing.Size(62, 13);
      label10.TabIndex = 0;
      label10.Text = "Passphrase";
      label10.TextAlign = ContentAlignment.MiddleRight;
      // 
      // showPassphraseCheckBox
      // 
      showPassphraseCheckBox.AutoSize = true;
      showPassphraseCheckBox.Location = new System.Drawing.Point(310, 9);
      showPassphraseCheckBox.Name = "showPassphraseCheckBox";
      showPassphraseCheckBox.Size = new System.Drawing.Size(15, 14);
      showPassphraseCheckBox.TabIndex = 2;
      toolTip1.SetToolTip( showPassphraseCheckBox, "Show password" );
      showPassphraseCheckBox.UseVisualStyleBackColor = true;
      showPassphraseCheckBox.CheckedChanged += new EventHandler( showPassphraseCheckBox_CheckedChanged );
      // 
      // passwordPanel
      // 
      passwordPanel.Controls.Add( passwordTextBox );
      passwordPanel.Controls.Add( label11 );
      passwordPanel.Controls.Add( showPasswordCheckBox );
      passwordPanel.Location = new System.Drawing.Point(349, 79);
      passwordPanel.Name = "passwordPanel";
      passwordPanel.Size = new System.Drawing.Size(340, 32);
      passwordPanel.TabIndex = 8;
      passwordPanel.Visible = false;
      passwordPanel.VisibleChanged += new EventHandler( passwordPanel_VisibleChanged );
      // 
      // passwordTextBox
      // 
      passwordTextBox.Location = new System.Drawing.Point(98, 6);
      passwordTextBox.Margin = new Padding(3, 6, 3, 6);
      passwordTextBox.Name = "passwordTextBox";
      passwordTextBox.Size = new System.Drawing.Size(201, 20);
      passwordTextBox.TabIndex = 1;
      passwordTextBox.UseSystemPasswordChar = true;
      // 
      // label11
      // 
      label11.AutoSize = true;
      label11.Location = new System.Drawing.Point(39, 9);
      label11.Name = "label11";
      label11.Size = new System.Drawing.Size(53, 13);
      label11.TabIndex = 0;
      label11.Text = "Password";
      label11.TextAlign = ContentAlignment.MiddleRight;
      // 
      // showPasswordCheckBox
      // 
      showPasswordCheckBox.AutoSize = true;
      showPasswordCheckBox.Location = new System.Drawing.Point(310, 9);
      showPasswordCheckBox.Name = "showPasswordCheckBox";
      showPasswordCheckBox.Size = new System.Drawing.Size(15, 14);
      showPasswordCheckBox.TabIndex = 2;
      toolTip1.SetToolTip( showPasswordCheckBox, "Show password" );
      showPasswordCheckBox.UseVisualStyleBackColor = true;
      showPasswordCheckBox.CheckedChanged += new EventHandler( showPasswordCheckBox_CheckedChanged );
      // 
      // pacPanel
      // 
      pacPanel.Controls.Add( pacComboBox );
      pacPanel.Controls.Add( label12 );
      pacPanel.Location = new System.Drawing.Point(349, 117);
      pacPanel.Name = "pacPanel";
      pacPanel.Size = new System.Drawing.Size(340, 33);
      pacPanel.TabIndex = 9;
      pacPanel.Visible = false;
      pacPanel.VisibleChanged += new EventHandler( pacPanel_VisibleChanged );
      // 
      // pacComboBox
      // 
      pacComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      pacComboBox.FormattingEnabled = true;
      pacComboBox.Location = new System.Drawing.Point(98, 6);
      pacComboBox.Margin = new Padding(3, 6, 3, 6);
      pacComboBox.Name = "pacComboBox";
      pacComboBox.Size = new System.Drawing.Size(201, 21);
      pacComboBox.TabIndex = 1;
      // 
      // label12
      // 
      label12.AutoSize = true;
      label12.Location = new System.Drawing.Point(64, 9);
      label12.Name = "label12";
      label12.Size = new System.Drawing.Size(28, 13);
      label12.TabIndex = 0;
      label12.Text = "PAC";
      label12.TextAlign = ContentAlignment.MiddleRight;
      // 
      // tcpIpTabPage
      // 
      tcpIpTabPage.BackColor = System.Drawing.SystemColors.Control;
      tcpIpTabPage.Controls.Add(staticDnsPanel);
      tcpIpTabPage.Controls.Add(staticIpPanel);
      tcpIpTabPage.Controls.Add(staticDnsCheckBox);
      tcpIpTabPage.Controls.Add(staticIpCheckBox);
      tcpIpTabPage.Controls.Add(label17);
      tcpIpTabPage.Controls.Add(label13);
      tcpIpTabPage.Controls.Add(label14);
      tcpIpTabPage.Location = new System.Drawing.Point(4, 22);
      tcpIpTabPage.Padding = new Padding(3);
      tcpIpTabPage.Name = "tcpIpTabPage";
      tcpIpTabPage.Size = new System.Drawing.Size(352, 333);
      tcpIpTabPage.TabIndex = 1;
      tcpIpTabPage.Text = "TCP/IP Properties";
      // 
      // staticDnsPanel
      // 
      staticDnsPanel.Controls.Add(label21);
      staticDnsPanel.Controls.Add(secondaryDnsIpAddressControl);
      staticDnsPanel.Controls.Add(primaryDnsIpAddressControl);
      staticDnsPanel.Controls.Add(label22);
      staticDnsPanel.Enabled = false;
      staticDnsPanel.Location = new System.Drawing.Point(25, 237);
      staticDnsPanel.Name = "staticDnsPanel";
      staticDnsPanel.Size = new System.Drawing.Size(302, 89);
      staticDnsPanel.TabIndex = 6;
      // 
      // label21
      // 
      label21.AutoSize = true;
      label21.Location = new System.Drawing.Point(17, 38);
      label21.Name = "label21";
      label21.Size = new System.Drawing.Size(75, 13);
      label21.TabIndex = 2;
      label21.Text = "Alternate DNS";
      // 
      // label22
      // 
      label22.AutoSize = true;
      label22.Location = new System.Drawing.Point(16, 12);
      label22.Name = "label22";
      label22.Size = new System.Drawing.Size(76, 13);
      label22.TabIndex = 0;
      label22.Text = "Preferred DNS";
      // 
      // staticIpPanel
      // 
      staticIpPanel.Controls.Add(label20);
      staticIpPanel.Controls.Add(label19);
      staticIpPanel.Controls.Add(gatewayIpAddressControl);
      staticIpPanel.Controls.Add(netmaskIpAddressControl);
      staticIpPanel.Controls.Add(staticIpAddressControl);
      staticIpPanel.Controls.Add(label18);
      staticIpPanel.Enabled = false;
      staticIpPanel.Location = new System.Drawing.Point(25, 93);
      staticIpPanel.Name = "staticIpPanel";
      staticIpPanel.Size = new System.Drawing.Size(302, 89);
      staticIpPanel.TabIndex = 3;
      // 
      // label20
      // 
      label20.AutoSize = true;
      label20.Location = new System.Drawing.Point(43, 64);
      label20.Name = "label20";
      label20.Size = new System.Drawing.Size(49, 13);
      label20.TabIndex = 4;
      label20.Text = "Gateway";
      // 
      // label19
      // 
      label19.AutoSize = true;
      label19.Location = new System.Drawing.Point(43, 38);
      label19.Name = "label19";
      label19.Size = new System.Drawing.Size(49, 13);
      label19.TabIndex = 2;
      label19.Text = "Netmask";
      // 
      // label18
      // 
      label18.AutoSize = true;
      label18.Location = new System.Drawing.Point(34, 12);
      label18.Name = "label18";
      label18.Size = new System.Drawing.Size(58, 13);
      label18.TabIndex = 0;
      label18.Text = "IP Address";
      // 
      // staticDnsCheckBox
      // 
      staticDnsCheckBox.AutoSize = true;
      staticDnsCheckBox.Location = new System.Drawing.Point(25, 214);
      staticDnsCheckBox.Name = "staticDnsCheckBox";
      staticDnsCheckBox.Size = new System.Drawing.Size(150, 17);
      staticDnsCheckBox.TabIndex = 5;
      staticDnsCheckBox.Text = "Use static DNS addresses";
      staticDnsCheckBox.UseVisualStyleBackColor = true;
      staticDnsCheckBox.CheckedChanged += new EventHandler( staticDnsCheckBox_CheckedChanged );
      // 
      // staticIpCheckBox
      // 
      staticIpCheckBox.AutoSize = true;
      staticIpCheckBox.Location = new System.Drawing.Point(25, 70);
      staticIpCheckBox.Name = "staticIpCheckBox";
      staticIpCheckBox.Size = new System.Drawing.Size(126, 17);
      staticIpCheckBox.TabIndex = 2;
      staticIpCheckBox.Text = "Use static IP address";
      staticIpCheckBox.UseVisualStyleBackColor = true;
      staticIpCheckBox.CheckedChanged += new EventHandler( staticIpCheckBox_CheckedChanged );
      // 
      // label17
      // 
      label17.BorderStyle = BorderStyle.Fixed3D;
      label17.Location = new System.Drawing.Point(9, 197);
      label17.Margin = new Padding(6, 12, 6, 12);
      label17.Name = "label17";
      label17.Size = new System.Drawing.Size(334, 2);
      label17.TabIndex = 4;
      label17.Text = "-----";
      // 
      // label13
      // 
      label13.BorderStyle = BorderStyle.Fixed3D;
      label13.Location = new System.Drawing.Point(9, 53);
      label13.Margin = new Padding(6, 12, 6, 12);
      label13.Name = "label13";
      label13.Size = new System.Drawing.Size(334, 2);
      label13.TabIndex = 1;
      label13.Text = "-----";
      // 
      // label14
      // 
      label14.AutoSize = true;
      label14.Location = new System.Drawing.Point(15, 15);
      label14.Margin = new Padding(12, 12, 3, 0);
      label14.Name = "label14";
      label14.Size = new System.Drawing.Size(313, 26);
      label14.TabIndex = 0;
      label14.Text = "Specify IP and DNS addresses.  These settings are automatically\r\nconfigured using DHCP by default.";
      // 
      // hostsTabPage
      // 
      hostsTabPage.BackColor = System.Drawing.SystemColors.Control;
      hostsTabPage.Controls.Add(hostsTextBox);
      hostsTabPage.Controls.Add(label15);
      hostsTabPage.Controls.Add(label16);
      hostsTabPage.Location = new System.Drawing.Point(4, 22);
      hostsTabPage.Padding = new Padding(3);
      hostsTabPage.Name = "hostsTabPage";
      hostsTabPage.Size = new System.Drawing.Size(352, 333);
      hostsTabPage.TabIndex = 2;
      hostsTabPage.Text = "Hosts";
      // 
      // hostsTextBox
      // 
      hostsTextBox.Location = new System.Drawing.Point(18, 70);
      hostsTextBox.Multiline = true;
      hostsTextBox.Name = "hostsTextBox";
      hostsTextBox.Size = new System.Drawing.Size(316, 249);
      hostsTextBox.TabIndex = 2;
      // 
      // label15
      // 
      label15.BorderStyle = BorderStyle.Fixed3D;
      label15.Location = new System.Drawing.Point(9, 53);
      label15.Margin = new Padding(6, 12, 6, 12);
      label15.Name = "label15";
      label15.Size = new System.Drawing.Size(334, 2);
      label15.TabIndex = 1;
      label15.Text = "-----";
      // 
      // label16
      // 
      label16.AutoSize = true;
      label16.Location = new System.Drawing.Point(15, 15);
      label16.Margin = new Padding(12, 12, 3, 0);
      label16.Name = "label16";
      label16.Size = new System.Drawing.Size(154, 26);
      label16.TabIndex = 0;
      label16.Text = "Define IP host entries.\r\n(Format: ip_address hostname)";
      // 
      // advancedTabPage
      //      
      advancedTabPage.BackColor = System.Drawing.SystemColors.Control;
      advancedTabPage.Controls.Add( advPropComboBox );
      advancedTabPage.Controls.Add( advPropListBox );
      advancedTabPage.Controls.Add( label26 );
      advancedTabPage.Controls.Add( label25 );
      advancedTabPage.Controls.Add( label23 );
      advancedTabPage.Controls.Add( label24 );
      advancedTabPage.Location = new System.Drawing.Point(4, 22);
      advancedTabPage.Name = "advancedTabPage";
      advancedTabPage.Padding = new Padding(3);
      advancedTabPage.Size = new System.Drawing.Size(352, 333);
      advancedTabPage.TabIndex = 3;
      advancedTabPage.Text = "Advanced";
      // 
      // advPropComboBox
      // 
      advPropComboBox.FormattingEnabled = true;
      advPropComboBox.Location = new System.Drawing.Point(185, 83);
      advPropComboBox.Name = "advPropComboBox";
      advPropComboBox.Size = new System.Drawing.Size(149, 21);
      advPropComboBox.TabIndex = 5;
      // 
      // advPropListBox
      // 
      advPropListBox.FormattingEnabled = true;
      advPropListBox.Location = new System.Drawing.Point(18, 83);
      advPropListBox.Name = "advPropListBox";
      advPropListBox.Size = new System.Drawing.Size(149, 225);
      advPropListBox.TabIndex = 3;
      // 
      // label26
      // 
      label26.AutoSize = true;
      label26.Location = new System.Drawing.Point(182, 67);
      label26.Name = "label26";
      label26.Size = new System.Drawing.Size(37, 13);
      label26.TabIndex = 4;
      label26.Text = "Value:";
      // 
      // label25
      // 
      label25.AutoSize = true;
      label25.Location = new System.Drawing.Point(15, 67);
      label25.Name = "label25";
      label25.Size = new System.Drawing.Size(49, 13);
      label25.TabIndex = 2;
      label25.Text = "Property:";
      // 
      // label23
      // 
      label23.BorderStyle = BorderStyle.Fixed3D;
      label23.Location = new System.Drawing.Point(9, 53);
      label23.Margin = new Padding(6, 12, 6, 12);
      label23.Name = "label23";
      label23.Size = new System.Drawing.Size(334, 2);
      label23.TabIndex = 1;
      label23.Text = "-----";
      // 
      // label24
      // 
      label24.AutoSize = true;
      label24.Location = new System.Drawing.Point(15, 15);
      label24.Margin = new Padding(12, 12, 3, 0);
      label24.Name = "label24";
      label24.Size = new System.Drawing.Size(299, 26);
      label24.TabIndex = 0;
      label24.Text = "The following properties are available for this network adapter.\r\nSelect the property and change its value on the right.";
      // 
      // secondaryDnsIpAddressControl
      // 
      secondaryDnsIpAddressControl.AllowInternalTab = false;
      secondaryDnsIpAddressControl.AutoHeight = true;
      secondaryDnsIpAddressControl.BackColor = System.Drawing.SystemColors.Window;
      secondaryDnsIpAddressControl.BorderStyle = BorderStyle.Fixed3D;
      secondaryDnsIpAddressControl.Cursor = Cursors.IBeam;
      secondaryDnsIpAddressControl.Location = new System.Drawing.Point(98, 35);
      secondaryDnsIpAddressControl.MinimumSize = new System.Drawing.Size(87, 20);
      secondaryDnsIpAddressControl.Name = "secondaryDnsIpAddressControl";
      secondaryDnsIpAddressControl.ReadOnly = false;
      secondaryDnsIpAddressControl.Size = new System.Drawing.Size(171, 20);
      secondaryDnsIpAddressControl.TabIndex = 3;
      secondaryDnsIpAddressControl.Text = "...";
      // 
      // primaryDnsIpAddressControl
      // 
      primaryDnsIpAddressControl.AllowInternalTab = false;
      primaryDnsIpAddressControl.AutoHeight = true;
      primaryDnsIpAddressControl.BackColor = System.Drawing.SystemColors.Window;
      primaryDnsIpAddressControl.BorderStyle = BorderStyle.Fixed3D;
      primaryDnsIpAddressControl.Cursor = Cursors.IBeam;
      primaryDnsIpAddressControl.Location = new System.Drawing.Point(98, 9);
      primaryDnsIpAddressControl.MinimumSize = new System.Drawing.Size(87, 20);
      primaryDnsIpAddressControl.Name = "primaryDnsIpAddressControl";
      primaryDnsIpAddressControl.ReadOnly = false;
      primaryDnsIpAddressControl.Size = new System.Drawing.Size(171, 20);
      primaryDnsIpAddressControl.TabIndex = 1;
      primaryDnsIpAddressControl.Text = "...";
      // 
      // gatewayIpAddressControl
      // 
      gatewayIpAddressControl.AllowInternalTab = false;
      gatewayIpAddressControl.AutoHeight = true;
      gatewayIpAddressControl.BackColor = System.Drawing.SystemColors.Window;
      gatewayIpAddressControl.BorderStyle = BorderStyle.Fixed3D;
      gatewayIpAddressControl.Cursor = Cursors.IBeam;
      gatewayIpAddressControl.Location = new System.Drawing.Point(98, 61);
      gatewayIpAddressControl.MinimumSize = new System.Drawing.Size(87, 20);
      gatewayIpAddressControl.Name = "gatewayIpAddressControl";
      gatewayIpAddressControl.ReadOnly = false;
      gatewayIpAddressControl.Size = new System.Drawing.Size(171, 20);
      gatewayIpAddressControl.TabIndex = 5;
      gatewayIpAddressControl.Text = "...";
      // 
      // netmaskIpAddressControl
      // 
      netmaskIpAddressControl.AllowInternalTab = false;
      netmaskIpAddressControl.AutoHeight = true;
      netmaskIpAddressControl.BackColor = System.Drawing.SystemColors.Window;
      netmaskIpAddressControl.BorderStyle = BorderStyle.Fixed3D;
      netmaskIpAddressControl.Cursor = Cursors.IBeam;
      netmaskIpAddressControl.Location = new System.Drawing.Point(98, 35);
      netmaskIpAddressControl.MinimumSize = new System.Drawing.Size(87, 20);
      netmaskIpAddressControl.Name = "netmaskIpAddressControl";
      netmaskIpAddressControl.ReadOnly = false;
      netmaskIpAddressControl.Size = new System.Drawing.Size(171, 20);
      netmaskIpAddressControl.TabIndex = 3;
      netmaskIpAddressControl.Text = "...";
      // 
      // staticIpAddressControl
      // 
      staticIpAddressControl.AllowInternalTab = false;
      staticIpAddressControl.AutoHeight = true;
      staticIpAddressControl.BackColor = System.Drawing.SystemColors.Window;
      staticIpAddressControl.BorderStyle = BorderStyle.Fixed3D;
      staticIpAddressControl.Cursor = Cursors.IBeam;
      staticIpAddressControl.Location = new System.Drawing.Point(98, 9);
      staticIpAddressControl.MinimumSize = new System.Drawing.Size(87, 20);
      staticIpAddressControl.Name = "staticIpAddressControl";
      staticIpAddressControl.ReadOnly = false;
      staticIpAddressControl.Size = new System.Drawing.Size(171, 20);
      staticIpAddressControl.TabIndex = 1;
      staticIpAddressControl.Text = "...";
      // 
      // ObderenNetConnectionForm
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      CancelButton = cancelButton;
      ClientSize = new System.Drawing.Size(384, 412);
      Controls.Add( tabControl );
      Controls.Add( okButton );
      Controls.Add( cancelButton );
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "ObderenNetConnectionForm";
      Text = DEFAULT_TITLE;
      Load += new EventHandler( ObderenNetConnectionForm_Load );
      tabControl.ResumeLayout(false);
      securityTabPage.ResumeLayout(false);
      securityTabPage.PerformLayout();
      securitySettingsPanel.ResumeLayout(false);
      encryptionPanel.ResumeLayout(false);
      encryptionPanel.PerformLayout();
      identityPanel.ResumeLayout(false);
      identityPanel.PerformLayout();
      privateKeyPassPanel.ResumeLayout(false);
      privateKeyPassPanel.PerformLayout();
      privateKeyPanel.ResumeLayout(false);
      privateKeyPanel.PerformLayout();
      caCertPanel.ResumeLayout(false);
      caCertPanel.PerformLayout();
      clCertPanel.ResumeLayout(false);
      clCertPanel.PerformLayout();
      wirelessKeyPanel.ResumeLayout(false);
      wirelessKeyPanel.PerformLayout();
      passphrasePanel.ResumeLayout(false);
      passphrasePanel.PerformLayout();
      passwordPanel.ResumeLayout(false);
      passwordPanel.PerformLayout();
      pacPanel.ResumeLayout(false);
      pacPanel.PerformLayout();
      tcpIpTabPage.ResumeLayout(false);
      tcpIpTabPage.PerformLayout();
      staticDnsPanel.ResumeLayout(false);
      staticDnsPanel.PerformLayout();
      staticIpPanel.ResumeLayout(false);
      staticIpPanel.PerformLayout();
      hostsTabPage.ResumeLayout(false);
      hostsTabPage.PerformLayout();
      advancedTabPage.ResumeLayout(false);
      advancedTabPage.PerformLayout();
      ResumeLayout(false);
    }

    #endregion
  }
}
