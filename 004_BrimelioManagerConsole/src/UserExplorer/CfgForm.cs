/*
 * Shows the connection entries that apply to one user group, lets the user add, edit, remove,
 * copy, paste and customize them, and lets the user move up to parent groups. _grpid is the group
 * being shown: Up pushes it onto _history and Back pops it. RefreshConnectionList reloads the
 * group, the title, the list and the toolbar state, and most actions call it when they finish. For
 * thin client groups, sending or retrieving the configuration starts a remote call. The timer then
 * polls that call every 500 ms until it leaves the Delivered state, and _cfgDone allows only one
 * such waiting job at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logger;
using Brimelio.Manager.Console.Widget;
using Brimelio.Manager.Client;

namespace Brimelio.Manager.Console.UserExplorer
{
	public partial class CfgForm : Form, IMgrConsole
	{
		private RemotingClient _rem = null;
		private ConsolePluginLoader _loader = null;
		private ClientConnection _currentConn = null;
		private UserGroup _grp = null;
		private ThinClient _tc = null;
		/// <summary>
		/// _bIsTC is true when the current group is a thin client. _cfgEdited is set by EditConn
		/// and read by FormClosing to offer a send. _sending is true while a send call is
		/// outstanding and is cleared by timer_Tick.
		/// </summary>
		private bool _bIsTC, _cfgEdited, _sending, _closeWhenDone;
		/// <summary>
		/// Starts signaled so the first waiting DoConfigJob passes. It is reset when a job starts
		/// and set again in timer_Tick when the job reaches a final status.
		/// </summary>
		private System.Threading.ManualResetEvent _cfgDone = new System.Threading.ManualResetEvent(true);

		private int _grpid = -1;
		/// <summary>
		/// Groups left through Up. Back pops from it and is enabled only while it is non-empty.
		/// </summary>
		private Stack<int> _history = new Stack<int>();
		/// <summary>
		/// Id returned by RPC_Call. -1 means no call has been made yet, and timer_Tick ignores it
		/// in that case.
		/// </summary>
		private int _opId = -1;
		private string _opText = "";

		public int OpId
		{
			get { return _opId; }
		}

		public CfgForm(ConsolePluginLoader loader, int grpid)
		{
			InitializeComponent();

			_loader = loader;
			_grpid = grpid;
			_rem = RemotingClient.GetInstance();
		}

		/// <summary>
		/// Queries the plugin for uid, then for each ancestor returned by UserGroup_GetParent,
		/// until a negative id comes back. An entry counts as a duplicate when Same matches one
		/// already collected, so the nearest group's copy wins. For example, group 7 with parent 3
		/// is queried as 7 then 3, and an entry defined in both keeps UserId 7. If any exception
		/// occurs, the walk stops, the plugin error is shown, and the entries gathered so far are
		/// returned.
		/// </summary>
		private ArrayList _EnumerateConnections(IMgrConsolePlugin plugin, int uid)
		{
			int i, j, k;
			bool bAdd;
			ArrayList currAL, l = new ArrayList();

			k = uid;
			try
			{
				while (k >= 0)
				{
					currAL = plugin.EnumerateConnections(k);
					for (i = 0; i < currAL.Count; i++)
					{
						ClientConnection cc = (ClientConnection)currAL[i];
						bAdd = true;
						for (j = 0; j < l.Count; j++)
						{
							ClientConnection cc2 = (ClientConnection)l[j];
							if (cc2.Same(cc))
							{
								bAdd = false;
								break;
							}
						}
						if (bAdd) l.Add(cc);
					}
					k = _rem.UserGroup_GetParent(k); //go up the chain to get the plugin entries defined for parent groups
				}
			}
			catch (System.Exception e) { MsgBox.ShowPluginError(plugin.GetPluginName(), e.Message); }

			return l;
		}

		/// <summary>
		/// Leaves the list empty when _grp is null. For thin clients, only plugins whose HasClient
		/// accepts the group contribute entries.
		/// </summary>
		private void PopulateAppListView()
		{
			int i, j, img;
			IMgrConsolePlugin[] plugins;
			ArrayList al;

			lvApps.BeginUpdate();
			lvApps.Items.Clear();
			plugins = _loader.GetPlugins();
			if (_grp != null)
			{
					for (j = 0; j < plugins.Length; j++)
					{
						if (!_bIsTC || (_bIsTC && plugins[j].HasClient(_grpid)))
						{
							al = _EnumerateConnections(plugins[j], _grpid);
							for (i = 0; i < al.Count; i++)
							{
								ClientConnection cc = (ClientConnection)al[i];
								ListViewItem lvi = new ListViewItem();
								lvi.Tag = cc;
								lvi.Text = cc.Name;
								// Entries owned by this group use the icon keyed by their
								// Application. Inherited entries use Application + "_alt". When no
								// key matches, the code falls back to image 0 or 1. A key only
								// matches when Application equals a plugin name registered in
								// CfgForm_Load.
								if (cc.UserId == _grpid)
								{
									img = ilCfg.Images.IndexOfKey(cc.Application);
									if (img == -1)
										lvi.ImageIndex = 0;
									else
										lvi.ImageIndex = img;
								}
								else
								{
									img = ilCfg.Images.IndexOfKey(cc.Application + "_alt");
									if (img == -1)
										lvi.ImageIndex = 1;
									else
										lvi.ImageIndex = img;
								}
								lvApps.Items.Add(lvi);
							}
						}
					}
			}
			lvApps.EndUpdate();
		}
		
		/// <summary>
		/// Everything is disabled first, so if UserGroup_Get returns null every action stays off
		/// and the list keeps its old contents.
		/// </summary>
		public void RefreshConnectionList()
		{
			tsbBack.Enabled = false;
			tsbGrpUp.Enabled = false;
			tsbAddConn.Enabled = false;
			tsbDeleteConn.Enabled = false;
			tsbCopyConn.Enabled = false;
			tsbPasteConn.Enabled = false;

			tsSeparator2.Visible = false;
			tsbRetrieveCfg.Visible = false;
			tsbRetrieveCfg.Enabled = false;
			tsbSendCfg.Visible = false;
			tsbSendCfg.Enabled = false;
			
			#region get information about the user / group
			if ((_grp = _rem.UserGroup_Get(_grpid)) != null)
			{
				// The assignment inside the condition records whether the group is a thin client
				// before the client record is fetched by QName.
				if (_bIsTC = _grp.Type == GroupType.ThinClient)
					_tc = _rem.ThinClient_Get(_grp.QName);
				else
					_tc = null;

				#region set title
				// A thin client group whose client record is null falls through to the group
				// titles. An unrecognised platform leaves the previous title in place.
				if (_bIsTC && _tc != null)
				{
					if (_grp.Platform == ThinClientPlatform.Linux)
						Text = "Linux Client Configuration - " + _tc.Name;
					else if (_grp.Platform == ThinClientPlatform.WinCE)
						Text = "Windows CE Client Configuration - " + _tc.Name;
					else if (_grp.Platform == ThinClientPlatform.Windows)
						Text = "Windows Client Configuration - " + _tc.Name;
				}
				else
				{
					if (_grp.Type == GroupType.Template)
						Text = "Template Configuration - " + _grp.Name;
					else
						Text = " Group Configuration - " + _grp.QName;
				}
				#endregion
				PopulateAppListView();
				tsbBack.Enabled = _history.Count > 0;
				// Tests ParentId > 0 here, which is the same test tsbGrpUp_Click applies to the id
				// returned by the server.
				tsbGrpUp.Enabled = (_grp.ParentId > 0);
				tsbAddConn.Enabled = true;
				// The list was just rebuilt with no selection, so Delete and Copy stay off until
				// lvApps_ItemSelectionChanged turns them on.
				tsbDeleteConn.Enabled = false;
				tsbCopyConn.Enabled = false;
				tsbPasteConn.Enabled = ConnectionClipBoard.GetInstance().Count > 0;
				
				#region thin client specific buttons
				if (_bIsTC && _tc != null)
				{
					tsSeparator2.Visible = true;
					// Retrieve is hidden for Windows clients, matching tsbRetrieveCfg_Click, which
					// acts only for Linux and WinCE. Both buttons reflect Alive as it was at
					// refresh time.
					tsbRetrieveCfg.Visible = !(_grp.Platform == ThinClientPlatform.Windows);
					tsbRetrieveCfg.Enabled = _tc.Alive;
					tsbSendCfg.Visible = true;
					tsbSendCfg.Enabled = _tc.Alive;
				}
				#endregion
			}
			#endregion
		}

		#region Create Form Event Handler
		/// <summary>
		/// Registers two icons per plugin, one under the plugin name and one under the name plus
		/// "_alt". This must happen before the first refresh so PopulateAppListView can find the
		/// keys. Errors are logged and shown, and the form stays open.
		/// </summary>
		private void CfgForm_Load(object sender, EventArgs e)
		{
			try
			{
				IMgrConsolePlugin[] plugins = _loader.GetPlugins();
				for (int i = 0; i < plugins.Length; i++)
				{
					ilCfg.Images.Add(plugins[i].GetPluginName(), plugins[i].GetIcon(MgrConsolePluginIconType.ConnectionNormal));
					ilCfg.Images.Add(plugins[i].GetPluginName() + "_alt", plugins[i].GetIcon(MgrConsolePluginIconType.ConnectionAlternate));
				}

				_currentConn = null;
				RefreshConnectionList();
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, "Error loading configuration. (" + ex.Message + ")", "Error Loading Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);
				ConsoleLog.LogException(ex);
			}
		}
		#endregion

		#region ListView
		#region Add Connection
		private void AddConnection()
		{
			IMgrConsolePlugin plugin;
			UserGroup grp;
			// The group is fetched again here so PluginListForm can filter plugins for it. Nothing
			// happens if the group is gone or the dialog is not Valid.
			if ((grp = _rem.UserGroup_Get(_grpid)) != null)
			{
				PluginListForm plf = new PluginListForm(this._loader, grp);
				plf.ShowDialog();
				if (plf.Valid)
				{
					plugin = plf.Plugin;
					try
					{
						plugin.New(this, _grpid);
						RefreshConnectionList();
					}
					catch (System.Exception ex) { MsgBox.ShowPluginError(plugin.GetPluginName(), ex.Message); }
				}
			}
		}
		#endregion

		#region Modify Connection
		/// <summary>
		/// Only entries owned by the current group are edited; inherited ones are handled by
		/// Customize. The three debug plugins do not mark the configuration as edited, so closing
		/// after using only them does not prompt for a send.
		/// </summary>
		private void EditConn(ClientConnection conn)
		{
			if (conn != null && _grpid == conn.UserId)
			{
				Cursor = Cursors.WaitCursor;
				IMgrConsolePlugin plugin;
				if ((plugin = _loader.GetPlugin(conn.Application)) != null)
				{
					try
					{
						if(plugin.GetPluginName() != "GlobalRegDebug" && plugin.GetPluginName() != "GroupDebug" && plugin.GetPluginName() != "RegDebug")
							_cfgEdited = true;
						plugin.Edit(this, conn.UserId, conn.Name);
						RefreshConnectionList();
					}
					catch (System.Exception ex) { MsgBox.ShowPluginError(plugin.GetPluginName(), ex.Message); }
				}
				Cursor = Cursors.Default;
			}
		}
		#endregion

		#region Delete Connection
		/// <summary>
		/// With one selection, the confirmation names the entry. If that entry's Tag is not a
		/// ClientConnection, dr stays None and nothing is removed. Inherited entries in the
		/// selection are skipped. Each plugin failure is reported on its own, and the list is
		/// refreshed once at the end.
		/// </summary>
		private void DeleteConnection()
		{
			DialogResult dr = DialogResult.None;

			if (lvApps.SelectedItems.Count < 1)
				return;

			IMgrConsolePlugin plugin;
			ClientConnection cc;
			if (lvApps.SelectedItems.Count == 1)
			{
				if ((cc = lvApps.SelectedItems[0].Tag as ClientConnection) != null)
					dr = MsgBox.ShowDeleteItem(cc.Name);
			}
			else
				dr = MsgBox.ShowDeleteItems(lvApps.SelectedItems.Count);

			if (DialogResult.OK == dr)
			{
				foreach (ListViewItem lvi in lvApps.SelectedItems)
				{
					if ((cc = lvi.Tag as ClientConnection) != null && cc.UserId == _grpid)
					{
						if ((plugin = _loader.GetPlugin(cc.Application)) != null)
						{
							try { plugin.Delete(cc.UserId, cc.Name); }
							catch (System.Exception ex) { MsgBox.ShowPluginError(plugin.GetPluginName(), ex.Message); }
						}
					}
				}
				RefreshConnectionList();
			}
		}
		#endregion

		#region Copy Connection
		/// <summary>
		/// The clipboard is cleared before the loop, so a selection holding only inherited entries
		/// leaves it empty. The status shows the entry's name when one is copied and the count when
		/// several are copied.
		/// </summary>
		private void CopyConnection()
		{
			ClientConnection cc;
			int copiedItems = 0;

			ConnectionClipBoard.GetInstance().Clear();
			foreach (ListViewItem lvi in lvApps.SelectedItems)
			{
				if ((cc = lvi.Tag as ClientConnection) != null && cc.UserId == _grpid)
				{
					tssProgress.Visible = true;
					ConnectionClipBoard.GetInstance().Add(cc);
					tssProgress.Visible = false;
					tsslStatus.Text = "\"" + cc.Name + "\" copied to clipboard.";
					copiedItems++;
					tsbPasteConn.Enabled = true;
				}
			}
			if (copiedItems > 1)
			{
				tsslStatus.Text = copiedItems.ToString() + " connections copied to clipboard.";
			}
		}
		#endregion

		#region Paste Connection
		/// <summary>
		/// Each clipboard entry is copied from its source group into the current group, provided
		/// its plugin allows Copy. An existing name is replaced only after confirmation. The list
		/// is refreshed after every entry, even when replacement is declined.
		/// </summary>
		private void PasteConnection()
		{
			ClientConnection cc;
			IMgrConsolePlugin plugin;

			for (int i = 0; i < ConnectionClipBoard.GetInstance().Count; i++)
			{
				cc = ConnectionClipBoard.GetInstance().Get(i);
				plugin = _loader.GetPlugin(cc.Application);
				
				try
				{
					if (plugin.CanDo(MgrConsolePluginOperation.Copy))
					{
						if (plugin.Exist(_grpid, cc.Name))
						{
							if (MsgBox.ShowReplaceItem(cc.Name) == DialogResult.OK)
								plugin.Copy(cc.UserId, cc.Name, _grpid); // only allow replacing in current group
						}
						else
							plugin.Copy(cc.UserId, cc.Name, _grpid);
						RefreshConnectionList();
					}
				}
				catch (System.Exception ex) { MsgBox.ShowPluginError(plugin.GetPluginName(), ex.Message); }
			}
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Enabled for any selection, including inherited entries, which Delete and Copy then skip.
		/// </summary>
		private void lvApps_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (lvApps.SelectedItems.Count > 0)
			{
				tsbDeleteConn.Enabled = true;
				tsbCopyConn.Enabled = true;
			}
			else
			{
				tsbDeleteConn.Enabled = false;
				tsbCopyConn.Enabled = false;
			}
		}

		/// <summary>
		/// _currentConn changes only when the click lands on an item; clicking empty space keeps
		/// the previous one. On a right click, one owned entry shows Edit plus Copy and Remove as
		/// its plugin allows. One inherited entry shows only Customize. Several entries show Copy
		/// and Remove. Otherwise Add is shown, plus Paste when the clipboard holds anything.
		/// </summary>
		private void lvApps_MouseUp(object sender, MouseEventArgs e)
		{
			ListViewItem lvi;

			if ((lvi = lvApps.GetItemAt(e.X, e.Y)) != null)
			{
				_currentConn = lvi.Tag as ClientConnection;
			}

			if (e.Button == MouseButtons.Right)
			{
				if (lvApps.SelectedItems.Count == 1 && _currentConn != null)
				{
					IMgrConsolePlugin plugin = _loader.GetPlugin(_currentConn.Application);
					miAddConn.Visible = false;
					miPasteConn.Visible = false;
					if (_currentConn.UserId == _grpid)
					{
						miEditConn.Visible = true;
						miCustomizeConn.Visible = false;
						miCopyConn.Visible = plugin.CanDo(MgrConsolePluginOperation.Copy);
						miDeleteConn.Visible = plugin.CanDo(MgrConsolePluginOperation.Delete);
					}
					else
					{
						miEditConn.Visible = false;
						miCustomizeConn.Visible = true;
						miCopyConn.Visible = false;
						miDeleteConn.Visible = false;
					}
				}
				else if (lvApps.SelectedItems.Count > 1)
				{
					miAddConn.Visible = false;
					miPasteConn.Visible = false;
					miEditConn.Visible = false;
					miCopyConn.Visible = true;
					miCustomizeConn.Visible = false;
					miDeleteConn.Visible = true;
				}
				else
				{
					miAddConn.Visible = true;
					miPasteConn.Visible = ConnectionClipBoard.GetInstance().Count > 0;
					miEditConn.Visible = false;
					miCopyConn.Visible = false;
					miCustomizeConn.Visible = false;
					miDeleteConn.Visible = false;
				}
				cmsConn.Show(lvApps, e.X, e.Y);
			}
		}

		/// <summary>
		/// A left double click edits the entry; EditConn ignores entries the current group does not
		/// own.
		/// </summary>
		private void lvApps_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				ListViewItem lvi = lvApps.GetItemAt(e.X, e.Y);
				if (lvi != null)
				{
					ClientConnection cc;
					if ((cc = lvi.Tag as ClientConnection) != null)
						EditConn(cc);
				}
			}
		}

		private void appListView_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
				DeleteConnection();
		}
		#endregion
		#endregion

		#region Context Menu Event Handlers
		private void miEditConn_Click(object sender, EventArgs e)
		{
			EditConn(_currentConn);
		}

		private void miAddConn_Click(object sender, EventArgs e)
		{
			AddConnection();
		}

		private void miPasteConn_Click(object sender, EventArgs e)
		{
			PasteConnection();
		}

		private void miCopyConn_Click(object sender, EventArgs e)
		{
			CopyConnection();
		}

		/// <summary>
		/// Copies each selected entry from its owning group into the current group, creating a
		/// local entry. Unlike PasteConnection, it does not check Exist or ask before replacing. It
		/// rebuilds only the list, leaving the toolbar state as it was.
		/// </summary>
		private void miCustomizeConn_Click(object sender, EventArgs e)
		{
			if (lvApps.SelectedItems.Count < 1)
				return;

			ClientConnection cc;
			IMgrConsolePlugin plugin;
			foreach (ListViewItem lvi in lvApps.SelectedItems)
			{
				if ((cc = lvi.Tag as ClientConnection) != null)
				{
					plugin = _loader.GetPlugin(cc.Application);
					plugin.Copy(cc.UserId, cc.Name, _grpid);
				}
			}			
			PopulateAppListView();
		}

		private void miDeleteConn_Click(object sender, EventArgs e)
		{
			DeleteConnection();
		}
		#endregion

		#region Toolbar
		private void tsbBack_Click(object sender, EventArgs e)
		{
			// Back is enabled only when _history is non-empty, so Pop has an item when reached
			// through the button.
			_grpid = _history.Pop();
			
			RefreshConnectionList();
		}

		private void tsbGrpUp_Click(object sender, EventArgs e)
		{
			// Asks the server for the parent rather than using _grp.ParentId. It moves only to a
			// positive id and records the current group for Back.
			int parent = _rem.UserGroup_GetParent(_grpid);
			
			if (parent > 0)
			{
				_history.Push(_grpid);
				_grpid = parent;
				RefreshConnectionList();
			}
		}

		private void tsbAddConn_Click(object sender, EventArgs e)
		{
			AddConnection();
		}

		private void tsbDeleteConn_Click(object sender, EventArgs e)
		{
			DeleteConnection();
		}

		private void tsbCopyConn_Click(object sender, EventArgs e)
		{
			CopyConnection();
		}

		private void tsbPasteConn_Click(object sender, EventArgs e)
		{
			PasteConnection();
		}

		/// <summary>
		/// With bWait set, it waits for any earlier job, marks this one running, and shows
		/// progress. It then starts the call and disables the list and the toolbar buttons, and
		/// timer_Tick undoes all of this. Without bWait, it only starts the call and sets _sending
		/// for a send, with no polling or status.
		/// </summary>
		private void DoConfigJob(ThinClient tc, ThinClientOperationType opType, bool bWait)
		{
			if (tc == null)
				return;
				
			if (bWait)
			{
				_cfgDone.WaitOne();
				_cfgDone.Reset();
				Cursor.Current = Cursors.WaitCursor;
				if (opType == ThinClientOperationType.GetConfiguration)
					_opText = "Retrieving configuration for \"" + tc.Name + "\"";
				else if (opType == ThinClientOperationType.SendConfiguration)
				{
					_sending = true;
					_opText = "Sending configuration to \"" + tc.Name + "\"";
				}
				tssProgress.Visible = true;
				tsslStatus.Text = _opText + "...";
				_opId = _rem.RPC_Call(tc.Id, opType);
				lvApps.Enabled = false;
				foreach (ToolStripItem c in tsConn.Items)
				{
					// An exact type test, so only plain ToolStripButton items are disabled and
					// separators are left alone.
					if (c.GetType() == typeof(ToolStripButton))
						((ToolStripButton)c).Enabled = false;
				}
				timer.Enabled = true;
			}
			else
			{
				if (opType == ThinClientOperationType.SendConfiguration)
				{
					_sending = true;
				}
				_opId = _rem.RPC_Call(tc.Id, opType);
			}
		}

		private void tsbRetrieveCfg_Click(object sender, EventArgs e)
		{
			if (_tc != null && _tc.Alive)
			{
				//only Linux or WinCE client are supported
				if (_tc.Platform == ThinClientPlatform.Linux || _tc.Platform == ThinClientPlatform.WinCE)
				{
					DoConfigJob(_tc, ThinClientOperationType.GetConfiguration, true);
				}
			}
		}

		private void tsbSendCfg_Click(object sender, EventArgs e)
		{
			if (_tc != null && _tc.Alive && _tc.Platform != ThinClientPlatform.Unknown)
			{
				// Windows clients are sent to directly. Other known platforms need a confirmation
				// first, because the client reboots after receiving the configuration.
				if (_tc.Platform == ThinClientPlatform.Windows)
				{
					DoConfigJob(_tc, ThinClientOperationType.SendConfiguration, true);
				}
				else
				{
					if (DialogResult.OK == MessageBox.Show(this,
						"Once the configuration has been sent, the client will be reboot.\r\nDo you wish to continue?",
						"Confirm Sending Configuration",
						MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
					{
						DoConfigJob(_tc, ThinClientOperationType.SendConfiguration, true);
					}
				}
			}
		}
		#endregion

		#region Form Event Handlers
		private void CfgForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Offers a send only when EditConn marked the configuration edited, no send is in
			// flight, and the client is alive on a known platform. The send is started without
			// waiting, and closing is never cancelled.
			if (_tc != null && _tc.Alive && _cfgEdited && !_sending && _tc.Platform != ThinClientPlatform.Unknown)
				if (DialogResult.Yes == MessageBox.Show(this,
					"Do you wish to send the configuration to \"" + _tc.Name + "\" before exiting?",
					"Send Configuration?",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
				{
					DoConfigJob(_tc, ThinClientOperationType.SendConfiguration, false);
				}
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			ThinClientOperation tco = null;
			// A null result or a Delivered status means the call is still pending, so polling
			// continues on the next tick.
			if (-1 != _opId && null != (tco = _rem.RPC_GetOp(_opId)))
			{
				if (tco.Status != ThinClientOperationStatus.Delivered)
				{
					timer.Enabled = false;
					tssProgress.Visible = false;
					Cursor.Current = Cursors.Default;
					// Statuses other than Succeeded or Failed leave the status text ending in
					// "...".
					if (tco.Status == ThinClientOperationStatus.Succeeded)
						tsslStatus.Text = _opText + " succeeded.";
					else if (tco.Status == ThinClientOperationStatus.Failed)
						tsslStatus.Text = _opText + " failed.";
					lvApps.Enabled = true;
					// Refreshing restores the toolbar buttons that DoConfigJob disabled, based on
					// the current group state.
					RefreshConnectionList();
					if (tco.Type == ThinClientOperationType.GetConfiguration)
						_cfgDone.Set();
					else if (tco.Type == ThinClientOperationType.SendConfiguration)
					{
						_sending = false;
						_cfgDone.Set();
					}
					if(_closeWhenDone)
						Close();
				}
			}
		}
		#endregion
	}
}
