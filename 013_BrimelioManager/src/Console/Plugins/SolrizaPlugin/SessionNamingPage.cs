/*
 * Drives a settings page that chooses one of three session naming modes (permanent, identity-based
 * or three-part rule) and keeps the shared _settings object in step with the controls.
 * PopulateSettings reads the stored mode and format string into the controls, and nearly every
 * control event then funnels into UpdateFormatString, which rebuilds SessionNameFormat, refreshes
 * the format and sample boxes and calls UpdateSessionRegistry. The three mode check boxes act as a
 * mutually exclusive group, and each one enables the controls of its own group box through
 * _groupBoxMap. ValidateSettings rejects an incomplete selection, keeps focus on the bad field,
 * and otherwise copies the dynamic-index flag and rebuilds the format.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Brimelio.Manager.Console.Plugins.SolrizaPlugin
{
    public partial class SessionNamingPage : SettingsPage, ISettingsPage
    {
        public SessionNamingPage()
        {
            // Controls must exist before the map is built, since the map pairs each mode check box
            // with the group box whose child controls it enables.
            InitializeComponent();

            // Build the Groupbox map
            _groupBoxMap.Add(permNameCheckBox,    permNameGroupBox);
            _groupBoxMap.Add(idBasedCheckBox,     idBasedGroupBox);
            _groupBoxMap.Add(threePartCheckBox,   threePartGroupBox);
        }


        public SessionNamingPage(SolrizaSettings settings)
            : this()
        {
            // _settings is assigned after this() has built the controls and the group box map,
            // because PopulateSettings sets checked states that raise events needing both.
            _settings = settings;

            // Set the read-only values from the settings
            PopulateSettings();
        }
       
        #region SettingsPgae Members
        /// <summary>
        /// Populate the UI for the given settings. Return true if initial load.
        /// </summary>
        /// <returns></returns>
        public bool PopulateSettings()
        {
            // The returned flag is taken before any control is touched, so later event handlers
            // cannot affect what the caller sees.
            bool bInit = _settings.EmulSettingsLoaded;

            switch (_settings.SessionNameFactory)
            {
                case 0: // permanent name
                    // Permanent naming carries no format or index type, so both are reset before
                    // the check box is set.
                    _settings.SessionNameFormat = "";
                    _settings.SessionNameIndexType = 0;
                    permNameCheckBox.Checked = true;
                    break;
                case 1: // identity based
                    // The format is split into a local array before any control changes, because
                    // each combo box change re-enters UpdateFormatString and overwrites
                    // SessionNameFormat.
                    string[] sParts = _settings.SessionNameFormat.Split('+');
                    if (sParts.Length > 0 && !string.IsNullOrEmpty(sParts[0]))
                    {
                        if (char.IsNumber(sParts[0][0]))
                        {
                            // A part like "8u" or "8c" is a count followed by a letter; a lone
                            // digit falls back to user name, and an unknown letter leaves no
                            // selection, which ValidateSettings later rejects.
                            if (sParts[0].Length < 2)
                                idBasedComboBox.SelectedIndex = 0;
                            else if (sParts[0][1] == 'u')
                                idBasedComboBox.SelectedIndex = 0;
                            else if (sParts[0][1] == 'c')
                                idBasedComboBox.SelectedIndex = 1;
                            else
                                idBasedComboBox.SelectedIndex = -1;
                        }
                        else
                        {
                            // A non-numeric first part has no identity-based meaning, so the
                            // selection is cleared.
                            idBasedComboBox.SelectedIndex = -1;
                        }
                    }
                    idBasedDynCheckBox.Checked = _settings.SessionDynamicIndex;
                    idBasedCheckBox.Checked = true;
                    break;
                case 2: // 3-part rule
                    // For example "3u+AB" splits into "3u" and "AB", giving part 1 as user name
                    // with 3 characters and part 2 as custom text "AB".
                    string[] sSessionParts = _settings.SessionNameFormat.Split('+');
                    if (sSessionParts.Length > 0 && !string.IsNullOrEmpty(sSessionParts[0]))
                    {
                        if (char.IsNumber(sSessionParts[0][0]))
                        {
                            if (sSessionParts[0].Length < 2)
                                p1ComboBox.SelectedIndex = 0;
                            else if (sSessionParts[0][1] == 'u')
                                p1ComboBox.SelectedIndex = 0;
                            else if (sSessionParts[0][1] == 'c')
                                p1ComboBox.SelectedIndex = 1;
                            else
                                p1ComboBox.SelectedIndex = -1;

                            // Only the first character is parsed as the count, which covers the 0
                            // to 8 range the up-down controls allow.
                            p1UpDown.Value = decimal.Parse(sSessionParts[0].Substring(0, 1));
                        }
                        else
                        {
                            // Index 2 is the "Custom Text" item, so the whole part is restored as
                            // literal text.
                            p1ComboBox.SelectedIndex = 2;
                            p1TextBox.Text = sSessionParts[0];
                        }
                    }
                    if (sSessionParts.Length > 1 && !string.IsNullOrEmpty(sSessionParts[1]))
                    {
                        if (char.IsNumber(sSessionParts[1][0]))
                        {
                            if (sSessionParts[1].Length < 2)
                                p2ComboBox.SelectedIndex = 0;
                            else if (sSessionParts[1][1] == 'u')
                                p2ComboBox.SelectedIndex = 0;
                            else if (sSessionParts[1][1] == 'c')
                                p2ComboBox.SelectedIndex = 1;
                            else
                                p2ComboBox.SelectedIndex = -1;

                            p2UpDown.Value = decimal.Parse(sSessionParts[1].Substring(0, 1));
                        }
                        else
                        {
                            p2ComboBox.SelectedIndex = 2;
                            p2TextBox.Text = sSessionParts[1];
                        }
                    }
                    // Only index types 0 and 1 map to an item; any other value leaves the index
                    // combo box unchanged.
                    if (_settings.SessionNameIndexType <= 1)
                        indexComboBox.SelectedIndex = (int)_settings.SessionNameIndexType;
                    threePartDynCheckBox.Checked = _settings.SessionDynamicIndex;
                    threePartCheckBox.Checked = true;
                    break;
            }

            // Called with a null sender so the mode-selection branch is skipped and only the
            // enable pass and the format rebuild run, even when setting Checked raised no event
            // because the value did not change.
            SessionNamingCheckBox_CheckedChanged(null, null);
            return bInit;
        }

        /// <summary>
        /// Validates whatever options have been set and gives us a chance to modify them.
        /// </summary>
        /// <returns>If true, options are good and can be saved. If false, we can't save the options and don't want our caller to save them</returns>
        public bool ValidateSettings()
        {
            // Permanent naming has nothing to validate and always passes.
            if (_settings.SessionNameFactory == 1) // Identity-based
            {
                if (idBasedComboBox.SelectedIndex < 0 || idBasedComboBox.SelectedIndex >= idBasedComboBox.Items.Count)
                {
                    MessageBox.Show("Identity-Based Session Naming must be set to use User Name or Computer Name.", "Invalid Session Naming Setting",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    
                    // Make sure we stay on this tab
                    _invalidField = idBasedComboBox;
                    // Called directly so focus moves to the bad field at once if the page is
                    // visible; the handler clears _invalidField afterwards.
                    SessionNamingPage_VisibleChanged(null, null);
                    return false;
                }
                // The dynamic-index check boxes have no change handler, so their value reaches
                // _settings only here.
                _settings.SessionDynamicIndex = idBasedDynCheckBox.Checked;
            }
            else if (_settings.SessionNameFactory == 2) // 3-part rule
            {
                if (p1ComboBox.SelectedIndex < 0 || p1ComboBox.SelectedIndex >= p1ComboBox.Items.Count)
                {
                    MessageBox.Show("Three-Part Rule Session Naming requires at least the first part be specified.", "Invalid Session Naming Setting",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    // Make sure we stay on this tab
                    _invalidField = p1ComboBox;
                    SessionNamingPage_VisibleChanged(null, null);
                    return false;
                }
                _settings.SessionDynamicIndex = threePartDynCheckBox.Checked;
            }

            // A passing validation rebuilds and stores the format, which is how the final
            // selections are saved.
            UpdateFormatString();
            return true;
        }

        /// <summary>
        /// Commits the settings of this page
        /// </summary>
        /// <returns>If true, commit was successful. If false, there was an error while committing.</returns>
        public bool CommitSettings()
        {
            // Returns true without doing any work; values reach _settings through ValidateSettings
            // and UpdateFormatString.
            return true;
        }
        #endregion

        #region Private Support Methods
        /// <summary>
        /// Updates the settings format value based on the current selections
        /// </summary>
        private void UpdateFormatString()
        {
            if (_settings.SessionNameFactory == 2) // 3-Part Rule
            {
                // Each part becomes a count plus 'u' or 'c', or the custom text, or "" with no
                // selection; for example a count of 3 on user name gives "3u".
                int index = p1ComboBox.SelectedIndex;
                switch (index)
                {
                    case 0: // User Name
                        // "f0" prints the decimal without a fraction; a count of 0 yields just "0"
                        // with no letter, which the sample step below skips.
                        _sPart1 = p1UpDown.Value.ToString("f0") + (p1UpDown.Value > 0 ? "u" : "");
                        break;
                    case 1: // Computer Name
                        _sPart1 = p1UpDown.Value.ToString("f0") + (p1UpDown.Value > 0 ? "c" : "");
                        break;
                    case 2: // Custom text
                        _sPart1 = p1TextBox.Text;
                        break;
                    default:
                        _sPart1 = "";
                        break;
                }
                index = p2ComboBox.SelectedIndex;
                switch (index)
                {
                    case 0: // User Name
                        _sPart2 = p2UpDown.Value.ToString("f0") + (p2UpDown.Value > 0 ? "u" : "");
                        break;
                    case 1: // Computer Name
                        _sPart2 = p2UpDown.Value.ToString("f0") + (p2UpDown.Value > 0 ? "c" : "");
                        break;
                    case 2: // Custom text
                        _sPart2 = p2TextBox.Text;
                        break;
                    default:
                        _sPart2 = "";
                        break;
                }

                // The '+' separator appears only when part 2 is non-empty: "3u" and "AB" give
                // "3u+AB", while "3u" and "" give "3u".
                _settings.SessionNameFormat = _sPart1 + (_sPart2 == "" ? "" : "+" + _sPart2);


                // Update the Format text
                formatTextBox.Text = _settings.SessionNameFormat;

                // Update the sample text
                sampleTextBox.Text = "";
                // The sample uses the eight-character placeholder constants, so a count of up to 8
                // always fits the Substring; "3u+AB" yields "USE" then "AB".
                if (_sPart1.Length > 0 && _sPart1 != "0")
                {
                    if (char.IsNumber(_sPart1[0]))
                    {
                        if (_sPart1[1] == 'u')
                            sampleTextBox.Text += USERNAME.Substring(0, int.Parse(_sPart1.Substring(0, 1)));
                        else if (_sPart1[1] == 'c')
                            sampleTextBox.Text += COMPNAME.Substring(0, int.Parse(_sPart1.Substring(0, 1)));
                    }
                    else
                    {
                        sampleTextBox.Text += _sPart1;
                    }
                }
                if (_sPart2.Length > 0 && _sPart2 != "0")
                {
                    if (char.IsNumber(_sPart2[0]))
                    {
                        if (_sPart2[1] == 'u')
                            sampleTextBox.Text += USERNAME.Substring(0, int.Parse(_sPart2.Substring(0, 1)));
                        else if (_sPart2[1] == 'c')
                            sampleTextBox.Text += COMPNAME.Substring(0, int.Parse(_sPart2.Substring(0, 1)));
                    }
                    else
                    {
                        sampleTextBox.Text += _sPart2;
                    }
                }
                // The index suffix is added only when some name text exists; with index type 0,
                // "USEAB" becomes "USEAB01", and with type 1 it becomes "USEABD1".
                if (!string.IsNullOrEmpty(sampleTextBox.Text))
                {
                    if (_settings.SessionNameIndexType == 1)
                        sampleTextBox.Text += "D1";
                    else
                        sampleTextBox.Text += "01";
                }
            }
            else if (_settings.SessionNameFactory == 1) // Identity-based
            {
                switch (idBasedComboBox.SelectedIndex)
                {
                    case 0:  // User Name
                        // Identity-based naming always uses the full eight characters of the
                        // chosen name.
                        _settings.SessionNameFormat = "8u";
                        break;

                    case 1:  // Computer Name
                        _settings.SessionNameFormat = "8c";
                        break;
                    default:
                        _settings.SessionNameFormat = "";
                        break;
                }
            }
            else  // Permanent Names
            {
                _settings.SessionNameFormat = "";
            }

            // Runs after every rebuild, including those caused by each event handler.
            _settings.UpdateSessionRegistry();
        }
        #endregion

        #region Private UI Callbacks
        /// <summary>
        /// Forces focus back to an invalid field.
        /// </summary>
        private void SessionNamingPage_VisibleChanged(object sender, EventArgs e)
        {
            // Runs both when the group box visibility changes and when ValidateSettings calls it;
            // focus moves only while the page is visible, and the field is cleared either way so
            // it is forced at most once.
            if (Visible && _invalidField != null)
            {
                _invalidField.Focus();
                // An exact type match is used, so only a plain TextBox has its text selected;
                // combo boxes just receive focus.
                if (_invalidField.GetType() == typeof(TextBox))
                    ((TextBox)_invalidField).SelectAll();
            }

            _invalidField = null;
        }

        private void SessionNamingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The sender is null when PopulateSettings calls this handler, which skips the
            // mode-selection block.
            CheckBox controlChanged = (CheckBox)sender;

            if (controlChanged != null && controlChanged.Checked)
            {
                // Type of naming requested
                if (controlChanged.Name == "threePartCheckBox")
                {
                    // Empty selections are set to the first item so that switching into this mode
                    // passes ValidateSettings without further input.
                    _settings.SessionNameFactory = 2;
                    if (p1ComboBox.SelectedIndex < 0 || p1ComboBox.SelectedIndex >= p1ComboBox.Items.Count)
                        p1ComboBox.SelectedIndex = 0;
                    if (indexComboBox.SelectedIndex < 0 || indexComboBox.SelectedIndex >= indexComboBox.Items.Count)
                        indexComboBox.SelectedIndex = 0;
                    threePartDynCheckBox.Checked = _settings.SessionDynamicIndex;
                }
                else if (controlChanged.Name == "idBasedCheckBox")
                {
                    _settings.SessionNameFactory = 1;
                    if (idBasedComboBox.SelectedIndex < 0 || idBasedComboBox.SelectedIndex >= indexComboBox.Items.Count)
                        idBasedComboBox.SelectedIndex = 0;
                    idBasedDynCheckBox.Checked = _settings.SessionDynamicIndex;
                }
                else
                {
                    _settings.SessionNameFactory = 0;
                    // Permanent naming turns off the server-assigned index.
                    _settings.SessionDynamicIndex = false;
                }

                // Only one naming mechansim should be possible
                foreach (Control control in sessionNamingGroupBox.Controls)
                {
                    // Unchecking the other boxes raises this handler again for each of them, but
                    // with Checked false they only rerun the enable pass and the format rebuild.
                    if (control.GetType() == typeof(CheckBox) && control.Name != controlChanged.Name)
                    {
                        ((CheckBox)control).Checked = !(controlChanged.Checked);
                    }
                }
            }

            // Enable/Disable controls within the GroupBox frame that correspond to the check boxes that are checked.
            foreach (Control control in sessionNamingGroupBox.Controls)
            {
                // The group box is matched back to its check box through _groupBoxMap, and its
                // children are enabled only while that box is checked; the permanent group box has
                // no children, so nothing is toggled.
                if (control.GetType() == typeof(GroupBox))
                {
                    CheckBox cbTemp = null;
                    foreach (KeyValuePair<CheckBox, GroupBox> kvp in _groupBoxMap)
                    {
                        if (kvp.Value == (GroupBox)control)
                        {
                            cbTemp = kvp.Key;
                            break;
                        }
                    }
                    if (cbTemp != null)
                    {
                        foreach (Control gbcontrol in control.Controls)
                        {
                            gbcontrol.Enabled = cbTemp.Checked;
                        }
                    }
                }
            }
            // Rebuilds the format after every mode change so the stored string matches the
            // selected mode.
            UpdateFormatString();
        }

        private void idBasedComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateFormatString();
        }

        private void p1ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Nothing selected hides both the count and the text controls for this part.
            if (((ComboBox)sender).SelectedIndex == -1)
            {
                p1CharactersLabel.Visible = false;
                p1UpDown.Visible = false;
                p1TextLabel.Visible = false;
                p1TextBox.Visible = false;
            }
            else if (((ComboBox)sender).SelectedItem.ToString() == "Custom Text")
            {
                // Custom text is entered in the text box, so the character count controls are
                // hidden.
                p1CharactersLabel.Visible = false;
                p1UpDown.Visible = false;
                p1TextLabel.Visible = true;
                p1TextBox.Visible = true;
                // can't be two custom texts
                if (p2ComboBox.SelectedIndex != -1 && p2ComboBox.SelectedItem.ToString() == "Custom Text")
                    p2ComboBox.SelectedIndex = -1;
            }
            else
            {
                p1CharactersLabel.Visible = true;
                p1UpDown.Visible = true;
                p1TextLabel.Visible = false;
                p1TextBox.Visible = false;
            }

            UpdateFormatString();
        }

        private void p2ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (((ComboBox)sender).SelectedIndex == -1)
            {
                p2CharactersLabel.Visible = false;
                p2UpDown.Visible = false;
                p2TextLabel.Visible = false;
                p2TextBox.Visible = false;
            }
            else if (((string)((ComboBox)sender).SelectedItem) == "Custom Text")
            {
                p2CharactersLabel.Visible = false;
                p2UpDown.Visible = false;
                p2TextLabel.Visible = true;
                p2TextBox.Visible = true;
                // can't be two custom texts
                if (p1ComboBox.SelectedIndex != -1 && p1ComboBox.SelectedItem.ToString() == "Custom Text")
                    p1ComboBox.SelectedIndex = -1;
            }
            else
            {
                p2CharactersLabel.Visible = true;
                p2UpDown.Visible = true;
                p2TextLabel.Visible = false;
                p2TextBox.Visible = false;
            }

            UpdateFormatString();
        }

        private void p1UpDown_ValueChanged(object sender, EventArgs e)
        {
            // can't total more than 8 characters
            if (p1UpDown.Value + p2UpDown.Value > 8)
                --p2UpDown.Value;
            // The combined length, whether counted or typed, is capped at 8; for example a count
            // of 5 with a four-letter part 2 text trims the text to "ABC".
            if (p2TextBox.TextLength > 0 && p1UpDown.Value + p2TextBox.TextLength > 8)
                p2TextBox.Text = p2TextBox.Text.Remove(p2TextBox.TextLength - 1);

            UpdateFormatString();
        }

        private void p1TextBox_TextChanged(object sender, EventArgs e)
        {
            // An empty box simply clears the stored part.
            if (string.IsNullOrEmpty(p1TextBox.Text))
                _sPart1 = p1TextBox.Text;
            else if (p1TextBox.TextLength == 1)
            {
                // The first character must be a letter, so a leading digit or symbol empties the
                // box.
                if (!Char.IsLetter(p1TextBox.Text[0]))
                    p1TextBox.Text = string.Empty;
            }
            else if (!Char.IsLetterOrDigit(p1TextBox.Text, p1TextBox.TextLength - 1))
            {
                // Only the last character is checked because typing appends one at a time;
                // removing it raises this handler again, and the caret is moved back to the end.
                p1TextBox.Text = p1TextBox.Text.Remove(p1TextBox.TextLength - 1);
                p1TextBox.SelectionStart = p1TextBox.TextLength;
            }
            // can't total more than 8 characters
            if (p1TextBox.TextLength + p2UpDown.Value > 8)
                --p2UpDown.Value;
            if (p2TextBox.TextLength > 0 && p1TextBox.TextLength + p2TextBox.TextLength > 8)
                p2TextBox.Text = p2TextBox.Text.Remove(p2TextBox.TextLength - 1);

            UpdateFormatString();
        }

        private void p2UpDown_ValueChanged(object sender, EventArgs e)
        {
            // can't total more than 8 characters
            if (p2UpDown.Value + p1UpDown.Value > 8)
                --p1UpDown.Value;
            // A reduction of one step is enough when the values change by one at a time, and each
            // reduction raises the other control's handler, which rechecks the total.
            if (p1TextBox.TextLength > 0 && p2UpDown.Value + p1TextBox.TextLength > 8)
                p1TextBox.Text = p1TextBox.Text.Remove(p1TextBox.TextLength - 1);

            UpdateFormatString();
        }

        private void p2TextBox_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(p2TextBox.Text))
                _sPart2 = p2TextBox.Text;
            else if (p2TextBox.TextLength == 1)
            {
                if (!Char.IsLetter(p2TextBox.Text[0]))
                    p2TextBox.Text = string.Empty;
            }
            else if (!Char.IsLetterOrDigit(p2TextBox.Text, p2TextBox.TextLength - 1))
            {
                p2TextBox.Text = p2TextBox.Text.Remove(p2TextBox.TextLength - 1);
                p2TextBox.SelectionStart = p2TextBox.TextLength;
            }
            // can't total more than 8 characters
            if (p2TextBox.TextLength + p1UpDown.Value > 8)
                --p1UpDown.Value;
            if (p2TextBox.TextLength > 0 && p2TextBox.TextLength + p1TextBox.TextLength > 8)
                p1TextBox.Text = p1TextBox.Text.Remove(p1TextBox.TextLength - 1);

            UpdateFormatString();
        }

        private void indexComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any out-of-range selection stores index type 0, which matches the two-digit suffix
            // shown in the sample.
            if (indexComboBox.SelectedIndex > -1 && indexComboBox.SelectedIndex < indexComboBox.Items.Count)
                _settings.SessionNameIndexType = (uint)indexComboBox.SelectedIndex;
            else
                _settings.SessionNameIndexType = 0;

            UpdateFormatString();
        }
        #endregion

        #region Private members
        /// <summary>
        /// Holds the last built format pieces for part 1 and part 2, kept between rebuilds.
        /// </summary>
        private string _sPart1 = "";
        private string _sPart2 = "";
        /// <summary>
        /// Maps each mode check box to the group box whose child controls it enables.
        /// </summary>
        private Dictionary<CheckBox, GroupBox> _groupBoxMap = new Dictionary<CheckBox, GroupBox>();

        /// <summary>
        /// Placeholder names used only to build the sample text; both are eight characters long,
        /// which matches the maximum count.
        /// </summary>
        private const string USERNAME = "USERNAME";
        private const string COMPNAME = "COMPUTER";
        #endregion
    }
}
