/*
 * Defines the MMC snap-in, whose root scope node shows a form view and, when expanded, starts the
 * shared remoting client that connects the console to the server.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logger;
using Brimelio.Manager.Console;

namespace MgrConsole
{
    [SnapInSettings("{A85A5366-BD90-40c0-AD36-58A4F19DCAD2}",
        DisplayName = "Brimelio Manager Console", 
        Description = "MMC 3.0 Console SnapIn -\r\nRemote management interface for Brimelio thin client devices.")]
    public class MgrSnapin : SnapIn
    {
        public MgrSnapin()
        {
            FormViewDescription rootDescription = new FormViewDescription();
            rootDescription.DisplayName = "Brimelio Manager";
            // DefaultIndex 0 makes this single description the view MMC opens when the root node
            // is selected.
            rootDescription.ViewType = typeof(SnapinFormView);
            rootDescription.ControlType = typeof(SnapinControl);

            // Create the root node
            this.RootNode = new MgrConsoleNode();
            this.RootNode.ImageIndex = 0;
            this.RootNode.DisplayName = rootDescription.DisplayName;

            // Add this root node's view descriptions.
            this.RootNode.ViewDescriptions.Add(rootDescription);
            this.RootNode.ViewDescriptions.DefaultIndex = 0;
        }
    }

    public class MgrConsoleNode : ScopeNode
    {
        public MgrConsoleNode()
        {
            // Left empty here; MgrSnapin assigns the real name right after construction.
            DisplayName = string.Empty;
        }

        protected override void OnExpand(AsyncStatus status)
        {
            RemotingClient client = null;
            try
            {
                client = RemotingClient.Instance;
                // Start is skipped when the client is already running, so status.Complete is
                // called only on an expansion that starts it.
                if (!client.Running)
                {
                    client.Start();

                    // Ten steps of 25 ms wait about a quarter second before Running is checked
                    // again.
                    for (int i = 0; i < 10; i++)
                    {
                        status.ReportProgress(i, 10, "Connecting to server...");
                        System.Threading.Thread.Sleep(25);
                    }

                    if (client.Running)
                    {
                        status.Complete("Connected to server.", true);
                    }
                    else
                    {
                        status.Complete("Failed to connect to server.", true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from Start or the status calls are logged here instead of propagating
                // to MMC.
                ConsoleLog.LogException(ex, true);
            }
        }
    }
}
