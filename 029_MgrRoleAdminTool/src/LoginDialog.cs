using System;
using System.Drawing;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Settings;

namespace Brimelio.Manager.Windows
{
	/// <summary>
	/// Signs in to the manager server. With LoginWithCredentials the user name and password are
	/// required; without, blank ones sign in as the current user. On success RemotingClient holds
	/// the running connection and the dialog closes with OK.
	/// </summary>
	public class LoginDialog : Form
	{
		private readonly TextBox hostTextBox = new TextBox { Dock = DockStyle.Fill };
		private readonly NumericUpDown portUpDown = new NumericUpDown { Minimum = 1, Maximum = 65535, Dock = DockStyle.Fill };
		private readonly TextBox usernameTextBox = new TextBox { Dock = DockStyle.Fill };
		private readonly TextBox passwordTextBox = new TextBox { UseSystemPasswordChar = true, Dock = DockStyle.Fill };
		private readonly Label domainLabel = new Label { AutoSize = true, ForeColor = Color.DimGray };

		public LoginDialog(bool loginWithCredentials)
		{
			LoginWithCredentials = loginWithCredentials;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new Size(360, 190);

			var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(10) };
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			AddRow(table, "Manager:", hostTextBox);
			AddRow(table, "Port:", portUpDown);
			AddRow(table, "User name:", usernameTextBox);
			AddRow(table, "Password:", passwordTextBox);
			table.Controls.Add(domainLabel, 1, 4);

			var okButton = new Button { Text = "OK", DialogResult = DialogResult.None };
			var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			okButton.Click += (s, e) => SignIn();
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
			buttons.Controls.AddRange(new Control[] { cancelButton, okButton });
			Controls.Add(table);
			Controls.Add(buttons);
			AcceptButton = okButton;
			CancelButton = cancelButton;

			hostTextBox.Text = ConsoleSettings.Instance.Host;
			portUpDown.Value = ConsoleSettings.Instance.Port;
		}

		public string Title { get { return Text; } set { Text = value; } }

		public bool LoginWithCredentials { get; set; }

		/// <summary>
		/// The domain that a user name without one belongs to; shown under the fields.
		/// </summary>
		public string DomainName
		{
			get { return domainLabel.Text; }
			set { domainLabel.Text = value; }
		}

		public string Username { get { return usernameTextBox.Text; } set { usernameTextBox.Text = value; } }

		public string Password { get { return passwordTextBox.Text; } set { passwordTextBox.Text = value; } }

		public string Host { get { return hostTextBox.Text; } set { hostTextBox.Text = value; } }

		public int Port { get { return (int)portUpDown.Value; } set { portUpDown.Value = value; } }

		public RemotingClient RemotingClient { get; private set; }

		private static void AddRow(TableLayoutPanel table, string caption, Control control)
		{
			table.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
			table.Controls.Add(control);
		}

		private void SignIn()
		{
			if (LoginWithCredentials && (string.IsNullOrWhiteSpace(Username) || string.IsNullOrEmpty(Password)))
			{
				MessageBox.Show(this, "Please enter a user name and password.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			Cursor = Cursors.WaitCursor;
			try
			{
				RemotingClient = SignIn(Host, Port, Username, Password);
			}
			finally
			{
				Cursor = Cursors.Default;
			}

			if (RemotingClient != null)
				DialogResult = DialogResult.OK;
			else
				MessageBox.Show(this, "Unable to sign in to the manager at " + Host + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Returns a running, authorized client, or null when the server refuses or can't be reached.
		/// </summary>
		public static RemotingClient SignIn(string host, int port, string username, string password)
		{
			RemotingClient client = RemotingClient.Create(null, host, port,
				string.IsNullOrWhiteSpace(username) ? null : username, string.IsNullOrEmpty(password) ? null : password);
			if (client != null && client.Start(false) && client.Authorized)
				return client;
			if (client != null && client.Running)
				client.Close();
			return null;
		}
	}
}
