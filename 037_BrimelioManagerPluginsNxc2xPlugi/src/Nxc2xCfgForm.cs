using System;
using System.Windows.Forms;

namespace Brimelio.Manager.Plugins.Nxc2xPlugin
{
    /// <summary>
    /// Edits one 2X connection: the fields are filled from the settings and written back to them
    /// only on OK. The connection name can be typed only for a connection that has none yet.
    /// </summary>
    public class Nxc2xCfgForm : Form
    {
        private readonly Nxc2xSettings _settings;
        private TextBox tbConnection, tbServer, tbUsername, tbPassword, tbDomain, tbAppName, tbWorkingDir;
        private NumericUpDown nudPort;
        private CheckBox cbHideTaskbar, cbAutoLogin, cbSerial, cbUSB, cbPrinters;
        private ComboBox cbSound, cbSoundQuality;
        private TableLayoutPanel table;

        public Nxc2xCfgForm(Nxc2xSettings settings)
        {
            _settings = settings;
            InitializeComponent();
            tbConnection.Text = settings.Connection;
            tbConnection.ReadOnly = !string.IsNullOrEmpty(settings.Connection);
            tbServer.Text = settings.Server;
            nudPort.Value = Math.Max(nudPort.Minimum, Math.Min(nudPort.Maximum, settings.Port));
            tbUsername.Text = settings.Username;
            tbPassword.Text = settings.Password;
            tbDomain.Text = settings.Domain;
            tbAppName.Text = settings.ApplicationName;
            tbWorkingDir.Text = settings.WorkingDir;
            cbHideTaskbar.Checked = settings.HideTaskbar;
            cbAutoLogin.Checked = settings.AutoLogin;
            cbSound.SelectedItem = settings.Sound;
            cbSoundQuality.SelectedItem = settings.SoundQuality;
            cbSerial.Checked = settings.ConnectSerial;
            cbUSB.Checked = settings.ConnectUSB;
            cbPrinters.Checked = settings.ConnectPrinters;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // A connection is stored under its name, so neither the name nor the server may be empty.
            if (tbConnection.Text.Trim().Length == 0 || tbServer.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "Please enter a connection name and a server.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            _settings.Connection = tbConnection.Text.Trim();
            _settings.Server = tbServer.Text.Trim();
            _settings.Port = (int)nudPort.Value;
            _settings.Username = tbUsername.Text;
            _settings.Password = tbPassword.Text;
            _settings.Domain = tbDomain.Text;
            _settings.ApplicationName = tbAppName.Text;
            _settings.WorkingDir = tbWorkingDir.Text;
            _settings.HideTaskbar = cbHideTaskbar.Checked;
            _settings.AutoLogin = cbAutoLogin.Checked;
            _settings.Sound = (string)cbSound.SelectedItem ?? _settings.Sound;
            _settings.SoundQuality = (string)cbSoundQuality.SelectedItem ?? _settings.SoundQuality;
            _settings.ConnectSerial = cbSerial.Checked;
            _settings.ConnectUSB = cbUSB.Checked;
            _settings.ConnectPrinters = cbPrinters.Checked;
            DialogResult = DialogResult.OK;
            Close();
        }

        private T Row<T>(string label, T control) where T : Control
        {
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            control.Dock = DockStyle.Fill;
            table.Controls.Add(control);
            return control;
        }

        private void InitializeComponent()
        {
            table = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, AutoSize = true, Padding = new Padding(8) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            tbConnection = Row("Connection name:", new TextBox());
            tbServer = Row("Server:", new TextBox());
            nudPort = Row("Port:", new NumericUpDown { Minimum = 1, Maximum = 65535 });
            tbUsername = Row("Username:", new TextBox());
            tbPassword = Row("Password:", new TextBox { UseSystemPasswordChar = true });
            tbDomain = Row("Domain:", new TextBox());
            tbAppName = Row("Application:", new TextBox());
            tbWorkingDir = Row("Working directory:", new TextBox());
            cbSound = Row("Sound:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            cbSound.Items.AddRange(Enum.GetNames(typeof(SoundOption)));
            cbSoundQuality = Row("Sound quality:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            cbSoundQuality.Items.AddRange(Enum.GetNames(typeof(SoundQualityOption)));
            cbHideTaskbar = Row("", new CheckBox { Text = "Hide taskbar" });
            cbAutoLogin = Row("", new CheckBox { Text = "Automatic login" });
            cbSerial = Row("", new CheckBox { Text = "Connect serial ports" });
            cbUSB = Row("", new CheckBox { Text = "Connect USB devices" });
            cbPrinters = Row("", new CheckBox { Text = "Connect printers" });
            Button btnOK = new Button { Text = "OK" }, btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnOK.Click += btnOK_Click;
            FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOK);
            Controls.Add(table);
            Controls.Add(buttons);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Text = "2X Connection";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(420, 520);
        }
    }
}
