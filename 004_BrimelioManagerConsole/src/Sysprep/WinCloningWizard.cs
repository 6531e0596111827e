using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Brimelio.Controls;
using Brimelio.Manager.Sysprep;
using Brimelio.Manager.Client;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Console.Sysprep
{
    /// <summary>
    /// WES7 Cloning wizard.
    /// </summary>
    public partial class WinCloningWizard : Form
    {
        /// <summary>
        /// Default header bar title when not in sysprep settings panels.
        /// </summary>
        private const string DEFAULT_HEADER_TITLE = "Windows System Image Cloning";

        /// <summary>
        /// The new settings item.
        /// </summary>
        private const string NEW_SETTINGS_ITEM = "<New Sysprep Settings>";

        /// <summary>
        /// The current settings item.
        /// </summary>
        private const string CURRENT_SETTINGS_ITEM = "<Current Settings>";

        /// <summary>
        /// Text to dispaly on next button on welcome page.
        /// </summary>
        private const string CONTINUE_BUTTON_TEXT = "&Continue >>";

        /// <summary>
        /// Text to dispaly on next button.
        /// </summary>
        private const string NEXT_BUTTON_TEXT = "&Next >>";

        /// <summary>
        /// Text to display on next button on summary page.
        /// </summary>
        private const string OK_BUTTON_TEXT = "&OK";

        /// <summary>
        /// Cloning wizard stages.
        /// </summary>
        private enum Stage
        {
            /// <summary>
            /// The order of these values is relied on: Next and Back step through stages with ++
            /// and --, and Exit follows Summary so that OK on the summary page finishes the wizard.
            /// </summary>
            Welcome,
            SelectSettings,
            SaveSettings,
            AdminCredentials,
            Summary,
            Exit
        };

        /// <summary>
        /// Index of the current stage.
        /// </summary>
        private Stage stage;

        /// <summary>
        /// Remoting client.
        /// </summary>
        private RemotingClient rem;

        /// <summary>
        /// Sysprep settings built across the various panels.
        /// </summary>
        private SysprepSettings settings;

        /// <summary>
        /// Set of savesd settings.
        /// </summary>
        private SortedList<string, SysprepSettings> settingsList = new SortedList<string, SysprepSettings>();

        /// <summary>
        /// List of settings names.
        /// </summary>
        private List<string> names = new List<string>();

        /// <summary>
        /// Version of the OS on the target system.
        /// </summary>
        private Version osVersion;

        /// <summary>
        /// Architecture of the target system (32-bit or 64-bit).
        /// </summary>
        private ProcessorArchitecture processorArchitecture = ProcessorArchitecture.X86;

        /// <summary>
        /// Tracks if settings were editted or not.
        /// </summary>
        private bool editted;

        /// <summary>
        /// Specified Sysprep settings.
        /// </summary>
        public SysprepSettings Settings { get { return settings; } set { settings = value; } }

        /// <summary>
        /// Username specified.
        /// </summary>
        public string Username { get { return usernameTextBox.Text.Trim(); } }

        /// <summary>
        /// Password specified.
        /// </summary>
        public string Password { get { return passwordTextBox.Text.Trim(); } }

        /// <summary>
        /// Constructor.
        /// </summary>
        public WinCloningWizard(Version osVersion, ProcessorArchitecture architecture = ProcessorArchitecture.X86)
        {
            // Initialize component
            InitializeComponent();

            // Save specified settings
            this.osVersion = osVersion;
            // The architecture defaults to X86 when the caller gives none.
            this.processorArchitecture = architecture;

            // Default layout
            Size = new Size(508, 628);
            // The wizard opens centered over the window that owns it.
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Called when the form loads.
        /// </summary>
        private void WinCloningWizard_Load(object sender, EventArgs e)
        {
            // The welcome page uses the shorter height. The constructor sets the full size first.
            SysprepSettings sps = null;

            try
            {
                // Adjust for welcome page
                Size = new Size(508, 308);

                // The busy cursor covers the remote enumeration. The finally block restores it
                // even when loading fails.
                Cursor = Cursors.AppStarting;

                // Hide back button
                backButton.Visible = false;

                // Default to welcome panel
                welcomePanel.Visible = true;
                selectSettingsPanel.Visible = false;
                defaultSettingsLabel.Visible = true;
                editSettingsLabel.Visible = false;
                saveSettingsPanel.Visible = false;
                adminCredentialsPanel.Visible = false;
                summaryPanel.Visible = false;
                nextButton.Text = CONTINUE_BUTTON_TEXT;

                // Grab remoting client instance
                rem = RemotingClient.Instance;
                // Saved sets are only listed while the remoting client runs. Otherwise the select
                // page offers just the new-settings item.
                if ((null != rem) && rem.Running)
                {
                    // Populate list of available sysprep settings
                    foreach (string settingsName in rem.Sysprep_EnumerateSettings())
                    {
                        // Each saved set is built for the target OS version and architecture
                        // before its XML is loaded.
                        sps = new SysprepSettings(settingsName, osVersion, processorArchitecture);
                        // Sets whose XML fails to load are left out of the list.
                        if (sps.LoadXml(rem.Sysprep_GetSettings(settingsName)))
                        {
                            // SortedList.Add throws on a duplicate name. The catch below then logs
                            // it and closes the wizard.
                            settingsList.Add(settingsName, sps);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
                // The wizard cannot go on without its settings list, so a failure while loading
                // ends it.
                Close();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Populate list of available saved sys prep settings.
        /// </summary>
        private void PopulateSelectSettingsList()
        {
            List<string> itemsList = new List<string>();

            // Add new settings option first
            itemsList.Add(NEW_SETTINGS_ITEM);

            // Followed by list of sysprep settings available
            itemsList.AddRange(settingsList.Keys);

            // Assigning DataSource rebuilds the items, so the selection must be set after it.
            selectSettingsComboBox.DataSource = itemsList;

            if (null == settings)
            {
                selectSettingsComboBox.SelectedItem = NEW_SETTINGS_ITEM;
            }
            else
            {
                // This restores the last used set when the user comes back to this page.
                selectSettingsComboBox.SelectedItem = settings.Name;
            }
        }

        /// <summary>
        /// Configure controls on each page of the wizard.
        /// </summary>
        /// <param name="stage">Cloning wizard stage.</param>
        private void ShowPage(Stage stage)
        {
            string settingsName = "";

            switch (stage)
            {
                case Stage.Welcome:
                    headerPanel.Title = DEFAULT_HEADER_TITLE;
                    nextButton.Text = CONTINUE_BUTTON_TEXT;
                    break;
                case Stage.SelectSettings:
                    headerPanel.Title = "Sysprep Settings";
                    headerPanel.Description = "Set specific sysprep options.";
                    PopulateSelectSettingsList();
                    nextButton.Text = NEXT_BUTTON_TEXT;
                    break;
                case Stage.SaveSettings:
                    headerPanel.Title = "Sysprep Settings";
                    headerPanel.Description = "Save the specified sysprep options.";
                    PopulateSaveSettingsList();
                    nextButton.Text = NEXT_BUTTON_TEXT;
                    break;
                case Stage.AdminCredentials:
                    headerPanel.Title = "Administrative Credentials";
                    headerPanel.Description = "Sysprep requires administrative privileges.";
                    // Stage is already AdminCredentials when these fields are set. Their
                    // TextChanged events therefore update the Next button too.
                    usernameTextBox.Text = "Administrator";
                    // The password is prefilled from the settings, so a stored admin password lets
                    // the user pass this page unchanged.
                    passwordTextBox.Text = settings.AdminPassword;
                    nextButton.Text = NEXT_BUTTON_TEXT;
                    break;
                case Stage.Summary:
                    headerPanel.Title = DEFAULT_HEADER_TITLE;
                    headerPanel.Description = "Options configuration complete, start sysprep.";
                    nextButton.Text = OK_BUTTON_TEXT;
                    break;
                case Stage.Exit:
                    // Settings are still null here only when the user never pressed Next or Edit
                    // on the select page. In that case they are built from the current selection.
                    if (null == settings)
                    {
                        if (((string)selectSettingsComboBox.SelectedItem).Equals(NEW_SETTINGS_ITEM))
                        {
                            // Create generic settings
                            settings = new SysprepSettings(osVersion, ProcessorArchitecture.X86);
                        }
                        else
                        {
                            // Retrieve the saved settings based on selected name
                            settingsName = (string)selectSettingsComboBox.SelectedItem;
                            settings = settingsList[settingsName];
                            settings.Name = settingsName;
                        }
                    }

                    // Save settings
                    settings.Save();

                    // Return success
                    DialogResult = DialogResult.OK;
                    // Closing with OK lets the caller read Settings, Username and Password.
                    Close();
                    break;
                default:
                    nextButton.Text = NEXT_BUTTON_TEXT;
                    break;
            }

            // Back button visibility
            backButton.Visible = ((stage != Stage.Welcome) && (stage != Stage.SelectSettings));

            // Panel visibility
            welcomePanel.Visible = (stage == Stage.Welcome);
            selectSettingsPanel.Visible = (stage == Stage.SelectSettings);
            saveSettingsPanel.Visible = (stage == Stage.SaveSettings);
            adminCredentialsPanel.Visible = (stage == Stage.AdminCredentials);

            // Special case
            if (stage == Stage.AdminCredentials)
            {
                // Next stays disabled until both trimmed credential fields hold text.
                // credentials_TextChanged keeps this state current while the user types.
                nextButton.Enabled = !Username.IsEmpty() && !Password.IsEmpty();
            }
            else
            {
                nextButton.Enabled = true;
            }

            // Summary visibility
            summaryPanel.Visible = (stage == Stage.Summary);

            // Invalidate repaints the form after the panel swap.
            Invalidate();
        }

        /// <summary>
        /// Click delegate.
        /// </summary>
        private void backButton_Click(object sender, EventArgs e)
        {
            // Decrement stage
            stage--;

            // Skip saving since settings were not changed
            if ((stage == Stage.SaveSettings) && !editted)
            {
                stage--;
            }

            // Configure panels for newly selected stage
            ShowPage(stage);
        }

        /// <summary>
        /// Click delegate.
        /// </summary>
        private void nextButton_Click(object sender, EventArgs e)
        {
            string settingsName = "";
            SysprepSettings selSettings = null;

            // If on page selecting settings
            if (stage == Stage.SelectSettings)
            {
                // Need to set the selected settings if current settings do not exist
                // or were not editted or were editted but the name was not saved
                if ((null == settings) || !editted || (!settings.Name.IsEmpty() && !settings.Name.Equals(selectSettingsComboBox.Text)))
                {
                    if (((string)selectSettingsComboBox.SelectedItem).Equals(NEW_SETTINGS_ITEM))
                    {
                        // Create generic settings
                        settings = settingsList[CURRENT_SETTINGS_ITEM] = new SysprepSettings(CURRENT_SETTINGS_ITEM, osVersion, processorArchitecture);
                    }
                    else
                    {
                        // Retrieve the saved settings based on selected name
                        settingsName = (string)selectSettingsComboBox.SelectedItem;
                        selSettings = settingsList[settingsName];

                        // If the selected settings are not compatible with selected OS version
                        if (!osVersion.Equals(selSettings.OsVersion) || !processorArchitecture.Equals(selSettings.ProcessorArchitecture))
                        {
                            MessageBox.Show(this, "The selected settings are not compatible with the Windows OS on the client." +
                                "\r\n\r\nPlease select different settings before proceeding.",
                                "Incompatible Sysprep Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);

                            selectSettingsComboBox.SelectAll();
                            selectSettingsComboBox.Focus();

                            return;
                        }

                        // Make selected settings current for editing
                        settings = selSettings;
                        settings.Name = settingsName;
                    }
                }
            }

            // Increment stage
            stage++;

            // Skip saving since settings were not changed
            if ((stage == Stage.SaveSettings) && !editted)
            {
                stage++;
            }
            ShowPage(stage);
        }

        /// <summary>
        /// Visible change delegate.
        /// </summary>
        private void selectSettingsPanel_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.AppStarting;

                if (selectSettingsPanel.Visible)
                {
                    // Select the last selected settings
                    if (null == settings)
                    {
                        selectSettingsComboBox.SelectedItem = NEW_SETTINGS_ITEM;
                    }
                    else
                    {
                        // Text is set first and the selection only when the name is an item,
                        // because edited settings may carry a name that is not in the list.
                        selectSettingsComboBox.Text = settings.Name;
                        if (selectSettingsComboBox.Items.Contains(settings.Name))
                        {
                            selectSettingsComboBox.SelectedItem = settings.Name;
                        }
                    }

                    selectSettingsComboBox.SelectAll();
                    selectSettingsComboBox.Focus();

                    // The default-settings hint shows only for the new-settings item. The edit
                    // hint shows for every other entry.
                    defaultSettingsLabel.Visible = selectSettingsPanel.Visible && (((string)selectSettingsComboBox.SelectedItem).Equals(NEW_SETTINGS_ITEM));
                    editSettingsLabel.Visible = !defaultSettingsLabel.Visible;
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Index changed delegate.
        /// </summary>
        private void selectSettingsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This keeps the hints in step when the user picks another entry.
            defaultSettingsLabel.Visible = ((string)selectSettingsComboBox.SelectedItem).Equals(NEW_SETTINGS_ITEM);
            editSettingsLabel.Visible = !defaultSettingsLabel.Visible;
        }

        /// <summary>
        /// Click delegate.
        /// </summary>
        private void editSettingsButton_Click(object sender, EventArgs e)
        {
            string settingsName = "";
            SysprepSettingsForm dialog;
            DialogResult result = DialogResult.Cancel;

            try
            {
                Cursor = Cursors.AppStarting;

                // The wizard is hidden while the editor is open. The editor opens at the wizard's
                // location, and its final location is copied back so the wizard reappears where
                // the editor was left.
                Visible = false;

                // Need to set the selected settings if current settings do not exist or
                // were not editted or were editted but the name was not saved
                if ((null == settings) || !editted || (!settings.Name.IsEmpty() && !settings.Name.Equals(selectSettingsComboBox.Text)))
                {
                    if (((string)selectSettingsComboBox.SelectedItem).Equals(NEW_SETTINGS_ITEM))
                    {
                        // Create generic settings
                        settings = settingsList[CURRENT_SETTINGS_ITEM] = new SysprepSettings(CURRENT_SETTINGS_ITEM, osVersion, processorArchitecture);
                    }
                    else
                    {
                        // Retrieve the saved settings based on selected name
                        settingsName = (string)selectSettingsComboBox.SelectedItem;
                        settings = settingsList[settingsName];
                        settings.Name = settingsName;
                    }
                }

                // Create sysprep settings form to edit sysprep options
                dialog = new SysprepSettingsForm(settings);
                dialog.StartPosition = FormStartPosition.Manual;
                dialog.Location = Location;

                // Show the settings form and get result
                result = dialog.ShowDialog(this);

                // Return to original location
                Location = dialog.Location;

                Visible = true;
                Focus();

                if (DialogResult.OK == result)
                {
                    // If the settings were editted, store it and re-enable save options
                    if (!settings.Equals(dialog.Settings))
                    {
                        editted = true;

                        settings = settingsList[dialog.Settings.Name] = dialog.Settings;

                        stage = Stage.SaveSettings;
                        ShowPage(stage);
                    }
                    else
                    {
                        editted = false;

                        // Assume the settings were acceptable as-is
                        nextButton_Click(null, null);
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Populate list of available sysprep settings to overwrite.
        /// </summary>
        private void PopulateSaveSettingsList()
        {
            saveSettingsComboBox.Items.Clear();

            // Followed by list of sysprep settings available
            foreach (string item in settingsList.Keys)
            {
                // Placeholder keys are left out so they can never be picked as a save target.
                if (!item.Equals(NEW_SETTINGS_ITEM) && !item.Equals(CURRENT_SETTINGS_ITEM))
                {
                    saveSettingsComboBox.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Visible changed delegate.
        /// </summary>
        private void saveSettingsPanel_VisibleChanged(object sender, EventArgs e)
        {
            if (saveSettingsPanel.Visible)
            {
                // Saving is offered after an edit, or while the settings still carry the
                // placeholder name and have never been named.
                saveButton.Enabled = editted || settings.Name.Equals(CURRENT_SETTINGS_ITEM);
                // While the save page is shown, Enter triggers Save. When the page hides, Enter
                // goes back to Next.
                AcceptButton = saveButton;

                PopulateSaveSettingsList();
                saveSettingsComboBox.Text = settings.Name;
                saveSettingsComboBox.SelectAll();
                saveSettingsComboBox.Focus();
            }
            else
            {
                AcceptButton = nextButton;
            }
        }

        /// <summary>
        /// Click delegate.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.AppStarting;

                // Check given name
                if (saveSettingsComboBox.Text.IsEmpty() || saveSettingsComboBox.Text.Equals(CURRENT_SETTINGS_ITEM))
                {
                    MessageBox.Show(this, "Please enter a name to save the Sysprep settings.", "Invalid Settings Name Specified");
                    saveSettingsComboBox.SelectAll();
                    saveSettingsComboBox.Focus();
                    return;
                }

                // Check if settings name already exists
                if (saveSettingsComboBox.Items.Contains(saveSettingsComboBox.Text))
                {
                    if (DialogResult.Yes != MessageBox.Show(this, "\"" + saveSettingsComboBox.Text + "\" already exists. Do you wish to overwrite the saved settings?",
                        "Overwrite Saved Settings?", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        return;
                    }
                }

                // Remove current settings and name selected settings to save
                settingsList.Remove(CURRENT_SETTINGS_ITEM);
                settings.Name = saveSettingsComboBox.Text;
                // Settings are saved locally first, and sent to the remote side only while the
                // remoting client runs. A throw from either is reported by the catch, and the
                // stage stays on the save page.
                settings.Save();

                // Save settings
                if ((null != rem) && rem.Running)
                {
                    rem.Sysprep_SaveSettings(settings.Name, settings.ToString());
                }

                // Insert saved settings
                settingsList[settings.Name] = settings;

                // Prepare for next time
                PopulateSaveSettingsList();
                // Clearing the edited flag makes later Next and Back moves skip the save page.
                saveButton.Enabled = editted = false;

                // Proceed to next page
                stage++;
                ShowPage(stage);
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
                MessageBox.Show(this, "Failed to save settings. (" + ex.Message + ")", "Error Saving Settings");
            }
            finally
            {
                Cursor = Cursors.Default;
                AcceptButton = nextButton;
            }
        }

        /// <summary>
        /// Opening delegate.
        /// </summary>
        private void selectSettingsContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Placeholder entries cannot be deleted, so the context menu is cancelled for them.
            if (((string)selectSettingsComboBox.SelectedItem).Equals(NEW_SETTINGS_ITEM) || ((string)selectSettingsComboBox.SelectedItem).Equals(CURRENT_SETTINGS_ITEM))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Click delegate.
        /// </summary>
        private void deleteSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int index = 0;

            try
            {
                if (!string.IsNullOrWhiteSpace((string)selectSettingsComboBox.SelectedItem))
                {
                    if (DialogResult.OK == MessageBox.Show(this, "Do you wish to delete the saved settings, '" +
                        selectSettingsComboBox.SelectedItem?.ToString() + "'?", "Delete Settings?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                    {
                        // Remove saved settings
                        if ((null != rem) && rem.Running)
                        {
                            rem.Sysprep_RemoveSettings((string)selectSettingsComboBox.SelectedItem);
                        }
                        // After deletion the entry just above is selected, or index 0 when the
                        // first entry was deleted. For example, deleting the item at index 3
                        // selects index 2, and index 0 is always the new-settings item.
                        index = (selectSettingsComboBox.SelectedIndex - 1) >= 0 ? (selectSettingsComboBox.SelectedIndex - 1) : 0;
                        string deletedName = (string)selectSettingsComboBox.SelectedItem;
                        settingsList.Remove(deletedName);
                        PopulateSelectSettingsList();

                        // Unload if need be
                        if (null != settings)
                        {
                            // The loaded settings are dropped if they were the deleted set, so the
                            // wizard does not go on with a removed entry.
                            if (settings.Name.Equals(deletedName))
                            {
                                settings = null;
                            }
                        }

                        // Default selection
                        selectSettingsComboBox.SelectedIndex = index;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Focus goes to the user name with its text selected, so typing replaces the prefilled
        /// name.
        /// </summary>
        private void adminCredentialsPanel_VisibleChanged(object sender, EventArgs e)
        {
            if (adminCredentialsPanel.Visible)
            {
                usernameTextBox.SelectAll();
                usernameTextBox.Focus();
            }
        }

        private void credentials_TextChanged(object sender, EventArgs e)
        {
            // Text changes made while other pages are shown must not touch the Next button.
            if (stage == Stage.AdminCredentials)
            {
                nextButton.Enabled = !Username.IsEmpty() && !Password.IsEmpty();
            }
        }
    }
}
