using System.Linq;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Console
{
	public partial class SnapinControl : global::System.Windows.Forms.UserControl, global::Microsoft.ManagementConsole.IFormViewControl
	{

		private void PopulateTcListView(bool bClear)
		{
			if (this.tcObjectListView.InvokeRequired)
			{
				base.BeginInvoke(new global::System.Windows.Forms.MethodInvoker(delegate()
				{
					this.PopulateTcListView(bClear);
				}));
				return;
			}
			global::System.Windows.Forms.TreeNode treeNode = null;
			global::Brimelio.Manager.Common.ThinClientGroup thinClientGroup = null;
			try
			{
				if (this.currentGroupId == -1)
				{
					if (!this.tcObjectListView.AllColumns.Contains(this.tcGroupOlvColumn))
					{
						this.tcObjectListView.AllColumns.Insert(2, this.tcGroupOlvColumn);
					}
					if (!this.tcGroupOlvColumn.IsVisible)
					{
						this.tcGroupOlvColumn.IsVisible = true;
						this.tcObjectListView.RebuildColumns();
					}
				}
				else if (this.currentGroupId >= 0)
				{
					if (this.tcGroupOlvColumn.IsVisible)
					{
						this.tcGroupOlvColumn.IsVisible = false;
						this.tcObjectListView.RebuildColumns();
					}
					if (this.tcObjectListView.AllColumns.Contains(this.tcGroupOlvColumn))
					{
						this.tcObjectListView.AllColumns.Remove(this.tcGroupOlvColumn);
					}
				}
				treeNode = this.UpdateTcGroupNode(this.currentGroupId);
				thinClientGroup = ((treeNode != null) ? (treeNode.Tag as global::Brimelio.Manager.Common.ThinClientGroup) : null);
				if (null != thinClientGroup)
				{
					this.tcObjectListView.BeginUpdate();
					this.tcObjectListView.SetObjects(thinClientGroup.ThinClientList, !bClear);
					if (null != this.tcResortColumn)
					{
						this.tcObjectListView.Sort(this.tcResortColumn, this.tcResortOrder);
						this.tcResortColumn = null;
						this.tcResortOrder = global::System.Windows.Forms.SortOrder.None;
					}
					this.tcObjectListView.EndUpdate();
				}
				else
				{
					this.SelectTcGroup(0);
				}
			}
			catch (global::System.ObjectDisposedException)
			{
			}
			catch (global::System.IndexOutOfRangeException)
			{
			}
			catch (global::System.Threading.ThreadAbortException)
			{
			}
			catch (global::System.Exception ex)
			{
				global::Brimelio.Controls.MmcMessageBox.Show(string.Format("Error updating thin client list. ({0})", ex), "Thin Client List Error", global::System.Windows.Forms.MessageBoxButtons.OK, global::System.Windows.Forms.MessageBoxIcon.Hand, global::System.Windows.Forms.MessageBoxDefaultButton.Button1);
			}
		}

		private void RequestTcPopulate(bool clear)
		{
			if (global::System.Threading.Interlocked.Exchange(ref this._tcPopulateInFlight, 1) == 1) return;
			if (this.IsDisposed) return;

			// Always marshal to the control's thread.
			this.BeginInvoke(new global::System.Windows.Forms.MethodInvoker(() =>
			{
				try { this.PopulateTcListView(clear); }
				catch { }
				finally { global::System.Threading.Volatile.Write(ref this._tcPopulateInFlight, 0); }
			}));
		}

		private void DeleteThinClients(global::System.Collections.Generic.IEnumerable<global::Brimelio.Manager.Common.ThinClient> clients)
		{
			int clientCount = clients.Count<global::Brimelio.Manager.Common.ThinClient>();
			if (clientCount == 1)
			{
				global::Brimelio.Manager.Common.ThinClient tc = clients.First<global::Brimelio.Manager.Common.ThinClient>();
				global::Brimelio.Manager.Console.ConfirmDeleteDlg confirmDeleteDlg = new global::Brimelio.Manager.Console.ConfirmDeleteDlg(tc.Name);
				if (this.ShowDialog(confirmDeleteDlg) == global::System.Windows.Forms.DialogResult.OK)
				{
					global::Brimelio.Controls.ProgressDialogBox progDialog = new global::Brimelio.Controls.ProgressDialogBox(null, "Deleting thin client entry '{0}'...", new object[] { tc.Name });
					progDialog.DoWork += delegate(object workSender, global::System.ComponentModel.DoWorkEventArgs workArgs)
					{
						this.rem.ThinClient_Delete(tc.Id);
						this.tcObjectListView.RemoveObject(tc);
						if (confirmDeleteDlg.DeleteConfig)
						{
							int configGroupId = this.rem.ConfigGroup_FindThinClientGroupId(tc.Id);
							int configObjectId = this.rem.XMLConfig_GetConfigObjectId(tc.Id);
							if (configGroupId > 0 || configObjectId > 0)
							{
								if (this.IsRefreshTaskActive())
								{
									this.CancelRefreshTask();
								}
								if (this.IsManuallyRefreshing())
								{
									this.CancelManualRefresh();
								}
								progDialog.UpdateMessage("Deleting client configuration for '" + ((!tc.Name.IsEmpty()) ? tc.Name : tc.MAC) + "'...", new object[0]);
								if (configGroupId > 0)
								{
									this.rem.ConfigGroup_DeleteGroup(configGroupId);
									this.UpdateCfgView();
								}
								if (configObjectId > 0)
								{
									this.rem.XMLConfig_DeleteConfig(tc.Id);
								}
							}
						}
						this.RequestRefresh();
					};
					progDialog.ShowDialog(null, null);
					return;
				}
			}
			else if (clientCount > 1)
			{
				global::Brimelio.Manager.Console.ConfirmDeleteDlg confirmDeleteDlg = new global::Brimelio.Manager.Console.ConfirmDeleteDlg(clientCount);
				if (this.ShowDialog(confirmDeleteDlg) == global::System.Windows.Forms.DialogResult.OK)
				{
					if (this.IsRefreshTaskActive())
					{
						this.CancelRefreshTask();
					}
					if (this.IsManuallyRefreshing())
					{
						this.CancelManualRefresh();
					}
					global::Brimelio.Controls.ProgressDialogBox progDialog = new global::Brimelio.Controls.ProgressDialogBox("Deleting thin client entries...", new object[0])
					{
						Value = 0,
						Maximum = clientCount * (confirmDeleteDlg.DeleteConfig ? 2 : 1),
						Step = 1,
						AllowCancel = true
					};
					progDialog.DoWork += delegate(object o, global::System.ComponentModel.DoWorkEventArgs a)
					{
						global::System.ComponentModel.BackgroundWorker backgroundWorker = o as global::System.ComponentModel.BackgroundWorker;
						progDialog.UpdateMessage("Waiting for background processes to complete...", new object[0]);
						this.DisableAutoRefreshTask();
						foreach (global::Brimelio.Manager.Common.ThinClient thinClient in clients)
						{
							if (backgroundWorker.CancellationPending)
							{
								a.Cancel = true;
								break;
							}
							progDialog.PerformStep("Deleting thin client entry '" + thinClient.Name + "'...", new object[0]);
							this.rem.ThinClient_Delete(thinClient.Id);
							if (backgroundWorker.CancellationPending)
							{
								a.Cancel = true;
								break;
							}
							if (confirmDeleteDlg.DeleteConfig)
							{
								int configGroupId = this.rem.ConfigGroup_FindThinClientGroupId(thinClient.Id);
								int configObjectId = this.rem.XMLConfig_GetConfigObjectId(thinClient.Id);
								if (configGroupId > 0 || configObjectId > 0)
								{
									progDialog.PerformStep("Deleting client configuration for '" + thinClient.Name + "'...", new object[0]);
									if (configGroupId > 0)
									{
										this.rem.ConfigGroup_DeleteGroup(configGroupId);
									}
									if (configObjectId > 0)
									{
										this.rem.XMLConfig_DeleteConfig(thinClient.Id);
									}
								}
								else
								{
									progDialog.PerformStep();
								}
							}
						}
					};
					progDialog.RunWorkerCompleted += delegate(object o, global::System.ComponentModel.RunWorkerCompletedEventArgs a)
					{
						progDialog.UpdateProgress(-1, "Updating thin client listview...", new object[0]);
						this.tcObjectListView.RemoveObjects(clients.ToList<global::Brimelio.Manager.Common.ThinClient>());
						this.EnableAutoRefreshTask();
						if (confirmDeleteDlg.DeleteConfig)
						{
							this.UpdateCfgView();
						}
						this.RequestRefresh();
						if (a.Cancelled)
						{
							progDialog.UpdatePercentage(100, "Cancelled deleting client entries", new object[0]);
							return;
						}
						if (a.Error != null)
						{
							progDialog.UpdatePercentage(100, "Error occurred while deleting client entries", new object[0]);
							return;
						}
						progDialog.UpdatePercentage(100, "Successfully deleted client entries", new object[0]);
					};
					progDialog.ShowDialog(null, null);
				}
			}
		}

		private void RemoveTcFromGroup(global::System.Collections.Generic.IEnumerable<global::Brimelio.Manager.Common.ThinClient> clients)
		{
			int clientCount = clients.Count<global::Brimelio.Manager.Common.ThinClient>();
			if (clientCount == 1)
			{
				global::Brimelio.Manager.Common.ThinClient thinClient = clients.First<global::Brimelio.Manager.Common.ThinClient>();
				if (global::System.Windows.Forms.DialogResult.OK == global::Brimelio.Controls.MessageDialog.ShowRemoveItemFromGroup(thinClient.Name, thinClient.GroupName))
				{
					this.rem.ThinClient_DeleteFromGroup(thinClient.Id, thinClient.GroupId);
					this.tcObjectListView.RemoveObject(thinClient);
					this.RequestRefresh();
					return;
				}
			}
			else if (clientCount > 1)
			{
				global::System.Windows.Forms.DialogResult dialogResult = global::System.Windows.Forms.DialogResult.None;
				if (this.currentGroupId == -1)
				{
					dialogResult = global::Brimelio.Controls.MmcMessageBox.Show(string.Format("Are you sure you want to remove these {0} items from there respective groups?", clientCount), "Confirm Remove", global::System.Windows.Forms.MessageBoxButtons.OKCancel);
				}
				else if (this.currentGroupId != 0)
				{
					dialogResult = global::Brimelio.Controls.MessageDialog.ShowRemoveItemsFromGroup(clientCount, this.rem.ThinClientGroup_Get(this.currentGroupId).Name);
				}
				if (global::System.Windows.Forms.DialogResult.OK == dialogResult)
				{
					foreach (global::Brimelio.Manager.Common.ThinClient thinClient in clients)
					{
						this.rem.ThinClient_DeleteFromGroup(thinClient.Id, thinClient.GroupId);
					}
					this.tcObjectListView.RemoveObjects(clients.ToList<global::Brimelio.Manager.Common.ThinClient>());
					this.RequestRefresh();
				}
			}
		}


		private void SelectiveRefresh(object param)
		{
			if (this.Disposing || this.IsDisposed)
			{
				return;
			}
			bool onlyRefresh = true;
			try
			{
				this.SetManualRefreshIconVisible(true);
				if (param != null)
				{
					onlyRefresh = (bool)param;
				}
				global::System.Collections.Generic.List<string> clientIds = (from tc in this.tcObjectListView.SelectedObjects.Cast<global::Brimelio.Manager.Common.ThinClient>()
				select tc.Id).Distinct<string>().ToList<string>();
				if (onlyRefresh)
				{
					this.rem.ThinClient_RefreshClients(clientIds);
				}
				else
				{
					this.rem.ThinClient_ReregisterClients(clientIds);
				}
				this.RequestTcPopulate(false);
			}
			catch
			{
			}
			finally
			{
				this.SetManualRefreshIconVisible(false);
			}
		}

		private bool IsSelectiveRefreshing()
		{
			return null != global::Brimelio.Manager.Console.SnapinControl.SelectedRefreshThread && global::Brimelio.Manager.Console.SnapinControl.SelectedRefreshThread.IsAlive;
		}

		private void DoSelectiveRefresh(bool onlyRefresh = true)
		{
			if (!onlyRefresh)
			{
				this.ManualRefresh(true);
				return;
			}
			if ((null == global::Brimelio.Manager.Console.SnapinControl.SelectedRefreshThread || !global::Brimelio.Manager.Console.SnapinControl.SelectedRefreshThread.IsAlive) && null != (global::Brimelio.Manager.Console.SnapinControl.SelectedRefreshThread = new global::System.Threading.Thread(new global::System.Threading.ParameterizedThreadStart(this.SelectiveRefresh))))
			{
				global::Brimelio.Manager.Console.SnapinControl.SelectedRefreshThread.IsBackground = true;
				global::Brimelio.Manager.Console.SnapinControl.SelectedRefreshThread.Start(onlyRefresh);
			}
		}

		private void CancelSelectiveRefresh()
		{
			if (null != global::Brimelio.Manager.Console.SnapinControl.SelectedRefreshThread && global::Brimelio.Manager.Console.SnapinControl.SelectedRefreshThread.IsAlive)
			{
				global::Brimelio.Manager.Console.SnapinControl.SelectedRefreshThread.Abort();
			}
		}

		private void UpdateTcToolStrip()
		{
			global::System.Collections.Generic.IEnumerable<global::Brimelio.Manager.Common.ThinClient> clients = null;
			this.reregisterToolStripButton.Enabled = this.IsAuthorizedControl(this.reregisterToolStripButton.Name);
			this.tcDeleteToolStripButton.Enabled = false;
			this.tcRemoveToolStripButton.Enabled = false;
			this.tcEwfEnableToolStripButton.Enabled = false;
			this.tcEwfDisableToolStripButton.Enabled = false;
			this.tcEwfCommitToolStripButton.Enabled = false;
			this.tcXtaPackagesToolStripButton.Enabled = this.IsAuthorizedControl(this.tcXtaPackagesToolStripButton.Name);
			this.tcXtaInstallLatestToolStripButton.Enabled = false;
			this.tcWinUpdateManageToolStripButton.Enabled = this.IsAuthorizedControl(this.tcWinUpdateManageToolStripButton.Name);
			this.tcWinUpdateExecuteToolStripButton.Enabled = false;
			this.tcFirmwareUpdateToolStripButton.Enabled = false;
			this.tcRetrieveCfgToolStripButton.Enabled = false;
			this.tcSendCfgToolStripButton.Enabled = false;
			this.tcManageCfgTemplatesToolStripButton.Enabled = this.IsAuthorizedControl(this.tcManageCfgTemplatesToolStripButton.Name);
			this.tcManageAutoNamingToolStripButton.Enabled = this.IsAuthorizedControl(this.tcManageAutoNamingToolStripButton.Name);
			this.tcPowerOnToolStripButton.Enabled = false;
			this.tcLogOffToolStripButton.Enabled = false;
			this.tcRebootToolStripButton.Enabled = false;
			this.tcShutdownToolStripButton.Enabled = false;
			this.tcAddTaskToolStripButton.Enabled = false;
			this.tcEditTasksToolStripButton.Enabled = this.IsAuthorizedControl(this.tcEditTasksToolStripButton.Name);
			this.tcReportingToolStripButton.Enabled = this.IsAuthorizedControl(this.tcReportingToolStripButton.Name);
			this.tcRecoveryToolStripButton.Enabled = false;
			this.tcDeployImageToolStripButton.Enabled = false;
			this.tcSelectAllToolStripButton.Enabled = this.tcObjectListView.Focused;
			this.tcInvertSelectionToolStripButton.Enabled = this.tcObjectListView.Focused;
			if (this.tcTreeView.Focused)
			{
				if (this.tcTreeView.SelectedNodeId != 0)
				{
					global::System.Windows.Forms.TreeNode selectedNode = this.tcTreeView.SelectedNode;
					if (((selectedNode != null) ? (selectedNode.Tag as global::Brimelio.Manager.Common.ThinClientGroup) : null) != null)
					{
						clients = this.tcObjectListView.Objects.Cast<global::Brimelio.Manager.Common.ThinClient>();
						this.tcDeleteToolStripButton.Enabled = this.IsAuthorizedControl(this.tcDeleteToolStripButton.Name);
						this.tcRemoveToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcRemoveToolStripButton.Name) && clients.Any<global::Brimelio.Manager.Common.ThinClient>());
					}
				}
				this.tcAddTaskToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcAddTaskToolStripButton.Name) && null != this.tcTreeView.SelectedNode);
			}
			else if (this.tcObjectListView.SelectedObjects.Count > 0)
			{
				clients = this.tcObjectListView.SelectedObjects.Cast<global::Brimelio.Manager.Common.ThinClient>();
				this.tcDeleteToolStripButton.Enabled = this.IsAuthorizedControl(this.tcDeleteToolStripButton.Name);
				this.tcRemoveToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcRemoveToolStripButton.Name) && this.currentGroupId != 0);
			}
			if (clients != null && clients.Any<global::Brimelio.Manager.Common.ThinClient>())
			{
				this.tcEwfEnableToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcEwfEnableToolStripButton.Name) && clients.Any((global::Brimelio.Manager.Common.ThinClient tc) => tc.Platform == global::Brimelio.Manager.Common.ClientPlatform.Windows && tc.Authorized && tc.Alive && tc.EWFState == global::Brimelio.Manager.Common.EWFState.Disabled));
				this.tcEwfDisableToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcEwfDisableToolStripButton.Name) && clients.Any((global::Brimelio.Manager.Common.ThinClient tc) => tc.Platform == global::Brimelio.Manager.Common.ClientPlatform.Windows && tc.Authorized && tc.Alive && tc.EWFState == global::Brimelio.Manager.Common.EWFState.Enabled));
				this.tcEwfCommitToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcEwfCommitToolStripButton.Name) && clients.Any((global::Brimelio.Manager.Common.ThinClient tc) => tc.Platform == global::Brimelio.Manager.Common.ClientPlatform.Windows && tc.Authorized && tc.Alive && tc.EWFState == global::Brimelio.Manager.Common.EWFState.Enabled && !tc.WindowsVersion.IsWin10OrLater));
				this.tcXtaInstallLatestToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcXtaInstallLatestToolStripButton.Name) && clients.Any((global::Brimelio.Manager.Common.ThinClient tc) => tc.Platform == global::Brimelio.Manager.Common.ClientPlatform.Windows && tc.Authorized && tc.Alive));
				this.tcWinUpdateExecuteToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcWinUpdateExecuteToolStripButton.Name) && clients.Any((global::Brimelio.Manager.Common.ThinClient tc) => tc.Platform == global::Brimelio.Manager.Common.ClientPlatform.Windows && tc.Authorized && tc.Alive));
				this.tcFirmwareUpdateToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcFirmwareUpdateToolStripButton.Name) && clients.Any((global::Brimelio.Manager.Common.ThinClient tc) => (tc.Platform == global::Brimelio.Manager.Common.ClientPlatform.ThinOS || tc.Platform == global::Brimelio.Manager.Common.ClientPlatform.WE) && tc.Authorized && tc.Alive));
				bool retrieveCfgEnabled;
				if (this.IsAuthorizedControl(this.tcRetrieveCfgToolStripButton.Name) && clients.All((global::Brimelio.Manager.Common.ThinClient tc) => tc.Platform != global::Brimelio.Manager.Common.ClientPlatform.Windows))
				{
					retrieveCfgEnabled = clients.Any((global::Brimelio.Manager.Common.ThinClient tc) => tc.Authorized && tc.Alive);
				}
				else
				{
					retrieveCfgEnabled = false;
				}
				this.tcRetrieveCfgToolStripButton.Enabled = retrieveCfgEnabled;
				bool sendCfgEnabled;
				if (this.IsAuthorizedControl(this.tcSendCfgToolStripButton.Name) && clients.All((global::Brimelio.Manager.Common.ThinClient tc) => tc.Platform != global::Brimelio.Manager.Common.ClientPlatform.Windows))
				{
					sendCfgEnabled = clients.Any((global::Brimelio.Manager.Common.ThinClient tc) => tc.Authorized && tc.Alive);
				}
				else
				{
					sendCfgEnabled = false;
				}
				this.tcSendCfgToolStripButton.Enabled = sendCfgEnabled;
				this.tcPowerOnToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcPowerOnToolStripButton.Name) && clients.Any((global::Brimelio.Manager.Common.ThinClient tc) => !tc.Alive));
				this.tcLogOffToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcLogOffToolStripButton.Name) && clients.Any((global::Brimelio.Manager.Common.ThinClient tc) => tc.Platform == global::Brimelio.Manager.Common.ClientPlatform.Windows && tc.Authorized && tc.Alive));
				this.tcRebootToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcRebootToolStripButton.Name) && clients.Any((global::Brimelio.Manager.Common.ThinClient tc) => tc.Authorized && tc.Alive));
				this.tcShutdownToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcShutdownToolStripButton.Name) && clients.Any((global::Brimelio.Manager.Common.ThinClient tc) => tc.Authorized && tc.Alive));
				this.tcAddTaskToolStripButton.Enabled = this.IsAuthorizedControl(this.tcAddTaskToolStripButton.Name);
				this.tcRecoveryToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcRecoveryToolStripButton.Name) && clients.Any((global::Brimelio.Manager.Common.ThinClient tc) => tc.Authorized));
				this.tcDeployImageToolStripButton.Enabled = (this.IsAuthorizedControl(this.tcDeployImageToolStripButton.Name) && clients.Any((global::Brimelio.Manager.Common.ThinClient tc) => tc.Platform == global::Brimelio.Manager.Common.ClientPlatform.Windows && tc.Authorized && tc.Alive));
			}
		}

		private void tcDeleteToolStripButton_Click(object sender, global::System.EventArgs e)
		{
			if (!this.IsAuthorizedControl(this.tcGroupDeleteToolStripMenuItem.Name) && !this.IsAuthorizedControl(this.tcDeleteToolStripMenuItem.Name))
			{
				return;
			}
			if (this.tcTreeView.Focused)
			{
				if (this.IsAuthorizedControl(this.tcGroupDeleteToolStripMenuItem.Name))
				{
					this.DeleteTcGroup(this.tcTreeView.SelectedNode);
					return;
				}
			}
			else if (this.tcObjectListView.SelectedObjects.Count > 0 && this.IsAuthorizedControl(this.tcDeleteToolStripMenuItem.Name))
			{
				this.DeleteThinClients(this.tcObjectListView.SelectedObjects.Cast<global::Brimelio.Manager.Common.ThinClient>());
			}
		}

		private void tcRemoveToolStripButton_Click(object sender, global::System.EventArgs e)
		{
			if (this.tcTreeView.Focused && this.tcObjectListView.SelectedObjects.Count == 0)
			{
				this.RemoveTcFromGroup(this.tcObjectListView.Objects.Cast<global::Brimelio.Manager.Common.ThinClient>());
				return;
			}
			if (this.tcObjectListView.SelectedObjects.Count > 0)
			{
				this.RemoveTcFromGroup(this.tcObjectListView.SelectedObjects.Cast<global::Brimelio.Manager.Common.ThinClient>());
			}
		}

		private void tcEwfEnableToolStripButton_Click(object sender, global::System.EventArgs e)
		{
			if (this.tcTreeView.Focused)
			{
				this.SetEWFState(this.tcObjectListView.Objects.Cast<global::Brimelio.Manager.Common.ThinClient>(), true);
				return;
			}
			if (this.tcObjectListView.SelectedObjects.Count > 0)
			{
				this.SetEWFState(this.tcObjectListView.SelectedObjects.Cast<global::Brimelio.Manager.Common.ThinClient>(), true);
			}
		}

		private void tcEwfDisableToolStripButton_Click(object sender, global::System.EventArgs e)
		{
			if (this.tcTreeView.Focused)
			{
				this.SetEWFState(this.tcObjectListView.Objects.Cast<global::Brimelio.Manager.Common.ThinClient>(), false);
				return;
			}
			if (this.tcObjectListView.SelectedObjects.Count > 0)
			{
				this.SetEWFState(this.tcObjectListView.SelectedObjects.Cast<global::Brimelio.Manager.Common.ThinClient>(), false);
			}
		}

		private void tcEwfCommitToolStripButton_Click(object sender, global::System.EventArgs e)
		{
			if (this.tcTreeView.Focused)
			{
				this.CommitEWF(this.tcObjectListView.Objects.Cast<global::Brimelio.Manager.Common.ThinClient>());
				return;
			}
			if (this.tcObjectListView.SelectedObjects.Count > 0)
			{
				this.CommitEWF(this.tcObjectListView.SelectedObjects.Cast<global::Brimelio.Manager.Common.ThinClient>());
			}
		}

		private void tcXtaPackagesToolStripButton_Click(object sender, global::System.EventArgs e)
		{
			this.ShowDialog(new global::Brimelio.Manager.Console.XtaUpdate.XtaPackagesForm());
		}
	}
}
