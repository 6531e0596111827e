/*
 * Enables every firewall rule whose name contains "Brimelio", then restarts the TzLogMonitor
 * service if it is already running, showing a message box on failure. Each return path hands back
 * the input flag unchanged.
 */
using NetFwTypeLib;
using Brimelio.Manager.Toolkit;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Management;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace WelneLor
{
    public partial class MainWindow : Window
    {
        private async Task<bool> applyCommonSettings(bool isApplyingSettings)
        {
            try
            {
                AdvFirewallHelper fwHelper = new AdvFirewallHelper();
                List<INetFwRule> rules = fwHelper.GetFirewallRuleByNamePartial("Brimelio");

                // Each rule is followed by a 500 ms pause, so four matching rules add two seconds
                // before the service restart.
                foreach (INetFwRule rule in rules)
                {
                    rule.Enabled = true;
                    await Task.Delay(500);
                }

                // Restart TzLogMonitor service after
                using (ServiceController controller = new ServiceController("TzLogMonitor"))
                {
                    // A service that is not running is left as it is and is not started.
                    if (controller.Status != ServiceControllerStatus.Running)
                        return isApplyingSettings;

                    // Stop the service
                    controller.Stop();
                    // WaitForStatus throws System.ServiceProcess.TimeoutException if the state is
                    // not reached within 30 seconds; the catch below handles it.
                    controller.WaitForStatus(ServiceControllerStatus.Stopped,
                                             TimeSpan.FromSeconds(30));
                    // Wait until service stops
                    await Task.Delay(5000);
                    // Start Service
                    controller.Start();
                    controller.WaitForStatus(ServiceControllerStatus.Running,
                                             TimeSpan.FromSeconds(30));
                    return isApplyingSettings;
                }

            }
            catch (System.ServiceProcess.TimeoutException)
            {
                // Reached when either the stop wait or the start wait times out.
                MessageBox.Show(
                    "Could not start TzLogmonitor service. Please restart the service manually.");
                return isApplyingSettings;
            }
            catch (InvalidOperationException)
            {
                // ServiceController throws this when, for example, the service does not exist or
                // cannot be stopped or started.
                MessageBox.Show("Could not apply common settings");
                return isApplyingSettings;
            }
        }
    }
}
