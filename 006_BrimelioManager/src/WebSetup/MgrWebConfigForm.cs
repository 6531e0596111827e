using System;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Microsoft.Win32;
using Brimelio.Manager.Lib;
using Brimelio.Manager.WebSetup.Properties;

namespace Brimelio.Manager.WebSetup
{
    /// <summary>
    /// The web console's site settings: its port (checked against the ports in use), the manager
    /// it connects to and the server certificate; offers the HTTP/2 cipher suites on saving.
    /// </summary>
    public class MgrWebConfigForm : Form
    {
        private const string CERT_THUMBPRINT_VALUE = "CertThumbprint";
        private const string CIPHER_POLICY_SUBKEY = @"SOFTWARE\Policies\Microsoft\Cryptography\Configuration\SSL\00010002";
        private const string CIPHER_POLICY_VALUE = "Functions";
        private const int DEFAULT_MANAGER_PORT = 11132;

        /// <summary>
        /// Cipher suites that HTTP/2 over TLS requires (RFC 7540, 9.2.2).
        /// </summary>
        public static readonly string[] Http2CipherSuites =
        {
            "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384", "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256",
            "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384", "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256"
        };

        private readonly TextBox pathTextBox = new TextBox { ReadOnly = true };
        private readonly NumericUpDown portNumericUpDown = new NumericUpDown { Minimum = 1, Maximum = 65535 };
        private readonly TextBox hostTextBox = new TextBox();
        private readonly NumericUpDown mgrPortNumericUpDown = new NumericUpDown { Minimum = 1, Maximum = 65535 };
        private readonly ComboBox certComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button okButton = new Button { Text = "&OK" };
        private readonly Button cancelButton = new Button { Text = "&Cancel", DialogResult = DialogResult.Cancel };

        public string WebSitePath { get; }
        public int WebPort { get => (int)portNumericUpDown.Value; set => portNumericUpDown.Value = value; }
        public string ManagerHost { get => hostTextBox.Text.Trim(); set => hostTextBox.Text = value; }
        public int ManagerPort { get => (int)mgrPortNumericUpDown.Value; set => mgrPortNumericUpDown.Value = value; }
        public X509Certificate2 Certificate { get => certComboBox.SelectedItem as X509Certificate2; set => certComboBox.SelectedItem = value; }

        public MgrWebConfigForm(string webSitePath)
        {
            WebSitePath = webSitePath;
            Text = Resources.SiteName + " Web Console Configuration";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(460, 200);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            AddRow(0, "Web site path:", pathTextBox);
            AddRow(1, "Web console port:", portNumericUpDown);
            AddRow(2, "Manager host:", hostTextBox);
            AddRow(3, "Manager port:", mgrPortNumericUpDown);
            AddRow(4, "Certificate:", certComboBox);
            certComboBox.Format += (s, e) => e.Value = ((X509Certificate2)e.ListItem).GetSubjectFriendlyOrCommonName() + " (" + ((X509Certificate2)e.ListItem).Thumbprint + ")";
            okButton.SetBounds(280, 165, 80, 25);
            cancelButton.SetBounds(370, 165, 80, 25);
            okButton.Click += okButton_Click;
            cancelButton.Click += (s, e) => { MgrWebConfig.g_ExitCode = 1223; Close(); };
            Controls.AddRange(new Control[] { okButton, cancelButton });

            LoadSettings();
        }

        private void AddRow(int row, string label, Control control)
        {
            Controls.Add(new Label { Text = label, Bounds = new Rectangle(10, 13 + row * 30, 120, 20) });
            control.SetBounds(135, 10 + row * 30, 315, 22);
            Controls.Add(control);
        }

        private static RegistryKey BaseKey() => RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

        /// <summary>
        /// The saved settings, or the defaults (port of DefaultSslBindingInfo, the manager on
        /// this computer), and the server certificates of the computer's store.
        /// </summary>
        public void LoadSettings()
        {
            pathTextBox.Text = WebSitePath;
            certComboBox.Items.Clear();
            certComboBox.Items.AddRange(ServerCertificates());

            using (var baseKey = BaseKey())
            using (var key = baseKey.OpenSubKey(Resources.MgrWebSubkeyPath))
            {
                WebPort = Convert.ToInt32(key?.GetValue(Resources.WebConsolePortValueName) ?? Resources.DefaultSslBindingInfo.Split(':')[1]);
                ManagerHost = key?.GetValue(Resources.ManagerHostValueName) as string ?? "127.0.0.1";
                ManagerPort = Convert.ToInt32(key?.GetValue(Resources.ManagerPortValueName) ?? DEFAULT_MANAGER_PORT);
                var thumbprint = key?.GetValue(CERT_THUMBPRINT_VALUE) as string;
                Certificate = certComboBox.Items.Cast<X509Certificate2>().FirstOrDefault(c => c.Thumbprint == thumbprint);
            }
        }

