/*
 * Handles the thin-client group tree (collapse, renaming and drag-and-drop moves), the jobs list
 * view and the refresh of the configuration view, all for the SnapinControl user control. Tree
 * edits and drops send changes to the server through rem and then rebuild the affected nodes.
 * Clients dropped from tcObjectListView are stored in dropList and targetGroupId, and a move menu
 * is opened. The jobs list is either rebuilt by PopulateJobsListView or merged by UpdateJobsLV.
 * Both run on the control's thread under jobsListMutex and keep in-progress operation ids in
 * ActiveJobs. Slow server calls run inside ProgressDialogBox DoWork handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.WindowsControlsExtensions;


namespace Brimelio.Manager.Console
{
	public partial class SnapinControl : UserControl, Microsoft.ManagementConsole.IFormViewControl
	{
		/// <summary>
		/// When the previously selected node is hidden under the group that just collapsed, the
		/// selection moves up to that group, so the view does not stay on a node the user can no
		/// longer see.
		/// </summary>
		private void tcTreeView_AfterCollapse(object sender, TreeViewEventArgs e)
		{
			if (tcTreeView.PreviouslySelectedNode != null
				  && tcTreeView.PreviouslySelectedNode.IsDescendantOf(e.Node))
				SelectTcGroup(e.Node);
		}

		/// <summary>
		/// In-place editing is refused for nodes whose tag is not a ThinClientGroup or whose Id is
		/// not positive. For a real group the edit is ended at once and the group properties dialog
		/// opens instead, through its menu handler called with null arguments.
		/// </summary>
		private void tcTreeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			ThinClientGroup tcg = e.Node.Tag as ThinClientGroup;
			if (tcg == null || tcg.Id <= 0)
			{
				e.CancelEdit = true;
				return;
			}

			e.Node.EndEdit(true);
			tcGroupPropertiesToolStripMenuItem_Click(null, null);
		}

		private void tcTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			ThinClientGroup tcg = null;
			// A null label means the user left edit mode without typing anything. Only then is the
			// rename block skipped.
			if (e.Label != null)
			{
				// An empty name is rejected and editing restarts on the same node. The early
				// return leaves LabelEdit on and the auto refresh state unchanged, so the user
				// stays in edit mode.
				if (e.Label.Length <= 0)
				{
					e.CancelEdit = true;
					e.Node.BeginEdit();
					return;
				}
				else
				{
					tcg = e.Node.Tag as ThinClientGroup;
					// A rename goes to the server only when the name actually changed; an
					// unchanged name just cancels the edit. Auto refresh is paused so a timed
					// reload cannot replace the node during the update.
					if (tcg != null && (!tcg.Name.Equals(e.Label)))
					{
						DisableAutoRefreshTask();
						e.Node.EndEdit(false);
						tcg.Name = e.Label;
						rem.ThinClientGroup_Update(tcg);
						// The group is read back from the server so the node shows the stored name
						// and client count, e.g. "Lab (12)". The tree is then re-sorted because
						// the new name can change the node's position.
						tcg = UpdateTcGroupNode(tcg.Id).Tag as ThinClientGroup;
						TreeNode tn = tcTreeView.FindNode(tcg.Id);
						tn.Text = string.Format("{0} ({1})", tcg.Name, tcg.ClientCount);
						tn.Tag = tcg;
						tcTreeView.SortTreeView();
					}
					else
						e.CancelEdit = true;
				}
			}

			// This runs on every path except an empty label: label editing is switched off, the
			// earlier selection is restored and auto refresh is turned back on.
			tcTreeView.LabelEdit = false;
			tcTreeView.RevertSelectedNode();
			EnableAutoRefreshTask();
		}

		// Drag and Drop Event Handlers

		private void tcTreeView_DragEnter(object sender, DragEventArgs e)
		{
			// Only payloads carrying TzDragData are accepted as a move; any other drag shows the
			// no-drop cursor.
			try
			{
				if (e.Data.GetDataPresent(typeof(TzDragData)))
					e.Effect = DragDropEffects.Move;
				else
					e.Effect = DragDropEffects.None;
			}
			catch (System.Exception error)
			{
				ConsoleLog.LogException(error, true);
			}
		}

		/// <summary>
		/// Allows a move in two cases, with every other case, including exceptions, falling through
		/// to None at the end. A tree node may be dropped on a group other than itself, its current
		/// parent or one of its descendants, which would form a cycle. Items from tcObjectListView
		/// may be dropped on any group except the one they came from (d.SourceID). Nodes with id -1
		/// are never targets.
		/// </summary>
		private void tcTreeView_DragOver(object sender, DragEventArgs e)
		{
			try
			{
				TzDragData d = e.Data.GetData(typeof(TzDragData)) as TzDragData;
				if (d != null)
				{
					// DragEventArgs gives screen coordinates, so they are converted to client
					// coordinates before the node under the cursor is looked up.
					TreeNode node = tcTreeView.GetNodeAt(tcTreeView.PointToClient(e.X, e.Y));
					if (node != null && node.GetId() != -1)
					{
						if (tcTreeView.Equals(d.Sender))
						{
							TreeNode sourceNode = d.Data as TreeNode;
							if (sourceNode != null && sourceNode != node && sourceNode.Parent != node && !sourceNode.IsAncestorOf(node))
							{
								// The hovered target is selected and expanded so the user can drag
								// deeper into collapsed branches.
								e.Effect = DragDropEffects.Move;

								// Select & Expand Target Node
								tcTreeView.SelectedNode = node;
								tcTreeView.SelectedNode.Expand();

								return;
							}
						}
						else if (tcObjectListView.Equals(d.Sender) && d.SourceID != node.GetId())
						{
							e.Effect = DragDropEffects.Move;

							// Select & Expand Target Node
							tcTreeView.SelectedNode = node;
							tcTreeView.SelectedNode.Expand();

							return;
						}
					}
				}
			}
			catch (System.Exception error)
			{
				ConsoleLog.LogException(error, true);
			}

			e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Repeats the DragOver checks, because the drop cannot rely on the effect set earlier. A
		/// tree drop changes the parent of the dragged group. A drop of list items hands the
		/// dragged clients to a menu.
		/// </summary>
		private void tcTreeView_DragDrop(object sender, DragEventArgs e)
		{
			try
			{
				TzDragData d = e.Data.GetData(typeof(TzDragData)) as TzDragData;
				if (d != null)
				{
					TreeNode targetNode = tcTreeView.GetNodeAt(tcTreeView.PointToClient(e.X, e.Y));
					if (targetNode != null && targetNode.GetId() != -1)
					{
						if (tcTreeView.Equals(d.Sender))
						{
							TreeNode sourceNode = d.Data as TreeNode;
							if (sourceNode != null && sourceNode != targetNode && sourceNode.Parent != targetNode && !sourceNode.IsAncestorOf(targetNode))
							{
								ThinClientGroup destGroup = targetNode.Tag as ThinClientGroup;
								ThinClientGroup dragGroup = sourceNode.Tag as ThinClientGroup;
								// Both nodes must carry groups. The node is moved in the local
								// tree first, and then ThinClientGroup_ChangeParent is called from
								// the progress dialog's work handler.
								if (dragGroup != null && destGroup != null)
								{
									ProgressDialogBox dlg = new ProgressDialogBox(null, "Moving group '{0}' to '{1}'...", dragGroup.Name, destGroup.Name);
									sourceNode.Parent.Nodes.Remove(sourceNode);
									targetNode.Nodes.Add(sourceNode);
									dlg.DoWork += delegate (object workSender, DoWorkEventArgs workArgs)
									{
										rem.ThinClientGroup_ChangeParent(dragGroup.Id, destGroup.Id);
										ConsoleLog.LogMessage("Changing parent for group ({0}) to ({1})...", dragGroup.Id, destGroup.Id);

										// The tree refresh, expand and reselection touch controls,
										// so they go through Invoke from the work handler.
										this.Invoke(new MethodInvoker(delegate
										{
											// Force Tree Refresh
											tcTreeView.UpdateTreeView();

											// Expand Target Node & Reselect Previous Node
											targetNode.Expand();
											if (tcTreeView.PreviouslySelectedNode != null) tcTreeView.SelectedNode = tcTreeView.PreviouslySelectedNode;
										}));
									};
									dlg.ShowDialog();

									return;
								}
							}
						}
						else if (tcObjectListView.Equals(d.Sender) && d.SourceID != targetNode.GetId())
						{
							// The dragged ThinClient list and the target group id are stored in
							// fields for tcMoveContextMenuStrip, which opens at the drop point.
							// ContextMenuStrip.Show(Point) takes screen coordinates, so e.X and
							// e.Y are passed unchanged.
							lock (dropList)
								dropList = d.Data as List<ThinClient>;

							targetGroupId = targetNode.GetId();

							tcMoveContextMenuStrip.Show(new System.Drawing.Point(e.X, e.Y));

							return;
						}
					}
				}

				// Drops that match neither case end with no effect.
				e.Effect = DragDropEffects.None;
			}
			catch (System.Exception error)
			{
				ConsoleLog.LogException(error, true);
			}
		}

		// TC Group Control Event Handlers

		private void tcControl_Enter(object sender, EventArgs e)
		{
			// Records which tree or list control took focus, so UpdateTcToolStrip can adapt the
			// toolbar to it.
			currentTcControl = sender as Control;

			UpdateTcToolStrip();
		}
		/// <summary>
		/// Clears the jobs list and rebuilds it from the server.
		/// </summary>
		private void PopulateJobsListView()
		{
			if (this.jobsListView.InvokeRequired)
			{
				// When called from another thread, it re-posts itself with BeginInvoke and returns
				// at once, so the caller does not wait for the list to be filled.
				this.BeginInvoke(new MethodInvoker(() => PopulateJobsListView()));
				return;
			}

			List<ThinClientOperation> ops = new List<ThinClientOperation>();
			try
			{
				// Waits at most 3 seconds for jobsListMutex. If the wait times out, the list is
				// left as it was, but the finally block still runs, and its ReleaseMutex error is
				// swallowed.
				if (this.jobsListMutex.WaitOne(3000, false))
				{
					this.jobsListView.BeginUpdate();
					this.jobsListView.Items.Clear();

					int maxItems = 0;
					// A combo entry that parses as a number limits the fetch; for example "50"
					// asks RPC_GetOpListLimit(50). Any other entry fetches the full list.
					if (int.TryParse(jobsToolStripComboBox.SelectedItem as string, out maxItems))
					{
						ops = rem.RPC_GetOpListLimit(maxItems);
						// An empty or null result returns with the list already cleared. The
						// finally block still ends the update and resets the cursor.
						if (ops == null || ops.Count < 1) return;
					}
					else
					{
						ops = rem.RPC_GetOpList();
						if (ops == null || ops.Count < 1) return;
					}

					// Null operations and firmware upgrade operations are never shown.
					foreach (ThinClientOperation op in ops.Where<ThinClientOperation>(o => o != null && o.Type != ThinClientOperationType.FW_UPGRADE))
					{
						// Item names hold operation ids, so an id that appears twice in the result
						// is added only once.
						if (!this.jobsListView.Items.ContainsKey(op.Id.ToString()))
						{
							GLItem item = new GLItem()
							{
								Name = op.Id.ToString(),
								Tag = op,
							};
							item.SubItems.AddRange(new string[] { op.Time, op.ThinClientName, op.ThinClientIp, op.Description, op.StatusText, op.Message });
							// Each item is inserted at the top. ReSort at the end sets the final
							// order.
							this.jobsListView.Items.Insert(0, item);
							// Sub-item 4 is the status column and 5 the message column, following
							// the AddRange order. Running operations are added to ActiveJobs,
							// through a synchronized wrapper, and get a marquee bar in place of
							// the status text.
							if (op.Status == ThinClientOperationStatus.IN_PROGRESS)
							{
								if (!System.Collections.ArrayList.Synchronized(ActiveJobs).Contains(op.Id))
									System.Collections.ArrayList.Synchronized(ActiveJobs).Add(op.Id);

								item.SubItems[4].Control = new ProgressBar() { Style = ProgressBarStyle.Marquee };
								item.SubItems[4].ForceText = false;
							}
							else
							{
								item.SubItems[4].ForceText = true;
							}
							this.jobsListView.AutoResizeColumn(5);
						}
					}

					this.jobsListView.ReSort();
				}
			}
			catch
			{

			}
			finally
			{
				if (!this.jobsToolStripProgressBar.IsDisposed)
				{
					try
					{
						// The toolbar progress bar is shown while the server reports any PULL_CFG
						// operation in progress. A failed query leaves the bar as it was.
						List<int> pullCfgIds = rem.RPC_GetIdListWhere(ThinClientOperationType.PULL_CFG, ThinClientOperationStatus.IN_PROGRESS);
						jobsToolStripProgressBar.Visible = pullCfgIds.Count > 0;
					}
					catch (System.Exception) { }
				}

				if (!this.jobsListView.IsDisposed)
					this.jobsListView.EndUpdate();

				try
				{
					this.jobsListMutex.ReleaseMutex();
				}
				catch
				{ }

				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Does the same merge as UpdateJobsLV but without the empty-list check, the thread
		/// marshalling or jobsListMutex, so it must be called on the control's thread. A null list
		/// throws inside the try and ends with false.
		/// </summary>
		private bool m_UpdateJobsLV(List<ThinClientOperation> opList)
		{
			try
			{
				this.jobsListView.BeginUpdate();

				foreach (ThinClientOperation op in opList)
				{
					if (op.Type != ThinClientOperationType.FW_UPGRADE)
					{
						if (this.jobsListView.Items.ContainsKey(op.Id.ToString()))
						{
							GLItem item = this.jobsListView.Items[op.Id.ToString()];
							if ((item.Tag as ThinClientOperation).MemberwiseEquals(op))
								continue;

							if (op.Status == ThinClientOperationStatus.IN_PROGRESS)
							{
								if (!System.Collections.ArrayList.Synchronized(ActiveJobs).Contains(op.Id))
									System.Collections.ArrayList.Synchronized(ActiveJobs).Add(op.Id);

								item.SubItems[4].Control = new ProgressBar() { Style = ProgressBarStyle.Marquee };
								item.SubItems[4].ForceText = false;
							}
							else
							{
								System.Collections.ArrayList.Synchronized(ActiveJobs).Remove(op.Id);
								item.SubItems[4].Text = op.StatusText;
								item.SubItems[4].ForceText = true;
							}
							item.SubItems[5].Text = op.Message;
							item.Tag = op;
						}
						else
						{
							// Create new job
							ThinClient tc = rem.ThinClient_Get(op.ThinClientId);

							GLItem item = new GLItem()
							{
								Name = op.Id.ToString(),
								Tag = op,
							};
							this.jobsListView.Items.Insert(0, item);

							item.Name = op.Id.ToString();
							item.SubItems.AddRange(new string[] { 
										op.Time, 
										tc != null && tc.Name != "unknown" ? tc.Name : string.Empty,
										tc != null ? tc.LastIP : string.Empty,
										op.Description, op.StatusText, op.Message });

							if (op.Status == ThinClientOperationStatus.IN_PROGRESS)
							{
								item.SubItems[4].Control = new ProgressBar() { Style = ProgressBarStyle.Marquee };
								item.SubItems[4].ForceText = false;
							}
							else
							{
								item.SubItems[4].ForceText = true;
							}
						}
						this.jobsListView.AutoResizeColumn(5);
					}
				}

				int maxItems = 0;
				if (int.TryParse(jobsToolStripComboBox.SelectedItem as string, out maxItems))
				{
					while (this.jobsListView.Count > maxItems) this.jobsListView.Items.RemoveAt(this.jobsListView.Items.Count - 1);
				}

				return true;
			}
			catch
			{

			}
			finally
			{
				if (!this.jobsToolStripProgressBar.IsDisposed)
				{
					try
					{
						List<int> pullCfgIds = rem.RPC_GetIdListWhere(ThinClientOperationType.PULL_CFG, ThinClientOperationStatus.IN_PROGRESS);
						jobsToolStripProgressBar.Visible = pullCfgIds.Count > 0;
					}
					catch (System.Exception) { }
				}

				if (!this.jobsListView.IsDisposed)
					this.jobsListView.EndUpdate();
			}

			return false;
		}

		/// <summary>
		/// Merges changed or new operations into the jobs list without clearing it. Returns true
		/// when there is nothing to do or the merge completes, and false when the mutex times out
		/// or the merge throws.
		/// </summary>
		private bool UpdateJobsLV(List<ThinClientOperation> opList)
		{
			if (opList == null || opList.Count < 1) return true;

			if (this.jobsListView.InvokeRequired)
			{
				bool result = false;
				// Invoke blocks until the control's thread has run the call, so its result can be
				// returned to the calling thread.
				this.Invoke(new MethodInvoker(() => result = UpdateJobsLV(opList)));
				return result;
			}

			try
			{
				// Gives up after 1 second. The finally block then still runs, and its failed
				// ReleaseMutex is swallowed.
				if (!jobsListMutex.WaitOne(1000, false))
					return false;

				this.jobsListView.BeginUpdate();

				foreach (ThinClientOperation op in opList)
				{
					if (op.Type != ThinClientOperationType.FW_UPGRADE)
					{
						if (this.jobsListView.Items.ContainsKey(op.Id.ToString()))
						{
							GLItem item = this.jobsListView.Items[op.Id.ToString()];
							// Operations equal member by member to the stored tag are skipped, so
							// unchanged rows are not redrawn.
							if ((item.Tag as ThinClientOperation).MemberwiseEquals(op))
								continue;

							// A row that becomes in-progress joins ActiveJobs and gets the marquee
							// bar. Any other status removes the id from ActiveJobs and shows the
							// status text again.
							if (op.Status == ThinClientOperationStatus.IN_PROGRESS)
							{
								if (!System.Collections.ArrayList.Synchronized(ActiveJobs).Contains(op.Id))
									System.Collections.ArrayList.Synchronized(ActiveJobs).Add(op.Id);

								item.SubItems[4].Control = new ProgressBar() { Style = ProgressBarStyle.Marquee };
								item.SubItems[4].ForceText = false;
							}
							else
							{
								System.Collections.ArrayList.Synchronized(ActiveJobs).Remove(op.Id);
								item.SubItems[4].Text = op.StatusText;
								item.SubItems[4].ForceText = true;
							}
							item.SubItems[5].Text = op.Message;
							item.Tag = op;
						}
						else
						{
							// Create new job
							ThinClient tc = rem.ThinClient_Get(op.ThinClientId);

							// For a new operation the client is looked up by id. A missing client
							// leaves the name and IP empty, and a client named "unknown" shows a
							// blank name.
							GLItem item = new GLItem()
							{
								Name = op.Id.ToString(),
								Tag = op,
							};
							this.jobsListView.Items.Insert(0, item);

							item.Name = op.Id.ToString();
							item.SubItems.AddRange(new string[] { 
										op.Time, 
										tc != null && tc.Name != "unknown" ? tc.Name : string.Empty,
										tc != null ? tc.LastIP : string.Empty,
										op.Description, op.StatusText, op.Message });

							if (op.Status == ThinClientOperationStatus.IN_PROGRESS)
							{
								item.SubItems[4].Control = new ProgressBar() { Style = ProgressBarStyle.Marquee };
								item.SubItems[4].ForceText = false;
							}
							else
							{
								item.SubItems[4].ForceText = true;
							}
						}
						this.jobsListView.AutoResizeColumn(5);
					}
				}

				// After the merge the list is trimmed from the bottom to the chosen limit. For
				// example, with a limit of 50 and 53 rows, the last 3 rows are removed.
				int maxItems = 0;
				if (int.TryParse(jobsToolStripComboBox.SelectedItem as string, out maxItems))
				{
					while (this.jobsListView.Count > maxItems) this.jobsListView.Items.RemoveAt(this.jobsListView.Items.Count - 1);
				}

				return true;
			}
			catch
			{

			}
			finally
			{
				if (!this.jobsToolStripProgressBar.IsDisposed)
				{
					try
					{
						List<int> pullCfgIds = rem.RPC_GetIdListWhere(ThinClientOperationType.PULL_CFG, ThinClientOperationStatus.IN_PROGRESS);
						jobsToolStripProgressBar.Visible = pullCfgIds.Count > 0;
					}
					catch (System.Exception) { }
				}

				if (!this.jobsListView.IsDisposed)
					this.jobsListView.EndUpdate();

				try
				{
					jobsListMutex.ReleaseMutex();
				}
				catch
				{ }
			}

			return false;
		}

		/// <summary>
		/// Only opens the jobs panel; unlike the toolbar button it never collapses it.
		/// </summary>
		private void ExpandJobsList()
		{
			if (tcListViewSplitContainer.Panel2Collapsed)
			{
				tcListViewSplitContainer.Panel2Collapsed = false;
				jobsExpandToolStripButton.Image = Properties.Resources.collapse;
			}
		}
		/// <summary>
		/// Toggles the jobs panel and swaps the button icon to match.
		/// </summary>
		private void jobsExpandToolStripButton_Click(object sender, EventArgs e)
		{
			if (tcListViewSplitContainer.Panel2Collapsed)
			{
				tcListViewSplitContainer.Panel2Collapsed = false;
				jobsExpandToolStripButton.Image = Properties.Resources.collapse;
			}
			else
			{
				tcListViewSplitContainer.Panel2Collapsed = true;
				jobsExpandToolStripButton.Image = Properties.Resources.expand;
			}
		}

		/// <summary>
		/// Saves the chosen job count to the JobsShown setting, ignoring failures, and rebuilds the
		/// list with the new limit under a progress dialog.
		/// </summary>
		private void jobsToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				Brimelio.Manager.Console.Properties.Settings.Default.JobsShown = jobsToolStripComboBox.SelectedItem as string;
			}
			catch { }

			ProgressDialogBox dlg = new ProgressDialogBox("Populating jobs list view...");
			dlg.DoWork += delegate (object workSender, DoWorkEventArgs workArgs)
			{
				// Wipe list view
				PopulateJobsListView();
			};
			dlg.ShowDialog();
		}

		private void jobsListView_MouseUp(object sender, MouseEventArgs e)
		{
			GLListRegion Region;
			int ColHeaderIndex, ItemIndex, SubItemIndex, TileIndex, GroupIndex;
			ListStates State;

			// Finds which item lies under the pointer, so a left click on empty space clears the
			// selection.
			this.jobsListView.InterpretCoords(e.X, e.Y, out Region, out ColHeaderIndex, out ItemIndex, out SubItemIndex, out TileIndex, out State);

			if (e.Button == MouseButtons.Right)
				jobsContextMenuStrip.Show(this.jobsListView, e.Location);
			else if (e.Button == MouseButtons.Left)
			{
				if (ItemIndex < 0 || ItemIndex > this.jobsListView.Items.Count)
					this.jobsListView.Items.ClearSelection();
			}
		}

		private void jobsContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The cancel entries start hidden. They appear if any selected operation is
			// cancellable, and they are enabled only when all of them are. For example, with two
			// rows selected and one cancellable, the entry shows but is disabled.
			this.jobsCancelToolStripMenuItem.Visible = this.jobsCancelToolStripMenuItem.Enabled = this.jobsCancelToolStripSeparator.Visible = false;
			if (jobsListView.SelectedItems.Count > 0)
			{
				var ops = from i in jobsListView.SelectedItems.Cast<GLItem>()
								  where i.Tag is ThinClientOperation
								  select i.Tag as ThinClientOperation;
				if (ops != null)
				{
					this.jobsCancelToolStripSeparator.Visible = jobsCancelToolStripMenuItem.Visible = ops.Any<ThinClientOperation>(o => o.IsCancellable);
					jobsCancelToolStripMenuItem.Enabled = ops.All<ThinClientOperation>(o => o.IsCancellable);
				}
			}

			// The clear entry is shown only to authorized users and is enabled only when the list
			// has rows.
			this.jobsToolStripSeparator1.Visible = jobsClearToolStripMenuItem.Visible = IsAuthorizedControl(jobsClearToolStripMenuItem.Name);
			jobsClearToolStripMenuItem.Enabled = jobsListView.Items.Count > 0;
		}

		private void jobsCancelToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.jobsListView.Items.SelectedItems.Count > 0)
			{
				var ops = from gli in jobsListView.Items.SelectedItems.Cast<GLItem>()
									select gli.Tag as ThinClientOperation;

				if (ops != null)
				{
					// Once any selected operation is cancellable, the ids of all selected rows are
					// sent in one RPC_CancelJobs call. After a 250 ms pause the list is rebuilt.
					if (ops.Any<ThinClientOperation>(op => op.IsCancellable))
					{
						ProgressDialogBox dlg = new ProgressDialogBox("Cancelling job(s)...");
						dlg.DoWork += delegate (object workSender, DoWorkEventArgs workArgs)
						{
							rem.RPC_CancelJobs((from op in ops select op.Id).ToArray<int>());

							System.Threading.Thread.Sleep(250);

							// Wipe list view
							PopulateJobsListView();
						};
						dlg.ShowDialog();
					}
				}
			}
		}

		private void jobsClearToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// With Ctrl only selected rows are cleared, and with Shift the whole list is cleared
			// with the force flag. The checks use ==, so Ctrl+Shift matches neither and clears the
			// whole list without force.
			bool bClearSelectedItemsOnly = (ModifierKeys == Keys.Control);
			bool forceClearAll = (ModifierKeys == Keys.Shift);

			ProgressDialogBox dlg = new ProgressDialogBox("Clearing jobs list...");
			if (bClearSelectedItemsOnly)
			{
				// Clearing by selection needs at least one selected row and fewer than all rows;
				// otherwise no work is attached and the dialog runs empty. Ids are parsed from
				// item names, which hold operation ids.
				if (jobsListView.Items.SelectedItems.Count > 0 && jobsListView.Items.SelectedItems.Count < jobsListView.Items.Count)
				{
					int[] idList = (from i in jobsListView.Items.SelectedItems.Cast<GLItem>() select Int32.Parse(i.Name)).ToArray<int>();
					dlg.DoWork += delegate (object workSender, DoWorkEventArgs workArgs) { rem.RPC_ClearItems(idList); System.Threading.Thread.Sleep(250); };
				}
			}
			else
				dlg.DoWork += delegate (object workSender, DoWorkEventArgs workArgs) { rem.RPC_ClearList(forceClearAll); System.Threading.Thread.Sleep(250); };

			// This handler does not repopulate the jobs list itself.
			dlg.ShowDialog();
		}

		private void jobsRefreshToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Rebuilds the jobs list from the server under a progress dialog.
			ProgressDialogBox dlg = new ProgressDialogBox("Refreshing jobs list...");
			dlg.DoWork += delegate (object workSender, DoWorkEventArgs workArgs)
			{
				// Wipe list view
				PopulateJobsListView();
			};
			dlg.ShowDialog();
		}

		#region Configuration View

		public static DialogResult EditConfiguration(IWin32Window owner, int grpid)
		{
			// Opens the configuration editor for a group as a modal dialog over the given owner.
			return new ClientConfiguration.CfgForm(grpid, false, false).ShowDialog(owner);
		}

		/// <summary>
		/// Shows the editor modally through this control's ShowDialog, or modeless through
		/// ShowModeless. In the modeless case it returns DialogResult.None, because no result
		/// exists yet.
		/// </summary>
		public DialogResult EditConfiguration(int grpid, bool modal = false)
		{
			var configEditDialog = new ClientConfiguration.CfgForm(grpid, false, false);
			if (modal)
			{
				return ShowDialog(configEditDialog);
			}
			else
			{
				ShowModeless(configEditDialog);
				return DialogResult.None;
			}
		}

		/// <summary>
		/// The same editor opened on a stored XML configuration object. grpid defaults to -1 when
		/// no group is given.
		/// </summary>
		public static DialogResult EditXmlConfiguration(IWin32Window owner, int xmlConfigObjectId, int grpid = -1)
		{
			return new ClientConfiguration.CfgForm(xmlConfigObjectId, grpid, false, false).ShowDialog(owner);
		}

		public DialogResult EditXmlConfiguration(int xmlConfigObjectId, int grpid, bool modal = false)
		{
			var configEditDialog = new ClientConfiguration.CfgForm(xmlConfigObjectId, grpid, false, false);
			if (modal)
			{
				return ShowDialog(configEditDialog);
			}
			else
			{
				ShowModeless(configEditDialog);
				return DialogResult.None;
			}
		}

		/// <summary>
		/// Takes cfgViewMutex and releases it at once. This only waits for any running
		/// UpdateCfgView to finish, then refreshes the tree and list without holding the mutex.
		/// WaitOne() with no timeout can block indefinitely.
		/// </summary>
		public void AutoUpdateCfgView()
		{
			if (!this.showConfigView) return;

			if (cfgViewMutex.WaitOne())
			{
				try { cfgViewMutex.ReleaseMutex(); }
				catch { }

				UpdateCfgTreeView(false);
				UpdateCfgListView();
			}
		}

		/// <summary>
		/// Refreshes the configuration view without clearing it first.
		/// </summary>
		public void UpdateCfgView()
		{
			if (!this.showConfigView) return;
			UpdateCfgView(false);
		}

		/// <summary>
		/// Holds cfgViewMutex for the whole rebuild, with the wait cursor shown. With bClear the
		/// tree, the list and configGroupMap (under its lock) are emptied first, so everything is
		/// rebuilt from scratch.
		/// </summary>
		public void UpdateCfgView(bool bClear)
		{
			if (!this.showConfigView) return;
			try
			{
				this.Cursor = Cursors.WaitCursor;

				if (cfgViewMutex.WaitOne())
				{
					if (bClear)
					{
						cfgTreeView.Nodes.Clear();
						cfgObjectListView.ClearObjects();
						lock (configGroupMap)
							configGroupMap.Clear();
					}

					UpdateCfgTreeView(false);
					UpdateCfgListView();
				}
			}
			finally
			{
				// Release and cursor reset run even when an update throws; a release error is
				// swallowed.
				try { cfgViewMutex.ReleaseMutex(); }
				catch { }
				this.Cursor = Cursors.Default;
			}
		}

		#endregion
	}
}
