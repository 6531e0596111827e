using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Microsoft.Win32;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.WsRelaySetup.Properties;

namespace Brimelio.Manager.WsRelaySetup
{
    /// <summary>
    /// The secure connector's settings: the manager and web console it relays to, the port it
    /// listens on and its server certificate (certificate and key file); saved under
    /// MgrWsRelayRegSubkeyPath.
    /// </summary>
    public class MgrWsRelayConfigForm : Form
    {
        private const int DEFAULT_PORT = 443;
        private const int DEFAULT_MANAGER_PORT = 52500;
        private const int DEFAULT_WEB_CONSOLE_PORT = 32555;
        private const string LOCAL_HOST = "127.0.0.1";

        private readonly TextBox mgrHostTextBox = new TextBox();
        private readonly NumericUpDown mgrPortNumericUpDown = new NumericUpDown { Minimum = 1, Maximum = 65535 };
        private readonly TextBox webHostTextBox = new TextBox();
        private readonly NumericUpDown webPortNumericUpDown = new NumericUpDown { Minimum = 1, Maximum = 65535 };
        private readonly NumericUpDown portNumericUpDown = new NumericUpDown { Minimum = 1, Maximum = 65535 };
        private readonly TextBox certTextBox = new TextBox();
        private readonly TextBox keyTextBox = new TextBox();
        private readonly Label certNameLabel = new Label { AutoEllipsis = true };
        private readonly Button okButton = new Button { Text = "&OK" };
        private readonly Button cancelButton = new Button { Text = "&Cancel" };
        private bool localManager;
        private bool localWebConsole;

        /// <summary>
        /// The manager runs on this computer: its host is this computer's.
        /// </summary>
        public bool LocalManager
        {
            get { return localManager; }
            set { localManager = value; mgrHostTextBox.ReadOnly = value; if (value) mgrHostTextBox.Text = LOCAL_HOST; }
        }

        /// <summary>
        /// The web console runs on this computer: its host is this computer's.
        /// </summary>
        public bool LocalWebConsole
        {
            get { return localWebConsole; }
            set { localWebConsole = value; webHostTextBox.ReadOnly = value; if (value) webHostTextBox.Text = LOCAL_HOST; }
        }

        public string ManagerAddress { get => mgrHostTextBox.Text.Trim(); set => mgrHostTextBox.Text = value; }
        public int ManagerPort { get => (int)mgrPortNumericUpDown.Value; set => mgrPortNumericUpDown.Value = value; }
        public string WebConsoleAddress { get => webHostTextBox.Text.Trim(); set => webHostTextBox.Text = value; }
        public int WebConsolePort { get => (int)webPortNumericUpDown.Value; set => webPortNumericUpDown.Value = value; }
        public int Port { get => (int)portNumericUpDown.Value; set => portNumericUpDown.Value = value; }
        public string CertificateFile { get => certTextBox.Text.Trim(); set => certTextBox.Text = value; }
        public string KeyFile { get => keyTextBox.Text.Trim(); set => keyTextBox.Text = value; }

        public MgrWsRelayConfigForm()
        {
            Text = Resources.MgrWsRelayHeaderDescription;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(470, 300);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            AddRow(0, "Manager host:", mgrHostTextBox);
            AddRow(1, "Manager port:", mgrPortNumericUpDown);
            AddRow(2, "Web console host:", webHostTextBox);
            AddRow(3, "Web console port:", webPortNumericUpDown);
            AddRow(4, "Connector port:", portNumericUpDown);
            AddRow(5, "Certificate file:", certTextBox);
            AddRow(6, "Key file:", keyTextBox);
            certNameLabel.SetBounds(175, 220, 285, 20);
            certTextBox.TextChanged += (s, e) => certNameLabel.Text = CertificateName(CertificateFile);
            okButton.SetBounds(290, 265, 80, 25);
            cancelButton.SetBounds(380, 265, 80, 25);
            okButton.Click += okButton_Click;
            cancelButton.Click += (s, e) => MgrWsRelayConfig.Exit(ExitCode.ERROR_CANCELLED);
            Controls.AddRange(new Control[] { certNameLabel, okButton, cancelButton });

            LoadSettings();
        }

