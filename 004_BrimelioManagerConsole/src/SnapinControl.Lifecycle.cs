/*
 * Builds and runs the console's main view, connects it to the remote management server, and
 * funnels every refresh request into one background refresh loop. Either Initialize overload does
 * the startup. The one taking a FormView serves the console host. The one taking a Form shows a
 * connection dialog first. RestartConsole re-runs whichever overload fits. Remoting failures (lost
 * connection, timeout, access denied) arrive on any thread and are marshalled to the UI thread,
 * where refresh and discovery work stop before the user decides whether to reconnect. Refresh
 * requests either go straight to the pipeline semaphore or are debounced first. A pending flag
 * means bursts of requests trigger a single release.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Linq;

using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.ServiceModel;
using Brimelio.Controls;
using Brimelio.Manager;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;

using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console.Remoting;
using Brimelio.Manager.Console.Properties;

namespace Brimelio.Manager.Console
{
  public partial class SnapinControl : UserControl, IFormViewControl
  {
    /// <summary>
    /// Starts with a count of zero, so the refresh loop started in InitControl waits here until
    /// TrySignalRefreshPipeline or RequestRefresh releases it.
    /// </summary>
    private readonly SemaphoreSlim _refreshSignal = new SemaphoreSlim(0, int.MaxValue);
    private readonly object _refreshDebounceLock = new object();
    /// <summary>
    /// Created signalled, so anything waiting on it proceeds at once until some operation resets
    /// it.
    /// </summary>
    private ManualResetEvent tcViewOpDoneEvent = new ManualResetEvent(true);

    /// <summary>
    /// With an initial and maximum count of 1 this semaphore works as an async-friendly lock: a
    /// second waiter blocks until the first releases.
    /// </summary>
    private readonly SemaphoreSlim _jobsUiGate = new SemaphoreSlim(1, 1);        // ensures only one jobs "UI pass" at a time
    /// <summary>
    /// A Mutex is owned by the thread that acquired it and must be released on that same thread.
    /// </summary>
    private readonly Mutex jobsListMutex = new Mutex();
    // Correlate jobs to avoid duplicates (key = job.JobId)
    private readonly ConcurrentDictionary<int, ThinClientOperation> _pendingOps
      = new ConcurrentDictionary<int, ThinClientOperation>();
    // Tiny settle window to soak flicker (UI-thread friendly)
    private readonly TimeSpan _minUiGap = TimeSpan.FromMilliseconds(75);
    /// <summary>
    /// Starts at DateTime.MinValue, so the time elapsed since it is effectively unbounded until a
    /// first flush time is stored.
    /// </summary>
    private DateTime _lastUiFlushUtc = DateTime.MinValue;

    /// <summary>
    /// Both mutexes are created unowned (false), so the first thread to wait on each acquires it
    /// immediately.
    /// </summary>
    private readonly Mutex cfgViewMutex = new Mutex(false);
    private readonly Mutex rcvViewMutex = new Mutex(false);
    private List<RecoveryClient> rcvClientList = new List<RecoveryClient>();
    private List<ThinClient> dropList = new List<ThinClient>();
    private string searchString = string.Empty;

    #region Member Variables

    private bool showConfigView = true;
    private Dictionary<int, List<ConfigGroup>> configGroupMap = new Dictionary<int, List<ConfigGroup>>();
    private string pxeToolsPath = string.Empty;
    /// <summary>
    /// Dispose only cleans up when this container is non-null. The two view refresh timers created
    /// in InitControl are added to it, so disposing it also disposes them.
    /// </summary>
    private IContainer components = new Container();
    #endregion

    public SnapinControl()
    {
      // Designer controls must exist before InitControl, which configures them and hooks their
      // events.
      InitializeComponent();
      InitControl();
    }
    private void InitControl()
    {
      // Override TabControl.TabPages drawing with padding for each tab
      new TabPadding(mainTabControl);
      // Index 0 is selected before SetToolStrips runs below, so toolstrip visibility starts out
      // matching the first tab.
      mainTabControl.SelectedIndex = 0;

      // Align toolstrips.. Configuration view is an exception
      mainToolStrip.Location = new Point(3, 0);
      mainToolStrip.GripStyle = ToolStripGripStyle.Hidden;
      // Each of the four toolstrips gets a fixed X offset (3, 200, 500, 800), a hidden grip and
      // its own renderer instance.
      mainToolStrip.Renderer = new TzToolStripRenderer();

      tcToolStrip.Location = new Point(200, 0);
      tcToolStrip.GripStyle = ToolStripGripStyle.Hidden;
      tcToolStrip.Renderer = new TzToolStripRenderer();

      cfgToolStrip.Location = new Point(500, 0);
      cfgToolStrip.GripStyle = ToolStripGripStyle.Hidden;
      cfgToolStrip.Renderer = new TzToolStripRenderer();

      rcvToolStrip.Location = new Point(800, 0);
      rcvToolStrip.GripStyle = ToolStripGripStyle.Hidden;
      rcvToolStrip.Renderer = new TzToolStripRenderer();

      // When no history is saved the keyword combo starts empty. Otherwise entries for which
      // IsEmpty returns true are removed before the rest are added in stored order.
      if (Properties.Settings.Default.SearchHistory != null)
      {
        List<string> searchHist = Properties.Settings.Default.SearchHistory.ToList<string>();

        searchHist.RemoveAll((i) => { return i.IsEmpty(); });
        tcKeywordToolStripComboBox.Items.AddRange(searchHist.ToArray());
      }

      SetToolStrips();

      tcTreeView.KeyUp += tcTreeView_KeyUp;
      tcTreeView.MouseUp += tcTreeView_MouseUp;
      tcTreeView.AfterSelect += tcTreeView_AfterSelect;
      tcTreeView.AfterCollapse += tcTreeView_AfterCollapse;

      // A failure while hooking drag-and-drop is logged, and control setup continues without it.
      try
      {
        tcTreeView.DragEnter += new DragEventHandler(tcTreeView_DragEnter);
        tcTreeView.DragOver += new DragEventHandler(tcTreeView_DragOver);
        tcTreeView.DragDrop += new DragEventHandler(tcTreeView_DragDrop);
      }
      catch (Exception ex)
      {
        ConsoleLog.LogException(ex, true);
      }

      // Passing components registers the timer with the container, so Dispose releases it. Its
      // interval is set later in Initialize from ConsoleSettings.
      tcViewRefreshTimer = new System.Windows.Forms.Timer(components);
      tcViewRefreshTimer.Tick += tcViewRefreshTimer_Tick;

      this.rcvViewRefreshTimer = new System.Windows.Forms.Timer(components);
      this.rcvViewRefreshTimer.Tick += new EventHandler(rcvViewRefreshTimer_Tick);
      // This view's timer uses a fixed 1000 ms interval and does not depend on settings.
      this.rcvViewRefreshTimer.Interval = 1000;

      // The saved value is restored before the SelectedIndexChanged handler is attached, so
      // restoring it does not run the handler.
      jobsToolStripComboBox.SelectedItem = Properties.Settings.Default.JobsShown;
      jobsToolStripComboBox.SelectedIndexChanged += jobsToolStripComboBox_SelectedIndexChanged;

      // Create the debounce timer once
      _refreshDebounceTimer = new System.Threading.Timer(_ => DebouncedRefreshFire(), null, Timeout.Infinite, Timeout.Infinite);

      // The threading timer created just before stays dormant (Infinite due time and period) until
      // RequestAutoRefresh arms it, and its callback runs on a pool thread. This Windows Forms
      // timer ticks on the UI thread instead and stops itself on each tick, so one Start yields
      // exactly one RequestRefresh.
      _tcDebounceTimer = new System.Windows.Forms.Timer();
      _tcDebounceTimer.Interval = TC_REFRESH_DEBOUNCE_MS;
      _tcDebounceTimer.Tick += (s, e) =>
      {
        _tcDebounceTimer.Stop();
        // This will RELEASE the refresh pipeline exactly once per debounce window
        RequestRefresh();
      };

      // The refresh loop runs on the thread pool for the control's lifetime and observes this
      // token for cancellation.
      _refreshPipelineCts = new CancellationTokenSource();
      _refreshPipelineTask = Task.Run(() => RefreshPipelineLoop(_refreshPipelineCts.Token));
    }

    /// <summary>
    /// Cleanup runs only for explicit disposal. Each step that can throw is wrapped or made
    /// null-safe, so a failure in one does not skip stopping the remoting client, cancelling tasks
    /// or disposing the timers.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
          try
          {
              _refreshDebounceTimer?.Dispose();
          }
          catch (Exception) { }
          
          try
          {
              rem?.Stop();
          }
          catch (Exception) { }

          CancelManualDiscovery();
        CancelSelectiveRefresh();
        CancelManualRefresh();
        CancelRefreshTask();
        
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    /// <summary>
    /// A null view keeps the current FormView. RestartConsole passes the existing FormView back in,
    /// so reinitialising keeps the same host view.
    /// </summary>
    public virtual void Initialize(FormView view)
    {
      if (view != null)
      {
        FormView = view as SnapinFormView;
        MmcMessageBox.Console = Console;
      }
      new WaitCursor();
      // The loading dialog is closed either in the failure branch (before the message box) or in
      // the finally block. Nulling the reference after Complete stops it from being completed
      // twice.
      ProgressDialogBox loadingForm = ProgressDialogBox.Show(null, "Console loading...", null, true, ProgressDialogBox.CancelType.None);
      loadingForm.TopMost = true;

      try
      {
        tcViewRefreshTimer.Interval = ConsoleSettings.Instance.RefreshInterval;

        Dock = DockStyle.Fill;
        // The control stays hidden while views are rebuilt and is shown again in finally, whether
        // or not the connection succeeded.
        Visible = false;
        currentGroupId = Properties.Settings.Default.SelectedTcGroup;

        // Ensure refreshes and discovery are stopped..
        DisableAutoRefreshTask();

        if (IsManuallyRefreshing())
          CancelManualRefresh();

        if (IsManuallyDiscovering())
          CancelManualDiscovery();

        pxeToolsPath = Path.Combine(CurrentPath, PXE_TOOLS_EXE);

        bPxeToolsExist = File.Exists(pxeToolsPath);

        // The callback object is created once and reused across restarts. The server calls through
        // it to request a client view refresh (DoRefresh), a jobs reload or a jobs update.
        if (consoleCallback == null)
        {
          consoleCallback = new RemoteConsole
          {
            RefreshClientsViewMethod = new GenericDelegate(DoRefresh),
            RefreshJobsMethod = new GenericDelegate(PopulateJobsListView),
            UpdateJobsMethod = new UpdateJobsDelegate(UpdateJobsLV)
          };
        }

        rem = RemotingClient.CreateInstance(consoleCallback,
                                            null,
                                            0,
                                            null,
                                            null,
                                            true);

        // If the client was created but is not running, it is started and given 250 ms before
        // Running is checked again below.
        if (rem != null && !rem.Running)
        {
          rem.Start(true);
          Thread.Sleep(250);
        }

        if (rem != null && rem.Running)
        {
          // The list views are set up before data is loaded into them. The tree is filled by
          // UpdateThinClientView before FindNode is called on it.
          InitTcObjectListView();
          InitCfgObjectListView();
          InitOlvRcvClient();

          jobsListView.Items.Clear();

          UpdateThinClientView(true);

          // Initialize the TC view tree with our group map
          tcTreeView.FindNode(0).Expand();

          TreeNode? node;
          // The saved group id may no longer exist on the server. In that case selection falls
          // back to group 0, and currentGroupId is reset to 0 as well.
          if ((node = tcTreeView.FindNode(currentGroupId)) != null)
          {
            SelectTcGroup(node);
            node.Expand();
          }
          else
          {
            SelectTcGroup(currentGroupId = 0).Expand();
          }

          // The assignment stores the setting in showConfigView and tests it in the same step.
          // When enabled, the configuration tab is inserted at index 1 if it is missing. When
          // disabled, it is removed if present.
          if (showConfigView = ConsoleSettings.Instance.ShowConfigView)
          {
            if (!mainTabControl.TabPages.Contains(cfgTabPage))
              mainTabControl.TabPages.Insert(1, cfgTabPage);

            UpdateCfgView(true);

            lvConfigGroupId = rem.ConfigGroup_GetRootId(ConfigGroupType.Hierarchical);

            ExpandCfgGroupNode(lvConfigGroupId);
            SelectCfgGroupNode(lvConfigGroupId);
          }
          else if (mainTabControl.TabPages.Contains(cfgTabPage))
          {
            mainTabControl.TabPages.Remove(cfgTabPage);
          }

          UpdateRcvLV(true);

          // Auto refresh is re-enabled only after every view has been populated, so the first
          // automatic pass runs against initialised lists.
          EnableAutoRefreshTask();

          PopulateJobsListView();

          // The lost-connection callback is static on RemotingClient. It is hooked only on a
          // successful connection, and registration with the server happens last, after the UI is
          // ready to receive callbacks.
          RemotingClient.LostConnectionCallback = new LostConnDelegate(LostConnection);
          
          rem.Console_Register(null);
        }
        else
        {
          if (loadingForm != null)
          {
            loadingForm.Complete();
            loadingForm = null;
          }

          // On "Yes" the settings dialog opens, and OK there restarts the console while any other
          // result closes the main window. "Cancel" closes the main window. "No" leaves the
          // console open with no connection.
          DialogResult dr = MmcMessageBox.Show(string.Format("Unable to contact the telveNia Manager server at '{0}:{1}'.\r\n\r\n", ConsoleSettings.Instance.Host, ConsoleSettings.Instance.Port) +
                                               "Please verify that the telveNia Manager service is running and\r\nthe correct host address has been specified in the console settings.\r\n\r\n" +
                                               "Do you wish to launch the settings dialog now?",
                                               "telveNia Manager Server Connection Failure",
                                               MessageBoxButtons.YesNoCancel,
                                               MessageBoxIcon.Error,
                                               MessageBoxDefaultButton.Button1);

          if (dr == DialogResult.Yes)
          {
            SettingsForm sf = new SettingsForm(true)
            {
              TopMost = true,
            };
            using (sf)
            {
              if (ShowDialog(sf) == DialogResult.OK)
                RestartConsole();
              else
                Process.GetCurrentProcess().CloseMainWindow();
            }
          }
          else if (dr == DialogResult.Cancel)
          {
            Process.GetCurrentProcess().CloseMainWindow();
          }
        }
      }
      catch (System.ApplicationException ex)
      {
        // A failure to register remoting services is fatal on this path: the user is told and the
        // main window is closed.
        MmcMessageBox.Show("Unable to register Console remoting services. (" + ex.Message + ")\r\n\r\nThe console will close now.",
                           "telveNia Manager Console Host Error",
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Error,
                           MessageBoxDefaultButton.Button1);

        Process.GetCurrentProcess().CloseMainWindow();
      }
      finally
      {
        if (loadingForm != null)
        {
          loadingForm.Complete();
          loadingForm = null;
        }

        Visible = true;
        Focus();
      }
    }

    /// <summary>
    /// Standalone entry point: a connection dialog supplies the remoting client instead of
    /// RemotingClient.CreateInstance. The method returns true on success and on most failure paths.
    /// </summary>
    public bool Initialize(Form? form, bool showLogin = false)
    {
      if (form != null)
        MmcMessageBox.Owner = form;

      if (consoleCallback == null)
      {
        consoleCallback = new RemoteConsole
        {
          RefreshClientsViewMethod = new GenericDelegate(DoRefresh),
          RefreshJobsMethod = new GenericDelegate(PopulateJobsListView),
          UpdateJobsMethod = new UpdateJobsDelegate(UpdateJobsLV)
        };
      }

      // The dialog is created once and reused. RestartConsole replaces it with a fresh instance so
      // that the next call shows a new dialog.
      if (connectionDialog == null)
        connectionDialog = new RemotingConnectionDialog(consoleCallback, false);

      connectionDialog.LoginWithCredentials = showLogin;

      if (connectionDialog.ShowDialog(form) != DialogResult.OK)
      {
        // Close the application if the connection dialog was not confirmed
        Application.Exit();
      }

      ProgressDialogBox loadingForm = ProgressDialogBox.Show(null, "Console loading...", null, true, ProgressDialogBox.CancelType.None);
      loadingForm.TopMost = true;

      try
      {
        tcViewRefreshTimer.Interval = ConsoleSettings.Instance.RefreshInterval;

        currentGroupId = Properties.Settings.Default.SelectedTcGroup;

        // Ensure refreshes and discovery are stopped..
        DisableAutoRefreshTask();

        if (IsManuallyRefreshing())
          CancelManualRefresh();

        if (IsManuallyDiscovering())
          CancelManualDiscovery();

        pxeToolsPath = Path.Combine(CurrentPath, PXE_TOOLS_EXE);

        bPxeToolsExist = File.Exists(pxeToolsPath);

        // The client comes from the dialog rather than being created here. Authorisation data is
        // fetched first because the toolbar buttons are enabled from it further down.
        if ((rem = connectionDialog.RemotingClient) != null && rem.Running)
        {
          authorizedUiElements = rem.GetAuthorizedUiElementNames(0);

          InitTcObjectListView();
          InitCfgObjectListView();
          InitOlvRcvClient();

          jobsListView.Items.Clear();

          UpdateThinClientView(true);

          // Initialize the TC view tree with our group map
          tcTreeView.FindNode(0).Expand();

          TreeNode? node;
          if ((node = tcTreeView.FindNode(currentGroupId)) != null)
          {
            SelectTcGroup(node);
            node.Expand();
          }
          else
          {
            SelectTcGroup(currentGroupId = 0).Expand();
          }

          if (showConfigView = ConsoleSettings.Instance.ShowConfigView)
          {
            if (!mainTabControl.TabPages.Contains(cfgTabPage))
              mainTabControl.TabPages.Insert(1, cfgTabPage);

            UpdateCfgView(true);

            lvConfigGroupId = rem.ConfigGroup_GetRootId(ConfigGroupType.Hierarchical);

            ExpandCfgGroupNode(lvConfigGroupId);
            SelectCfgGroupNode(lvConfigGroupId);
          }
          else if (mainTabControl.TabPages.Contains(cfgTabPage))
          {
            mainTabControl.TabPages.Remove(cfgTabPage);
          }

          UpdateRcvLV(true);

          EnableAutoRefreshTask();

          PopulateJobsListView();

          RemotingClient.LostConnectionCallback = new LostConnDelegate(LostConnection);
          // Only this path installs the exception handler, which sends timeouts, access-denied
          // errors and other failures to the matching handler.
          RemotingClient.ExceptionHandlerCallback = new ExceptionHandlerDelegate(RemotingExceptionHandler);

          rem.Console_Register(null);

          // Each button is enabled by looking up its control Name in the authorised element list,
          // so renaming a button changes whether it is authorised.
          discoveryToolStripButton.Enabled = IsAuthorizedControl(discoveryToolStripButton.Name);
          refreshToolStripButton.Enabled = IsAuthorizedControl(refreshToolStripButton.Name);
          imageStoreToolStripButton.Enabled = IsAuthorizedControl(imageStoreToolStripButton.Name);
          settingsToolStripButton.Enabled = IsAuthorizedControl(settingsToolStripButton.Name);

          UpdateTcToolStrip();

          return true;
        }
        else
        {
          // When the user cancelled the connection dialog, no failure message is shown. Otherwise
          // the user can open settings, where OK restarts the console and other results exit the
          // application.
          if (connectionDialog.DialogResult != DialogResult.Cancel)
          {
            if (loadingForm != null)
            {
              loadingForm.Complete();

              loadingForm = null;
            }

            // MessageBoxOptions.ServiceNotification is passed only on this path.
            DialogResult dr = MmcMessageBox.Show(string.Format("Unable to contact the telveNia Manager server at '{0}:{1}'.\r\n\r\n", ConsoleSettings.Instance.Host, ConsoleSettings.Instance.Port) +
                                                 "Please verify that the telveNia Manager service is running and\r\nthe correct host address has been specified in the console settings.\r\n\r\n" +
                                                 "Do you wish to launch the settings dialog now?",
                                                 "telveNia Manager Server Connection Failure",
                                                 MessageBoxButtons.YesNoCancel,
                                                 MessageBoxIcon.Error,
                                                 MessageBoxDefaultButton.Button1,
                                                 MessageBoxOptions.ServiceNotification);
            if (dr == DialogResult.Yes)
            {
              SettingsForm sf = new SettingsForm(true)
              {
                TopMost = true,
              };
              using (sf)
              {
                if (ShowDialog(sf) == DialogResult.OK)
                  return RestartConsole();
                else
                  Application.Exit();
              }
            }
            else if (dr == DialogResult.Cancel)
            {
              Application.Exit();
            }
          }
        }
      }
      catch (System.ApplicationException ex)
      {
        // On this path the error is reported but the application keeps running with reduced
        // features.
        MmcMessageBox.Show("Unable to register Console remoting services.  Some features will not function correctly.\r\n\r\n(" + ex.Message + ")",
                           "telveNia Manager Console Host Error",
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Error,
                           MessageBoxDefaultButton.Button1);
      }
      finally
      {
        if (loadingForm != null)
        {
          loadingForm.Complete();
          loadingForm = null;
        }
      }

      return true;
    }
    /// <summary>
    /// The callbacks are cleared before the client stops, so nothing reported while it shuts down
    /// reaches LostConnection or RemotingExceptionHandler and starts a second restart.
    /// </summary>
    public bool RestartConsole()
    {
      try
      {
        if (rem != null && rem.Running == true)
        {
          RemotingClient.LostConnectionCallback = null;
          RemotingClient.ExceptionHandlerCallback = null;

          rem.Stop();
        }

        if (connectionDialog != null)
        {
          connectionDialog.Close();
          
          connectionDialog = new RemotingConnectionDialog(consoleCallback, false);
        }
      }
      catch (Exception ex)
      {
        ConsoleLog.LogException(Level.Error, ex, true);
      }

      // A non-null FormView means the control is hosted in the console and uses the FormView
      // overload. Otherwise the standalone overload runs with the containing form as owner and
      // without the credential login.
      if (FormView != null)
      {
        // Reinitialize the FormView
        Initialize(FormView);
        return true;
      }

      return Initialize(FindForm(), false);
    }
    /// <summary>
    /// Remoting callbacks can arrive on any thread. The call is re-posted to the UI thread with
    /// BeginInvoke and the calling thread returns at once instead of waiting for the user's answer.
    /// </summary>
    public void LostConnection()
    {
      if (InvokeRequired)
      {
        BeginInvoke((MethodInvoker)delegate { LostConnection(); });
        return;
      }

      // Background refresh and discovery stop before the modal prompt, so they do not keep calling
      // a dead connection while the user decides.
      DisableAutoRefreshTask();

      if (IsManuallyRefreshing())
        CancelManualRefresh();

      if (IsManuallyDiscovering())
        CancelManualDiscovery();

      // The default button is No, so pressing Enter closes the main window instead of
      // reconnecting.
      if (MmcMessageBox.Show(string.Format("The telveNia Manager Console session has been disconnected from the server at '{0}:{1}''.\r\n\r\n", ConsoleSettings.Instance.Host, ConsoleSettings.Instance.Port) +
                      "Please verify that the telveNia Manager service is running properly.\r\n\r\n" +
                      "Do you wish to try reconnecting to the server now?",
                      "telveNia Manager Connection error",
                      MessageBoxButtons.YesNo,
                      MessageBoxIcon.Error,
                      MessageBoxDefaultButton.Button2) == DialogResult.No)
      {
        Process.GetCurrentProcess().CloseMainWindow();
        return;
      }

      RestartConsole();
    }

    /// <summary>
    /// Only informs the user. The connection and refresh state are left unchanged.
    /// </summary>
    public void HandleAccessDenied(System.ServiceModel.Security.SecurityAccessDeniedException ex)
    {
      if (InvokeRequired)
      {
          BeginInvoke((MethodInvoker)delegate { HandleAccessDenied(ex); });
          return;
      }

      MmcMessageBox.Show("You are not authorized to perform this action.\r\n" + ex.Message + " (" + ex.Source + ")",
                         "telveNia Manager Access Denied",
                         MessageBoxButtons.OK,
                         MessageBoxIcon.Error);
    }

    public void SessionTimedOut()
    {
      if (InvokeRequired)
      {
        BeginInvoke((MethodInvoker)delegate { SessionTimedOut(); });
        return;
      }

      DisableAutoRefreshTask();

      if (IsManuallyRefreshing())
        CancelManualRefresh();

      if (IsManuallyDiscovering())
        CancelManualDiscovery();

      // Unlike LostConnection, the default button here is Yes, so pressing Enter attempts to
      // reconnect.
      if (MmcMessageBox.Show("The telveNia Manager Console session has timed out.\r\n\r\n" +
                              "Do you wish to try reconnecting to the server now?",
                              "telveNia Manager Console Timeout",
                              MessageBoxButtons.YesNo,
                              MessageBoxIcon.Warning,
                              MessageBoxDefaultButton.Button1) == DialogResult.No)
      {
        Process.GetCurrentProcess().CloseMainWindow();

        return;
      }

      RestartConsole();
    }

    public void RemotingExceptionHandler(Exception ex)
    {
        if (InvokeRequired)
        {
            BeginInvoke((MethodInvoker)delegate
            {
                RemotingExceptionHandler(ex);
            });
            return;
        }

        // The checks run in order: a TimeoutException is treated as a session timeout and a
        // SecurityAccessDeniedException as a permissions error. Any other exception, for example a
        // CommunicationException, is treated as a lost connection.
        if (ex is System.TimeoutException)
        {
            SessionTimedOut();
            return;
        }

        if (ex is System.ServiceModel.Security.SecurityAccessDeniedException)
        {
            HandleAccessDenied(ex as System.ServiceModel.Security.SecurityAccessDeniedException);
            return;
        }

        LostConnection();
    }

    private void mainTabControl_SelectedIndexChanged(object sender, EventArgs e)
    {
      SetToolStrips();

      // The selection-changed handler of the newly shown tab is called with null arguments to
      // update that tab's state, then the wait cursor set in mainTabControl_Selected is cleared.
      if (mainTabControl.SelectedTab == tcTabPage)
        tcObjectListView_SelectionChanged(null, null);
      else if (mainTabControl.SelectedTab == cfgTabPage)
        cfgObjectListView_SelectionChanged(null, null);
      else if (mainTabControl.SelectedTab == rcvTabPage)
        rcvObjectListView_SelectionChanged(null, null);

      Cursor = Cursors.Default;
    }

    private void mainTabControl_Selected(object sender, TabControlEventArgs e)
    {
      // Selected fires before SelectedIndexChanged, so the wait cursor covers the tab switch work.
      Cursor = Cursors.WaitCursor;
    }
    private void ShowImageStoreError()
    {
      MmcMessageBox.Show("Unable to perform this action, please verify that the share \"ImageStore\" is available on your server.",
                         "Image repository",
                         MessageBoxButtons.OK,
                         MessageBoxIcon.Warning);
    }
    private void SetToolStrips()
    {
      mainToolStrip.Visible = true;
      tcToolStrip.Visible = (mainTabControl.SelectedTab == tcTabPage);
      cfgToolStrip.Visible = (mainTabControl.SelectedTab == cfgTabPage);
      rcvToolStrip.Visible = (mainTabControl.SelectedTab == rcvTabPage);
      // The client count label belongs to the first view, so it shows only while that tab is
      // selected.
      clientCountToolStripStatusLabel.Visible = (mainTabControl.SelectedTab == tcTabPage);
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // F5 starts a manual refresh, and returning true marks the key as handled. Any other key
      // returns false and goes on to normal key processing.
      if (keyData == (Keys.F5))
      {
        ManualRefresh(false);
        return true;
      }

      return false;
    }

    public DialogResult ShowDialog(Form form)
    {
      if (form != null)
      {
        // When hosted in the console, the console shows the dialog. Otherwise it is shown modally,
        // owned by the containing form. A null form returns DialogResult.None without showing
        // anything.
        if (Console != null)
          return Console.ShowDialog(form);
        else
          return form.ShowDialog(FindForm());
      }

      return DialogResult.None;
    }

    public void ShowModeless(Form form)
    {
      if (Console != null)
        Console.Show(form);
      else
        form.Show(FindForm());
    }
    public void SaveSettings()
    {
      try
      {
        // SaveState output is wrapped in an ArrayList before being stored in the settings. A null
        // grouping column is stored as an empty string.
        Properties.Settings.Default.TcOlvState = new System.Collections.ArrayList(tcObjectListView.SaveState());
        Properties.Settings.Default.RcvOlvState = new System.Collections.ArrayList(rcvObjectListView.SaveState());
        Properties.Settings.Default.TcOlvAlwaysGroupByColumn = (tcObjectListView.AlwaysGroupByColumn != null) ? tcObjectListView.AlwaysGroupByColumn.Text : string.Empty;
        
        Properties.Settings.Default.Save();
      }
      catch { }
    }
    private void ManualDiscovery()
    {
      // The discovery call runs on the thread pool. InvokeRequired is true there, so the status
      // label is toggled through BeginInvoke.
      DiscoveryTask = Task.Factory.StartNew(() =>
      {
        try
        {
          if (InvokeRequired)
          {
            BeginInvoke((MethodInvoker)delegate
            {
              discoveringToolStripStatusLabel.Visible = true;
            });
          }
          else
          {
            discoveringToolStripStatusLabel.Visible = true;
          }

          // A null client skips the call, and exceptions are swallowed. Either way, finally hides
          // the discovering label.
          rem?.ThinClient_Discovery();
        }
        catch { }
        finally
        {
          if (InvokeRequired)
          {
            BeginInvoke((MethodInvoker)delegate
            {
              discoveringToolStripStatusLabel.Visible = false;
            });
          }
          else
          {
            discoveringToolStripStatusLabel.Visible = false;
          }
        }
      });

      // ContinueWith runs however the task ends, so every discovery is followed by one coalesced
      // refresh request.
      DiscoveryTask.ContinueWith(task => RequestRefresh());
    }
    private bool IsManuallyDiscovering()
    {
      // False when discovery never started or its task has completed, faulted or been cancelled.
      return ((DiscoveryTask != null) && (!DiscoveryTask.IsCompleted));
    }
    private void CancelManualDiscovery()
    {
    }

    #region Refresh Logic

    private void SetRefreshIconVisible(bool visible = true)
    {
      if (InvokeRequired)
      {
        BeginInvoke((MethodInvoker)delegate
        {
          // Passing false clears the image and hides the icon without hiding the label itself.
          refreshingToolStripStatusLabel.Image = visible ? Properties.Resources.auto_refresh : null;
        });
      }
      else
      {
        refreshingToolStripStatusLabel.Image = visible ? Properties.Resources.auto_refresh : null;
      }
    }

    /// <summary>
    /// Entered from the server's callback. Requests are ignored unless the first tab is selected.
    /// Otherwise they go through the debounced, non-forced path.
    /// </summary>
    public void DoRefresh()
    {
      if (mainTabControl.SelectedTab != tcTabPage)
        return;
      RequestAutoRefresh(false);
    }

    #endregion Refresh Logic
    #region Coalescing / single-flight
    
    /// Request a refresh. This never runs anything
    /// immediately; it just "requests" the pipeline to run the next refresh.
    private void RequestRefresh()
    {
      // mark as pending; bails if already pending such that concurrent calls coalesce
      if (Interlocked.Exchange(ref _refreshPending, 1) == 0)
      {
        // Release happens only on the 0→1 change of the pending flag, so any number of calls
        // before the loop runs add one semaphore count in total. Exceptions from Release are
        // swallowed.
        try { _refreshSignal.Release(); } catch { }
      }
    }
    /// <summary>
    /// Request an auto refresh.
    /// If force==false, coalesce bursts of external refresh events (e.g., remoting STARTED/CHANGED)
    /// by arming a 10s debounce timer. If no more events arrive within the window, we then
    /// trigger exactly ONE refresh.
    /// Every call to here will restart the debounce window.
    /// </summary>
    private void RequestAutoRefresh(bool force = false)
    {
        // A forced call skips the debounce window entirely and signals the pipeline at once.
        if (force)
        {
            // User-driven actions (manual refresh, typed search, filters etc.) should be immediate
            TrySignalRefreshPipeline();
            return;
        }

        // restart/extend the debounce window
        var now = DateTime.UtcNow.Ticks;

        // Worked example: an event at 0 s arms the window, records firstSeen=0 and starts the
        // timer. At 3 s the elapsed 3000 ms is below 5000, so the timer is pushed out again. At 6
        // s the elapsed 6000 ms is at least 5000, so the window is disarmed, the timer is stopped
        // and the pipeline is signalled immediately. A steady stream of events therefore cannot
        // postpone a refresh indefinitely.
        lock (_refreshDebounceLock)
        {
            // Arm or re-arm
            if (!_refreshDebounceArmed)
            {
                // remember when this burst started
                _refreshFirstSeenTicks = now;
            }
            // firstSeen is set only when the window was unarmed, so later events in the same burst
            // keep the original start time. Ticks are divided by TicksPerMillisecond (10,000) to
            // get milliseconds.
            _refreshDebounceArmed = true;

            // Fire immediately if the oldest event has been waiting ≥ 5s
            if (((now - _refreshFirstSeenTicks) / TimeSpan.TicksPerMillisecond) >= 5000)
            {
                // The window is disarmed before the timer is stopped, so the next event starts a
                // new burst with a fresh start time.
                _refreshDebounceArmed = false;
                _refreshDebounceTimer?.Change(Timeout.Infinite, Timeout.Infinite);
                TrySignalRefreshPipeline();
                return;
            }

            // Otherwise push a 10s wait from now (extend the live window)
            _refreshDebounceTimer?.Change(EXTERNAL_REFRESH_DEBOUNCE_MS, Timeout.Infinite);
        }
    }

    /// <summary>
    /// Timer callback when no events arrive for EXTERNAL_REFRESH_DEBOUNCE_MS.
    /// This is also intentionally always focused on ONE refresh.
    /// </summary>
    private void DebouncedRefreshFire()
    {
        // Runs on a timer pool thread once the window passes with no new events. Clearing the
        // armed flag lets the next event start a new burst.
        _refreshDebounceArmed = false;
        TrySignalRefreshPipeline();
    }

    /// <summary>
    /// Actually mark “a refresh is needed” and release the semaphore once.
    /// This ensures only ONE pipeline cycle is triggered even if called repeatedly.
    /// </summary>
    private void TrySignalRefreshPipeline()
    {
        // Same single-release guard as RequestRefresh: a second release becomes possible only
        // after the pending flag returns to 0.
        if (Interlocked.Exchange(ref _refreshPending, 1) == 0)
        {
            try { _refreshSignal.Release(); } catch { }
        }
    }
    #endregion
  }
}
