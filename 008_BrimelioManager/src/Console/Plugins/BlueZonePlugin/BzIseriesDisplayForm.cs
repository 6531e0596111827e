/*
 * Lets the user edit an iSeries display-session settings object through a two-tab dialog. When the
 * form loads, it fills the host drop-down with recently used hosts from the registry and copies
 * every setting into its control. Apply runs ValidateFields, copies the controls back into
 * _settings and writes the host list back to the registry. OK runs the same Apply path and closes
 * only when validation passed, which it learns through the _bValidated flag. CheckedChanged
 * handlers keep dependent controls enabled or disabled, and the two integer lists translate
 * between drop-down positions and stored values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Win32;

using Brimelio.Manager.Plugins.BlueZonePlugin.Console;
using Brimelio.Manager.Plugins.BlueZonePlugin.Properties;

namespace Brimelio.Manager.Plugins.BlueZonePlugin
{
	/// <summary>
	/// A fixed-size dialog whose Load, Apply and OK handlers share _settings, _rKey and
	/// _bValidated.
	/// </summary>
	public class BzIseriesDisplayForm : System.Windows.Forms.Form
	{
    /// <summary>
    /// Used as is only by the parameterless constructor. Replace it through the other constructor
    /// or the Settings setter before the form loads, because Load reads it.
    /// </summary>
    private BzIDisplaySettings _settings = new BzIDisplaySettings();
    /// <summary>
    /// Opened in Load and reused by Apply for the host list. If opening fails it stays null, and
    /// the host-list blocks, each wrapped in an empty catch, do nothing.
    /// </summary>
    private RegistryKey _rKey = null;

    /// <summary>
    /// Position i holds the seconds shown by item i of reconnectWaitComboBox. For example, a stored
    /// 10 gives IndexOf 6, which selects "10 secs". A value that is not in the list gives -1, so
    /// nothing is selected.
    /// </summary>
    private ArrayList ReconnectWaits = new ArrayList(new int[] {0, 1, 2, 3, 4, 5, 10});
    /// <summary>
    /// Seconds in the same order as retryIntervalComboBox items. For example, 900 is at position
    /// 10, which is "15 mins", and 3600 is at position 13, "1 hour". Load looks values up with
    /// IndexOf and Apply indexes back in, so both the list and the drop-down must change together.
    /// </summary>
    private ArrayList RetryIntervals = new ArrayList(new int[] {1, 2, 3, 4, 5, 10, 15, 30, 45, 60, 900, 1800, 2700, 3600});

    private string[] CodePages = new string[] {
      "Arabic (420)",
      "Austrian (273)",
      "Belgian (New) (500)",
      "Brazilian (275)",
      "Canadian Bilingual (37)",
      "Chinese (Simplified) DBCS (935)",
      "Chinese (Traditional) DBCS (937)",
      "Croatian (870)",
      "Czech (870)",
      "Danish (277)",
      "English (U.K.) (285)",
      "English (U.S.) (37)",
      "Finnish (278)",
      "French (297)",
      "German (273)",
      "Greek (875)",
      "Hungarian (870)",
      "International (500)",
      "Italian (280)",
      "Japanese English (281)",
      "Japanese English DBCS (931)",
      "Japanese Katakana (290)",
      "Japanese Katakana DBCS (5026)",
      " Japanese Latin (1027)",
      "Japanese Latin DBCS (5035)",
      "Korean DBCS (933)",
      "Latin 1 (1047)",
      "Netherlands (37)",
      "Norwegian (277)",
      "Polish (870)",
      "Portuguese (37)",
      "Romanian (870)",
      "Russian (1025)",
      "Serbian (870)",
      "Slovak (870)",
      "Slovenian (870)",
      "Spanish (284)",
      "Swedish (278)",
      "Swiss (New) (500)",
      "Turkish (New) (1026)"
    };

    /// <summary>
    /// Names the same languages at the same positions as CodePages, so one index chosen in either
    /// list points at the matching entry of the other.
    /// </summary>
    private string[] CodePagesWithEuro = new string[] {
      "Arabic (420)",
      "Austrian (1141)",
      "Belgian (New) (1148)",
      " Brazilian (275)",
      "Canadian (1140)",
      "Chinese (Simplified) DBCS (935)",
      "Chinese (Traditional) DBCS (937)",
      "Croatian (1153)",
      "Czech (1153)",
      "Danish (1142)",
      "English (U.K.) (1146)",
      "English (U.S.) (1140)",
      "Finnish (1143)",
      "French (1147)",
      "German (1141)",
      "Greek (4971)",
      "Hungarian (1153)",
      "International (1148)",
      "Italian (1144)",
      "Japanese English (281)",
      "Japanese English DBCS (931)",
      "Japanese Katakana (290)",
      "Japanese Katakana DBCS (5026)",
      "Japanese Latin (1027)",
      "Japanese Latin DBCS (5035)",
      "Korean DBCS (933)",
      "Latin 1 (1047)",
      "Netherlands (1140)",
      "Norwegian (1142)",
      "Polish (1153)",
      "Portuguese (1140)",
      "Romanian (1153)",
      "Russian (1154)",
      "Serbian (1153)",
      "Slovak (1153)",
      "Slovenian (1153)",
      "Spanish (1145)",
      "Swedish (1143)",
      "Swiss (New) (1148)",
      "Turkish (New) (1155)"
    };

    /// <summary>
    /// Set by ValidateFields. okButton_Click reads it after calling the Apply handler, which
    /// returns nothing.
    /// </summary>
    private bool _bValidated = false;
		private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TabPage connectionTabPage;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TabControl tabControl;
    private System.Windows.Forms.TextBox connNameTextBox;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label deviceNameLabel;
    private System.Windows.Forms.TextBox luNameTextBox;
    private Brimelio.Controls.NumericTextBox tcpPortTextBox;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.CheckBox enableTN5250ECheckBox;
    private Brimelio.Controls.NumericTextBox connTimerTextBox;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.CheckBox bypassFirewallCheckBox;
    private System.Windows.Forms.ComboBox backupHostComboBox;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.CheckBox desktopShortcutCheckBox;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Button applyButton;
    private System.Windows.Forms.TabPage emulationTabPage;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.CheckBox autoConnectCheckBox;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.CheckBox connectRetryCheckBox;
    private System.Windows.Forms.CheckBox autoCloseCheckBox;
    private System.Windows.Forms.CheckBox promptDisconnectCheckBox;
    private System.Windows.Forms.CheckBox autoReconnectCheckBox;
    private System.Windows.Forms.ComboBox retryIntervalComboBox;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.ComboBox maxRetriesComboBox;
    private System.Windows.Forms.ComboBox reconnectWaitComboBox;
    private System.Windows.Forms.Button autoDeviceNameButton;
    private System.Windows.Forms.GroupBox groupBox5;
    private System.Windows.Forms.GroupBox groupBox4;
    private System.Windows.Forms.GroupBox groupBox3;
    private System.Windows.Forms.CheckBox enableEuroCheckBox;
    private System.Windows.Forms.ComboBox codePageComboBox;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.ComboBox modelTypeComboBox;
    private System.Windows.Forms.Label ibmTerminalLabel;
    private System.Windows.Forms.GroupBox groupBox6;
    private System.Windows.Forms.TextBox terminalTypeTextBox;
    private System.Windows.Forms.Label typeLabel;
    private System.Windows.Forms.CheckBox customTerminalCheckBox;
    private System.Windows.Forms.RadioButton taAdvancedRadioButton;
    private System.Windows.Forms.RadioButton taNormalRadioButton;
    private System.Windows.Forms.RadioButton taDisabledRadioButton;
    private System.Windows.Forms.Label modelLabel;
    private System.Windows.Forms.TextBox terminalModelTextBox;
    private System.Windows.Forms.CheckBox retrieveHelpTextCheckBox;
    private System.Windows.Forms.CheckBox smartUpdatesCheckBox;
    private ComboBox hostAddressComboBox;
	
		/// <summary>
		/// Builds the controls only. They receive values from _settings later, in the Load handler.
		/// </summary>
		public BzIseriesDisplayForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

    /// <summary>
    /// Chains to this() so the controls exist before the settings object is stored.
    /// </summary>
    public BzIseriesDisplayForm(BzIDisplaySettings settings) : this()
    {
      _settings = settings;
    }

    /// <summary>
    /// Apply writes the edited values into the object held here, so callers read the result through
    /// this property after the dialog closes.
    /// </summary>
    public BzIDisplaySettings Settings
    {
      get { return _settings; }
      set { _settings = value; }
    }

    /// <summary>
    /// Checks fields in tab order and stops at the first failure. On failure it shows a message,
    /// switches to the owning tab, selects and focuses the field, and returns false. On success it
    /// may also change the form: it puts a new host at the head of the drop-down and fills an empty
    /// connection name.
    /// </summary>
    bool ValidateFields()
    {
      // Cleared first so an earlier successful run cannot let OK close the dialog after a later
      // failure.
      _bValidated = false;

      if (String.IsNullOrEmpty(hostAddressComboBox.Text))
      {
        MessageBox.Show(this, "Please specify a host address before proceeding.", 
          "Empty Host Address", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        tabControl.SelectedTab = connectionTabPage;
        hostAddressComboBox.SelectAll();
        hostAddressComboBox.Focus();
        return false;
      }

      // The new address goes to index 0 so Apply's host-list write stores it first. The check uses
      // string equality, so entries differing only in case are kept apart.
      if (!hostAddressComboBox.Items.Contains(hostAddressComboBox.Text))
      {
        hostAddressComboBox.Items.Insert(0, hostAddressComboBox.Text);
      }

      // An empty connection name takes the host address text, for example "myhost" for both.
      if (String.IsNullOrEmpty(connNameTextBox.Text))
      {
        if (String.IsNullOrEmpty(hostAddressComboBox.Text))
        {
          MessageBox.Show(this, "Please specify a connection name before proceeding.", 
            "Empty Connection Name", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          tabControl.SelectedTab = connectionTabPage;
          connNameTextBox.SelectAll();
          connNameTextBox.Focus();
          return false;
        }

        // Auto assign the connection name if only the host address has been specified.
        connNameTextBox.Text = hostAddressComboBox.Text;
      }

      if (String.IsNullOrEmpty(tcpPortTextBox.Text))
      {
        MessageBox.Show(this, "Please specify a TCP port before proceeding.", 
          "Empty TCP Port", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        tabControl.SelectedTab = connectionTabPage;
        tcpPortTextBox.SelectAll();
        tcpPortTextBox.Focus();
        return false;
      }

      if (String.IsNullOrEmpty(backupHostComboBox.Text))
      {
        MessageBox.Show(this, "Please specify a backup host before proceeding.", 
          "Empty Backup Host", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        tabControl.SelectedTab = connectionTabPage;
        backupHostComboBox.SelectAll();
        backupHostComboBox.Focus();
        return false;
      }

      if (String.IsNullOrEmpty(connTimerTextBox.Text))
      {
        MessageBox.Show(this, "Please specify a connection timer value before proceeding.", 
          "Empty Connection Timer", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        tabControl.SelectedTab = connectionTabPage;
        connTimerTextBox.SelectAll();
        connTimerTextBox.Focus();
        return false;
      }

      // A custom device needs both Type and Model. These two checks are on the emulation tab, not
      // the connection tab.
      if (customTerminalCheckBox.Checked && String.IsNullOrEmpty(terminalTypeTextBox.Text))
      {
        MessageBox.Show(this, "In order to specify a custom device, the 'Type' field must be" +
          "specified", "Empty Type Field", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        tabControl.SelectedTab = emulationTabPage;
        terminalTypeTextBox.SelectAll();
        terminalTypeTextBox.Focus();
        return false;
      }

      if (customTerminalCheckBox.Checked && String.IsNullOrEmpty(terminalModelTextBox.Text))
      {
        MessageBox.Show(this, "In order to specify a custom device, the 'Model' field must be" +
          "specified", "Empty Model Field", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        tabControl.SelectedTab = emulationTabPage;
        terminalModelTextBox.SelectAll();
        terminalModelTextBox.Focus();
        return false;
      }

      // Sets the flag and returns true in one expression.
      return (_bValidated = true);
    }

    /// <summary>
    /// Opens the registry key first, then builds the host list, then copies each setting into its
    /// control, and finally puts focus on the connection name.
    /// </summary>
    private void BzIseriesDisplayForm_Load(object sender, System.EventArgs e)
    {
      RegistryKey hostSubKey = null;

      string sHost = "";
      string[] sNames = null;

      try
      {
        // Opens the key or creates it under LocalMachine. A failure is reported in a message box
        // and loading continues without the key.
        _rKey = Registry.LocalMachine.CreateSubKey(Resources.PluginInstallationKey);
      }
      catch (Exception x)
      {
        MessageBox.Show("Exception occurred loading registry data. (" + x.Message + ")", "BlueZone Plugin Error");
      }
      
      // Retrieve MRU list
      try
      {
        hostSubKey = _rKey.CreateSubKey(Resources.HostsSubkey);

        hostAddressComboBox.Items.Clear();

        // Adds each non-empty value in the order GetValueNames returns them. A value that is not a
        // string fails the cast, and the empty catch stops filling at that point.
        if (hostSubKey.ValueCount > 0)
        {
          sNames = hostSubKey.GetValueNames();
          foreach (string sName in sNames)
          {
            if (!String.IsNullOrEmpty(sHost = (string)hostSubKey.GetValue(sName)))
            {
              hostAddressComboBox.Items.Add(sHost);
            }
          }
        }
      }
      catch {}

      // add the current address if not already in list
      hostAddressComboBox.Text = _settings.HostAddress;
      // Appends the current address when the registry list lacks it, so the saved host always
      // appears among the suggestions.
      if (!String.IsNullOrEmpty(_settings.HostAddress) &&
          !hostAddressComboBox.Items.Contains(_settings.HostAddress))
      {
        hostAddressComboBox.Items.Add(_settings.HostAddress);
      }

      // Set after the items are filled so suggestions come from those list items.
      hostAddressComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
      hostAddressComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;

      connNameTextBox.Text = _settings.ConnectionName;
      luNameTextBox.Text = _settings.LuName;
      tcpPortTextBox.Text = _settings.TcpPort.ToString();
      backupHostComboBox.Text = _settings.BackupConnectionName;

      enableTN5250ECheckBox.Checked = _settings.EnableTN5250E;

      connTimerTextBox.Text = _settings.ConnectionTimer.ToString();
      bypassFirewallCheckBox.Checked = _settings.BypassFirewall;

      autoConnectCheckBox.Checked = _settings.AutoConnect;
      autoReconnectCheckBox.Checked = _settings.AutoReconnect;
      // A wait not found in ReconnectWaits gives -1, which leaves the box empty.
      reconnectWaitComboBox.SelectedIndex = ReconnectWaits.IndexOf(_settings.ReconnectWait);

      promptDisconnectCheckBox.Checked = _settings.PromptDisconnect;
      autoCloseCheckBox.Checked = _settings.AutoClose;

      connectRetryCheckBox.Checked = _settings.ConnectRetry;
      // The stored count is the item index itself: 0 is "Unlimited" and n means n retries, up to
      // 100. A value outside 0..100 is rejected by SelectedIndex.
      maxRetriesComboBox.SelectedIndex = _settings.MaxRetries;
      retryIntervalComboBox.SelectedIndex = RetryIntervals.IndexOf(_settings.RetryInterval);

      // An index into the 11 terminal models, so valid values are 0..10.
      modelTypeComboBox.SelectedIndex = _settings.DefaultModelType;
      // Checking the box raises customTerminalCheckBox_CheckedChanged, which swaps the enabled
      // state of the model drop-down and the type and model text boxes.
      customTerminalCheckBox.Checked = _settings.CustomTerminal;
      terminalTypeTextBox.Text = _settings.TerminalType;
      terminalModelTextBox.Text = _settings.TerminalModel;

      // 0 means disabled and 2 means advanced; any other value shows as normal. Apply writes back
      // 0, 1 or 2, so a stored 5 becomes 1 on the next Apply.
      switch (_settings.TypeAhead)
      {
        case 0:
          taDisabledRadioButton.Checked = true;
          break;

        case 2:
          taAdvancedRadioButton.Checked = true;
          break;

        default:
          taNormalRadioButton.Checked = true;
          break;
      }
      smartUpdatesCheckBox.Checked = _settings.SmartUpdates;
      retrieveHelpTextCheckBox.Checked = _settings.RetrieveHelpText;

      desktopShortcutCheckBox.Checked = _settings.CreateDesktopShortcut;

      tabControl.SelectedTab = connectionTabPage;
      connNameTextBox.SelectAll();
      connNameTextBox.Focus();
    }

    /// <summary>
    /// The device-name label and text box are usable only while TN5250E is checked.
    /// </summary>
    private void enableTN5250ECheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
      deviceNameLabel.Enabled = (sender as CheckBox).Checked;
      luNameTextBox.Enabled = (sender as CheckBox).Checked;
    }

    /// <summary>
    /// Leaves _settings untouched when validation fails. Otherwise it copies every control into it,
    /// then saves the host list.
    /// </summary>
    private void applyButton_Click(object sender, System.EventArgs e)
    {
      if (!ValidateFields()) return;
      
      _settings.ConnectionName = connNameTextBox.Text;
      _settings.HostAddress = hostAddressComboBox.Text;
      _settings.LuName = luNameTextBox.Text;
      _settings.TcpPort = (short)tcpPortTextBox.IntValue;
      _settings.BackupConnectionName = backupHostComboBox.Text;

      _settings.EnableTN5250E = enableTN5250ECheckBox.Checked;

      _settings.ConnectionTimer = connTimerTextBox.IntValue;
      _settings.BypassFirewall = bypassFirewallCheckBox.Checked;

      _settings.AutoConnect = autoConnectCheckBox.Checked;
      _settings.AutoReconnect = autoReconnectCheckBox.Checked;
      // Skips the lookup when nothing is selected, so the previous wait is kept instead of
      // indexing with -1.
      if (reconnectWaitComboBox.SelectedIndex >= 0)
        _settings.ReconnectWait = (int)ReconnectWaits[reconnectWaitComboBox.SelectedIndex];

      _settings.PromptDisconnect = promptDisconnectCheckBox.Checked;
      _settings.AutoClose = autoCloseCheckBox.Checked;

      _settings.ConnectRetry = connectRetryCheckBox.Checked;
      _settings.MaxRetries = (short)maxRetriesComboBox.SelectedIndex;
      if (retryIntervalComboBox.SelectedIndex >= 0)
        _settings.RetryInterval = (int)RetryIntervals[retryIntervalComboBox.SelectedIndex];

      _settings.DefaultModelType = (byte)modelTypeComboBox.SelectedIndex;
      _settings.CustomTerminal = customTerminalCheckBox.Checked;
      _settings.TerminalType = terminalTypeTextBox.Text;
      _settings.TerminalModel = terminalModelTextBox.Text;

      // Reverses the Load mapping. For example, with Advanced checked the value is 2, and with
      // neither Disabled nor Advanced checked it is 1.
      _settings.TypeAhead = (byte)(taDisabledRadioButton.Checked ? 0 :
        taAdvancedRadioButton.Checked ? 2 : 1);
      _settings.SmartUpdates = smartUpdatesCheckBox.Checked;
      _settings.RetrieveHelpText = retrieveHelpTextCheckBox.Checked;

      _settings.CreateDesktopShortcut = desktopShortcutCheckBox.Checked;

      // save the host in the MRU
      try
      {
        // Writes value names MruPrefix plus 0 through 9 from the first ten drop-down items, so the
        // list order, with the newest host at index 0, decides which hosts are kept. Any registry
        // or index failure is absorbed by the empty catch after the settings have already been
        // applied.
        RegistryKey hostSubKey = _rKey.CreateSubKey(Resources.HostsSubkey);
        for (int ii = 0; ii < 10; ++ii)
        {
          hostSubKey.SetValue(Resources.MruPrefix + ii, hostAddressComboBox.Items[ii], RegistryValueKind.String);
        }
      }
      catch {}
    }

    /// <summary>
    /// Also runs when Enter is pressed, because okButton is the AcceptButton. It passes nulls since
    /// the Apply handler does not use its arguments.
    /// </summary>
    private void okButton_Click(object sender, System.EventArgs e)
    {
      applyButton_Click(null, null);

      // When validation fails the dialog stays open with focus on the field that failed.
      if (_bValidated)
      {
        this.DialogResult = DialogResult.OK;
        this.Close();
      }
    }

    /// <summary>
    /// Shared Enter handler for the connection-name and device-name boxes. Selecting all the text
    /// lets typing replace it.
    /// </summary>
    private void TextBox_Enter(object sender, System.EventArgs e)
    {
      TextBox tbox = sender as TextBox;
      tbox.SelectAll();
    }

    /// <summary>
    /// Auto-reconnect and auto-close exclude each other: checking one disables the other. The
    /// Enabled guard means only a box the user can reach changes its partner.
    /// </summary>
    private void autoReconnectCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
      if (autoReconnectCheckBox.Enabled)
      {
        autoCloseCheckBox.Enabled = !autoReconnectCheckBox.Checked;
      }
    }

    /// <summary>
    /// Checking auto-close also disables the reconnect wait, and unchecking it enables both again.
    /// For example: check auto-close, the two controls disable; uncheck it, they enable.
    /// </summary>
    private void autoCloseCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
      if (autoCloseCheckBox.Enabled)
      {
        autoReconnectCheckBox.Enabled = !autoCloseCheckBox.Checked;
        reconnectWaitComboBox.Enabled = !autoCloseCheckBox.Checked;
      }
    }

    /// <summary>
    /// Seeds the template form with the current device name and copies the result back only on OK,
    /// so Cancel keeps the old text.
    /// </summary>
    private void autoDeviceNameButton_Click(object sender, EventArgs e)
    {
      AutoDeviceNameForm form = new AutoDeviceNameForm();
      form.DeviceNameTemplate = luNameTextBox.Text;

      if (DialogResult.OK == form.ShowDialog())
      {
        luNameTextBox.Text = form.DeviceNameTemplate;
      }
    }

    /// <summary>
    /// Unchecked means a predefined IBM model is picked from the drop-down; checked means free-text
    /// type and model. The designer starts the text boxes disabled to match the unchecked state.
    /// </summary>
    private void customTerminalCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      ibmTerminalLabel.Enabled = !customTerminalCheckBox.Checked;
      modelTypeComboBox.Enabled = !customTerminalCheckBox.Checked;

      typeLabel.Enabled = customTerminalCheckBox.Checked;
      terminalTypeTextBox.Enabled = customTerminalCheckBox.Checked;

      modelLabel.Enabled = customTerminalCheckBox.Checked;
      terminalModelTextBox.Enabled = customTerminalCheckBox.Checked;
    }

		/// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // Disposes the components container, which holds the tooltip, only on an explicit Dispose
      // call.
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BzIseriesDisplayForm));
      this.connectionTabPage = new System.Windows.Forms.TabPage();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.retryIntervalComboBox = new System.Windows.Forms.ComboBox();
      this.label7 = new System.Windows.Forms.Label();
      this.maxRetriesComboBox = new System.Windows.Forms.ComboBox();
      this.reconnectWaitComboBox = new System.Windows.Forms.ComboBox();
      this.label3 = new System.Windows.Forms.Label();
      this.connectRetryCheckBox = new System.Windows.Forms.CheckBox();
      this.autoCloseCheckBox = new System.Windows.Forms.CheckBox();
      this.promptDisconnectCheckBox = new System.Windows.Forms.CheckBox();
      this.autoReconnectCheckBox = new System.Windows.Forms.CheckBox();
      this.autoConnectCheckBox = new System.Windows.Forms.CheckBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.hostAddressComboBox = new System.Windows.Forms.ComboBox();
      this.autoDeviceNameButton = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.connNameTextBox = new System.Windows.Forms.TextBox();
      this.enableTN5250ECheckBox = new System.Windows.Forms.CheckBox();
      this.label6 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.backupHostComboBox = new System.Windows.Forms.ComboBox();
      this.luNameTextBox = new System.Windows.Forms.TextBox();
      this.bypassFirewallCheckBox = new System.Windows.Forms.CheckBox();
      this.deviceNameLabel = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.tcpPortTextBox = new Brimelio.Controls.NumericTextBox();
      this.connTimerTextBox = new Brimelio.Controls.NumericTextBox();
      this.label4 = new System.Windows.Forms.Label();
      this.tabControl = new System.Windows.Forms.TabControl();
      this.emulationTabPage = new System.Windows.Forms.TabPage();
      this.groupBox6 = new System.Windows.Forms.GroupBox();
      this.retrieveHelpTextCheckBox = new System.Windows.Forms.CheckBox();
      this.smartUpdatesCheckBox = new System.Windows.Forms.CheckBox();
      this.groupBox5 = new System.Windows.Forms.GroupBox();
      this.taAdvancedRadioButton = new System.Windows.Forms.RadioButton();
      this.taNormalRadioButton = new System.Windows.Forms.RadioButton();
      this.taDisabledRadioButton = new System.Windows.Forms.RadioButton();
      this.groupBox4 = new System.Windows.Forms.GroupBox();
      this.modelLabel = new System.Windows.Forms.Label();
      this.terminalModelTextBox = new System.Windows.Forms.TextBox();
      this.terminalTypeTextBox = new System.Windows.Forms.TextBox();
      this.typeLabel = new System.Windows.Forms.Label();
      this.customTerminalCheckBox = new System.Windows.Forms.CheckBox();
      this.modelTypeComboBox = new System.Windows.Forms.ComboBox();
      this.ibmTerminalLabel = new System.Windows.Forms.Label();
      this.groupBox3 = new System.Windows.Forms.GroupBox();
      this.enableEuroCheckBox = new System.Windows.Forms.CheckBox();
      this.codePageComboBox = new System.Windows.Forms.ComboBox();
      this.label8 = new System.Windows.Forms.Label();
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.desktopShortcutCheckBox = new System.Windows.Forms.CheckBox();
      this.applyButton = new System.Windows.Forms.Button();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.connectionTabPage.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.tabControl.SuspendLayout();
      this.emulationTabPage.SuspendLayout();
      this.groupBox6.SuspendLayout();
      this.groupBox5.SuspendLayout();
      this.groupBox4.SuspendLayout();
      this.groupBox3.SuspendLayout();
      this.SuspendLayout();
      // 
      // connectionTabPage
      // 
      this.connectionTabPage.Controls.Add(this.groupBox2);
      this.connectionTabPage.Controls.Add(this.groupBox1);
      this.connectionTabPage.Location = new System.Drawing.Point(4, 22);
      this.connectionTabPage.Name = "connectionTabPage";
      this.connectionTabPage.Padding = new System.Windows.Forms.Padding(10);
      this.connectionTabPage.Size = new System.Drawing.Size(484, 429);
      this.connectionTabPage.TabIndex = 0;
      this.connectionTabPage.Text = "Connection";
      this.connectionTabPage.UseVisualStyleBackColor = true;
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.retryIntervalComboBox);
      this.groupBox2.Controls.Add(this.label7);
      this.groupBox2.Controls.Add(this.maxRetriesComboBox);
      this.groupBox2.Controls.Add(this.reconnectWaitComboBox);
      this.groupBox2.Controls.Add(this.label3);
      this.groupBox2.Controls.Add(this.connectRetryCheckBox);
      this.groupBox2.Controls.Add(this.autoCloseCheckBox);
      this.groupBox2.Controls.Add(this.promptDisconnectCheckBox);
      this.groupBox2.Controls.Add(this.autoReconnectCheckBox);
      this.groupBox2.Controls.Add(this.autoConnectCheckBox);
      this.groupBox2.Location = new System.Drawing.Point(15, 225);
      this.groupBox2.Margin = new System.Windows.Forms.Padding(5);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Padding = new System.Windows.Forms.Padding(5);
      this.groupBox2.Size = new System.Drawing.Size(454, 189);
      this.groupBox2.TabIndex = 1;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "Options";
      // 
      // retryIntervalComboBox
      // 
      this.retryIntervalComboBox.FormattingEnabled = true;
      this.retryIntervalComboBox.Items.AddRange(new object[] {
            "1 secs",
            "2 secs",
            "3 secs",
            "4 secs",
            "5 secs",
            "10 secs",
            "15 secs",
            "30 secs",
            "45 secs",
            "1 min",
            "15 mins",
            "30 mins",
            "45 mins",
            "1 hour"});
      this.retryIntervalComboBox.Location = new System.Drawing.Point(336, 142);
      this.retryIntervalComboBox.MaxDropDownItems = 14;
      this.retryIntervalComboBox.Name = "retryIntervalComboBox";
      this.retryIntervalComboBox.Size = new System.Drawing.Size(101, 21);
      this.retryIntervalComboBox.TabIndex = 9;
      this.toolTip.SetToolTip(this.retryIntervalComboBox, "The interval in seconds between retry attempts.");
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(219, 145);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(100, 13);
      this.label7.TabIndex = 8;
      this.label7.Text = "times, retrying every";
      // 
      // maxRetriesComboBox
      // 
      this.maxRetriesComboBox.FormattingEnabled = true;
      this.maxRetriesComboBox.Items.AddRange(new object[] {
                 "Unlimited",
                 "1",
                 "2",
                 "3",
                 "4",
                 "5",
                 "6",
                 "7",
                 "8",
                 "9",
                 "10",
                 "11",
                 "12",
                 "13",
                 "14",
                 "15",
                 "16",
                 "17",
                 "18",
                 "19",
                 "20",
                 "21",
                 "22",
                 "23",
                 "24",
                 "25",
                 "26",
                 "27",
                 "28",
                 "29",
                 "30",
                 "31",
                 "32",
                 "33",
                 "34",
                 "35",
                 "36",
                 "37",
                 "38",
                 "39",
                 "40",
                 "41",
                 "42",
                 "43",
                 "44",
                 "45",
                 "46",
                 "47",
                 "48",
                 "49",
                 "50",
                 "51",
                 "52",
                 "53",
                 "54",
                 "55",
                 "56",
                 "57",
                 "58",
                 "59",
                 "60",
                 "61",
                 "62",
                 "63",
                 "64",
                 "65",
                 "66",
                 "67",
                 "68",
                 "69",
                 "70",
                 "71",
                 "72",
                 "73",
                 "74",
                 "75",
                 "76",
                 "77",
                 "78",
                 "79",
                 "80",
                 "81",
                 "82",
                 "83",
                 "84",
                 "85",
                 "86",
                 "87",
                 "88",
                 "89",
                 "90",
                 "91",
                 "92",
                 "93",
                 "94",
                 "95",
                 "96",
                 "97",
                 "98",
                 "99",
                 "100"});
      this.maxRetriesComboBox.Location = new System.Drawing.Point(103, 142);
      this.maxRetriesComboBox.MaxDropDownItems = 29;
      this.maxRetriesComboBox.Name = "maxRetriesComboBox";
      this.maxRetriesComboBox.Size = new System.Drawing.Size(101, 21);
      this.maxRetriesComboBox.TabIndex = 7;
      this.toolTip.SetToolTip(this.maxRetriesComboBox, "Maximum number of retry attempts.");
      // 
      // reconnectWaitComboBox
      // 
      this.reconnectWaitComboBox.FormattingEnabled = true;
      this.reconnectWaitComboBox.Items.AddRange(new object[] {
            "0 secs",
            "1 secs",
            "2 secs",
            "3 secs",
            "4 secs",
            "5 secs",
            "10 secs"});
      this.reconnectWaitComboBox.Location = new System.Drawing.Point(336, 43);
      this.reconnectWaitComboBox.MaxDropDownItems = 25;
      this.reconnectWaitComboBox.Name = "reconnectWaitComboBox";
      this.reconnectWaitComboBox.Size = new System.Drawing.Size(101, 21);
      this.reconnectWaitComboBox.TabIndex = 2;
      this.toolTip.SetToolTip(this.reconnectWaitComboBox, "The number of seconds before reconnecting.");
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(31, 145);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(59, 13);
      this.label3.TabIndex = 6;
      this.label3.Text = "Retry up to";
      // 
      // connectRetryCheckBox
      // 
      this.connectRetryCheckBox.AutoSize = true;
      this.connectRetryCheckBox.Location = new System.Drawing.Point(11, 117);
      this.connectRetryCheckBox.Name = "connectRetryCheckBox";
      this.connectRetryCheckBox.Size = new System.Drawing.Size(97, 17);
      this.connectRetryCheckBox.TabIndex = 5;
      this.connectRetryCheckBox.Text = "Connect Retry:";
      this.toolTip.SetToolTip(this.connectRetryCheckBox, "If checked, BlueZone will retry to connect to the host the number of times select" +
              "ed.");
      this.connectRetryCheckBox.UseVisualStyleBackColor = true;
      // 
      // autoCloseCheckBox
      // 
      this.autoCloseCheckBox.AutoSize = true;
      this.autoCloseCheckBox.Location = new System.Drawing.Point(11, 93);
      this.autoCloseCheckBox.Name = "autoCloseCheckBox";
      this.autoCloseCheckBox.Size = new System.Drawing.Size(189, 17);
      this.autoCloseCheckBox.TabIndex = 4;
      this.autoCloseCheckBox.Text = "Auto-Close Session on &Disconnect";
      this.toolTip.SetToolTip(this.autoCloseCheckBox, "If checked, the BlueZone application will auto-close after disconnecting from the" +
              " host system.");
      this.autoCloseCheckBox.UseVisualStyleBackColor = true;
      this.autoCloseCheckBox.CheckedChanged += new System.EventHandler(this.autoCloseCheckBox_CheckedChanged);
      // 
      // promptDisconnectCheckBox
      // 
      this.promptDisconnectCheckBox.AutoSize = true;
      this.promptDisconnectCheckBox.Location = new System.Drawing.Point(11, 69);
      this.promptDisconnectCheckBox.Name = "promptDisconnectCheckBox";
      this.promptDisconnectCheckBox.Size = new System.Drawing.Size(131, 17);
      this.promptDisconnectCheckBox.TabIndex = 3;
      this.promptDisconnectCheckBox.Text = "&Prompt on Disconnect";
      this.toolTip.SetToolTip(this.promptDisconnectCheckBox, "If enabled, BlueZone will prompt to confirm disconnecting a host session,\r\nor when" +
              " the BlueZone application is closed with an active host session.");
      this.promptDisconnectCheckBox.UseVisualStyleBackColor = true;
      // 
      // autoReconnectCheckBox
      // 
      this.autoReconnectCheckBox.AutoSize = true;
      this.autoReconnectCheckBox.Location = new System.Drawing.Point(11, 45);
      this.autoReconnectCheckBox.Name = "autoReconnectCheckBox";
      this.autoReconnectCheckBox.Size = new System.Drawing.Size(290, 17);
      this.autoReconnectCheckBox.TabIndex = 1;
      this.autoReconnectCheckBox.Text = "Auto-&Reconnect Session (when Deactivated by Host) in";
      this.toolTip.SetToolTip(this.autoReconnectCheckBox, resources.GetString("autoReconnectCheckBox.ToolTip"));
      this.autoReconnectCheckBox.UseVisualStyleBackColor = true;
      this.autoReconnectCheckBox.CheckedChanged += new System.EventHandler(this.autoReconnectCheckBox_CheckedChanged);
      // 
      // autoConnectCheckBox
      // 
      this.autoConnectCheckBox.AutoSize = true;
      this.autoConnectCheckBox.Location = new System.Drawing.Point(11, 21);
      this.autoConnectCheckBox.Name = "autoConnectCheckBox";
      this.autoConnectCheckBox.Size = new System.Drawing.Size(131, 17);
      this.autoConnectCheckBox.TabIndex = 0;
      this.autoConnectCheckBox.Text = "Auto-Connect &Session";
      this.toolTip.SetToolTip(this.autoConnectCheckBox, "If checked, BlueZone will auto-connect the active session whenever it is launched" +
              ".");
      this.autoConnectCheckBox.UseVisualStyleBackColor = true;
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.hostAddressComboBox);
      this.groupBox1.Controls.Add(this.autoDeviceNameButton);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.Controls.Add(this.connNameTextBox);
      this.groupBox1.Controls.Add(this.enableTN5250ECheckBox);
      this.groupBox1.Controls.Add(this.label6);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.backupHostComboBox);
      this.groupBox1.Controls.Add(this.luNameTextBox);
      this.groupBox1.Controls.Add(this.bypassFirewallCheckBox);
      this.groupBox1.Controls.Add(this.deviceNameLabel);
      this.groupBox1.Controls.Add(this.label5);
      this.groupBox1.Controls.Add(this.tcpPortTextBox);
      this.groupBox1.Controls.Add(this.connTimerTextBox);
      this.groupBox1.Controls.Add(this.label4);
      this.groupBox1.Location = new System.Drawing.Point(15, 15);
      this.groupBox1.Margin = new System.Windows.Forms.Padding(5);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Padding = new System.Windows.Forms.Padding(5);
      this.groupBox1.Size = new System.Drawing.Size(454, 200);
      this.groupBox1.TabIndex = 0;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "TN5250 / TN5250E Connection";
      // 
      // hostAddressComboBox
      // 
      this.hostAddressComboBox.FormattingEnabled = true;
      this.hostAddressComboBox.Location = new System.Drawing.Point(107, 50);
      this.hostAddressComboBox.Name = "hostAddressComboBox";
      this.hostAddressComboBox.Size = new System.Drawing.Size(191, 21);
      this.hostAddressComboBox.TabIndex = 3;
      // 
      // autoDeviceNameButton
      // 
      this.autoDeviceNameButton.Location = new System.Drawing.Point(236, 77);
      this.autoDeviceNameButton.Name = "autoDeviceNameButton";
      this.autoDeviceNameButton.Size = new System.Drawing.Size(136, 23);
      this.autoDeviceNameButton.TabIndex = 6;
      this.autoDeviceNameButton.Text = "Automatic Device Name";
      this.toolTip.SetToolTip(this.autoDeviceNameButton, "Configure automatic device name generation.");
      this.autoDeviceNameButton.UseVisualStyleBackColor = true;
      this.autoDeviceNameButton.Click += new System.EventHandler(this.autoDeviceNameButton_Click);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(6, 25);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(95, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "&Connection Name:";
      // 
      // connNameTextBox
      // 
      this.connNameTextBox.Location = new System.Drawing.Point(107, 22);
      this.connNameTextBox.Name = "connNameTextBox";
      this.connNameTextBox.Size = new System.Drawing.Size(191, 20);
      this.connNameTextBox.TabIndex = 1;
      this.toolTip.SetToolTip(this.connNameTextBox, "Enter a unique name used to identify this set of Connection Settings.");
      this.connNameTextBox.Enter += new System.EventHandler(this.TextBox_Enter);
      // 
      // enableTN5250ECheckBox
      // 
      this.enableTN5250ECheckBox.AutoSize = true;
      this.enableTN5250ECheckBox.Location = new System.Drawing.Point(29, 137);
      this.enableTN5250ECheckBox.Name = "enableTN5250ECheckBox";
      this.enableTN5250ECheckBox.Size = new System.Drawing.Size(108, 17);
      this.enableTN5250ECheckBox.TabIndex = 11;
      this.enableTN5250ECheckBox.Text = "Enable TN5250E";
      this.toolTip.SetToolTip(this.enableTN5250ECheckBox, "Enable the TN5250E extensions. (Enabled by default and should not be changed.)");
      this.enableTN5250ECheckBox.UseVisualStyleBackColor = true;
      this.enableTN5250ECheckBox.CheckedChanged += new System.EventHandler(this.enableTN5250ECheckBox_CheckedChanged);
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(29, 133);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(72, 13);
      this.label6.TabIndex = 9;
      this.label6.Text = "&Backup Host:";
      this.label6.Visible = false;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(28, 53);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(73, 13);
      this.label2.TabIndex = 2;
      this.label2.Text = "&Host Address:";
      // 
      // backupHostComboBox
      // 
      this.backupHostComboBox.FormattingEnabled = true;
      this.backupHostComboBox.Items.AddRange(new object[] {
            "None"});
      this.backupHostComboBox.Location = new System.Drawing.Point(107, 135);
      this.backupHostComboBox.Name = "backupHostComboBox";
      this.backupHostComboBox.Size = new System.Drawing.Size(191, 21);
      this.backupHostComboBox.TabIndex = 10;
      this.backupHostComboBox.Text = "None";
      this.toolTip.SetToolTip(this.backupHostComboBox, "Specify a second host connection to use if this connection fails.");
      this.backupHostComboBox.Visible = false;
      // 
      // luNameTextBox
      // 
      this.luNameTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
      this.luNameTextBox.Location = new System.Drawing.Point(107, 79);
      this.luNameTextBox.MaxLength = 10;
      this.luNameTextBox.Name = "luNameTextBox";
      this.luNameTextBox.Size = new System.Drawing.Size(100, 20);
      this.luNameTextBox.TabIndex = 5;
      this.toolTip.SetToolTip(this.luNameTextBox, "The name of the device to which to connect. (Optional)");
      this.luNameTextBox.Enter += new System.EventHandler(this.TextBox_Enter);
      // 
      // bypassFirewallCheckBox
      // 
      this.bypassFirewallCheckBox.AutoSize = true;
      this.bypassFirewallCheckBox.Location = new System.Drawing.Point(236, 166);
      this.bypassFirewallCheckBox.Name = "bypassFirewallCheckBox";
      this.bypassFirewallCheckBox.Size = new System.Drawing.Size(98, 17);
      this.bypassFirewallCheckBox.TabIndex = 14;
      this.bypassFirewallCheckBox.Text = "Bypass Firewall";
      this.toolTip.SetToolTip(this.bypassFirewallCheckBox, "When enabled, this connection will bypass the global firewall settings\r\nand conne" +
              "ct directly to the host.");
      this.bypassFirewallCheckBox.UseVisualStyleBackColor = true;
      this.bypassFirewallCheckBox.Visible = false;
      // 
      // deviceNameLabel
      // 
      this.deviceNameLabel.AutoSize = true;
      this.deviceNameLabel.Location = new System.Drawing.Point(26, 82);
      this.deviceNameLabel.Name = "deviceNameLabel";
      this.deviceNameLabel.Size = new System.Drawing.Size(75, 13);
      this.deviceNameLabel.TabIndex = 4;
      this.deviceNameLabel.Text = "&Device Name:";
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(8, 167);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(93, 13);
      this.label5.TabIndex = 12;
      this.label5.Text = "Connection &Timer:";
      // 
      // tcpPortTextBox
      // 
      this.tcpPortTextBox.AllowSpace = false;
      this.tcpPortTextBox.Location = new System.Drawing.Point(107, 107);
      this.tcpPortTextBox.MaxLength = 5;
      this.tcpPortTextBox.Name = "tcpPortTextBox";
      this.tcpPortTextBox.Size = new System.Drawing.Size(60, 20);
      this.tcpPortTextBox.TabIndex = 8;
      this.toolTip.SetToolTip(this.tcpPortTextBox, "The TCP port to which to connect. (Default: 23)");
      // 
      // connTimerTextBox
      // 
      this.connTimerTextBox.AllowSpace = false;
      this.connTimerTextBox.Location = new System.Drawing.Point(107, 164);
      this.connTimerTextBox.MaxLength = 10;
      this.connTimerTextBox.Name = "connTimerTextBox";
      this.connTimerTextBox.Size = new System.Drawing.Size(60, 20);
      this.connTimerTextBox.TabIndex = 13;
      this.toolTip.SetToolTip(this.connTimerTextBox, "The maximum amount of time (in seconds) to for the connection to complete/timeout" +
              ".");
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(48, 110);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(53, 13);
      this.label4.TabIndex = 7;
      this.label4.Text = "&TCP Port:";
      // 
      // tabControl
      // 
      this.tabControl.Controls.Add(this.connectionTabPage);
      this.tabControl.Controls.Add(this.emulationTabPage);
      this.tabControl.Location = new System.Drawing.Point(12, 12);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.Size = new System.Drawing.Size(492, 455);
      this.tabControl.TabIndex = 0;
      // 
      // emulationTabPage
      // 
      this.emulationTabPage.Controls.Add(this.groupBox6);
      this.emulationTabPage.Controls.Add(this.groupBox5);
      this.emulationTabPage.Controls.Add(this.groupBox4);
      this.emulationTabPage.Controls.Add(this.groupBox3);
      this.emulationTabPage.Location = new System.Drawing.Point(4, 22);
      this.emulationTabPage.Name = "emulationTabPage";
      this.emulationTabPage.Padding = new System.Windows.Forms.Padding(10);
      this.emulationTabPage.Size = new System.Drawing.Size(484, 429);
      this.emulationTabPage.TabIndex = 1;
      this.emulationTabPage.Text = "5250 Emulation";
      this.emulationTabPage.UseVisualStyleBackColor = true;
      // 
      // groupBox6
      // 
      this.groupBox6.Controls.Add(this.retrieveHelpTextCheckBox);
      this.groupBox6.Controls.Add(this.smartUpdatesCheckBox);
      this.groupBox6.Location = new System.Drawing.Point(247, 125);
      this.groupBox6.Margin = new System.Windows.Forms.Padding(5);
      this.groupBox6.Name = "groupBox6";
      this.groupBox6.Padding = new System.Windows.Forms.Padding(5);
      this.groupBox6.Size = new System.Drawing.Size(222, 100);
      this.groupBox6.TabIndex = 2;
      this.groupBox6.TabStop = false;
      this.groupBox6.Text = "Write To Display";
      // 
      // retrieveHelpTextCheckBox
      // 
      this.retrieveHelpTextCheckBox.AutoSize = true;
      this.retrieveHelpTextCheckBox.Location = new System.Drawing.Point(12, 50);
      this.retrieveHelpTextCheckBox.Name = "retrieveHelpTextCheckBox";
      this.retrieveHelpTextCheckBox.Size = new System.Drawing.Size(140, 17);
      this.retrieveHelpTextCheckBox.TabIndex = 1;
      this.retrieveHelpTextCheckBox.Text = "Auto-Retrieve Help Text";
      this.retrieveHelpTextCheckBox.UseVisualStyleBackColor = true;
      // 
      // smartUpdatesCheckBox
      // 
      this.smartUpdatesCheckBox.AutoSize = true;
      this.smartUpdatesCheckBox.Location = new System.Drawing.Point(12, 26);
      this.smartUpdatesCheckBox.Name = "smartUpdatesCheckBox";
      this.smartUpdatesCheckBox.Size = new System.Drawing.Size(133, 17);
      this.smartUpdatesCheckBox.TabIndex = 0;
      this.smartUpdatesCheckBox.Text = "Smart Screen Updates";
      this.smartUpdatesCheckBox.UseVisualStyleBackColor = true;
      // 
      // groupBox5
      // 
      this.groupBox5.Controls.Add(this.taAdvancedRadioButton);
      this.groupBox5.Controls.Add(this.taNormalRadioButton);
      this.groupBox5.Controls.Add(this.taDisabledRadioButton);
      this.groupBox5.Location = new System.Drawing.Point(15, 125);
      this.groupBox5.Margin = new System.Windows.Forms.Padding(5);
      this.groupBox5.Name = "groupBox5";
      this.groupBox5.Padding = new System.Windows.Forms.Padding(5);
      this.groupBox5.Size = new System.Drawing.Size(222, 100);
      this.groupBox5.TabIndex = 1;
      this.groupBox5.TabStop = false;
      this.groupBox5.Text = "Keyboard Type Ahead";
      // 
      // taAdvancedRadioButton
      // 
      this.taAdvancedRadioButton.AutoSize = true;
      this.taAdvancedRadioButton.Location = new System.Drawing.Point(12, 68);
      this.taAdvancedRadioButton.Name = "taAdvancedRadioButton";
      this.taAdvancedRadioButton.Size = new System.Drawing.Size(146, 17);
      this.taAdvancedRadioButton.TabIndex = 2;
      this.taAdvancedRadioButton.TabStop = true;
      this.taAdvancedRadioButton.Text = "Advanced  -  Last Screen";
      this.taAdvancedRadioButton.UseVisualStyleBackColor = true;
      // 
      // taNormalRadioButton
      // 
      this.taNormalRadioButton.AutoSize = true;
      this.taNormalRadioButton.Location = new System.Drawing.Point(12, 45);
      this.taNormalRadioButton.Name = "taNormalRadioButton";
      this.taNormalRadioButton.Size = new System.Drawing.Size(132, 17);
      this.taNormalRadioButton.TabIndex = 1;
      this.taNormalRadioButton.TabStop = true;
      this.taNormalRadioButton.Text = "Normal  -  Next Screen";
      this.taNormalRadioButton.UseVisualStyleBackColor = true;
      // 
      // taDisabledRadioButton
      // 
      this.taDisabledRadioButton.AutoSize = true;
      this.taDisabledRadioButton.Location = new System.Drawing.Point(12, 21);
      this.taDisabledRadioButton.Name = "taDisabledRadioButton";
      this.taDisabledRadioButton.Size = new System.Drawing.Size(66, 17);
      this.taDisabledRadioButton.TabIndex = 0;
      this.taDisabledRadioButton.TabStop = true;
      this.taDisabledRadioButton.Text = "Disabled";
      this.taDisabledRadioButton.UseVisualStyleBackColor = true;
      // 
      // groupBox4
      // 
      this.groupBox4.Controls.Add(this.modelLabel);
      this.groupBox4.Controls.Add(this.terminalModelTextBox);
      this.groupBox4.Controls.Add(this.terminalTypeTextBox);
      this.groupBox4.Controls.Add(this.typeLabel);
      this.groupBox4.Controls.Add(this.customTerminalCheckBox);
      this.groupBox4.Controls.Add(this.modelTypeComboBox);
      this.groupBox4.Controls.Add(this.ibmTerminalLabel);
      this.groupBox4.Location = new System.Drawing.Point(15, 15);
      this.groupBox4.Margin = new System.Windows.Forms.Padding(5);
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.Padding = new System.Windows.Forms.Padding(5);
      this.groupBox4.Size = new System.Drawing.Size(454, 100);
      this.groupBox4.TabIndex = 0;
      this.groupBox4.TabStop = false;
      this.groupBox4.Text = "Default Screen Model Type";
      // 
      // modelLabel
      // 
      this.modelLabel.AutoSize = true;
      this.modelLabel.Enabled = false;
      this.modelLabel.Location = new System.Drawing.Point(325, 67);
      this.modelLabel.Name = "modelLabel";
      this.modelLabel.Size = new System.Drawing.Size(39, 13);
      this.modelLabel.TabIndex = 5;
      this.modelLabel.Text = "Model:";
      // 
      // terminalModelTextBox
      // 
      this.terminalModelTextBox.Enabled = false;
      this.terminalModelTextBox.Location = new System.Drawing.Point(370, 64);
      this.terminalModelTextBox.MaxLength = 3;
      this.terminalModelTextBox.Name = "terminalModelTextBox";
      this.terminalModelTextBox.Size = new System.Drawing.Size(60, 20);
      this.terminalModelTextBox.TabIndex = 6;
      // 
      // terminalTypeTextBox
      // 
      this.terminalTypeTextBox.Enabled = false;
      this.terminalTypeTextBox.Location = new System.Drawing.Point(248, 64);
      this.terminalTypeTextBox.MaxLength = 4;
      this.terminalTypeTextBox.Name = "terminalTypeTextBox";
      this.terminalTypeTextBox.Size = new System.Drawing.Size(60, 20);
      this.terminalTypeTextBox.TabIndex = 4;
      // 
      // typeLabel
      // 
      this.typeLabel.AutoSize = true;
      this.typeLabel.Enabled = false;
      this.typeLabel.Location = new System.Drawing.Point(208, 67);
      this.typeLabel.Name = "typeLabel";
      this.typeLabel.Size = new System.Drawing.Size(34, 13);
      this.typeLabel.TabIndex = 3;
      this.typeLabel.Text = "Type:";
      // 
      // customTerminalCheckBox
      // 
      this.customTerminalCheckBox.AutoSize = true;
      this.customTerminalCheckBox.Location = new System.Drawing.Point(12, 66);
      this.customTerminalCheckBox.Name = "customTerminalCheckBox";
      this.customTerminalCheckBox.Size = new System.Drawing.Size(129, 17);
      this.customTerminalCheckBox.TabIndex = 2;
      this.customTerminalCheckBox.Text = "Use Custome Device:";
      this.customTerminalCheckBox.UseVisualStyleBackColor = true;
      this.customTerminalCheckBox.CheckedChanged += new System.EventHandler(this.customTerminalCheckBox_CheckedChanged);
      // 
      // modelTypeComboBox
      // 
      this.modelTypeComboBox.FormattingEnabled = true;
      this.modelTypeComboBox.Items.AddRange(new object[] {
            "IBM-3179-2  (24 x 80 Color)",
            "IBM-3180-2  (27 x 132 Monochrome)",
            "IBM-3196-A1  (24 x 80 Monochrome)",
            "IBM-3477-FC  (27 x 132 Color)",
            "IBM-3477-FG  (27 x 132 Monochrome)",
            "IBM-5251-11  (24 x 80 Monochrome)",
            "IBM-5291-1  (24 x 80 Monochrome)",
            "IBM-5292-2  (24 x 80 Color)",
            "IBM-5555-B01  (24 x 80 DBCS Monochrome)",
            "IBM-5555-C01  (27 x 132 DBCS Color)",
            "IBM-5555-C01  (24 x 80 DBCS Color)"});
      this.modelTypeComboBox.Location = new System.Drawing.Point(170, 21);
      this.modelTypeComboBox.Name = "modelTypeComboBox";
      this.modelTypeComboBox.Size = new System.Drawing.Size(260, 21);
      this.modelTypeComboBox.TabIndex = 1;
      // 
      // ibmTerminalLabel
      // 
      this.ibmTerminalLabel.AutoSize = true;
      this.ibmTerminalLabel.Location = new System.Drawing.Point(9, 24);
      this.ibmTerminalLabel.Name = "ibmTerminalLabel";
      this.ibmTerminalLabel.Size = new System.Drawing.Size(72, 13);
      this.ibmTerminalLabel.TabIndex = 0;
      this.ibmTerminalLabel.Text = "IBM Terminal:";
      // 
      // groupBox3
      // 
      this.groupBox3.Controls.Add(this.enableEuroCheckBox);
      this.groupBox3.Controls.Add(this.codePageComboBox);
      this.groupBox3.Controls.Add(this.label8);
      this.groupBox3.Location = new System.Drawing.Point(15, 235);
      this.groupBox3.Margin = new System.Windows.Forms.Padding(5);
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.Padding = new System.Windows.Forms.Padding(5);
      this.groupBox3.Size = new System.Drawing.Size(454, 100);
      this.groupBox3.TabIndex = 3;
      this.groupBox3.TabStop = false;
      this.groupBox3.Text = "Translation";
      this.groupBox3.Visible = false;
      // 
      // enableEuroCheckBox
      // 
      this.enableEuroCheckBox.AutoSize = true;
      this.enableEuroCheckBox.Location = new System.Drawing.Point(12, 66);
      this.enableEuroCheckBox.Name = "enableEuroCheckBox";
      this.enableEuroCheckBox.Size = new System.Drawing.Size(124, 17);
      this.enableEuroCheckBox.TabIndex = 2;
      this.enableEuroCheckBox.Text = "Enable Euro Support";
      this.enableEuroCheckBox.UseVisualStyleBackColor = true;
      // 
      // codePageComboBox
      // 
      this.codePageComboBox.FormattingEnabled = true;
      this.codePageComboBox.Items.AddRange(new object[] {
                 "Arabic (420)",
                 "Austrian (273)",
                 "Belgian (New) (500)",
                 "Brazilian (275)",
                 "Canadian Bilingual (37)",
                 "Chinese (Simplified) DBCS (935)",
                 "Chinese (Traditional) DBCS (937)",
                 "Croatian (870)",
                 "Czech (870)",
                 "Danish (277)",
                 "English (U.K.) (285)",
                 "English (U.S.) (37)",
                 "Finnish (278)",
                 "French (297)",
                 "German (273)",
                 "Greek (875)",
                 "Hungarian (870)",
                 "International (500)",
                 "Italian (280)",
                 "Japanese English (281)",
                 "Japanese English DBCS (931)",
                 "Japanese Katakana (290)",
                 "Japanese Katakana DBCS (5026)",
                 "Japanese Latin (1027)",
                 "Japanese Latin DBCS (5035)",
                 "Korean DBCS (933)",
                 "Latin 1 (1047)",
                 "Netherlands (37)",
                 "Norwegian (277)",
                 "Polish (870)",
                 "Portuguese (37)",
                 "Romanian (870)",
                 "Russian (1025)",
                 "Serbian (870)",
                 "Slovak (870)",
                 "Slovenian (870)",
                 "Spanish (284)",
                 "Swedish (278)",
                 "Swiss (New) (500)",
                 "Turkish (New) (1026)"});
      this.codePageComboBox.Location = new System.Drawing.Point(12, 39);
      this.codePageComboBox.Name = "codePageComboBox";
      this.codePageComboBox.Size = new System.Drawing.Size(230, 21);
      this.codePageComboBox.TabIndex = 1;
      // 
      // label8
      // 
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(9, 22);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(96, 13);
      this.label8.TabIndex = 0;
      this.label8.Text = "Language (CCSID)";
      // 
      // cancelButton
      // 
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point(348, 473);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(75, 23);
      this.cancelButton.TabIndex = 2;
      this.cancelButton.Text = "&Cancel";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // okButton
      // 
      this.okButton.Location = new System.Drawing.Point(267, 473);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(75, 23);
      this.okButton.TabIndex = 1;
      this.okButton.Text = "&OK";
      this.okButton.UseVisualStyleBackColor = true;
      this.okButton.Click += new System.EventHandler(this.okButton_Click);
      // 
      // desktopShortcutCheckBox
      // 
      this.desktopShortcutCheckBox.AutoSize = true;
      this.desktopShortcutCheckBox.Location = new System.Drawing.Point(31, 477);
      this.desktopShortcutCheckBox.Name = "desktopShortcutCheckBox";
      this.desktopShortcutCheckBox.Size = new System.Drawing.Size(143, 17);
      this.desktopShortcutCheckBox.TabIndex = 4;
      this.desktopShortcutCheckBox.Text = "Create Desktop Shortcut";
      this.toolTip.SetToolTip(this.desktopShortcutCheckBox, "Create a shortcut for the session on the user\'s desktop.");
      this.desktopShortcutCheckBox.UseVisualStyleBackColor = true;
      // 
      // applyButton
      // 
      this.applyButton.Location = new System.Drawing.Point(429, 473);
      this.applyButton.Name = "applyButton";
      this.applyButton.Size = new System.Drawing.Size(75, 23);
      this.applyButton.TabIndex = 3;
      this.applyButton.Text = "&Apply";
      this.applyButton.UseVisualStyleBackColor = true;
      this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
      // 
      // BzIseriesDisplayForm
      // 
      this.AcceptButton = this.okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(516, 508);
      this.Controls.Add(this.applyButton);
      this.Controls.Add(this.desktopShortcutCheckBox);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.tabControl);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "BzIseriesDisplayForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "BlueZone iSeries Display Session Configuration";
      this.Load += new System.EventHandler(this.BzIseriesDisplayForm_Load);
      this.connectionTabPage.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.tabControl.ResumeLayout(false);
      this.emulationTabPage.ResumeLayout(false);
      this.groupBox6.ResumeLayout(false);
      this.groupBox6.PerformLayout();
      this.groupBox5.ResumeLayout(false);
      this.groupBox5.PerformLayout();
      this.groupBox4.ResumeLayout(false);
      this.groupBox4.PerformLayout();
      this.groupBox3.ResumeLayout(false);
      this.groupBox3.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
	}
}
