using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Plugins.NxcVMwarePlugin.Properties;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.NxcVMwarePlugin {
  /// <summary>
  /// This class defines the VMware View Connection Configuration Form.
  /// </summary>
  public partial class VMwareConfigForm : Form {

    #region Members

    /// <summary>
    /// Holds the original VMwareConnection.
    /// </summary>
    private VMwareConnection originalSettings;

    /// <summary>
    /// Holds the VMwareConnection.
    /// </summary>
    private VMwareConnection settings;

    /// <summary>
    /// Holds the valid state of the form.
    /// </summary>
    private Boolean valid;

    #endregion

    #region Properties

    /// <summary>
    /// Get the original VMware View connection settings.
    /// </summary>
    public VMwareConnection OriginalSettings {
      get { return originalSettings; }
    }

    /// <summary>
    /// Get and set the VMware View connection settings.
    /// </summary>
    public VMwareConnection Settings {
      get { return settings; }
      set {
        // A null value is replaced by a new connection, so both fields are non-null after any
        // assignment. Edits go to a clone, which leaves the original untouched for the
        // ValuesChanged comparison and for a cancelled dialog.
        originalSettings = value ?? new VMwareConnection();
        settings = (VMwareConnection)originalSettings.Clone();
      }
    }

    /// <summary>
    /// Gets whether any values have changed.
    /// </summary>
    public Boolean ValuesChanged {
      // Both null gives false, and exactly one null gives true. Otherwise the result is true when
      // Equals reports a difference between the original and the edited clone.
      get { return originalSettings != null ? settings != null ? !originalSettings.Equals(settings) : true : settings != null ? true : false; }
    }

    /// <summary>
    /// Gets and sets whether all values are valid.
    /// </summary>
    public Boolean Valid {
      get { return valid; }
      set { valid = value; }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Out VMware config form constructor.
    /// </summary>
    public VMwareConfigForm() {
      InitializeComponent();
      ActiveControl = connectionTextBox;
      Settings = new VMwareConnection();
    }

    /// <summary>
    /// Out VMware config form constructor.
    /// </summary>
    /// <param name="settings">VMware View connection settings to display.</param>
    public VMwareConfigForm(VMwareConnection settings)
      : this() {
      // The chained constructor has already installed an empty connection. This replaces it, so
      // bindings made in Load attach to the supplied settings' clone.
      Settings = settings;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Checks the form on the close button click to determin if it is valid.
    /// </summary>
    /// <returns>True or False if the form is valid.</returns>
    private Boolean ValidateForm() {
      // The check compares the untrimmed text of both boxes. It is skipped when stored credentials
      // are off, so mismatched boxes pass in that case.
      if (useStoredCredentialsCheckBox.Checked && !passwordTextBox.Text.Equals(confirmPasswordTextBox.Text)) {
        tabControl.SelectedTab = logonTabPage;
        passwordTextBox.SelectAll();
        passwordTextBox.Focus();
        MessageBox.Show(this, "The confirmation password does not match.\r\nPlease enter the same password into both fields.", @"Password Not Confirmed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }
      // The password is not data-bound, so it reaches the settings only here, after the match
      // check. It is trimmed: "pw " is stored as "pw".
      settings.Password = passwordTextBox.Text.Trim();
      // A newly typed server is added to the list so that okButton_Click copies it into the saved
      // history.
      if (!StringExtensions.IsEmpty(serverComboBox.Text) && !serverComboBox.Items.Contains(serverComboBox.Text))
        serverComboBox.Items.Add(serverComboBox.Text);
      return true;
    }

    /// <summary>
    /// Setup the controls when the form loads.
    /// </summary>
    private void VMwareConfig_Load(object sender, EventArgs e) {
      // A missing history is created and saved once, so okButton_Click can always call Clear and
      // Add on it.
      if (Properties.Settings.Default.ServerHistory == null) {
        Properties.Settings.Default.ServerHistory = new System.Collections.ArrayList();
        Properties.Settings.Default.Save();
      }
      else if (Properties.Settings.Default.ServerHistory.Count > 0) {
        serverComboBox.Items.AddRange(Properties.Settings.Default.ServerHistory.ToArray());
      }
      // The connection's own server is kept in the drop-down even when the history lacks it.
      if (!StringExtensions.IsEmpty(Settings.ServerUrl) && !serverComboBox.Items.Contains(Settings.ServerUrl))
        serverComboBox.Items.Add(Settings.ServerUrl);
      connectionTextBox.DataBindings.Add("Text", settings, @"ConnectionName", true, DataSourceUpdateMode.OnPropertyChanged);
      desktopNameTextBox.DataBindings.Add("Text", settings, @"DesktopName", true, DataSourceUpdateMode.OnPropertyChanged);
      serverComboBox.DataBindings.Add("Text", settings, @"ServerUrl", true, DataSourceUpdateMode.OnPropertyChanged);
      useStoredCredentialsCheckBox.DataBindings.Add("Checked", settings, @"UseStoredCredentials", true, DataSourceUpdateMode.OnPropertyChanged);
      domainTextBox.DataBindings.Add("Text", settings, @"Domain", true, DataSourceUpdateMode.OnPropertyChanged);
      usernameTextBox.DataBindings.Add("Text", settings, @"Username", true, DataSourceUpdateMode.OnPropertyChanged);
      // Both boxes start with the same value, so an untouched password passes the confirmation
      // check.
      passwordTextBox.Text = confirmPasswordTextBox.Text = settings.Password;
      displayModeComboBox.DataSource = EnumHelper.GetBindingList<DisplayMode>();
      displayModeComboBox.DisplayMember = @"Display";
      displayModeComboBox.ValueMember = @"Value";
      // The selection is set after DataSource and ValueMember, so SelectedValue can be matched
      // against the item values.
      displayModeComboBox.SelectedValue = settings.DisplayMode;
      protocolComboBox.DataSource = EnumHelper.GetBindingList<Protocol>();
      protocolComboBox.DisplayMember = @"Display";
      protocolComboBox.ValueMember = @"Value";
      protocolComboBox.SelectedValue = settings.Protocol;
      interactiveCheckBox.DataBindings.Add("Checked", settings, @"Interactive", true, DataSourceUpdateMode.OnPropertyChanged);
      menuBarCheckBox.DataBindings.Add("Checked", settings, @"DisplayMenuBar", true, DataSourceUpdateMode.OnPropertyChanged);
      disconnectOnLogoffCheckBox.DataBindings.Add("Checked", settings, @"DisconnectOnLogoff", true, DataSourceUpdateMode.OnPropertyChanged);
      logUsbCheckBox.DataBindings.Add("Checked", settings, @"LogUsbDebugging", true, DataSourceUpdateMode.OnPropertyChanged);
      // The designer limits this control to 50 through 300.
      imageCacheNumericUpDown.DataBindings.Add("Value", settings, @"ImageCache", true, DataSourceUpdateMode.OnPropertyChanged);
      showCacheHitsCheckBox.DataBindings.Add("Checked", settings, @"ShowCacheHits", true, DataSourceUpdateMode.OnPropertyChanged);
      rdpExperienceComboBox.DataSource = EnumHelper.GetBindingList<RdpExperience>();
      rdpExperienceComboBox.DisplayMember = @"Display";
      rdpExperienceComboBox.ValueMember = @"Value";
      rdpExperienceComboBox.SelectedValue = settings.RdpExperience;
      rdpSoundRedirectionCheckBox.DataBindings.Add("Checked", settings, @"RdpSoundRedirection", true, DataSourceUpdateMode.OnPropertyChanged);
      rdpSmartCardCheckBox.DataBindings.Add("Checked", settings, @"RdpEnableSmartCardSupport", true, DataSourceUpdateMode.OnPropertyChanged);
    }

    /// <summary>
    /// Validates the control values and closes the form setting the result value.
    /// </summary>
    private void okButton_Click(object sender, EventArgs e) {
      if (ValidateForm()) {
        // The history is rebuilt from the drop-down items in their current order. Each item is
        // cast to String.
        Properties.Settings.Default.ServerHistory.Clear();
        foreach (String server in serverComboBox.Items)
          Properties.Settings.Default.ServerHistory.Add(server);
        // Valid is set only on a successful OK, and it stays false when the dialog is cancelled.
        valid = true;
        DialogResult = DialogResult.OK;
        Close();
      }
    }

    /// <summary>
    /// Handles the checked event for the use stored credentials check box to enable the user name and password input controls.
    /// </summary>
    private void useStoredCredentialsCheckBox_CheckedChanged(object sender, EventArgs e) {
      // Disabling the password box also raises EnabledChanged, which updates the confirm box.
      domainTextBox.Enabled = usernameTextBox.Enabled = passwordTextBox.Enabled = useStoredCredentialsCheckBox.Checked;
    }

    /// <summary>
    /// Handles the text changed event for the password input to enable the confirm password input control if necessary.
    /// </summary>
    private void passwordTextBox_TextChanged(object sender, EventArgs e) {
      // The confirm box opens only when the two boxes differ and the password differs from the
      // stored one. Retyping the stored password leaves it closed.
      confirmPasswordTextBox.Enabled = passwordTextBox.Enabled && !confirmPasswordTextBox.Text.Equals(passwordTextBox.Text) && !passwordTextBox.Text.Equals(settings.Password);
    }

    /// <summary>
    /// Handles the password input enabled event to enable the confirm password input control if necessary.
    /// </summary>
    private void passwordTextBox_EnabledChanged(object sender, EventArgs e) {
      // The stored password is not tested here, so re-enabling with differing boxes opens the
      // confirm box.
      confirmPasswordTextBox.Enabled = passwordTextBox.Enabled && !confirmPasswordTextBox.Text.Equals(passwordTextBox.Text);
    }

    #endregion
  }
}
