/*
 * Handles drag-and-drop moves and the context-menu actions for configuration groups shown in a
 * list view and a tree view. A drag packs the selected ConfigGroup objects, or carries a tree
 * node. CanDrop asks the server object rem whether the move is allowed. DragDrop then runs the
 * move on a progress dialog's worker while holding cfgViewMutex, updates the tree and
 * configGroupMap, and redraws through UpdateCfgView. The menu handlers show or hide items by group
 * type and take their target from the tree selection or from currentCfgGroup. They re-show a modal
 * form until the input is accepted or cancelled, write through rem, refresh the view and put back
 * prevSelectedCfgNode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using System.ComponentModel;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Common;
using System.Runtime.Serialization.Formatters.Soap;
using System.ServiceProcess;
using System.DirectoryServices;
using Brimelio.Manager.Client;
using System.ServiceModel;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Console
{
    public partial class SnapinControl : UserControl, Microsoft.ManagementConsole.IFormViewControl
    {
        /// <summary>
        /// Starts a move-only drag carrying every selected row as a List&lt;ConfigGroup&gt;.
        /// CanDrop and DragDrop recognise this payload by that type's full name. Any exception is
        /// logged and no drag starts.
        /// </summary>
        private void cfgObjectListView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            try
            {
                // The data format name comes from the object's type, List<ConfigGroup>, which is
                // the FullName the drop handlers query. Wrapping the selection in a new list keeps
                // the payload separate from the view's own selection collection.
                cfgObjectListView.DoDragDrop(new List<ConfigGroup>((sender as Controls.ObjectListView).SelectedObjects.ToArray<ConfigGroup>()),
                    DragDropEffects.Move);
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Sets the drop effect while a drag passes over the list. It returns Move as soon as the
        /// server allows the move, and otherwise falls through to None. Two payloads are accepted:
        /// a TreeNode dragged from the tree, or the list view's own List&lt;ConfigGroup&gt;.
        /// </summary>
        private void cfgObjectListView_CanDrop(object sender, Controls.OlvDropEventArgs e)
        {
            IDataObject iddo = (IDataObject)e.DataObject;
            ConfigGroup destinationConfigGroup = null;
            try
            {
                // For a tree node, the dragged group's id is read from the node's Name, not its
                // Tag. A Name that does not parse as an int leaves the effect at None.
                if (iddo.GetDataPresent(typeof(TreeNode).FullName))
                {
                    TreeNode node = (TreeNode)iddo.GetData(typeof(TreeNode).FullName);
                    int dragConfigGrpID;

                    if (int.TryParse(node.Name, out dragConfigGrpID))
                    {
                        // Over a row, the target is that row's ConfigGroup. Over empty space, the
                        // target is lvConfigGroupId, the group whose children the list shows, so a
                        // node can be dropped into the current folder.
                        if (e.DropTargetItem != null)
                        {
                            destinationConfigGroup = e.DropTargetItem.RowObject as ConfigGroup;
                            if (destinationConfigGroup != null
                                && rem.ConfigGroup_CanMoveGroup(dragConfigGrpID, destinationConfigGroup.Id))
                            {
                                e.Effect = DragDropEffects.Move;
                                return;
                            }
                        }
                        else if (rem.ConfigGroup_CanMoveGroup(dragConfigGrpID, lvConfigGroupId))
                        {
                            e.Effect = DragDropEffects.Move;
                            return;
                        }
                    }
                }
                else if (iddo.GetDataPresent(typeof(List<ConfigGroup>).FullName)
                    && cfgObjectListView.SelectedObjects.Count > 0)
                {
                    // For a drag from the list itself, empty space is not a valid target, and only
                    // the first selected item is checked against the destination. DragDrop later
                    // checks each item again.
                    destinationConfigGroup = e.DropTargetItem == null ? null : e.DropTargetItem.RowObject as ConfigGroup;
                    if (destinationConfigGroup != null
                        && rem.ConfigGroup_CanMoveGroup((cfgObjectListView.SelectedObjects[0] as ConfigGroup).Id, destinationConfigGroup.Id))
                    {
                        e.Effect = DragDropEffects.Move;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }

            // Reached when no branch returned early or when an exception was caught, so any failed
            // check or error shows the drag as not allowed.
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Performs the move when a drag is dropped on the list. The destination is found by
        /// hit-testing the drop point. A tree-node payload moves one group to the row under the
        /// cursor, or into lvConfigGroupId over empty space. A list payload moves each dragged item
        /// that the server allows into the row under the cursor, and does nothing over empty space.
        /// </summary>
        private void cfgObjectListView_DragDrop(object sender, DragEventArgs e)
        {
            ConfigGroup dragConfigGroup, destinationConfigGroup;
            Point clientPoint;
            Controls.OlvListViewHitTestInfo hitTest;
            TreeNode dragNode = null;
            List<ConfigGroup> dragList = null;

            Controls.ProgressDialogBox pdf = null;

            try
            {
                this.Cursor = Cursors.WaitCursor;

				// DragEventArgs gives screen coordinates, and OlvHitTest needs client coordinates.
				// For example, a drop at screen (500, 300) on a list whose origin is at screen
				// (400, 200) is tested at (100, 100).
				clientPoint = cfgObjectListView.PointToClient(new Point(e.X, e.Y));

                hitTest = cfgObjectListView.OlvHitTest(clientPoint.X, clientPoint.Y);


                // In this path the group comes from the node's Tag. CanDrop parsed the Name
                // instead.
                if (e.Data.GetDataPresent(typeof(TreeNode).FullName))
                {
                    dragNode = (TreeNode)e.Data.GetData(typeof(TreeNode).FullName);
                    if (dragNode != null)
                    {
                        dragConfigGroup = dragNode.Tag as ConfigGroup;
                        if (null != dragConfigGroup)
                        {
                            // The move is checked with the server again at drop time, since the
                            // outcome of CanDrop is not carried over.
                            destinationConfigGroup = hitTest.RowObject as ConfigGroup;
                            if (null != destinationConfigGroup)
                            {
                                if (rem.ConfigGroup_CanMoveGroup(dragConfigGroup.Id, destinationConfigGroup.Id))
                                {
                                    // Any scheduled or manual refresh is cancelled before the move
                                    // starts. UpdateCfgView redraws the view once the dialog
                                    // returns.
                                    if (IsRefreshTaskActive())
                                    {
                                        CancelRefreshTask();
                                    }
                                    if (IsManuallyRefreshing())
                                    {
                                        CancelManualRefresh();
                                    }

                                    // The server call and the local bookkeeping run in the
                                    // dialog's DoWork handler. An exception there surfaces through
                                    // RunWorkerCompleted, not through this method's catch.
                                    pdf = new Controls.ProgressDialogBox("Moving configuration entries...");
                                    pdf.DoWork += delegate (object workSender, DoWorkEventArgs workArgs)
                                    {
                                        // cfgViewMutex serialises the move with other code that
                                        // uses the same mutex for the view data. The release sits
                                        // in the inner finally, so it happens even if the server
                                        // call throws.
                                        if (cfgViewMutex.WaitOne())
                                        {
                                            try
                                            {
                                                rem.ConfigGroup_MoveGroup(dragConfigGroup.Id, destinationConfigGroup.Id);

                                                // The tree only holds nodes that have been loaded. A
                                                // node is re-parented only if it exists, and
                                                // otherwise it appears when its new parent is
                                                // loaded.
                                                if (CfgGroupNodeExists(dragConfigGroup.Id))
                                                {
                                                    MoveCfgGroupNode(dragConfigGroup.Id, destinationConfigGroup.Id);
                                                }

                                                // configGroupMap caches child lists by parent id.
                                                // The moved group is dropped from its old parent's
                                                // list, and the destination's list is fetched again
                                                // from the server instead of being patched. The lock
                                                // guards the map, which is used from this worker
                                                // thread.
                                                lock (configGroupMap)
                                                {
                                                    if (configGroupMap.TryGetValue(dragConfigGroup.ParentId, out var oldList)) oldList?.Remove(dragConfigGroup);
                                                    configGroupMap[destinationConfigGroup.Id] = rem.ConfigGroup_GetList(destinationConfigGroup.Id);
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

                                    pdf.RunWorkerCompleted += delegate (object doneSender, RunWorkerCompletedEventArgs doneArgs)
                                    {
                                        // A worker error is logged here, since it is raised on the
                                        // completion callback and not inside this method's try.
                                        if (doneArgs.Error != null)
                                            ConsoleLog.LogException(doneArgs.Error, true);
                                    };

                                    pdf.ShowDialog();

                                    // Runs after ShowDialog returns, on the UI thread, so the list
                                    // and the tree show the server state after the move.
                                    UpdateCfgView();
                                }
                            }
                            else
                            {
                                // Over empty space the target is lvConfigGroupId. The steps then
                                // mirror the row-target branch: cancel refreshes, move under the
                                // mutex, fix the tree node, and update the cached lists for the
                                // old parent and the current list group.
                                if (rem.ConfigGroup_CanMoveGroup(dragConfigGroup.Id, this.lvConfigGroupId))
                                {
                                    if (IsRefreshTaskActive())
                                    {
                                        CancelRefreshTask();
                                    }
                                    if (IsManuallyRefreshing())
                                    {
                                        CancelManualRefresh();
                                    }

                                    pdf = new Controls.ProgressDialogBox("Moving configuration entries...");
                                    pdf.DoWork += delegate (object workSender, DoWorkEventArgs workArgs)
                                    {
                                        if (cfgViewMutex.WaitOne())
                                        {
                                            try
                                            {
                                                rem.ConfigGroup_MoveGroup(dragConfigGroup.Id, lvConfigGroupId);

                                                if (CfgGroupNodeExists(dragConfigGroup.Id))
                                                {
                                                    MoveCfgGroupNode(dragConfigGroup.Id, lvConfigGroupId);
                                                }

                                                lock (configGroupMap)
                                                {
                                                    if (configGroupMap.TryGetValue(dragConfigGroup.ParentId, out var oldList)) oldList?.Remove(dragConfigGroup);
                                                    configGroupMap[this.lvConfigGroupId] = rem.ConfigGroup_GetList(lvConfigGroupId);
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

                                    pdf.RunWorkerCompleted += delegate (object doneSender, RunWorkerCompletedEventArgs doneArgs)
                                    {
                                        if (doneArgs.Error != null)
                                            ConsoleLog.LogException(doneArgs.Error, true);
                                    };

                                    pdf.ShowDialog();

                                    UpdateCfgView();
                                }
                            }
                        }
                    }
                }
                else if (e.Data.GetDataPresent(typeof(List<ConfigGroup>).FullName, false))
                {
                    // The list payload is read back with the same full-name format that ItemDrag
                    // used when it started the drag.
                    dragList = (List<ConfigGroup>)e.Data.GetData(typeof(List<ConfigGroup>).FullName);
                    if (dragList != null && dragList.Count > 0)
                    {
                        destinationConfigGroup = hitTest.RowObject as ConfigGroup;
                        if (null != destinationConfigGroup)
                        {
                            // The bar counts dragged items. With 3 items of which the server
                            // allows 2, the bar stops at 2 of 3 because refused items report no
                            // step.
                            pdf = new Controls.ProgressDialogBox("Moving configuration entries...")
                            {
                                Value = 0,
                                Maximum = dragList.Count,
                                Step = 1
                            };

                            pdf.DoWork += delegate (object workSender, DoWorkEventArgs workArgs)
                            {
                                // The worker reference is taken from the event sender so the loop
                                // can report a step per moved item.
                                BackgroundWorker workerRef = workSender as BackgroundWorker;

                                if (cfgViewMutex.WaitOne())
                                {
                                    try
                                    {
                                        foreach (var dragItem in dragList)
                                        {
                                            // Each item is checked on its own, so refused items
                                            // are skipped silently while the others still move.
                                            if (rem.ConfigGroup_CanMoveGroup(dragItem.Id, destinationConfigGroup.Id))
                                            {
                                                rem.ConfigGroup_MoveGroup(dragItem.Id, destinationConfigGroup.Id);

                                                // Each moved item is removed from the list view right
                                                // away, on the UI thread.
                                                Invoke(new MethodInvoker(() =>
                                                {
                                                    if (CfgGroupNodeExists(dragItem.Id))
                                                    {
                                                        MoveCfgGroupNode(dragItem.Id, destinationConfigGroup.Id);
                                                    }

                                                    this.cfgObjectListView.RemoveObject(dragItem);
                                                }));
                                                // Each report is one unit of ProgressState, matching
                                                // Step = 1 and Maximum = dragList.Count.
                                                workerRef.ReportProgress(0, new Controls.ProgressState(1));
                                            }
                                        }

                                        // The destination's cached child list is reloaded once,
                                        // after every item has moved. Unlike the tree-node path,
                                        // no old-parent list is edited here.
                                        lock (configGroupMap)
                                        {
                                            configGroupMap[destinationConfigGroup.Id] = rem.ConfigGroup_GetList(destinationConfigGroup.Id);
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

                            pdf.RunWorkerCompleted += delegate (object doneSender, RunWorkerCompletedEventArgs doneArgs)
                            {
                                if (doneArgs.Error != null)
                                    ConsoleLog.LogException(doneArgs.Error, true);
                            };

                            pdf.ShowDialog();

                            UpdateCfgView();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
            finally
            {
                // Runs on the UI thread after every path, including early exits. ReleaseMutex
                // throws when the calling thread does not own the mutex, and the empty catch
                // absorbs that.
                try
                {
                    cfgViewMutex.ReleaseMutex();
                }
                catch { }

                // pdf stays null when no move was attempted, so Complete is called only for a
                // dialog that was created.
                if (pdf != null)
                {
                    pdf.Complete();
                }

                // The wait cursor set at the start is always reset here, whether the move
                // succeeded, failed or was never tried.
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Updates the status label to match the list selection, and only while the list is
        /// visible. With nothing selected it shows the row count, such as "5 items", or clears the
        /// label for an empty list. With one item it shows that group's Name. Otherwise it shows
        /// the count, such as "3 items selected".
        /// </summary>
        private void cfgObjectListView_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (cfgObjectListView.Visible)
                {
                    if (cfgObjectListView.SelectedObjects.Count == 0)
                    {
                        if (cfgObjectListView.Items.Count > 0)
                        {
                            clientCountToolStripStatusLabel.Text = string.Format("{0} items", cfgObjectListView.Items.Count);
                        }
                        else
                        {
                            clientCountToolStripStatusLabel.Text = string.Empty;
                        }
                    }
                    else if (cfgObjectListView.SelectedObject != null)
                    {
                        // SelectedObject is non-null only for a single selection, so a multiple
                        // selection falls to the count branch below.
                        clientCountToolStripStatusLabel.Text = (cfgObjectListView.SelectedObject as ConfigGroup).Name;
                    }
                    else
                    {
                        clientCountToolStripStatusLabel.Text = string.Format("{0} items selected", cfgObjectListView.SelectedObjects.Count);
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }

        }

        /// <summary>
        /// Sets which menu items appear for the given group. Every item is hidden first, then each
        /// group type turns on its own set. A type not listed, or a Workstations group on a
        /// platform other than Windows, shows only Delete, and that only when the group has a
        /// parent.
        /// </summary>
        private void InitCfgContextMenu(ConfigGroup group)
        {
            this.cfgEditLocalUserToolStripMenuItem.Visible = false;
            this.cfgEditGroupToolStripMenuItem.Visible = false;
            this.cfgEditUserToolStripMenuItem.Visible = false;
            this.cfgAddGroupToolStripMenuItem.Visible = false;
            this.cfgAddLocalUserToolStripMenuItem.Visible = false;
            this.cfgAddUserToolStripMenuItem.Visible = false;
            this.cfgDeleteToolStripMenuItem.Visible = false;
            this.cfgImportADUsersToolStripMenuItem.Visible = false;

            // A ParentId of 0 marks a top-level group, which gets no Delete item.
            if (group.ParentId != 0)
            {
                cfgDeleteToolStripMenuItem.Visible = true;
            }

            // Adding a local user is offered only for Windows workstation groups.
            if (group.Type == ConfigGroupType.Workstations)
            {
                if (group.Platform == ClientPlatform.Windows)
                {
                    this.cfgAddLocalUserToolStripMenuItem.Visible = true;
                }
            }
            else if (group.Type == ConfigGroupType.DomainUser)
            {
                this.cfgEditUserToolStripMenuItem.Visible = true;
            }
            else if (group.Type == ConfigGroupType.DomainGroup)
            {
                this.cfgEditUserToolStripMenuItem.Visible = true;
            }
            else if (group.Type == ConfigGroupType.LocalUser)
            {
                this.cfgEditLocalUserToolStripMenuItem.Visible = true;
            }
            else if (group.Type == ConfigGroupType.DomainMachinesGroup)
            {
                this.cfgEditGroupToolStripMenuItem.Visible = true;
                this.cfgAddGroupToolStripMenuItem.Visible = true;
                this.cfgAddUserToolStripMenuItem.Visible = true;
                this.cfgImportADUsersToolStripMenuItem.Visible = true;
            }
            else if (group.Type == ConfigGroupType.MachinesGroup)
            {
                this.cfgEditGroupToolStripMenuItem.Visible = true;
                this.cfgAddGroupToolStripMenuItem.Visible = true;
            }
            else if (group.Type == ConfigGroupType.ComputerRoot)
            {
                this.cfgAddGroupToolStripMenuItem.Visible = true;
                this.cfgAddUserToolStripMenuItem.Visible = true;
                this.cfgImportADUsersToolStripMenuItem.Visible = true;
            }
            else if (group.Type == ConfigGroupType.ComputerGroupsRoot)
            {
                this.cfgAddGroupToolStripMenuItem.Visible = true;
            }
        }

        /// <summary>
        /// When the menu closes without an item being clicked, the tree selection goes back to
        /// prevSelectedCfgNode. When an item is clicked, the click handler restores it after its
        /// own work.
        /// </summary>
        private void cfgContextMenuStrip_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked && prevSelectedCfgNode != null)
            {
                cfgTreeView.SelectedNode = prevSelectedCfgNode;
                prevSelectedCfgNode = null;
            }
        }

        /// <summary>
        /// Renames a group and changes its description. The dialog is shown again until the name
        /// does not clash with a sibling, or the user cancels. The prefilled form uses the group's
        /// Label and Description.
        /// </summary>
        private void cfgEditGroupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int existingId;

            // fromListNav is true when the tree view is the active control. The target then comes
            // from the selected tree node, and otherwise it is whatever currentCfgGroup already
            // holds.
            bool fromListNav = (this.currentCtrl.Name == cfgTreeView.Name);

            bool valid = false;

            if (fromListNav)
            {
                if (this.cfgTreeView.SelectedNode == null)
                    return;

                currentCfgGroup = this.cfgTreeView.SelectedNode.Tag as ConfigGroup;
            }
            if (currentCfgGroup == null)
                return;

            ClientConfiguration.GrpForm grpGorm = new ClientConfiguration.GrpForm(this.currentCfgGroup.Label, this.currentCfgGroup.Description);

            // An invalid form result means the user cancelled and ends the loop. A clashing name
            // shows a message and loops back to the same form.
            while (!valid)
            {
                this.ShowDialog(grpGorm);

                if (grpGorm.Valid)
                {
                    existingId = rem.ConfigGroup_ExistingGroup(currentCfgGroup.ParentId, currentCfgGroup.Type, grpGorm.GroupName);
                    // ConfigGroup_ExistingGroup looks for a group with that name and type under
                    // the same parent. -1 means none, and a match on this group's own id means the
                    // name is unchanged. For group 12, keeping its name returns 12 and is
                    // accepted, while a sibling 15 with that name is refused.
                    if (existingId == -1 || existingId == currentCfgGroup.Id)
                    {
                        // The new name is written as both Label and Name. The Type and Domain stay
                        // as they were.
                        rem.ConfigGroup_UpdateInfo(currentCfgGroup.Id, ClientPlatform.Default, currentCfgGroup.Type, grpGorm.GroupName, grpGorm.GroupName, currentCfgGroup.Domain, grpGorm.Comment);

                        valid = true;

                        UpdateCfgView();
                    }
                    else
                    {
                        global::Brimelio.Controls.MessageDialog.ShowDuplicatedGroup();
                        continue;
                    }
                }
                else
                {
                    valid = true;
                }
            }

            if (fromListNav && prevSelectedCfgNode != null)
            {
                cfgTreeView.SelectedNode = prevSelectedCfgNode;
                prevSelectedCfgNode = null;
            }
        }

        /// <summary>
        /// Renames a local-user entry and changes its comment. It always works on currentCfgGroup
        /// and never reads the tree selection. The duplicate rule is the same as for groups: -1 or
        /// the entry's own id is accepted.
        /// </summary>
        private void cfgEditLocalUserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int existingId;
            bool valid = false;

            if (currentCfgGroup == null)
                return;

            ClientConfiguration.LocalUsrForm usrForm = new ClientConfiguration.LocalUsrForm(currentCfgGroup.Name, currentCfgGroup.Description);

            while (!valid)
            {
                // The name choices are fetched again before each showing of the dialog. They come
                // from the machine stored in this entry's Domain field, which the add path fills
                // with the workstation group's Label.
                usrForm.SetNames(this.rem.ConfigGroup_GetLocalUserListForMachine(currentCfgGroup.Domain));

                this.ShowDialog(usrForm);

                if (usrForm.Valid)
                {
                    existingId = rem.ConfigGroup_ExistingGroup(currentCfgGroup.ParentId, currentCfgGroup.Type, usrForm.UserName);
                    if (existingId == -1 || existingId == currentCfgGroup.Id)
                    {
                        // The local object is changed before the server update, so the open view
                        // shows the new values even before UpdateCfgView reloads.
                        currentCfgGroup.Label = usrForm.UserName;
                        currentCfgGroup.Name = usrForm.UserName;
                        currentCfgGroup.Description = usrForm.Comment;

                        rem.ConfigGroup_UpdateInfo(currentCfgGroup.Id, ClientPlatform.Windows, currentCfgGroup.Type, currentCfgGroup.Label, currentCfgGroup.Name, currentCfgGroup.Domain, currentCfgGroup.Description);

                        valid = true;

                        UpdateCfgView();
                    }
                    else
                    {
                        global::Brimelio.Controls.MessageDialog.ShowDuplicatedUser();
                        continue;
                    }
                }
                else
                {
                    valid = true;
                }
            }
        }

        /// <summary>
        /// Edits a domain user or domain group entry. Any other type returns without doing
        /// anything. The form's second argument is true for a DomainGroup entry and false for a
        /// DomainUser entry.
        /// </summary>
        private void cfgEditUserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool valid = false;
            ConfigGroupType type;
            ClientConfiguration.DomainUsrForm usrForm;

            if (currentCfgGroup.Type == ConfigGroupType.DomainUser)
            {
                usrForm = new ClientConfiguration.DomainUsrForm(currentCfgGroup.Name, false, currentCfgGroup.Domain, currentCfgGroup.Description);
            }
            else if (currentCfgGroup.Type == ConfigGroupType.DomainGroup)
            {
                usrForm = new ClientConfiguration.DomainUsrForm(currentCfgGroup.Name, true, currentCfgGroup.Domain, currentCfgGroup.Description);
            }
            else
            {
                return;
            }

            // The domain and user choices are loaded once, before the loop, and reused on each
            // retry.
            usrForm.SetDomainList(new System.Collections.ArrayList(this.rem.ConfigGroup_GetDomainList()));
            usrForm.SetUserList(new System.Collections.ArrayList(this.rem.ConfigGroup_GetLocalUserList()));

            while (!valid)
            {
                this.ShowDialog(usrForm);

                if (usrForm.Valid)
                {
                    // The form's Local flag chooses DomainGroup, and the form's default chooses
                    // DomainUser. The type can therefore change during an edit.
                    if (usrForm.Local)
                    {
                        type = ConfigGroupType.DomainGroup;
                    }
                    else
                    {
                        type = ConfigGroupType.DomainUser;
                    }

                    // The check is skipped while type, domain and name are unchanged, or it would
                    // find the edited entry itself and report a duplicate.
                    if ((type == currentCfgGroup.Type && usrForm.Domain == currentCfgGroup.Domain && usrForm.UserName == currentCfgGroup.Name)
                        || !this.rem.ConfigGroup_DomainUserExists(type, usrForm.Domain, usrForm.UserName))
                    {
                        currentCfgGroup.Name = usrForm.UserName;
                        currentCfgGroup.Domain = usrForm.Domain;
                        currentCfgGroup.Description = usrForm.Comment;
                        currentCfgGroup.Type = type;

                        rem.ConfigGroup_UpdateInfo(currentCfgGroup.Id, ClientPlatform.Windows, currentCfgGroup.Type, currentCfgGroup.Label, currentCfgGroup.Name, currentCfgGroup.Domain, currentCfgGroup.Description);

                        valid = true;
                        UpdateCfgView();
                    }
                    else
                    {
                        // The message names the clashing account in DOMAIN\name form.
                        global::Brimelio.Controls.MessageDialog.ShowDuplicatedUser(usrForm.Domain + "\\" + usrForm.UserName);
                        continue;
                    }
                }
                else
                {
                    valid = true;
                }
            }
        }

        /// <summary>
        /// Opens the configuration editor for currentCfgGroup. When the tree is active, it returns
        /// if no node is selected and afterwards puts back the previous tree selection.
        /// </summary>
        private void cfgEditConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool fromListNav = (this.currentCtrl.Name == cfgTreeView.Name);

            if (fromListNav && this.cfgTreeView.SelectedNode == null)
                return;

            // currentCfgGroup is used as it is here and is not re-read from the selected node.
            this.EditConfiguration(currentCfgGroup.Id, false);

            if (fromListNav && prevSelectedCfgNode != null)
            {
                cfgTreeView.SelectedNode = prevSelectedCfgNode;
                prevSelectedCfgNode = null;
            }
        }

        /// <summary>
        /// Creates a child group under the target group. Its type is the parent's SubType, and the
        /// name must not clash with an existing child of that type.
        /// </summary>
        private void cfgAddGroupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int existingId;
            bool fromListNav = (this.currentCtrl.Name == cfgTreeView.Name);
            bool valid = false;
            ClientConfiguration.GrpForm grpForm;
            ConfigGroupType subType;
            // The node is captured before the dialog opens so that the same node is expanded after
            // the insert, making the new child visible.
            TreeNode tnode = this.cfgTreeView.SelectedNode;

            if (fromListNav)
            {
                if (this.cfgTreeView.SelectedNode == null)
                    return;

                currentCfgGroup = this.cfgTreeView.SelectedNode.Tag as ConfigGroup;
            }
            if (currentCfgGroup == null)
                return;

            grpForm = new ClientConfiguration.GrpForm();

            while (!valid)
            {
                this.ShowDialog(grpForm);

                if (grpForm.Valid)
                {
                    // SubType sets the kind of group this parent holds, so the new child always
                    // gets the parent's SubType.
                    subType = this.currentCfgGroup.SubType;

                    existingId = rem.ConfigGroup_ExistingGroup(this.currentCfgGroup.Id, subType, grpForm.GroupName);
                    // Any non-positive result is treated as no clash. A positive id means a child
                    // with this name and type already exists.
                    if (existingId <= 0)
                    {
                        rem.ConfigGroup_Insert(this.currentCfgGroup.Id, ClientPlatform.Default, subType, grpForm.GroupName, grpForm.GroupName, string.Empty, grpForm.Comment);

                        valid = true;

                        UpdateCfgView();
                        tnode.Expand();
                    }
                    else
                    {
                        global::Brimelio.Controls.MessageDialog.ShowDuplicatedGroup();
                        continue;
                    }
                }
                else
                {
                    valid = true;
                }
            }

            if (fromListNav && prevSelectedCfgNode != null)
            {
                cfgTreeView.SelectedNode = prevSelectedCfgNode;
                prevSelectedCfgNode = null;
            }
        }

        /// <summary>
        /// Adds a local-user entry under a workstation group, offering the user names that exist on
        /// that machine. The dialog repeats until the name is new under this group or the user
        /// cancels.
        /// </summary>
        private void cfgAddLocalUserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool fromListNav = (this.currentCtrl.Name == cfgTreeView.Name);
            bool valid = false;

            if (fromListNav)
            {
                if (this.cfgTreeView.SelectedNode == null)
                    return;

                currentCfgGroup = this.cfgTreeView.SelectedNode.Tag as ConfigGroup;
            }
            if (currentCfgGroup == null)
                return;

            ClientConfiguration.LocalUsrForm grpForm = new ClientConfiguration.LocalUsrForm();

            while (!valid)
            {
                // The machine is looked up by the workstation group's Name. The list is fetched
                // again before each retry.
                grpForm.SetNames(this.rem.ConfigGroup_GetLocalUserListForMachine(this.currentCfgGroup.Name));

                this.ShowDialog(grpForm);

                if (grpForm.Valid)
                {
                    if (rem.ConfigGroup_ExistingGroup(this.currentCfgGroup.Id, ConfigGroupType.LocalUser, grpForm.UserName) == -1)
                    {
                        // The workstation's Label is passed in the domain position, which gives
                        // later edits of this entry the machine to list users from.
                        this.rem.ConfigGroup_Insert(currentCfgGroup.Id, ClientPlatform.Windows, ConfigGroupType.LocalUser, grpForm.UserName, grpForm.UserName, this.currentCfgGroup.Label, grpForm.Comment);

                        valid = true;

                        UpdateCfgView();
                    }
                    else
                    {
                        global::Brimelio.Controls.MessageDialog.ShowDuplicatedUser(grpForm.UserName);
                        continue;
                    }
                }
                else
                {
                    valid = true;
                }
            }

            if (fromListNav && prevSelectedCfgNode != null)
            {
                cfgTreeView.SelectedNode = prevSelectedCfgNode;
                prevSelectedCfgNode = null;
            }
        }

        /// <summary>
        /// Adds a domain user or domain group under the target group and expands the tree node
        /// captured before the dialog. The form's Local flag picks DomainGroup, as in the edit
        /// path.
        /// </summary>
        private void cfgAddUserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool fromListNav = (this.currentCtrl.Name == cfgTreeView.Name);
            bool valid = false;
            ConfigGroupType type;
            ClientConfiguration.DomainUsrForm usrForm;
            TreeNode tnode = this.cfgTreeView.SelectedNode;

            if (fromListNav)
            {
                if (this.cfgTreeView.SelectedNode == null)
                    return;

                currentCfgGroup = this.cfgTreeView.SelectedNode.Tag as ConfigGroup;
            }
            if (currentCfgGroup == null)
                return;

            usrForm = new ClientConfiguration.DomainUsrForm();

            usrForm.SetDomainList(new System.Collections.ArrayList(this.rem.ConfigGroup_GetDomainList()));
            usrForm.SetUserList(new System.Collections.ArrayList(this.rem.ConfigGroup_GetLocalUserList()));

            while (!valid)
            {
                this.ShowDialog(usrForm);

                if (usrForm.Valid)
                {
                    if (usrForm.Local)
                    {
                        type = ConfigGroupType.DomainGroup;
                    }
                    else
                    {
                        type = ConfigGroupType.DomainUser;
                    }

                    // The duplicate check uses type, domain and user name only, not the parent, so
                    // an account already added anywhere is refused.
                    if (!this.rem.ConfigGroup_DomainUserExists(type, usrForm.Domain, usrForm.UserName))
                    {
                        this.rem.ConfigGroup_Insert(currentCfgGroup.Id, ClientPlatform.Windows, type, usrForm.UserName, usrForm.UserName, usrForm.Domain, usrForm.Comment);

                        valid = true;
                        UpdateCfgView();
                        tnode.Expand();
                    }
                    else
                    {
                        global::Brimelio.Controls.MessageDialog.ShowDuplicatedGroup();
                        continue;
                    }
                }
                else
                {
                    valid = true;
                }
            }

            if (fromListNav && prevSelectedCfgNode != null)
            {
                cfgTreeView.SelectedNode = prevSelectedCfgNode;
                prevSelectedCfgNode = null;
            }
        }

        /// <summary>
        /// Imports user accounts from Active Directory. The account list is loaded behind a
        /// progress dialog, the picker is shown, and each chosen account not already present is
        /// inserted under currentCfgGroup as a DomainUser.
        /// </summary>
        private void cfgImportADUsersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool fromListNav = (this.currentCtrl.Name == cfgTreeView.Name);

            if (fromListNav && this.cfgTreeView.SelectedNode == null)
                return;

            try
            {
                this.Cursor = Cursors.WaitCursor;

                ClientConfiguration.ImportUsersForm form = new ClientConfiguration.ImportUsersForm();


                Controls.ProgressDialogBox pdl = new Controls.ProgressDialogBox("Loading active diretory user accounts...");

                // LoadList runs on the dialog's worker thread, so the form's list is filled before
                // the form is shown.
                pdl.DoWork += delegate (object workSender, DoWorkEventArgs workArgs)
                {
                    form.LoadList();
                };

                pdl.ShowDialog();


                this.ShowDialog(form);

                // Nothing is written unless the picker was confirmed with at least one account
                // selected. Otherwise the else branch puts back the previous tree selection.
                if (form.Valid && form.SelectedUsers.Length > 0)
                {
                    this.Cursor = Cursors.WaitCursor;

                    Controls.ProgressDialogBox pdf = new Controls.ProgressDialogBox("Adding selected active diretory users...");

                    pdf.DoWork += delegate (object workSender, DoWorkEventArgs workArgs)
                    {
                        string user;
                        ConfigGroupType type;
                        // Accounts that already exist as a DomainUser in the chosen domain are
                        // skipped. Importing the same selection twice therefore adds nothing the
                        // second time.
                        for (int index = 0; index < form.SelectedUsers.Length; index++)
                        {
                            user = form.SelectedUsers[index];

                            type = ConfigGroupType.DomainUser;

                            if (!this.rem.ConfigGroup_DomainUserExists(type, form.Domain, user))
                            {
                                // Imported entries get an empty label, the account name as Name,
                                // the form's domain, and a fixed comment.
                                this.rem.ConfigGroup_Insert(this.currentCfgGroup.Id, ClientPlatform.Windows, type, string.Empty, user, form.Domain, "Active Directory User");
                            }
                        }
                        
                        // The view is reselected and refreshed from inside the worker, on the UI
                        // thread, not after the dialog closes as in the move paths.
                        this.Invoke(new MethodInvoker(() =>
                        {
                            this.SelectCfgGroupNode(cfgTreeView.SelectedNode);
                            this.UpdateCfgView();
                        }));
                    };

                    pdf.ShowDialog();
                }
                else
                {
                    if (fromListNav && prevSelectedCfgNode != null)
                    {
                        cfgTreeView.SelectedNode = prevSelectedCfgNode;
                        prevSelectedCfgNode = null;
                    }
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// In the tree, deletion goes through DeleteCfgGroupTree. From the list, it goes through
        /// DeleteCfgGroup.
        /// </summary>
        private void cfgDeleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.currentCtrl.Name == cfgTreeView.Name)
            {
                this.DeleteCfgGroupTree();
            }
            else
            {
                this.DeleteCfgGroup();
            }
        }

        /// <summary>
        /// The multiple-delete item always uses DeleteCfgGroup, whichever control is active.
        /// </summary>
        private void cfgMultipleDeleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteCfgGroup();
        }

    }

}
