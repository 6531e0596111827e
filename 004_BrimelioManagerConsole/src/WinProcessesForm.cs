using System;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console
{
    /// <summary>The processes running on a Windows client; Kill ends the selected ones, Refresh reloads.</summary>
    public class WinProcessesForm : Form
    {
        private readonly string tcid;
        private readonly ListView processListView = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public WinProcessesForm(string id)
        {
            tcid = id;
            Text = "Processes";
            Width = 520; Height = 480;
            processListView.Columns.Add("Process", 200);
            processListView.Columns.Add("PID", 70);
            processListView.Columns.Add("Session", 70);
            processListView.Columns.Add("User", 140);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            Button killButton = new Button { Text = "Kill" }, refreshButton = new Button { Text = "Refresh" };
            killButton.Click += (s, e) => KillSelected();
            refreshButton.Click += (s, e) => LoadProcesses();
            buttons.Controls.AddRange(new Control[] { refreshButton, killButton });
            Controls.Add(processListView);
            Controls.Add(buttons);
            LoadProcesses();
        }

        private void LoadProcesses()
        {
            processListView.Items.Clear();
            foreach (WtsProcessInfo p in RemotingClient.Instance.Win_EnumProcesses(tcid) ?? new WtsProcessInfo[0])
                processListView.Items.Add(new ListViewItem(new[] { p.ProcessName, p.ProcessId.ToString(), p.SessionId.ToString(), p.OwnerName }) { Tag = p });
        }

        private void KillSelected()
        {
            foreach (WtsProcessInfo p in processListView.SelectedItems.Cast<ListViewItem>().Select(i => (WtsProcessInfo)i.Tag))
                if (!RemotingClient.Instance.Win_KillProcess(tcid, p.ProcessId))
                    MessageBox.Show(this, "Unable to end process " + p.ProcessName + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            LoadProcesses();
        }
    }
}
