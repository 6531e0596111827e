/*
 * Lets the user rename a Windows thin client and, for agents that support it, move it between a
 * domain and a workgroup, sending the changes through the shared remoting client. The constructor
 * stores a cloned client record, and the Load handler decides from the agent type and version
 * whether membership changes are allowed. Every edit to the name, domain, workgroup or radio
 * choice reruns EnableCredentials and then EnableButtons, which compare the form's values with the
 * stored client to show or hide the credentials panel and to enable OK. On OK, ValidateFields runs
 * before DoRename, which picks one remote operation or a rename followed by a membership call.
 */
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Toolkit;

using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Brimelio.Manager.Console
{
    public partial class WinComputerNameForm : Form
    {
        /// <summary>
        /// Lowest agent version that may change domain or workgroup membership; older agents can
        /// only be renamed.
        /// </summary>
        private static readonly Version SupportedXtcVersion = new Version("2.0.1.2");

        /// <summary>
        /// Set once in the Load handler; until then it stays false, so handlers fired while the
        /// controls are first filled treat the client as rename-only.
        /// </summary>
        private bool supported = false;

        /// <summary>
        /// Remoting endpoint used for every remote call on this form, including reading stored
        /// credentials.
        /// </summary>
        private RemotingClient rem = RemotingClient.Instance;

        /// <summary>
        /// Window size used while the credentials panel is disabled; only the left column of
        /// controls fits in this width.
        /// </summary>
        private Size smaller = new Size(335, 378);

        /// <summary>
        /// Window size used while the credentials panel is enabled, wide enough for the panel on
        /// the right.
        /// </summary>
        private Size larger = new Size(648, 378);

        #region Public Properties

        /// <summary>
        /// Client record the form compares its fields against; a null assignment is ignored and
        /// leaves the previous value.
        /// </summary>
        public ThinClient ThinClient
        {
            get { return tc; }
            // Stores the result of Clone rather than the caller's instance, so later changes on
            // either side do not reach the other.
            set { if (null != value) tc = (ThinClient)value.Clone(); }
        }
        private ThinClient tc;

        public string NewName
        {
            // Trimmed, so leading or trailing spaces never count as a name change.
            get { return nameTextBox.Text.Trim(); }
            set { nameTextBox.Text = value; }
        }

        public bool IsDomainOp
        {
            // The domain and workgroup radio buttons share one group box, so checking one clears
            // the other.
            get { return domainRadioButton.Checked; }
            set { domainRadioButton.Checked = value; }
        }

        public string DomainName
        {
            get { return domainTextBox.Text.Trim(); }
            set { domainTextBox.Text = value; }
        }

        public bool RemoveAccount
        {
            get { return removeCheckBox.Checked; }
            set { removeCheckBox.Checked = value; }
        }

        public bool ReplaceExisting
        {
            get { return replaceCheckBox.Checked; }
            set { replaceCheckBox.Checked = value; }
        }

        public bool IsWorkgroupOp
        {
            get { return workgroupRadioButton.Checked; }
            set { workgroupRadioButton.Checked = value; }
        }

        public string WorkgroupName
        {
            get { return workgroupTextBox.Text.Trim(); }
            set { workgroupTextBox.Text = value; }
        }

        public string Username
        {
            // Builds a qualified account name: "admin" with domain "mydomain.com" becomes
            // "mydomain.com\admin", while "OTHER\admin" is returned unchanged; an empty box gives
            // "".
            get
            {
                string name = "";
                if (!usernameTextBox.Text.IsEmpty())
                {
                    name = usernameTextBox.Text.Trim();
                    if (!name.Contains(@"\")) return DomainName + @"\" + name;
                }
                return name;
            }
            // The setter writes the raw text, so a name read back after setting it may gain the
            // domain prefix.
            set { usernameTextBox.Text = value; }
        }

        public string Password
        {
            get { return passwordTextBox.Text.Trim(); }
            set { passwordTextBox.Text = value; }
        }

        public bool Reboot
        {
            get { return rebootCheckBox.Checked; }
            set { rebootCheckBox.Checked = value; }
        }

        #endregion Public Properties

        public WinComputerNameForm(ThinClient tc)
        {
            InitializeComponent();

            ThinClient = tc;
        }

        /// <summary>
        /// Checks the fields in a fixed order and stops at the first problem, showing a warning and
        /// selecting and focusing the offending box; returns true only when every check passes.
        /// </summary>
        private bool ValidateFields()
        {
            if (NewName.IsEmpty())
            {
                MessageBox.Show("Please specify a new computer name before proceeding.", "Invalid Computer Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                nameTextBox.SelectAll();
                nameTextBox.Focus();
                return false;
            }
            if (!AutoNamingSettings.ValidComputerNameRegex.IsMatch(NewName))
            {
                MessageBox.Show(this, "Only alpha-numeric characters and hyphens '-' are supported for computer names.", "Invalid Computer Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                nameTextBox.SelectAll();
                nameTextBox.Focus();
                return false;
            }
            // A name containing a dot is allowed only after the user confirms; the length limit
            // below applies only to names without a dot.
            if (NewName.Contains("."))
            {
                if (DialogResult.No == MessageBox.Show(this, "Only alpha-numeric characters and hyphens '-' should be used in computer names.  Using any other characters may have unintended consequences.\r\nAre you certain you wish to proceed?", "Invalid Character", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                {
                    nameTextBox.SelectAll();
                    nameTextBox.Focus();
                    return false;
                }
            }
            else if (NewName.Length > AutoNamingSettings.WINDOWS_MAX_NAME_LENGTH)
            {
                MessageBox.Show(string.Format("Only a maximum length of {0} characters is supported for Windows computer names.", AutoNamingSettings.WINDOWS_MAX_NAME_LENGTH), "Invalid Computer Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                nameTextBox.SelectAll();
                nameTextBox.Focus();
                return false;
            }
            if (domainRadioButton.Checked && domainTextBox.Text.IsEmpty())
            {
                MessageBox.Show(this, "Please specify a domain before proceeding.", "Invalid Domain Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                domainTextBox.SelectAll();
                domainTextBox.Focus();
                return false;
            }
            if (workgroupRadioButton.Checked && workgroupTextBox.Text.IsEmpty())
            {
                MessageBox.Show(this, "Please specify a workgroup before proceeding.", "Invalid Workgroup Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                workgroupTextBox.SelectAll();
                workgroupTextBox.Focus();
                return false;
            }
            // Username and password are required only while the credentials panel is enabled, that
            // is, when the change needs domain rights.
            if (credentialsGroupBox.Enabled && usernameTextBox.Text.IsEmpty())
            {
                MessageBox.Show(this, "Please specify a user name before proceeding.", "Invalid Username", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                usernameTextBox.SelectAll();
                usernameTextBox.Focus();
                return false;
            }
            if (credentialsGroupBox.Enabled && passwordTextBox.Text.IsEmpty())
            {
                MessageBox.Show(this, "Please specify a password before proceeding.", "Empty Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                passwordTextBox.SelectAll();
                passwordTextBox.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Credentials are needed when a domain member is renamed or membership changes. Example: a
        /// workgroup client with the same name and Domain selected gives domainChange true, so the
        /// panel is enabled and the window widens to the larger size.
        /// </summary>
        private void EnableCredentials()
        {
            bool nameChange = !tc.Name.EqualsIgnoreCase(NewName) && !NewName.IsEmpty();
            bool domainChange = false;
            if (!supported)
            {
                // unsupported agents don't support credentials for now
                credentialsGroupBox.Enabled = false;
            }
            else
            {
                // Counts as a domain change when Domain is chosen for a client not yet in a domain
                // or with a different non-empty domain name, or when Workgroup is chosen for a
                // domain member.
                domainChange = IsDomainOp && (tc.DomainMembership != DomainMembership.Domain || (!tc.DomainName.EqualsIgnoreCase(DomainName) && !DomainName.IsEmpty())) ||
                    (IsWorkgroupOp && tc.DomainMembership == DomainMembership.Domain);
                credentialsGroupBox.Enabled = (nameChange && tc.DomainMembership == DomainMembership.Domain) || domainChange;
            }
            if (credentialsGroupBox.Enabled)
            {
                string domainName = DomainName;
                string operatorRole = "";
                string accountUserName = Username;
                string accountPassword = Password;
                // Only empty username or password boxes are filled from the stored account, so
                // anything the user typed is kept; when the call returns false both boxes stay as
                // they are.
                if (rem.AutoNaming_RetrieveDACredentials(ref domainName, ref operatorRole, ref accountUserName, ref accountPassword))
                {
                    if (Username.IsEmpty() && !accountUserName.IsEmpty()) Username = accountUserName;
                    if (Password.IsEmpty() && !accountPassword.IsEmpty()) Password = accountPassword;
                }
            }
            Size = (credentialsGroupBox.Enabled) ? larger : smaller;
        }

        /// <summary>
        /// OK and the reboot option are enabled only when something would change; for a rename-only
        /// client just the name counts. Renaming "PC1" to "pc1" counts as no change because names
        /// are compared ignoring case.
        /// </summary>
        private void EnableButtons()
        {
            bool nameChange = !tc.Name.EqualsIgnoreCase(NewName) && !NewName.IsEmpty();
            bool domainChange = false, workgroupChange = false;
            if (supported)
            {
                domainChange = IsDomainOp && (tc.DomainMembership != DomainMembership.Domain || (!tc.DomainName.EqualsIgnoreCase(DomainName) && !DomainName.IsEmpty()));
                workgroupChange = IsWorkgroupOp && (tc.DomainMembership != DomainMembership.Workgroup || (!tc.DomainName.EqualsIgnoreCase(WorkgroupName) && !WorkgroupName.IsEmpty()));
            }
            rebootCheckBox.Enabled = okButton.Enabled = nameChange || domainChange || workgroupChange;
            // Replacing an existing account matters only when a new name or a new domain is
            // applied.
            replaceCheckBox.Enabled = nameChange || domainChange;
            // Offered only when the client leaves its current domain, by switching to a workgroup
            // or to another domain.
            removeCheckBox.Enabled = tc.DomainMembership == DomainMembership.Domain && (IsWorkgroupOp || (IsDomainOp && !tc.DomainName.EqualsIgnoreCase(DomainName)));
        }

        #region Event Handlers

        /// <summary>
        /// A null client, which the ThinClient setter leaves unset, closes the form at once.
        /// </summary>
        private void ComputerNameForm_Load(object sender, EventArgs e)
        {
            if (null != tc)
            {
                // set general settings
                nameTextBox.Text = tc.Name;
                // Support needs both an XTC-type agent and at least the minimum version; the
                // membership group box is enabled only in that case.
                memberOfGroupBox.Enabled = supported =
                    (tc.AgentType == AgentType.XTC || tc.AgentType == AgentType.WS_XTC) &&
                    tc.Version >= SupportedXtcVersion;
                if (tc.DomainMembership == DomainMembership.Domain)
                {
                    domainRadioButton.Checked = true;
                    domainTextBox.Text = tc.DomainName;
                }
                else if (tc.DomainMembership == DomainMembership.Workgroup)
                {
                    workgroupRadioButton.Checked = true;
                    workgroupTextBox.Text = tc.DomainName;
                }
                // set options
                domainRadioButton_CheckedChanged(null, null);
                // set buttons
                EnableCredentials();
                // Called explicitly because a client with neither membership sets no radio button
                // and so raises no change event to refresh the controls.
                EnableButtons();
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Swallows typed characters that the invalid-character pattern matches; control keys such
        /// as Backspace always pass through.
        /// </summary>
        private void nameTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar))
            {
                if (AutoNamingSettings.InvalidCharsRegex.IsMatch(e.KeyChar.ToString()))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Catches invalid characters that arrive without a key press, for example by pasting; in
        /// that case the warning is shown and the buttons are not refreshed.
        /// </summary>
        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            if (AutoNamingSettings.InvalidCharsRegex.Matches(nameTextBox.Text).Count > 0)
            {
                MessageBox.Show(this, "Only alpha-numeric characters and hyphens '-' are supported for computer names.", "Invalid Computer Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                nameTextBox.SelectAll();
                nameTextBox.Focus();
            }
            else
            {
                EnableCredentials();
                EnableButtons();
            }
        }

        /// <summary>
        /// Shared by both radio buttons' state change and by the Load handler with null arguments;
        /// each text box is usable only while its own radio button is checked.
        /// </summary>
        private void domainRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (supported)
            {
                domainTextBox.Enabled = domainRadioButton.Checked;
                workgroupTextBox.Enabled = workgroupRadioButton.Checked;
            }
            EnableCredentials();
            EnableButtons();
        }

        private void domainTextBox_TextChanged(object sender, EventArgs e)
        {
            if (supported)
            {
                // Keeps the domain shown under the credentials in step with the domain being
                // joined.
                domainLabel.Text = DomainName;
                EnableCredentials();
                EnableButtons();
            }
        }

        private void workgroupTextBox_TextChanged(object sender, EventArgs e)
        {
            if (supported)
            {
                EnableCredentials();
                EnableButtons();
            }
        }

        /// <summary>
        /// Shows the domain the account belongs to: "CORP\admin" displays "CORP", while a name
        /// without a backslash displays the domain being joined.
        /// </summary>
        private void usernameTextBox_TextChanged(object sender, EventArgs e)
        {
            if (supported && !usernameTextBox.Text.IsEmpty())
            {
                string name = usernameTextBox.Text.Trim();
                domainLabel.Text = name.Contains(@"\") ? name.Substring(0, name.IndexOf('\\')) : DomainName;
            }
        }

        /// <summary>
        /// Returns true once the needed call or calls are sent and false when the rename step
        /// fails, so okButton_Click leaves the form open. The order of checks picks the fewest
        /// remote calls for each case, and the finally block restores the cursor on every return.
        /// </summary>
        private bool DoRename()
        {
            int opId = 0;
            ThinClientOperation op = null;
            try
            {
                Cursor = Cursors.WaitCursor;
                // Rename-only clients get a single rename call carrying the reboot choice; no
                // membership or credential data is sent.
                if (!supported)
                {
                    if (!tc.Name.EqualsIgnoreCase(NewName))
                    {
                        rem.RPC_BeginCall(tc.Id, ThinClientOperationType.SET_COMPUTER_NAME,
                            new string[] { NewName, Reboot.ToString() });
                    }
                    return true;
                }

                // With the same name and the same membership nothing is sent, though true is still
                // returned so the dialog closes.
                if (tc.Name.EqualsIgnoreCase(NewName))
                {
                    if ((IsDomainOp && tc.DomainMembership == DomainMembership.Domain && tc.DomainName.EqualsIgnoreCase(DomainName)) ||
                        (IsWorkgroupOp && tc.DomainMembership == DomainMembership.Workgroup && tc.DomainName.EqualsIgnoreCase(WorkgroupName)))
                    {
                        // no name or membership changes
                        return true;
                    }
                }
                if (!tc.Name.EqualsIgnoreCase(NewName))
                {
                    // Same domain, new name: a single call renames the account inside the domain.
                    if (IsDomainOp && tc.DomainMembership == DomainMembership.Domain && tc.DomainName.EqualsIgnoreCase(DomainName))
                    {
                        rem.RPC_BeginCall(tc.Id, ThinClientOperationType.RENAME_IN_DOMAIN,
                            new string[] { NewName, Username, Password, Reboot.ToString() });
                        return true;
                    }
                    // On these Windows versions a rename and a move to another domain go out as
                    // one call, so no polling is needed.
                    if (tc.WindowsVersion.IsWes7OrLater || tc.WindowsVersion.IsWin10OrLater)
                    {
                        if (IsDomainOp && (tc.DomainMembership != DomainMembership.Domain || !tc.DomainName.EqualsIgnoreCase(DomainName)))
                        {
                            // move and rename
                            rem.RPC_BeginCall(tc.Id, ThinClientOperationType.RENAME_AND_JOIN_DOMAIN,
                                new string[] { NewName, DomainName, Username, Password, Reboot.ToString() });
                            return true;
                        }
                    }
                    // Otherwise the rename runs first with reboot turned off, so the membership
                    // call below decides whether to reboot.
                    opId = rem.RPC_BeginCall(tc.Id, ThinClientOperationType.SET_COMPUTER_NAME,
                        new string[] { NewName, bool.FalseString });
                    DateTime deadline = DateTime.UtcNow.AddMinutes(5);
                    // The rename is started without a reboot and polled once a second until it
                    // completes, because the join or workgroup call that follows must run after
                    // the new name is in place. A missing operation, a Failed status or a wait past
                    // the deadline ends the dialog's action with false, so the form stays open and
                    // no membership call is sent.
                    do
                    {
                        // wait for response
                        if (null == (op = rem.RPC_GetOp(opId)))
                        {
                            return false;
                        }
                        if (op.Status == ThinClientOperationStatus.SUCCEEDED)
                        {
                            // continue to domain move
                            break;
                        }
                        if (op.Status == ThinClientOperationStatus.FAILED)
                        {
                            return false;
                        }
                        if (DateTime.UtcNow > deadline)
                        {
                            return false;
                        }
                        // wait some more
                        Thread.Sleep(1000);
                    } while (null != op && op.Status != ThinClientOperationStatus.SUCCEEDED);
                }
                // Reached after a completed rename or when only membership changes; any choice
                // other than Domain is sent as a workgroup change.
                if (IsDomainOp)
                {
                    // join (move) domain
                    rem.RPC_BeginCall(tc.Id, ThinClientOperationType.JOIN_DOMAIN,
                        new string[] {
                            DomainName,
                            Username,
                            Password,
                            bool.TrueString,
                            ReplaceExisting.ToString(),
                            Reboot.ToString()
                        });
                }
                else
                {
                    // set workgroup
                    rem.RPC_BeginCall(tc.Id, ThinClientOperationType.JOIN_WORKGROUP,
                        new string[] {
                            WorkgroupName,
                            Username,
                            Password,
                            Reboot.ToString()
                        });
                }
                return true;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// ValidateFields runs first and, when it fails, DoRename is never called; the dialog
        /// reports OK only after both succeed.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (ValidateFields() && DoRename())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        #endregion Event Handlers
    }
}
