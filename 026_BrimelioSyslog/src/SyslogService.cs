using System.ServiceProcess;

namespace Brimelio.Syslog {
   /// <summary>
   /// Runs the syslog server as a service (/x): starts it on the saved log path, stops it with the
   /// service.
   /// </summary>
   public class SyslogService: ServiceBase {

      public SyslogService() {
         ServiceName = "TzSyslog";
         CanStop = true;
      }

      protected override void OnStart(string[] args) {
         if (!Syslog.Instance.Running) {
            if (string.IsNullOrWhiteSpace(Properties.Settings.Default.LogPath))
               Syslog.Instance.Start();
            else
               Syslog.Instance.Start(Properties.Settings.Default.LogPath);
         }
      }

      protected override void OnStop() {
         if (Syslog.Instance.Running)
            Syslog.Instance.Stop();
      }
   }
}