        /// <summary>
        /// Certificates of the computer's personal store that may authenticate a server (no
        /// enhanced key usage, or server authentication among them).
        /// </summary>
        public static X509Certificate2[] ServerCertificates()
        {
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            try
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                return store.Certificates.Cast<X509Certificate2>()
                    .Where(IsServerCertificate)
                    .OrderBy(c => c, new X509Cert2ChainComparer()).ToArray();
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return new X509Certificate2[0];
            }
            finally
            {
                store.Close();
            }
        }

        public static bool IsServerCertificate(X509Certificate2 cert)
        {
            var usages = cert.Extensions.OfType<X509EnhancedKeyUsageExtension>().FirstOrDefault();
            return usages == null || usages.EnhancedKeyUsages.Cast<System.Security.Cryptography.Oid>().Any(o => o.Value == Resources.SslServerOid);
        }

        /// <summary>
        /// Who holds a TCP port other than the one this site has saved, or null when it is free.
        /// </summary>
        public static string PortConflict(int port)
        {
            using (var baseKey = BaseKey())
            using (var key = baseKey.OpenSubKey(Resources.MgrWebSubkeyPath))
            {
                if (key != null && Convert.ToInt32(key.GetValue(Resources.WebConsolePortValueName, 0)) == port)
                    return null;
            }
            return PortHelper.FindPortUsed(port, "tcp")?.Name;
        }

        public void SaveSettings()
        {
            using (var baseKey = BaseKey())
            using (var key = baseKey.CreateSubKey(Resources.MgrWebSubkeyPath))
            {
                key.SetValue(Resources.WebConsolePathValueName, WebSitePath);
                key.SetValue(Resources.WebConsolePortValueName, WebPort, RegistryValueKind.DWord);
                key.SetValue(Resources.ManagerHostValueName, ManagerHost);
                key.SetValue(Resources.ManagerPortValueName, ManagerPort, RegistryValueKind.DWord);
                key.SetValue(CERT_THUMBPRINT_VALUE, Certificate?.Thumbprint ?? "");
            }
        }

        /// <summary>
        /// The HTTP/2 cipher suites missing from the computer's cipher suite order. Without a
        /// configured order the system default, which holds them all, applies.
        /// </summary>
        public static string[] MissingHttp2CipherSuites()
        {
            using (var baseKey = BaseKey())
            using (var key = baseKey.OpenSubKey(CIPHER_POLICY_SUBKEY))
            {
                var functions = key?.GetValue(CIPHER_POLICY_VALUE) as string;
                if (string.IsNullOrEmpty(functions))
                    return new string[0];
                var configured = functions.Split(',');
                return Http2CipherSuites.Where(c => !configured.Contains(c)).ToArray();
            }
        }

        /// <summary>
        /// Puts the missing HTTP/2 cipher suites first in the cipher suite order.
        /// </summary>
        public static void EnableHttp2CipherSuites()
        {
            var missing = MissingHttp2CipherSuites();
            if (missing.Length == 0)
                return;
            using (var baseKey = BaseKey())
            using (var key = baseKey.CreateSubKey(CIPHER_POLICY_SUBKEY))
                key.SetValue(CIPHER_POLICY_VALUE, string.Join(",", missing.Concat(((string)key.GetValue(CIPHER_POLICY_VALUE)).Split(','))));
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            var conflict = PortConflict(WebPort);
            if (conflict != null)
            {
                MessageBox.Show(this, $"The port {WebPort} is in use by {conflict}. Please select a different port number.", "Port In Use", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                portNumericUpDown.Focus();
                return;
            }
            if (ManagerHost.Length == 0)
            {
                MessageBox.Show(this, "Please enter the telveNia Manager host name or IP address.", Resources.ManagerHostHeaderTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                hostTextBox.Focus();
                return;
            }
            if (Certificate == null)
            {
                MessageBox.Show(this, "Please choose the web console's server certificate.", Resources.HttpsHeaderTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                certComboBox.Focus();
                return;
            }

            SaveSettings();

            if (MissingHttp2CipherSuites().Length > 0)
            {
                using (var dialog = new Http2Dialog())
                {
                    dialog.ShowDialog(this);
                    if (dialog.ButtonClickResult)
                        EnableHttp2CipherSuites();
                }
            }

            MgrWebConfig.g_ExitCode = 0;
            Close();
        }
    }
}
