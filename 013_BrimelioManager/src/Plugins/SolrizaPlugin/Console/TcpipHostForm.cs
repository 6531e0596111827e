/*
 * Edits one HostConfig in a dialog. SetHostConfig copies the config's values into the controls.
 * Event handlers enable or disable dependent controls: a non-blank user ID enables the first
 * password box, a non-blank first password enables the confirm box, and any password box that
 * becomes enabled is cleared. On OK, ValidateFields checks the input, the values are written back
 * into the same HostConfig object, and the form closes with DialogResult.OK. Configuration returns
 * that same object, so callers read the edited values through it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Brimelio.Manager.Plugins.SolrizaPlugin.Console
{
    public partial class TcpipHostForm : Form
    {
        public TcpipHostForm()
        {
            InitializeComponent();
        }

        public TcpipHostForm(HostConfig config) : this()
        {
            SetHostConfig(config);
        }

        /// <summary>
        /// bNew only changes the window title. The fields are still loaded from config through the
        /// chained constructors.
        /// </summary>
        public TcpipHostForm(HostConfig config, bool bNew) : this(config)
        {
            if (bNew)
            {
                Text = "Add New Host System";
            }
        }

        public HostConfig Configuration
        {
            get { return config; }
        }

        private HostConfig config;

        public void SetHostConfig(HostConfig config)
        {
            if (config == null) { return; }

            this.config = config;

            systemNameTextBox.Text = this.config.SystemName;

            addressTextBox.Text = this.config.HostIPAddress;

            // The "D" format writes the integer as plain decimal digits, for example 23 becomes
            // "23".
            telnetPortTextBox.Text = this.config.TelnetPort.ToString("D");
            ftpPortTextBox.Text = this.config.FTPPort.ToString("D");
            svrMapPortTextBox.Text = this.config.SvrMapPort.ToString("D");

            userIdTextBox.Text = this.config.UserID;

            passwordTextBox1.Text = this.config.Password;
            passwordTextBox2.Text = this.config.Password;

            caseSensitiveCheckBox.Checked = this.config.EnableCaseSensitivity;

            useSslCheckBox.Checked = this.config.UseSSL;
            telnetSslPortTextBox.Text = this.config.TelnetSslPort.ToString("D");
            telnetSslPortTextBox.Enabled = useSslCheckBox.Checked;

            doSSOCheckBox.Checked = this.config.DoSSO;
            // The Windows-credentials option is usable only while Kerberos SSO is checked. Its
            // Checked value is still loaded, and later saved, even when the box is disabled.
            useWindCredCheckBox.Enabled = doSSOCheckBox.Checked;
            useWindCredCheckBox.Checked = this.config.UseWindCred;
        }

        /// <summary>
        /// Checks the fields in screen order and stops at the first failure. On failure it shows a
        /// message, selects and focuses the bad box, and returns false. The port checks only test
        /// that int.Parse succeeds, so empty text, non-digits, or a value beyond the int range all
        /// fail.
        /// </summary>
        private bool ValidateFields()
        {
            if (string.IsNullOrWhiteSpace(systemNameTextBox.Text))
            {
                MessageBox.Show("A Host System name must be specified.", "No Host Name", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                systemNameTextBox.SelectAll();
                systemNameTextBox.Focus();
                return false;
            }

            if (string.IsNullOrWhiteSpace(addressTextBox.Text))
            {
                MessageBox.Show("Either an IP Address or DNS Name must be specified for the Host System.", "No Host Address", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                addressTextBox.SelectAll();
                addressTextBox.Focus();
                return false;
            }

            try
            {
                int.Parse(telnetPortTextBox.Text);
            }
            catch
            {
                MessageBox.Show("A numeric Telnet Port value must be specified for the Host System.", "Invalid Telnet Port", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                telnetPortTextBox.SelectAll();
                telnetPortTextBox.Focus();
                return false;
            }

            try
            {
                int.Parse(ftpPortTextBox.Text);
            }
            catch
            {
                MessageBox.Show("A numeric FTP Port value must be specified for the Host System.", "Invalid FTP Port", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                ftpPortTextBox.SelectAll();
                ftpPortTextBox.Focus();
                return false;
            }

            try
            {
                int.Parse(svrMapPortTextBox.Text);
            }
            catch
            {
                MessageBox.Show("A numeric Server Mapper Port value must be specified for the Host System.", "Invalid Server Mapper Port", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                svrMapPortTextBox.SelectAll();
                svrMapPortTextBox.Focus();
                return false;
            }

            // The passwords are compared only when both boxes are enabled. A disabled confirm box,
            // as happens with a blank user ID or blank password, skips the match check.
            if (passwordTextBox1.Enabled && passwordTextBox2.Enabled && !(passwordTextBox1.Text == passwordTextBox2.Text))
            {
                MessageBox.Show("Please verify the same password has been entered into both fields.", "Passwords Do Not Match", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                passwordTextBox1.SelectAll();
                passwordTextBox1.Focus();
                return false;
            }

            // The SSL port is required to parse only when SSL is checked.
            if (useSslCheckBox.Checked)
            {
                try
                {
                    int.Parse(telnetSslPortTextBox.Text);
                }
                catch
                {
                    MessageBox.Show("A numeric SSL Telnet Port value must be specified for the Host System.", "Invalid SSL Telnet Port", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    telnetSslPortTextBox.SelectAll();
                    telnetSslPortTextBox.Focus();
                    return false;
                }
            }

            return true;
        }

        private void userIdTextBox_TextChanged(object sender, EventArgs e)
        {
            passwordTextBox1.Enabled = !string.IsNullOrWhiteSpace(userIdTextBox.Text);
        }

        /// <summary>
        /// When the box becomes enabled its text is cleared. That raises TextChanged, which
        /// disables passwordTextBox2 because the text is now empty. When the box becomes disabled,
        /// the confirm box is disabled too. The case-sensitivity option follows the first box's
        /// Enabled state.
        /// </summary>
        private void passwordTextBox1_EnabledChanged(object sender, EventArgs e)
        {
            if (passwordTextBox1.Enabled)
            {
                passwordTextBox1.Text = "";
            }
            else
            {
                passwordTextBox2.Enabled = passwordTextBox1.Enabled;
            }

            caseSensitiveCheckBox.Enabled = passwordTextBox1.Enabled;
        }

        private void passwordTextBox1_TextChanged(object sender, EventArgs e)
        {
            passwordTextBox2.Enabled = !string.IsNullOrWhiteSpace(passwordTextBox1.Text);
        }

        /// <summary>
        /// Clearing on enable forces the user to retype the confirmation each time it becomes
        /// available.
        /// </summary>
        private void passwordTextBox2_EnabledChanged(object sender, EventArgs e)
        {
            if (passwordTextBox2.Enabled)
            {
                passwordTextBox2.Text = "";
            }
        }        

        private void useSslCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            telnetSslPortTextBox.Enabled = useSslCheckBox.Checked;            
        }

        private void kerberosCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            useWindCredCheckBox.Enabled = doSSOCheckBox.Checked;
        }

        /// <summary>
        /// Runs validation only, showing any message. The result is discarded and the config is not
        /// changed.
        /// </summary>
        private void testButton_Click(object sender, EventArgs e)
        {
            ValidateFields();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The address is split on '.' before validation. It is used afterwards to decide whether
        /// the text is an IP address or a DNS name.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            string[] addr = addressTextBox.Text.Split('.');

            if (!ValidateFields()) { return; }

            //  We have all the required data, do some absolutely last second housekeeping and then update config.
            config.SystemName = systemNameTextBox.Text;

            config.UseIPAddress = true;
            foreach (string s in addr)
            {
                if (s.Length > 3)
                {
                    config.UseIPAddress = false;
                    break;
                }

                foreach (char c in s)
                {
                    if (!char.IsNumber(c))
                    {
                        config.UseIPAddress = false;
                        break;
                    }
                }
            }

            // Exactly one of HostIPAddress and HostDNSName keeps the address, and the other is set
            // to "".
            if (config.UseIPAddress)
            {
                config.HostIPAddress = addressTextBox.Text;
                config.HostDNSName = "";
            }
            else
            {
                config.HostIPAddress = "";
                config.HostDNSName = addressTextBox.Text;
            }

            config.UserID = userIdTextBox.Text;
            // The password comes from the first box only, and only when that box is enabled.
            // Otherwise the stored password is left unchanged.
            if (passwordTextBox1.Enabled)
            {
                config.Password = passwordTextBox1.Text;
            }
            if (caseSensitiveCheckBox.Enabled)
            {
                config.EnableCaseSensitivity = caseSensitiveCheckBox.Checked;
            }

            // These int.Parse calls do not throw on this path, because ValidateFields has already
            // parsed the same texts.
            config.TelnetPort = int.Parse(telnetPortTextBox.Text);
            config.FTPPort = int.Parse(ftpPortTextBox.Text);
            config.SvrMapPort = int.Parse(svrMapPortTextBox.Text);

            config.UseSSL = useSslCheckBox.Checked;
            // Read even when SSL is off, and ValidateFields only checks this box when SSL is
            // checked. Text that does not parse leaves the stored SSL port as it was.
            int sslPort;
            if (int.TryParse(telnetSslPortTextBox.Text, out sslPort))
            {
                config.TelnetSslPort = sslPort;
            }

            config.DoSSO = doSSOCheckBox.Checked;
            config.UseWindCred = useWindCredCheckBox.Checked;

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Rejects any character that char.IsLetterOrDigit does not accept, then shows a message
        /// and refocuses the box. e.Cancel is never set, so the handler relies only on the focus
        /// call.
        /// </summary>
        private void passwordTextBox1_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string pwd = passwordTextBox1.Text;
            for (int i = 0; i < pwd.Length; i++)
            {
                if (!char.IsLetterOrDigit(pwd[i]))
                {
                    MessageBox.Show("Passwords can only contain numbers and letters. (0-9, a-z, and A-Z)", "Invalid Password Characters", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    passwordTextBox1.SelectAll();
                    passwordTextBox1.Focus();
                    return;
                }
            }
        }

        private void passwordTextBox2_Leave(object sender, EventArgs e)
        {
            // Leaving the box by pressing Cancel skips both checks, so the dialog can be dismissed
            // without message boxes.
            if (cancelButton.Focused) { return; }

            string pwd = passwordTextBox2.Text;
            for (int i = 0; i < pwd.Length; i++)
            {
                if (!char.IsLetterOrDigit(pwd[i]))
                {
                    MessageBox.Show("Passwords can only contain numbers and letters. (0-9, a-z, and A-Z)", "Invalid Password Characters", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    passwordTextBox2.SelectAll();
                    passwordTextBox2.Focus();
                    return;
                }
            }

            // The same match rule as ValidateFields, but here focus returns to the confirm box
            // instead of the first box.
            if (passwordTextBox1.Enabled && passwordTextBox2.Enabled && !(passwordTextBox1.Text == passwordTextBox2.Text))
            {
                MessageBox.Show("Please verify the same password has been entered into both fields.", "Passwords Do Not Match", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                passwordTextBox2.SelectAll();
                passwordTextBox2.Focus();
                return;
            }
        }
    }
}
