/*
 * Shows a borderless login dialog that connects the console to the manager server through a
 * RemotingClient. On load it either shows the username and password panel or, when no credentials
 * are needed, starts the background worker at once. The worker closes any earlier client, switches
 * to the progress panel and creates a new client, using Windows authentication or the typed
 * credentials depending on useWinAuth. The completion handler, back on the UI thread, turns a
 * thrown exception into a message panel, or closes the dialog with OK once the client is running
 * and authorized. Retry, Settings and the keyboard handler re-enter this same cycle, and
 * LoginWithCredentials decides whether a retry goes back to the login panel or reconnects
 * directly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Threading;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console.Properties;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Remoting;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Console
{
    public class RemotingConnectionDialog : Form
    {
        /// <summary>
        /// These two fields let the borderless form be moved by its banner; the offset is the
        /// cursor's distance from the form's top-left corner at mouse-down.
        /// </summary>
        private bool dragging;
        private Size draggingOffset = Size.Empty;
        /// <summary>
        /// The worker thread reads this to choose Windows authentication over the typed
        /// credentials. Shift+Return sets it to true, and the Login button sets it to false before
        /// each start.
        /// </summary>
        protected bool useWinAuth;

        private IContainer components = null;
        private Button loginButton;
        private TextBox usernameTextBox;
        private TextBox passwordTextBox;
        private Label label2;
        private Label label1;
        private PictureBox logoPictureBox;
        private Panel bannerPanel;
        private Label titleLabel;
        private PanelManager panelManager;
        private ManagedPanel loginPanel;
        private ManagedPanel progressPanel;
        private Label progressLabel;
        private ProgressBar connectionProgressBar;
        private BackgroundWorker connectionBackgroundWorker;
        private Button cancelButton;
        private ManagedPanel messagePanel;
        private TextBox messageTextBox;
        private Button messageCancelButton;
        private Button settingsButton;
        private Button retryButton;

        public string Username
        {
            get => usernameTextBox.Text.Trim();
            // The setter goes through Invoke when it is called off the UI thread, so the worker
            // can use it too. The text is trimmed both when it is stored and when it is read.
            set
            {
                MethodInvoker setText = () =>
                {
                    usernameTextBox.Text = value.Trim();
                };
                if (InvokeRequired)
                {
                    Invoke(setText);
                    return;
                }
                setText();
            }
        }

        public string Password { get => passwordTextBox.Text;
            // Unlike Username, the password is never trimmed, so leading or trailing spaces are
            // sent as typed.
            set
            {
                MethodInvoker setText = () =>
                {
                    passwordTextBox.Text = value;
                };
                if (InvokeRequired)
                {
                    Invoke(setText);
                    return;
                }
                setText();
            }
        }

        /// <summary>
        /// When true, Retry returns to the login panel instead of reconnecting at once. The
        /// completion handler sets it after authentication failures.
        /// </summary>
        public bool LoginWithCredentials { get; set; }

        public IRemoteConsole RemoteConsole { get; set; }

        /// <summary>
        /// The worker replaces this on every connection attempt, after closing the previous
        /// instance.
        /// </summary>
        public RemotingClient RemotingClient { get; private set; }

        public RemotingConnectionDialog(IRemoteConsole remoteConsole = null, bool loginWithCreds = false)
        {
            InitializeComponent();
            DialogResult = DialogResult.None;
            RemoteConsole = remoteConsole;
            // The assignment stores the flag and tests it in one step.
            if (LoginWithCredentials = loginWithCreds)
            {
                panelManager.SelectedPanel = loginPanel;
            }
        }


        private void RemotingConnectionDialog_Load(object sender, EventArgs e)
        {
            // Credentials are requested when the caller asked for them, when the settings always
            // prompt, or when the host is not local. Otherwise the dialog connects straight away.
            // Because useWinAuth is still false at that point, the worker sends whatever the login
            // boxes hold.
            if (LoginWithCredentials || ConsoleSettings.Instance.AlwaysPromptForCreds || !ConsoleSettings.Instance.IsLocalHost)
            {
                if (!Properties.Settings.Default.LastUsername.IsEmpty())
                {
                    Username = Properties.Settings.Default.LastUsername;
                }
                panelManager.SelectedPanel = loginPanel;

                // Focus goes to the first field that needs input. With a remembered username, the
                // caret lands in the password box.
                if (usernameTextBox.Text.IsEmpty())
                {
                    usernameTextBox.SelectAll();
                    usernameTextBox.Focus();
                }
                else
                {
                    passwordTextBox.SelectAll();
                    passwordTextBox.Focus();
                }
            }
            else
            {
                connectionBackgroundWorker.RunWorkerAsync();
            }
        }

        private void RemotingConnectionDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Because KeyPreview is set, Escape reaches this handler from any panel and any
                // focused control.
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else if(e.KeyCode == Keys.Return)
            {
                // Shift+Return starts a Windows-login attempt from any panel. useWinAuth is
                // cleared again when Login is clicked.
                if (e.Shift)
                {
                    // RunWorkerAsync throws if the worker is already running, so a repeated key
                    // press during an attempt is ignored.
                    if (!connectionBackgroundWorker.IsBusy)
                    {
                        useWinAuth = true;
                        connectionBackgroundWorker.RunWorkerAsync();
                    }
                }
                else if (panelManager.SelectedPanel == loginPanel && (usernameTextBox.Focused || passwordTextBox.Focused))
                {
                    loginButton_Click(null, null);
                }
                else if (panelManager.SelectedPanel == messagePanel)
                {
                    retryButton_Click(null, null);
                }
            }
        }

        private void RemotingConnectionDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void loginButton_Click(object sender, EventArgs e)
        {
            // Only one prompt is shown: the username is checked first, and the password only if
            // the username is filled. No stays on the panel, Cancel closes the dialog with Cancel,
            // and only Yes goes on to connect.
            if (Username.IsEmpty() || Password.IsEmpty())
            {
                var dr = DialogResult.None;
                if(Username.IsEmpty())
                {
                    dr = MessageBox.Show(this,
                        "An empty username has been specified.\r\nDo wish to proceed anyway?", "Empty Username",
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button1);
                }
                else if (Password.IsEmpty())
                {
                    dr = MessageBox.Show(this,
                        "An empty password has been specified.\r\nDo wish to proceed anyway?", "Empty Password",
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button1);
                }

                if (dr == DialogResult.Cancel)
                {
                    DialogResult = DialogResult.Cancel;
                    Close();
                }

                // After Cancel has closed the form, this check still returns, so the connection is
                // never started.
                if (dr != DialogResult.Yes)
                {
                    return;
                }
            }

            useWinAuth = false;
            connectionBackgroundWorker.RunWorkerAsync();

            // The username is saved when the attempt starts, before its outcome is known. The Load
            // handler restores it next time.
            Properties.Settings.Default.LastUsername = Username;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// This runs on a worker thread. Any exception from CreateInstance surfaces as e.Error in
        /// RunWorkerCompleted, which uses it to choose the message.
        /// </summary>
        private void connectionBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A failure while closing the old client is logged and swallowed, so it does not
                // stop the new attempt.
                RemotingClient?.Close();
            }
            catch(Exception ex)
            {
                ConsoleLog.LogException(Logging.Level.Error, ex, true);
            }

            // The progress panel is shown through Invoke only while the form still exists.
            if (!IsDisposed)
            {
                MethodInvoker showProgress = () =>
                {
                    panelManager.SelectedPanel = progressPanel;
                    connectionProgressBar.Value = 0;
                    connectionProgressBar.Style = ProgressBarStyle.Marquee;
                };
                if (InvokeRequired)
                {
                    Invoke(showProgress);
                }
                else
                {
                    showProgress();
                }

                // The half-second pause happens on the worker thread, so the progress panel stays
                // responsive while it is shown.
                Thread.Sleep(500);
            }

            if (useWinAuth)
            {
                RemotingClient = RemotingClient.CreateInstance(RemoteConsole, ConsoleSettings.Instance.Host, ConsoleSettings.Instance.Port, null, null, true);
            }
            else
            {
                string username = null, password = null;
                // The text boxes belong to the UI thread, so they are read there. Invoke blocks
                // until the lambda has filled the captured locals, so they are set before
                // CreateInstance uses them.
                MethodInvoker readCredentials = () =>
                {
                    username = Username;
                    password = Password;
                };
                if (InvokeRequired)
                {
                    Invoke(readCredentials);
                }
                else
                {
                    readCredentials();
                }
                RemotingClient = RemotingClient.CreateInstance(RemoteConsole, ConsoleSettings.Instance.Host, ConsoleSettings.Instance.Port, username, password, false);
            }
        }

        private void connectionBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }


        /// <summary>
        /// BackgroundWorker raises this on the UI thread, so controls are updated directly. The bar
        /// stops its marquee and shows full, whatever the outcome.
        /// </summary>
        private void connectionBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            connectionProgressBar.Style = ProgressBarStyle.Continuous;
            connectionProgressBar.Value = 100;

            if (e.Error != null)
            {
                // Endpoint, timeout and socket failures point to the address, so the Settings
                // button is shown and the message quotes Host:Port.
                if (e.Error is EndpointNotFoundException || e.Error is TimeoutException)
                {
                    settingsButton.Visible = true;
                    messageTextBox.Text = $"Failed to connect to the telveNia Manager server ({ConsoleSettings.Instance.Host}:{ConsoleSettings.Instance.Port}).\r\n" +
                                            $"({e.Error.Message})\r\n\r\n" +
                                            $"Please ensure the configured host address is correct and try again.";
                }
                else if (e.Error is SocketException socketException)
                {
                    settingsButton.Visible = true;
                    messageTextBox.Text = $"Failed to connect to the telveNia Manager server ({ConsoleSettings.Instance.Host}:{ConsoleSettings.Instance.Port}).\r\n" +
                                            $"({socketException.Message})\r\n\r\n" +
                                            $"Please ensure the configured host address is correct and try again.";
                }
                else if (e.Error is MessageSecurityException)
                {
                    // A rejected message security check hides Settings and sets
                    // LoginWithCredentials, so Retry leads back to the login panel.
                    settingsButton.Visible = false;
                    messageTextBox.Text = "Invalid Credentials\r\n" +
                                            $"Failed to authenticate the user with the telveNia Manager server ({ConsoleSettings.Instance.Host}:{ConsoleSettings.Instance.Port}).\r\n\r\n" +
                                            $"Please ensure you have entered a valid username and password and try again.";
                    LoginWithCredentials = true;
                }
                else if (e.Error is SecurityAccessDeniedException)
                {
                    // The first denial when no credentials were requested moves silently to the
                    // login panel. For example, an automatic local connection that is denied shows
                    // the login boxes, and a denial after typed credentials shows the message
                    // panel.
                    if(!LoginWithCredentials)
                    {
                        settingsButton.Visible = false;
                        LoginWithCredentials = true;
                        panelManager.SelectedPanel = loginPanel;
                        return;
                    }
                    else
                    {
                        settingsButton.Visible = false;
                        messageTextBox.Text = "Access Denied\r\n" +
                                              $"Failed to authenticate the user with the telveNia Manager server ({ConsoleSettings.Instance.Host}:{ConsoleSettings.Instance.Port}).\r\n\r\n" +
                                              $"Please ensure you have entered a valid username and password and try again.";
                        LoginWithCredentials = true;
                    }
                }
                else
                {
                    settingsButton.Visible = true;
                    messageTextBox.Text = $"Failed to connect to the telveNia Manager server ({ConsoleSettings.Instance.Host}:{ConsoleSettings.Instance.Port}).\r\n" +
                                            $"({e.Error.Message})\r\n\r\n" +
                                            $"Please ensure the configured host address is correct and try again.";
                }

                // Every error branch reaches this point, except the silent switch to the login
                // panel.
                panelManager.SelectedPanel = messagePanel;
            }
            else if (e.Cancelled)
            {
                DialogResult = DialogResult.Cancel;
                Application.Exit();
            }
            else if (RemotingClient != null)
            {
                // The dialog closes with OK only when the client is both Running and Authorized.
                if (RemotingClient.Running && RemotingClient.Authorized)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
        }

        private void retryButton_Click(object sender, EventArgs e)
        {
            // Without the login panel, the retry reuses the current useWinAuth value, which is not
            // reset here.
            if (LoginWithCredentials)
            {
                panelManager.SelectedPanel = loginPanel;
            }
            else
            {
                connectionBackgroundWorker.RunWorkerAsync();
            }
        }

        private void settingsButton_Click(object sender, EventArgs e)
        {
            // The settings form is disposed when the using block ends. OK leads to a retry, which
            // reads Host and Port from ConsoleSettings again; any other result closes this dialog.
            using (SettingsForm form = new SettingsForm(false) { TopMost = true, DontConnectToServer = true })
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    retryButton_Click(null, null);
                }
                else
                {
                    messageCancelButton_Click(null, null);
                }
            }
        }

        /// <summary>
        /// The designer gives this button a DialogResult of Cancel. settingsButton_Click also calls
        /// this method directly.
        /// </summary>
        private void messageCancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void bannerPanel_MouseDown(object sender, MouseEventArgs e)
        {
            Cursor.Current = Cursors.SizeAll;
            dragging = true;
            // For example, with the cursor at (500,300) and the form at (450,280), the offset is
            // (50,20). Moving the cursor to (600,350) then places the form at (550,330).
            draggingOffset = Size.Subtract(new Size(Cursor.Position), new Size(Location));
        }

        private void bannerPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                Location = Point.Subtract(Cursor.Position, draggingOffset);
            }
        }

        private void bannerPanel_MouseUp(object sender, MouseEventArgs e)
        {
            Cursor.Current = Cursors.Default;
            // Clearing the flag stops MouseMove from moving the form until the next mouse-down.
            dragging = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The three ManagedPanels share the same location and size inside panelManager, whose
        /// SelectedPanel decides which one is visible. The banner, title and logo all route to the
        /// same drag handlers. KeyPreview lets the form's KeyDown see keys before the focused text
        /// box does.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RemotingConnectionDialog));
            bannerPanel = new Panel();
            titleLabel = new Label();
            logoPictureBox = new PictureBox();
            connectionBackgroundWorker = new BackgroundWorker();
            panelManager = new PanelManager();
            loginPanel = new ManagedPanel();
            label1 = new Label();
            loginButton = new Button();
            passwordTextBox = new TextBox();
            label2 = new Label();
            usernameTextBox = new TextBox();
            progressPanel = new ManagedPanel();
            cancelButton = new Button();
            progressLabel = new Label();
            connectionProgressBar = new ProgressBar();
            messagePanel = new ManagedPanel();
            settingsButton = new Button();
            retryButton = new Button();
            messageTextBox = new TextBox();
            messageCancelButton = new Button();
            bannerPanel.SuspendLayout();
            ((ISupportInitialize)logoPictureBox).BeginInit();
            panelManager.SuspendLayout();
            loginPanel.SuspendLayout();
            progressPanel.SuspendLayout();
            messagePanel.SuspendLayout();
            SuspendLayout();
            // 
            // bannerPanel
            // 
            bannerPanel.BackColor = Color.FromArgb(34, 34, 34);
            bannerPanel.Controls.Add(titleLabel);
            bannerPanel.Controls.Add(logoPictureBox);
            bannerPanel.Dock = DockStyle.Top;
            bannerPanel.Location = new Point(0, 0);
            bannerPanel.Margin = new Padding(0);
            bannerPanel.Name = "bannerPanel";
            bannerPanel.Size = new Size(492, 60);
            bannerPanel.TabIndex = 1;
            bannerPanel.MouseDown += bannerPanel_MouseDown;
            bannerPanel.MouseMove += bannerPanel_MouseMove;
            bannerPanel.MouseUp += bannerPanel_MouseUp;
            // 
            // titleLabel
            // 
            titleLabel.AutoSize = true;
            titleLabel.BackColor = Color.Transparent;
            titleLabel.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Bold, GraphicsUnit.Point, 0);
            titleLabel.ForeColor = Color.FromArgb(242, 242, 242);
            titleLabel.Location = new Point(133, 15);
            titleLabel.Margin = new Padding(2, 0, 2, 0);
            titleLabel.Name = "titleLabel";
            titleLabel.Size = new Size(286, 30);
            titleLabel.TabIndex = 0;
            titleLabel.Text = "Manager Connection";
            titleLabel.UseWaitCursor = true;
            titleLabel.MouseDown += bannerPanel_MouseDown;
            titleLabel.MouseMove += bannerPanel_MouseMove;
            titleLabel.MouseUp += bannerPanel_MouseUp;
            // 
            // logoPictureBox
            // 
            logoPictureBox.BackColor = Color.FromArgb(34, 34, 34);
            logoPictureBox.Image = Resources.small_logo_white_letters_transparent;
            logoPictureBox.Location = new Point(7, 0);
            logoPictureBox.Name = "logoPictureBox";
            logoPictureBox.Size = new Size(84, 60);
            logoPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            logoPictureBox.TabIndex = 11;
            logoPictureBox.TabStop = false;
            logoPictureBox.UseWaitCursor = true;
            logoPictureBox.MouseDown += bannerPanel_MouseDown;
            logoPictureBox.MouseMove += bannerPanel_MouseMove;
            logoPictureBox.MouseUp += bannerPanel_MouseUp;
            // 
            // connectionBackgroundWorker
            // 
            connectionBackgroundWorker.WorkerReportsProgress = true;
            connectionBackgroundWorker.WorkerSupportsCancellation = true;
            connectionBackgroundWorker.DoWork += connectionBackgroundWorker_DoWork;
            connectionBackgroundWorker.ProgressChanged += connectionBackgroundWorker_ProgressChanged;
            connectionBackgroundWorker.RunWorkerCompleted += connectionBackgroundWorker_RunWorkerCompleted;
            // 
            // panelManager
            // 
            panelManager.Controls.Add(loginPanel);
            panelManager.Controls.Add(progressPanel);
            panelManager.Controls.Add(messagePanel);
            panelManager.Dock = DockStyle.Fill;
            panelManager.Location = new Point(0, 60);
            panelManager.Margin = new Padding(0);
            panelManager.Name = "panelManager";
            panelManager.SelectedIndex = 0;
            panelManager.SelectedPanel = loginPanel;
            panelManager.Size = new Size(492, 177);
            panelManager.TabIndex = 0;
            // 
            // loginPanel
            // 
            loginPanel.Controls.Add(label1);
            loginPanel.Controls.Add(loginButton);
            loginPanel.Controls.Add(passwordTextBox);
            loginPanel.Controls.Add(label2);
            loginPanel.Controls.Add(usernameTextBox);
            loginPanel.Location = new Point(0, 0);
            loginPanel.Name = "loginPanel";
            loginPanel.Size = new Size(492, 177);
            loginPanel.Text = "loginPanel";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.BackColor = Color.Transparent;
            label1.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label1.ForeColor = Color.FromArgb(242, 242, 242);
            label1.Location = new Point(57, 37);
            label1.Margin = new Padding(2, 0, 2, 0);
            label1.Name = "label1";
            label1.Size = new Size(87, 21);
            label1.TabIndex = 0;
            label1.Text = "Username:";
            // 
            // loginButton
            // 
            loginButton.BackColor = Color.FromArgb(221, 221, 221);
            loginButton.DialogResult = DialogResult.None;
            loginButton.FlatStyle = FlatStyle.Flat;
            loginButton.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            loginButton.ForeColor = Color.FromArgb(85, 85, 85);
            loginButton.Location = new Point(305, 125);
            loginButton.Name = "loginButton";
            loginButton.Size = new Size(85, 32);
            loginButton.TabIndex = 4;
            loginButton.Text = "&Login";
            loginButton.UseVisualStyleBackColor = false;
            loginButton.Click += loginButton_Click;
            // 
            // passwordTextBox
            // 
            passwordTextBox.BackColor = Color.White;
            passwordTextBox.BorderStyle = BorderStyle.None;
            passwordTextBox.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            passwordTextBox.ForeColor = Color.FromArgb(34, 34, 34);
            passwordTextBox.Location = new Point(150, 81);
            passwordTextBox.Name = "passwordTextBox";
            passwordTextBox.PasswordChar = '●';
            passwordTextBox.Size = new Size(240, 22);
            passwordTextBox.TabIndex = 3;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.BackColor = Color.Transparent;
            label2.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label2.ForeColor = Color.FromArgb(242, 242, 242);
            label2.Location = new Point(61, 81);
            label2.Margin = new Padding(2, 0, 2, 0);
            label2.Name = "label2";
            label2.Size = new Size(83, 21);
            label2.TabIndex = 2;
            label2.Text = "Password:";
            // 
            // usernameTextBox
            // 
            usernameTextBox.BackColor = Color.White;
            usernameTextBox.BorderStyle = BorderStyle.None;
            usernameTextBox.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            usernameTextBox.ForeColor = Color.FromArgb(34, 34, 34);
            usernameTextBox.Location = new Point(150, 37);
            usernameTextBox.Name = "usernameTextBox";
            usernameTextBox.Size = new Size(240, 22);
            usernameTextBox.TabIndex = 1;
            // 
            // progressPanel
            // 
            progressPanel.Controls.Add(cancelButton);
            progressPanel.Controls.Add(progressLabel);
            progressPanel.Controls.Add(connectionProgressBar);
            progressPanel.Location = new Point(0, 0);
            progressPanel.Name = "progressPanel";
            progressPanel.Size = new Size(492, 177);
            progressPanel.Text = "progressPanel";
            // 
            // cancelButton
            // 
            cancelButton.BackColor = Color.FromArgb(221, 221, 221);
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.FlatStyle = FlatStyle.Flat;
            cancelButton.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            cancelButton.ForeColor = Color.FromArgb(85, 85, 85);
            cancelButton.Location = new Point(205, 112);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(85, 32);
            cancelButton.TabIndex = 2;
            cancelButton.Text = "&Cancel";
            cancelButton.UseVisualStyleBackColor = false;
            // 
            // progressLabel
            // 
            progressLabel.AutoSize = true;
            progressLabel.BackColor = Color.Transparent;
            progressLabel.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            progressLabel.ForeColor = Color.FromArgb(242, 242, 242);
            progressLabel.Location = new Point(31, 32);
            progressLabel.Margin = new Padding(2, 0, 2, 0);
            progressLabel.Name = "progressLabel";
            progressLabel.Size = new Size(243, 21);
            progressLabel.TabIndex = 0;
            progressLabel.Text = "Connecting to manager server...";
            // 
            // connectionProgressBar
            // 
            connectionProgressBar.Location = new Point(31, 60);
            connectionProgressBar.Name = "connectionProgressBar";
            connectionProgressBar.Size = new Size(430, 30);
            connectionProgressBar.Style = ProgressBarStyle.Marquee;
            connectionProgressBar.TabIndex = 1;
            // 
            // messagePanel
            // 
            messagePanel.Controls.Add(settingsButton);
            messagePanel.Controls.Add(retryButton);
            messagePanel.Controls.Add(messageTextBox);
            messagePanel.Controls.Add(messageCancelButton);
            messagePanel.Location = new Point(0, 0);
            messagePanel.Name = "messagePanel";
            messagePanel.Size = new Size(492, 177);
            messagePanel.Text = "messagePanel";
            // 
            // settingsButton
            // 
            settingsButton.BackColor = Color.FromArgb(221, 221, 221);
            settingsButton.FlatStyle = FlatStyle.Flat;
            settingsButton.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            settingsButton.ForeColor = Color.FromArgb(85, 85, 85);
            settingsButton.Location = new Point(46, 125);
            settingsButton.Name = "settingsButton";
            settingsButton.Size = new Size(85, 32);
            settingsButton.TabIndex = 2;
            settingsButton.Text = "S&ettings";
            settingsButton.UseVisualStyleBackColor = false;
            settingsButton.Visible = false;
            settingsButton.Click += settingsButton_Click;
            // 
            // retryButton
            // 
            retryButton.BackColor = Color.FromArgb(221, 221, 221);
            retryButton.FlatStyle = FlatStyle.Flat;
            retryButton.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            retryButton.ForeColor = Color.FromArgb(85, 85, 85);
            retryButton.Location = new Point(264, 125);
            retryButton.Name = "retryButton";
            retryButton.Size = new Size(85, 32);
            retryButton.TabIndex = 1;
            retryButton.Text = "&Retry";
            retryButton.UseVisualStyleBackColor = false;
            retryButton.Click += retryButton_Click;
            // 
            // messageTextBox
            // 
            messageTextBox.BackColor = Color.FromArgb(90, 90, 90);
            messageTextBox.BorderStyle = BorderStyle.None;
            messageTextBox.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            messageTextBox.ForeColor = Color.WhiteSmoke;
            messageTextBox.Location = new Point(16, 24);
            messageTextBox.Multiline = true;
            messageTextBox.Name = "messageTextBox";
            messageTextBox.ReadOnly = true;
            messageTextBox.Size = new Size(460, 90);
            messageTextBox.TabIndex = 0;
            messageTextBox.Text = "Test message string.";
            messageTextBox.TextAlign = HorizontalAlignment.Center;
            // 
            // messageCancelButton
            // 
            messageCancelButton.BackColor = Color.FromArgb(221, 221, 221);
            messageCancelButton.DialogResult = DialogResult.Cancel;
            messageCancelButton.FlatStyle = FlatStyle.Flat;
            messageCancelButton.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            messageCancelButton.ForeColor = Color.FromArgb(85, 85, 85);
            messageCancelButton.Location = new Point(361, 125);
            messageCancelButton.Name = "messageCancelButton";
            messageCancelButton.Size = new Size(85, 32);
            messageCancelButton.TabIndex = 3;
            messageCancelButton.Text = "&Cancel";
            messageCancelButton.UseVisualStyleBackColor = false;
            messageCancelButton.Click += messageCancelButton_Click;
            // 
            // RemotingConnectionDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(90, 90, 90);
            ClientSize = new Size(492, 237);
            Controls.Add(panelManager);
            Controls.Add(bannerPanel);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            Icon = (Icon)resources.GetObject("$this.Icon");
            KeyPreview = true;
            Name = "RemotingConnectionDialog";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "telveNia Manager Connection";
            FormClosing += RemotingConnectionDialog_FormClosing;
            Load += RemotingConnectionDialog_Load;
            KeyDown += RemotingConnectionDialog_KeyDown;
            bannerPanel.ResumeLayout(false);
            bannerPanel.PerformLayout();
            ((ISupportInitialize)logoPictureBox).EndInit();
            panelManager.ResumeLayout(false);
            loginPanel.ResumeLayout(false);
            loginPanel.PerformLayout();
            progressPanel.ResumeLayout(false);
            progressPanel.PerformLayout();
            messagePanel.ResumeLayout(false);
            messagePanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
