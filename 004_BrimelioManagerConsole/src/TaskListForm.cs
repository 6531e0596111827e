/*
 * Shows the scheduled tasks fetched from the remoting client, optionally narrowed to a set of
 * client IDs, and lets the user edit, delete, copy or refresh them. PopulateList is the one reload
 * path: Load, refresh, show-all and each successful edit or delete call it, so filter changes take
 * effect only on the next call. Column text comes from aspect getters set up in Load before the
 * first PopulateList. Edit and delete handlers check their button's Enabled state, which Load sets
 * from the permission list, so menu, keyboard and double-click routes follow the same permission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Console.TaskWizard;
using Brimelio.Manager.Remoting.AccessControl;

namespace Brimelio.Manager.Console
{
    public partial class TaskListForm : Form
    {
        /// <summary>
        /// Set once in the constructor; used to fetch, update and delete tasks and to check
        /// privileges.
        /// </summary>
        private readonly RemotingClient rem;
        /// <summary>
        /// Client IDs the list is narrowed to; when empty, every fetched task is shown and the
        /// show-all button is hidden.
        /// </summary>
        private List<string> filter = new List<string>();
        /// <summary>
        /// Names of controls the user may use; null means no restriction.
        /// </summary>
        private List<string> authorizedUiElements;

        /// <summary>
        /// With a list present, a control is allowed only when its non-empty name is in the list.
        /// Example: a list of just "editTaskButton" enables Edit but disables Delete, and the
        /// context menu's edit item stays disabled because it is checked under its own name.
        /// </summary>
        private bool IsAuthorizedControl(string controlName)
        {
            if (authorizedUiElements == null)
            {
                // Not logged in; - assume this can mean that everything works, to avoid silly problems.
                return true;
            }

            return !controlName.IsEmpty() && authorizedUiElements.Contains(controlName);
        }

        public TaskListForm(RemotingClient rem, List<string> authorizedUiElements)
        {
            InitializeComponent();
            this.rem = rem;
            // A null list is stored as null, which IsAuthorizedControl treats as no
            // restriction; an empty list enables no permission-dependent control.
            if (authorizedUiElements != null)
            {
                this.authorizedUiElements = authorizedUiElements;
            }
        }

        /// <summary>
        /// Adds one ID, skipping duplicates; the list is not reloaded, so call it before the form
        /// loads or follow it with a refresh.
        /// </summary>
        public void FilterClient(string clientId)
        {
            lock (this.filter)
            {
                if (!this.filter.Contains(clientId))
                {
                    this.filter.Add(clientId);
                }
            }
        }

        /// <summary>
        /// Replaces the whole filter; a null collection leaves the current filter unchanged rather
        /// than clearing it.
        /// </summary>
        public void FilterClientRange(IEnumerable<string> idCollection)
        {
            lock (this.filter)
            {
                if (idCollection != null)
                {
                    this.filter.Clear();
                    this.filter.AddRange(idCollection);
                }
            }
        }

        public void ClearClientFilter()
        {
            lock (this.filter)
            {
                this.filter.Clear();
            }
        }

        /// <summary>
        /// Fetches the full task list from the server on every call, then filters in memory.
        /// Example: filter ["A"] with tasks from clients A and B, one of A's being BiosGetSetting,
        /// and the BIOS setting off: only A's other tasks are shown.
        /// </summary>
        private void PopulateList()
        {
            this.Cursor = Cursors.WaitCursor;
            // Tied to the filter, so clearing the filter and repopulating hides the button again.
            this.showAllButton.Visible = this.filter.Count > 0;

            List<ScheduledTask> list = this.rem.Task_GetList();
            if (this.filter != null && this.filter.Count > 0)
            {
                list = list.Where(t => this.filter.Contains(t.ClientId)).ToList();
            }

            // BIOS read tasks are shown only when the console setting is on and the user also
            // holds the BIOS package privilege.
            if (!ConsoleSettings.Instance.ShowBiosOperations || !this.rem.HasPrivilege(Privilege.ManageBiosPackages))
            {
                list = list.Where(t => t.Action != TaskAction.BiosGetSetting).ToList();
            }

            this.tasksObjectListView.SetObjects(list);
            // Resized after every load because message lengths change with the data.
            this.detailsOlvColumn.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            this.Cursor = Cursors.Default;
        }

        #region Event handlers

        /// <summary>
        /// Each getter casts the row object to ScheduledTask; the name, target and details columns
        /// read properties by name instead.
        /// </summary>
        private void TaskListForm_Load(object sender, EventArgs e)
        {
            this.nameOlvColumn.AspectName = "Name";
            this.targetOlvColumn.AspectName = "TargetName";
            this.taskOlvColumn.AspectGetter = delegate (object data)
            {
                var task = data as ScheduledTask;
                switch (task.Action)
                {
                    case TaskAction.UpdateFirmware:
                        // Firmware and image actions append the quoted firmware or image name; all
                        // other actions show only the display name.
                        return EnumHelper.GetDisplayName(task.Action) + " - Firmware \"" + task.Firmware + "\"";
                    case TaskAction.DownloadImage:
                        return EnumHelper.GetDisplayName(task.Action) + " - Image \"" + task.ImageName + "\"";
                    default:
                        return EnumHelper.GetDisplayName(task.Action);
                }
            };
            this.nextRunOlvColumn.AspectGetter = delegate (object data)
            {
                var task = data as ScheduledTask;
                // Tasks with no next run time show an empty cell rather than a date.
                if (!task.NextExec.HasValue)
                {
                    return "";
                }
                else
                {
                    return task.NextExec.Value.ToString();
                }
            };
            this.frequencyOlvColumn.AspectGetter = delegate (object data)
            {
                var task = data as ScheduledTask;
                return EnumHelper.GetDisplayName(task.Frequency);
            };
            this.lastRunOlvColumn.AspectGetter = delegate (object data)
            {
                var task = data as ScheduledTask;
                if (!task.LastExec.HasValue)
                {
                    return "";
                }
                else
                {
                    return task.LastExec.Value.ToString();
                }
            };
            this.statusOlvColumn.AspectGetter = delegate (object data)
            {
                var task = data as ScheduledTask;
                return EnumHelper.GetDisplayName(task.Status);
            };
            this.detailsOlvColumn.AspectName = "Message";

            this.PopulateList();

            // Enabled state is set once here; the handlers check it, so a disabled button also
            // blocks the double-click, menu and keyboard routes.
            this.editTaskButton.Enabled = this.IsAuthorizedControl(this.editTaskButton.Name);
            this.deleteTaskButton.Enabled = this.IsAuthorizedControl(this.deleteTaskButton.Name);
        }

        private void tasksObjectListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Selects the row under the pointer first so the edit acts on the row that was
            // clicked.
            this.tasksObjectListView.SelectedItem = this.tasksObjectListView.OlvHitTest(e.X, e.Y).Item;

            editTaskButton_Click(null, null);
        }

        private void tasksObjectListView_KeyUp(object sender, KeyEventArgs e)
        {
            // These keys mirror the shortcut texts shown in the context menu, which only display
            // them and do not bind them.
            if (e.Control && e.KeyCode == Keys.C)
            {
                e.Handled = true;
                // The copy handler depends on copyTaskMenuItem.Enabled, which is last set when the
                // context menu opened.
                this.copyMenuItem_Click(null, null);
                return;
            }
            else if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                this.deleteTaskButton_Click(null, null);
                return;
            }
            else if (e.KeyCode == Keys.F5)
            {
                e.Handled = true;
                this.refreshButton_Click(null, null);
            }
        }

        private void editTaskButton_Click(object sender, EventArgs e)
        {
            // SelectedObject is null when several rows are selected, so editing needs exactly one
            // selected task.
            if (this.editTaskButton.Enabled && this.tasksObjectListView.SelectedObject != null)
            {
                using (var frm = new EditTaskForm(this.tasksObjectListView.SelectedObject as ScheduledTask))
                {
                    frm.ShowDialog(this);
                    // The server is updated and the list reloaded only when the dialog reports a
                    // valid task; otherwise nothing changes.
                    if (frm.Valid)
                    {
                        this.rem.Task_Update(frm.Task);
                        this.PopulateList();
                    }
                }
            }
        }

        private void deleteTaskButton_Click(object sender, EventArgs e)
        {
            DialogResult result = DialogResult.None;
            // One selected task is confirmed by name; several are confirmed by count.
            if (!this.deleteTaskButton.Enabled || this.tasksObjectListView.SelectedObjects.Count < 1)
            {
                return;
            }
            else if (this.tasksObjectListView.SelectedObject != null)
            {
                result = Brimelio.Controls.MessageDialog.ShowDeleteItem(this, (this.tasksObjectListView.SelectedObject as ScheduledTask).Name);
            }
            else
            {
                result = Brimelio.Controls.MessageDialog.ShowDeleteItems(this, this.tasksObjectListView.SelectedObjects.Count);
            }
            if (result != DialogResult.OK)
            {
                return;
            }

            // One server call per selected task, then a single reload at the end.
            foreach (ScheduledTask task in this.tasksObjectListView.SelectedObjects)
            {
                this.rem.Task_Delete(task.Id);
            }
            this.PopulateList();
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            this.PopulateList();
        }

        private void showAllButton_Click(object sender, EventArgs e)
        {
            this.ClearClientFilter();
            this.PopulateList();
        }

        private void tasksContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancels the menu when nothing is selected, though the item states below are still
            // computed.
            if (this.tasksObjectListView.SelectedObjects.Count < 1)
            {
                e.Cancel = true;
            }
            this.editTaskMenuItem.Enabled = this.IsAuthorizedControl(this.editTaskMenuItem.Name) && this.tasksObjectListView.SelectedObject != null;
            this.copyTaskMenuItem.Enabled = this.IsAuthorizedControl(this.copyTaskMenuItem.Name) && this.tasksObjectListView.SelectedObjects.Count > 0;
            this.deleteTaskMenuItem.Enabled = this.IsAuthorizedControl(this.deleteTaskMenuItem.Name) && this.tasksObjectListView.SelectedObjects.Count > 0;
        }

        private void copyMenuItem_Click(object sender, EventArgs e)
        {
            if (!this.copyTaskMenuItem.Enabled || this.tasksObjectListView.SelectedItems.Count < 1)
            {
                return;
            }

            StringBuilder text = new StringBuilder();
            foreach (ListViewItem lvi in this.tasksObjectListView.SelectedItems)
            {
                // Each row becomes one line of tab-separated cell texts. Example: cells "Nightly"
                // and "PC1" give "Nightly", a tab, "PC1", then a line break.
                for (int i = 0; i < lvi.SubItems.Count; i++)
                {
                    if (i > 0)
                    {
                        text.Append('\t');
                    }
                    text.Append(lvi.SubItems[i].Text);
                    if (i == lvi.SubItems.Count - 1)
                    {
                        text.AppendLine();
                    }
                }
            }
            Clipboard.SetText(text.ToString());
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            // The close button is also the form's CancelButton with a Cancel dialog result, so
            // Escape closes the form too.
            this.Close();
        }

        #endregion
    }
}
