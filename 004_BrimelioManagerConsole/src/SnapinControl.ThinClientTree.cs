/*
 * Runs the thin client group tree of the snap-in control. It covers the group context-menu
 * commands, the tree's key and mouse events, and copying or moving dropped clients into a target
 * group. Most commands read the right-clicked node, change the server through rem, rebuild the
 * affected nodes, and then call RevertSelectedNode. Long server calls run inside a
 * ProgressDialogBox worker, so tree changes made from there go through Invoke or BeginInvoke to
 * the UI thread. Before the server is changed, auto refresh is usually disabled and any manual or
 * selective refresh is cancelled. The tree is rebuilt recursively from group 0, either by fetching
 * each group from the server or from a prebuilt map of group id to group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Newtonsoft.Json.Serialization;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console.Properties;
using Brimelio.Manager.Console.TaskWizard;
using Brimelio.Manager.Common;
using Brimelio.Controls;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.WindowsControlsExtensions;

namespace Brimelio.Manager.Console
{
    public partial class SnapinControl : UserControl, IFormViewControl
    {
        /// <summary>
        /// Opens the report form for the right-clicked node. A node with an id of 0 or more is
        /// reported by its group id. Otherwise the group tagged on node -1 supplies its current
        /// client list, with null entries dropped, as explicit client ids.
        /// </summary>
        private void tcGroupReportingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcTreeView.RightClickedNode == null)
                return;

            var frmReport = new ReportForm();
            if (tcTreeView.RightClickedNodeId >= 0)
            {
                frmReport.GroupID = tcTreeView.RightClickedNodeId;
            }
            else
            {
                var tcGroup = tcTreeView.GetNodeObject<ThinClientGroup>(-1);
                if (tcGroup != null)
                {
                    frmReport.ClientIdList = tcGroup.ThinClientList.Where(tc => tc != null).Select(tc => tc.Id).ToList();
                }
            }

            ShowDialog(frmReport);
            // As in the other menu handlers, the pre-click selection is restored once the modal
            // form has closed.
            tcTreeView.RevertSelectedNode();
        }

        #region Event Handlers for Group Manager
        /// <summary>
        /// Marks a non-root group for moving. The group object goes on the clipboard under its type
        /// name, the node is greyed, and clipCutTcGroup is set so the next paste reparents the
        /// group instead of duplicating it.
        /// </summary>
        private void tcGroupCutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var tcNode = tcTreeView.RightClickedNode;
            if (tcNode == null || tcNode.Parent == null) return;

            var tcGrp = tcTreeView.GetRightClickedObject<ThinClientGroup>();
            if (tcGrp != null)
            {
                Clipboard.SetData(typeof(ThinClientGroup).ToString(), tcGrp);

                tcNode.ForeColor = SystemColors.GrayText;
                clipCutTcGroup = true;

                // If the right click was on a node other than the earlier selection, that
                // selection is restored. Otherwise the cut node was the selection, so selection
                // moves to its parent.
                if (tcTreeView.PreviouslySelectedNode != null && tcNode != tcTreeView.PreviouslySelectedNode)
                {
                    tcTreeView.RevertSelectedNode();
                }
                else
                {
                    tcTreeView.SelectedNode = tcNode.Parent;
                }
            }
        }

        /// <summary>
        /// Puts the group on the clipboard in the same format as cut, but leaves clipCutTcGroup as
        /// it is and keeps the node's colour.
        /// </summary>
        private void tcGroupCopyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var tcNode = tcTreeView.RightClickedNode;
            if (tcNode == null || tcNode.Parent == null) return;

            var tcGrp = tcTreeView.GetRightClickedObject<ThinClientGroup>();
            if (tcGrp != null)
            {
                Clipboard.SetData(typeof(ThinClientGroup).ToString(), tcGrp);
            }
            tcTreeView.RevertSelectedNode();
        }

        /// <summary>
        /// Pastes the clipboard group under the right-clicked group. A cut reparents the group on
        /// the server and moves its node. A copy asks the server for a duplicate and builds the new
        /// subtree from the returned id.
        /// </summary>
        private void tcGroupPasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcTreeView.RightClickedNode == null) return;
            
            try
            {
                var tcNode = tcTreeView.RightClickedNode;
                var tcGrpId = tcTreeView.RightClickedNodeId;
                // The as-cast yields null when the clipboard holds no group in this format, and
                // then nothing is pasted.
                var tcClip = Clipboard.GetData(typeof(ThinClientGroup).ToString()) as ThinClientGroup;

                if (tcClip != null)
                {
                    // Pasting a group onto itself or onto any of its descendants is refused.
                    if (tcGrpId == tcClip.Id || rem.ThinClientGroup_IsChild(tcGrpId, tcClip.Id))
                    {
                        MessageBox.Show(this, "The destination group is a subgroup of the source group.", "Cannot Move Group");
                        return;
                    }

                    if (clipCutTcGroup) // move
                    {
                        // Moving a group under the parent it already has is reported and skipped.
                        // For example, group 7 with ParentId 3, pasted on group 3, is skipped.
                        if (tcGrpId == tcClip.ParentId)
                        {
                            MessageBox.Show(this, "The destination group is the same as the source group.", "Cannot Move Group");
                        }
                        else
                        {
                            DisableAutoRefreshTask();
                            if (IsManuallyRefreshing()) CancelManualRefresh();

                            // The tree node is moved after the server call. If
                            // ThinClientGroup_ChangeParent throws, the catch shows the error and
                            // the tree keeps the group where the server has it.
                            rem.ThinClientGroup_ChangeParent(tcClip.Id, tcGrpId);
                            // The source node is found by id anywhere in the tree. Its cut grey is
                            // cleared, and it is detached from its old parent and attached under
                            // the destination node. UpdateTcGroupNode then refreshes the
                            // destination's data and label.
                            var tcNodeSrc = tcTreeView.FindNode(tcClip.Id);
                            tcNodeSrc.ForeColor = SystemColors.WindowText;
                            tcNodeSrc.Parent.Nodes.Remove(tcNodeSrc);
                            tcNode.Nodes.Add(tcNodeSrc);
                            UpdateTcGroupNode(tcGrpId);
                        }
                    }
                    else // copy
                    {
                        DisableAutoRefreshTask();
                        if (IsManuallyRefreshing()) CancelManualRefresh();
                        // The duplicate is created on the server under tcGrpId. PopulateGroupNode
                        // fetches the new id and adds its node together with any subgroups.
                        var newGrpId = rem.ThinClientGroup_Duplicate(tcClip.Id, tcGrpId);
                        PopulateGroupNode(newGrpId);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error Pasting Thin Client Group", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The finally block also runs on the early return above. It clears the cut flag,
                // so one cut is moved by at most one paste.
                EnableAutoRefreshTask();
                clipCutTcGroup = false;
            }

            tcTreeView.RevertSelectedNode();
        }

        /// <summary>
        /// Creates a subgroup of the right-clicked group through the group form, which gets rem and
        /// the parent's id. The new group is inserted only when the dialog returns OK and the form
        /// reports Valid.
        /// </summary>
        private void tcGroupNewGroupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcTreeView.RightClickedNode == null) return;

            var tcGrp = tcTreeView.GetRightClickedObject<ThinClientGroup>();
            if (tcGrp != null)
            {
                var tzGrpForm = new ThinClientGroups.ThinClientGroupForm(rem, tcGrp.Id);
                if ((ShowDialog(tzGrpForm) == System.Windows.Forms.DialogResult.OK) && tzGrpForm.Valid)
                {
                    var progDialog = new ProgressDialogBox(null, "Creating new group '{0}'...", tzGrpForm.Group.Name);
                    // This handler runs inside the progress dialog's worker. PopulateGroupNode
                    // marshals itself to the UI thread through BeginInvoke, so the new node may
                    // appear after Complete is called.
                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        DisableAutoRefreshTask();
                        if (IsManuallyRefreshing()) CancelManualRefresh();

                        int newGrpId;

                        newGrpId = rem.ThinClientGroup_InsertGroupObject(tzGrpForm.Group);

                        // An auto-populated group has its client list built on the server before
                        // its node is fetched, so the ClientCount shown in the label comes after
                        // the rebuild.
                        if (tzGrpForm.Group.IsAutoPopulated)
                        {
                            rem.ThinClientGroup_RebuildClientList(newGrpId);
                        }

                        PopulateGroupNode(newGrpId);
                        progDialog.Complete();
                    };
                    progDialog.ShowDialog();

                    // The parent node is expanded so that the new child is visible.
                    if (tcTreeView.RightClickedNode != null)
                    {
                        tcTreeView.RightClickedNode.Expand();
                    }

                    // The worker disables auto refresh, and this line re-enables it after the
                    // modal dialog closes, also when the insert throws.
                    EnableAutoRefreshTask();
                }
            }

            tcTreeView.RevertSelectedNode();
        }

        /// <summary>
        /// Schedules a task for the right-clicked group. Group 0 needs a confirmation first and is
        /// passed as "Entire Thin Clients Group"; other groups pass their own id and name.
        /// Task_Insert runs whenever the form reports Valid, without looking at the dialog result.
        /// </summary>
        private void tcGroupNewTaskToolStripMenuItem_Click(object sender, EventArgs ev)
        {
            if (tcTreeView.RightClickedNode == null) return;

            AddTaskForm tzTaskForm = null;
            var tzTc = tcTreeView.GetRightClickedObject<ThinClientGroup>();

            if (tzTc != null)
            {
                if (tzTc.Id == 0)
                {
                    if (DialogResult.OK == MmcMessageBox.Show("Are you sure you want to add a scheduled task for the entire Thin Clients group?",
                                                   "Schedule Task for Entire Thin Clients Group",
                                                   MessageBoxButtons.OKCancel,
                                                   MessageBoxIcon.Question,
                                                   MessageBoxDefaultButton.Button1))
                    {
                        tzTaskForm = new AddTaskForm(0, "Entire Thin Clients Group");
                    }
                }
                else
                {
                    tzTaskForm = new AddTaskForm(tzTc.Id, tzTc.Name);
                }

                if (tzTaskForm != null)
                {
                    ShowDialog(tzTaskForm);
                    if (tzTaskForm.Valid)
                    {
                        rem.Task_Insert(tzTaskForm.Task);
                    }
                }

                tcTreeView.RevertSelectedNode();
            }
        }

        /// <summary>
        /// Deletes a group after the user confirms. A null node and group 0 are ignored. If the
        /// selection to restore is missing, is this node, or lies inside it, the parent becomes the
        /// restore target and bPrev records that it must be selected afterwards.
        /// </summary>
        private void DeleteTcGroup(TreeNode node)
        {
            ThinClientGroup group = null;
            ThinClientGroup configGroup = null;
            bool bPrev = false;

            if (node == null || node.GetId() == 0) return;

            if (null != (group = node.Tag as ThinClientGroup))
            {
                if (DialogResult.OK == MessageDialog.ShowDeleteItem(group.Name))
                {
                    if (tcTreeView.PreviouslySelectedNode == null ||
                        node == tcTreeView.PreviouslySelectedNode ||
                        tcTreeView.PreviouslySelectedNode.IsDescendantOf(node))
                    {
                        tcTreeView.PreviouslySelectedNode = node.Parent;
                        bPrev = true;
                    }

                    var progDialog = new ProgressDialogBox(null, "Deleting thin client group '{0}'...", group.Name);
                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        rem.ThinClientGroup_Delete(group.Id);

                        // For a positive id, once group 0 can be read, the deleted id is removed
                        // from group 0's SubGroupIds and group 0 is written back. Only then is the
                        // node dropped from the tree.
                        if ((group.Id > 0) && (null != (configGroup = rem.ThinClientGroup_Get(0))))
                        {
                            configGroup.SubGroupIds.Remove(group.Id);

                            rem.ThinClientGroup_Update(configGroup);
                            {
                                // This runs on the dialog's worker thread, so the tree node is
                                // removed on the UI thread. The parent stays the restore target,
                                // and the SelectTcGroup call below shows it in place of the
                                // deleted group.
                                this.Invoke(new MethodInvoker(delegate
                                {
                                    node.Parent.Nodes.Remove(node);
                                }));
                            }
                        }
                    };
                    progDialog.ShowDialog();
                }
            }

            // Selecting the parent makes it the current group, saves it to settings and requests
            // its client list.
            if (bPrev)
            {
                SelectTcGroup(tcTreeView.PreviouslySelectedNode);
            }

            tcTreeView.RevertSelectedNode();
            EnableAutoRefreshTask();
        }

        private void tcGroupDeleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcTreeView.RightClickedNode != null)
            {
                DeleteTcGroup(tcTreeView.RightClickedNode);
            }
        }

        /// <summary>
        /// Starts in-place label editing on a non-root group. The label is first reset to the bare
        /// name, without the count suffix, so the editor opens on the name alone. Auto refresh
        /// stays disabled when this handler returns, while the edit is in progress.
        /// </summary>
        private void tcGroupRenameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcTreeView.RightClickedNode == null || tcTreeView.RightClickedNode.Parent == null) return;

            ThinClientGroup group = tcTreeView.GetRightClickedObject<ThinClientGroup>();
            if (group != null)
            {
                tcTreeView.LabelEdit = true;
                if (!tcTreeView.RightClickedNode.IsEditing)
                {
                    DisableAutoRefreshTask();
                    tcTreeView.RightClickedNode.Text = group.Name;
                    tcTreeView.RightClickedNode.BeginEdit();
                }
            }
        }

        /// <summary>
        /// Rebuilds client lists on the server after a confirmation. Group 0 rebuilds all groups
        /// and its prompt ends with "all thin client groups?"; any other group rebuilds only itself
        /// and its prompt ends with "this thin client group?".
        /// </summary>
        private void tcGroupRepopulateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcTreeView.RightClickedNode == null) return;

            if (IsSelectiveRefreshing()) CancelSelectiveRefresh();
            DisableAutoRefreshTask();
            if (IsManuallyRefreshing()) CancelManualRefresh();

            var group = tcTreeView.GetRightClickedObject<ThinClientGroup>();
            if (group != null)
            {
                if (MmcMessageBox.Show("Repopulating all thin client groups can take a very long time with a large database.\r\n\r\nAre you sure you want to repopulate and refresh " +
                    ((group.Id == 0) ? "all thin client groups?" : "this thin client group?"),
                    "Repopulate Thin Clients Groups",
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1) == DialogResult.OK)
                {
                    var progDialog = new ProgressDialogBox();
                    progDialog.AllowCancel = true;
                    progDialog.ActionOnCancel = ProgressDialogBox.CancelType.PreemptiveCancel;
                    // The status text names the group, for example "Repopulating 'Lab'..." for a
                    // group named Lab, and is generic for group 0.
                    progDialog.StatusText = (group.Id == 0) ? "Repopulating all thin client groups..." : "Repopulating '" + group.Name + "'...";

                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        rem.ThinClientGroup_RebuildClientList(group.Id);
                    };

                    // An exception from the worker is reported by its message. On success the
                    // view, the tree and the client list are reloaded, with the client list
                    // cleared.
                    progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                    {
                        if (doneArgs.Error != null)
                        {
                            MessageBox.Show(this, doneArgs.Error.Message, "Error Repopulating Thin Client Groups", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            DoRefresh();
                            PopulateTcTreeView();
                            RequestTcPopulate(true);
                        }
                    };
                    progDialog.ShowDialog();
                }
            }
            tcTreeView.RevertSelectedNode();
            EnableAutoRefreshTask();
        }

        /// <summary>
        /// Asks the server to refresh the right-clicked group, then rebuilds the tree and requests
        /// a cleared client repopulate. For an id below 0, no dialog is created, and only selection
        /// and auto refresh are restored.
        /// </summary>
        private void tcGroupRefreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcTreeView.RightClickedNode == null) return;
            ProgressDialogBox progDialog = null;

            if (IsSelectiveRefreshing()) CancelSelectiveRefresh();
            DisableAutoRefreshTask();
            if (IsManuallyRefreshing()) CancelManualRefresh();

            var group = tcTreeView.GetRightClickedObject<ThinClientGroup>();
            if (group != null && group.Id >= 0)
            {
                progDialog = new ProgressDialogBox(null, "Refreshing '{0}'...", group.Name);
                progDialog.DoWork += (workSender, workArgs) =>
                {
                    rem.ThinClientGroup_Refresh(group.Id);
                };
            }
            if (progDialog != null)
            {
                progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                {
                    PopulateTcTreeView();
                    RequestTcPopulate(true);
                };
                progDialog.ShowDialog();
            }

            tcTreeView.RevertSelectedNode();
            EnableAutoRefreshTask();
        }

        /// <summary>
        /// Same flow as refresh, but calls ThinClientGroup_Reregister for the group's clients
        /// before the tree and client list are rebuilt.
        /// </summary>
        private void tcGroupReregisterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcTreeView.RightClickedNode == null) return;
            ProgressDialogBox progDialog = null;

            if (IsSelectiveRefreshing()) CancelSelectiveRefresh();
            DisableAutoRefreshTask();
            if (IsManuallyRefreshing()) CancelManualRefresh();

            var group = tcTreeView.GetRightClickedObject<ThinClientGroup>();
            if (group != null && group.Id >= 0)
            {
                progDialog = new ProgressDialogBox(null, "Reregistering clients in '{0}'...", group.Name);
                progDialog.DoWork += (workSender, workArgs) =>
                {
                    rem.ThinClientGroup_Reregister(group.Id);
                };
            }
            if (progDialog != null)
            {
                progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                {
                    PopulateTcTreeView();
                    RequestTcPopulate(true);
                };
                progDialog.ShowDialog();
            }

            tcTreeView.RevertSelectedNode();
            EnableAutoRefreshTask();
        }

        /// <summary>
        /// Edits the right-clicked group's properties. The group is fetched from the server by id,
        /// not taken from the node's tag, and only ids above 0 are editable. Alt+Enter also reaches
        /// this handler, with null arguments.
        /// </summary>
        private void tcGroupPropertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ThinClientGroup group;
            ThinClientGroups.ThinClientGroupForm tzGrpForm;
            if (tcTreeView.RightClickedNode == null) return;

            group = rem.ThinClientGroup_Get(tcTreeView.RightClickedNodeId);
            if (group != null && group.Id > 0)
            {
                DisableAutoRefreshTask();
                tzGrpForm = new ThinClientGroups.ThinClientGroupForm(rem, group);
                // A save runs only when the dialog returns OK, the form is Valid, and the edited
                // group differs memberwise from the fetched one. An unchanged OK therefore makes
                // no server call.
                if ((ShowDialog(tzGrpForm) == System.Windows.Forms.DialogResult.OK) && tzGrpForm.Valid &&
                    !group.MemberwiseEquals(tzGrpForm.Group))
                {
                    var progDialog = new ProgressDialogBox(null, "Saving '" + tzGrpForm.Group.Name + "' group settings and refreshing...");
                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        rem.ThinClientGroup_Update(tzGrpForm.Group);
                        // The node is refreshed from the server first, so the label shows the new
                        // name and the recomputed client count. For example, "Lab (12)". This
                        // runs on the dialog's worker thread, so the node is changed on the UI
                        // thread.
                        this.Invoke(new MethodInvoker(delegate
                        {
                            group = UpdateTcGroupNode(group.Id).Tag as ThinClientGroup;
                            TreeNode tcNode = tcTreeView.FindNode(group.Id);
                            tcNode.Text = string.Format("{0} ({1})", group.Name, group.ClientCount);
                            tcNode.Tag = group;
                        }));

                        // The wider refresh runs on the worker after the node has been updated.
                        DoRefresh();
                    };
                    progDialog.ShowDialog();
                }
            }
            tcTreeView.RevertSelectedNode();
            EnableAutoRefreshTask();
        }
        #endregion // Event Handlers for Group Manager

        #region Populate and Find functions
        /// <summary>
        /// Reloads the client view. With the search node current (id -1), the search is rerun.
        /// Otherwise the tree and the client list are rebuilt, both cleared first when bClear is
        /// true. The finally block restores auto refresh and the cursor even if a step throws.
        /// </summary>
        private void UpdateThinClientView(bool bClear)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                DisableAutoRefreshTask();

                if (currentGroupId == -1)
                {
                    DoThinClientSearch();
                }
                else
                {
                    PopulateTcTreeView(bClear);
                    RequestTcPopulate(bClear);
                }
            }
            finally
            {
                EnableAutoRefreshTask();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Makes sure the search root node (id -1) exists with image 3 and refreshes its count
        /// label, then rebuilds the group hierarchy from group 0. Any exception is swallowed, so
        /// the cursor is reset at the end in every case.
        /// </summary>
        private void PopulateTcTreeView(bool bClear = false)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                if (bClear)
                {
                    tcTreeView.ClearNodes();
                }

                ThinClientGroup root = null;
                // An existing root keeps its tag, so its label uses the ClientCount already stored
                // there. A new root takes the group built by ThinClientGroup.GetSearch.
                TreeNode rootNode = tcTreeView.FindNode(-1);

                if (rootNode == null)
                {
                    root = ThinClientGroup.GetSearch();
                    rootNode = tcTreeView.AddOrUpdateNode(root.Id, root.Name, 3, root, root.Description);
                    rootNode.SelectedImageIndex = 3;
                }
                else
                {
                    root = rootNode.Tag as ThinClientGroup;
                }

                rootNode.Text = $"{root.Name} ({root.ClientCount})";

                ConsoleLog.LogDebug(Level.Trace, "Beginning tree view population...");
                PopulateGroupNode(0);
                ConsoleLog.LogDebug(Level.Trace, "Tree view population complete.");
            }
            catch
            { }

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Fetches one group from the server, adds or updates its node, prunes stale children, then
        /// recurses into each subgroup id. A call on 0 therefore walks the whole hierarchy with one
        /// request per group. Off the UI thread it re-queues itself with BeginInvoke and returns at
        /// once, so a worker caller does not wait for the nodes.
        /// </summary>
        private void PopulateGroupNode(int grpid)
        {
            if (tcTreeView.InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => PopulateGroupNode(grpid)));
                return;
            }

            TreeNode thisNode = null;

            try
            {
                var group = rem.ThinClientGroup_Get(grpid);
                if (group != null)
                {
                    string grpname = $"{group.Name} ({group.ClientCount})";
                    // Group 0 is added at the top with image 0. Every other group is attached
                    // under the node of its ParentId.
                    if (grpid == 0)
                    {
                        thisNode = tcTreeView.AddOrUpdateNode(grpid, grpname, 0, group, group.Description);
                    }
                    else
                    {
                        // Picks the image: 2 for AutoConfig groups, else 1 when IsAutoPopulated is
                        // true, else 0. For example, a non-AutoConfig, auto-populated group gets
                        // 1.
                        int nImgIdx = group.GroupType == ThinClientGroupType.AutoConfig ? 2 : (group.IsAutoPopulated == true ? 1 : 0);
                        thisNode = tcTreeView.AddOrUpdateNode(group.ParentId, grpid, grpname, nImgIdx, group, group.Description);
                        thisNode.SelectedImageIndex = nImgIdx;
                    }

                    // Stale children are removed while a copy of the node's collection is
                    // enumerated, so removing one does not skip the next.
                    foreach (TreeNode child in thisNode.Nodes.Cast<TreeNode>().ToList())
                    {
                        if (!group.SubGroupIds.Contains(child.GetId()))
                        {
                            thisNode.Nodes.Remove(child);
                        }
                    }

                    // Each group is handled before its subgroups, so a parent's node exists by the
                    // time AddOrUpdateNode attaches a child under it.
                    foreach (var subgrpid in group.SubGroupIds)
                    {
                        PopulateGroupNode(subgrpid);
                    }
                }
            }
            catch (ObjectDisposedException)
            { return; }
            catch (System.Threading.ThreadAbortException)
            { return; }
            catch (Exception ex)
            {
                // Any other error is logged and shown once for each group that fails. The walk
                // continues with the remaining groups because the recursion catches errors at each
                // level.
                ConsoleLog.LogException(ex);
                MmcMessageBox.Show($"Error updating thin client tree. ({ex.Message})", "Thin Client Tree Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (!tcTreeView.Disposing && !tcTreeView.IsDisposed)
                    tcTreeView.EndUpdate();
            }
        }

        /// <summary>
        /// Does the same as PopulateTcTreeView but from a prebuilt map of group id to group, so no
        /// group is fetched. Here a new search root gets image 1. Errors are logged and shown
        /// instead of swallowed.
        /// </summary>
        private void RefreshTcTreeViewFromMap(Dictionary<int, ThinClientGroup> groupMap)
        {
            if (tcTreeView.InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => RefreshTcTreeViewFromMap(groupMap)));
                return;
            }

            ThinClientGroup root = null;

            try
            {
                TreeNode rootNode = tcTreeView.FindNode(-1);

                if (rootNode == null)
                {
                    root = ThinClientGroup.GetSearch();
                    rootNode = tcTreeView.AddOrUpdateNode(root.Id, root.Name, 1, root, root.Description);
                    rootNode.SelectedImageIndex = 1;
                }
                else
                {
                    root = rootNode.Tag as ThinClientGroup;
                }

                rootNode.Text = $"{root.Name} ({root.ClientCount})";

                PopulateGroupNodeFromMap(groupMap);
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex);
                MmcMessageBox.Show(ex.Message, "Thin Client Tree Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Map-based form of PopulateGroupNode, starting at grpid (default 0). A missing or null
        /// map entry ends only that branch and leaves any existing node for it untouched. For
        /// example, with map {0: SubGroupIds [5], 5: ParentId 0}, node 0 is updated first and node
        /// 5 is then placed under it.
        /// </summary>
        private void PopulateGroupNodeFromMap(Dictionary<int, ThinClientGroup> groupMap, int grpid = 0)
        {
            if (tcTreeView.InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => PopulateGroupNodeFromMap(groupMap, grpid)));
                return;
            }

            TreeNode thisNode = null;

            try
            {
                if (!groupMap.ContainsKey(grpid))
                {
                    return;
                }

                var group = groupMap[grpid];

                if (group == null)
                {
                    return;
                }

                string grpname = $"{group.Name} ({group.ClientCount})";
                if (grpid == 0)
                {
                    thisNode = tcTreeView.AddOrUpdateNode(grpid, grpname, 0, group, group.Description);
                }
                else
                {
                    int nImgIdx = group.GroupType == ThinClientGroupType.AutoConfig ? 2 : (group.IsAutoPopulated == true ? 1 : 0);
                    thisNode = tcTreeView.AddOrUpdateNode(group.ParentId, grpid, grpname, nImgIdx, group, group.Description);
                    thisNode.SelectedImageIndex = nImgIdx;
                }

                foreach (TreeNode child in thisNode.Nodes.Cast<TreeNode>().ToList())
                {
                    if (!group.SubGroupIds.Contains(child.GetId()))
                    {
                        // The Contains check means only a child still in this node's collection is
                        // removed.
                        if (thisNode.Nodes.Contains(child))
                            thisNode.Nodes.Remove(child);
                    }
                }

                foreach (var subgrpid in group.SubGroupIds)
                {
                    PopulateGroupNodeFromMap(groupMap, subgrpid);
                }
            }
            catch (ObjectDisposedException)
            { return; }
            catch (System.Threading.ThreadAbortException)
            { return; }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex);
                MmcMessageBox.Show($"Error updating thin client tree. ({ex.Message})", "Thin Client Tree Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (!tcTreeView.Disposing && !tcTreeView.IsDisposed)
                    tcTreeView.EndUpdate();
            }
        }

        /// <summary>
        /// Finds a node by group id anywhere in the tree and makes it current. Returns null, with
        /// nothing changed, when no node has that id.
        /// </summary>
        private TreeNode SelectTcGroup(int id)
        {
            TreeNode node;

            if ((node = tcTreeView.FindNode(id)) != null)
            {
                SelectTcGroup(node);
            }
            return node;
        }

        /// <summary>
        /// Makes the tagged group current. Its id goes into currentGroupId and into the saved
        /// SelectedTcGroup setting, the node is selected if needed, and the client list is
        /// requested without clearing. A node without a group tag is ignored.
        /// </summary>
        private void SelectTcGroup(TreeNode node)
        {
            var group = node?.Tag as ThinClientGroup;
            if (group == null)
            {
                return;
            }

            Cursor = Cursors.WaitCursor;
            try
            {
                Properties.Settings.Default.SelectedTcGroup = currentGroupId = group.Id;

                // Setting SelectedNode here raises AfterSelect with an action that is neither
                // mouse nor keyboard, which tcTreeView_AfterSelect ignores, so this does not
                // recurse.
                if (!node.IsSelected)
                {
                    tcTreeView.SelectedNode = node;
                }

                RequestTcPopulate(false);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        #endregion // Populate and Find functions

        #region Handlers for Observable Controls
        /// <summary>
        /// The Delete key removes the selected group through the same path as the menu item.
        /// DeleteTcGroup itself refuses group 0.
        /// </summary>
        private void tcTreeView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && tcTreeView.SelectedNode != null)
            {
                DeleteTcGroup(tcTreeView.SelectedNode);
            }
        }

        /// <summary>
        /// Alt+Enter opens properties. That handler reads RightClickedNode, not SelectedNode, and
        /// does nothing when it is null.
        /// </summary>
        private void tcTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Alt && e.KeyCode == Keys.Return)
            {
                tcGroupPropertiesToolStripMenuItem_Click(null, null);
            }
        }

        /// <summary>
        /// The group menu appears only for a right click on a node whose id is not -1, so the
        /// search node gets no group menu.
        /// </summary>
        private void tcTreeView_MouseUp(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Right) &&
                (tcTreeView.RightClickedNode != null) &&
                (-1 != tcTreeView.RightClickedNode.GetId()))
            {
                tcGroupContextMenuStrip.Show(tcTreeView, e.Location);
            }
        }

        /// <summary>
        /// Only user selections change the current group and expand the node; programmatic
        /// selections fall through.
        /// </summary>
        private void tcTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Action == TreeViewAction.ByMouse ||
                e.Action == TreeViewAction.ByKeyboard)
            {
                SelectTcGroup(e.Node);
                e.Node.Expand();
            }
        }

        /// <summary>
        /// Each item is enabled according to the authorization check for its own control name.
        /// </summary>
        private void tcMoveContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            tcCopyToolStripMenuItem.Enabled = IsAuthorizedControl(tcCopyToolStripMenuItem.Name);
            tcMoveToolStripMenuItem.Enabled = IsAuthorizedControl(tcMoveToolStripMenuItem.Name);
        }

        /// <summary>
        /// Adds every client in dropList to targetGroupId as a logical client, on the dialog's
        /// worker thread. dropList stays locked for the whole loop, so other code that locks it
        /// waits until all clients are sent.
        /// </summary>
        private void tcCopyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var progDialog = new ProgressDialogBox("Copying client entries...");
            progDialog.DoWork += (workSender, workArgs) =>
            {
                if (IsSelectiveRefreshing()) CancelSelectiveRefresh();
                DisableAutoRefreshTask();
                if (IsManuallyRefreshing()) CancelManualRefresh();

                lock (dropList)
                {
                    // Tree selection is set back to currentGroupId on the UI thread before any
                    // client is sent.
                    this.Invoke(new MethodInvoker(() => tcTreeView.SelectNode(currentGroupId)));

                    foreach (var tzTc in dropList)
                    {
                        ConsoleLog.LogDebug("Copying ({0}, {1}, {2}) to group ({3})...",
                            tzTc.Name, tzTc.Id, tzTc.LastIP, targetGroupId);
                        rem.ThinClient_AddLogicalClient(tzTc.Id, targetGroupId);
                    }
                }

                // The target node is updated once, after the whole list has been sent.
                this.Invoke(new MethodInvoker(() => UpdateTcGroupNode(targetGroupId)));
                RequestRefresh();
            };
            progDialog.ShowDialog();
            EnableAutoRefreshTask();
        }

        /// <summary>
        /// Moves every client in dropList from its own GroupId to targetGroupId on the dialog's
        /// worker thread, holding the dropList lock for the loop.
        /// </summary>
        private void tcMoveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var progDialog = new ProgressDialogBox("Moving client entries...");
            progDialog.DoWork += (workSender, workArgs) =>
            {
                if (IsSelectiveRefreshing()) CancelSelectiveRefresh();
                DisableAutoRefreshTask();
                if (IsManuallyRefreshing()) CancelManualRefresh();

                lock (dropList)
                {
                    this.Invoke(new MethodInvoker(() => tcTreeView.SelectNode(currentGroupId)));

                    foreach (var tzTc in dropList)
                    {
                        ConsoleLog.LogDebug("Moving ({0}, {1}, {2}) to group ID ({3}))...",
                            tzTc.Name, tzTc.Id, tzTc.LastIP, targetGroupId);
                        rem.ThinClient_Move(tzTc.Id, tzTc.GroupId, targetGroupId);
                        // The client's old group and the target group both lose or gain a member.
                        // Both nodes are updated after each client moves, on the UI thread.
                        this.Invoke(new MethodInvoker(() =>
                        {
                            UpdateTcGroupNode(targetGroupId);
                            UpdateTcGroupNode(tzTc.GroupId);
                        }));
                    }
                }

                RequestRefresh();
            };
            progDialog.ShowDialog();
            // Auto refresh, disabled by the worker, is re-enabled here after the modal dialog
            // closes.
            EnableAutoRefreshTask();
        }
        #endregion // Handlers for Observable Controls
    }
}
