/*
 * Shows a tree of group containers on the left and, on the right, a list of the children of one
 * group (_lvGroupId), both read from the server through the RemotingClient singleton. The tree is
 * rebuilt recursively from root id 0 by PopulateTreeView, which TzTreeView calls through its
 * Populate delegate. The list is diffed against the server's id list by PopulateListView, and each
 * group's items are kept in _lvCacheMap so that returning to a group needs no round trip. A
 * right-click records the pane in _currentCtrl and the group in _currentGrp, SetMenu picks the
 * menu items by group type, and the menu handlers open dialogs, write to the server and then call
 * UpdateView. UpdateMutex must be set before any refresh or tree drop, because those paths wait on
 * it, and the list's sort column and order are kept in the registry.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Microsoft.Win32;

using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console.Widget;
using Brimelio.Manager.Logger;

namespace Brimelio.Manager.Console.UserExplorer
{
	public class UserGroupExplorerControl : UserControl
	{
		/// <summary>
		/// Registry subkey under HKLM and the names of the two DWORD values that keep the list's
		/// sort column and sort order between sessions.
		/// </summary>
		private const String CONSOLE_REG_SUBKEY_PATH = "SOFTWARE\\telveNia\\MgrConsole";
		private const String GRP_SORT_COLUMN_VALUE = "GRPSortColumn";
        private const String GRP_SORT_ORDER_VALUE = "GRPSortOrder";

        /// <summary>
        /// Directory of the executing assembly, shared by all instances. The static dialog methods
        /// use it to locate the plugin folder, and it is set only when an instance runs
        /// InitControl.
        /// </summary>
        private static String _currentPath = "";
        /// <summary>
        /// Plugin loader shared by every instance and by the static configuration-dialog methods;
        /// whichever of them runs first creates it, and the others reuse it.
        /// </summary>
        private static ConsolePluginLoader _loader = null;
        
        /// <summary>
        /// Writable handle to the console subkey. It stays null if opening it failed, and then the
        /// write in listView_ColumnClick throws and is swallowed.
        /// </summary>
        private RegistryKey _rKey;
		private SnapinControl _owner = null;
		/// <summary>
		/// Supplied by the owner through UpdateMutex. _updateView and _Drop wait on it, and
		/// AutoUpdateView waits until it is free.
		/// </summary>
		private Mutex _updateMutex = null;
		private TzTreeView _tv = null;
		/// <summary>
		/// Tree selection as it was before a right-click or a collapse. Menu handlers and
		/// cmsMain_Closed put it back and then null it.
		/// </summary>
		private TreeNode _prevSelectedNode = null;        
		private RemotingClient _rem;
		private GroupListViewColumnSorter _lvGRPSorter = null;
		/// <summary>
		/// The pane (tree or list) that received the last right-click. Menu handlers compare its
		/// Name with _tv.Name to decide whether to act on the tree's selected node or on
		/// _currentGrp.
		/// </summary>
		private Control _currentCtrl = null;
		/// <summary>
		/// Group that the menu actions work on. It is set by list right-clicks and double-clicks,
		/// by every tree AfterSelect, and by SelectGroup.
		/// </summary>
		private UserGroup _currentGrp = null;
		/// <summary>
		/// Id of the group whose children the list shows; 0 means no group is shown yet, and the
		/// list's empty-area menu is then skipped.
		/// </summary>
		private int _lvGroupId = 0;
		private ArrayList _selectedIdList = null;
		/// <summary>
		/// Group id mapped to the ListViewItem array last shown for that group. SelectGroup reuses
		/// an entry instead of querying the server; moves drop the target's entry, and
		/// UpdateView(true) empties the whole map.
		/// </summary>
		private Dictionary<int, ListViewItem[]> _lvCacheMap = new Dictionary<int,ListViewItem[]>();
		/// <summary>
		/// Called with a status line when the list selection changes.
		/// </summary>
		private ItemSelectionChangedDelegate _itemSelectionChanged;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.ImageList ilUser;
		private System.Windows.Forms.ContextMenuStrip cmsMulti;
		private System.Windows.Forms.ToolStripMenuItem miDelMulti;
		private System.Windows.Forms.ContextMenuStrip cmsMain;
		private System.Windows.Forms.ToolStripMenuItem miEditUsrGrp;
		private System.Windows.Forms.ToolStripMenuItem miEditUsr;
		private System.Windows.Forms.ToolStripMenuItem miEditLocalUser;
		private System.Windows.Forms.ToolStripMenuItem miAddSubGrp;
		private System.Windows.Forms.ToolStripMenuItem miAddLocalUser;
		private System.Windows.Forms.ToolStripMenuItem miAddUsr;
		private System.Windows.Forms.ToolStripMenuItem miDelUsrGrp;
		private System.Windows.Forms.ImageList ilUserLV;
		private System.Windows.Forms.ToolStripMenuItem miADUsers;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ToolStripMenuItem miEditCfg;
		private System.Windows.Forms.ColumnHeader ugname;
		private System.Windows.Forms.ColumnHeader ugtype;
		private System.Windows.Forms.ImageList ilUserLVSmall;

		/// <summary>
		/// Lets UpdateView call _updateView on the UI thread through Control.Invoke.
		/// </summary>
		private delegate void UpdateDelegate(Boolean bClear);

		public UserGroupExplorerControl()
		{
			// The designer call must come first, because InitControl attaches the sorter to
			// listView and adds the tree to splitContainer, both of which it creates.
			InitializeComponent();
			InitControl();
		}

		private void InitControl()
		{
			// Any failure here (no rights on HKLM, a value of another kind) is swallowed. The list
			// then gets a column sorter with the defaults, which a column click changes but cannot
			// store.
			try
			{
				// CreateSubKey opens the key for writing, or creates it if it is absent.
				_rKey = Registry.LocalMachine.CreateSubKey (CONSOLE_REG_SUBKEY_PATH);   
				
				// The defaults are column 0 and 1, which casts to SortOrder.Ascending. The (int)
				// unboxing cast throws if a stored value is not an integer, which leads to the
				// catch below.
				_lvGRPSorter = new GroupListViewColumnSorter((int)_rKey.GetValue(GRP_SORT_COLUMN_VALUE, 0),
															 (SortOrder)_rKey.GetValue(GRP_SORT_ORDER_VALUE, 1));
				this.listView.ListViewItemSorter = _lvGRPSorter;
			}
			catch
			{
				_lvGRPSorter = new GroupListViewColumnSorter(0, SortOrder.Ascending);
				this.listView.ListViewItemSorter = _lvGRPSorter;
			}
			

			// Every server call in this control goes through this one client.
			_rem = RemotingClient.GetInstance();

			_currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			// Only the first instance builds the loader, which scans the "plugins" folder beside
			// the assembly for files matching *_plg.dll.
			if (_loader == null)
			{
				_loader = new ConsolePluginLoader(_currentPath + "\\plugins", "*_plg.dll"); 
			}
			
			
			// The tree is built here rather than by the designer. Its Populate, CanDrag and Drop
			// delegates route filling and drag-and-drop back into this control.
			_tv = new TzTreeView("TVUserGroup", true);

			_tv.Dock = DockStyle.Fill;
			_tv.ImageIndex = 0;
			_tv.ImageList = ilUser;
			_tv.SelectedImageIndex = 0;
			_tv.Size = new System.Drawing.Size(200, 200);
			_tv.Populate = new PopulateDelegate(this._Populate);
			_tv.CanDrag = new CanDragDelegate(this._CanDrag);
			_tv.Drop = new DropDelegate(this._Drop);
			_tv.KeyUp += new KeyEventHandler(tv_KeyUp);

			// Right-clicks on the tree record the pane and show cmsMain; see tv_MouseUp.
			_tv.MouseUp += new MouseEventHandler(this.tv_MouseUp);
			_tv.AfterSelect += new TreeViewEventHandler(this._tv_AfterSelect);
			// BeforeCollapse stores the selection, and AfterCollapse moves the list to the
			// collapsed node if that selection was hidden by the collapse.
			_tv.BeforeCollapse += new TreeViewCancelEventHandler(this._tv_BeforeCollapse);
			_tv.AfterCollapse += new TreeViewEventHandler(this._tv_AfterCollapse);

			
			this.Dock = DockStyle.Fill;
			// The designer fills only Panel2 (the list), so the tree goes into Panel1 here.
			this.splitContainer.Panel1.Controls.Add(_tv);
		}

		/// <summary>
		/// Does nothing while the server client is not running. Otherwise the list opens on the
		/// thin-client root's children, and both the thin-client root and the domain root are
		/// expanded.
		/// </summary>
		private void UserGroupExplorerControl_Load(object sender, EventArgs e)
		{
			if (_rem.Running)
			{
				_lvGroupId = _rem.UserGroup_GetRootId (GroupType.GROUP_TYPE_THINCLIENT_ROOT);
				_tv.UpdateTreeView();
				_tv.Expand(_lvGroupId);
				_tv.Expand(_rem.UserGroup_GetRootId (GroupType.GROUP_TYPE_DOMAIN));
				UpdateListView();
			}
		}

		#region Public Fields
		public SnapinControl Owner
		{
			get { return _owner; }
			set { _owner = value; }
		}

		/// <summary>
		/// Write-only; it must be set before UpdateView, AutoUpdateView or a tree drop runs, since
		/// each of them waits on it.
		/// </summary>
		public Mutex UpdateMutex
		{
			set { _updateMutex = value; }
		}

		public View ListViewType
		{
            get { return this.listView.View; }
			set { this.listView.View = value;}
		}

		public TzTreeView TreeView
		{
			get { return _tv; }
		}

		public ListView ListView
		{
            get { return this.listView; }
		}

		/// <summary>
		/// The same dictionary the control uses internally, so entries that callers add or remove
		/// change what SelectGroup shows.
		/// </summary>
		public Dictionary<int, ListViewItem[]> ListViewCache
		{
			get { return _lvCacheMap; }
		}

		public ItemSelectionChangedDelegate ItemSelectionChanged
		{
			get { return _itemSelectionChanged;}
			set { _itemSelectionChanged = value;}
		}

		#endregion

		#region Public Functions

		/// <summary>
		/// ShowDialog blocks until the dialog closes, so OpId is read after the user has finished
		/// with it.
		/// </summary>
		public static int ShowConfigModal(int grpid)
		{
			if (_loader == null)
			{
				_loader = new ConsolePluginLoader(_currentPath + "\\plugins", "*_plg.dll"); 
			}

			CfgForm cfgdlg = new CfgForm(_loader, grpid);

			cfgdlg.ShowDialog();

			return cfgdlg.OpId;
		}

		/// <summary>
		/// Show returns at once and leaves the dialog modeless, so OpId is read while the dialog is
		/// still open.
		/// </summary>
		public static int ShowConfiguration(int grpid)
		{
			if (_loader == null)
			{
				_loader = new ConsolePluginLoader(_currentPath + "\\plugins", "*_plg.dll"); 
			}

			CfgForm cfgdlg = new CfgForm(_loader, grpid);

			cfgdlg.Show();

			return cfgdlg.OpId;
		}

		/// <summary>
		/// The mutex is released as soon as it is acquired, so this only waits until no other
		/// refresh holds it. It then refreshes without clearing and without re-sorting the tree, on
		/// the calling thread.
		/// </summary>
		public void AutoUpdateView()
		{
			if (_updateMutex.WaitOne())
			{
				_updateMutex.ReleaseMutex();

				_tv.UpdateTreeView();
				UpdateListView();
			}
		}

		public void UpdateView()
		{
			UpdateView(false);
		}

		/// <summary>
		/// When called from a worker thread, Invoke runs _updateView on the UI thread and blocks
		/// the caller until it finishes.
		/// </summary>
		public void UpdateView(bool bClear)
		{
			if (this.InvokeRequired)
			{
				UpdateDelegate d = new UpdateDelegate(_updateView);
				this.Invoke(d, new object[] {bClear});
			}
			else
				_updateView(bClear);
		}


		/// <summary>
		/// With bClear set, the tree nodes, list items and cache are all dropped, so every entry is
		/// rebuilt from server data. The tree is sorted after each rebuild, and the list is
		/// refreshed for the current _lvGroupId without clearing.
		/// </summary>
		private void _updateView(Boolean bClear)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;

				if (_updateMutex.WaitOne())
				{
					if (bClear)
					{
						_tv.Clear();
						this.listView.Items.Clear();
						_lvCacheMap.Clear();
					}

					_tv.UpdateTreeView();
					_tv.Sort();
					UpdateListView();
				}
			}
			finally
			{
				_updateMutex.ReleaseMutex();
				this.Cursor = Cursors.Default;
			}
		}

        /// <summary>
        /// All type-specific items are hidden first, so nothing from the previous group's menu
        /// carries over. miEditCfg is never touched here and keeps its designer visibility.
        /// </summary>
        private void SetMenu(UserGroup grp)
        {
            this.miEditLocalUser.Visible = false;
            this.miEditUsrGrp.Visible = false;
            this.miEditUsr.Visible = false;
			this.miAddSubGrp.Visible = false;
			this.miAddLocalUser.Visible = false;
			this.miAddUsr.Visible = false;
			this.miDelUsrGrp.Visible = false;
			this.miADUsers.Visible = false;

            // Entries with ParentId 0 are tree roots, and they never get a Delete item.
            if (grp.ParentId != 0)
                this.miDelUsrGrp.Visible = true;

			if (grp.Type == GroupType.GROUP_TYPE_THINCLIENT)
            {
				// A thin client only offers "Add local user" when its platform is PLATFORM_XTC.
				if (grp.Platform == ThinClientPlatform.PLATFORM_XTC)
					this.miAddLocalUser.Visible = true;
            }
			else if (grp.Type == GroupType.GROUP_TYPE_USER_DOMAIN)
			{
				this.miEditUsr.Visible = true;
			}
			else if (grp.Type == GroupType.GROUP_TYPE_USER_ROAMING)
			{
				this.miEditUsr.Visible = true;
			}
			else if (grp.Type == GroupType.GROUP_TYPE_USER_LOCAL)
			{
				this.miEditLocalUser.Visible = true;
			}
			else if (grp.Type == GroupType.GROUP_TYPE_USERGROUP_DOMAIN)
			{
				this.miEditUsrGrp.Visible = true;
				this.miAddSubGrp.Visible = true;
				this.miAddUsr.Visible = true;
				this.miADUsers.Visible = true;
			}
			else if (grp.Type == GroupType.GROUP_TYPE_USERGROUP_THINCLIENT)
            {
                this.miEditUsrGrp.Visible = true;
                this.miAddSubGrp.Visible = true;
            }
            else if (grp.Type == GroupType.GROUP_TYPE_DOMAIN)
            {
                this.miAddSubGrp.Visible = true;
				this.miAddUsr.Visible = true;
				this.miADUsers.Visible = true;
            }
            else if (grp.Type == GroupType.GROUP_TYPE_THINCLIENT_ROOT)
            {
				this.miAddSubGrp.Visible = true;
            }
        }

		/// <summary>
		/// Reads ids from each selected item's Tag, which PopulateListView sets to the UserGroup;
		/// the ints are boxed into the ArrayList.
		/// </summary>
		private System.Collections.ArrayList GetSelectedLVGroupId()
		{
			ArrayList idlist = new ArrayList();
			foreach (ListViewItem lvitem in this.listView.SelectedItems)
			{
				idlist.Add (((UserGroup)lvitem.Tag).Id);
			}

			return idlist;
		}

		/// <summary>
		/// Puts the single tree id into the same list shape that the list-selection path produces.
		/// </summary>
		private System.Collections.ArrayList GetSelectedTVGroupId(int id)
		{
			ArrayList idlist = new ArrayList();
			idlist.Add (id);
			return idlist;
		}
        #endregion

		#region ListView
		/// <summary>
		/// Refreshes the current group without clearing, so items that are still present keep their
		/// place and their selection.
		/// </summary>
		private void UpdateListView()
		{
			PopulateListView(false);
		}

		/// <summary>
		/// Switching to another group clears the list before it is refilled.
		/// </summary>
		private void UpdateListView(int grpid)
		{
			_lvGroupId = grpid;
			PopulateListView(true);
		}

		private void PopulateListView(Boolean bClear)
		{
			ArrayList idlist;
			
			try
			{
				this.listView.EndUpdate();

				idlist = _rem.UserGroup_GetIdList (_lvGroupId);

				// The list is cleared when switching groups or when the group now has no children.
				// BeginUpdate suspends drawing, and the finally block ends it.
				if (bClear || idlist == null || idlist.Count < 1)
				{
					this.listView.BeginUpdate();
					this.listView.Items.Clear();
				}

				if (idlist != null && idlist.Count > 0)
				{
					int id;
					int imageidx;
					UserGroup grp;
                    String grptype;
					ListViewItem item;

					// Removes items whose id is no longer among the group's children. i-- re-reads
					// the slot the next item shifted into; for example, with items 5, 7, 9 and
					// server ids 5, 9, removing 7 at i=1 moves 9 to index 1, which is then
					// checked.
					for (int i = 0; i < this.listView.Items.Count; i++)
					{
						if (Int32.TryParse (this.listView.Items[i].Name, out id))
						{
							if (!idlist.Contains (id))
							{
								this.listView.Items.RemoveAt (i);
								i--;
							}
						}
					}				

					foreach (int uid in idlist)
					{
						grp = _rem.UserGroup_Get (uid);
						String label;

						// Only types at or above GROUP_TYPE_USERGROUP_THINCLIENT in enum order are
						// listed; null lookups and lower types are skipped.
						if (grp != null && grp.Type >= GroupType.GROUP_TYPE_USERGROUP_THINCLIENT)
						{
							if (grp.Type == GroupType.GROUP_TYPE_THINCLIENT)
							{
								// A thin client that has children is shown as a container, with
								// icon 2 instead of its platform icon.
								if (_rem.UserGroup_HasChild (uid))
								{
									// Image indexes select entries in ilUserLV and ilUserLVSmall,
									// whose key order is set in InitializeComponent.
									imageidx = 2;
									grptype = "Windows/Local accounts";
								}
								else if (grp.Platform == ThinClientPlatform.PLATFORM_XTC)
								{
									imageidx = 10;
									grptype = "Windows";
								}
								else if (grp.Platform == ThinClientPlatform.PLATFORM_UNIXBASED)
								{
									imageidx = 11;
									grptype = "Linux";
								}
								else if (grp.Platform == ThinClientPlatform.PLATFORM_OBDEREN)
								{
									imageidx = 12;
									grptype = "Windows CE";
								}
								else
								{
									imageidx = 1;
									grptype = "Other";
								}
							}
							else if (grp.Type == GroupType.GROUP_TYPE_USER_LOCAL)
							{
								imageidx = 5;
								grptype = "Local user";
							}
							else if (grp.Type == GroupType.GROUP_TYPE_USER_DOMAIN)
							{
								imageidx = 6;
								grptype = "Domain user";
							}
							else if (grp.Type == GroupType.GROUP_TYPE_USER_ROAMING)
							{
								imageidx = 7;
								grptype = "Roaming user";
							}
							else if (grp.Type == GroupType.GROUP_TYPE_USERGROUP_DOMAIN)
							{
								imageidx = 8;
								grptype = "Domain group";
							}
							else if (grp.Type == GroupType.GROUP_TYPE_USERGROUP_THINCLIENT)
							{
								imageidx = 3;
								grptype = "Thin client group";
							}
							else if (grp.Type == GroupType.GROUP_TYPE_DOMAIN)
							{
								imageidx = 0;
								grptype = "Domain";
							}
							else if (grp.Type == GroupType.GROUP_TYPE_THINCLIENT_ROOT)
							{
								imageidx = 4;
								grptype = "Thin clients";
							}
			                else
							{
								imageidx = 9;
								grptype = "Other";
							}

							// Thin clients are labelled with the client record's Name, looked up
							// by QName, and fall back to QName when no record is found.
							if (grp.Type == GroupType.GROUP_TYPE_THINCLIENT)
							{
								ThinClient tc = _rem.ThinClient_Get (grp.QName);
                                label = (tc != null) ? tc.Name : grp.QName;
							}
							else
							{
								label = grp.QName;
							}

							// Items are keyed by the group id as a string in Name, which is what
							// ContainsKey and the string indexer match on.
							if (!this.listView.Items.ContainsKey (grp.Id.ToString()))
							{
								item = this.listView.Items.Add (new ListViewItem (new string[]{label, grptype}, imageidx));
								item.Name = grp.Id.ToString();
								item.Tag = grp;
							}
							else
							{
								item = this.listView.Items[uid.ToString()];

								// An existing item is rewritten only when EqualsGRP reports a
								// difference. Each property is then set only if it changed, so
								// unchanged items are not redrawn.
								if (item != null && (item.Tag == null || (!grp.EqualsGRP (item.Tag as UserGroup))))
								{
									item.Tag = grp;

									if (item.Name != grp.Id.ToString())
										item.Name = grp.Id.ToString();
									if (item.ImageIndex != imageidx)
										item.ImageIndex = imageidx;
									if (item.Text != label)
										item.Text = label;
									if (item.SubItems[1].Text != grptype)
										item.SubItems[1].Text = grptype;
								}
							}
						}
					}
				}

				// update cache
				ListViewItem[] items = new ListViewItem[this.listView.Items.Count];
				// The array holds the same item objects as the list, so later in-place updates to
				// those items also show up in the cache entry.
				this.listView.Items.CopyTo (items, 0);
				_lvCacheMap[_lvGroupId] = items;					
			}	
			catch (ObjectDisposedException) {}
			catch (System.Threading.ThreadAbortException) {}
			catch (Exception e)
			{
				MessageBox.Show("Error updating client configuration list. (" + e.Message + ")", 
					"Client Configuration List Error", 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error);
			}
			finally
			{
				// EndUpdate is skipped once the list is being torn down, so the finally block does
				// not touch a disposed control.
				if (!this.listView.Disposing && !this.listView.IsDisposed)
					this.listView.EndUpdate();
			}
		}


		/// <summary>
		/// User entries, and thin clients without children, open the modeless configuration dialog.
		/// Any other entry is entered as a folder: the list switches to its children and the tree
		/// selects it.
		/// </summary>
		private void listView_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				ListViewItem mdlvw;

				if ((mdlvw = this.listView.GetItemAt (e.X, e.Y)) != null)
				{
					_selectedIdList = GetSelectedLVGroupId();
					UserGroup grp = (UserGroup)mdlvw.Tag;
					if (grp != null)
					{
						if (grp.Type == GroupType.GROUP_TYPE_USER_DOMAIN || 
							grp.Type == GroupType.GROUP_TYPE_USER_LOCAL || 
							grp.Type == GroupType.GROUP_TYPE_USER_ROAMING ||
							grp.Type == GroupType.GROUP_TYPE_USER_RESELLER ||
							(grp.Type == GroupType.GROUP_TYPE_THINCLIENT &&
							 !_rem.UserGroup_HasChild (grp.Id)))
						{
							UserGroupExplorerControl.ShowConfiguration (grp.Id);
						}
						else
						{
							this.UpdateListView (grp.Id);
							_tv.SelectItem (grp.Id);
							_currentGrp = grp;
						}
					}
				}
			}
		}

		/// <summary>
		/// One selected item gets the main menu for that group, re-read from the server. Several
		/// selected items get the delete-only menu. Clicking empty space while a group is shown
		/// gets the menu for the shown group itself.
		/// </summary>
		private void listView_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				_currentCtrl = this.listView;

				_selectedIdList = this.GetSelectedLVGroupId();
				UserGroup grp;
				int id;

				if (_selectedIdList.Count == 1)
				{
                    id = (int)_selectedIdList[0];
					if ((grp = _rem.UserGroup_Get (id)) != null)
					{
						SetMenu (grp);
						_currentGrp = grp;
						this.cmsMain.Show (this.listView, e.X, e.Y);
					}
				}
				else if (_selectedIdList.Count > 1)
				{
					// Multiple selection menu
					this.cmsMulti.Show (this.listView, e.X, e.Y);
				}
				else  if (_lvGroupId > 0)
				{
					// Group view menu
					id = _lvGroupId;
					if ((_currentGrp = _rem.UserGroup_Get (id)) != null)
					{
						SetMenu (_currentGrp);
						this.cmsMain.Show (this.listView, e.X, e.Y);
					}
				}
			}
		}

		private void listView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			ArrayList grpids = GetSelectedLVGroupId();
			// The payload carries the sender's name, so drop handlers can tell a list drag from a
			// tree drag, together with the shown group id and the selected ids.
			DoDragDrop (new TzDragData (this.listView.Name, _lvGroupId, grpids), DragDropEffects.Move); 
		}

		private void listView_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.Move;
		}

		/// <summary>
		/// Only drags that started in this list and land on an item are handled here; each dragged
		/// id is moved under the target item's group.
		/// </summary>
		private void listView_DragDrop(object sender, DragEventArgs e)
		{
			Point pt;
			DialogResult result;
			ListViewItem lvi;
			ArrayList dlist;
			TzDragData data;
			UserGroup grp;
			int i, idc, idp;

			// The progress form is fetched for every drop but only started when the payload type
			// is present.
			ProgressForm pForm = ProgressForm.GetInstance("Moving configuration entries...");

			if (e.Data.GetDataPresent ("Brimelio.Manager.Console.Widget.TzDragData", false))
			{
				data = (TzDragData)e.Data.GetData ("Brimelio.Manager.Console.Widget.TzDragData");

				this.Cursor = Cursors.WaitCursor;
				pForm.Begin();

				if (data.Sender.CompareTo (this.listView.Name) == 0)
				{
					pt = this.listView.PointToClient (new Point (e.X, e.Y));
					lvi = this.listView.GetItemAt (pt.X, pt.Y);

					dlist = (ArrayList)data.Data;

					if (lvi != null)
					{
						grp = (UserGroup)lvi.Tag;

						if (grp != null)
						{
							// The index advances only on a successful move or on Ignore. Retry
							// tests the same id again, and Abort leaves the remaining ids unmoved;
							// for example, with ids 4 and 6 where 4 cannot move, Ignore goes on to
							// 6.
							for (i = 0; i < dlist.Count; )
							{
								idc = (int)dlist[i];
								idp = grp.Id;
									
								if (_rem.UserGroup_CanMoveGroup (idc, idp))
								{
									_rem.UserGroup_MoveGroup (idc, idp);
									// The moved item leaves the current list at once, since it no
									// longer belongs to the shown group.
									this.listView.Items.Remove (this.listView.Items [idc.ToString()]);
									i++;
								}
								else
								{
									result = MessageBox.Show ("Warning : Not able to move this item", "Move a item", 
																MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Warning);

									if (result == DialogResult.Abort)
										break;
									else if (result == DialogResult.Ignore)
										i++;
								}
							}

							// clear the cache
							if (_lvCacheMap.ContainsKey (grp.Id))
								_lvCacheMap.Remove (grp.Id); 
						}
					}
				}

				// A full refresh brings the tree and the list in line with the server after the
				// moves.
				this.UpdateView();

				ProgressForm.EndProgress();
				this.Cursor = Cursors.Default;	
			}
		}

		/// <summary>
		/// A single dragged item is checked against the server for each hover target. Several items
		/// always show Move, and their failures come up at drop time; over empty space the effect
		/// set by DragEnter stays.
		/// </summary>
		private void listView_DragOver(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent ("Brimelio.Manager.Console.Widget.TzDragData", false))
			{
				TzDragData data = (TzDragData)e.Data.GetData ("Brimelio.Manager.Console.Widget.TzDragData");

				if (data.Sender.CompareTo (this.listView.Name) == 0)
				{
					ArrayList dlist = (ArrayList)data.Data;

					if (dlist.Count == 1)
					{
						Point pt = this.listView.PointToClient (new Point (e.X, e.Y));
						ListViewItem lvi = this.listView.GetItemAt (pt.X, pt.Y);

						if (lvi != null)
						{
							UserGroup dest = (UserGroup)lvi.Tag;

							if (dest != null)
								e.Effect = _rem.UserGroup_CanMoveGroup ((int)dlist[0], dest.Id) ? DragDropEffects.Move : DragDropEffects.None;
						}
					}
					else
						e.Effect = DragDropEffects.Move;
				}
			}
		}
		#endregion

		#region TreeView

		/// <summary>
		/// Starting at pid, the method removes child nodes whose ids are gone, then inserts only
		/// container types and recurses into each one it inserted. User entries never appear in the
		/// tree.
		/// </summary>
		private void PopulateTreeView(int pid)
		{
			try
			{
				int id;
				int imageidx;
				UserGroup grp;
				ArrayList idlist = _rem.UserGroup_GetIdList (pid);

				TreeNode parentNode = _tv.GetNode (pid);
				
				if (idlist != null)
				{
					if (parentNode != null && parentNode.Nodes != null && parentNode.Nodes.Count > 0)
					{
						// The loop walks a copy of the node collection, so RemoveNode can change
						// the real collection while it runs.
						foreach (TreeNode node in new ArrayList (parentNode.Nodes))
						{
							if (Int32.TryParse (node.Name, out id))
							{
								if (!idlist.Contains (id))
									_tv.RemoveNode (id);
							}
						}
					}

					String label;

					for (int i = 0; i < idlist.Count; i++)
					{
						imageidx = 0;
						id = (int)idlist[i];

						if ((grp = _rem.UserGroup_Get (id)) != null)
						{
							Boolean bInsert = false;
							label = grp.QName;
							
							if (grp.Type == GroupType.GROUP_TYPE_THINCLIENT)
							{
								ThinClient tc = _rem.ThinClient_Get (grp.QName);
								if (tc != null)
									label = tc.Name;

								// A thin client becomes a tree node only when it has children.
								if (_rem.UserGroup_HasChild (id))
								{
									bInsert = true;
									imageidx = 1;
								}
							}
							else if (grp.Type == GroupType.GROUP_TYPE_USERGROUP_DOMAIN)
							{
								bInsert = true;
								imageidx = 4;
							}
							else if (grp.Type == GroupType.GROUP_TYPE_USERGROUP_THINCLIENT)
							{
								bInsert = true;
								imageidx = 2;
							}
							else if (grp.Type == GroupType.GROUP_TYPE_DOMAIN)
							{
								bInsert = true;
								imageidx = 0;
							}
							else if (grp.Type == GroupType.GROUP_TYPE_THINCLIENT_ROOT)
							{
								bInsert = true;
								imageidx = 3;
							}

							if (bInsert)
							{
								// Children of root id 0 are inserted at the top level; every other
								// node is inserted under its parent's node.
								if (pid == 0)
									_tv.InsertItem (label, grp, grp.Description, imageidx, id);
								else
									_tv.InsertItem (pid, label, grp, grp.Description, imageidx, id);

								PopulateTreeView (id);
							}
						}
					}
				}
			}
			catch (ObjectDisposedException) {}
			catch (System.Threading.ThreadAbortException) {}
			catch (Exception e)
			{
				MessageBox.Show ("Error updating client configuration tree. (" + e.Message + ")", 
									"Client Configuration Tree Error", 
									MessageBoxButtons.OK, 
									MessageBoxIcon.Error);
			}
			finally
			{
				// Each recursion level ends its own update when it finishes.
				if (!_tv.Disposing && !_tv.IsDisposed)
					_tv.EndUpdate();
			}
		}

		/// <summary>
		/// The argument is ignored, and the whole tree is filled from root id 0.
		/// </summary>
		private void _Populate (Object tztv)
		{
			this.PopulateTreeView (0);
		}

		/// <summary>
		/// Points the list at the node's group and uses the cached items when it can; otherwise it
		/// reloads from the server with a cleared list. Any auto or manual refresh in progress in
		/// the owner is cancelled first, so _owner must be set.
		/// </summary>
		private void SelectGroup(TreeNode node)
		{
			this.Cursor = Cursors.WaitCursor;

			UserGroup grp = node.Tag as UserGroup;

			if (grp != null)
			{
				if (_owner.IsAutoRefreshing())
				{
					_owner.CancelAutoRefresh();
				}

				if (_owner.IsManuallyRefreshing())
				{
					_owner.CancelManualRefresh();
				}

				_lvGroupId = grp.Id;
				_currentGrp = grp;
				_selectedIdList = this.GetSelectedTVGroupId (grp.Id);

				if (_lvCacheMap.ContainsKey(_lvGroupId))
				{
					listView.Items.Clear();
					listView.Items.AddRange (_lvCacheMap[_lvGroupId]);
					// Restored items may carry selection state from their last display, so it is
					// cleared.
					listView.SelectedItems.Clear();
				}
				else
				{
					this.UpdateListView (grp.Id);
				}
			}

			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Tree drags carry one boxed id and are checked with the server. List drags carry an
		/// ArrayList: a single item is checked, several are accepted and checked one by one in
		/// _Drop, and any other sender is refused.
		/// </summary>
		private Boolean _CanDrag (Object bsntv, TzDragData data, int id)
		{
			if (data.Sender.CompareTo (_tv.Name) == 0)
			{
				return (_rem.UserGroup_CanMoveGroup ((int)data.Data, id));
			}
			else if (data.Sender.CompareTo (this.listView.Name) == 0)
			{
				ArrayList dlist = (ArrayList)data.Data;

				return (dlist.Count != 1 || _rem.UserGroup_CanMoveGroup ((int)dlist[0], id) );
			}
			return false;
		}

		/// <summary>
		/// Moves the dragged groups under the group with the given id, first in the tree's nodes
		/// and then on the server. The mutex is released before UpdateView, which waits on it
		/// again, and the target's cache entry is dropped.
		/// </summary>
		private void _Drop (Object bsntv, TzDragData data, int id, DragEventArgs e)
		{
			int i, idc, idp;
			TzTreeView tv = (TzTreeView)bsntv;
			TreeNode node;
			ArrayList dlist;
			DialogResult result;
			ProgressForm pForm = ProgressForm.GetInstance("Moving configuration entries...");

			this.Cursor = Cursors.WaitCursor;
			pForm.Begin();

			if (_updateMutex.WaitOne())
			{
				if (data.Sender.CompareTo (_tv.Name) == 0)
				{
					idc = (int)data.Data;
					idp = id;
					ConsoleLog.LogMessage("drop " + (int)data.Data + " to " + id);

					if ((node = tv.GetNode (idc)) != null)
					{
						// The node is re-parented in place and NodeMap is repointed at it, so
						// later GetNode lookups for idc find it under its new parent.
						node.Parent.Nodes.Remove (node);
						tv.GetNode (id).Nodes.Add (node);
						tv.NodeMap [idc] = node;
					}

					_rem.UserGroup_MoveGroup (idc, idp);
				}
				else if (data.Sender.CompareTo (this.listView.Name) == 0)
				{
					dlist = (ArrayList)data.Data;

					for (i = 0; i < dlist.Count; )
					{
						idc = (int)dlist[i];
						idp = id;

						// An item dropped on its own node is skipped instead of being sent to the
						// server.
						if (idc == idp)
						{
							i++;
							continue;
						}
			
						// The abort/retry/ignore loop works the same way as in listView_DragDrop,
						// but here the node is also moved in the tree.
						if (_rem.UserGroup_CanMoveGroup (idc, idp))
						{
							if ((node = tv.GetNode (idc)) != null)
							{
								node.Parent.Nodes.Remove (node);
								tv.GetNode (id).Nodes.Add (node);
								tv.NodeMap [idc] = node;
							}
							this.listView.Items.Remove (this.listView.Items [idc.ToString()]);
							_rem.UserGroup_MoveGroup (idc, idp);
							i++;
						}
						else
						{
							result = MessageBox.Show ("Warning : Not able to move this item", "Move an item", 
														MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Warning);

							if (result == DialogResult.Abort)
								break;
							else if (result == DialogResult.Ignore)
								i++;
						}
					}
				}

				_updateMutex.ReleaseMutex();
			}

			// clear the cache
			if (_lvCacheMap.ContainsKey (id))
				_lvCacheMap.Remove (id); 

			this.UpdateView();

			ProgressForm.EndProgress();
			this.Cursor = Cursors.Default;	
		}
		#endregion

		#region Menu event handler

		private void miAddSubGrp_Click(object sender, System.EventArgs e)
		{
			// From the tree, the parent is the selected node's group; from the list, it is the
			// _currentGrp recorded by the right-click.
			Boolean bFromTreeView = (_currentCtrl.Name == _tv.Name);
			Boolean bValid = false;
			GroupType type;
			TreeNode node = _tv.SelectedNode;

			if (bFromTreeView)
			{
				if (node == null)
					return;

				_currentGrp = node.Tag as UserGroup;
			}

			if (_currentGrp == null)
				return;

			GrpForm grpdlg = new GrpForm();

			// The dialog reopens until a name that is free under this parent is entered or the
			// user cancels; ExistingGroup returns -1 when no match exists.
			while (!bValid)
			{
				grpdlg.ShowDialog();

				if (grpdlg.Valid)
				{
					// The new group's type comes from the parent's SubGroupType, not from the
					// dialog.
					type = _currentGrp.SubGroupType;

					if (_rem.UserGroup_ExistingGroup (_currentGrp.Id, type, grpdlg.GroupName) == -1)
					{
						_rem.UserGroup_Insert (_currentGrp.Id, type, grpdlg.GroupName, "", "", grpdlg.Comment);
						bValid = true;
						this.UpdateView();
						if (node != null)
							node.Expand();
					}
					else
						MsgBox.ShowDuplicatedGroup();
				}
				else
					bValid = true;
			}

			if (bFromTreeView && _prevSelectedNode != null)
			{
				_tv.SelectedNode = _prevSelectedNode;
				_prevSelectedNode = null;
			}
		}

		private void miEditUsrGrp_Click(object sender, System.EventArgs e)
		{
			int existing;
			Boolean bFromTreeView = (_currentCtrl.Name == _tv.Name);
			Boolean bValid = false;

			if (bFromTreeView)
			{
				if (_tv.SelectedNode == null)
					return;

				_currentGrp = _tv.SelectedNode.Tag as UserGroup;
			}

			if (_currentGrp == null)
				return;

			GrpForm grpdlg = new GrpForm(_currentGrp.Label, _currentGrp.Description);

			while (!bValid)
			{
				grpdlg.ShowDialog();

				if (grpdlg.Valid)
				{
					existing = _rem.UserGroup_ExistingGroup (_currentGrp.ParentId, _currentGrp.Type, grpdlg.GroupName);

					// A match on this group's own Id is accepted, so saving without a name change
					// does not count as a duplicate.
					if (existing == -1 || existing == _currentGrp.Id)
					{
						_currentGrp.Label = grpdlg.GroupName;
						_currentGrp.Description = grpdlg.Comment;
						_rem.UserGroup_UpdateInfo (_currentGrp.Id, _currentGrp.Type, _currentGrp.Label, _currentGrp.Name, _currentGrp.Domain, _currentGrp.Description);
						bValid = true;
						this.UpdateView();
					}
					else
						MsgBox.ShowDuplicatedGroup();
				}
				else
					bValid = true;
			}

			if (bFromTreeView && _prevSelectedNode != null)
			{
				_tv.SelectedNode = _prevSelectedNode;
				_prevSelectedNode = null;
			}
		}

		private void miAddLocalUser_Click(object sender, System.EventArgs e)
		{
			Boolean bFromTreeView = (_currentCtrl.Name == _tv.Name);
			int existing;
			Boolean bValid = false;

			if (bFromTreeView)
			{
				if (_tv.SelectedNode == null)
					return;

				_currentGrp = _tv.SelectedNode.Tag as UserGroup;
			}

			if (_currentGrp == null)
				return;

			LocalUsrForm luserdlg = new LocalUsrForm();

			while (!bValid)
			{
				// The name choices are reloaded on every pass, from the server's local users for
				// this group's Domain.
				luserdlg.SetNames (_rem.UserGroup_GetLocalUserList (_currentGrp.Domain));
				luserdlg.ShowDialog();

				if (luserdlg.Valid)
				{
					existing = _rem.UserGroup_ExistingGroup (_currentGrp.Id, GroupType.GROUP_TYPE_USER_LOCAL, luserdlg.UserName);

					if (existing == -1)
					{
						_rem.UserGroup_Insert (_currentGrp.Id, GroupType.GROUP_TYPE_USER_LOCAL, "", luserdlg.UserName, _currentGrp.Domain, luserdlg.Comment);
						bValid = true;
						this.UpdateView();
					}
					else
						MsgBox.ShowDuplicatedUser(luserdlg.UserName);
				}
				else
					bValid = true;
			}

			if (bFromTreeView && _prevSelectedNode != null)
			{
				_tv.SelectedNode = _prevSelectedNode;
				_prevSelectedNode = null;
			}
		}

		private void miEditLocalUser_Click(object sender, EventArgs e)
		{
			int existing;
			Boolean bValid = false;

			if (_currentGrp == null)
				return;

			LocalUsrForm luserdlg = new LocalUsrForm(_currentGrp.Name, _currentGrp.Description);

			while (!bValid)
			{
				luserdlg.SetNames (_rem.UserGroup_GetLocalUserList (_currentGrp.Domain));
				luserdlg.ShowDialog();

				if (luserdlg.Valid)
				{
					// The duplicate check uses the user's parent and type, and it accepts the
					// user's own Id as in miEditUsrGrp_Click.
					existing = _rem.UserGroup_ExistingGroup (_currentGrp.ParentId, _currentGrp.Type, luserdlg.UserName);

					if (existing == -1 || existing == _currentGrp.Id)
					{
						_currentGrp.Name = luserdlg.UserName;
						_currentGrp.Description = luserdlg.Comment;
						_rem.UserGroup_UpdateInfo (_currentGrp.Id, _currentGrp.Type, _currentGrp.Label, _currentGrp.Name, _currentGrp.Domain, _currentGrp.Description);
						bValid = true;
						this.UpdateView();
					}
					else
						MsgBox.ShowDuplicatedUser();
				}
				else
					bValid = true;
			}
		}

		/// <summary>
		/// Adds a user under _currentGrp; the dialog's Local flag selects the roaming type, and
		/// otherwise the domain type is used.
		/// </summary>
		private void miAddUsr_Click(object sender, System.EventArgs e)
		{
			Boolean bFromTreeView = (_currentCtrl.Name == _tv.Name);
			Boolean bValid = false;

			if (bFromTreeView && _tv.SelectedNode == null)
				return;

			DomainUsrForm udomdlg = new DomainUsrForm();
			udomdlg.SetUserList (_rem.UserGroup_GetLocalUserList());
			udomdlg.SetDomainList (_rem.UserGroup_GetDomainList());

			while (!bValid)
			{
				udomdlg.ShowDialog();

				if (udomdlg.Valid)
				{
					GroupType type;

					if (udomdlg.Local)
						type = GroupType.GROUP_TYPE_USER_ROAMING;
					else
						type = GroupType.GROUP_TYPE_USER_DOMAIN;

					// Duplicates are found by type, domain and name, whatever the parent group.
					if (!_rem.UserGroup_DomainUserExists (type, udomdlg.Domain, udomdlg.UserName))
					{
						_rem.UserGroup_Insert (_currentGrp.Id, type, "", udomdlg.UserName, udomdlg.Domain, udomdlg.Comment);
						bValid = true;
						// SelectGroup reloads the list for the selected tree node before the full
						// refresh.
						this.SelectGroup (_tv.SelectedNode);
						this.UpdateView();
					}
					else
						MsgBox.ShowDuplicatedUser(udomdlg.Domain + "\\" + udomdlg.UserName);
				}
				else
				{
					bValid = true;

					if (bFromTreeView && _prevSelectedNode != null)
					{
						_tv.SelectedNode = _prevSelectedNode;
						_prevSelectedNode = null;
					}
				}
			}
		}

		private void miEditUsr_Click(object sender, System.EventArgs e)
		{
			Boolean bValid = false;
			GroupType type;
			DomainUsrForm udomdlg;

			// Only domain and roaming users can be edited here; for any other type the handler
			// returns before showing the dialog.
			if (_currentGrp.Type == GroupType.GROUP_TYPE_USER_DOMAIN)
			{
				udomdlg = new DomainUsrForm (_currentGrp.Name, false, _currentGrp.Domain, _currentGrp.Description);
			}
			else if (_currentGrp.Type == GroupType.GROUP_TYPE_USER_ROAMING)
			{
				udomdlg = new DomainUsrForm (_currentGrp.Name, true, _currentGrp.Domain, _currentGrp.Description);
			}
			else
				return;

			udomdlg.SetDomainList (_rem.UserGroup_GetDomainList());
			udomdlg.SetUserList (_rem.UserGroup_GetLocalUserList());


			while (!bValid)
			{
				udomdlg.ShowDialog();

				if (udomdlg.Valid)
				{
					if (udomdlg.Local)
						type = GroupType.GROUP_TYPE_USER_ROAMING;
					else
						type = GroupType.GROUP_TYPE_USER_DOMAIN;

					// The check is skipped while type, domain and name are unchanged, or it would
					// find the edited user itself and report a duplicate.
					if ((type == _currentGrp.Type && udomdlg.Domain == _currentGrp.Domain && udomdlg.UserName == _currentGrp.Name)
						|| !_rem.UserGroup_DomainUserExists (type, udomdlg.Domain, udomdlg.UserName))
					{
						_currentGrp.Name = udomdlg.UserName;
						_currentGrp.Domain = udomdlg.Domain;
						_currentGrp.Description = udomdlg.Comment;
						_currentGrp.Type = type;
						_rem.UserGroup_UpdateInfo (_currentGrp.Id, _currentGrp.Type, _currentGrp.Label, _currentGrp.Name, _currentGrp.Domain, _currentGrp.Description);
						bValid = true;
						this.UpdateView();
					}
					else
						MsgBox.ShowDuplicatedUser(udomdlg.Domain + "\\" + udomdlg.UserName);
				}
				else
					bValid = true;
			}
		}

		/// <summary>
		/// Inserts each imported name as a domain user under _currentGrp and silently skips names
		/// that already exist in the chosen domain.
		/// </summary>
		private void miADUsers_Click(object sender, EventArgs e)
		{
			Boolean bFromTreeView = (_currentCtrl.Name == _tv.Name);

			if (bFromTreeView && _tv.SelectedNode == null)
				return;

			ImportUsersForm usersdlg = new ImportUsersForm();
			usersdlg.ShowDialog();

			if (usersdlg.Valid)
			{
				ArrayList dlist = usersdlg.UserList;
				string name;

				for (int i = 0; i < dlist.Count; i++)
				{
					name = (string)dlist[i];
					if (!_rem.UserGroup_DomainUserExists(GroupType.GROUP_TYPE_USER_DOMAIN, usersdlg.Domain, name))
						_rem.UserGroup_Insert(_currentGrp.Id, GroupType.GROUP_TYPE_USER_DOMAIN, "", name, usersdlg.Domain, "Active Directory User");
				}

				this.SelectGroup (_tv.SelectedNode);
				this.UpdateView();				
			}
			else
			{
				if (bFromTreeView && _prevSelectedNode != null)
				{
					_tv.SelectedNode = _prevSelectedNode;
					_prevSelectedNode = null;
				}
			}
		}

        /// <summary>
        /// When there was no earlier selection, or the right-clicked node is the selected one, the
        /// parent node becomes the selection to fall back to. That parent is then loaded into the
        /// list, because the shown group may be the one deleted.
        /// </summary>
        private void DeleteTvUsrGrp()
        {
            Boolean prevNodeToBeDeleted = false;
            UserGroup grp = null;

            if (_tv.SelectedNode == null)
				return;

            if (_prevSelectedNode == null || (_prevSelectedNode == _tv.SelectedNode))
            {
                _prevSelectedNode = _tv.SelectedNode.Parent;
                prevNodeToBeDeleted = true;
            }

            grp = _tv.SelectedNode.Tag as UserGroup;

            if (grp != null)
            {
                // Root entries (ParentId 0) are never deleted, and the user must confirm every
                // other deletion.
                if (grp.ParentId != 0 && DialogResult.OK == MsgBox.ShowDeleteItem(grp.QName))
                {
                    _rem.UserGroup_DeleteGroup(grp.Id);
                    _tv.RemoveNode(grp.Id);
                    this.UpdateView();
                }
            }
            // The fallback selection is put back even when the deletion was cancelled.
            if (_prevSelectedNode != null)
            {
                _tv.SelectedNode = _prevSelectedNode;
                if (prevNodeToBeDeleted)
                    this.SelectGroup(_prevSelectedNode);
                _prevSelectedNode = null;
            }
        }

        /// <summary>
        /// A single selection is confirmed by name, with thin clients named from their client
        /// record; several selections are confirmed by count.
        /// </summary>
        private void DeleteUsrGrp()
        {
            UserGroup grp = null;
            ThinClient tc = null;
            string name = "";

			if (this.listView.SelectedItems.Count > 0)
			{
                if (this.listView.SelectedItems.Count == 1)
                {
                    grp = this.listView.SelectedItems[0].Tag as UserGroup;

                    if (grp != null)
					{
						if (grp.Type == GroupType.GROUP_TYPE_THINCLIENT)
						{
							tc = _rem.ThinClient_Get(grp.QName);

							if (tc != null)
								name = tc.Name;
							else
								name = grp.QName;
						}
						else
							name = grp.QName;

						if (DialogResult.OK == MsgBox.ShowDeleteItem(name))
                        {
                            _rem.UserGroup_DeleteGroup(grp.Id);
                            this.listView.Items.Remove(this.listView.Items[grp.Id.ToString()]);
                            this.UpdateView();
                        }
                    }
                }                    
                else if (DialogResult.OK == MsgBox.ShowDeleteItems(this.listView.SelectedItems.Count))
                {
					foreach (ListViewItem lvi in this.listView.SelectedItems)
					{
						grp = lvi.Tag as UserGroup;

						if (grp != null)
						{
							_rem.UserGroup_DeleteGroup(grp.Id);
							this.listView.Items.Remove(this.listView.Items[grp.Id.ToString()]);
						}
					}
                    this.UpdateView();
                }
            }
        }

		/// <summary>
		/// Deletes from whichever pane received the last right-click.
		/// </summary>
		private void miDelUsrGrp_Click(object sender, System.EventArgs e)
		{
			if (_currentCtrl.Name == _tv.Name)
			{
                DeleteTvUsrGrp();
			}
			else
			{
                DeleteUsrGrp();
            }
		}
        #endregion

		#region Event handler
		/// <summary>
		/// Closing the menu without clicking an item puts back the tree selection that the
		/// right-click replaced; after an item click, the menu handler restores it instead.
		/// </summary>
		private void cmsMain_Closed(object sender, System.Windows.Forms.ToolStripDropDownClosedEventArgs e)
		{
			if (ToolStripDropDownCloseReason.ItemClicked != e.CloseReason && _prevSelectedNode != null)
			{
				_tv.SelectedNode = _prevSelectedNode;
				_prevSelectedNode = null;
			}
		}

		/// <summary>
		/// Any mouse button reaches this handler, but only a right-click over a node changes the
		/// selection and shows the menu.
		/// </summary>
		private void tv_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				_currentCtrl = _tv;
			}
			
			Point pt = new Point (e.X, e.Y);
			TreeNode node = _tv.GetNodeAt (pt);

			if (node == null)
				return;

			if (e.Button == MouseButtons.Right)
			{
				_prevSelectedNode = _tv.SelectedNode;
				// Setting SelectedNode in code raises AfterSelect with an action other than mouse
				// or keyboard, so _tv_AfterSelect updates _currentGrp but does not reload the
				// list.
				_tv.SelectedNode = node;	// Select the node but not activate the OnSelect event

				UserGroup grp = node.Tag as UserGroup;

				if (grp != null)
				{
					SetMenu (grp);
					this.cmsMain.Show (_tv, pt);
				}
			}
		}

        private void tv_KeyUp (object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteTvUsrGrp();
            }
        }

		/// <summary>
		/// _currentGrp follows every selection, including selections made in code. Only selections
		/// by mouse or keyboard load the list and expand the node.
		/// </summary>
		private void _tv_AfterSelect (object sender, TreeViewEventArgs e)
		{
			UserGroup grp;

			if ((grp = e.Node.Tag as UserGroup) != null)
			{
				_currentGrp = grp;
			}

			if (e.Action == TreeViewAction.ByMouse || e.Action == TreeViewAction.ByKeyboard)
			{
				this.SelectGroup (e.Node);
				e.Node.Expand();
			}
		}

		private void _tv_BeforeCollapse (object sender, TreeViewCancelEventArgs e)
		{
			_prevSelectedNode = _tv.SelectedNode;
		}

		/// <summary>
		/// If the selection was inside the collapsed branch, the collapsed node takes over the
		/// list. For example, with a grandchild of A selected, collapsing A hides it, so A's
		/// children are shown.
		/// </summary>
		private void _tv_AfterCollapse (object sender, TreeViewEventArgs e)
		{
			if (_prevSelectedNode != null && !_prevSelectedNode.IsVisible)
			{
				this.SelectGroup (e.Node);
				_prevSelectedNode = null;
			}
		}
		
		private void miDelMulti_Click(object sender, System.EventArgs e)
		{
            DeleteUsrGrp();
        }

        private void listView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteUsrGrp();
            }
        }

		private void miEditCfg_Click(object sender, EventArgs e)
		{
			Boolean bFromTreeView = (_currentCtrl.Name == _tv.Name);

			if (bFromTreeView && _tv.SelectedNode == null)
				return;

			UserGroupExplorerControl.ShowConfiguration (_currentGrp.Id);

			if (bFromTreeView && _prevSelectedNode != null)
			{
				_tv.SelectedNode = _prevSelectedNode;
				_prevSelectedNode = null;
			}
		}
        #endregion

		/// <summary>
		/// Clicking the sorted column flips its order; clicking another column sorts that column
		/// ascending. The new settings are saved as DWORDs, failures to save are ignored, and the
		/// sort is applied either way.
		/// </summary>
		private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Determine if clicked column is already the column that is being sorted.
			if (e.Column == _lvGRPSorter.SortColumn)
			{
				// Reverse the current sort direction for this column.
				if (_lvGRPSorter.Order == SortOrder.Ascending)
				{
					_lvGRPSorter.Order = SortOrder.Descending;
				}
				else
				{
					_lvGRPSorter.Order = SortOrder.Ascending;
				}
			}
			else
			{
				// Set the column number that is to be sorted; default to ascending.
				_lvGRPSorter.SortColumn = e.Column;
				_lvGRPSorter.Order = SortOrder.Ascending;
			}
				
			try
			{
				_rKey.SetValue(GRP_SORT_COLUMN_VALUE, _lvGRPSorter.SortColumn, RegistryValueKind.DWord);
				_rKey.SetValue(GRP_SORT_ORDER_VALUE, (int)_lvGRPSorter.Order, RegistryValueKind.DWord);
			}
			catch
			{
			}
			
			// Perform the sort with these new sort options.
			this.listView.Sort();
		}

		/// <summary>
		/// One item gives its quoted name: a thin client uses its client record's name (empty if
		/// none is found), and other entries add " group". Several items give a count, for example
		/// "3 objects selected"; no selection gives an empty line.
		/// </summary>
		private void listView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			UserGroup grp = null;
			ThinClient tc;
			String sstt = "";

			if (this.listView.SelectedItems.Count == 1)
			{
				grp = this.listView.SelectedItems[0].Tag as UserGroup;

				if (grp != null)
				{
					if (grp.Type == GroupType.GROUP_TYPE_THINCLIENT)
					{
						tc = _rem.ThinClient_Get(grp.QName);

						if (tc != null)
							sstt = "\"" + tc.Name + "\"";
					}
					else
						sstt = "\"" + grp.QName + "\" group";
				}
			}
			else if (this.listView.SelectedItems.Count > 1)
			{
				sstt = this.listView.SelectedItems.Count.ToString() + " objects selected";
			}

			if (_itemSelectionChanged != null)
				_itemSelectionChanged(sstt);
		}

		private void listView_Leave(object sender, EventArgs e)
		{
			_itemSelectionChanged("");
		}

		/// <summary>
		/// components holds the image lists and context menus; the tree and list are released as
		/// child controls by the base class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// The key order of the image lists sets the meaning of the icon indexes that
		/// PopulateListView (ilUserLV, ilUserLVSmall) and PopulateTreeView (ilUser) use, so
		/// reordering keys changes the icon each type gets.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserGroupExplorerControl));
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.listView = new System.Windows.Forms.ListView();
			this.ugname = new System.Windows.Forms.ColumnHeader();
			this.ugtype = new System.Windows.Forms.ColumnHeader();
			this.ilUserLV = new System.Windows.Forms.ImageList(this.components);
			this.ilUserLVSmall = new System.Windows.Forms.ImageList(this.components);
			this.ilUser = new System.Windows.Forms.ImageList(this.components);
			this.cmsMulti = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miDelMulti = new System.Windows.Forms.ToolStripMenuItem();
			this.cmsMain = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miEditUsrGrp = new System.Windows.Forms.ToolStripMenuItem();
			this.miEditUsr = new System.Windows.Forms.ToolStripMenuItem();
			this.miEditLocalUser = new System.Windows.Forms.ToolStripMenuItem();
			this.miEditCfg = new System.Windows.Forms.ToolStripMenuItem();
			this.miAddSubGrp = new System.Windows.Forms.ToolStripMenuItem();
			this.miAddLocalUser = new System.Windows.Forms.ToolStripMenuItem();
			this.miAddUsr = new System.Windows.Forms.ToolStripMenuItem();
			this.miADUsers = new System.Windows.Forms.ToolStripMenuItem();
			this.miDelUsrGrp = new System.Windows.Forms.ToolStripMenuItem();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.cmsMulti.SuspendLayout();
			this.cmsMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Panel2.Controls.Add(this.listView);
			this.splitContainer.Size = new System.Drawing.Size(998, 552);
			this.splitContainer.SplitterDistance = 200;
			this.splitContainer.TabIndex = 2;
			// 
			// listView
			// 
			this.listView.AllowColumnReorder = true;
			this.listView.AllowDrop = true;
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.ugname,
				this.ugtype});
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.HideSelection = false;
			this.listView.LargeImageList = this.ilUserLV;
			this.listView.Location = new System.Drawing.Point(0, 0);
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(794, 552);
			this.listView.SmallImageList = this.ilUserLVSmall;
			this.listView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listView.TabIndex = 4;
			this.listView.TileSize = new System.Drawing.Size(184, 48);
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView_MouseDoubleClick);
			this.listView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView_MouseUp);
			this.listView.Leave += new System.EventHandler(this.listView_Leave);
			this.listView.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView_DragDrop);
			this.listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_ColumnClick);
			this.listView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView_ItemSelectionChanged);
			this.listView.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView_DragEnter);
			this.listView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listView_KeyUp);
			this.listView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listView_ItemDrag);
			this.listView.DragOver += new System.Windows.Forms.DragEventHandler(this.listView_DragOver);
			// 
			// ugname
			// 
			this.ugname.Text = "Name";
			this.ugname.Width = 160;
			// 
			// ugtype
			// 
			this.ugtype.Text = "Type";
			this.ugtype.Width = 180;
			// 
			// ilUserLV
			// 
			this.ilUserLV.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilUserLV.ImageStream")));
			this.ilUserLV.TransparentColor = System.Drawing.Color.Transparent;
			this.ilUserLV.Images.SetKeyName(0, "users_root.png");
			this.ilUserLV.Images.SetKeyName(1, "client.png");
			this.ilUserLV.Images.SetKeyName(2, "client_with_users.png");
			this.ilUserLV.Images.SetKeyName(3, "clients_group.png");
			this.ilUserLV.Images.SetKeyName(4, "clients_root.png");
			this.ilUserLV.Images.SetKeyName(5, "user1.png");
			this.ilUserLV.Images.SetKeyName(6, "user2.png");
			this.ilUserLV.Images.SetKeyName(7, "user3.png");
			this.ilUserLV.Images.SetKeyName(8, "users_group.png");
			this.ilUserLV.Images.SetKeyName(9, "unknown.png");
			this.ilUserLV.Images.SetKeyName(10, "xtc.png");
			this.ilUserLV.Images.SetKeyName(11, "obderen.png");
			this.ilUserLV.Images.SetKeyName(12, "wtc.png");
			// 
			// ilUserLVSmall
			// 
			this.ilUserLVSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilUserLVSmall.ImageStream")));
			this.ilUserLVSmall.TransparentColor = System.Drawing.Color.Transparent;
			this.ilUserLVSmall.Images.SetKeyName(0, "users_root.png");
			this.ilUserLVSmall.Images.SetKeyName(1, "client.png");
			this.ilUserLVSmall.Images.SetKeyName(2, "client_with_users.png");
			this.ilUserLVSmall.Images.SetKeyName(3, "clients_group.png");
			this.ilUserLVSmall.Images.SetKeyName(4, "clients_root.png");
			this.ilUserLVSmall.Images.SetKeyName(5, "user1.png");
			this.ilUserLVSmall.Images.SetKeyName(6, "user2.png");
			this.ilUserLVSmall.Images.SetKeyName(7, "user3.png");
			this.ilUserLVSmall.Images.SetKeyName(8, "users_group.png");
			this.ilUserLVSmall.Images.SetKeyName(9, "unknown.png");
			this.ilUserLVSmall.Images.SetKeyName(10, "xtc.png");
			this.ilUserLVSmall.Images.SetKeyName(11, "obderen.png");
			this.ilUserLVSmall.Images.SetKeyName(12, "wtc.png");
			// 
			// ilUser
			// 
			this.ilUser.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilUser.ImageStream")));
			this.ilUser.TransparentColor = System.Drawing.Color.Transparent;
			this.ilUser.Images.SetKeyName(0, "users_root6.png");
			this.ilUser.Images.SetKeyName(1, "client_with_users.png");
			this.ilUser.Images.SetKeyName(2, "clients_group.png");
			this.ilUser.Images.SetKeyName(3, "clients_root6.png");
			this.ilUser.Images.SetKeyName(4, "users_group.png");
			// 
			// cmsMulti
			// 
			this.cmsMulti.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.miDelMulti});
			this.cmsMulti.Name = "pmsOBDERENGroup";
			this.cmsMulti.Size = new System.Drawing.Size(117, 26);
			// 
			// miDelMulti
			// 
			this.miDelMulti.Name = "miDelMulti";
			this.miDelMulti.Size = new System.Drawing.Size(116, 22);
			this.miDelMulti.Text = "Delete";
			this.miDelMulti.Click += new System.EventHandler(this.miDelMulti_Click);
			// 
			// cmsMain
			// 
			this.cmsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.miEditUsrGrp,
				this.miEditUsr,
				this.miEditLocalUser,
				this.miEditCfg,
				this.miAddSubGrp,
				this.miAddLocalUser,
				this.miAddUsr,
				this.miADUsers,
				this.miDelUsrGrp});
			this.cmsMain.Name = "pmsOBDERENGroup";
			this.cmsMain.Size = new System.Drawing.Size(184, 224);
			this.cmsMain.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.cmsMain_Closed);
			// 
			// miEditUsrGrp
			// 
			this.miEditUsrGrp.Name = "miEditUsrGrp";
			this.miEditUsrGrp.Size = new System.Drawing.Size(183, 22);
			this.miEditUsrGrp.Text = "Edit...";
			this.miEditUsrGrp.Click += new System.EventHandler(this.miEditUsrGrp_Click);
			// 
			// miEditUsr
			// 
			this.miEditUsr.Name = "miEditUsr";
			this.miEditUsr.Size = new System.Drawing.Size(183, 22);
			this.miEditUsr.Text = "Edit user...";
			this.miEditUsr.Click += new System.EventHandler(this.miEditUsr_Click);
			// 
			// miEditLocalUser
			// 
			this.miEditLocalUser.Name = "miEditLocalUser";
			this.miEditLocalUser.Size = new System.Drawing.Size(183, 22);
			this.miEditLocalUser.Text = "Edit local user...";
			this.miEditLocalUser.Click += new System.EventHandler(this.miEditLocalUser_Click);
			// 
			// miEditCfg
			// 
			this.miEditCfg.Name = "miEditCfg";
			this.miEditCfg.Size = new System.Drawing.Size(183, 22);
			this.miEditCfg.Text = "Edit Configuration...";
			this.miEditCfg.Click += new System.EventHandler(this.miEditCfg_Click);
			// 
			// miAddSubGrp
			// 
			this.miAddSubGrp.Name = "miAddSubGrp";
			this.miAddSubGrp.Size = new System.Drawing.Size(183, 22);
			this.miAddSubGrp.Text = "Add sub-group...";
			this.miAddSubGrp.Click += new System.EventHandler(this.miAddSubGrp_Click);
			// 
			// miAddLocalUser
			// 
			this.miAddLocalUser.Name = "miAddLocalUser";
			this.miAddLocalUser.Size = new System.Drawing.Size(183, 22);
			this.miAddLocalUser.Text = "Add local user...";
			this.miAddLocalUser.Click += new System.EventHandler(this.miAddLocalUser_Click);
			// 
			// miAddUsr
			// 
			this.miAddUsr.Name = "miAddUsr";
			this.miAddUsr.Size = new System.Drawing.Size(183, 22);
			this.miAddUsr.Text = "Add user...";
			this.miAddUsr.Click += new System.EventHandler(this.miAddUsr_Click);
			// 
			// miADUsers
			// 
			this.miADUsers.Name = "miADUsers";
			this.miADUsers.Size = new System.Drawing.Size(183, 22);
			this.miADUsers.Text = "Import AD users...";
			this.miADUsers.Click += new System.EventHandler(this.miADUsers_Click);
			// 
			// miDelUsrGrp
			// 
			this.miDelUsrGrp.Name = "miDelUsrGrp";
			this.miDelUsrGrp.Size = new System.Drawing.Size(183, 22);
			this.miDelUsrGrp.Text = "Delete";
			this.miDelUsrGrp.Click += new System.EventHandler(this.miDelUsrGrp_Click);
			// 
			// UserGroupExplorerControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer);
			this.Name = "UserGroupExplorerControl";
			this.Size = new System.Drawing.Size(998, 552);
			this.Load += new System.EventHandler(this.UserGroupExplorerControl_Load);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.cmsMulti.ResumeLayout(false);
			this.cmsMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
