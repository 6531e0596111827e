/*
 * Runs as a hidden tray icon that polls a Windows service once a second and lets the user start or
 * stop it and open settings, help and other tools. tWatch_Tick refreshes _sctrlMgr and redraws the
 * icon and the start/stop menu item only when the status changes, and miExec_Click acts on the
 * last status read. _oldStatus and _init decide whether a tick repaints, and a process-name check
 * keeps the Stopped state from showing while the service executable still runs.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Diagnostics;
using System.Drawing;

using Microsoft.Win32;

using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logger;
using Brimelio.Manager.Toolkit.Service;

using Brimelio.Manager.Controller.Properties;

namespace Brimelio.Manager.Controller
{
  public partial class AboutDialog : Form
  {
    #region Variables
    #region Constants
    /// <summary>
    /// SERVICE_NAME names the service for the controller; SERVICE_PROC_NAME is the process name
    /// used to tell whether the service executable is still running after the service reports
    /// Stopped.
    /// </summary>
    private const String SERVICE_NAME = "telveNiaMgr";
    private const String SERVICE_PROC_NAME = "MgrService";
    #endregion

    /// <summary>
    /// Status seen on the previous tick; null before the first tick, so the first comparison
    /// differs.
    /// </summary>
    private ServiceControllerStatus? _oldStatus;
    private ServiceControllerEx _sctrlMgr;

    private bool _init = true;
    #endregion
    public AboutDialog()
    {
      WindowState = FormWindowState.Minimized;
      _sctrlMgr = new ServiceControllerEx(SERVICE_NAME);

      InitializeComponent();

      // Hack hide miStopExit as it only serves as dirty fix
      miStopExit.Visible = false;
    }

    #region Event processing
    private void tWatch_Tick(Object sender, EventArgs e)
    {
      Process[] procs = Process.GetProcessesByName(SERVICE_PROC_NAME);

      try
      {
        _sctrlMgr.Refresh();

        // _init forces a repaint on the first tick, and again on the tick after the service
        // reports Stopped while a process named SERVICE_PROC_NAME still exists. In that case the
        // icon is left as it was, so Running, StopPending, then Stopped with a lingering process
        // turns gray with a Start item only once the process list is empty.
        if (_sctrlMgr.Status != _oldStatus || _init)
        {
          _init = false;

          if (_sctrlMgr.Status == ServiceControllerStatus.Running)
          {
            niMgr.Icon = Resources._10_black;
            miExec.Text = "Stop";
            miExec.Enabled = true;
          }
          else if (_sctrlMgr.Status == ServiceControllerStatus.StartPending)
          {
            niMgr.Icon = Resources._10_interim;
            miExec.Text = "Starting ...";
            miExec.Enabled = false;
          }
          else if (_sctrlMgr.Status == ServiceControllerStatus.StopPending)
          {
            niMgr.Icon = Resources._10_interim;
            miExec.Text = "Stopping ...";
            miExec.Enabled = false;
          }
          else if (_sctrlMgr.Status == ServiceControllerStatus.Stopped)
          {
            // Additional stopper if process still running
            if (procs.Length < 1)
            {
              niMgr.Icon = Resources._10_gray;
              miExec.Text = "Start";
              miExec.Enabled = true;
            }
            else
              _init = true;
          }
          else
          {
            // Other states, such as Paused, get the interim icon but keep the previous menu text
            // and enabled state.
            niMgr.Icon = Resources._10_interim;
          }
        }
        _oldStatus = _sctrlMgr.Status;
      }
      catch (Exception ex)
      {
        ServerLog.LogException(ex);
      }
    }

    private void miSettings_Click(Object sender, EventArgs e)
    {
      SettingDialog sd = new SettingDialog();
      sd.ShowDialog();
    }

    private void miHelp_Click(Object sender, EventArgs e)
    {
      Proc.StartLocalProcess("MgrHelp.exe", "", false);
    }

    /// <summary>
    /// Stops only when the last refreshed status is Running; any other status tries Start. Failures
    /// are logged, not shown, and the tray updates on a later tick.
    /// </summary>
    private void miExec_Click(Object sender, EventArgs e)
    {
      if (_sctrlMgr.Status == ServiceControllerStatus.Running)
      {
        if (_sctrlMgr.CanStop)
        {
          try { _sctrlMgr.Stop(); }
          catch (Exception ex) { ServerLog.LogException(ex); }
        }
      }
      else
      {
        try { _sctrlMgr.Start(); }
        catch (Exception ex) { ServerLog.LogException(ex); }
      }
    }

    private void miExit_Click(Object sender, EventArgs e)
    {
      Application.Exit();
    }

    private void bOK_Click(Object sender, EventArgs e)
    {
      this.Hide();
    }

    private void niMgr_MouseDoubleClick(Object sender, MouseEventArgs ev)
    {
      RegistryKey regm = null;

      try
      {
        // Reads the install folder from HKLM; a missing key leaves regm null, so GetValue throws
        // and the exception is logged, and an empty Path starts nothing.
        regm = Registry.LocalMachine.OpenSubKey("SOFTWARE\\telveNia\\telveNia Manager");
        String strPath = (String) regm.GetValue("Path", "");

        if (!String.IsNullOrEmpty(strPath))
          Proc.StartProcess("mmc.exe", "\"" + strPath + "\\MgrConsole.msc\"", false, false);
      }
      catch (Exception ex) { ServerLog.LogException(ex); }
      finally
      {
        if (regm != null)
          regm.Close();
      }
    }

    private void miShare_Click(Object sender, EventArgs e)
    {
      Proc.StartLocalProcess("MgrShare.exe", "", false);
    }

    private void miAbout_Click(Object sender, EventArgs e)
    {
      MgrAboutDlg dlg = new MgrAboutDlg();
      dlg.Show();
    }
    #endregion

    // Stops the service, waits until its process has exited, then quits
    private void miStopExit_Click(Object sender, EventArgs e)
    {
      Process[] procs = Process.GetProcessesByName(SERVICE_PROC_NAME);

      if (_sctrlMgr.Status == ServiceControllerStatus.Running)
      {
        if (_sctrlMgr.CanStop)
        {
          try { _sctrlMgr.Stop(); }
          catch (Exception ex) { ServerLog.LogException(ex); }
        }

        niMgr.Icon = Resources._10_interim;
        _sctrlMgr.WaitForStatus(ServiceControllerStatus.Stopped);

        // Blocks the UI thread until no process named SERVICE_PROC_NAME is left, waiting on one at
        // a time and querying again after each exits.
        while (true)
        {
          procs = Process.GetProcessesByName(SERVICE_PROC_NAME);
          if (procs.Length > 0)
            procs[0].WaitForExit();
          else
            break;
        }
      }

      Application.Exit();
    }
    #region Dispose
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
    }
    #endregion
  }
}
