/*
 * Toolbar handlers for the thin-client list that clear the keyword search and rebuild the tree, or
 * select all or invert the list's selected items.
 */
using Microsoft.ManagementConsole;
using System;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console
{
    public partial class SnapinControl : UserControl, IFormViewControl
    {
        private void tcSearchClearToolStripButton_Click(object sender, System.EventArgs e)
        {
            // The chained assignment empties the keyword box and the stored search string
            // together.
            this.tcKeywordToolStripComboBox.Text = this.searchString = string.Empty;
            this.tcTreeView.GetNodeObject<ThinClientGroup>(-1).ThinClientList.Clear();
            this.PopulateTcTreeView(false);
            // A populate is requested only when the current group is -1, whose list was just
            // cleared.
            if (this.currentGroupId == -1) this.RequestTcPopulate(true);
        }

        public void tcSelectAllToolStripButton_Click(object sender, EventArgs e)
        {
            this.tcObjectListView.SelectAll();
        }

        private void tcInvertSelectionToolStripButton_Click(object sender, EventArgs e)
        {
            // Flips each item's selection in turn.
            for (var i = 0; i < this.tcObjectListView.Items.Count; i++)
                this.tcObjectListView.Items[i].Selected = !this.tcObjectListView.Items[i].Selected;
        }
    }
}
