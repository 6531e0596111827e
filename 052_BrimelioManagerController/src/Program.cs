/*
 * Picks a mode from the first argument, compared case-insensitively: -c, --cfg or /c shows only
 * the settings dialog and returns. The start and stop switches in their short, long and slash
 * forms run the service change synchronously, then fall through to the tray controller as a run
 * with no arguments does. A named mutex lets one tray controller run at a time; a later instance
 * exits without showing anything.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Diagnostics;

using Brimelio.Manager.Logger;

namespace Brimelio.Manager.Controller
{
  #region Program
  static class Program
  {
    [STAThreadAttribute]
    static void Main(String[] args)
    {
      if (args.Length > 0)
      {
        if (args[0].ToLower() == "-c" || args[0].ToLower() == "--cfg" || args[0].ToLower() == "/c")
        {
          Application.EnableVisualStyles();
          Application.SetCompatibleTextRenderingDefault(false);
          Application.Run(new SettingDialog());
          return;
        }
        else if (args[0].ToLower() == "-s" || args[0].ToLower() == "--start" || args[0].ToLower() == "/s")
          ServiceExec(1);
        else if (args[0].ToLower() == "-t" || args[0].ToLower() == "--stop" || args[0].ToLower() == "/t")
          ServiceExec(0);
      }

      Mutex mtxApp = new Mutex(true, "{8F6F0AC4-B9A1-45fd-A8CF-72F04E6BDE30}");

      if (mtxApp.WaitOne(TimeSpan.Zero, true))
      {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new AboutDialog());
        mtxApp.ReleaseMutex();
      }
    }

    /// <summary>
    /// iStart 1 starts and 0 stops; any other value does nothing. Each branch first waits out an
    /// opposite pending transition so the check that follows sees a settled status.
    /// </summary>
    private static void ServiceExec(int iStart)
    {
      ServiceController sctrlMgr = new ServiceController();
      Process[] procs;

      sctrlMgr.ServiceName = "telveNiaMgr";

      if (iStart == 1)
      {
        // Need to wait for the service to stop
        if (sctrlMgr.Status == ServiceControllerStatus.StopPending)
          sctrlMgr.WaitForStatus(ServiceControllerStatus.Stopped);

        if (sctrlMgr.Status == ServiceControllerStatus.Stopped)
          try
          {
            sctrlMgr.Start();
            sctrlMgr.WaitForStatus(ServiceControllerStatus.Running);
          }
          catch (Exception ex) { ServerLog.LogException(ex); }
      }
      else if (iStart == 0)
      {
        // Need to wait for the service to start
        if (sctrlMgr.Status == ServiceControllerStatus.StartPending)
          sctrlMgr.WaitForStatus(ServiceControllerStatus.Running);

        if (sctrlMgr.Status == ServiceControllerStatus.Running && sctrlMgr.CanStop)
          try
          {
            // The process list is taken before Stop so the wait below can cover the executable,
            // which may still run after the service reports Stopped.
            procs = Process.GetProcessesByName("MgrService");
            sctrlMgr.Stop();
            sctrlMgr.WaitForStatus(ServiceControllerStatus.Stopped);
            if (procs.Length > 0 && !procs[0].HasExited)
              procs[0].WaitForExit();
          }
          catch (Exception ex) { ServerLog.LogException(ex); }
      }
    }
  }
  #endregion
}
