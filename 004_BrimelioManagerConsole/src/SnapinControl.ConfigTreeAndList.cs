/*
 * Keeps a tree of client configuration groups and a list of the current group's children in step
 * with the data returned by rem. Tree nodes are keyed by the group id as text and tagged with
 * their ConfigGroup, and id lookups, moves and removals go through Nodes.Find on that key.
 * Selecting a group cancels running refreshes and then fills the list from configGroupMap, a
 * lock-guarded cache of child lists by parent id, or from rem on a miss, which refills the cache.
 * Deletes and drag-drop moves call rem inside a ProgressDialogBox worker. Tree and list changes
 * reach the UI thread either through methods that re-post themselves with BeginInvoke or through
 * explicit Invoke calls, and moves also hold cfgViewMutex.
 */
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Brimelio.Manager.Logging;
using Brimelio.Controls;
using Newtonsoft.Json;
using System.DirectoryServices;
using View = System.Windows.Forms.View;

namespace Brimelio.Manager.Console
{
    public partial class SnapinControl : UserControl, IFormViewControl
    {
        #region Client Configuration Tree View Management
        /// <summary>
        /// Refreshes the whole tree from any thread. Off the UI thread it re-posts itself with
        /// BeginInvoke and returns at once, so callers cannot count on the tree being updated when
        /// it returns. With clear set, every node is dropped first and the rebuild creates new
        /// nodes; otherwise PopulateCfgTreeView merges into the existing nodes, so surviving nodes
        /// keep their expansion state.
        /// </summary>
        private void UpdateCfgTreeView(bool clear = false)
        {
            if (cfgTreeView.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    UpdateCfgTreeView(clear);
                }));
                return;
            }

            try
            {
                // The removal is wrapped in BeginUpdate and EndUpdate so the emptied tree is
                // painted once rather than node by node.
                if (clear)
                {
                    cfgTreeView.BeginUpdate();
                    cfgTreeView.Nodes.Clear();
                    cfgTreeView.EndUpdate();
                }

                // Id 0 means the top level: PopulateCfgTreeView fills cfgTreeView.Nodes directly
                // and recurses from there.
                PopulateCfgTreeView(0);
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
            finally
            {
                cfgTreeView.EndUpdate();
            }
        }

        /// <summary>
        /// Merges the children of group pid, as returned by rem.ConfigGroup_GetList, into the tree
        /// level under that group's node, then recurses into each shown child that reports
        /// HasChildren, so one call with 0 walks the whole tree depth first. Existing nodes are
        /// reused by key and relabelled in place. A null or empty list returns before the pruning
        /// step, leaving that level's nodes as they are.
        /// </summary>
        private void PopulateCfgTreeView(int pid)
        {
            List<ConfigGroup> cfglist;
            TreeNodeCollection root = null;
            TreeNode pnode = null, node = null;
            string sKey = string.Empty;

            try
            {
                cfgTreeView.EndUpdate();

                if (pid == 0)
                {
                    root = cfgTreeView.Nodes;
                }
                else
                {
                    // If pid has no node in the tree, its children have nowhere to go and the call
                    // ends without asking rem.
                    pnode = FindCfgGroupNode(pid);
                    if (pnode == null)
                    {
                        return;
                    }

                    root = pnode.Nodes;
                }

                cfglist = rem.ConfigGroup_GetList(pid);
                if (cfglist == null || cfglist.Count < 1)
                {
                    return;
                }

                // BeginUpdate suspends redraw while this level is pruned and filled; the finally
                // ends it even when an exception is caught.
                cfgTreeView.BeginUpdate();

                // The level is copied to an array first because removing nodes from the collection
                // while enumerating it would invalidate the enumerator. A node is pruned when its
                // tagged ConfigGroup is not in the fresh list, and the match goes through
                // ConfigGroup's Equals.
                TreeNode[] nodes = new TreeNode[root.Count];
                root.CopyTo(nodes, 0);
                foreach (TreeNode tn in nodes)
                {
                    var cfg = tn.Tag as ConfigGroup;
                    if (!cfglist.Contains(cfg))
                    {
                        root.Remove(tn);
                    }
                }

                foreach (ConfigGroup cfg in cfglist)
                {
                    sKey = cfg.Id.ToString();

                    // Three filters keep groups out of the tree and out of the recursion: any type
                    // whose enum value is greater than ThinClient, a thin client without children,
                    // and the templates root. These groups can still appear as rows in the list
                    // view, which is why the multi-item drop checks CfgGroupNodeExists before
                    // moving a node.
                    if (cfg.Type > ConfigGroupType.ThinClient)
                    {
                        continue;
                    }

                    if (cfg.Type == ConfigGroupType.ThinClient && !cfg.HasChildren)
                    {
                        continue;
                    }

                    if (cfg.Type == ConfigGroupType.TemplateRoot)
                    {
                        continue;
                    }

                    // root.ContainsKey only looks at this one level, so a group that moved to
                    // another parent gets a new node here, and its old node goes only when the old
                    // parent's level is pruned.
                    if (root.ContainsKey(sKey))
                    {
                        node = root[sKey];
                        // Label example: QName "Sales" with Count 12 shows as "Sales (12)". The
                        // image index is the numeric group type, so the tree's image list is
                        // indexed by ConfigGroupType.
                        node.Text = string.Format("{0} ({1})", cfg.QName, cfg.Count);
                        node.ImageIndex = (int)cfg.Type;
                    }
                    else
                    {
                        node = root.Add(sKey, string.Format("{0} ({1})", cfg.QName, cfg.Count), (int)cfg.Type);
                    }
                    // Tag is set to the fresh object on every pass; the selection, context menu
                    // and drag handlers read the group back from Tag.
                    node.Tag = cfg;

                    if (cfg.HasChildren)
                    {
                        // The recursive call finds this child's node again with FindCfgGroupNode,
                        // which searches the whole tree by id.
                        PopulateCfgTreeView(cfg.Id);
                    }
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating client configuration tree. (" + ex.Message + ")",
                    "Client Configuration Tree Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The dispose check lets a refresh that ends while the control is being torn down
                // finish quietly, together with the empty catches for ObjectDisposedException and
                // ThreadAbortException.
                if (!cfgTreeView.Disposing && !cfgTreeView.IsDisposed)
                {
                    cfgTreeView.EndUpdate();
                }
            }
        }

        /// <summary>
        /// True when a node keyed by id exists at any depth; Find with searchAllChildren set to
        /// true walks every level.
        /// </summary>
        private bool CfgGroupNodeExists(int id)
        {
            return cfgTreeView.Nodes.Find(id.ToString(), true).Length > 0;
        }

        /// <summary>
        /// Returns the first node keyed by id at any depth, or null when there is none or the
        /// search throws, in which case the exception is logged.
        /// </summary>
        private TreeNode FindCfgGroupNode(int id)
        {
            TreeNode[] tna = null;

            try
            {
                tna = cfgTreeView.Nodes.Find(id.ToString(), true);
                if (tna.Length > 0)
                {
                    return tna[0];
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }

            return null;
        }

        /// <summary>
        /// Makes group id the current group for both panes: selects its tree node, records
        /// lvConfigGroupId and currentCfgGroup, and fills the list. Refreshes are cancelled first
        /// so that no refresh task or manual refresh is running during the switch. Nothing happens
        /// when id has no tree node.
        /// </summary>
        private void SelectCfgGroupNode(int id)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                if (IsRefreshTaskActive())
                {
                    CancelRefreshTask();
                }

                if (IsManuallyRefreshing())
                {
                    CancelManualRefresh();
                }

                var node = FindCfgGroupNode(id);
                if (node != null)
                {
                    cfgTreeView.SelectedNode = node;

                    lvConfigGroupId = id;
                    currentCfgGroup = node.Tag as ConfigGroup;

                    // A cache hit fills the list without calling rem, and the return still runs
                    // the finally that restores the cursor. A cached null falls through to a fresh
                    // load.
                    lock (configGroupMap)
                    {
                        List<ConfigGroup> grouplist = null;
                        if (configGroupMap.TryGetValue(lvConfigGroupId, out grouplist))
                        {
                            if (grouplist != null)
                            {
                                cfgObjectListView.SetObjects(grouplist, true);
                                return;
                            }
                        }
                    }

                    // On a miss, UpdateCfgListView sets lvConfigGroupId again, loads the list from
                    // rem and stores it in configGroupMap for the next selection.
                    UpdateCfgListView(id);
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Same as the id overload, but starts from a node already in the tree, so no lookup is
        /// needed and setting the tree selection is left to the caller. Nodes without a ConfigGroup
        /// tag are ignored.
        /// </summary>
        private void SelectCfgGroupNode(TreeNode node)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                ConfigGroup cfg = node.Tag as ConfigGroup;
                if (cfg != null)
                {
                    if (IsRefreshTaskActive())
                    {
                        CancelRefreshTask();
                    }

                    if (IsManuallyRefreshing())
                    {
                        CancelManualRefresh();
                    }

                    lvConfigGroupId = cfg.Id;
                    currentCfgGroup = cfg;

                    lock (configGroupMap)
                    {
                        List<ConfigGroup> grouplist = null;
                        if (configGroupMap.TryGetValue(lvConfigGroupId, out grouplist))
                        {
                            cfgObjectListView.SetObjects(grouplist, true);
                            return;
                        }
                    }

                    UpdateCfgListView(cfg.Id);
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Expands the node for id, re-posting itself to the UI thread when needed; an unknown id
        /// is ignored.
        /// </summary>
        private void ExpandCfgGroupNode(int id)
        {
            if (cfgTreeView.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    ExpandCfgGroupNode(id);
                }));
                return;
            }

            TreeNode node = null;

            try
            {
                node = FindCfgGroupNode(id);
                if (node != null)
                {
                    node.Expand();
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Removes every node keyed by id. It is called from ProgressDialogBox worker threads, so
        /// it re-posts itself with BeginInvoke, and the removal may run on the UI thread after the
        /// worker has already moved on.
        /// </summary>
        private void RemoveCfgGroupNode(int id)
        {
            if (cfgTreeView.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    RemoveCfgGroupNode(id);
                }));
                return;
            }

            try
            {
                var tna = cfgTreeView.Nodes.Find(id.ToString(), true);
                foreach (var node in tna)
                {
                    node.Parent.Nodes.Remove(node);
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Re-parents the node for id under the node for npid on the UI thread. The node object is
        /// kept, so its Tag, children and expansion come along. Nothing changes when either node is
        /// missing.
        /// </summary>
        private void MoveCfgGroupNode(int id, int npid)
        {
            if (cfgTreeView.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    MoveCfgGroupNode(id, npid);
                }));
                return;
            }

            TreeNode[] tna = null;
            TreeNode[] pna = null;

            try
            {
                tna = cfgTreeView.Nodes.Find(id.ToString(), true);
                if (tna.Length > 0)
                {
                    pna = cfgTreeView.Nodes.Find(npid.ToString(), true);
                    if (pna.Length > 0)
                    {
                        tna[0].Parent.Nodes.Remove(tna[0]);
                        pna[0].Nodes.Add(tna[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Deletes the group selected in the tree after confirmation, then restores a tree
        /// selection.
        /// </summary>
        private void DeleteCfgGroupTree()
        {
            bool selectionChanged = false;
            ConfigGroup group = null;

            if (cfgTreeView.SelectedNode == null)
            {
                return;
            }

            // prevSelectedCfgNode holds the node that was selected before a right-click, as set in
            // cfgTreeView_MouseUp. When there is none, or it is the node being deleted, the parent
            // becomes the restore target, and selectionChanged marks that the list must be
            // reloaded for it.
            if (prevSelectedCfgNode == null || prevSelectedCfgNode == cfgTreeView.SelectedNode)
            {
                prevSelectedCfgNode = cfgTreeView.SelectedNode.Parent;
                selectionChanged = true;
            }

            // Groups with ParentId 0 sit at the top level and are not deleted here; pressing
            // Delete on one only runs the selection restore below.
            if (null != (group = cfgTreeView.SelectedNode.Tag as ConfigGroup) && 
                group.ParentId != 0 &&
                DialogResult.OK == MessageDialog.ShowDeleteItem(group.QName))
            {
                ProgressDialogBox progDialog = new ProgressDialogBox(null, "Deleting client configuration '{0}'...", group.QName);
                // DoWork runs on a worker thread. RemoveCfgGroupNode marshals itself to the UI
                // thread, and UpdateCfgView is called directly from the worker.
                progDialog.DoWork += (workSender, workArgs) =>
                {
                    rem.ConfigGroup_DeleteGroup(group.Id);
                    RemoveCfgGroupNode(group.Id);
                    UpdateCfgView();
                };
                progDialog.ShowDialog();
            }

            // Setting SelectedNode from code raises AfterSelect with TreeViewAction.Unknown, which
            // cfgTreeView_AfterSelect does not use to load the list, so SelectCfgGroupNode is
            // called explicitly when the parent was chosen as the fallback.
            if (prevSelectedCfgNode != null)
            {
                cfgTreeView.SelectedNode = prevSelectedCfgNode;
                if (selectionChanged)
                {
                    SelectCfgGroupNode(prevSelectedCfgNode);
                }
                prevSelectedCfgNode = null;
            }
        }

        /// <summary>
        /// Deletes the groups selected in the list view after confirmation. The first branch
        /// handles one selected object; when SelectedObject is null while objects are selected, the
        /// selection is handled as several items.
        /// </summary>
        private void DeleteCfgGroup()
        {
            if (cfgObjectListView.SelectedObjects.Count > 0)
            {
                if (cfgObjectListView.SelectedObject != null)
                {
                    ConfigGroup group = cfgObjectListView.SelectedObject as ConfigGroup;
                    if (DialogResult.OK == MessageDialog.ShowDeleteItem(group.QName))
                    {
                        // Refreshes are cancelled before the delete so that no refresh task or
                        // manual refresh runs while the data is changing.
                        if (IsRefreshTaskActive())
                        {
                            CancelRefreshTask();
                        }

                        if (IsManuallyRefreshing())
                        {
                            CancelManualRefresh();
                        }

                        ProgressDialogBox progDialog = new ProgressDialogBox(null, "Deleting client configuration '{0}'...", group.QName);
                        progDialog.DoWork += (workSender, workArgs) =>
                        {
                            rem.ConfigGroup_DeleteGroup(group.Id);
                            // Invoke, unlike BeginInvoke, blocks the worker until the list row,
                            // tree node and view updates have run on the UI thread.
                            Invoke(new MethodInvoker(() =>
                            {
                                cfgObjectListView.RemoveObject(group);
                                RemoveCfgGroupNode(group.Id);
                                UpdateCfgView();
                            }));
                        };
                        progDialog.ShowDialog();
                    }
                }
                else
                {
                    if (DialogResult.OK == MessageDialog.ShowDeleteItems(cfgObjectListView.SelectedObjects.Count))
                    {
                        if (IsRefreshTaskActive())
                        {
                            CancelRefreshTask();
                        }

                        if (IsManuallyRefreshing())
                        {
                            CancelManualRefresh();
                        }

                        var selected = cfgObjectListView.SelectedObjects;
                        ProgressDialogBox progDialog = new ProgressDialogBox("Deleting client configurations...");
                        progDialog.DoWork += (workSender, workArgs) =>
                        {
                            // The selection is read on the UI thread before the worker starts.
                            // If one server delete throws, the rest of the selection is not
                            // deleted.
                            foreach (ConfigGroup group in selected)
                            {
                                // Each group's name is shown while it is deleted.
                                // RemoveCfgGroupNode posts its tree removal to the UI thread while
                                // the loop goes on.
                                progDialog.UpdateMessage("Deleting client configuration '" + group.QName + "'...");
                                rem.ConfigGroup_DeleteGroup(group.Id);
                                RemoveCfgGroupNode(group.Id);
                            }
                            Invoke(new MethodInvoker(() =>
                            {
                                // All list rows are removed in one call, reached only after every
                                // delete in the loop has returned.
                                cfgObjectListView.RemoveObjects(selected);
                                UpdateCfgView();
                            }));
                        };
                        progDialog.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Handled on key-up, so holding Delete down triggers one delete per release.
        /// </summary>
        private void cfgTreeView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteCfgGroupTree();
            }
        }

        /// <summary>
        /// A right-click records the tree as currentCtrl even over empty space; over a node it
        /// selects that node and opens the group's context menu. The old selection is kept in
        /// prevSelectedCfgNode so that DeleteCfgGroupTree can return to it after a menu action.
        /// </summary>
        private void cfgTreeView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                currentCtrl = cfgTreeView;
            }

            Point tvPnt = new Point(e.X, e.Y);
            TreeNode node = cfgTreeView.GetNodeAt(tvPnt);
            if (node == null)
            {
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                prevSelectedCfgNode = cfgTreeView.SelectedNode;
                // Assigning SelectedNode here raises AfterSelect with an unknown action, so the
                // list is not reloaded just for the right-click.
                cfgTreeView.SelectedNode = node;

                ConfigGroup cfg;
                if (null != (cfg = node.Tag as ConfigGroup))
                {
                    InitCfgContextMenu(cfg);
                    cfgContextMenuStrip.Show(cfgTreeView, tvPnt);
                }
            }
        }

        private void cfgTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // SelectedImageIndex is copied from ImageIndex so a node keeps its type icon while
            // selected.
            e.Node.SelectedImageIndex = e.Node.ImageIndex;

            ConfigGroup cfg;
            if (null != (cfg = e.Node.Tag as ConfigGroup))
            {
                currentCfgGroup = cfg;
            }

            // Only selections made by mouse or keyboard load the list and expand the node;
            // selections made in code only update currentCfgGroup.
            if (e.Action == TreeViewAction.ByMouse || e.Action == TreeViewAction.ByKeyboard)
            {
                SelectCfgGroupNode(e.Node);
                e.Node.Expand();
            }
        }

        /// <summary>
        /// Remembers the selection before a collapse so that AfterCollapse can tell whether it was
        /// hidden inside the collapsed branch.
        /// </summary>
        private void cfgTreeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            prevSelectedCfgNode = cfgTreeView.SelectedNode;
        }

        private void cfgTreeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            // If the remembered node is no longer visible, it lay inside the collapsed branch, so
            // the list switches to the collapsed node's children. When it is still visible,
            // prevSelectedCfgNode stays set, and DeleteCfgGroupTree will then use it as its
            // restore target.
            if (prevSelectedCfgNode != null && !prevSelectedCfgNode.IsVisible)
            {
                SelectCfgGroupNode(e.Node);
                prevSelectedCfgNode = null;
            }
        }

        /// <summary>
        /// Starts a move drag whose data is the TreeNode itself; DragOver and DragDrop read it back
        /// by the TreeNode type name.
        /// </summary>
        private void cfgTreeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Item != null)
            {
                cfgTreeView.DoDragDrop(e.Item, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Runs repeatedly while a drag is over the tree. The payload is either a TreeNode from
        /// this tree or a List&lt;ConfigGroup&gt;. The node under the cursor is a valid target when
        /// its Name parses as a group id. That target is highlighted and tracked in
        /// dragHoverCfgNode, and Move is allowed only when rem.ConfigGroup_CanMoveGroup approves;
        /// every other path falls through to None at the end.
        /// </summary>
        private void cfgTreeView_DragOver(object sender, DragEventArgs e)
        {
            TreeNode dragNode = null;
            List<ConfigGroup> dragList = null;

            try
            {
                // DragEventArgs coordinates are in screen space, so they are converted to tree
                // client coordinates before the hit test.
                Point targetPoint = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));
                TreeNode targetNode = ((TreeView)sender).GetNodeAt(targetPoint);

                if (e.Data.GetDataPresent(typeof(System.Windows.Forms.TreeNode).FullName))
                {
                    dragNode = (TreeNode)e.Data.GetData(typeof(System.Windows.Forms.TreeNode).FullName);
                }

                if (e.Data.GetDataPresent(typeof(System.Collections.Generic.List<ConfigGroup>).FullName))
                {
                    dragList = (List<ConfigGroup>)e.Data.GetData(typeof(System.Collections.Generic.List<ConfigGroup>).FullName);
                }

                int destGrpId = 0;
                if (targetNode != null && int.TryParse(targetNode.Name, out destGrpId))
                {
                    // The first target gets the hover colour. Moving to another node restores the
                    // previous node's colours before highlighting the new one, so at most one node
                    // is highlighted.
                    if (dragHoverCfgNode == null)
                    {
                        targetNode.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
                        dragHoverCfgNode = targetNode;
                    }
                    else if (dragHoverCfgNode != targetNode)
                    {
                        dragHoverCfgNode.BackColor = System.Drawing.SystemColors.Window;
                        dragHoverCfgNode.ForeColor = System.Drawing.SystemColors.WindowText;
                        targetNode.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
                        dragHoverCfgNode = targetNode;
                    }

                    int dragGrpId = 0;
                    if (dragNode != null && int.TryParse(dragNode.Name, out dragGrpId))
                    {
                        // rem is asked on every DragOver event, so each mouse movement over a
                        // target costs one call.
                        if (rem.ConfigGroup_CanMoveGroup(dragGrpId, destGrpId))
                        {
                            e.Effect = DragDropEffects.Move;
                            return;
                        }
                    }
                    else if (dragList != null && dragList.Count > 0)
                    {
                        // For a list, only the first group is checked here; the drop handler
                        // checks each group again before moving it.
                        if (rem.ConfigGroup_CanMoveGroup(dragList[0].Id, destGrpId))
                        {
                            e.Effect = DragDropEffects.Move;
                            return;
                        }
                    }
                }
                else
                {
                    // Over empty space, or over a node whose name is not an id, the last
                    // highlighted node is painted back to normal colours.
                    if (dragHoverCfgNode != null)
                    {
                        dragHoverCfgNode.BackColor = System.Drawing.SystemColors.Window;
                        dragHoverCfgNode.ForeColor = System.Drawing.SystemColors.WindowText;
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }

            // Reached after each rejection and after an exception, so a disallowed or unknown
            // target shows the no-drop cursor.
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Clears the hover colours when the drag leaves the tree.
        /// </summary>
        private void cfgTreeView_DragLeave(object sender, EventArgs e)
        {
            if (dragHoverCfgNode != null)
            {
                dragHoverCfgNode.BackColor = System.Drawing.SystemColors.Window;
                dragHoverCfgNode.ForeColor = System.Drawing.SystemColors.WindowText;
            }
        }

        /// <summary>
        /// Escape aborts the drag and clears the hover colour here, since no DragDrop follows to do
        /// it.
        /// </summary>
        private void cfgTreeView_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
                if (dragHoverCfgNode != null)
                {
                    dragHoverCfgNode.BackColor = System.Drawing.SystemColors.Window;
                }
            }
        }

        /// <summary>
        /// Performs the move allowed in DragOver. A TreeNode payload moves one group; a
        /// List&lt;ConfigGroup&gt; payload moves each entry that rem still allows. Both run the rem
        /// calls in a ProgressDialogBox worker that holds cfgViewMutex and fetches the
        /// destination's child list into configGroupMap again, then call UpdateCfgView after
        /// ShowDialog returns.
        /// </summary>
        private void cfgTreeView_DragDrop(object sender, DragEventArgs e)
        {
            int destGrpId = 0;
            TreeNode dragNode = null;
            List<ConfigGroup> dragList = null;
            ProgressDialogBox progDialog = null;

            try
            {
                Cursor = Cursors.WaitCursor;

                Point targetPoint = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));
                TreeNode targetNode = ((TreeView)sender).GetNodeAt(targetPoint);

                if (e.Data.GetDataPresent(typeof(System.Windows.Forms.TreeNode).FullName))
                {
                    dragNode = (TreeNode)e.Data.GetData(typeof(System.Windows.Forms.TreeNode).FullName);
                }

                if (e.Data.GetDataPresent(typeof(System.Collections.Generic.List<ConfigGroup>).FullName))
                {
                    dragList = (List<ConfigGroup>)e.Data.GetData(typeof(System.Collections.Generic.List<ConfigGroup>).FullName);
                }

                destGrpId = 0;
                if (targetNode != null && int.TryParse(targetNode.Name, out destGrpId))
                {
                    int dragGrpId = 0;
                    if (dragNode != null && int.TryParse(dragNode.Name, out dragGrpId))
                    {
                        // The move permission is checked again at drop time, not only in DragOver.
                        if (rem.ConfigGroup_CanMoveGroup(dragGrpId, destGrpId))
                        {
                            if (IsRefreshTaskActive())
                            {
                                CancelRefreshTask();
                            }

                            if (IsManuallyRefreshing())
                            {
                                CancelManualRefresh();
                            }

                            progDialog = new ProgressDialogBox("Moving configuration entries...");
                            progDialog.DoWork += (workSender, workArgs) =>
                            {
                                // WaitOne has no timeout, so the worker waits for any other holder
                                // of cfgViewMutex to release it before moving.
                                if (cfgViewMutex.WaitOne())
                                {
                                    try
                                    {
                                        // cfg comes from the dragged node's Tag, and its ParentId
                                        // picks the cached list the group is removed from below.
                                        ConfigGroup cfg = dragNode.Tag as ConfigGroup;

                                        rem.ConfigGroup_MoveGroup(dragGrpId, destGrpId);
                                        // This runs on the worker thread, so MoveCfgGroupNode
                                        // posts the tree change to the UI thread.
                                        MoveCfgGroupNode(dragGrpId, destGrpId);

                                        lock (configGroupMap)
                                        {
                                            // The group is removed from its old parent's cached list
                                            // when one is cached, and the destination list is fetched
                                            // again.
                                            List<ConfigGroup> oldList;
                                            if (configGroupMap.TryGetValue(cfg.ParentId, out oldList) && oldList != null)
                                            {
                                                oldList.Remove(cfg);
                                            }
                                            configGroupMap[destGrpId] = rem.ConfigGroup_GetList(destGrpId);
                                        }
                                    }
                                    finally
                                    {
                                        try
                                        {
                                            cfgViewMutex.ReleaseMutex();
                                        }
                                        catch { }
                                    }
                                }
                            };
                            progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                            {
                                // A worker error is logged in the completion handler, since it is
                                // raised outside this method's try block.
                                if (doneArgs.Error != null)
                                    ConsoleLog.LogException(doneArgs.Error, true);
                            };
                            progDialog.ShowDialog();
                            UpdateCfgView();
                        }
                    }
                    else if (dragList != null && dragList.Count > 0)
                    {
                        if (IsRefreshTaskActive())
                        {
                            CancelRefreshTask();
                        }

                        if (IsManuallyRefreshing())
                        {
                            CancelManualRefresh();
                        }

                        // Progress runs from 0 to the number of dragged groups, with one step per
                        // group actually moved. Refused groups add no step, so with 5 dragged and
                        // 1 refused the bar makes 4 steps.
                        progDialog = new ProgressDialogBox("Moving configuration entries...") { Value = 0, Maximum = dragList.Count, Step = 1 };
                        progDialog.DoWork += (workSender, workArgs) =>
                        {
                            BackgroundWorker wrk = workSender as BackgroundWorker;

                            if (cfgViewMutex.WaitOne())
                            {
                                try
                                {
                                    foreach (ConfigGroup cfg in dragList)
                                    {
                                        if (rem.ConfigGroup_CanMoveGroup(cfg.Id, destGrpId))
                                        {
                                            rem.ConfigGroup_MoveGroup(cfg.Id, destGrpId);
                                            // Invoke runs synchronously on the UI thread. Groups
                                            // the tree filters out, such as thin clients without
                                            // children, have no node, so only existing nodes are
                                            // moved, while the row always leaves the current list.
                                            Invoke(new MethodInvoker(() =>
                                            {
                                                if (CfgGroupNodeExists(cfg.Id))
                                                {
                                                    MoveCfgGroupNode(cfg.Id, destGrpId);
                                                }
                                                cfgObjectListView.RemoveObject(cfg);
                                            }));
                                            wrk.ReportProgress(0, new ProgressState(1, true));
                                        }
                                    }

                                    // Fetching the destination's list once after the loop lets a
                                    // later selection of that group show the moved entries from
                                    // configGroupMap.
                                    configGroupMap[destGrpId] = rem.ConfigGroup_GetList(destGrpId);
                                }
                                finally
                                {
                                    try
                                    {
                                        cfgViewMutex.ReleaseMutex();
                                    }
                                    catch { }
                                }
                            }
                        };
                        progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                        {
                            if (doneArgs.Error != null)
                                ConsoleLog.LogException(doneArgs.Error, true);
                        };
                        progDialog.ShowDialog();
                        UpdateCfgView();
                    }

                    // Once a move branch has finished, the drop target's hover colour is reset;
                    // this is skipped when the target is not an id node.
                    targetNode.BackColor = System.Drawing.SystemColors.Window;
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
            finally
            {
                try
                {
                    cfgViewMutex.ReleaseMutex();
                }
                catch { }

                // Complete runs whenever a dialog was created, including when an exception ended
                // the handler early.
                if (progDialog != null)
                {
                    progDialog.Complete();
                }

                Cursor = Cursors.Default;
            }
        }
        #endregion

        #region Client Configuration List View Management
        /// <summary>
        /// Switches the list view mode and keeps the three menu check marks in step: exactly one is
        /// checked for LargeIcon, Details or Tile, and none for any other mode.
        /// </summary>
        private void SetConfigListViewType(View view)
        {
            cfgObjectListView.View = view;

            cfgIconViewToolStripMenuItem.Checked = view == View.LargeIcon;
            cfgDetailViewToolStripMenuItem.Checked = view == View.Details;
            cfgTileViewToolStripMenuItem.Checked = view == View.Tile;
        }

        /// <summary>
        /// The split button cycles Details, then LargeIcon, then Tile, then Details again; in any
        /// other mode a click does nothing.
        /// </summary>
        private void cfgViewTypeToolStripSplitButton_ButtonClick(object sender, EventArgs e)
        {
            if (cfgObjectListView.View == View.Details)
            {
                SetConfigListViewType(View.LargeIcon);
            }
            else if (cfgObjectListView.View == View.LargeIcon)
            {
                SetConfigListViewType(View.Tile);
            }
            else if (cfgObjectListView.View == View.Tile)
            {
                SetConfigListViewType(View.Details);
            }
        }

        private void cfgIconViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetConfigListViewType(View.LargeIcon);
        }

        private void cfgDetailViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetConfigListViewType(View.Details);
        }

        private void cfgTileViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetConfigListViewType(View.Tile);
        }

        /// <summary>
        /// Value for the type column and the name column's icon. Thin clients with a Platform above
        /// 0 map past the plain type numbers; with Platform 2 the result is the ThinClient value
        /// plus 6. Every other group returns its plain type number.
        /// </summary>
        private object ConfigGroupTypeGetter(object row)
        {
            ConfigGroup cfg = row as ConfigGroup;
            if (cfg.Type == ConfigGroupType.ThinClient && (int)cfg.Platform > 0)
            {
                return (int)cfg.Type + 4 + (int)cfg.Platform;
            }
            else
            {
                return (int)cfg.Type;
            }
        }

        /// <summary>
        /// Text for the type column. The value comes from ConfigGroupTypeGetter, so for a thin
        /// client with a platform the shifted number is cast back to ConfigGroupType. The label is
        /// whichever listed member has that number, or Other when none matches.
        /// </summary>
        private string ConfigGroupTypeToString(object value)
        {
            ConfigGroupType type = (ConfigGroupType)value;
            switch (type)
            {
                case ConfigGroupType.ThinClientsRoot:
                    return "Thin Clients Root";
                case ConfigGroupType.DomainRoot:
                    return "Domain/Roaming Users Root";
                case ConfigGroupType.TemplateRoot:
                    return "Templates Root";
                case ConfigGroupType.ThinClientGroup:
                    return "Thin Client Group Configuration";
                case ConfigGroupType.AutoConfigGroup:
                    return "Automatic Group Configuration";
                case ConfigGroupType.Domain:
                    return "Domain/Roaming User Group Configuration";
                case ConfigGroupType.ThinClient:
                    return "Thin Client Configuration";
                case ConfigGroupType.LocalUser:
                    return "Local User Configuration";
                case ConfigGroupType.DomainUser:
                    return "Domain User Configuration";
                case ConfigGroupType.RoamingUser:
                    return "Roaming User Configuration";
                case ConfigGroupType.Template:
                    return "Template Configuration";
                case ConfigGroupType.ConfigurationWindows:
                    return "Windows Configuration";
                case ConfigGroupType.ConfigurationLinuxDebian:
                    return "Linux Configuration";
                case ConfigGroupType.ConfigurationLinuxWinCE:
                    return "Windows CE Configuration";
                default:
                    return "Other";
            }
        }

        /// <summary>
        /// The name column's icon and the type column's value share ConfigGroupTypeGetter, so the
        /// icon index and the type text come from the same number. The first sort is ascending on
        /// the column returned by tcObjectListView.GetColumn(1).
        /// </summary>
        private void InitCfgObjectListView()
        {
            cfgGroupNameOlvColumn.ImageGetter = this.ConfigGroupTypeGetter;
            cfgGroupTypeOlvColumn.AspectGetter = this.ConfigGroupTypeGetter;
            cfgGroupTypeOlvColumn.AspectToStringConverter = this.ConfigGroupTypeToString;

            cfgObjectListView.PrimarySortColumn = tcObjectListView.GetColumn(1);
            cfgObjectListView.PrimarySortOrder = SortOrder.Ascending;
        }

        /// <summary>
        /// Reloads the children of the group already held in lvConfigGroupId.
        /// </summary>
        private void UpdateCfgListView()
        {
            PopulateCfgListView(false);
        }

        /// <summary>
        /// Points the list at grpid before loading; SelectCfgGroupNode uses this to fill the cache
        /// on a miss.
        /// </summary>
        private void UpdateCfgListView(int grpid)
        {
            lvConfigGroupId = grpid;
            PopulateCfgListView(true);
        }

        /// <summary>
        /// Loads the children of lvConfigGroupId from rem, stores them in configGroupMap even when
        /// null, and shows a non-null result. While showConfigView is false nothing happens, and
        /// the cache is not touched either.
        /// </summary>
        private void PopulateCfgListView(bool bClear)
        {
            if (!showConfigView)
            {
                return;
            }

            List<ConfigGroup> grouplist = null;

            try
            {
                grouplist = rem.ConfigGroup_GetList(lvConfigGroupId);

                // The write is locked because the selection and move handlers read and change
                // configGroupMap under the same lock.
                lock (configGroupMap)
                {
                    configGroupMap[lvConfigGroupId] = grouplist;
                }

                if (grouplist != null)
                {
                    cfgObjectListView.SetObjects(grouplist, true);
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating client configuration list. (" + ex.Message + ")",
                    "Client Configuration List Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // EndUpdate is skipped while the control is being disposed, as in the tree
                // refresh.
                if (!cfgObjectListView.Disposing && !cfgObjectListView.IsDisposed)
                {
                    cfgObjectListView.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Any change to the list's items reruns the selection-changed handler with null arguments,
        /// so whatever it derives from the selection is worked out again after rows are added or
        /// removed.
        /// </summary>
        private void cfgObjectListView_ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            cfgObjectListView_SelectionChanged(null, null);
        }

        private void cfgObjectListView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteCfgGroup();
            }
        }

        /// <summary>
        /// Picks the right-click menu: one selected group opens the per-group menu and becomes
        /// currentCfgGroup, several selected open the multi-item menu, and no selection shows
        /// nothing. currentCtrl is set on every right-click, even when no menu opens.
        /// </summary>
        private void cfgObjectListView_MouseUp(object sender, MouseEventArgs e)
        {
            System.Windows.Forms.ContextMenuStrip cms = null;

            if (e.Button == MouseButtons.Right)
            {
                currentCtrl = cfgObjectListView;
                if (cfgObjectListView.SelectedObject != null)
                {
                    ConfigGroup cfg = cfgObjectListView.SelectedObject as ConfigGroup;
                    if (cfg != null)
                    {
                        InitCfgContextMenu(cfg);
                        currentCfgGroup = cfg;
                        cms = cfgContextMenuStrip;
                    }
                }
                else if (cfgObjectListView.SelectedObjects.Count > 1)
                {
                    cms = cfgMultipleContextMenuStrip;
                }

                if (cms != null)
                {
                    cms.Show(cfgObjectListView, e.Location);
                }
            }
        }

        /// <summary>
        /// A left double-click on a row opens leaf configurations in the editor: domain, local and
        /// roaming users, templates, and thin clients that rem reports as childless. Any other
        /// group is opened as a folder. When showConfigView is set, UpdateCfgListView caches the
        /// group's children under cfg.Id, so the following SelectCfgGroupNode finds them in
        /// configGroupMap, as long as the group has a tree node.
        /// </summary>
        private void cfgObjectListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            OlvListViewHitTestInfo info = cfgObjectListView.OlvHitTest(e.X, e.Y);
            if (e.Button == MouseButtons.Left &&
                info != null)
            {
                ConfigGroup cfg;
                if (null != (cfg = info.RowObject as ConfigGroup))
                {
                    // Thin clients are checked with rem.ConfigGroup_HasChild here, not with the
                    // HasChildren flag that the tree filter reads.
                    if (cfg.Type == ConfigGroupType.DomainUser ||
                        cfg.Type == ConfigGroupType.LocalUser ||
                        cfg.Type == ConfigGroupType.RoamingUser ||
                        cfg.Type == ConfigGroupType.Template ||
                        (cfg.Type == ConfigGroupType.ThinClient && !rem.ConfigGroup_HasChild(cfg.Id)))
                    {
                        EditConfiguration(cfg.Id, false);
                    }
                    else
                    {
                        UpdateCfgListView(cfg.Id);
                        SelectCfgGroupNode(cfg.Id);
                    }
                }
            }
        }
        #endregion
    }
}