        private void AddRow(int row, string label, Control control)
        {
            Controls.Add(new Label { Text = label, Bounds = new Rectangle(10, 13 + row * 30, 160, 20), AutoEllipsis = true });
            control.SetBounds(175, 10 + row * 30, 285, 22);
            Controls.Add(control);
        }

        private static RegistryKey BaseKey() => RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

        public void LoadSettings()
        {
            using (var baseKey = BaseKey())
            using (var key = baseKey.OpenSubKey(Resources.MgrWsRelayRegSubkeyPath))
            {
                ManagerAddress = key?.GetValue(Resources.ManagerAddressValueName) as string ?? "";
                ManagerPort = Convert.ToInt32(key?.GetValue(Resources.ManagerPortValueName) ?? DEFAULT_MANAGER_PORT);
                WebConsoleAddress = key?.GetValue(Resources.WebConsoleAddressValueName) as string ?? "";
                WebConsolePort = Convert.ToInt32(key?.GetValue(Resources.WebConsolePortValueName) ?? DEFAULT_WEB_CONSOLE_PORT);
                Port = Convert.ToInt32(key?.GetValue(Resources.PortValueName) ?? DEFAULT_PORT);
                CertificateFile = key?.GetValue(Resources.CertificateFileValueName) as string ?? "";
                KeyFile = key?.GetValue(Resources.KeyFileValueName) as string ?? "";
            }
        }

        /// <summary>
        /// The certificate's name, or why the file can't serve as the connector's certificate.
        /// </summary>
        public static string CertificateName(string path)
        {
            var error = CheckCertificate(path);
            return error ?? new X509Certificate2(path).GetSubjectFriendlyOrCommonName();
        }

        /// <summary>
        /// Null when the file holds a certificate that may authenticate a server, else the reason.
        /// </summary>
        public static string CheckCertificate(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                return "The certificate file does not exist.";
            try
            {
                var cert = new X509Certificate2(path);
                var usages = cert.Extensions.OfType<X509EnhancedKeyUsageExtension>().FirstOrDefault();
                if (usages != null && !usages.EnhancedKeyUsages.Cast<Oid>().Any(o => o.Value == Resources.SslServerOid))
                    return "The certificate is not for server authentication.";
                if (DateTime.Now > cert.NotAfter)
                    return "The certificate has expired.";
                return null;
            }
            catch (CryptographicException ex)
            {
                return "The certificate file could not be read. (" + ex.Message + ")";
            }
        }

        /// <summary>
        /// Null when the settings can be saved, else what is wrong.
        /// </summary>
        public string Validate()
        {
            if (ManagerAddress.Length == 0)
                return Resources.ManagerHostHeaderDescription;
            if (WebConsoleAddress.Length == 0)
                return Resources.WebConsolePanelHeaderDescription;
            if (KeyFile.Length > 0 && !File.Exists(KeyFile))
                return "The key file does not exist.";
            return CheckCertificate(CertificateFile);
        }

        public void SaveSettings()
        {
            using (var baseKey = BaseKey())
            using (var key = baseKey.CreateSubKey(Resources.MgrWsRelayRegSubkeyPath))
            {
                key.SetValue(Resources.ManagerAddressValueName, ManagerAddress);
                key.SetValue(Resources.ManagerPortValueName, ManagerPort, RegistryValueKind.DWord);
                key.SetValue(Resources.WebConsoleAddressValueName, WebConsoleAddress);
                key.SetValue(Resources.WebConsolePortValueName, WebConsolePort, RegistryValueKind.DWord);
                key.SetValue(Resources.PortValueName, Port, RegistryValueKind.DWord);
                key.SetValue(Resources.CertificateFileValueName, CertificateFile);
                key.SetValue(Resources.KeyFileValueName, KeyFile);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            var error = Validate();
            if (error != null)
            {
                MessageBox.Show(this, error, Resources.ConfigurationFailedHeaderTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                SaveSettings();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, Resources.ConfigurationFailedHeaderDescription + "\r\n" + ex.Message, Resources.ConfigurationFailedHeaderTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                MgrWsRelayConfig.Exit(ExitCode.ERROR_INSTALL_FAILURE);
                return;
            }
            MgrWsRelayConfig.Exit(ExitCode.NO_ERROR);
        }
    }
}
