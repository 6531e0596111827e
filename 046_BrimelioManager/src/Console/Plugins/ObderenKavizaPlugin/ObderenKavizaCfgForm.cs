/*
 * Dialog for editing one Kaviza connection: it fills its controls from an ObderenKavizaSettings
 * object and, on Save, validates them and copies them back into that same object, which the caller
 * then persists. A recently-used list of server names sits under a local-machine registry key
 * opened in the Load handler; PopulateFields reads it into the server combo box and CommitSettings
 * writes it back. Order on Save matters: ValidateFields fills a blank connection name and puts a
 * new server at the front of the list before CommitSettings stores the list and fields. Registry
 * errors in both list steps are swallowed, so the dialog still works without the list.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;
using Brimelio.Manager.Plugins.ObderenKavizaPlugin.Properties;

namespace Brimelio.Manager.Plugins.ObderenKavizaPlugin
{
    public partial class ObderenKavizaCfgForm : Form
    {
        #region Member Variables
        /// <summary>
        /// Local-machine registry key opened in the Load handler; it stays null if opening fails,
        /// and each later use of it sits inside a catch-all try.
        /// </summary>
        private RegistryKey _rKey;
        /// <summary>
        /// Shared with the caller and edited in place, so after Save the caller sees the new values
        /// in the same instance; null from the parameterless constructor is replaced by defaults in
        /// PopulateFields.
        /// </summary>
        private ObderenKavizaSettings _settings;
        private string _connName = "kaviza";
        /// <summary>
        /// Outcome of the last ValidateFields call; true until a validation fails.
        /// </summary>
        private bool _valid = true;
        #endregion

        #region Constructors
        public ObderenKavizaCfgForm()
        {
            InitializeComponent();
        }

        public ObderenKavizaCfgForm(ObderenKavizaSettings settings)
            : this()
        {
            _settings = settings;
        }
        #endregion

        #region Properties
        public string ConnectionName
        {
            get
            {
                return _connName;
            }
            set
            {
                _connName = value;
            }
        }
        #endregion

        public bool Valid
        {
            get { return _valid; }
        }
        #region Private functions
        private void PopulateFields()
        {
            RegistryKey keyServers = null;
            string sServer = "";
            string[] aNames = null;

            if (_settings == null)
                _settings = new ObderenKavizaSettings();

            // Populate the server name text box's drop-down with the most recently used server names.
            try
            {
                // CreateSubKey opens the list key or makes it if absent, so a first run gives an
                // empty list; with _rKey null this throws and the catch leaves the combo box
                // without history.
                keyServers = _rKey.CreateSubKey(Resources.SERVERS_SUBKEY);

                serverComboBox.Items.Clear();

                if (keyServers.ValueCount > 0)
                {
                    aNames = keyServers.GetValueNames();

                    foreach (string name in aNames)
                    {
                        // Every value under the key is taken in GetValueNames order, whatever its
                        // name; empty strings are skipped, and a non-string value fails the cast
                        // and ends the loop through the catch.
                        if (!String.IsNullOrEmpty(sServer = (string)keyServers.GetValue(name)))
                        {
                            serverComboBox.Items.Add(sServer);
                        }
                    }
                }
            }
            catch
            {
            }

            // Populate the remaining fields with the current settings, if any.
            if (String.IsNullOrEmpty(_settings.Server))
            {
                serverComboBox.Text = "";
            }
            else
            {
                serverComboBox.Text = _settings.Server;
                // A saved server missing from the history is appended so it still shows in the
                // drop-down and in autocomplete.
                if (!serverComboBox.Items.Contains(serverComboBox.Text))
                    serverComboBox.Items.Add(serverComboBox.Text);
            }

            // Suggestions come only from the combo box items, that is the history plus the current
            // server.
            serverComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            serverComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;

            kioskCheckBox.Checked = _settings.KioskMode;
            autoReconnectCheckBox.Enabled = kioskCheckBox.Checked;
            // Sub-options only start checked while kiosk mode is on; with the defaults (kiosk off,
            // interactive on) the interactive box starts unchecked and disabled.
            autoReconnectCheckBox.Checked = _settings.KioskMode && _settings.AutoReconnect;
            interactiveCheckBox.Enabled = kioskCheckBox.Checked;
            interactiveCheckBox.Checked = _settings.KioskMode && _settings.Interactive;

            // An empty saved name leaves the text box blank, and ValidateFields later fills it
            // from the server name.
            if (!String.IsNullOrEmpty(_settings.Connection))
            {
                connNameTextBox.Text = _settings.Connection;
            }
        }

        /// <summary>
        /// Returns false, with a message and focus on the server box, when no server is given.
        /// Otherwise it defaults the connection name to the server, e.g. server mgr01 with a blank
        /// name gives a connection named mgr01, and puts an unlisted server at index 0 so
        /// CommitSettings writes it first.
        /// </summary>
        private bool ValidateFields()
        {
            if (String.IsNullOrEmpty(serverComboBox.Text))
            {
                MessageBox.Show(this, "A valid remote computer name or IP address must be specified.", "Kaviza Connection", MessageBoxButtons.OK, MessageBoxIcon.Error);
                serverComboBox.SelectAll();
                serverComboBox.Focus();
                return (_valid = false);
            }

            if (String.IsNullOrEmpty(connNameTextBox.Text))
                connNameTextBox.Text = serverComboBox.Text;

            // Make sure to add the selected computer as the most recently used ;)
            if (!serverComboBox.Items.Contains(serverComboBox.Text))
                serverComboBox.Items.Insert(0, serverComboBox.Text);

            return (_valid = true);
        }

        /// <summary>
        /// Must run after ValidateFields succeeds, since it relies on a non-empty server and on the
        /// list order that method sets.
        /// </summary>
        private void CommitSettings()
        {
            // Copy form settings to the settings object.
            _settings.Server = serverComboBox.Text;

            // Save server name value to the computer list
            try
            {
                RegistryKey keyServers = _rKey.CreateSubKey(Resources.SERVERS_SUBKEY);
                // Writes slots 0 to 9 from the combo box items; with 3 items, slots 0 to 2 are
                // written, the indexer throws at index 3 and the catch ends the loop. Items past
                // index 9 are not stored.
                for (int i = 0; i < 10; i++)
                {
                    keyServers.SetValue(Resources.MRU_PREFIX + i, serverComboBox.Items[i], RegistryValueKind.String);
                }
            }
            catch
            {
            }

            // Unchecking kiosk mode clears both sub-options and disables them, so a saved
            // non-kiosk connection has AutoReconnect and Interactive false.
            _settings.KioskMode = kioskCheckBox.Checked;
            _settings.AutoReconnect = autoReconnectCheckBox.Checked;
            _settings.Interactive = interactiveCheckBox.Checked;
            _settings.Connection = connNameTextBox.Text;
        }
        #endregion

        #region Control event handlers

        private void ObderenKavizaCfgForm_Load(object sender, EventArgs e)
        {
            try
            {
                // CreateSubKey opens or creates the main key; on failure the message is shown and
                // PopulateFields still runs, falling back to an empty server list.
                _rKey = Registry.LocalMachine.CreateSubKey(Resources.REG_MAIN_KEY_PATH);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception occurred loading registry data. (" + ex.Message + ")", "Linux Kaviza Configuration Plugin Error");
            }

            PopulateFields();
        }

        private void ObderenKavizaCfgForm_Shown(object sender, EventArgs e)
        {
            serverComboBox.Focus();
        }

        private void kioskCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Ties the sub-options to kiosk mode; this also fires when PopulateFields sets the box
            // to a different value.
            autoReconnectCheckBox.Enabled = kioskCheckBox.Checked;
            interactiveCheckBox.Enabled = kioskCheckBox.Checked;

            // Not in kiosk mode?  Uncheck these.
            if (!kioskCheckBox.Checked)
            {
                autoReconnectCheckBox.Checked = false;
                interactiveCheckBox.Checked = false;
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // DialogResult OK is set only after validation and commit succeed; New and Edit in
            // ObderenKavizaConfig save to the remote registry only on OK.
            if (ValidateFields())
            {
                CommitSettings();
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
        }


        #endregion
    }
}
