using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Console
{
    /// <summary>
    /// Thin client report: one row per client of a group (GroupID) or of a list of ids
    /// (ClientIdList), one column per ThinClient property marked ReportField. Save writes CSV.
    /// </summary>
    public class ReportForm : Form
    {
        private readonly ListView reportListView = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly List<PropertyDescriptor> fields = TypeDescriptor.GetProperties(typeof(ThinClient)).Cast<PropertyDescriptor>()
            .Where(pd => pd.Attributes[typeof(ReportFieldAttribute)] != null).ToList();

        public ReportForm()
        {
            Text = "Thin Client Report";
            Width = 900; Height = 500;
            StartPosition = FormStartPosition.CenterParent;
            Button saveButton = new Button { Text = "Save As...", Dock = DockStyle.Bottom };
            saveButton.Click += (s, e) => Save();
            Controls.Add(reportListView);
            Controls.Add(saveButton);
            foreach (PropertyDescriptor pd in fields)
                reportListView.Columns.Add(((ReportFieldAttribute)pd.Attributes[typeof(ReportFieldAttribute)]).DisplayName, 120);
        }

        public ReportForm(int groupId) : this() { GroupID = groupId; }

        public ReportForm(List<string> clientIds) : this() { ClientIdList = clientIds; }

        public int GroupID { get; set; } = -1;

        public List<string> ClientIdList { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            RemotingClient rem = RemotingClient.Instance;
            IEnumerable<ThinClient> clients = ClientIdList != null
                ? ClientIdList.Select(id => rem.ThinClient_Get(id))
                : rem.ThinClientGroup_Get(GroupID)?.ThinClientList ?? new List<ThinClient>();
            foreach (ThinClient tc in clients.Where(tc => tc != null))
                reportListView.Items.Add(new ListViewItem(fields.Select(pd => Convert.ToString(pd.GetValue(tc))).ToArray()));
        }

        private void Save()
        {
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "CSV files (*.csv)|*.csv", FileName = "report.csv" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                IEnumerable<string> lines = new[] { reportListView.Columns.Cast<ColumnHeader>().Select(c => c.Text) }
                    .Concat(reportListView.Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)))
                    .Select(row => string.Join(",", row.Select(v => "\"" + v.Replace("\"", "\"\"") + "\"")));
                File.WriteAllLines(dialog.FileName, lines);
            }
        }
    }
}
