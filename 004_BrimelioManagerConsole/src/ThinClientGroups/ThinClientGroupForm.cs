/*
 * Runs a modal dialog that creates or edits one thin client group. The group is a fresh
 * ThinClientGroup for a new group, or a clone of the caller's group when editing. Load reads two
 * privileges from the remoting client, binds most controls to group properties, attaches the
 * platform and auto-config handlers, and then calls the platform handlers once so enabled states
 * match the data. The checked platform radio button's Tag sets group.Platform and AgentType, and
 * that platform decides whether auto-config, auto-firmware and auto-naming can be used. Filter,
 * configuration, firmware and domain sub-dialogs write their results into the same group object.
 * OK runs ApplySettings, and the dialog closes with DialogResult.OK only when validation passes;
 * the caller then reads Group.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Console.ClientConfiguration;
using System.Windows.Forms.VisualStyles;
using System.Text.RegularExpressions;

namespace Brimelio.Manager.Console.ThinClientGroups
{
	/// <summary>
	/// Every edit goes straight into the group field, either through data bindings or through
	/// handlers. The form keeps no separate copy of the values, so Group always reflects what the
	/// controls show.
	/// </summary>
	public class ThinClientGroupForm : Form
	{
        /// <summary>
        /// The leading spaces are kept in the window title. nameTextBox_TextChanged appends the
        /// trimmed name, so a group named Lab shows "   Thin Client Group - Lab", and an empty name
        /// shows this text alone.
        /// </summary>
        private const string TITLE_TEXT = "   Thin Client Group";
        /// <summary>
        /// The ampersand makes P the mnemonic key. ShowOptionsPanel switches the button between
        /// this text and HIDE_OPTIONS_TEXT, which uses the same key.
        /// </summary>
        private const string SHOW_OPTIONS_TEXT = "O&ptions";
        private const string HIDE_OPTIONS_TEXT = "Hide o&ptions";

        /// <summary>
        /// Stays null when the parameterless constructor is used. The Load handler then falls back
        /// to RemotingClient.Instance before asking for privileges.
        /// </summary>
        private RemotingClient rem;
        /// <summary>
        /// Records whether the platform filter was on when the form loaded. When auto-config is
        /// unchecked, the platform filter is turned back off only if this is false, which undoes
        /// the platform filter that the auto-config handler forced on.
        /// </summary>
        private bool platformFilterWasChecked;

        /// <summary>
        /// Both privilege flags start as true and are only replaced by the server's answer in the
        /// Load handler. Code that reads them before Load sees full privileges.
        /// </summary>
        public bool HasEditGroupPrivilege => hasEditGroupPrivilege;
        public bool HasEditConfigPrivilege => hasEditConfigPrivilege;

        bool hasEditGroupPrivilege = true;
		bool hasEditConfigPrivilege = true;

        // We are not using this class directly, rather we are copying the reference of this object
        // to the InitialGroup property of the forms new/edit dialogs.  This grabs our commits and deletions,
        // so we do not actually create any new objects.
        ThinClientGroup group = new ThinClientGroup();

        bool isNew = true;
        /// <summary>
        /// Load replaces this with a BindingList built over group.AutoFwAddons.
        /// BindingList&lt;T&gt; wraps the list it is given, so the add, remove and clear calls on
        /// this field change the group's own addon list.
        /// </summary>
        BindingList<string> fwAddonsList = new BindingList<string>();

        #region Constructors
		/// <summary>
		/// The Tag assignments must come after InitializeComponent because the layout code sets
		/// each radio button's Tag to an empty string. PlatformRadioButtons_CheckedChanged casts
		/// Tag to ClientPlatform, so a radio button left with the empty string would fail that
		/// cast.
		/// </summary>
		public ThinClientGroupForm()
		{
			InitializeComponent();

            //
            // Insert any initialization code after InitializeComponent
            //
            linux_16_4_RadioButton.Tag = ClientPlatform.Linux_164;
            linux_16_3_RadioButton.Tag = ClientPlatform.Linux_163;
            windowsRadioButton.Tag = ClientPlatform.Windows;
        }

		/// <summary>
		/// Sets up a new group under parent id pid. ApplySettings asks for whole-platform
		/// confirmation only when ParentId is below 1, so a pid of 0 marks a top-level group.
		/// </summary>
		public ThinClientGroupForm(RemotingClient rem, int pid) : this()
		{
			this.rem = rem;
            group.ParentId = pid;
		}

		/// <summary>
		/// Edits are made on a clone, so the bindings and handlers write to that copy rather than
		/// to the instance passed in. The caller picks up the result through Group.
		/// </summary>
		public ThinClientGroupForm(RemotingClient rem, ThinClientGroup group) : this()
		{
			this.rem = rem;
            this.group = (ThinClientGroup)group.Clone();
            this.isNew = false;
		}
        #endregion

        #region public Members
        /// <summary>
        /// Set on every return path of ApplySettings. It matches the value that ApplySettings most
        /// recently returned.
        /// </summary>
        public bool Valid { get; private set; }

		public ThinClientGroup Group
		{
			get { return group;  }
			set { group = value; }
		}

        /// <summary>
        /// Trimmed, so "  Lab " reads as "Lab". An all-space name counts as empty in the title
        /// logic.
        /// </summary>
        public string GroupName => nameTextBox.Text.Trim();

        public string Description => descriptionTextBox.Text.Trim();

        public bool UseIPFilter => ipFilterCheckBox.Checked;
        #endregion

        #region UI Functions
        /// <summary>
        /// Switches the form between MaximumSize (1200x1200) and MinimumSize (600x289). The options
        /// tab control is shown only in the large size.
        /// </summary>
        private void ShowOptionsPanel(bool show)
        {
            if (show)
            {
                Size = this.MaximumSize;
                optionsTabControl.Visible = true;

                // The configuration buttons appear only while the options are shown, and only if
                // the auto-config checkbox itself is visible. Hiding the options always hides both
                // buttons.
                editConfigurationButton.Visible = editConfiguredClientsButton.Visible = autoConfigCheckBox.Visible;
                showHideOptionsButton.Text = HIDE_OPTIONS_TEXT;
            }
            else
            {
                Size = this.MinimumSize;
                optionsTabControl.Visible = false;

                editConfigurationButton.Visible = editConfiguredClientsButton.Visible = false;
                showHideOptionsButton.Text = SHOW_OPTIONS_TEXT;
            }
        }
        // Confirm valid name, do not want no name or dupe names(dupe name should be checked at the manager .
        private bool ApplySettings()
		{
            // Check if the name textbox has input     
            if (string.IsNullOrWhiteSpace(nameTextBox.Text.Trim()))
			{
				// A name made only of spaces fails this check because the text is trimmed first.
				// Each failure in this method uses the form return Valid = false, so the property
				// and the return value stay equal.
				MessageBox.Show("Please enter a name for this new group.", "Thin Client Group - Invalid Field", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				nameTextBox.SelectAll();
				nameTextBox.Focus();
				return Valid = false;
			}

            // check if platformfilter is checked and a platformRB is checked and store it into a boolean = t
            var platformFiltering = (platformFilterCheckBox.Checked && platformFilterGroupBox.Controls.OfType<RadioButton>().Any(b => b.Checked));

            // check for valid autonaming settings
            // sanity check of autonaming settings
            try
            {
                // The second argument is true when there is no usable platform filter or when
                // Windows is selected, and IsValidPattern receives it together with the trimmed
                // pattern. An invalid pattern only blocks saving while auto-naming is checked.
                // Otherwise the box is cleared, and through its OnPropertyChanged binding that
                // empties group.AutoNamingPattern.
                if (!GroupAutoNamingSettings.IsValidPattern(namingPatternTextBox.Text.Trim(), (!platformFiltering || windowsRadioButton.Checked)))
                {
                    if (autoNameClientsCheckBox.Checked)
                    {
                        MessageBox.Show(this, "The auto-naming pattern is invalid. Please correct before continuing.", "Invalid Naming Pattern", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        optionsTabControl.SelectedTab = configTabPage;
                        namingPatternTextBox.SelectAll();
                        namingPatternTextBox.Focus();
                        return Valid = false;
                    }
                    else
                        namingPatternTextBox.Clear();
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // checks for length
                if (autoNameClientsCheckBox.Checked)
                {
                    // An ArgumentOutOfRangeException from IsValidPattern is treated as a pattern
                    // that is too long, and its message is shown to the user. The same rule
                    // applies as for an invalid pattern: it blocks saving with auto-naming on, and
                    // clears the pattern otherwise.
                    MessageBox.Show(this, ex.Message, "Naming Pattern Too Long", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    optionsTabControl.SelectedTab = configTabPage;
                    namingPatternTextBox.SelectAll();
                    namingPatternTextBox.Focus();
                    return Valid = false;
                }
                else
                    namingPatternTextBox.Clear();
            }

            // check if autoconfig is checked
            if (autoConfigCheckBox.Checked)
            {
                // check if platformfiltering is false, enable platformfiltering
                // then focus to filtertabpage
                // return valid to false
                if (!platformFiltering)
                {
                    // Auto-config needs the platform filter on with a platform chosen. Setting
                    // platformFilterCheckBox.Checked runs its handler, which checks the Linux 16.4
                    // radio button when the platform is Unknown. Saving is still refused so the
                    // user can review the choice.
                    MessageBox.Show("Automatic client configuration requires the Platform filter with an appropriate platform selected and at least one additional filter option enabled to avoid incorrectly configuring thin clients.\r\n\r\nThe Platform filter will be enabled, but make sure to select the appropriate platform type before proceeding.", "Platform Filter Required", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    filtersTabPage.Show();
                    platformFilterCheckBox.Checked = true;
                    platformFilterGroupBox.Select();
                    platformFilterGroupBox.Focus();
                    return Valid = false;
                }
                else if (!group.FilteredBeyondPlatform)
                {
                    // group.FilteredBeyondPlatform decides whether any criteria exist beyond the
                    // platform. Focus goes to the first filter that is checked but has no
                    // criteria, tested in the order model, version, IP, MAC, name, registration
                    // code. If none qualifies, focus is left where it was.
                    MessageBox.Show("Automatic client configuration requires the Platform filter with an appropriate platform selected and at least one additional filter option enabled with defined criteria to avoid incorrectly configuring thin clients.\r\n\r\nMake sure to specify further filtering criteria before proceeding.", "Additional Filtering Criteria Required", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    filtersTabPage.Show();

                        // highlight the current selection
                        if (group.UseModelFilter && !group.FilterByModel)
                                editModelFilterButton.Focus();
                        else if (group.UseVersionFilter && !group.FilterByVersion)
                            editVersionFilterButton.Focus();
                        else if (group.UseIpFilter && !group.FilterByIpAddress)
                            editIpFilterButton.Focus();
                        else if (group.UseMacFilter && !group.FilterByMac)
                            editMacFilterButton.Focus();
                        else if (group.UseNameFilter && !group.FilterByName)
                            editNameFilterButton.Focus();
                        else if (group.UseRegCodeFilter && !group.FilterByRegCode)
                            editRegCodeFilterButton.Focus();
                    
                        return Valid = false;
                }
            }

            if (autoFwUpdateCheckBox.Checked)
            {
                if (!platformFiltering)
                {
                    // Auto firmware update is held to the same two checks as auto-config: a chosen
                    // platform first, then criteria beyond the platform. The same filter order is
                    // used to pick the edit button that gets focus.
                    MessageBox.Show("Automatic firmware update requires the Platform filter with an appropriate platform selected and at least one additional filter option enabled to avoid incorrectly updating thin client firwmare.\r\n\r\nThe Platform filter will be enabled, but make sure to select the appropriate platform type before proceeding.", "Platform Filter Required", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    filtersTabPage.Show();
                    platformFilterCheckBox.Checked = true;
                    platformFilterGroupBox.Select();
                    platformFilterGroupBox.Focus();
                    return Valid = false;
                }
                else if (!group.FilteredBeyondPlatform)
                {
                    MessageBox.Show("Automatic firmware update requires the Platform filter with an appropriate platform selected and at least one additional filter option enabled to avoid incorrectly updating thin client firwmare.\r\n\r\nMake sure to specify further filtering criteria before proceeding.", "Additional Filtering Criteria Required", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    filtersTabPage.Show();

                    if (group.UseModelFilter && !group.FilterByModel)
                        editModelFilterButton.Focus();
                    else if (group.UseVersionFilter && !group.FilterByVersion)
                            editVersionFilterButton.Focus();
                    else if (group.UseIpFilter && !group.FilterByIpAddress)
                            editIpFilterButton.Focus();
                    else if (group.UseMacFilter && !group.FilterByMac)
                            editMacFilterButton.Focus();
                    else if (group.UseNameFilter && !group.FilterByName)
                            editNameFilterButton.Focus();
                    else if (group.UseRegCodeFilter && !group.FilterByRegCode)
                            editRegCodeFilterButton.Focus();


                    return Valid = false;
                }
            }

            // Make group a linux only group if linux16_4 or linux 16_3 is checked
            if (platformFilterCheckBox.Checked)
            {
                if (linux_16_3_RadioButton.Checked || linux_16_4_RadioButton.Checked)
                {
                    // Linux is set here as well because the group saves with the platform as shown
                    // at OK time. PlatformRadioButtons_CheckedChanged also sets AgentType whenever
                    // the selection changes.
                    group.AgentType = AgentType.Linux;
                }
            }

            // check if user wants to populate whole group
            if (group.ParentId < 1 && platformFilterCheckBox.Checked && !modelFilterCheckBox.Checked && !versionFilterCheckBox.Checked && !ipFilterCheckBox.Checked && !macFilterCheckBox.Checked && !nameFilterCheckBox.Checked && !regCodeFilterCheckBox.Checked)
            {
                // The confirmation is asked only for a top-level group (ParentId < 1) that has the
                // platform filter on and every other filter checkbox off. For example, a new root
                // group with Windows selected, no other filters and no auto features is asked
                // whether to populate it with all Windows thin clients. The question about
                // auto-config takes priority over the one about firmware.
                string caption = string.Format("Filter All {0} Devices?", group.Platform.GetName());
                string question = string.Empty;

                if (group.GroupType == ThinClientGroupType.AutoConfig)
                {
                    question = string.Format("Are you certain you wish to automatically configure all {0} thin clients with this group?", group.Platform.GetName());
                }
                else if (group.AutoFwUpdate)
                {
                    question = string.Format("Are you certain you wish to automatically upgrade the firmware for all {0} thin clients with this group?", group.Platform.GetName());
                }
                else
                {
                    question = string.Format("Are you certain you wish to populate this group with all {0} thin clients?", group.Platform.GetName());
                }

                // Anything other than OK, including closing the message box, cancels the save and
                // leaves the dialog open.
                if (DialogResult.OK != MessageBox.Show(question, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                {
                    return Valid = false;
                }
            }

            return Valid = true;
		}
		#endregion
		#region Event Handlers
		/// <summary>
		/// Privileges are queried once per load. Every control below is enabled or labelled from
		/// these two flags.
		/// </summary>
		private void ThinClientGroupForm_Load(object sender, EventArgs e)
		{
			if (rem == null)
				rem = RemotingClient.Instance;

            // Check for edit privileges
			hasEditGroupPrivilege = rem.HasPrivilege(Privilege.EditGroupProperties);
			hasEditConfigPrivilege = rem.HasPrivilege(Privilege.EditClientConfiguration);

            //General
			nameTextBox.Enabled = HasEditGroupPrivilege;
			// Bindings use OnPropertyChanged, so each keystroke or click is written into group at
			// once. That is why ApplySettings and the handlers can read group.* instead of the
			// controls.
			nameTextBox.DataBindings.Add("Text", group, "Name", true, DataSourceUpdateMode.OnPropertyChanged);

			descriptionTextBox.Enabled = HasEditGroupPrivilege;
            descriptionTextBox.DataBindings.Add("Text", group, "Description", true, DataSourceUpdateMode.OnPropertyChanged);
            
            //Filters

			// platforms
			platformFilterCheckBox.Enabled = HasEditGroupPrivilege;
			platformFilterCheckBox.DataBindings.Add("Checked", group, "UsePlatformFilter", true, DataSourceUpdateMode.OnPropertyChanged);

			linux_16_4_RadioButton.Enabled = HasEditGroupPrivilege;
			// The radio buttons are not bound. The generic Linux platform also selects the 16.4
			// button. These assignments happen before the radio CheckedChanged handlers are
			// attached further down, so they do not change group.Platform while the form is
			// loading.
			linux_16_4_RadioButton.Checked = (group.Platform == ClientPlatform.Linux_164 || group.Platform == ClientPlatform.Linux);

            linux_16_3_RadioButton.Enabled = HasEditGroupPrivilege;
            linux_16_3_RadioButton.Checked = group.Platform == ClientPlatform.Linux_163;

			windowsRadioButton.Enabled = HasEditGroupPrivilege;
			windowsRadioButton.Checked = (group.Platform == ClientPlatform.Windows);

			// models
            modelFilterCheckBox.Enabled = HasEditGroupPrivilege;
            modelFilterCheckBox.DataBindings.Add("Checked", group, "UseModelFilter", true, DataSourceUpdateMode.OnPropertyChanged);

            // Users without the group privilege can still open the filter lists. The button reads
            // View instead of Edit, and FilterListForm receives the same privilege flag.
            if (!HasEditGroupPrivilege)
                editModelFilterButton.Text = editModelFilterButton.Text.Replace("Edit", "View");

			// versions
			versionFilterCheckBox.Enabled = HasEditGroupPrivilege;
	        versionFilterCheckBox.DataBindings.Add("Checked", group, "UseVersionFilter", true, DataSourceUpdateMode.OnPropertyChanged);
            
            if (!HasEditGroupPrivilege)
                editVersionFilterButton.Text = editVersionFilterButton.Text.Replace("Edit", "View");

			// ip address
			ipFilterCheckBox.Enabled = HasEditGroupPrivilege;
			ipFilterCheckBox.DataBindings.Add("Checked", group, "UseIpFilter", true, DataSourceUpdateMode.OnPropertyChanged);

            if (!HasEditGroupPrivilege)
                editIpFilterButton.Text = editIpFilterButton.Text.Replace("Edit", "View");

			// MAC address
			macFilterCheckBox.Enabled = HasEditGroupPrivilege;
			macFilterCheckBox.DataBindings.Add("Checked", group, "UseMacFilter", true, DataSourceUpdateMode.OnPropertyChanged);

            if (!HasEditGroupPrivilege)
                editMacFilterButton.Text = editMacFilterButton.Text.Replace("Edit", "View");

			// Name
			nameFilterCheckBox.Enabled = HasEditGroupPrivilege;
			nameFilterCheckBox.DataBindings.Add("Checked", group, "UseNameFilter", true, DataSourceUpdateMode.OnPropertyChanged);

            if (!HasEditGroupPrivilege)
                editNameFilterButton.Text = editNameFilterButton.Text.Replace("Edit", "View");

			// Reg Code filter
			regCodeFilterCheckBox.Enabled = HasEditGroupPrivilege;
			regCodeFilterCheckBox.DataBindings.Add("Checked", group, "UseRegCodeFilter", true, DataSourceUpdateMode.OnPropertyChanged);

            if (!HasEditGroupPrivilege)
                editRegCodeFilterButton.Text = editRegCodeFilterButton.Text.Replace("Edit", "View");

            //COnfiguration

            // Automatic Client Configuration
            autoConfigCheckBox.Checked = (group.GroupType == ThinClientGroupType.AutoConfig);
            editConfigurationButton.Visible = optionsTabControl.Visible;
            editConfigurationButton.Enabled = (HasEditConfigPrivilege && HasEditGroupPrivilege);
            editConfiguredClientsButton.Visible = optionsTabControl.Visible;
            // The configured client list can only be edited when it has at least one entry and the
            // user has both privileges.
            editConfiguredClientsButton.Enabled = (HasEditConfigPrivilege && HasEditGroupPrivilege && group.ConfiguredClientIds.Count > 0);

            factoryBeforeAutoConfigCheckBox.Enabled = HasEditConfigPrivilege && HasEditGroupPrivilege && autoConfigCheckBox.Checked;
            factoryBeforeAutoConfigCheckBox.DataBindings.Add("Checked", group, "FactoryBeforeAutoConfig", true, DataSourceUpdateMode.OnPropertyChanged);

            // Client computer auto naming
            autoNameClientsCheckBox.DataBindings.Add("Checked", group, "AutoNameClients", true, DataSourceUpdateMode.OnPropertyChanged);

			namingPatternTextBox.Enabled = HasEditGroupPrivilege;
			namingPatternTextBox.DataBindings.Add("Text", group, "AutoNamingPattern", true, DataSourceUpdateMode.OnPropertyChanged);

            domainSettingsButton.Visible = true;
			// Domain settings apply only to Windows groups. PlatformRadioButtons_CheckedChanged
			// reapplies this rule whenever the platform changes.
			domainSettingsButton.Enabled =  (HasEditGroupPrivilege && group.Platform == ClientPlatform.Windows);

            // Thin Client Automatic Firmware Update
            autoFwUpdateCheckBox.DataBindings.Add("Checked", group, "AutoFwUpdate", true, DataSourceUpdateMode.OnPropertyChanged);

			fwAutoVersionTextBox.Enabled = HasEditGroupPrivilege;
            fwAutoVersionTextBox.DataBindings.Add("Text", group, "AutoFwVersion", true, DataSourceUpdateMode.OnPropertyChanged);

			fwSelectButton.Enabled = HasEditGroupPrivilege;

            // Auto Firmware Options
            fwAddonsListBox.Enabled = HasEditGroupPrivilege;
            // The list box shows the wrapper, so removals made from the context menu and additions
            // made from the addon dialog reach group.AutoFwAddons directly.
            fwAddonsList = new BindingList<string>(group.AutoFwAddons);
            fwAddonsListBox.DataSource = fwAddonsList;

            // Addon Selection
            fwAddonsSelectButton.Enabled = HasEditGroupPrivilege;

            // Firmware Behavior
            canDeferCheckBox.Enabled = HasEditGroupPrivilege;
            // CanDefer is not bound. canDeferCheckBox_CheckedChanged, which is attached in the
            // layout code, copies the checkbox value back into group.CanDefer whenever it changes.
            canDeferCheckBox.Checked = group.CanDefer;

            acceptTimeoutNumericUpDown.DataBindings.Add("Value", group, "AcceptTimeout", true, DataSourceUpdateMode.OnPropertyChanged);
            acceptTimeoutNumericUpDown.Enabled = HasEditGroupPrivilege && canDeferCheckBox.Checked;

            idlePeriodNumericUpDown.DataBindings.Add("Value", group, "IdlePeriod", true, DataSourceUpdateMode.OnPropertyChanged);
            // A stored idle period above zero is how "proceed after idle" is saved. The up-down is
            // enabled only in that case, and the checkbox below is derived from the same test.
            idlePeriodNumericUpDown.Enabled = HasEditGroupPrivilege && idlePeriodNumericUpDown.Value > 0;

            afterIdleCheckBox.Enabled = HasEditGroupPrivilege;
            // If this changes Checked, afterIdleCheckBox_CheckedChanged runs. Unchecking zeroes
            // the idle value.
            afterIdleCheckBox.Checked = group.IdlePeriod > 0;

            maxDeferralTimeNumericUpDown.Enabled = HasEditGroupPrivilege && (canDeferCheckBox.Checked || afterIdleCheckBox.Checked);
            maxDeferralTimeNumericUpDown.DataBindings.Add("Value", group, "MaxDeferralTime", true, DataSourceUpdateMode.OnPropertyChanged);

            fwOnRebootCheckBox.Enabled = HasEditGroupPrivilege;
            fwOnRebootCheckBox.DataBindings.Add("Checked", group, "OnReboot", true, DataSourceUpdateMode.OnPropertyChanged);

            fwDoFactoryCheckBox.Enabled = HasEditGroupPrivilege;
            fwDoFactoryCheckBox.DataBindings.Add("Checked", group, "AutoFwDoFactory", true, DataSourceUpdateMode.OnPropertyChanged);

            fwUsePeerCheckBox.Enabled = HasEditGroupPrivilege;
            fwUsePeerCheckBox.DataBindings.Add("Checked", group, "AutoFwUsePeer", true, DataSourceUpdateMode.OnPropertyChanged);



            // remember settings for when users toggle config stuffs
            platformFilterWasChecked = platformFilterCheckBox.Checked;

            // Set focus to Name textbox
            nameTextBox.SelectAll();
			nameTextBox.Focus();

            #region New event handlers
            // These handlers are attached only after the initial values are set, so loading an
            // existing group raises no warnings and does not rewrite its platform.
            autoConfigCheckBox.CheckedChanged += autoConfigurationCheckBox_CheckedChanged;

            linux_16_4_RadioButton.CheckedChanged += PlatformRadioButtons_CheckedChanged;
            linux_16_3_RadioButton.CheckedChanged += PlatformRadioButtons_CheckedChanged;
            windowsRadioButton.CheckedChanged += PlatformRadioButtons_CheckedChanged;
            #endregion

            // trigger events, hacky
            platformFilterCheckBox_CheckedChanged(null, null);
            PlatformRadioButtons_CheckedChanged(null, null);

        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Keeps the window title in step with the name as it is typed.
            this.Text = GroupName.IsEmpty() ? TITLE_TEXT : TITLE_TEXT + " - " + GroupName;
        }

		private void showHideOptionsButton_Click(object sender, EventArgs e)
		{
            // Toggles the options panel based on whether the tab control is currently visible.
            ShowOptionsPanel(!optionsTabControl.Visible);
        }

		/// <summary>
		/// Sets GroupType and refreshes the configuration buttons every time the box is toggled.
		/// Checking it without a chosen platform forces the platform filter on. Unchecking it sets
		/// the group back to Logical and may undo that forced filter.
		/// </summary>
		private void autoConfigurationCheckBox_CheckedChanged(object sender, EventArgs e)
		{
            group.GroupType = autoConfigCheckBox.Checked ? ThinClientGroupType.AutoConfig : ThinClientGroupType.Logical;

            editConfigurationButton.Visible = optionsTabControl.Visible;
            editConfigurationButton.Enabled = (HasEditConfigPrivilege && HasEditGroupPrivilege);
            editConfiguredClientsButton.Visible = optionsTabControl.Visible;
            editConfiguredClientsButton.Enabled = (HasEditConfigPrivilege && HasEditGroupPrivilege && group.ConfiguredClientIds.Count > 0);
            factoryBeforeAutoConfigCheckBox.Enabled = HasEditConfigPrivilege && HasEditGroupPrivilege && autoConfigCheckBox.Checked;

            if (autoConfigCheckBox.Checked)
            {
                group.GroupType = ThinClientGroupType.AutoConfig;

                // message about requiring Platform filter
                if (!platformFilterCheckBox.Checked || !platformFilterGroupBox.Controls.OfType<RadioButton>().Any(b => b.Checked == true))
                {
                    MessageBox.Show("Automatic client configuration requires the Platform filter with an appropriate platform selected and at least one additional filter option enabled to avoid incorrectly configuring thin clients.\r\n\r\nThe Platform filter will be enabled, but make sure to select the appropriate platform type before proceeding.", "Platform Filter Required", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    platformFilterCheckBox.Checked = true;

                    // Show platform filter page
                    if (!group.ConfigGroupIds.IsNullOrEmpty())
                    {
                        filtersTabPage.Show();
                        platformFilterGroupBox.Select();
                        platformFilterGroupBox.Focus();
                    }

                }
                else if (!group.FilteredBeyondPlatform)
                {
                    
                    // This is only a warning. Nothing is blocked here; ApplySettings refuses to
                    // save until criteria beyond the platform exist.
                    MessageBox.Show("Automatic client configuration should be used with additional filtering criteria to avoid incorrectly configuring thin clients.\r\n\r\nMake sure to specify further filtering criteria before proceeding.", "Additional Filtering Criteria Required", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    if (!group.ConfigGroupIds.IsNullOrEmpty())
                    {
                        // show filtersTab
                        filtersTabPage.Show();

                        // highlight the current selection
                        if (group.UseModelFilter && !group.FilterByModel)
                            editModelFilterButton.Focus();
                        else if (group.UseVersionFilter && !group.FilterByVersion)
                            editVersionFilterButton.Focus();
                        else if (group.UseIpFilter && !group.FilterByIpAddress)
                            editIpFilterButton.Focus();
                        else if (group.UseMacFilter && !group.FilterByMac)
                            editMacFilterButton.Focus();
                        else if (group.UseNameFilter && !group.FilterByName)
                            editNameFilterButton.Focus();
                        else if (group.UseRegCodeFilter && !group.FilterByRegCode)
                            editRegCodeFilterButton.Focus();
                    }
                }
            }
            else
            {
                group.GroupType = ThinClientGroupType.Logical;

                // For example, if the platform filter was off at load and checking auto-config
                // forced it on, unchecking auto-config turns it off again. If the filter was
                // already on at load, it stays on.
                if (!platformFilterWasChecked && platformFilterCheckBox.Checked)
                {
                    platformFilterCheckBox.Checked = false;
                }
            }
        }

        /// <summary>
        /// Windows groups edit a template configuration group on the server through the snap-in
        /// editor. The Linux and Raspbian platforms use AutoCfgTemplateDlg on the group, and its
        /// ids are copied back on OK. Other platforms do nothing.
        /// </summary>
        private void editConfigurationButton_Click(object sender, EventArgs e)
		{
            DialogResult result = DialogResult.None;

            if (group.Platform == ClientPlatform.Windows)
            {
                // FirstOrDefault returns 0 when no id is positive, which sends control into the
                // lookup-or-create branch.
                int configGroupId = group.ConfigGroupIds.FirstOrDefault(id => id > 0);
                if (configGroupId <= 0)
                {
                    // First it looks for an existing Windows template configuration group named
                    // after this group. If there is none, it inserts one under the Windows root,
                    // using the group's name and description. That id then becomes the group's
                    // only configuration id.
                    configGroupId = RemotingClient.Instance.ConfigGroup_ExistingGroup((int)ClientPlatform.Windows, ConfigGroupType.GROUP_CFG_TEMPLATE, group.Name);
                    if (configGroupId <= 0)
                        configGroupId = RemotingClient.Instance.ConfigGroup_Insert(RemotingClient.Instance.ConfigGroup_GetRootId(ConfigGroupType.WINDOWS), ClientPlatform.Windows, ConfigGroupType.GROUP_CFG_TEMPLATE, group.Name, group.Name, string.Empty, group.Description);

                    group.ConfigGroupIds = new List<int>() { configGroupId };
                }
                else
                    configGroupId = group.ConfigGroupIds[0];

                // The snap-in editor is opened only when the id is not -1.
                if (configGroupId != -1)
                    result = SnapinControl.EditConfiguration(this, configGroupId);
            }
            else if (group.Platform == ClientPlatform.Linux_164 || group.Platform == ClientPlatform.Linux_163 || group.Platform == ClientPlatform.Linux)
            {
                AutoCfgTemplateDlg dlg = new AutoCfgTemplateDlg(group);
                result = dlg.ShowDialog(this);
                if (DialogResult.OK == result)
                {
                    // The Linux platforms take both the configuration group ids and the XML
                    // configuration object ids from the dialog. The Raspbian branch below copies
                    // only the configuration group ids.
                    group.ConfigGroupIds = dlg.Group.ConfigGroupIds;
                    group.XmlConfigObjectIds = dlg.Group.XmlConfigObjectIds;
                }
            }
            else if (group.Platform == ClientPlatform.RASPBIAN)
            {
                AutoCfgTemplateDlg dlg = new AutoCfgTemplateDlg(group);
                result = dlg.ShowDialog(this);
                if (DialogResult.OK == result)
                {
                    group.ConfigGroupIds = dlg.Group.ConfigGroupIds;
                }
            }
        }

        /// <summary>
        /// Runs only when the button becomes visible. It labels the button Edit when the group has
        /// any configuration or XML configuration ids, and Add otherwise.
        /// </summary>
        private void editConfigurationButton_VisibleChanged(object sender, EventArgs e)
        {
            if (editConfigurationButton.Visible)
            {
                var configIds = group.ConfigGroupIds.Count;
                var xmlConfigIds = group.XmlConfigObjectIds.Count;

                if (configIds > 0 || xmlConfigIds > 0)
                    editConfigurationButton.Text = "Edit configuration...";
                else
                    editConfigurationButton.Text = "Add configuration...";
            }
        }

        /// <summary>
        /// Replacing the list needs a changed list on OK and then a Yes. The comparison ignores
        /// case but not order, so the same ids in a different order still count as a change and
        /// bring up the confirmation.
        /// </summary>
        private void editConfiguredClientsButton_Click(object sender, EventArgs e)
        {
            ConfiguredClientListForm dlg = new ConfiguredClientListForm(group.ConfiguredClientIds);
            if (DialogResult.OK == dlg.ShowDialog(this))
            {
                if (!group.ConfiguredClientIds.SequenceEqual(dlg.ConfiguredClientList, StringComparer.OrdinalIgnoreCase))
                {
                    if (DialogResult.Yes == MessageBox.Show(this, "Do you really wish to make the changes to the configured client list?\r\n\r\nNOTE: If a client has been automatically configured previously but has been removed from the list, it will be reconfigured again with the new settings when next discovered.", "Confirm Configured Client List Change", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        group.ConfiguredClientIds = dlg.ConfiguredClientList;
                    }
                }
            }
        }

		/// <summary>
		/// The condition assigns the checkbox state to platformFilterGroupBox.Enabled and then
		/// tests it. Turning the filter on with an Unknown platform selects Linux 16.4 as the
		/// default. Turning it off unchecks every radio button, and through the radio handler that
		/// sets the platform to Unknown.
		/// </summary>
		private void platformFilterCheckBox_CheckedChanged(object sender, EventArgs e)
		{
            // if filter enabled, set first radiobutton checked on filter if platform is undefined
            if (platformFilterGroupBox.Enabled = platformFilterCheckBox.Checked)
            {
                if (group.Platform == ClientPlatform.Unknown)
                    linux_16_4_RadioButton.Checked = true;
            }
            // on disable, uncheck all platform filters
            else
            {
                foreach (var button in platformFilterGroupBox.Controls.OfType<RadioButton>())
                {
                    button.Checked = false;
                }
            }
        }

        /// <summary>
        /// Turns the checked radio button's Tag into group.Platform and AgentType. When no button
        /// is checked, or Tag is null, both become Unknown. The platform then decides which
        /// automatic features are allowed.
        /// </summary>
        private void PlatformRadioButtons_CheckedChanged(object sender, EventArgs e)
        {
            var target = platformFilterGroupBox.Controls.OfType<RadioButton>().FirstOrDefault(b => b.Checked);
            if (target != null && target.Tag != null)
            {
                group.Platform = (ClientPlatform)target.Tag;

                if (group.Platform == ClientPlatform.Linux_164 || group.Platform == ClientPlatform.Linux_163 || group.Platform == ClientPlatform.Linux)
                {
                    group.AgentType = AgentType.Linux;
                }
                else if (group.Platform == ClientPlatform.Windows)
                {
                    group.AgentType = AgentType.Windows;
                }
            }
            else
            {
                group.Platform = ClientPlatform.Unknown;
                group.AgentType = AgentType.Unknown;
            }

            // auto-updates and configurations are not supported for Windows as of now.
            autoFwUpdateCheckBox.Enabled = autoConfigCheckBox.Enabled = HasEditConfigPrivilege && HasEditGroupPrivilege && (group.Platform == ClientPlatform.Linux_164 || group.Platform == ClientPlatform.Linux_163 || group.Platform == ClientPlatform.Linux);

            if (group.Platform != ClientPlatform.Linux_164 && group.Platform != ClientPlatform.Linux_163 && group.Platform != ClientPlatform.Linux)
                autoConfigCheckBox.Checked = autoFwUpdateCheckBox.Checked = false;

            // renaming is not supported for undefined platform type.
            autoNameClientsCheckBox.Enabled = HasEditConfigPrivilege && HasEditGroupPrivilege && group.Platform != ClientPlatform.Unknown;

            if (group.Platform == ClientPlatform.Unknown)
                autoNameClientsCheckBox.Checked = false;

			// Domain settings apply only to Windows and, as at load, need the group privilege.
			domainSettingsButton.Enabled = (HasEditGroupPrivilege && group.Platform == ClientPlatform.Windows);
        }

		/// <summary>
		/// These filter checkbox handlers only warn. A checked filter with no criteria is left as
		/// it is, but it blocks saving in ApplySettings when auto-config or auto firmware update is
		/// on.
		/// </summary>
		private void modelFilterCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (modelFilterCheckBox.Checked && !group.FilterByModel)
			{
				MessageBox.Show("Make sure to specify model filtering values.  If no filter criteria are specified, the model filter will be considered disabled when processing group population.", "Specify Model Filter Criteria", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				editModelFilterButton.Focus();
			}
		}

		private void editModelFilterButton_Click(object sender, EventArgs e)
		{
            // The list is replaced only when it differs from the current one ignoring case, with
            // order counted. For example, ["A","b"] against ["a","B"] is kept as it is, while
            // ["b","a"] replaces ["a","b"].
            FilterListForm dlg = new FilterListForm("Filter Thin Client Models", group.ModelFilter, HasEditGroupPrivilege);
            if (DialogResult.OK == dlg.ShowDialog(this))
            {
                if (!group.ModelFilter.SequenceEqual(dlg.FilterList, StringComparer.OrdinalIgnoreCase))
                    group.ModelFilter = dlg.FilterList;
            }
		}

		private void versionFilterCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (versionFilterCheckBox.Checked && !group.FilterByVersion)
			{
				MessageBox.Show("Make sure to specify version filtering values.  If no filter criteria are specified, the version filter will be considered disabled when processing group population.", "Specify Version Filter Criteria", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				editVersionFilterButton.Focus();
			}
		}

		private void editVersionFilterButton_Click(object sender, EventArgs e)
		{
            FilterListForm dlg = new FilterListForm("Filter Thin Client Versions", group.VersionFilter, HasEditGroupPrivilege);
            if (DialogResult.OK == dlg.ShowDialog(this))
            {
                if (!group.VersionFilter.SequenceEqual(dlg.FilterList, StringComparer.OrdinalIgnoreCase))
                    group.VersionFilter = dlg.FilterList;
            }
		}
		private void ipFilterCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (ipFilterCheckBox.Checked && !group.FilterByIpAddress)
			{
				MessageBox.Show("Make sure to specify IP address filtering values.  If no filter criteria are specified, the IP address filter will be considered disabled when processing group population.", "Specify IP address Filter Criteria", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				editIpFilterButton.Focus();
			}
		}

		private void editIpFilterButton_Click(object sender, EventArgs e)
		{
            // IsIpFilter is set only for the IP list; the MAC list sets IsMacFilter instead. The
            // other filter lists pass neither flag.
            FilterListForm dlg = new FilterListForm("Filter IP Addresses", group.IpAddressFilter, HasEditGroupPrivilege) { IsIpFilter = true };
            if (DialogResult.OK == dlg.ShowDialog(this))
            {
                if (!group.IpAddressFilter.SequenceEqual(dlg.FilterList, StringComparer.OrdinalIgnoreCase))
                    group.IpAddressFilter = dlg.FilterList;
            }
		}
		private void macFilterCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (macFilterCheckBox.Checked && !group.FilterByMac)
			{
				MessageBox.Show("Make sure to specify MAC address filtering values.  If no filter criteria are specified, the MAC address filter will be considered disabled when processing group population.", "Specify MAC address Filter Criteria", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				editMacFilterButton.Focus();
			}
		}

		private void editMacFilterButton_Click(object sender, EventArgs e)
		{
            FilterListForm dlg = new FilterListForm("Filter MAC Addresses", group.MacFilter, HasEditGroupPrivilege) { IsMacFilter = true };
            if (DialogResult.OK == dlg.ShowDialog(this))
            {
                if (!group.MacFilter.SequenceEqual(dlg.FilterList, StringComparer.OrdinalIgnoreCase))
                    group.MacFilter = dlg.FilterList;
            }
		}
		private void nameFilterCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (nameFilterCheckBox.Checked && !group.FilterByName)
			{
				MessageBox.Show("Make sure to specify name filtering values.  If no filter criteria are specified, the name filter will be considered disabled when processing group population.", "Specify Name Filter Criteria", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				editNameFilterButton.Focus();
			}
		}

		private void editNameFilterButton_Click(object sender, EventArgs e)
		{
            FilterListForm dlg = new FilterListForm("Filter Computer Names", group.NameFilter, HasEditGroupPrivilege);
            if (DialogResult.OK == dlg.ShowDialog(this))
            {
                if (!group.NameFilter.SequenceEqual(dlg.FilterList, StringComparer.OrdinalIgnoreCase))
                    group.NameFilter = dlg.FilterList;
            }
		}
		private void regCodeFilterCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (regCodeFilterCheckBox.Checked && !group.FilterByRegCode)
			{
				MessageBox.Show("Make sure to specify registration code filtering values.  If no filter criteria are specified, the registration code filter will be considered disabled when processing group population.", "Specify Registration Code Filter Criteria", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				editRegCodeFilterButton.Focus();
			}
		}

		private void editRegCodeFilterButton_Click(object sender, EventArgs e)
		{
            FilterListForm dlg = new FilterListForm("Filter Registration Codes", group.RegCodeFilter, HasEditGroupPrivilege);
            if (DialogResult.OK == dlg.ShowDialog(this))
            {
                if (!group.RegCodeFilter.SequenceEqual(dlg.FilterList, StringComparer.OrdinalIgnoreCase))
                    group.RegCodeFilter = dlg.FilterList;
            }
		}

        /// <summary>
        /// Makes sure auto-naming has a settings object before domain settings or the pattern are
        /// used. It creates a default one with the group id, false and empty strings, and leaves
        /// existing settings as they are.
        /// </summary>
        private void autoNameClientsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (autoNameClientsCheckBox.Checked)
            {
                if (group.AutoNamingSettings == null)
                    group.AutoNamingSettings = new GroupAutoNamingSettings(@group.Id, "", false, "", "", "", "");
            }
        }

        private static readonly Regex rxInvalidChars = new Regex(@"[^0-9a-zA-Z-<>:]");
        /// <summary>
        /// Control characters such as backspace and the clipboard shortcuts are let through. Text
        /// that is pasted therefore skips this filter and is checked afterwards by
        /// namingPatternTextBox_TextChanged.
        /// </summary>
        private void namingPatternTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // If this is a control char, let it go.
            if (!char.IsControl(e.KeyChar))
            {
                // Is it invalid ?
                if (GroupAutoNamingSettings.InvalidCharsRegex.IsMatch(e.KeyChar.ToString()))
                {
                    // Gobble up the character.
                    e.Handled = true;
                }
            }
        }

        
        private void namingPatternTextBox_TextChanged(object sender, EventArgs e)
        {
           // Invalid characters that get past KeyPress, for example by pasting, bring up a warning
           // and select the text. The text itself is not changed here.
           MatchCollection matchList = GroupAutoNamingSettings.InvalidCharsRegex.Matches(namingPatternTextBox.Text);
           if (matchList.Count > 0)
           {
                MessageBox.Show(this, "Only alpha-numeric characters and hyphens '-' are supported for computer names.", "Invalid Computer Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                namingPatternTextBox.SelectAll();
                namingPatternTextBox.Focus();
           }
        }

		/// <summary>
		/// The dialog is opened with the current auto-naming settings, which may be null. On OK,
		/// only the five domain fields are copied: into the existing settings, or into a new
		/// default settings object when there is none.
		/// </summary>
		private void domainSettingsButton_Click(object sender, EventArgs e)
		{
			using (GroupAutoNamingOptionsForm dlg = new GroupAutoNamingOptionsForm(group.AutoNamingSettings))
			{
				if (DialogResult.OK == dlg.ShowDialog(this))
				{
                    if (group.AutoNamingSettings == null)
                    {
                        group.AutoNamingSettings = new GroupAutoNamingSettings(@group.Id, "", false, "", "", "", "")
                        {
                            JoinDomain = dlg.Settings.JoinDomain,
                            DomainName = dlg.Settings.DomainName,
                            DomainOu = dlg.Settings.DomainOu,
                            Username = dlg.Settings.Username,
                            Password = dlg.Settings.Password
                        };
                    }
                    else
                    {
                        group.AutoNamingSettings.JoinDomain = dlg.Settings.JoinDomain;
                        group.AutoNamingSettings.DomainName = dlg.Settings.DomainName;
                        group.AutoNamingSettings.DomainOu = dlg.Settings.DomainOu;
                        group.AutoNamingSettings.Username = dlg.Settings.Username;
                        group.AutoNamingSettings.Password = dlg.Settings.Password;
                    }
				}
			}
		}


        private void autoNamingHelpLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The Help link toggles the help panel, and the Close link only hides it.
            autoNamingHelpPanel.Visible = !autoNamingHelpPanel.Visible;
        }

        private void autoNamingHelpCloseLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            autoNamingHelpPanel.Visible = false;
        }

        /// <summary>
        /// Works like the auto-config handler but changes no group type and does nothing when
        /// unchecked. Focus moves to the filters only when a firmware version is already chosen.
        /// </summary>
        private void autoFwUpdateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (autoFwUpdateCheckBox.Checked)
            {
                // message about requiring Platform filter
                if (!platformFilterCheckBox.Checked || !platformFilterGroupBox.Controls.OfType<RadioButton>().Any(b => b.Checked == true))
                {
                    MessageBox.Show("Automatic firmware update requires the Platform filter with an appropriate platform selected and at least one additional filter option enabled to avoid incorrectly updating thin client firmware.\r\n\r\nThe Platform filter will be enabled, but make sure to select the appropriate platform type before proceeding.", "Platform Filter Required", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    platformFilterCheckBox.Checked = true;

                    if (!group.AutoFwVersion.IsEmpty())
                    {
                        filtersTabPage.Show();
                        platformFilterGroupBox.Select();
                        platformFilterGroupBox.Focus();
                    }
                }
                else if (!group.FilteredBeyondPlatform)
                {
                    MessageBox.Show("Automatic firmware update should be used with additional filtering criteria to avoid incorrectly updating thin client firmware.\r\n\r\nMake sure to specify further filtering criteria before proceeding.", "Additional Filtering Criteria Required", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    if (!group.AutoFwVersion.IsEmpty())
                    {
                        filtersTabPage.Show();

                        //hightlight the current selection
                        if (group.UseModelFilter && !group.FilterByModel)
                            editModelFilterButton.Focus();
                        else if (group.UseVersionFilter && !group.FilterByVersion)
                            editVersionFilterButton.Focus();
                        else if (group.UseIpFilter && !group.FilterByIpAddress)
                            editIpFilterButton.Focus();
                        else if (group.UseMacFilter && !group.FilterByMac)
                            editMacFilterButton.Focus();
                        else if (group.UseNameFilter && !group.FilterByName)
                            editNameFilterButton.Focus();
                        else if (group.UseRegCodeFilter && !group.FilterByRegCode)
                            editRegCodeFilterButton.Focus();

                    }
                }
            }
        }

        private void selectFwButton_Click(object sender, EventArgs e)
        {
            // The firmware dialog starts with the values currently in the form. An empty version
            // box is passed as null rather than an empty string.
            MessageBox.Show("Please make certain to select an appropriate firmware package for the thin clients within this group. Thin clients should only be upgraded with compatible firmware versions, and clients with more recent firmware versions will not be reverted to an earlier version.", "Group Minimum Firmware", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            using (FirmwareDialog dlg = new FirmwareDialog() { AcceptButtonText = "OK", DoFactory = fwDoFactoryCheckBox.Checked, UsePeer = fwUsePeerCheckBox.Checked, CanDefer = canDeferCheckBox.Checked, AcceptTimeout = (int)acceptTimeoutNumericUpDown.Value, IdlePeriod = (int)idlePeriodNumericUpDown.Value, OnReboot = fwOnRebootCheckBox.Checked, MaxDeferralTime = (int)maxDeferralTimeNumericUpDown.Value })
            {
                dlg.SelectedFirmwareName = !fwAutoVersionTextBox.Text.IsEmpty() ? fwAutoVersionTextBox.Text : null;
                if (DialogResult.OK == dlg.ShowDialog(this))
                {
                    // The results are written back through the controls so that the bindings and
                    // handlers update group. afterIdleCheckBox is set before the idle value, so
                    // its handler zeroes the value before the dialog's idle value is written.
                    fwAutoVersionTextBox.Text = dlg.SelectedFirmwareName;
                    fwDoFactoryCheckBox.Checked = dlg.DoFactory;
                    fwUsePeerCheckBox.Checked = dlg.UsePeer;
                    canDeferCheckBox.Checked = dlg.CanDefer;
                    acceptTimeoutNumericUpDown.Value = dlg.AcceptTimeout;
                    afterIdleCheckBox.Checked = dlg.IdlePeriod > 0;
                    idlePeriodNumericUpDown.Value = dlg.IdlePeriod;
                    fwOnRebootCheckBox.Checked = dlg.OnReboot;
                    maxDeferralTimeNumericUpDown.Value = dlg.MaxDeferralTime;
                }
            }
        }

        private void fwAddonsSelectButton_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Please make certain to select appropriate firmware addon packages for the thin clients within this group. Thin clients should only be upgraded with compatible firmware addon versions.", "Group Firmware Addons", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            // Addon selection uses the same deferral values but forces factory reset and peer
            // download off and disabled, and allows choosing several packages. The dialog's
            // deferral values are not copied back.
            using (FirmwareDialog dlg = new FirmwareDialog() { AcceptButtonText = "OK", DoFactory = false, UsePeer = false, CanDefer = canDeferCheckBox.Checked, AcceptTimeout = (int)acceptTimeoutNumericUpDown.Value, IdlePeriod = (int)idlePeriodNumericUpDown.Value, OnReboot = fwOnRebootCheckBox.Checked, MaxDeferralTime = (int)maxDeferralTimeNumericUpDown.Value, EnableDoFactory = false, EnableUsePeer = false, AllowMultiSelect = true })
            {
                if (DialogResult.OK == dlg.ShowDialog(this) && dlg.SelectedFirmwareNames != null && dlg.SelectedFirmwareNames.Count > 0)
                {
                    //add to list if not already there
                    foreach (var name in dlg.SelectedFirmwareNames)
                    {
                        // Only names not already in the list are added; Contains compares the
                        // strings exactly. For example, ["a"] plus a selection of ["a","b"] gives
                        // ["a","b"].
                        if (!fwAddonsList.Contains(name))
                            fwAddonsList.Add(name);
                    }
                }
            }
        }

        private void canDeferCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Needed because CanDefer is not data-bound. The accept timeout is usable only while
            // deferral is allowed, and the maximum deferral time needs either deferral or the idle
            // option.
            group.CanDefer = canDeferCheckBox.Checked;
            acceptTimeoutNumericUpDown.Enabled = HasEditConfigPrivilege && canDeferCheckBox.Checked;
            maxDeferralTimeNumericUpDown.Enabled = HasEditConfigPrivilege && (canDeferCheckBox.Checked || afterIdleCheckBox.Checked);
        }

        private void afterIdleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            idlePeriodNumericUpDown.Enabled = HasEditConfigPrivilege && afterIdleCheckBox.Checked;
            // Unchecking resets the idle period to 0, which through its binding clears
            // group.IdlePeriod. That is how "no idle wait" is stored, and Load reads it back the
            // same way.
            if (!afterIdleCheckBox.Checked)
                idlePeriodNumericUpDown.Value = 0;

            maxDeferralTimeNumericUpDown.Enabled = HasEditConfigPrivilege && (canDeferCheckBox.Checked || afterIdleCheckBox.Checked);
        }


        #region OK/Cancel buttons
		private void cancelButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// A failed ApplySettings leaves the dialog open with focus already moved to the
			// offending field. The Cancel button closes it with DialogResult.Cancel, which is set
			// on that button in the layout code.
			if (ApplySettings())
			{
				this.DialogResult = DialogResult.OK;
				Close();
			}
		}
        #endregion
        #region FW Addons context menu
        private void fwAddonsContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Remove is offered only when something is selected, and Remove All only when the list
            // has items.
            removeAddonsToolStripMenuItem.Enabled = fwAddonsListBox.SelectedItems.Count > 0;
            removeAllAddonsToolStripMenuItem.Enabled = fwAddonsListBox.Items.Count > 0;
        }

        private void removeAddonsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Takes a copy of the selection first, because removing items from the bound list
            // changes SelectedItems while the loop runs.
            var selected = fwAddonsListBox.SelectedItems.ToList<string>();
            foreach (var fwName in selected)
            {
                    fwAddonsList.Remove(fwName);
            }
        }

        private void removeAllAddonsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Clearing the wrapper empties group.AutoFwAddons as well.
            fwAddonsList.Clear();
        }

        #endregion
        #endregion

        #region Windows Form Designer generated code
        private IContainer components;
        private GroupBox ipFilterGroupBox;
        private CheckBox ipFilterCheckBox;
        private Label nameLabel;
        private TextBox descriptionTextBox;
        private TextBox nameTextBox;
        private Label descriptionLabel;
        private Button okButton;
        private Button cancelButton;
        private ToolTip toolTip;
        private GroupBox macFilterGroupBox;
        private CheckBox macFilterCheckBox;
        private Label ipFilterDescriptionLabel;
        private Button editMacFilterButton;
        private Label macFilterDescriptionLabel;
        private GroupBox nameFilterGroupBox;
        private Button editNameFilterButton;
        private Label nameFilterDescriptionLabel;
        private CheckBox nameFilterCheckBox;
        private GroupBox platformFilterGroupBox;
        private Label platformFilterDescriptionLabel;
        private Button showHideOptionsButton;
        private Label bottomSeparatorLabel;
        private CheckBox autoConfigCheckBox;
        private Button editConfigurationButton;
        private Button editConfiguredClientsButton;
        private RadioButton windowsRadioButton;
        private RadioButton linux_16_4_RadioButton;
        private CheckBox platformFilterCheckBox;
        private GroupBox modelFilterGroupBox;
        private Button editModelFilterButton;
        private Label modelFilterDescriptionLabel;
        private CheckBox modelFilterCheckBox;
        private GroupBox versionFilterGroupBox;
        private Button editVersionFilterButton;
        private Label versionFilterDescriptionLabel;
        private CheckBox versionFilterCheckBox;
        private Label regCodeFilterDescriptionLabel;
        private CheckBox regCodeFilterCheckBox;
        private GroupBox regCodeFilterGroupBox;
        private Button editRegCodeFilterButton;
        private Button editIpFilterButton;
        private Label autoNameDescriptionLabel;
        private CheckBox autoNameClientsCheckBox;
        private GroupBox autoNamingGroupBox;
        private TextBox namingPatternTextBox;
        private Button domainSettingsButton;
        private Label autoFwDescriptionLabel;
        private CheckBox autoFwUpdateCheckBox;
        private GroupBox autoFwGroupBox;
        private TextBox fwAutoVersionTextBox;
        private Button fwSelectButton;
        private TabControl optionsTabControl;
        private TabPage filtersTabPage;
        private TabPage configTabPage;
        private Label autoConfigDescriptionLabel;
        private GroupBox autoConfigGroupBox;
        private LinkLabel autoNamingHelpLinkLabel;
        private Panel autoNamingHelpPanel;
        private LinkLabel autoNamingHelpCloseLinkLabel;
        private RichTextBox autoNamingHelpRichTextBox;
        private CheckBox fwOnRebootCheckBox;
        private CheckBox fwUsePeerCheckBox;
        private CheckBox fwDoFactoryCheckBox;
        private GroupBox deferralOptionsGroupBox;
        private Label label9;
        private Label maxDeferralMinutesLabel;
        private NumericUpDown maxDeferralTimeNumericUpDown;
        private CheckBox afterIdleCheckBox;
        private Label idleMinutesLabel;
        private NumericUpDown idlePeriodNumericUpDown;
        private Label acceptTimeoutSecondsLabel;
        private NumericUpDown acceptTimeoutNumericUpDown;
        private Label acceptTimeoutLabel;
        private CheckBox canDeferCheckBox;
        private Label defferalOptionsDescriptionLabel;
        private Button fwAddonsSelectButton;
        private ListBox fwAddonsListBox;
        private ContextMenuStrip fwAddonsContextMenuStrip;
        private ToolStripMenuItem removeAddonsToolStripMenuItem;
        private ToolStripMenuItem removeAllAddonsToolStripMenuItem;
        private RadioButton linux_16_3_RadioButton;
        private CheckBox factoryBeforeAutoConfigCheckBox;

        /// <summary>
        /// The components container owns the tooltip and the addon context menu, which are created
        /// with it in InitializeComponent, so disposing it releases both.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out every control. It wires the handlers that are not attached in Load
        /// and makes okButton the AcceptButton, so Enter runs okButton_Click. It also sets the
        /// limits the code relies on: idle period and maximum deferral up to 1440, and accept
        /// timeout up to 120 with a default of 30.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ThinClientGroupForm));
            this.ipFilterGroupBox = new GroupBox();
            this.editIpFilterButton = new Button();
            this.ipFilterDescriptionLabel = new Label();
            this.ipFilterCheckBox = new CheckBox();
            this.nameLabel = new Label();
            this.descriptionTextBox = new TextBox();
            this.nameTextBox = new TextBox();
            this.descriptionLabel = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.toolTip = new ToolTip(this.components);
            this.platformFilterCheckBox = new CheckBox();
            this.macFilterGroupBox = new GroupBox();
            this.editMacFilterButton = new Button();
            this.macFilterDescriptionLabel = new Label();
            this.macFilterCheckBox = new CheckBox();
            this.nameFilterGroupBox = new GroupBox();
            this.editNameFilterButton = new Button();
            this.nameFilterDescriptionLabel = new Label();
            this.nameFilterCheckBox = new CheckBox();
            this.autoConfigCheckBox = new CheckBox();
            this.editConfigurationButton = new Button();
            this.editConfiguredClientsButton = new Button();
            this.editModelFilterButton = new Button();
            this.modelFilterCheckBox = new CheckBox();
            this.editVersionFilterButton = new Button();
            this.versionFilterCheckBox = new CheckBox();
            this.regCodeFilterCheckBox = new CheckBox();
            this.regCodeFilterGroupBox = new GroupBox();
            this.editRegCodeFilterButton = new Button();
            this.regCodeFilterDescriptionLabel = new Label();
            this.autoNameClientsCheckBox = new CheckBox();
            this.autoNamingHelpLinkLabel = new LinkLabel();
            this.namingPatternTextBox = new TextBox();
            this.domainSettingsButton = new Button();
            this.autoFwUpdateCheckBox = new CheckBox();
            this.fwAutoVersionTextBox = new TextBox();
            this.fwSelectButton = new Button();
            this.fwOnRebootCheckBox = new CheckBox();
            this.fwUsePeerCheckBox = new CheckBox();
            this.fwDoFactoryCheckBox = new CheckBox();
            this.afterIdleCheckBox = new CheckBox();
            this.idlePeriodNumericUpDown = new NumericUpDown();
            this.acceptTimeoutNumericUpDown = new NumericUpDown();
            this.acceptTimeoutLabel = new Label();
            this.canDeferCheckBox = new CheckBox();
            this.maxDeferralTimeNumericUpDown = new NumericUpDown();
            this.label9 = new Label();
            this.fwAddonsSelectButton = new Button();
            this.factoryBeforeAutoConfigCheckBox = new CheckBox();
            this.platformFilterGroupBox = new GroupBox();
            this.linux_16_3_RadioButton = new RadioButton();
            this.linux_16_4_RadioButton = new RadioButton();
            this.windowsRadioButton = new RadioButton();
            this.platformFilterDescriptionLabel = new Label();
            this.modelFilterGroupBox = new GroupBox();
            this.modelFilterDescriptionLabel = new Label();
            this.versionFilterGroupBox = new GroupBox();
            this.versionFilterDescriptionLabel = new Label();
            this.autoNamingGroupBox = new GroupBox();
            this.autoNameDescriptionLabel = new Label();
            this.autoFwGroupBox = new GroupBox();
            this.fwAddonsListBox = new ListBox();
            this.fwAddonsContextMenuStrip = new ContextMenuStrip(this.components);
            this.removeAddonsToolStripMenuItem = new ToolStripMenuItem();
            this.removeAllAddonsToolStripMenuItem = new ToolStripMenuItem();
            this.autoFwDescriptionLabel = new Label();
            this.showHideOptionsButton = new Button();
            this.bottomSeparatorLabel = new Label();
            this.optionsTabControl = new TabControl();
            this.filtersTabPage = new TabPage();
            this.configTabPage = new TabPage();
            this.autoNamingHelpPanel = new Panel();
            this.autoNamingHelpRichTextBox = new RichTextBox();
            this.autoNamingHelpCloseLinkLabel = new LinkLabel();
            this.deferralOptionsGroupBox = new GroupBox();
            this.maxDeferralMinutesLabel = new Label();
            this.idleMinutesLabel = new Label();
            this.acceptTimeoutSecondsLabel = new Label();
            this.defferalOptionsDescriptionLabel = new Label();
            this.autoConfigGroupBox = new GroupBox();
            this.autoConfigDescriptionLabel = new Label();
            this.ipFilterGroupBox.SuspendLayout();
            this.macFilterGroupBox.SuspendLayout();
            this.nameFilterGroupBox.SuspendLayout();
            this.regCodeFilterGroupBox.SuspendLayout();
            ((ISupportInitialize)(this.idlePeriodNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.acceptTimeoutNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.maxDeferralTimeNumericUpDown)).BeginInit();
            this.platformFilterGroupBox.SuspendLayout();
            this.modelFilterGroupBox.SuspendLayout();
            this.versionFilterGroupBox.SuspendLayout();
            this.autoNamingGroupBox.SuspendLayout();
            this.autoFwGroupBox.SuspendLayout();
            this.fwAddonsContextMenuStrip.SuspendLayout();
            this.optionsTabControl.SuspendLayout();
            this.filtersTabPage.SuspendLayout();
            this.configTabPage.SuspendLayout();
            this.autoNamingHelpPanel.SuspendLayout();
            this.deferralOptionsGroupBox.SuspendLayout();
            this.autoConfigGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // ipFilterGroupBox
            // 
            this.ipFilterGroupBox.Controls.Add(this.editIpFilterButton);
            this.ipFilterGroupBox.Controls.Add(this.ipFilterDescriptionLabel);
            this.ipFilterGroupBox.Location = new Point(528, 15);
            this.ipFilterGroupBox.Margin = new Padding(6, 9, 6, 9);
            this.ipFilterGroupBox.Name = "ipFilterGroupBox";
            this.ipFilterGroupBox.Padding = new Padding(9, 0, 9, 9);
            this.ipFilterGroupBox.Size = new Size(506, 166);
            this.ipFilterGroupBox.TabIndex = 10;
            this.ipFilterGroupBox.TabStop = false;
            // 
            // editIpFilterButton
            // 
            this.editIpFilterButton.Location = new Point(101, 102);
            this.editIpFilterButton.Margin = new Padding(6);
            this.editIpFilterButton.Name = "editIpFilterButton";
            this.editIpFilterButton.Size = new Size(253, 42);
            this.editIpFilterButton.TabIndex = 0;
            this.editIpFilterButton.Text = "Edit IP Filter list...";
            this.toolTip.SetToolTip(this.editIpFilterButton, "Add/remove IP address criteria from the filter list.");
            this.editIpFilterButton.UseVisualStyleBackColor = true;
            this.editIpFilterButton.Click += new EventHandler(this.editIpFilterButton_Click);
            // 
            // ipFilterDescriptionLabel
            // 
            this.ipFilterDescriptionLabel.AutoSize = true;
            this.ipFilterDescriptionLabel.Location = new Point(15, 35);
            this.ipFilterDescriptionLabel.Margin = new Padding(6, 0, 6, 0);
            this.ipFilterDescriptionLabel.Name = "ipFilterDescriptionLabel";
            this.ipFilterDescriptionLabel.Size = new Size(433, 50);
            this.ipFilterDescriptionLabel.TabIndex = 11;
            this.ipFilterDescriptionLabel.Text = "Automatically populate this group with thin clients\r\nthat have an IP address fitting specified criteria.";
            // 
            // ipFilterCheckBox
            // 
            this.ipFilterCheckBox.AutoSize = true;
            this.ipFilterCheckBox.Location = new Point(541, 13);
            this.ipFilterCheckBox.Margin = new Padding(6);
            this.ipFilterCheckBox.Name = "ipFilterCheckBox";
            this.ipFilterCheckBox.Size = new Size(207, 29);
            this.ipFilterCheckBox.TabIndex = 9;
            this.ipFilterCheckBox.Text = "Filter by IP Address";
            this.toolTip.SetToolTip(this.ipFilterCheckBox, "Automatically populate this group with thin clients\r\nthat have an IP address fitting specified criteria.");
            this.ipFilterCheckBox.UseVisualStyleBackColor = true;
            this.ipFilterCheckBox.CheckedChanged += new EventHandler(this.ipFilterCheckBox_CheckedChanged);
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new Point(72, 35);
            this.nameLabel.Margin = new Padding(9, 9, 0, 9);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new Size(80, 25);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "Name : ";
            this.nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // descriptionTextBox
            // 
            this.descriptionTextBox.Location = new Point(161, 85);
            this.descriptionTextBox.Margin = new Padding(9);
            this.descriptionTextBox.Name = "descriptionTextBox";
            this.descriptionTextBox.Size = new Size(402, 29);
            this.descriptionTextBox.TabIndex = 3;
            this.toolTip.SetToolTip(this.descriptionTextBox, "(Optional) Enter a description for the group.");
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new Point(161, 30);
            this.nameTextBox.Margin = new Padding(9);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new Size(402, 29);
            this.nameTextBox.TabIndex = 1;
            this.toolTip.SetToolTip(this.nameTextBox, "Enter the group name.");
            this.nameTextBox.TextChanged += new EventHandler(this.nameTextBox_TextChanged);
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.Location = new Point(26, 90);
            this.descriptionLabel.Margin = new Padding(9, 9, 0, 9);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new Size(125, 25);
            this.descriptionLabel.TabIndex = 2;
            this.descriptionLabel.Text = "Description : ";
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.okButton.Location = new Point(794, 998);
            this.okButton.Margin = new Padding(9);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(125, 42);
            this.okButton.TabIndex = 10;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(937, 998);
            this.cancelButton.Margin = new Padding(9);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(130, 42);
            this.cancelButton.TabIndex = 11;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // platformFilterCheckBox
            // 
            this.platformFilterCheckBox.AutoSize = true;
            this.platformFilterCheckBox.Location = new Point(24, 13);
            this.platformFilterCheckBox.Margin = new Padding(6);
            this.platformFilterCheckBox.Name = "platformFilterCheckBox";
            this.platformFilterCheckBox.Size = new Size(182, 29);
            this.platformFilterCheckBox.TabIndex = 0;
            this.platformFilterCheckBox.Text = "Filter by Platform";
            this.toolTip.SetToolTip(this.platformFilterCheckBox, "Automatically populate this group with thin clients\r\nthat match the specified platform.");
            this.platformFilterCheckBox.UseVisualStyleBackColor = true;
            this.platformFilterCheckBox.CheckedChanged += new EventHandler(this.platformFilterCheckBox_CheckedChanged);
            // 
            // macFilterGroupBox
            // 
            this.macFilterGroupBox.Controls.Add(this.editMacFilterButton);
            this.macFilterGroupBox.Controls.Add(this.macFilterDescriptionLabel);
            this.macFilterGroupBox.Location = new Point(528, 199);
            this.macFilterGroupBox.Margin = new Padding(6, 9, 6, 9);
            this.macFilterGroupBox.Name = "macFilterGroupBox";
            this.macFilterGroupBox.Padding = new Padding(9, 0, 9, 9);
            this.macFilterGroupBox.Size = new Size(506, 166);
            this.macFilterGroupBox.TabIndex = 13;
            this.macFilterGroupBox.TabStop = false;
            this.toolTip.SetToolTip(this.macFilterGroupBox, "Auto-populate based on thin client MAC address.");
            // 
            // editMacFilterButton
            // 
            this.editMacFilterButton.Location = new Point(101, 102);
            this.editMacFilterButton.Margin = new Padding(6);
            this.editMacFilterButton.Name = "editMacFilterButton";
            this.editMacFilterButton.Size = new Size(253, 42);
            this.editMacFilterButton.TabIndex = 0;
            this.editMacFilterButton.Text = "Edit MAC list...";
            this.toolTip.SetToolTip(this.editMacFilterButton, "Add/remove MAC(s) from the filter list.");
            this.editMacFilterButton.UseVisualStyleBackColor = true;
            this.editMacFilterButton.Click += new EventHandler(this.editMacFilterButton_Click);
            // 
            // macFilterDescriptionLabel
            // 
            this.macFilterDescriptionLabel.AutoSize = true;
            this.macFilterDescriptionLabel.Location = new Point(15, 35);
            this.macFilterDescriptionLabel.Margin = new Padding(6, 0, 6, 0);
            this.macFilterDescriptionLabel.Name = "macFilterDescriptionLabel";
            this.macFilterDescriptionLabel.Size = new Size(433, 50);
            this.macFilterDescriptionLabel.TabIndex = 14;
            this.macFilterDescriptionLabel.Text = "Automatically populate this group with thin clients\r\nthat have a MAC address fitting specified criteria.";
            // 
            // macFilterCheckBox
            // 
            this.macFilterCheckBox.AutoSize = true;
            this.macFilterCheckBox.Location = new Point(541, 199);
            this.macFilterCheckBox.Margin = new Padding(6);
            this.macFilterCheckBox.Name = "macFilterCheckBox";
            this.macFilterCheckBox.Size = new Size(235, 29);
            this.macFilterCheckBox.TabIndex = 12;
            this.macFilterCheckBox.Text = "Filter by MAC Address";
            this.toolTip.SetToolTip(this.macFilterCheckBox, "Automatically populate this group with thin clients\r\nthat have a MAC address fitting specified criteria.");
            this.macFilterCheckBox.UseVisualStyleBackColor = true;
            this.macFilterCheckBox.CheckedChanged += new EventHandler(this.macFilterCheckBox_CheckedChanged);
            // 
            // nameFilterGroupBox
            // 
            this.nameFilterGroupBox.Controls.Add(this.editNameFilterButton);
            this.nameFilterGroupBox.Controls.Add(this.nameFilterDescriptionLabel);
            this.nameFilterGroupBox.Location = new Point(528, 384);
            this.nameFilterGroupBox.Margin = new Padding(6, 9, 6, 9);
            this.nameFilterGroupBox.Name = "nameFilterGroupBox";
            this.nameFilterGroupBox.Padding = new Padding(9, 0, 9, 9);
            this.nameFilterGroupBox.Size = new Size(506, 166);
            this.nameFilterGroupBox.TabIndex = 16;
            this.nameFilterGroupBox.TabStop = false;
            this.toolTip.SetToolTip(this.nameFilterGroupBox, "Auto-populate based on thin client computer name.");
            // 
            // editNameFilterButton
            // 
            this.editNameFilterButton.Location = new Point(101, 102);
            this.editNameFilterButton.Margin = new Padding(6);
            this.editNameFilterButton.Name = "editNameFilterButton";
            this.editNameFilterButton.Size = new Size(253, 42);
            this.editNameFilterButton.TabIndex = 0;
            this.editNameFilterButton.Text = "Edit computer name list...";
            this.toolTip.SetToolTip(this.editNameFilterButton, "Add/remove name(s) from the filter list.");
            this.editNameFilterButton.UseVisualStyleBackColor = true;
            this.editNameFilterButton.Click += new EventHandler(this.editNameFilterButton_Click);
            // 
            // nameFilterDescriptionLabel
            // 
            this.nameFilterDescriptionLabel.AutoSize = true;
            this.nameFilterDescriptionLabel.Location = new Point(15, 35);
            this.nameFilterDescriptionLabel.Margin = new Padding(6, 0, 6, 0);
            this.nameFilterDescriptionLabel.Name = "nameFilterDescriptionLabel";
            this.nameFilterDescriptionLabel.Size = new Size(441, 50);
            this.nameFilterDescriptionLabel.TabIndex = 17;
            this.nameFilterDescriptionLabel.Text = "Automatically populate this group with thin clients\r\nthat have computer names fitting specified criteria.";
            // 
            // nameFilterCheckBox
            // 
            this.nameFilterCheckBox.AutoSize = true;
            this.nameFilterCheckBox.Location = new Point(541, 382);
            this.nameFilterCheckBox.Margin = new Padding(6);
            this.nameFilterCheckBox.Name = "nameFilterCheckBox";
            this.nameFilterCheckBox.Size = new Size(264, 29);
            this.nameFilterCheckBox.TabIndex = 15;
            this.nameFilterCheckBox.Text = "Filter by Computer Names";
            this.toolTip.SetToolTip(this.nameFilterCheckBox, "Automatically populate this group with thin clients\r\nthat have computer names fitting specified criteria.");
            this.nameFilterCheckBox.UseVisualStyleBackColor = true;
            this.nameFilterCheckBox.CheckedChanged += new EventHandler(this.nameFilterCheckBox_CheckedChanged);
            // 
            // autoConfigCheckBox
            // 
            this.autoConfigCheckBox.AutoSize = true;
            this.autoConfigCheckBox.Location = new Point(24, 13);
            this.autoConfigCheckBox.Margin = new Padding(6);
            this.autoConfigCheckBox.Name = "autoConfigCheckBox";
            this.autoConfigCheckBox.Size = new Size(291, 29);
            this.autoConfigCheckBox.TabIndex = 4;
            this.autoConfigCheckBox.Text = "Automatic client configuration";
            this.toolTip.SetToolTip(this.autoConfigCheckBox, "Automatically configure thin clients with specified template or base configuration.");
            this.autoConfigCheckBox.UseVisualStyleBackColor = true;
            // 
            // editConfigurationButton
            // 
            this.editConfigurationButton.Enabled = false;
            this.editConfigurationButton.Location = new Point(9, 105);
            this.editConfigurationButton.Margin = new Padding(6);
            this.editConfigurationButton.Name = "editConfigurationButton";
            this.editConfigurationButton.Size = new Size(220, 42);
            this.editConfigurationButton.TabIndex = 5;
            this.editConfigurationButton.Text = "Edit configuration...";
            this.toolTip.SetToolTip(this.editConfigurationButton, "Edit the associated configuration for this group.");
            this.editConfigurationButton.UseVisualStyleBackColor = true;
            this.editConfigurationButton.VisibleChanged += new EventHandler(this.editConfigurationButton_VisibleChanged);
            this.editConfigurationButton.Click += new EventHandler(this.editConfigurationButton_Click);
            // 
            // editConfiguredClientsButton
            // 
            this.editConfiguredClientsButton.AutoSize = true;
            this.editConfiguredClientsButton.Enabled = false;
            this.editConfiguredClientsButton.Location = new Point(240, 105);
            this.editConfiguredClientsButton.Margin = new Padding(6);
            this.editConfiguredClientsButton.Name = "editConfiguredClientsButton";
            this.editConfiguredClientsButton.Size = new Size(244, 42);
            this.editConfiguredClientsButton.TabIndex = 6;
            this.editConfiguredClientsButton.Text = "Edit configured client list...";
            this.toolTip.SetToolTip(this.editConfiguredClientsButton, "View or edit the list of configured thin clients.  Clear entries to force automatic reconfiguration.");
            this.editConfiguredClientsButton.UseVisualStyleBackColor = true;
            this.editConfiguredClientsButton.Click += new EventHandler(this.editConfiguredClientsButton_Click);
            // 
            // editModelFilterButton
            // 
            this.editModelFilterButton.Location = new Point(101, 102);
            this.editModelFilterButton.Margin = new Padding(6);
            this.editModelFilterButton.Name = "editModelFilterButton";
            this.editModelFilterButton.Size = new Size(253, 42);
            this.editModelFilterButton.TabIndex = 0;
            this.editModelFilterButton.Text = "Edit model list...";
            this.toolTip.SetToolTip(this.editModelFilterButton, "Add/remove model(s) from the filter list.");
            this.editModelFilterButton.UseVisualStyleBackColor = true;
            this.editModelFilterButton.Click += new EventHandler(this.editModelFilterButton_Click);
            // 
            // modelFilterCheckBox
            // 
            this.modelFilterCheckBox.AutoSize = true;
            this.modelFilterCheckBox.Location = new Point(24, 303);
            this.modelFilterCheckBox.Margin = new Padding(6);
            this.modelFilterCheckBox.Name = "modelFilterCheckBox";
            this.modelFilterCheckBox.Size = new Size(165, 29);
            this.modelFilterCheckBox.TabIndex = 3;
            this.modelFilterCheckBox.Text = "Filter by Model";
            this.toolTip.SetToolTip(this.modelFilterCheckBox, "Automatically populate this group with thin clients\r\nthat match the specified model(s).");
            this.modelFilterCheckBox.UseVisualStyleBackColor = true;
            this.modelFilterCheckBox.CheckedChanged += new EventHandler(this.modelFilterCheckBox_CheckedChanged);
            // 
            // editVersionFilterButton
            // 
            this.editVersionFilterButton.Location = new Point(101, 102);
            this.editVersionFilterButton.Margin = new Padding(6);
            this.editVersionFilterButton.Name = "editVersionFilterButton";
            this.editVersionFilterButton.Size = new Size(253, 42);
            this.editVersionFilterButton.TabIndex = 0;
            this.editVersionFilterButton.Text = "Edit version list...";
            this.toolTip.SetToolTip(this.editVersionFilterButton, "Add/remove version(s) from the filter list.");
            this.editVersionFilterButton.UseVisualStyleBackColor = true;
            this.editVersionFilterButton.Click += new EventHandler(this.editVersionFilterButton_Click);
            // 
            // versionFilterCheckBox
            // 
            this.versionFilterCheckBox.AutoSize = true;
            this.versionFilterCheckBox.Location = new Point(24, 486);
            this.versionFilterCheckBox.Margin = new Padding(6);
            this.versionFilterCheckBox.Name = "versionFilterCheckBox";
            this.versionFilterCheckBox.Size = new Size(178, 29);
            this.versionFilterCheckBox.TabIndex = 6;
            this.versionFilterCheckBox.Text = "Filter by Version";
            this.toolTip.SetToolTip(this.versionFilterCheckBox, "Automatically populate this group with thin clients\r\nthat match the specified version(s).");
            this.versionFilterCheckBox.UseVisualStyleBackColor = true;
            this.versionFilterCheckBox.CheckedChanged += new EventHandler(this.versionFilterCheckBox_CheckedChanged);
            // 
            // regCodeFilterCheckBox
            // 
            this.regCodeFilterCheckBox.AutoSize = true;
            this.regCodeFilterCheckBox.Location = new Point(541, 567);
            this.regCodeFilterCheckBox.Margin = new Padding(6);
            this.regCodeFilterCheckBox.Name = "regCodeFilterCheckBox";
            this.regCodeFilterCheckBox.Size = new Size(391, 29);
            this.regCodeFilterCheckBox.TabIndex = 18;
            this.regCodeFilterCheckBox.Text = "Filter by Secure Agent Registration Code";
            this.toolTip.SetToolTip(this.regCodeFilterCheckBox, "Automatically populate this group with thin clients that\r\nhave the specified registration code(s).");
            this.regCodeFilterCheckBox.UseVisualStyleBackColor = true;
            this.regCodeFilterCheckBox.CheckedChanged += new EventHandler(this.regCodeFilterCheckBox_CheckedChanged);
            // 
            // regCodeFilterGroupBox
            // 
            this.regCodeFilterGroupBox.Controls.Add(this.editRegCodeFilterButton);
            this.regCodeFilterGroupBox.Controls.Add(this.regCodeFilterDescriptionLabel);
            this.regCodeFilterGroupBox.Location = new Point(528, 569);
            this.regCodeFilterGroupBox.Margin = new Padding(6, 9, 6, 9);
            this.regCodeFilterGroupBox.Name = "regCodeFilterGroupBox";
            this.regCodeFilterGroupBox.Padding = new Padding(9, 0, 9, 9);
            this.regCodeFilterGroupBox.Size = new Size(506, 162);
            this.regCodeFilterGroupBox.TabIndex = 19;
            this.regCodeFilterGroupBox.TabStop = false;
            this.toolTip.SetToolTip(this.regCodeFilterGroupBox, "Auto-populate based on thin client version.");
            // 
            // editRegCodeFilterButton
            // 
            this.editRegCodeFilterButton.Location = new Point(101, 102);
            this.editRegCodeFilterButton.Margin = new Padding(6);
            this.editRegCodeFilterButton.Name = "editRegCodeFilterButton";
            this.editRegCodeFilterButton.Size = new Size(253, 42);
            this.editRegCodeFilterButton.TabIndex = 0;
            this.editRegCodeFilterButton.Text = "Edit Registration Codes...";
            this.toolTip.SetToolTip(this.editRegCodeFilterButton, "Add/remove registration code(s) from the filter list.");
            this.editRegCodeFilterButton.UseVisualStyleBackColor = true;
            this.editRegCodeFilterButton.Click += new EventHandler(this.editRegCodeFilterButton_Click);
            // 
            // regCodeFilterDescriptionLabel
            // 
            this.regCodeFilterDescriptionLabel.AutoSize = true;
            this.regCodeFilterDescriptionLabel.Location = new Point(15, 35);
            this.regCodeFilterDescriptionLabel.Margin = new Padding(6, 0, 6, 0);
            this.regCodeFilterDescriptionLabel.Name = "regCodeFilterDescriptionLabel";
            this.regCodeFilterDescriptionLabel.Size = new Size(470, 50);
            this.regCodeFilterDescriptionLabel.TabIndex = 20;
            this.regCodeFilterDescriptionLabel.Text = "Automatically populate this group with thin clients that\r\nhave the specified registration code(s).";
            // 
            // autoNameClientsCheckBox
            // 
            this.autoNameClientsCheckBox.AutoSize = true;
            this.autoNameClientsCheckBox.Location = new Point(24, 248);
            this.autoNameClientsCheckBox.Margin = new Padding(6);
            this.autoNameClientsCheckBox.Name = "autoNameClientsCheckBox";
            this.autoNameClientsCheckBox.Size = new Size(203, 29);
            this.autoNameClientsCheckBox.TabIndex = 21;
            this.autoNameClientsCheckBox.Text = "Auto-Name Clients";
            this.toolTip.SetToolTip(this.autoNameClientsCheckBox, "Automatically rename populated thin clients according to a specified pattern.");
            this.autoNameClientsCheckBox.UseVisualStyleBackColor = true;
            this.autoNameClientsCheckBox.CheckedChanged += new EventHandler(this.autoNameClientsCheckBox_CheckedChanged);
            // 
            // autoNamingHelpLinkLabel
            // 
            this.autoNamingHelpLinkLabel.AutoSize = true;
            this.autoNamingHelpLinkLabel.Location = new Point(22, 118);
            this.autoNamingHelpLinkLabel.Margin = new Padding(6, 0, 6, 0);
            this.autoNamingHelpLinkLabel.Name = "autoNamingHelpLinkLabel";
            this.autoNamingHelpLinkLabel.Size = new Size(52, 25);
            this.autoNamingHelpLinkLabel.TabIndex = 24;
            this.autoNamingHelpLinkLabel.TabStop = true;
            this.autoNamingHelpLinkLabel.Text = "Help";
            this.toolTip.SetToolTip(this.autoNamingHelpLinkLabel, "Group Auto-Naming Help");
            this.autoNamingHelpLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.autoNamingHelpLinkLabel_LinkClicked);
            // 
            // namingPatternTextBox
            // 
            this.namingPatternTextBox.Location = new Point(28, 76);
            this.namingPatternTextBox.Margin = new Padding(6);
            this.namingPatternTextBox.Name = "namingPatternTextBox";
            this.namingPatternTextBox.Size = new Size(281, 29);
            this.namingPatternTextBox.TabIndex = 1;
            this.toolTip.SetToolTip(this.namingPatternTextBox, "Pattern used to rename member thin clients.");
            this.namingPatternTextBox.TextChanged += new EventHandler(this.namingPatternTextBox_TextChanged);
            this.namingPatternTextBox.KeyPress += new KeyPressEventHandler(this.namingPatternTextBox_KeyPress);
            // 
            // domainSettingsButton
            // 
            this.domainSettingsButton.Location = new Point(323, 72);
            this.domainSettingsButton.Margin = new Padding(6);
            this.domainSettingsButton.Name = "domainSettingsButton";
            this.domainSettingsButton.Size = new Size(169, 42);
            this.domainSettingsButton.TabIndex = 0;
            this.domainSettingsButton.Text = "Domain Settings";
            this.toolTip.SetToolTip(this.domainSettingsButton, "Click to edit domain membership options. (For Windows clients only.)");
            this.domainSettingsButton.UseVisualStyleBackColor = true;
            this.domainSettingsButton.Click += new EventHandler(this.domainSettingsButton_Click);
            // 
            // autoFwUpdateCheckBox
            // 
            this.autoFwUpdateCheckBox.AutoSize = true;
            this.autoFwUpdateCheckBox.Location = new Point(541, 13);
            this.autoFwUpdateCheckBox.Margin = new Padding(6);
            this.autoFwUpdateCheckBox.Name = "autoFwUpdateCheckBox";
            this.autoFwUpdateCheckBox.Size = new Size(234, 29);
            this.autoFwUpdateCheckBox.TabIndex = 24;
            this.autoFwUpdateCheckBox.Text = "Auto-Update Firmware";
            this.toolTip.SetToolTip(this.autoFwUpdateCheckBox, "Automatically update thin clients to a specified minimum firmware version.");
            this.autoFwUpdateCheckBox.UseVisualStyleBackColor = true;
            this.autoFwUpdateCheckBox.CheckedChanged += new EventHandler(this.autoFwUpdateCheckBox_CheckedChanged);
            // 
            // fwAutoVersionTextBox
            // 
            this.fwAutoVersionTextBox.Location = new Point(20, 109);
            this.fwAutoVersionTextBox.Margin = new Padding(6);
            this.fwAutoVersionTextBox.Name = "fwAutoVersionTextBox";
            this.fwAutoVersionTextBox.Size = new Size(283, 29);
            this.fwAutoVersionTextBox.TabIndex = 1;
            this.toolTip.SetToolTip(this.fwAutoVersionTextBox, "Selected minimum firmware version.");
            // 
            // fwSelectButton
            // 
            this.fwSelectButton.Location = new Point(317, 103);
            this.fwSelectButton.Margin = new Padding(6);
            this.fwSelectButton.Name = "fwSelectButton";
            this.fwSelectButton.Size = new Size(176, 42);
            this.fwSelectButton.TabIndex = 0;
            this.fwSelectButton.Text = "Select Firmware";
            this.toolTip.SetToolTip(this.fwSelectButton, "Click to select the minimum firmware from the list of installed packages.");
            this.fwSelectButton.UseVisualStyleBackColor = true;
            this.fwSelectButton.Click += new EventHandler(this.selectFwButton_Click);
            // 
            // fwOnRebootCheckBox
            // 
            this.fwOnRebootCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.fwOnRebootCheckBox.AutoSize = true;
            this.fwOnRebootCheckBox.Location = new Point(29, 377);
            this.fwOnRebootCheckBox.Margin = new Padding(6, 22, 6, 6);
            this.fwOnRebootCheckBox.Name = "fwOnRebootCheckBox";
            this.fwOnRebootCheckBox.Size = new Size(312, 29);
            this.fwOnRebootCheckBox.TabIndex = 37;
            this.fwOnRebootCheckBox.Text = "Perform upgrade on next reboot";
            this.toolTip.SetToolTip(this.fwOnRebootCheckBox, "Enable this to perform the update on the next reboot.");
            this.fwOnRebootCheckBox.UseVisualStyleBackColor = true;
            // 
            // fwUsePeerCheckBox
            // 
            this.fwUsePeerCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.fwUsePeerCheckBox.AutoSize = true;
            this.fwUsePeerCheckBox.Location = new Point(30, 495);
            this.fwUsePeerCheckBox.Margin = new Padding(6, 22, 6, 6);
            this.fwUsePeerCheckBox.Name = "fwUsePeerCheckBox";
            this.fwUsePeerCheckBox.Size = new Size(212, 29);
            this.fwUsePeerCheckBox.TabIndex = 30;
            this.fwUsePeerCheckBox.Text = "Download from peer";
            this.toolTip.SetToolTip(this.fwUsePeerCheckBox, "Enabling this option allows the thin client(s) to download the appropriate firmware files from another thin client on the same network.");
            this.fwUsePeerCheckBox.UseVisualStyleBackColor = true;
            // 
            // fwDoFactoryCheckBox
            // 
            this.fwDoFactoryCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.fwDoFactoryCheckBox.AutoSize = true;
            this.fwDoFactoryCheckBox.Location = new Point(36, 436);
            this.fwDoFactoryCheckBox.Margin = new Padding(6, 22, 6, 6);
            this.fwDoFactoryCheckBox.Name = "fwDoFactoryCheckBox";
            this.fwDoFactoryCheckBox.Size = new Size(351, 29);
            this.fwDoFactoryCheckBox.TabIndex = 29;
            this.fwDoFactoryCheckBox.Text = "Reset to factory default configuration";
            this.toolTip.SetToolTip(this.fwDoFactoryCheckBox, "Enable this option to reset the device to factory default configuration while updating the firmware.");
            this.fwDoFactoryCheckBox.UseVisualStyleBackColor = true;
            // 
            // afterIdleCheckBox
            // 
            this.afterIdleCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.afterIdleCheckBox.AutoSize = true;
            this.afterIdleCheckBox.Location = new Point(31, 223);
            this.afterIdleCheckBox.Margin = new Padding(6);
            this.afterIdleCheckBox.Name = "afterIdleCheckBox";
            this.afterIdleCheckBox.Size = new Size(222, 29);
            this.afterIdleCheckBox.TabIndex = 38;
            this.afterIdleCheckBox.Text = "Proceed after idle for:";
            this.toolTip.SetToolTip(this.afterIdleCheckBox, resources.GetString("afterIdleCheckBox.ToolTip"));
            this.afterIdleCheckBox.UseVisualStyleBackColor = true;
            this.afterIdleCheckBox.CheckedChanged += new EventHandler(this.afterIdleCheckBox_CheckedChanged);
            // 
            // idlePeriodNumericUpDown
            // 
            this.idlePeriodNumericUpDown.Enabled = false;
            this.idlePeriodNumericUpDown.Location = new Point(264, 222);
            this.idlePeriodNumericUpDown.Margin = new Padding(6, 22, 6, 6);
            this.idlePeriodNumericUpDown.Maximum = new decimal(new int[] { 1440, 0, 0, 0 });
            this.idlePeriodNumericUpDown.Name = "idlePeriodNumericUpDown";
            this.idlePeriodNumericUpDown.Size = new Size(103, 29);
            this.idlePeriodNumericUpDown.TabIndex = 35;
            this.toolTip.SetToolTip(this.idlePeriodNumericUpDown, "Specify an idle timeout period in minutes.  The task will only proceed\r\nif or after the device has not received any user input for the specified length of time.\r\nMaximum: 1440 minutes (24 hours)");
            // 
            // acceptTimeoutNumericUpDown
            // 
            this.acceptTimeoutNumericUpDown.Enabled = false;
            this.acceptTimeoutNumericUpDown.Location = new Point(229, 153);
            this.acceptTimeoutNumericUpDown.Margin = new Padding(6, 11, 6, 6);
            this.acceptTimeoutNumericUpDown.Maximum = new decimal(new int[] { 120, 0, 0, 0 });
            this.acceptTimeoutNumericUpDown.Name = "acceptTimeoutNumericUpDown";
            this.acceptTimeoutNumericUpDown.Size = new Size(103, 29);
            this.acceptTimeoutNumericUpDown.TabIndex = 33;
            this.toolTip.SetToolTip(this.acceptTimeoutNumericUpDown, "Specify the amount of time to wait for user response before the prompt is automatically accepted,\r\nand the task proceeds.  Default: 30 seconds, Maximum: 120 seconds");
            this.acceptTimeoutNumericUpDown.Value = new decimal(new int[] { 30, 0, 0, 0 });
            // 
            // acceptTimeoutLabel
            // 
            this.acceptTimeoutLabel.AutoSize = true;
            this.acceptTimeoutLabel.Location = new Point(50, 161);
            this.acceptTimeoutLabel.Margin = new Padding(6, 0, 6, 0);
            this.acceptTimeoutLabel.Name = "acceptTimeoutLabel";
            this.acceptTimeoutLabel.Size = new Size(167, 25);
            this.acceptTimeoutLabel.TabIndex = 32;
            this.acceptTimeoutLabel.Text = "Auto-accept after:";
            this.toolTip.SetToolTip(this.acceptTimeoutLabel, "Specify the amount of time to wait for user response before the prompt is automatically accepted,\r\nand the task proceeds.  Default: 30 seconds, Maximum: 120 seconds");
            // 
            // canDeferCheckBox
            // 
            this.canDeferCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.canDeferCheckBox.AutoSize = true;
            this.canDeferCheckBox.Location = new Point(31, 105);
            this.canDeferCheckBox.Margin = new Padding(6, 17, 6, 6);
            this.canDeferCheckBox.Name = "canDeferCheckBox";
            this.canDeferCheckBox.Size = new Size(308, 29);
            this.canDeferCheckBox.TabIndex = 31;
            this.canDeferCheckBox.Text = "Allow user to postpone the task";
            this.toolTip.SetToolTip(this.canDeferCheckBox, "Enable this option to allow the user to postpone reboot after automatic configuration\r\nor firmware upgrade until a more convenient time.");
            this.canDeferCheckBox.UseVisualStyleBackColor = true;
            this.canDeferCheckBox.CheckedChanged += new EventHandler(this.canDeferCheckBox_CheckedChanged);
            // 
            // maxDeferralTimeNumericUpDown
            // 
            this.maxDeferralTimeNumericUpDown.Enabled = false;
            this.maxDeferralTimeNumericUpDown.Location = new Point(246, 286);
            this.maxDeferralTimeNumericUpDown.Margin = new Padding(6, 22, 6, 6);
            this.maxDeferralTimeNumericUpDown.Maximum = new decimal(new int[] { 1440, 0, 0, 0 });
            this.maxDeferralTimeNumericUpDown.Name = "maxDeferralTimeNumericUpDown";
            this.maxDeferralTimeNumericUpDown.Size = new Size(103, 29);
            this.maxDeferralTimeNumericUpDown.TabIndex = 39;
            this.toolTip.SetToolTip(this.maxDeferralTimeNumericUpDown, resources.GetString("maxDeferralTimeNumericUpDown.ToolTip"));
            this.maxDeferralTimeNumericUpDown.Visible = false;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(15, 290);
            this.label9.Margin = new Padding(6, 0, 6, 0);
            this.label9.Name = "label9";
            this.label9.Size = new Size(225, 25);
            this.label9.TabIndex = 41;
            this.label9.Text = "Maximum Deferral Time:";
            this.toolTip.SetToolTip(this.label9, resources.GetString("label9.ToolTip"));
            this.label9.Visible = false;
            // 
            // fwAddonsSelectButton
            // 
            this.fwAddonsSelectButton.Location = new Point(317, 168);
            this.fwAddonsSelectButton.Margin = new Padding(6);
            this.fwAddonsSelectButton.Name = "fwAddonsSelectButton";
            this.fwAddonsSelectButton.Size = new Size(176, 42);
            this.fwAddonsSelectButton.TabIndex = 38;
            this.fwAddonsSelectButton.Text = "Select Addon(s)";
            this.toolTip.SetToolTip(this.fwAddonsSelectButton, "Click to select the minimum firmware from the list of installed packages.");
            this.fwAddonsSelectButton.UseVisualStyleBackColor = true;
            this.fwAddonsSelectButton.Click += new EventHandler(this.fwAddonsSelectButton_Click);
            // 
            // factoryBeforeAutoConfigCheckBox
            // 
            this.factoryBeforeAutoConfigCheckBox.AutoSize = true;
            this.factoryBeforeAutoConfigCheckBox.Location = new Point(31, 168);
            this.factoryBeforeAutoConfigCheckBox.Name = "factoryBeforeAutoConfigCheckBox";
            this.factoryBeforeAutoConfigCheckBox.Size = new Size(310, 29);
            this.factoryBeforeAutoConfigCheckBox.TabIndex = 29;
            this.factoryBeforeAutoConfigCheckBox.Text = "Reset to factory default before...";
            this.toolTip.SetToolTip(this.factoryBeforeAutoConfigCheckBox, "Enable this option to automatically reset the clients to factory default\r\nbefore applying templates.");
            this.factoryBeforeAutoConfigCheckBox.UseVisualStyleBackColor = true;
            // 
            // platformFilterGroupBox
            // 
            this.platformFilterGroupBox.Controls.Add(this.linux_16_3_RadioButton);
            this.platformFilterGroupBox.Controls.Add(this.linux_16_4_RadioButton);
            this.platformFilterGroupBox.Controls.Add(this.windowsRadioButton);
            this.platformFilterGroupBox.Controls.Add(this.platformFilterDescriptionLabel);
            this.platformFilterGroupBox.Location = new Point(11, 15);
            this.platformFilterGroupBox.Margin = new Padding(6, 9, 6, 9);
            this.platformFilterGroupBox.Name = "platformFilterGroupBox";
            this.platformFilterGroupBox.Padding = new Padding(9, 0, 9, 9);
            this.platformFilterGroupBox.Size = new Size(506, 270);
            this.platformFilterGroupBox.TabIndex = 1;
            this.platformFilterGroupBox.TabStop = false;
            // 
            // linux_16_3_RadioButton
            // 
            this.linux_16_3_RadioButton.AutoSize = true;
            this.linux_16_3_RadioButton.Location = new Point(82, 135);
            this.linux_16_3_RadioButton.Margin = new Padding(6);
            this.linux_16_3_RadioButton.Name = "linux_16_3_RadioButton";
            this.linux_16_3_RadioButton.Size = new Size(213, 29);
            this.linux_16_3_RadioButton.TabIndex = 4;
            this.linux_16_3_RadioButton.TabStop = true;
            this.linux_16_3_RadioButton.Tag = "";
            this.linux_16_3_RadioButton.Text = "Linux 16.3 and older";
            this.linux_16_3_RadioButton.UseVisualStyleBackColor = true;
            // 
            // linux_16_4_RadioButton
            // 
            this.linux_16_4_RadioButton.AutoSize = true;
            this.linux_16_4_RadioButton.Location = new Point(82, 92);
            this.linux_16_4_RadioButton.Margin = new Padding(6);
            this.linux_16_4_RadioButton.Name = "linux_16_4_RadioButton";
            this.linux_16_4_RadioButton.Size = new Size(207, 29);
            this.linux_16_4_RadioButton.TabIndex = 2;
            this.linux_16_4_RadioButton.TabStop = true;
            this.linux_16_4_RadioButton.Tag = "";
            this.linux_16_4_RadioButton.Text = "Linux 16.4 and later";
            this.linux_16_4_RadioButton.UseVisualStyleBackColor = true;
            // 
            // windowsRadioButton
            // 
            this.windowsRadioButton.AutoSize = true;
            this.windowsRadioButton.Location = new Point(82, 179);
            this.windowsRadioButton.Margin = new Padding(6);
            this.windowsRadioButton.Name = "windowsRadioButton";
            this.windowsRadioButton.Size = new Size(118, 29);
            this.windowsRadioButton.TabIndex = 0;
            this.windowsRadioButton.TabStop = true;
            this.windowsRadioButton.Tag = "";
            this.windowsRadioButton.Text = "Windows";
            this.windowsRadioButton.UseVisualStyleBackColor = true;
            // 
            // platformFilterDescriptionLabel
            // 
            this.platformFilterDescriptionLabel.AutoSize = true;
            this.platformFilterDescriptionLabel.Location = new Point(15, 35);
            this.platformFilterDescriptionLabel.Margin = new Padding(6, 0, 6, 0);
            this.platformFilterDescriptionLabel.Name = "platformFilterDescriptionLabel";
            this.platformFilterDescriptionLabel.Size = new Size(433, 50);
            this.platformFilterDescriptionLabel.TabIndex = 2;
            this.platformFilterDescriptionLabel.Text = "Automatically populate this group with thin clients\r\nthat match the specified platform.";
            // 
            // modelFilterGroupBox
            // 
            this.modelFilterGroupBox.Controls.Add(this.editModelFilterButton);
            this.modelFilterGroupBox.Controls.Add(this.modelFilterDescriptionLabel);
            this.modelFilterGroupBox.Location = new Point(11, 303);
            this.modelFilterGroupBox.Margin = new Padding(6, 9, 6, 9);
            this.modelFilterGroupBox.Name = "modelFilterGroupBox";
            this.modelFilterGroupBox.Padding = new Padding(9, 0, 9, 9);
            this.modelFilterGroupBox.Size = new Size(506, 166);
            this.modelFilterGroupBox.TabIndex = 4;
            this.modelFilterGroupBox.TabStop = false;
            // 
            // modelFilterDescriptionLabel
            // 
            this.modelFilterDescriptionLabel.AutoSize = true;
            this.modelFilterDescriptionLabel.Location = new Point(15, 35);
            this.modelFilterDescriptionLabel.Margin = new Padding(6, 0, 6, 0);
            this.modelFilterDescriptionLabel.Name = "modelFilterDescriptionLabel";
            this.modelFilterDescriptionLabel.Size = new Size(470, 50);
            this.modelFilterDescriptionLabel.TabIndex = 5;
            this.modelFilterDescriptionLabel.Text = "Automatically populate this group with thin clients that\r\nmatch the specified model(s).";
            // 
            // versionFilterGroupBox
            // 
            this.versionFilterGroupBox.Controls.Add(this.versionFilterDescriptionLabel);
            this.versionFilterGroupBox.Controls.Add(this.editVersionFilterButton);
            this.versionFilterGroupBox.Location = new Point(11, 487);
            this.versionFilterGroupBox.Margin = new Padding(6, 9, 6, 9);
            this.versionFilterGroupBox.Name = "versionFilterGroupBox";
            this.versionFilterGroupBox.Padding = new Padding(9, 0, 9, 9);
            this.versionFilterGroupBox.Size = new Size(506, 166);
            this.versionFilterGroupBox.TabIndex = 7;
            this.versionFilterGroupBox.TabStop = false;
            // 
            // versionFilterDescriptionLabel
            // 
            this.versionFilterDescriptionLabel.AutoSize = true;
            this.versionFilterDescriptionLabel.Location = new Point(15, 35);
            this.versionFilterDescriptionLabel.Margin = new Padding(6, 0, 6, 0);
            this.versionFilterDescriptionLabel.Name = "versionFilterDescriptionLabel";
            this.versionFilterDescriptionLabel.Size = new Size(470, 50);
            this.versionFilterDescriptionLabel.TabIndex = 8;
            this.versionFilterDescriptionLabel.Text = "Automatically populate this group with thin clients that\r\nmatch the specified version(s).";
            // 
            // autoNamingGroupBox
            // 
            this.autoNamingGroupBox.Controls.Add(this.autoNamingHelpLinkLabel);
            this.autoNamingGroupBox.Controls.Add(this.namingPatternTextBox);
            this.autoNamingGroupBox.Controls.Add(this.domainSettingsButton);
            this.autoNamingGroupBox.Controls.Add(this.autoNameDescriptionLabel);
            this.autoNamingGroupBox.Location = new Point(11, 250);
            this.autoNamingGroupBox.Margin = new Padding(6, 9, 6, 9);
            this.autoNamingGroupBox.Name = "autoNamingGroupBox";
            this.autoNamingGroupBox.Padding = new Padding(9, 0, 9, 9);
            this.autoNamingGroupBox.Size = new Size(506, 161);
            this.autoNamingGroupBox.TabIndex = 22;
            this.autoNamingGroupBox.TabStop = false;
            // 
            // autoNameDescriptionLabel
            // 
            this.autoNameDescriptionLabel.AutoSize = true;
            this.autoNameDescriptionLabel.Location = new Point(15, 35);
            this.autoNameDescriptionLabel.Margin = new Padding(6, 0, 6, 0);
            this.autoNameDescriptionLabel.Name = "autoNameDescriptionLabel";
            this.autoNameDescriptionLabel.Size = new Size(433, 25);
            this.autoNameDescriptionLabel.TabIndex = 23;
            this.autoNameDescriptionLabel.Text = "Rename thin clients using specfied pattern string.";
            // 
            // autoFwGroupBox
            // 
            this.autoFwGroupBox.Controls.Add(this.fwAddonsListBox);
            this.autoFwGroupBox.Controls.Add(this.fwAddonsSelectButton);
            this.autoFwGroupBox.Controls.Add(this.fwOnRebootCheckBox);
            this.autoFwGroupBox.Controls.Add(this.fwUsePeerCheckBox);
            this.autoFwGroupBox.Controls.Add(this.fwDoFactoryCheckBox);
            this.autoFwGroupBox.Controls.Add(this.fwAutoVersionTextBox);
            this.autoFwGroupBox.Controls.Add(this.fwSelectButton);
            this.autoFwGroupBox.Controls.Add(this.autoFwDescriptionLabel);
            this.autoFwGroupBox.Location = new Point(528, 15);
            this.autoFwGroupBox.Margin = new Padding(6, 9, 6, 9);
            this.autoFwGroupBox.Name = "autoFwGroupBox";
            this.autoFwGroupBox.Padding = new Padding(9, 0, 9, 9);
            this.autoFwGroupBox.Size = new Size(508, 550);
            this.autoFwGroupBox.TabIndex = 25;
            this.autoFwGroupBox.TabStop = false;
            // 
            // fwAddonsListBox
            // 
            this.fwAddonsListBox.ContextMenuStrip = this.fwAddonsContextMenuStrip;
            this.fwAddonsListBox.FormattingEnabled = true;
            this.fwAddonsListBox.HorizontalScrollbar = true;
            this.fwAddonsListBox.ItemHeight = 24;
            this.fwAddonsListBox.Location = new Point(20, 168);
            this.fwAddonsListBox.Margin = new Padding(6);
            this.fwAddonsListBox.Name = "fwAddonsListBox";
            this.fwAddonsListBox.SelectionMode = SelectionMode.MultiExtended;
            this.fwAddonsListBox.Size = new Size(283, 172);
            this.fwAddonsListBox.Sorted = true;
            this.fwAddonsListBox.TabIndex = 39;
            // 
            // fwAddonsContextMenuStrip
            // 
            this.fwAddonsContextMenuStrip.ImageScalingSize = new Size(28, 28);
            this.fwAddonsContextMenuStrip.Items.AddRange(new ToolStripItem[] {
            this.removeAddonsToolStripMenuItem,
            this.removeAllAddonsToolStripMenuItem});
            this.fwAddonsContextMenuStrip.Name = "fwAddonsContextMenuStrip";
            this.fwAddonsContextMenuStrip.Size = new Size(191, 76);
            this.fwAddonsContextMenuStrip.Opening += new CancelEventHandler(this.fwAddonsContextMenuStrip_Opening);
            // 
            // removeAddonsToolStripMenuItem
            // 
            this.removeAddonsToolStripMenuItem.Name = "removeAddonsToolStripMenuItem";
            this.removeAddonsToolStripMenuItem.Size = new Size(190, 36);
            this.removeAddonsToolStripMenuItem.Text = "&Remove";
            this.removeAddonsToolStripMenuItem.Click += new EventHandler(this.removeAddonsToolStripMenuItem_Click);
            // 
            // removeAllAddonsToolStripMenuItem
            // 
            this.removeAllAddonsToolStripMenuItem.Name = "removeAllAddonsToolStripMenuItem";
            this.removeAllAddonsToolStripMenuItem.Size = new Size(190, 36);
            this.removeAllAddonsToolStripMenuItem.Text = "Remove &All";
            this.removeAllAddonsToolStripMenuItem.Click += new EventHandler(this.removeAllAddonsToolStripMenuItem_Click);
            // 
            // autoFwDescriptionLabel
            // 
            this.autoFwDescriptionLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.autoFwDescriptionLabel.AutoSize = true;
            this.autoFwDescriptionLabel.Location = new Point(15, 35);
            this.autoFwDescriptionLabel.Margin = new Padding(6, 0, 6, 0);
            this.autoFwDescriptionLabel.Name = "autoFwDescriptionLabel";
            this.autoFwDescriptionLabel.Size = new Size(479, 50);
            this.autoFwDescriptionLabel.TabIndex = 26;
            this.autoFwDescriptionLabel.Text = "Automatically update populated thin clients to selected\r\nminimum firmware version and/or addons.";
            // 
            // showHideOptionsButton
            // 
            this.showHideOptionsButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.showHideOptionsButton.Location = new Point(22, 998);
            this.showHideOptionsButton.Margin = new Padding(9);
            this.showHideOptionsButton.Name = "showHideOptionsButton";
            this.showHideOptionsButton.Size = new Size(165, 42);
            this.showHideOptionsButton.TabIndex = 9;
            this.showHideOptionsButton.Text = "Hide o&ptions";
            this.showHideOptionsButton.UseVisualStyleBackColor = true;
            this.showHideOptionsButton.Visible = false;
            this.showHideOptionsButton.Click += new EventHandler(this.showHideOptionsButton_Click);
            // 
            // bottomSeparatorLabel
            // 
            this.bottomSeparatorLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.bottomSeparatorLabel.BorderStyle = BorderStyle.Fixed3D;
            this.bottomSeparatorLabel.Location = new Point(13, 976);
            this.bottomSeparatorLabel.Margin = new Padding(0, 9, 0, 9);
            this.bottomSeparatorLabel.Name = "bottomSeparatorLabel";
            this.bottomSeparatorLabel.Size = new Size(1062, 4);
            this.bottomSeparatorLabel.TabIndex = 8;
            this.bottomSeparatorLabel.Text = "-----";
            // 
            // optionsTabControl
            // 
            this.optionsTabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.optionsTabControl.Controls.Add(this.filtersTabPage);
            this.optionsTabControl.Controls.Add(this.configTabPage);
            this.optionsTabControl.Location = new Point(11, 146);
            this.optionsTabControl.Margin = new Padding(2, 15, 2, 2);
            this.optionsTabControl.Name = "optionsTabControl";
            this.optionsTabControl.SelectedIndex = 0;
            this.optionsTabControl.Size = new Size(1062, 821);
            this.optionsTabControl.TabIndex = 12;
            // 
            // filtersTabPage
            // 
            this.filtersTabPage.BackColor = Color.Transparent;
            this.filtersTabPage.Controls.Add(this.versionFilterCheckBox);
            this.filtersTabPage.Controls.Add(this.nameFilterCheckBox);
            this.filtersTabPage.Controls.Add(this.nameFilterGroupBox);
            this.filtersTabPage.Controls.Add(this.modelFilterCheckBox);
            this.filtersTabPage.Controls.Add(this.macFilterCheckBox);
            this.filtersTabPage.Controls.Add(this.regCodeFilterCheckBox);
            this.filtersTabPage.Controls.Add(this.macFilterGroupBox);
            this.filtersTabPage.Controls.Add(this.platformFilterCheckBox);
            this.filtersTabPage.Controls.Add(this.ipFilterCheckBox);
            this.filtersTabPage.Controls.Add(this.platformFilterGroupBox);
            this.filtersTabPage.Controls.Add(this.ipFilterGroupBox);
            this.filtersTabPage.Controls.Add(this.modelFilterGroupBox);
            this.filtersTabPage.Controls.Add(this.versionFilterGroupBox);
            this.filtersTabPage.Controls.Add(this.regCodeFilterGroupBox);
            this.filtersTabPage.Location = new Point(4, 33);
            this.filtersTabPage.Margin = new Padding(6);
            this.filtersTabPage.Name = "filtersTabPage";
            this.filtersTabPage.Padding = new Padding(6);
            this.filtersTabPage.Size = new Size(1054, 784);
            this.filtersTabPage.TabIndex = 0;
            this.filtersTabPage.Text = "Auto-population Filters";
            this.filtersTabPage.ToolTipText = "Auto-population Filters";
            // 
            // configTabPage
            // 
            this.configTabPage.BackColor = Color.Transparent;
            this.configTabPage.Controls.Add(this.autoNamingHelpPanel);
            this.configTabPage.Controls.Add(this.deferralOptionsGroupBox);
            this.configTabPage.Controls.Add(this.autoConfigCheckBox);
            this.configTabPage.Controls.Add(this.autoConfigGroupBox);
            this.configTabPage.Controls.Add(this.autoNameClientsCheckBox);
            this.configTabPage.Controls.Add(this.autoFwUpdateCheckBox);
            this.configTabPage.Controls.Add(this.autoNamingGroupBox);
            this.configTabPage.Controls.Add(this.autoFwGroupBox);
            this.configTabPage.Location = new Point(4, 33);
            this.configTabPage.Margin = new Padding(6);
            this.configTabPage.Name = "configTabPage";
            this.configTabPage.Padding = new Padding(6);
            this.configTabPage.Size = new Size(1054, 784);
            this.configTabPage.TabIndex = 1;
            this.configTabPage.Text = "Client Configuration";
            // 
            // autoNamingHelpPanel
            // 
            this.autoNamingHelpPanel.BackColor = SystemColors.ControlLight;
            this.autoNamingHelpPanel.BorderStyle = BorderStyle.FixedSingle;
            this.autoNamingHelpPanel.Controls.Add(this.autoNamingHelpRichTextBox);
            this.autoNamingHelpPanel.Controls.Add(this.autoNamingHelpCloseLinkLabel);
            this.autoNamingHelpPanel.Location = new Point(370, 103);
            this.autoNamingHelpPanel.Margin = new Padding(6);
            this.autoNamingHelpPanel.Name = "autoNamingHelpPanel";
            this.autoNamingHelpPanel.Size = new Size(660, 633);
            this.autoNamingHelpPanel.TabIndex = 30;
            this.autoNamingHelpPanel.Visible = false;
            // 
            // autoNamingHelpRichTextBox
            // 
            this.autoNamingHelpRichTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.autoNamingHelpRichTextBox.BackColor = SystemColors.ControlLight;
            this.autoNamingHelpRichTextBox.BorderStyle = BorderStyle.None;
            this.autoNamingHelpRichTextBox.Font = new Font("Consolas", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.autoNamingHelpRichTextBox.ForeColor = Color.Black;
            this.autoNamingHelpRichTextBox.Location = new Point(6, 33);
            this.autoNamingHelpRichTextBox.Margin = new Padding(6);
            this.autoNamingHelpRichTextBox.Name = "autoNamingHelpRichTextBox";
            this.autoNamingHelpRichTextBox.Size = new Size(647, 593);
            this.autoNamingHelpRichTextBox.TabIndex = 28;
            this.autoNamingHelpRichTextBox.Text = resources.GetString("autoNamingHelpRichTextBox.Text");
            // 
            // autoNamingHelpCloseLinkLabel
            // 
            this.autoNamingHelpCloseLinkLabel.Dock = DockStyle.Top;
            this.autoNamingHelpCloseLinkLabel.Location = new Point(0, 0);
            this.autoNamingHelpCloseLinkLabel.Margin = new Padding(6, 0, 6, 0);
            this.autoNamingHelpCloseLinkLabel.Name = "autoNamingHelpCloseLinkLabel";
            this.autoNamingHelpCloseLinkLabel.Size = new Size(658, 24);
            this.autoNamingHelpCloseLinkLabel.TabIndex = 29;
            this.autoNamingHelpCloseLinkLabel.TabStop = true;
            this.autoNamingHelpCloseLinkLabel.Text = "Close (X)";
            this.autoNamingHelpCloseLinkLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.autoNamingHelpCloseLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.autoNamingHelpCloseLinkLabel_LinkClicked);
            // 
            // deferralOptionsGroupBox
            // 
            this.deferralOptionsGroupBox.Controls.Add(this.label9);
            this.deferralOptionsGroupBox.Controls.Add(this.maxDeferralMinutesLabel);
            this.deferralOptionsGroupBox.Controls.Add(this.maxDeferralTimeNumericUpDown);
            this.deferralOptionsGroupBox.Controls.Add(this.afterIdleCheckBox);
            this.deferralOptionsGroupBox.Controls.Add(this.idleMinutesLabel);
            this.deferralOptionsGroupBox.Controls.Add(this.idlePeriodNumericUpDown);
            this.deferralOptionsGroupBox.Controls.Add(this.acceptTimeoutSecondsLabel);
            this.deferralOptionsGroupBox.Controls.Add(this.acceptTimeoutNumericUpDown);
            this.deferralOptionsGroupBox.Controls.Add(this.acceptTimeoutLabel);
            this.deferralOptionsGroupBox.Controls.Add(this.canDeferCheckBox);
            this.deferralOptionsGroupBox.Controls.Add(this.defferalOptionsDescriptionLabel);
            this.deferralOptionsGroupBox.Location = new Point(11, 429);
            this.deferralOptionsGroupBox.Margin = new Padding(6, 9, 6, 9);
            this.deferralOptionsGroupBox.Name = "deferralOptionsGroupBox";
            this.deferralOptionsGroupBox.Padding = new Padding(9, 0, 9, 9);
            this.deferralOptionsGroupBox.Size = new Size(508, 340);
            this.deferralOptionsGroupBox.TabIndex = 32;
            this.deferralOptionsGroupBox.TabStop = false;
            this.deferralOptionsGroupBox.Text = "Deferral Options";
            // 
            // maxDeferralMinutesLabel
            // 
            this.maxDeferralMinutesLabel.AutoSize = true;
            this.maxDeferralMinutesLabel.Location = new Point(359, 290);
            this.maxDeferralMinutesLabel.Margin = new Padding(6, 0, 6, 0);
            this.maxDeferralMinutesLabel.Name = "maxDeferralMinutesLabel";
            this.maxDeferralMinutesLabel.Size = new Size(80, 25);
            this.maxDeferralMinutesLabel.TabIndex = 40;
            this.maxDeferralMinutesLabel.Text = "minutes";
            this.maxDeferralMinutesLabel.Visible = false;
            // 
            // idleMinutesLabel
            // 
            this.idleMinutesLabel.AutoSize = true;
            this.idleMinutesLabel.Location = new Point(378, 225);
            this.idleMinutesLabel.Margin = new Padding(6, 0, 6, 0);
            this.idleMinutesLabel.Name = "idleMinutesLabel";
            this.idleMinutesLabel.Size = new Size(80, 25);
            this.idleMinutesLabel.TabIndex = 36;
            this.idleMinutesLabel.Text = "minutes";
            // 
            // acceptTimeoutSecondsLabel
            // 
            this.acceptTimeoutSecondsLabel.AutoSize = true;
            this.acceptTimeoutSecondsLabel.Location = new Point(343, 157);
            this.acceptTimeoutSecondsLabel.Margin = new Padding(6, 0, 6, 0);
            this.acceptTimeoutSecondsLabel.Name = "acceptTimeoutSecondsLabel";
            this.acceptTimeoutSecondsLabel.Size = new Size(86, 25);
            this.acceptTimeoutSecondsLabel.TabIndex = 34;
            this.acceptTimeoutSecondsLabel.Text = "seconds";
            // 
            // defferalOptionsDescriptionLabel
            // 
            this.defferalOptionsDescriptionLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.defferalOptionsDescriptionLabel.AutoSize = true;
            this.defferalOptionsDescriptionLabel.Location = new Point(15, 35);
            this.defferalOptionsDescriptionLabel.Margin = new Padding(6, 0, 6, 0);
            this.defferalOptionsDescriptionLabel.Name = "defferalOptionsDescriptionLabel";
            this.defferalOptionsDescriptionLabel.Size = new Size(441, 50);
            this.defferalOptionsDescriptionLabel.TabIndex = 26;
            this.defferalOptionsDescriptionLabel.Text = "Settings to allow reboot for automatic confguration\r\nor firmware upgrade tasks to be deferred.";
            // 
            // autoConfigGroupBox
            // 
            this.autoConfigGroupBox.Controls.Add(this.factoryBeforeAutoConfigCheckBox);
            this.autoConfigGroupBox.Controls.Add(this.autoConfigDescriptionLabel);
            this.autoConfigGroupBox.Controls.Add(this.editConfigurationButton);
            this.autoConfigGroupBox.Controls.Add(this.editConfiguredClientsButton);
            this.autoConfigGroupBox.Location = new Point(11, 15);
            this.autoConfigGroupBox.Margin = new Padding(6);
            this.autoConfigGroupBox.Name = "autoConfigGroupBox";
            this.autoConfigGroupBox.Padding = new Padding(6);
            this.autoConfigGroupBox.Size = new Size(506, 221);
            this.autoConfigGroupBox.TabIndex = 27;
            this.autoConfigGroupBox.TabStop = false;
            this.autoConfigGroupBox.Text = "groupBox1";
            // 
            // autoConfigDescriptionLabel
            // 
            this.autoConfigDescriptionLabel.AutoSize = true;
            this.autoConfigDescriptionLabel.Location = new Point(15, 35);
            this.autoConfigDescriptionLabel.Margin = new Padding(6, 0, 6, 0);
            this.autoConfigDescriptionLabel.Name = "autoConfigDescriptionLabel";
            this.autoConfigDescriptionLabel.Size = new Size(489, 50);
            this.autoConfigDescriptionLabel.TabIndex = 28;
            this.autoConfigDescriptionLabel.Text = "Automatically configure clients with a specified template\r\nor base configuration.";
            // 
            // ThinClientGroupForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(11F, 24F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(1088, 1056);
            this.Controls.Add(this.optionsTabControl);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.bottomSeparatorLabel);
            this.Controls.Add(this.showHideOptionsButton);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.descriptionTextBox);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.descriptionLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new Padding(6);
            this.MaximizeBox = false;
            this.MaximumSize = new Size(1200, 1200);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(600, 289);
            this.Name = "ThinClientGroupForm";
            this.ShowIcon = false;
            this.Text = "   Thin Client Group";
            this.Load += new EventHandler(this.ThinClientGroupForm_Load);
            this.ipFilterGroupBox.ResumeLayout(false);
            this.ipFilterGroupBox.PerformLayout();
            this.macFilterGroupBox.ResumeLayout(false);
            this.macFilterGroupBox.PerformLayout();
            this.nameFilterGroupBox.ResumeLayout(false);
            this.nameFilterGroupBox.PerformLayout();
            this.regCodeFilterGroupBox.ResumeLayout(false);
            this.regCodeFilterGroupBox.PerformLayout();
            ((ISupportInitialize)(this.idlePeriodNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.acceptTimeoutNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.maxDeferralTimeNumericUpDown)).EndInit();
            this.platformFilterGroupBox.ResumeLayout(false);
            this.platformFilterGroupBox.PerformLayout();
            this.modelFilterGroupBox.ResumeLayout(false);
            this.modelFilterGroupBox.PerformLayout();
            this.versionFilterGroupBox.ResumeLayout(false);
            this.versionFilterGroupBox.PerformLayout();
            this.autoNamingGroupBox.ResumeLayout(false);
            this.autoNamingGroupBox.PerformLayout();
            this.autoFwGroupBox.ResumeLayout(false);
            this.autoFwGroupBox.PerformLayout();
            this.fwAddonsContextMenuStrip.ResumeLayout(false);
            this.optionsTabControl.ResumeLayout(false);
            this.filtersTabPage.ResumeLayout(false);
            this.filtersTabPage.PerformLayout();
            this.configTabPage.ResumeLayout(false);
            this.configTabPage.PerformLayout();
            this.autoNamingHelpPanel.ResumeLayout(false);
            this.deferralOptionsGroupBox.ResumeLayout(false);
            this.deferralOptionsGroupBox.PerformLayout();
            this.autoConfigGroupBox.ResumeLayout(false);
            this.autoConfigGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
