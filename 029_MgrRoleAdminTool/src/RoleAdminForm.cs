/*
 * Lets an administrator view and edit access roles and their privileges for one thin-client group
 * id through a remoting client. The form either receives a client that is already connected, or
 * shows a login dialog on Load and may impersonate the user who enters credentials. It then loads
 * the privilege groups, plus any roles that have no privileges yet, into the left tree, with
 * members of local machine groups as child rows. Selecting a role fills the right-hand privilege
 * tree. Privilege edits raise PropertyChanged, which marks the form dirty and queues the role in
 * updatedRoles, and Save sends that queue in one batch. Add, remove, delete, paste and member
 * operations call the server or local account helpers at once inside progress dialogs, then
 * refresh the toolbar through UpdateToolStripButtons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Windows;
using Brimelio.Win32;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.DirectoryServices.ActiveDirectory;

namespace MgrRoleAdminTool
{
    /// <summary>
    /// State lives in instance fields that both the UI handlers and the progress dialogs' DoWork
    /// delegates read and change. Those delegates may run off the UI thread, which is why
    /// LoadRoles, UpdateToolStripButtons and the key and menu handlers check InvokeRequired before
    /// touching controls.
    /// </summary>
    public class RoleAdminForm : Form
    {
        private const string DEFAULT_TITLE = "telveNia Manager Role Administration";
        /// <summary>
        /// Prefix of the window title once LoadRoles has fetched the thin-client group; the group
        /// name follows a dash, for example "Group Access Control - Lobby".
        /// </summary>
        private const string ACCESS_CONTROL_TITLE = "Group Access Control";
        private const string MGR_SERVICE_NAME = "telveNiaMgr";
        private const string MYSQL_SERVICE_NAME = "TzMySQL";
        /// <summary>
        /// Caption shared by the login dialog and every progress dialog this form opens.
        /// </summary>
        private const string PROGRESS_CAPTION = "Role Administration";
        /// <summary>
        /// Word appended to the selected role's name, or to its SID when no principal is resolved,
        /// in the privilege pane header.
        /// </summary>
        private const string PRIVILEGES_TEXT = "Privileges";

        /// <summary>
        /// Mirrors the join status values that NetGetJoinInformation reports. IsDomainMember treats
        /// only NetSetupDomainName as membership, so a workgroup or unjoined machine yields false.
        /// </summary>
        public enum NetJoinStatus
        {
            NetSetupUnknownStatus = 0,
            NetSetupUnjoined = 1,
            NetSetupWorkgroupName = 2,
            NetSetupDomainName = 3
        }

        /// <summary>
        /// Passing null as server queries the local machine. On return, domain points to a buffer
        /// that the API allocated, which must be released with NetApiBufferFree.
        /// </summary>
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern Int32 NetGetJoinInformation(string server, out IntPtr domain, out NetJoinStatus status);

        [DllImport("Netapi32.dll")]
        public static extern int NetApiBufferFree(IntPtr Buffer);

        /// <summary>
        /// Created together with the form. ConnectAndAuthorize may switch it to credential login,
        /// and FormClosing closes its RemotingClient if that client is still running.
        /// </summary>
        LoginDialog loginDialog = new LoginDialog(false) { Title = PROGRESS_CAPTION };

        /// <summary>
        /// Remoting client used for every server call. It comes from the second constructor or from
        /// the login dialog, and stays null until one of them sets it.
        /// </summary>
        RemotingClient _rem;
        /// <summary>
        /// Source of the roles tree. It mixes PrivilegeGroup entries, which are roles with
        /// privileges, and bare AccessRole entries, which are roles without any. Each SID should
        /// appear once. LoadRoles subscribes to its CollectionChanged at the end, after the fill,
        /// so later adds, removes and replacements mark the form dirty.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<IAccessRole> roleCollection = new System.Collections.ObjectModel.ObservableCollection<IAccessRole>();
        /// <summary>
        /// Members of local machine group roles, keyed by SID string and filled through
        /// LocalAccountHelper. The roles tree's CanExpandGetter and ChildrenGetter read it. Domain
        /// groups never get an entry, so they show no child rows.
        /// </summary>
        Dictionary<string, List<Principal>> roleMembers = new Dictionary<string, List<Principal>>();
        /// <summary>
        /// Roles with unsaved privilege edits, keyed by SID, so editing the same role several times
        /// queues it only once. Save sends the values and clears the dictionary, and deleting a
        /// role's privileges drops its entry.
        /// </summary>
        Dictionary<string, PrivilegeGroup> updatedRoles = new Dictionary<string, PrivilegeGroup>();

        /// <summary>
        /// Dirty flag. The collection and property change handlers set it; LoadRoles and a
        /// successful save clear it. It drives the Save button, the reload prompt and the prompt
        /// shown on close.
        /// </summary>
        bool dataChanged = false;
        /// <summary>
        /// Privilege group whose items fill the right pane. A PrivilegeItem change event is
        /// credited to this role because the item itself is not mapped back to a group.
        /// </summary>
        private PrivilegeGroup currentRole;
        /// <summary>
        /// Detached group with no principal, holding cloned privilege items from the last Copy.
        /// Paste is enabled only while it is non-null, and Escape in the roles tree resets it.
        /// </summary>
        private PrivilegeGroup clipboard;
        /// <summary>
        /// Created only when the login dialog used explicit credentials; FormClosing disposes it.
        /// </summary>
        private Impersonation impersonation;

        /// <summary>
        /// Win32 success code; IsDomainMember compares NetGetJoinInformation's return value against
        /// it.
        /// </summary>
        public const int ErrorSuccess = 0;

        /// <summary>
        /// True only when a client exists and reports Running. The handlers use it to decide
        /// whether to enable buttons and whether to call the server.
        /// </summary>
        private bool Connected
        {
            get { return _rem != null && _rem.Running; }
        }

        public bool DataChanged
        {
            get { return dataChanged; }
        }

        /// <summary>
        /// Member editing changes local accounts on the machine running this form, so the member
        /// buttons also require the server to be on the local host.
        /// </summary>
        private bool IsLocalToServer
        {
            get { return Connected && _rem.IsLocalHost; }
        }

        /// <summary>
        /// Group id whose privileges are edited; it defaults to 0. Settings can be changed only
        /// when it is 0. A privilege group whose GroupId differs is shown with a different icon and
        /// with its privileges disabled.
        /// </summary>
        int groupId;
        /// <summary>
        /// Group fetched by LoadRoles; only its Name is used, for the window title.
        /// </summary>
        ThinClientGroup tcGroup;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel mainTableLayoutPanel;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.SplitContainer mainSplitContainer;
        private System.Windows.Forms.ToolStrip mainToolStrip;
        private System.Windows.Forms.ToolStripButton addRolesToolStripButton;
        private System.Windows.Forms.ToolStripButton removeRolesToolStripButton;
        private System.Windows.Forms.ImageList smallImageList;
        private Brimelio.Controls.TreeListView rolesTreeListView;
        private System.Windows.Forms.Label rolesHeaderLabel;
        private System.Windows.Forms.Label privilegeHeaderLabel;
        private System.Windows.Forms.ContextMenuStrip rolesContextMenuStrip;
        private System.Windows.Forms.ContextMenuStrip addContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem addRolesToolStripMenuItem;
        private System.Windows.Forms.SplitContainer privilegesSplitContainer;
        private System.Windows.Forms.Panel privilegeDescriptionPanel;
        private System.Windows.Forms.Label privilegeDescriptionLabel;
        private System.Windows.Forms.Label privilegeNameLabel;
        private Brimelio.Controls.TzToolBarSeparator loadSaveToolStripSeparator;
        private System.Windows.Forms.ToolStripButton saveToolStripButton;
        private Brimelio.Controls.TzToolBarSeparator membersToolStripSeparator;
        private System.Windows.Forms.ToolStripButton addMembersToolStripButton;
        private System.Windows.Forms.ToolStripButton reloadToolStripButton;
        private Brimelio.Controls.TzToolBarSeparator copyPasteToolStripSeparator;
        private System.Windows.Forms.ToolStripButton copyToolStripButton;
        private System.Windows.Forms.ToolStripButton pasteToolStripButton;
        private System.Windows.Forms.ToolStripButton removeMembersToolStripButton;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private System.Windows.Forms.ToolStripSeparator addRoleToolStripMenuSeparator;
        private System.Windows.Forms.ToolStripMenuItem reloadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rolesAddToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rolesRemoveToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem rolesAddMembersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rolesRemoveMembersToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem copyPrivToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pastePrivToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem rolesReloadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rolesSaveToolStripMenuItem;
        private Brimelio.Controls.TreeListView privilegeTreeListView;
        private Brimelio.Controls.OLVColumn olvColumnPrivilege;
        private Brimelio.Controls.OLVColumn olvColumnEnabled;
        private Brimelio.Controls.OLVColumn olvColumnFreeSpace;
        private Brimelio.Controls.OLVColumn roleNameOlvColumn;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private Brimelio.Controls.TzToolBarSeparator resetToolStripSeparator;
        private System.Windows.Forms.ToolStripButton resetToDefaultToolStripButton;
        private System.Windows.Forms.ToolStripButton settingsToolStripButton;
        private Brimelio.Controls.TzToolBarSeparator settingsToolBarSeparator;
        private System.Windows.Forms.ToolStripButton deleteToolStripButton;
        private System.Windows.Forms.ToolStripMenuItem deletePrivToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton auditLogToolStripButton;
        private Brimelio.Controls.TzToolBarSeparator tzToolBarSeparator1;

        /// <summary>
        /// Builds the designer controls, then installs the delegates that tell both tree list views
        /// how to show, expand and style their rows, which hold objects of several types. It must
        /// finish before anything calls SetObjects on the trees, because those delegates are read
        /// while rows are drawn. The optional groupId picks the thin-client group to edit.
        /// </summary>
        public RoleAdminForm(int groupId = 0)
        {
            InitializeComponent();

            this.groupId = groupId;
            // Custom renderer for the dark toolbar; the header styles below use the same gray and
            // orange palette that is later repeated for the privilege tree.
            mainToolStrip.Renderer = new TzToolStripRenderer();

            // Customize the headers
            rolesTreeListView.HeaderUsesThemes = false;
            rolesTreeListView.HeaderFormatStyle = new HeaderFormatStyle
            {
                Normal = new HeaderStateStyle
                {
                    BackColor = Color.DimGray,
                    ForeColor = Color.WhiteSmoke
                },
                Hot = new HeaderStateStyle
                {
                    BackColor = Color.FromArgb(153, 69, 25),
                    ForeColor = Color.WhiteSmoke
                },
                Pressed = new HeaderStateStyle
                {
                    BackColor = Color.Silver,
                    ForeColor = Color.Black
                }
            };

            rolesTreeListView.TreeColumnRenderer = new DarkTreeRenderer { IsShowLines = false, IsShowGlyphs = true };
            rolesTreeListView.SelectedForeColor = Color.White;
            rolesTreeListView.SelectedBackColor = Color.FromArgb(172, 78, 29);
            rolesTreeListView.UnfocusedSelectedBackColor = Color.Gray;
            rolesTreeListView.HotItemStyle = new HotItemStyle
            {
                Decoration = new RowBorderDecoration
                {
                    BorderPen = new Pen(Color.Coral, 0.2f),
                    FillBrush = null,
                    CornerRounding = 0,
                    BoundsPadding = new System.Drawing.Size(-1, 0)
                }
            };

            // Picks the object behind a roles-tree cell: an AccessRole row is used as is, a
            // PrivilegeGroup gives its RolePrincipal, and a member row gives its Principal. A
            // group without a principal, or any other type, yields null. AccessRole is checked
            // first, so any object that is an AccessRole takes that branch.
            roleNameOlvColumn.AspectGetter = (obj) =>
            {
                if (obj is AccessRole)
                {
                    return obj as AccessRole;
                }
                else if (obj is PrivilegeGroup)
                {
                    var grp = obj as PrivilegeGroup;
                    if (grp != null && grp.RolePrincipal != null)
                        return grp.RolePrincipal;
                }
                else if (obj is Principal)
                {
                    return obj as Principal;
                }

                return null;
            };

            // Turns the aspect into display text of the form "Domain\Name" for domain accounts and
            // "Name (Local)" for machine accounts. Each property read has its own try block, so a
            // lookup that throws drops only that part of the text. For example, a domain group
            // CORP with name Sales gives "CORP\Sales", and a machine user kiosk gives "kiosk
            // (Local)".
            roleNameOlvColumn.AspectToStringConverter = (obj) =>
            {
                var dispValue = new StringBuilder();

                if (obj is string)
                {
                    return obj as string;
                }
                else if (obj is AccessRole)
                {
                    var role = (obj as AccessRole);

                    if (role != null)
                    {
                        try
                        {
                            if (role.ContextType == ContextType.Domain)
                                dispValue.AppendFormat("{0}\\", role.Domain);
                        }
                        catch { }

                        try
                        {
                            dispValue.Append(role.Name);
                        }
                        catch { }

                        try
                        {
                            if (role.ContextType == ContextType.Machine)
                                dispValue.Append($" (Local)");
                        }
                        catch { }
                    }
                }
                else if (obj is Principal)
                {
                    // Member principals use the context name as the domain prefix and
                    // SamAccountName as the account text, instead of the AccessRole Domain and
                    // Name properties.
                    var prin = obj as Principal;

                    if (prin != null)
                    {
                        try
                        {
                            if (prin.ContextType == ContextType.Domain)
                                dispValue.AppendFormat("{0}\\", prin.Context.Name);
                        }
                        catch { }

                        try
                        {
                            dispValue.Append(prin.SamAccountName);
                        }
                        catch { }

                        try
                        {
                            if (prin.ContextType == ContextType.Machine)
                                dispValue.Append($" (Local)");
                        }
                        catch { }
                    }
                }

                return dispValue.ToString();
            };

            // Image indexes refer to smallImageList: 0 lock, 1 group, 2 user, 3 member_group, 4
            // member_user. A privilege group whose GroupId equals this.groupId gets 1 or 2. Groups
            // from another id, bare roles and member rows get 3 for groups and 4 for users.
            // Anything else gets the lock icon.
            roleNameOlvColumn.ImageGetter = (obj) =>
            {
                if (obj is AccessRole)
                    return (obj as AccessRole).IsGroup ? 3 : 4;
                else if (obj is PrivilegeGroup)
                    return ((obj as PrivilegeGroup).IsGroup ? ((obj as PrivilegeGroup).GroupId == this.groupId ? 1 : 3) : ((obj as PrivilegeGroup).GroupId == this.groupId ? 2 : 4));
                else if (obj is Principal)
                    return (obj as Principal) is GroupPrincipal ? 3 : 4;

                return 0;
            };

            // Only a group-type PrivilegeGroup with at least one cached member can expand. Bare
            // roles, user roles, domain groups with no cache entry, and member rows never show an
            // expander.
            rolesTreeListView.CanExpandGetter = (obj) =>
            {
                if (obj is PrivilegeGroup)
                {
                    var priv = obj as PrivilegeGroup;

                    return (priv != null && priv.IsGroup && roleMembers.ContainsKey(priv.SidString) && roleMembers[priv.SidString] != null && roleMembers[priv.SidString].Count > 0);
                }

                return false;
            };

            // Returns the cached members for a group row. A SID missing from roleMembers throws
            // KeyNotFoundException, which the catch turns into an empty list.
            rolesTreeListView.ChildrenGetter = (obj) =>
            {
                try
                {
                    if (obj is PrivilegeGroup)
                    {
                        var priv = obj as PrivilegeGroup;
                        return roleMembers[priv.SidString] ?? new List<Principal>();
                    }
                }
                catch { }

                return new List<Principal>();
            };

            // Customize the privilege headers
            privilegeTreeListView.HeaderUsesThemes = false;
            privilegeTreeListView.HeaderFormatStyle = new HeaderFormatStyle
            {
                Normal = new HeaderStateStyle
                {
                    BackColor = Color.DimGray,
                    ForeColor = Color.WhiteSmoke
                },
                Hot = new HeaderStateStyle
                {
                    BackColor = Color.FromArgb(153, 69, 25),
                    ForeColor = Color.WhiteSmoke
                },
                Pressed = new HeaderStateStyle
                {
                    BackColor = Color.Silver,
                    ForeColor = Color.Black
                }
            };

            privilegeTreeListView.TreeColumnRenderer = new DarkTreeRenderer { IsShowLines = false, IsShowGlyphs = true };
            privilegeTreeListView.SelectedForeColor = Color.White;
            privilegeTreeListView.SelectedBackColor = Color.FromArgb(172, 78, 29);
            privilegeTreeListView.UnfocusedSelectedBackColor = Color.Gray;
            privilegeTreeListView.HotItemStyle = new HotItemStyle
            {
                Decoration = new RowBorderDecoration
                {
                    BorderPen = new Pen(Color.Coral, 0.2f),
                    FillBrush = null,
                    CornerRounding = 0,
                    BoundsPadding = new System.Drawing.Size(-1, 0)
                }
            };

            // Category rows, which are PrivilegeGroup objects from GetPrivilegeCategories, get an
            // 11 point font and an orange color so they stand out from the privilege item rows
            // beneath them.
            privilegeTreeListView.RowFormatter = (olvItem) =>
            {
                if(olvItem.RowObject is PrivilegeGroup)
                {
                    olvItem.Font = new Font(privilegeTreeListView.Font.FontFamily, 11, FontStyle.Regular);
                    olvItem.ForeColor = Color.FromArgb(242, 141, 96);
                }
            };

            // Both labels start empty; privilegeTreeListView_SelectedIndexChanged fills them when
            // a privilege row is selected.
            privilegeNameLabel.Text = String.Empty;
            privilegeDescriptionLabel.Text = String.Empty;
            // Only category rows expand. Their children are the category itself, enumerated as its
            // privilege items, because a PrivilegeGroup is enumerable over PrivilegeItem (copy and
            // paste call Select on one).
            privilegeTreeListView.CanExpandGetter = (obj) => { return obj is PrivilegeGroup; };
            privilegeTreeListView.ChildrenGetter = (obj) =>
            {
                try
                {
                    return (obj as PrivilegeGroup);
                }
                catch { }

                return new List<PrivilegeItem>();
            };
        }

        /// <summary>
        /// Used when a caller already holds a connected client. Load then sees Connected as true
        /// and skips the login dialog. The form becomes a sizable tool window centered on its
        /// parent, and the client's default exception handling is switched on.
        /// </summary>
        public RoleAdminForm(RemotingClient rem, int groupId = 0)
            : this(groupId)
        {
            this._rem = rem;
            _rem.UseDefaultExceptionHandling = true;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Any add, remove or replace in roleCollection marks the form dirty and re-evaluates the
        /// buttons, Save among them.
        /// </summary>
        void roleCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            dataChanged = true;
            UpdateToolStripButtons();
        }

        /// <summary>
        /// The sender decides which role is queued for saving. A PrivilegeItem does not name its
        /// group, so the change is credited to currentRole. A PrivilegeGroup is looked up in
        /// roleCollection by SID, and only when it is found is it queued under that SID, replacing
        /// any earlier entry.
        /// </summary>
        void privGroup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            dataChanged = true;

            // If the privilege state is changes then track the modified privilege group
            if (sender is PrivilegeItem)
            {
                if (currentRole != null)
                    updatedRoles[currentRole.SidString] = currentRole;
            }
            else if (sender is PrivilegeGroup)
            {
                var role = roleCollection.FirstOrDefault(r => (sender as PrivilegeGroup).SidString.Equals(r.SidString));

                if (role != null)
                    updatedRoles[role.SidString] = role as PrivilegeGroup;
            }

            UpdateToolStripButtons();
        }

        /// <summary>
        /// Fetches the group, its privilege groups and, when the user may manage privileges, the
        /// remaining bare roles, then rebinds the roles tree. It returns true on success. It shows
        /// a message box and returns false when the fetch throws or no connection exists. It can
        /// run inside a progress dialog's DoWork, so it sets the title and refreshes the tree
        /// through Invoke when required.
        /// </summary>
        private bool LoadRoles()
        {
            if (Connected)
            {
                try
                {
                    tcGroup = _rem.ThinClientGroup_Get(groupId);

                    if (tcGroup != null)
                    {
                        if (InvokeRequired)
                            Invoke(new MethodInvoker(() => { Text = $"{ACCESS_CONTROL_TITLE} - {tcGroup.Name}"; }));
                        else
                            Text = $"{ACCESS_CONTROL_TITLE} - {tcGroup.Name}";
                    }

                    // All state is reset before the refill, so a reload drops stale members and
                    // any unsaved edits; the reload prompt warns about exactly that loss.
                    roleCollection.Clear();
                    roleMembers.Clear();
                    updatedRoles.Clear();
                    dataChanged = false;

                    var groups = _rem.AccessControl_GetPrivilegeGroups(groupId, true);

                    foreach (var group in groups)
                    {
                        // Subscribing each group is what lets later privilege toggles mark the
                        // form dirty and queue the role for Save.
                        group.PropertyChanged += privGroup_PropertyChanged;
                        roleCollection.Add(group);

                        // Members are cached only for local machine groups, because
                        // LocalAccountHelper lists them by SID on this machine.
                        if (group.IsGroup && group.ContextType == ContextType.Machine)
                           roleMembers[group.SidString] = LocalAccountHelper.EnumerateGroupMembersBySid(group.SidString);
                    }

                    // Bare roles are listed only for users holding ManageAccessPrivileges. A role
                    // is skipped when a privilege group with the same SID is already present, so a
                    // SID with privileges appears once, as its PrivilegeGroup, and never as a
                    // second bare entry.
                    if (_rem.HasPrivilege(Privilege.ManageAccessPrivileges, 0))
                    {
                        var roles = _rem.AccessControl_GetRoles();

                        if (roles != null && roles.Count > 0)
                        {
                            foreach (var role in roles)
                            {
                                if (!roleCollection.Any(r => r.SidString.Equals(role.SidString)))
                                    roleCollection.Add(role);
                            }
                        }
                    }

                    roleCollection.CollectionChanged += roleCollection_CollectionChanged;

                    // The tree is rebound on the UI thread inside BeginUpdate and EndUpdate. When
                    // nothing was loaded, the tree is left untouched.
                    if (roleCollection != null && roleCollection.Count > 0)
                    {
                        MethodInvoker refreshTree = () =>
                        {
                            rolesTreeListView.BeginUpdate();
                            rolesTreeListView.ClearObjects();
                            rolesTreeListView.SetObjects(roleCollection, true);
                            rolesTreeListView.EndUpdate();
                        };

                        if (InvokeRequired)
                            Invoke(refreshTree);
                        else
                            refreshTree();
                    }

                    return true; // success
                }
                catch (Exception x)
                {
                    MessageBox.Show(this, $"An error occurred while loading role information.\r\n\r\n({x.Message})", "Error Loading Roles", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {                
                MessageBox.Show(this, "No connection to telveNia Manager server.\r\nVerify connection settings and the Manager server is running.", "Not Connected to Server", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// Marshals itself to the UI thread, then works out each toolbar button's enabled state
        /// from the connection, the current selection, the clipboard and the dirty flag.
        /// Exceptions, such as a null client when settings are checked, are logged instead of
        /// thrown.
        /// </summary>
        private void UpdateToolStripButtons()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { UpdateToolStripButtons(); }));
                return;
            }

            try
            {
                // Null unless exactly one PrivilegeGroup row is selected, so bare roles and member
                // rows never enable Add members.
                var principal = rolesTreeListView.SelectedObject != null ? rolesTreeListView.SelectedObject as PrivilegeGroup : null;

                // Settings
                settingsToolStripButton.Enabled = groupId == 0 && _rem.HasPrivilege(Privilege.ManageAccessPrivileges, 0);

                addRolesToolStripButton.Enabled = Connected;
                // Remove needs at least one role row, either a privilege group or a bare role,
                // among the selected rows; member rows alone do not count.
                removeRolesToolStripButton.Enabled = Connected && rolesTreeListView.SelectedObjects.Count > 0 && rolesTreeListView.SelectedObjects.Cast<object>().Any(o => (o is PrivilegeGroup || o is AccessRole));
                // Members can be added only to a local machine group role, and only when the
                // server runs on this machine, since the member change goes through local account
                // helpers.
                addMembersToolStripButton.Enabled = Connected && IsLocalToServer && principal != null && principal.IsGroup && principal.ContextType == ContextType.Machine;
                removeMembersToolStripButton.Enabled = Connected && IsLocalToServer && rolesTreeListView.SelectedObjects.Count > 0 && rolesTreeListView.SelectedObjects.Cast<object>().Any(o => o is Principal);
                copyToolStripButton.Enabled = Connected && rolesTreeListView.SelectedObject is PrivilegeGroup;
                // Paste needs a clipboard from an earlier Copy and a single selected row of any
                // type; pasteToolStripButton_Click then decides what to do with that row.
                pasteToolStripButton.Enabled = Connected && rolesTreeListView.SelectedObject != null && clipboard != null;
                deleteToolStripButton.Enabled = Connected && rolesTreeListView.SelectedObjects.Count > 0 && rolesTreeListView.SelectedObjects.Cast<object>().Any(o => (o is PrivilegeGroup));
                saveToolStripButton.Enabled = Connected && DataChanged;

                // One value sets the separator's visibility and the reset button's visibility and
                // enabled state: the button appears only when no server connection exists and the
                // Windows user is an administrator.
                resetToolStripSeparator.Visible = resetToDefaultToolStripButton.Visible = resetToDefaultToolStripButton.Enabled = (!Connected && IsAdministrator());
            }
            catch (Exception x)
            {
                Log.LogException(x, true);
            }
        }

        /// <summary>
        /// Queries the local machine's join state. The name buffer is freed whenever the API
        /// returned one, before the result is checked. A zero return gives true only for
        /// NetSetupDomainName, so a workgroup machine returns false. A nonzero return throws, with
        /// an inner Win32Exception built from the last Win32 error.
        /// </summary>
        public static bool IsDomainMember()
        {
            var strPtr = IntPtr.Zero;

            var retInfo = NetJoinStatus.NetSetupUnknownStatus;

            var retCode = NetGetJoinInformation(null, out strPtr, out retInfo);

            if (strPtr != IntPtr.Zero)
            {
                NetApiBufferFree(strPtr);
            }

            if (retCode == ErrorSuccess)
            {
                return retInfo == NetJoinStatus.NetSetupDomainName;
            }
            else
            {
                throw new Exception("Domain Info Get Failed", new Win32Exception());
            }            
        }

        /// <summary>
        /// Tries the directory domain first, which throws when the machine is not joined or no
        /// domain controller can be reached. It then falls back to the DNS domain from the IP
        /// configuration, which can be an empty string on a workgroup machine.
        /// </summary>
        public static string GetComputerDomainName()
        {
            try
            {
                return Domain.GetComputerDomain().Name;
            }
            catch { }

            return IPGlobalProperties.GetIPGlobalProperties().DomainName;
        }

        /// <summary>
        /// Tries the current user's directory domain, then falls back to
        /// Environment.UserDomainName, which for a local account is the machine name.
        /// </summary>
        public static string GetUserDomainName()
        {
            try
            {
                return Domain.GetCurrentDomain().Name;
            }
            catch { }

            return Environment.UserDomainName;
        }

        public static bool IsAdministrator()
        {
            // Check to see if the current machine user has administrative access.  This is used for administrative
            // recovery of the Manager and Database in cases where those services are not installed/running.
            var identity = WindowsIdentity.GetCurrent();
            // IsInRole checks the token of the running process, so under User Account Control an
            // administrator's process without elevation returns false.
            var principal = new WindowsPrincipal(identity);

            return (principal.IsInRole(WindowsBuiltInRole.Administrator));
        }

        /// <summary>
        /// Login path used when no connected client was supplied. If the machine has a domain and
        /// the user's domain differs from it, the login dialog switches to explicit credentials for
        /// the machine's domain. Cancelling closes any half-opened client and the form. After a
        /// successful login, the typed credentials become an Impersonation, and the roles are
        /// loaded inside a progress dialog.
        /// </summary>
        private void ConnectAndAuthorize()
        {
            string userDomain = null;

            var compDomain = GetComputerDomainName();

            if (!compDomain.IsEmpty())
            {
                userDomain = GetUserDomainName();

                // Example: the machine domain is corp.local and the user is signed in with a local
                // account, whose domain is the machine name. The names differ even ignoring case,
                // so the dialog asks for corp.local credentials.
                if (userDomain != null && !compDomain.EqualsIgnoreCase(userDomain))
                {
                    loginDialog.Title = "Domain Login";
                    loginDialog.LoginWithCredentials = true;
                    loginDialog.DomainName = compDomain;
                }
            }

            // Closing the form here is the only result of a cancelled login; nothing below runs.
            if (loginDialog.ShowDialog(this) != DialogResult.OK)
            {
                if (loginDialog.RemotingClient != null && loginDialog.RemotingClient.Running)
                    loginDialog.RemotingClient.Close();

                Close();
                return;
            }

            _rem = loginDialog.RemotingClient;

            if (loginDialog.LoginWithCredentials)
            {
                var username = loginDialog.Username.Replace('/', '\\');
                var domain = compDomain;
                string username1 = null;

                if (username.Contains('\\'))
                {
                    var parts = username.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

                    // RemoveEmptyEntries can leave one part, for example for "\ops". The whole
                    // string, backslash included, is then used as the user name with the machine's
                    // domain.
                    if (parts.Length > 1)
                    {
                        domain = parts[0];
                        username1 = parts[1];
                    }
                    else
                    {
                        username1 = username;
                    }
                }
                else if (username.Contains('@'))
                {
                    var parts = username.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries);

                    if (parts.Length > 1)
                    {
                        username1 = parts[0];
                        domain = parts[1];
                    }
                    else
                    {
                        username1 = username;
                    }

                }

                // username1 stays null when no separator was typed, so the normalized name is used
                // as is.
                impersonation = new Impersonation(domain, username1 ?? username, loginDialog.Password);
            }

            // LoadRoles handles its own exceptions and returns false after showing them, so the
            // Error branch sees only exceptions that escape it. A false result still ends in
            // UpdateToolStripButtons.
            var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, $"Loading roles...");
            progDialog.DoWork += (workSender, workArgs) =>
            {
                workArgs.Result = LoadRoles();
            };
            progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
            {
                if (doneArgs.Error != null)
                {
                    MessageBox.Show(this, $"An error occurred while loading role information.\r\n\r\n({doneArgs.Error.Message.Trim()})", "Error Loading Roles", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                }
                else
                {
                    UpdateToolStripButtons();
                }
            };

            // Shown without an owner window, since the form is still loading.
            progDialog.ShowDialog(null);
        }

        /// <summary>
        /// Loads directly when the constructor received a running client; otherwise it goes through
        /// the login flow. Any exception shows its full text, stack included, and closes the form.
        /// </summary>
        private void RoleAdminForm_Load(object sender, EventArgs e)
        {
            try
            {
                if (Connected)
                {
                    var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, $"Loading roles...");
                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        workArgs.Result = LoadRoles();
                    };
                    progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                    {
                        if (doneArgs.Error != null)
                        {
                            MessageBox.Show(this, $"An error occurred while loading role information.\r\n\r\n({doneArgs.Error.Message.Trim()})", "Error Loading Roles", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            Close();
                        }
                        else
                        {
                            UpdateToolStripButtons();
                        }
                    };

                    progDialog.ShowDialog(null);
                }
                else
                {
                    ConnectAndAuthorize();
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(this, $"An error occurred while loading role information.\r\n\r\n({x.ToString()})", "Error Loading Roles", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        /// <summary>
        /// Prompts to save when the form is dirty, unless DialogResult is Cancel, which the
        /// failed-reload path sets before closing. Yes runs the Save handler, and Cancel sets
        /// e.Cancel. It then disposes the impersonation, closes the login client and stores the
        /// splitter and window layout in user settings.
        /// </summary>
        private void RoleAdminForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (DialogResult != DialogResult.Cancel && DataChanged)
                {
                    var result = MessageBox.Show(this, $"You have made changes to the roles.  Any unsaved changes will lost.\r\n\r\nWould you like to save the changes now?", "Save Roles", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                    if (result == DialogResult.Yes)
                        saveToolStripButton_Click(null, null);
                    else if (result == DialogResult.Cancel)
                        e.Cancel = true;
                }

                // The wait cursor is restored in the finally block, even if saving settings
                // throws.
                Cursor = Cursors.WaitCursor;

                if (impersonation != null)
                    impersonation.Dispose();

                if (loginDialog != null && loginDialog.RemotingClient != null && loginDialog.RemotingClient.Running)
                    loginDialog.RemotingClient.Close();

                Properties.Settings.Default.MainSplitterDistance = mainSplitContainer.SplitterDistance;
                Properties.Settings.Default.PrivilegeSplitterDistance = privilegesSplitContainer.SplitterDistance;

                // When maximized or minimized, RestoreBounds holds the normal geometry, so the
                // next start gets a usable size and position; the state itself is stored
                // separately below.
                if (WindowState == FormWindowState.Normal)
                {
                    Properties.Settings.Default.WindowLocation = this.Location;
                    Properties.Settings.Default.WindowSize = this.Size;
                }
                else
                {
                    Properties.Settings.Default.WindowLocation = this.RestoreBounds.Location;
                    Properties.Settings.Default.WindowSize = this.RestoreBounds.Size;
                }

                Properties.Settings.Default.WindowState = WindowState;
                Properties.Settings.Default.Save();
            }
            catch (Exception x)
            {
                Log.LogException(x, false);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Resolves the selection to a PrivilegeGroup, either the row itself or a member row's
        /// parent. It makes that group currentRole and binds its privilege categories to the right
        /// pane. When the group belongs to another group id, both the categories and its items are
        /// disabled, so the pane is read-only. A bare AccessRole matches neither branch, so the
        /// pane keeps what it showed before.
        /// </summary>
        private void rolesTreeListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                saveToolStripButton.Enabled = DataChanged;

                if (rolesTreeListView.SelectedObject != null)
                {
                    // See if the object is a privilege group
                    var selectedGroup = rolesTreeListView.SelectedObject as PrivilegeGroup;
                    if (selectedGroup != null)
                    {
                        currentRole = selectedGroup;

                        // Show a name if a role is associated with the selected group otherwise show the SID
                        if (selectedGroup.RolePrincipal != null)
                        {
                            // A resolved principal gives a readable name; otherwise the SID string
                            // is the only identifier available.
                            privilegeHeaderLabel.Text = $"{selectedGroup.Name} {PRIVILEGES_TEXT}";
                            toolStripStatusLabel.Text = selectedGroup.Name;
                        }
                        else
                        {
                            privilegeHeaderLabel.Text = $"{selectedGroup.SidString} {PRIVILEGES_TEXT}";
                            toolStripStatusLabel.Text = selectedGroup.SidString;
                        }

                        // Categories are built from currentRole's items. The privilege tree's
                        // ChildrenGetter then enumerates each category to show its items.
                        var privs = currentRole.GetPrivilegeCategories();

                        privilegeTreeListView.BeginUpdate();
                        privilegeTreeListView.SetObjects(privs, true);
                        privilegeTreeListView.EndUpdate();

                        // Disable privilege items which are not assigned to this tenant
                        if (selectedGroup.GroupId != groupId)
                        {
                            // Disable the privilege items (read-only)
                            privilegeTreeListView.DisableObjects(privs);

                            // Disable checkboxes which may come from inherited privs
                            privilegeTreeListView.DisableObjects(currentRole);
                        }
                    }
                    // if the object is a principal then get the parent privilege group
                    else if (rolesTreeListView.GetParent(rolesTreeListView.SelectedObject) is PrivilegeGroup)
                    {
                        // A member row has no privileges of its own, so its parent group's
                        // privileges are shown.
                        selectedGroup = rolesTreeListView.GetParent(rolesTreeListView.SelectedObject) as PrivilegeGroup;

                        if (selectedGroup != null)
                        {
                            currentRole = selectedGroup;

                            // Show a name if a role is associated with the selected group otherwise show the SID
                            if (selectedGroup.RolePrincipal != null)
                            {
                                privilegeHeaderLabel.Text = $"{selectedGroup.Name} {PRIVILEGES_TEXT}";
                                toolStripStatusLabel.Text = selectedGroup.Name;
                            }
                            else
                            {
                                privilegeHeaderLabel.Text = $"{selectedGroup.SidString} {PRIVILEGES_TEXT}";
                                toolStripStatusLabel.Text = selectedGroup.SidString;
                            }

                            var privs = currentRole.GetPrivilegeCategories();

                            privilegeTreeListView.BeginUpdate();
                            privilegeTreeListView.SetObjects(privs, true);
                            privilegeTreeListView.EndUpdate();

                            // Disable privilege items which are not assigned to this tenant
                            if (selectedGroup.GroupId != groupId)
                            {
                                // Disable the privilege items (read-only)
                                privilegeTreeListView.DisableObjects(privs);

                                // Disable checkboxes which may come from inherited privs
                                privilegeTreeListView.DisableObjects(currentRole);
                            }
                        }
                    }
                }
                else
                {
                    // With nothing selected, the privilege pane and status text are cleared;
                    // currentRole keeps its old value.
                    privilegeTreeListView.ClearObjects();
                    toolStripStatusLabel.Text = string.Empty;
                }
            }
            catch (Exception x)
            {
                Log.LogException(x, true);
            }

            // Runs after the try block, so the buttons reflect the selection even if filling the
            // pane threw.
            UpdateToolStripButtons();
        }

        /// <summary>
        /// The assignment inside the condition both shows the description panel and tests for a
        /// selection. Rows that do not implement IPrivilegeInfo leave the previous text in place.
        /// </summary>
        private void privilegeTreeListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            saveToolStripButton.Enabled = DataChanged;

            if (privilegeDescriptionPanel.Visible = (privilegeTreeListView.SelectedObject != null))
            {
                var priv = privilegeTreeListView.SelectedObject as IPrivilegeInfo;

                if (priv != null)
                {
                    privilegeNameLabel.Text = priv.PrivilegeDisplayName;
                    privilegeDescriptionLabel.Text = priv.PrivilegeDescription;
                }
            }
        }

        /// <summary>
        /// Settings are fetched only while connected, shown in a modal form, and written back only
        /// when the user confirms with OK and something changed.
        /// </summary>
        private void settingsToolStripButton_Click(object sender, EventArgs e)
        {
            AccessControlSettings settings = null;

            if (Connected)
                settings = _rem.AccessControl_GetSettings();

            if (settings != null)
            {
                using (var settingsForm = new AccessSettingsForm(settings))
                {
                    if (settingsForm != null && DialogResult.OK == settingsForm.ShowDialog(this))
                    {
                        if (settingsForm.HasChanged && Connected)
                            _rem.AccessControl_SaveSettings(settingsForm.Settings);
                    }
                }
            }
        }

        /// <summary>
        /// Works in two modes. When the selection holds bare roles, or privilege groups from
        /// another group id, each one is turned into a privilege group for this group id; if any
        /// conversion happened, the method returns without opening the picker. Otherwise a
        /// principal picker opens and each chosen principal gets a new privilege group. Either way,
        /// every new group is written to the server at once instead of being queued in
        /// updatedRoles.
        /// </summary>
        private void addRolesToolStripButton_Click(object sender, EventArgs e)
        {
            var privsAdded = false;

            if (rolesTreeListView.SelectedObjects.Count > 0)
            {
                var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, "");
                progDialog.DoWork += (workSender, workArgs) =>
                {
                    foreach (var o in rolesTreeListView.SelectedObjects)
                    {
                        AccessRole role = null;

                        if (o is AccessRole)
                            role = o as AccessRole;
                        else if (o is PrivilegeGroup && (o as PrivilegeGroup).GroupId != groupId)
                            role = (o as PrivilegeGroup).RolePrincipal;

                        if (role != null)
                        {
                            // Contains uses the element type's equality, so whether an existing
                            // entry counts as a duplicate depends on how PrivilegeGroup compares
                            // with the entries already in the list.
                            var privGroup = new PrivilegeGroup(role, true) { GroupId = groupId };

                            if (!roleCollection.Contains(privGroup))
                            {
                                progDialog.UpdateMessage("Adding privileges for \"{0}\"...", role.Name);

                                // The bare role row is replaced by its privilege group, so the SID
                                // stays listed once.
                                if (roleCollection.Contains(role))
                                    roleCollection.Remove(role);

                                _rem.AccessControl_InsertOrUpdatePrivileges(new[] { privGroup });

                                // Subscribed after the server insert, so later toggles on the new
                                // group queue it for Save.
                                privGroup.PropertyChanged += privGroup_PropertyChanged;
                                roleCollection.Add(privGroup);

                                privsAdded = true;

                                if (privGroup.IsGroup && privGroup.ContextType == ContextType.Machine)
                                   roleMembers[privGroup.SidString] = LocalAccountHelper.EnumerateGroupMembersBySid(privGroup.SidString);
                            }
                        }
                    }
                };
                progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                {
                    // The tree is rebound on completion only if at least one group was added.
                    if (privsAdded)
                    {
                        rolesTreeListView.SetObjects(roleCollection, true);
                        UpdateToolStripButtons();
                    }
                };

                progDialog.ShowDialog(this);

                // Once selected rows were converted, the picker is not shown.
                if (privsAdded)
                    return;
            }

            using (var dialog = new AddRoleForm(false) { HeadTitle = "Add Role", HeaderDescription = "Select users or groups to create roles for." })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK && dialog.SelectedPrincipals != null && dialog.SelectedPrincipals.Count > 0)
                {
                    var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, "");
                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        foreach (var principal in dialog.SelectedPrincipals)
                        {
                            var privGroup = new PrivilegeGroup(principal, true) { GroupId = groupId };

                            if (!roleCollection.Contains(privGroup))
                            {
                                progDialog.UpdateMessage("Adding privileges for \"{0}\"...", principal.Name);

                                // A bare entry for the same principal is removed before the new
                                // group is added, keeping each SID listed once.
                                if (roleCollection.Contains(privGroup.RolePrincipal))
                                    roleCollection.Remove(privGroup.RolePrincipal);

                                _rem.AccessControl_InsertOrUpdatePrivileges(new[] { privGroup });

                                privGroup.PropertyChanged += privGroup_PropertyChanged;
                                roleCollection.Add(privGroup);

                                privsAdded = true;

                                if (privGroup.IsGroup && privGroup.ContextType == ContextType.Machine)
                                    roleMembers[privGroup.SidString] = LocalAccountHelper.EnumerateGroupMembersBySid(privGroup.SidString);
                            }
                        }
                    };
                    progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                    {
                        if (privsAdded)
                        {
                            rolesTreeListView.SetObjects(roleCollection, true);
                            UpdateToolStripButtons();
                        }
                    };
                    progDialog.ShowDialog(this);
                }
            }
        }

        /// <summary>
        /// Handles three cases: a single privilege group, a single bare role, or several rows when
        /// SelectedObject is null. Each case asks for confirmation, deletes the role on the server
        /// when connected and removes it from roleCollection and the tree. For a privilege group,
        /// the server call receives its RolePrincipal.
        /// </summary>
        private void removeRolesToolStripButton_Click(object sender, EventArgs e)
        {
            if (rolesTreeListView.SelectedObject != null)
            {
                if (rolesTreeListView.SelectedObject is PrivilegeGroup)
                {
                    var privGroup = rolesTreeListView.SelectedObject as PrivilegeGroup;

                    if (privGroup != null && MessageBox.Show(this, $"Are you certain you wish to remove the role {(privGroup.IsGroup ? "group " : String.Empty)}\"{(!privGroup.Name.IsEmpty() ? privGroup.Name : privGroup.SidString)}\"?", "Remove Role", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        // The format arguments put "group " before the name for group roles and
                        // fall back to the SID when the name is empty, as the confirmation text
                        // does.
                        var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, "Removing role {0}\"{1}\"...", privGroup.IsGroup ? "group " : String.Empty, !privGroup.Name.IsEmpty() ? privGroup.Name : privGroup.SidString);
                        progDialog.DoWork += (workSender, workArgs) =>
                        {
                            // Unsubscribed first, so a late property event from the removed object
                            // cannot queue it in updatedRoles.
                            privGroup.PropertyChanged -= privGroup_PropertyChanged;

                            if (Connected)
                                _rem.AccessControl_DeleteRole(new[] { privGroup.RolePrincipal });

                            roleCollection.Remove(privGroup);
                            rolesTreeListView.RemoveObject(privGroup);
                        };
                        progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                        {
                            UpdateToolStripButtons();
                        };
                        progDialog.ShowDialog(this);
                    }
                }
                else if (rolesTreeListView.SelectedObject is AccessRole)
                {
                    var role = rolesTreeListView.SelectedObject as AccessRole;

                    if (role != null && MessageBox.Show(this, $"Are you certain you wish to remove the role {(role.IsGroup ? "group " : String.Empty)}\"{(!role.Name.IsEmpty() ? role.Name : role.SidString)}\"?", "Remove Role", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, "Removing role {0}\"{1}\"...", role.IsGroup ? "group " : String.Empty, !role.Name.IsEmpty() ? role.Name : role.SidString);
                        progDialog.DoWork += (workSender, workArgs) =>
                        {
                            if (Connected)
                                _rem.AccessControl_DeleteRole(new[] { role });

                            roleCollection.Remove(role);
                            rolesTreeListView.RemoveObject(role);
                        };
                        progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                        {
                            UpdateToolStripButtons();
                        };
                        progDialog.ShowDialog(this);
                    }
                }
            }
            else if (rolesTreeListView.SelectedObjects.Count > 1)
            {
                if (MessageBox.Show(this, "Are you certain you wish to remove the selected roles?", "Remove Roles", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, "");
                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        // Each selected row is treated as an IAccessRole; privilege groups are
                        // deleted through their principal and bare roles directly.
                        foreach (IAccessRole role in rolesTreeListView.SelectedObjects)
                        {
                            if (role != null)
                            {
                                progDialog.UpdateMessage("Removing role {0}\"{1}\"...", role.IsGroup ? "group " : String.Empty, !role.Name.IsEmpty() ? role.Name : role.SidString);

                                if (Connected)
                                {
                                    if (role is PrivilegeGroup)
                                        _rem.AccessControl_DeleteRole(new[] { (role as PrivilegeGroup).RolePrincipal });
                                    else if (role is AccessRole)
                                        _rem.AccessControl_DeleteRole(new[] { role as AccessRole });
                                }

                                roleCollection.Remove(role);
                                rolesTreeListView.RemoveObject(role);
                            }
                        }
                    };
                    progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                    {
                        UpdateToolStripButtons();
                    };
                    progDialog.ShowDialog(this);
                }
            }
        }

        /// <summary>
        /// Adds the chosen users to the selected local machine group by its name, then lists the
        /// members again by SID. Writing the same object back to its index raises a Replace
        /// notification, which marks the form dirty, and UpdateObject redraws the row with its new
        /// children.
        /// </summary>
        private void addMembersToolStripButton_Click(object sender, EventArgs e)
        {
            if (rolesTreeListView.SelectedObject != null)
            {
                var role = rolesTreeListView.SelectedObject as PrivilegeGroup;

                if (role != null && role.IsGroup)
                {
                    using (var dialog = new AddRoleForm(true) { HeadTitle = "Add Role Member", HeaderDescription = "Select users to add to the role group." })
                    {
                        if (dialog.ShowDialog(this) == DialogResult.OK && dialog.SelectedPrincipals != null && dialog.SelectedPrincipals.Count > 0)
                        {
                            var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, $"Adding group member(s)...");
                            progDialog.DoWork += (workSender, workArgs) =>
                            {
                                // The index is taken before any change so the same slot can be
                                // written back after the members are listed again.
                                var roleIndex = roleCollection.IndexOf(role);

                                // A single user is named in quotes; several users are reported
                                // only as "members".
                                progDialog.UpdateMessage("Adding {0} to role group \"{1}\"...", dialog.SelectedPrincipals.Count == 1 ? "\"" + dialog.SelectedPrincipals[0].Name + "\"" : "members", role.Name);

                                foreach (var user in dialog.SelectedPrincipals)
                                {
                                    LocalAccountHelper.AddUserPrincipalToGroup(user as UserPrincipal, role.Name);
                                }

                                roleMembers[role.SidString] = LocalAccountHelper.EnumerateGroupMembersBySid(role.SidString);
                                roleCollection[roleIndex] = role;
                                rolesTreeListView.UpdateObject(role);
                            };
                            progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                            {
                                UpdateToolStripButtons();
                            };
                            progDialog.ShowDialog(this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A single selected member row is removed from its parent group by name after
        /// confirmation. The member cache is then listed again and the row is refreshed. With
        /// several rows selected, each member row whose parent is a group is removed the same way,
        /// with the rows taken straight out of the tree.
        /// </summary>
        private void removeMembersToolStripButton_Click(object sender, EventArgs e)
        {
            if (rolesTreeListView.SelectedObject != null)
            {
                if (rolesTreeListView.SelectedObject is Principal)
                {
                    var principal = rolesTreeListView.SelectedObject as Principal;
                    var role = rolesTreeListView.GetParent(principal) as PrivilegeGroup;

                    if (role != null && role.IsGroup)
                    {
                        // The index is captured before the prompt so the role can be written back
                        // to the same slot after the member cache changes.
                        var roleIndex = roleCollection.IndexOf(role);

                        if (MessageBox.Show(this, $"Are you certain you wish to remove \"{principal.Name}\" from the role group \"{role.Name}\"?", "Remove Role Member", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                        {
                            var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, "Removing group member \"{0}\" from \"{1}\"...", principal.Name, role.Name);
                            progDialog.DoWork += (workSender, workArgs) =>
                            {
                                LocalAccountHelper.RemoveGroupMember(principal.Name, role.Name);

                                roleMembers[role.SidString] = LocalAccountHelper.EnumerateGroupMembersBySid(role.SidString);
                                roleCollection[roleIndex] = role;

                                rolesTreeListView.RemoveObject(principal);
                                rolesTreeListView.UpdateObject(role);
                            };
                            progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                            {
                                UpdateToolStripButtons();
                            };
                            progDialog.ShowDialog(this);
                        }
                    }
                }
            }
            else if (rolesTreeListView.SelectedObjects.Count > 1)
            {
                if (MessageBox.Show(this, "Are you certain you wish to remove the selected members from the respective role group(s)?", "Remove Role Members", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, $"Removing group members...");
                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        // The member rows are copied into a list first, so removing rows from the
                        // tree inside the loop does not change the sequence being enumerated.
                        foreach (var user in rolesTreeListView.SelectedObjects.Cast<object>().Where(o => o is Principal).Select(o => o as Principal).ToList())
                        {
                            if (user != null)
                            {
                                var role = rolesTreeListView.GetParent(user) as PrivilegeGroup;

                                if (role != null && role.IsGroup)
                                {
                                    progDialog.UpdateMessage("Removing group member \"{0}\" from \"{1}\"...", user.Name, role.Name);

                                    LocalAccountHelper.RemoveGroupMember(user.Name, role.Name);

                                    rolesTreeListView.RemoveObject(user);
                                    rolesTreeListView.UpdateObject(role);
                                }
                            }
                        }
                    };
                    progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                    {
                        UpdateToolStripButtons();
                    };
                    progDialog.ShowDialog(this);
                }
            }
        }

        /// <summary>
        /// Finds the source group: the selected privilege group, a member row's parent, or, for a
        /// bare role, its privilege group fetched from the server for this group id. The items are
        /// cloned into a group with no principal, so later edits to the source do not alter what
        /// will be pasted.
        /// </summary>
        private void copyToolStripButton_Click(object sender, EventArgs e)
        {
            PrivilegeGroup privGroup = null;

            if (rolesTreeListView.SelectedObject != null)
            {
                if (rolesTreeListView.SelectedObject is PrivilegeGroup)
                {
                    privGroup = rolesTreeListView.SelectedObject as PrivilegeGroup;
                }
                else
                {
                    privGroup = rolesTreeListView.GetParent(rolesTreeListView.SelectedObject) as PrivilegeGroup;

                    if (privGroup == null)
                    {
                        var role = rolesTreeListView.SelectedObject as AccessRole;

                        if (role != null)
                            privGroup = _rem.AccessControl_GetPrivilegeGroup(role.SidString, groupId, true);
                    }
                }

                if (privGroup != null)
                {
                    // Cloning each PrivilegeItem gives the clipboard items that do not share
                    // references with the source group.
                    clipboard = new PrivilegeGroup(null, privGroup.Select(p => (PrivilegeItem)p.Clone()));
                    UpdateToolStripButtons();
                }
            }
        }

        /// <summary>
        /// When the target is a bare role, it is first turned into a privilege group and inserted
        /// on the server, as Add does. The clipboard is then pasted into the selected or new group
        /// unless the group already holds an equal sequence of items. The pasted items are added as
        /// clones, the group becomes currentRole and the privilege pane is rebound to it.
        /// </summary>
        private void pasteToolStripButton_Click(object sender, EventArgs e)
        {
            if (rolesTreeListView.SelectedObject != null && clipboard != null)
            {
                PrivilegeGroup privGroup = null;

                if (rolesTreeListView.SelectedObject is AccessRole)
                {
                    var role = rolesTreeListView.SelectedObject as AccessRole;

                    if (role != null)
                    {
                        var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, "");
                        progDialog.DoWork += (workSender, workArgs) =>
                        {
                            privGroup = new PrivilegeGroup(role, true) { GroupId = groupId };

                            if (!roleCollection.Contains(privGroup))
                            {
                                progDialog.UpdateMessage("Adding privileges for \"{0}\"...", role.Name);

                                roleCollection.Remove(role);

                                if (Connected)
                                    _rem.AccessControl_InsertOrUpdatePrivileges(new[] { privGroup });

                                roleCollection.Add(privGroup);

                                privGroup.PropertyChanged += privGroup_PropertyChanged;

                                if (privGroup.IsGroup && privGroup.ContextType == ContextType.Machine)
                                    roleMembers[privGroup.SidString] = LocalAccountHelper.EnumerateGroupMembersBySid(privGroup.SidString);

                                // The Result tells the completion handler whether a conversion
                                // happened and the tree needs rebinding.
                                workArgs.Result = true;
                            }
                        };
                        progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                        {
                            if (doneArgs.Result != null && (bool)doneArgs.Result)
                            {
                                rolesTreeListView.SetObjects(roleCollection, true);
                                UpdateToolStripButtons();
                            }
                        };

                        progDialog.ShowDialog(this);
                    }
                }
                else
                {
                    privGroup = rolesTreeListView.SelectedObject as PrivilegeGroup;
                }

                // SequenceEqual compares the items one by one with their Equals method, in order.
                // If the target already holds the same items in the same order, nothing is pasted.
                if (privGroup != null && !clipboard.SequenceEqual(privGroup))
                {
                    var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, "Copying privileges to \"{0}\"...", privGroup.Name);
                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        (currentRole = privGroup).AddRange(clipboard.Select(p => (PrivilegeItem)p.Clone()));
                        // Rebinding shows the merged items at once, because currentRole now points
                        // at the target group.
                        privilegeTreeListView.SetObjects(currentRole.GetPrivilegeCategories(), true);
                    };
                    progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                    {
                        UpdateToolStripButtons();
                    };
                    progDialog.ShowDialog(this);
                }
            }
        }

        /// <summary>
        /// Deletes a role's privileges for this group id while keeping the role listed. Each group
        /// is removed from roleCollection and from the pending edits, deleted on the server when
        /// connected, and then its RolePrincipal is added back as a bare entry. For example,
        /// deleting the privileges of group Sales leaves a bare Sales row with the member_group
        /// icon.
        /// </summary>
        private void deleteToolStripButton_Click(object sender, EventArgs e)
        {
            var privsRemoved = false;

            if (rolesTreeListView.SelectedObject is PrivilegeGroup)
            {
                var privGroup = rolesTreeListView.SelectedObject as PrivilegeGroup;

                if (privGroup != null)
                {
                    var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, "");
                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        progDialog.UpdateMessage("Removing privileges for \"{0}\"...", privGroup.Name);

                        roleCollection.Remove(privGroup);
                        // Dropping the pending edit keeps Save from writing the privileges back
                        // after they are deleted.
                        updatedRoles.Remove(privGroup.SidString);

                        if (Connected)
                            _rem.AccessControl_DeletePrivilegeGroup(groupId, new[] { privGroup.SidString });

                        roleCollection.Add(privGroup.RolePrincipal);

                        privsRemoved = true;
                    };
                    progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                    {
                        if (privsRemoved)
                        {
                            rolesTreeListView.SetObjects(roleCollection, true);
                            UpdateToolStripButtons();
                        }
                    };

                    progDialog.ShowDialog(this);
                }
            }
            else if (rolesTreeListView.SelectedObjects.Count > 1)
            {
                var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, "");
                progDialog.DoWork += (workSender, workArgs) =>
                {
                    foreach (var selectedObj in rolesTreeListView.SelectedObjects)
                    {
                        var privGroup = selectedObj as PrivilegeGroup;

                        if (privGroup != null)
                        {
                            progDialog.UpdateMessage("Removing privileges for \"{0}\"...", privGroup.Name);

                            roleCollection.Remove(privGroup);
                            updatedRoles.Remove(privGroup.SidString);

                            if (Connected)
                                _rem.AccessControl_DeletePrivilegeGroup(groupId, new[] { privGroup.SidString });

                            roleCollection.Add(privGroup.RolePrincipal);

                            privsRemoved = true;
                        }
                    }
                };
                progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                {
                    if (privsRemoved)
                    {
                        rolesTreeListView.SetObjects(roleCollection, true);
                        UpdateToolStripButtons();
                    }
                };

                progDialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// Asks first only when there are unsaved edits, since LoadRoles discards them. The return
        /// value of LoadRoles is not checked. An exception escaping the reload sets DialogResult to
        /// Cancel before Close, so FormClosing does not offer to save.
        /// </summary>
        private void reloadToolStripButton_Click(object sender, EventArgs e)
        {
            if (DataChanged && MessageBox.Show(this, $"You have made changes to the roles.  Any unsaved changes will lost.\r\n\r\nAre you certain you wish to reload the roles from the database?", "Reload Roles", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                return;

                var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, $"Reloading roles...");
            progDialog.DoWork += (workSender, workArgs) =>
            {
                LoadRoles();
            };
            progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
            {
                if (doneArgs.Error != null)
                {
                    MessageBox.Show(this, $"An error occurred while loading role information.\r\n\r\n({doneArgs.Error.Message})", "Error Loading Roles", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    DialogResult = DialogResult.Cancel;
                    Close();
                }
                else
                {
                    UpdateToolStripButtons();
                }
            };

            progDialog.ShowDialog(this);
        }

        /// <summary>
        /// Sends every queued privilege group to the server in one InsertOrUpdate call. The queue
        /// is cleared only after that call returns, so a failure keeps it for another try. The
        /// dirty flag is reset only when no exception occurred; otherwise an error box is shown.
        /// </summary>
        private void saveToolStripButton_Click(object sender, EventArgs e)
        {
            var progDialog = new ProgressDialogBox(PROGRESS_CAPTION, $"Saving changes to the database...");
            progDialog.DoWork += (workSender, workArgs) =>
            {
                if (updatedRoles != null && updatedRoles.Count > 0)
                {
                    _rem.AccessControl_InsertOrUpdatePrivileges(Enumerable.ToArray(updatedRoles.Values));
                    updatedRoles.Clear();
                }
            };
            progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
            {
                if (doneArgs.Error != null)
                {
                    MessageBox.Show(this, $"An error occurred while saving roles.\r\n({doneArgs.Error.Message})", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    dataChanged = false;
                    UpdateToolStripButtons();
                }
            };

            progDialog.ShowDialog(this);
        }

        /// <summary>
        /// Opened modeless and owned by this form, so it can stay open while roles are edited.
        /// </summary>
        private void auditLogToolStripButton_Click(object sender, EventArgs e)
        {
            AuditLogForm dialog = new AuditLogForm(_rem);
            dialog.Show(this);
        }

        /// <summary>
        /// Mirrors the toolbar's enable rules for the roles context menu; unlike the toolbar, copy
        /// here needs only a selected row. The Delete toolbar button is updated too.
        /// </summary>
        private void rolesContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { rolesContextMenuStrip_Opening(sender, e); }));
            }

            var principal = rolesTreeListView.SelectedObject != null ? rolesTreeListView.SelectedObject as PrivilegeGroup : null;
            rolesRemoveToolStripMenuItem.Enabled = rolesTreeListView.SelectedObjects.Count > 0 && rolesTreeListView.SelectedObjects.Cast<object>().Any(o => (o is PrivilegeGroup || o is AccessRole));
            rolesAddMembersToolStripMenuItem.Enabled = (rolesTreeListView.SelectedObject != null && principal != null && principal.IsGroup && principal.ContextType == ContextType.Machine);
            rolesRemoveMembersToolStripMenuItem.Enabled = rolesTreeListView.SelectedObjects.Count > 0 && rolesTreeListView.SelectedObjects.Cast<object>().Any(o => o is Principal);
            copyPrivToolStripMenuItem.Enabled = (rolesTreeListView.SelectedObject != null);
            pastePrivToolStripMenuItem.Enabled = (rolesTreeListView.SelectedObject != null && clipboard != null);
            deleteToolStripButton.Enabled = Connected && rolesTreeListView.SelectedObjects.Count > 0 && rolesTreeListView.SelectedObjects.Cast<object>().Any(o => (o is PrivilegeGroup));
            rolesSaveToolStripMenuItem.Enabled = Connected && DataChanged;
        }

        /// <summary>
        /// Delete picks the remove action from the selection type; a multi-selection that mixes
        /// privilege groups and members does nothing. Escape empties the clipboard, and Ctrl+C and
        /// Ctrl+V run copy and paste.
        /// </summary>
        private void rolesTreeListView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (rolesTreeListView.SelectedObject != null)
                {
                    if (rolesTreeListView.SelectedObject is PrivilegeGroup)
                        removeRolesToolStripButton_Click(null, null);
                    else if (rolesTreeListView.SelectedObject is Principal)
                        removeMembersToolStripButton_Click(null, null);
                }
                else if (rolesTreeListView.SelectedObjects.Count > 1)
                {
                    var selObjs = rolesTreeListView.SelectedObjects.Cast<object>();

                    if (selObjs != null)
                    {
                        if (selObjs.All(o => o is PrivilegeGroup))
                            removeRolesToolStripButton_Click(null, null);
                        else if (selObjs.All(o => o is Principal))
                            removeMembersToolStripButton_Click(null, null);
                    }
                }
            }
            else if (e.KeyCode == Keys.Escape)
            {
                clipboard = null;
                UpdateToolStripButtons();
            }
            else if (e.Control && e.KeyCode == Keys.C)
            {
                copyToolStripButton_Click(null, null);
            }
            else if (e.Control && e.KeyCode == Keys.V)
            {
                pasteToolStripButton_Click(null, null);
            }
        }

        /// <summary>
        /// Reload and Save in this menu are offered only while there are unsaved changes.
        /// </summary>
        private void addContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { addContextMenuStrip_Opening(sender, e); }));
            }

            reloadToolStripMenuItem.Enabled = saveToolStripMenuItem.Enabled = DataChanged;
        }

        private void resetToDefaultToolStripButton_Click(object sender, EventArgs e)
        {
            var result = MessageBox.Show(this, $"This process will delete all currently configured access roles and privileges, and default roles and privileges will be restored.\r\n\r\nOnly proceed if you understand and are certain you wish to do so.", "Reset To Default", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Ctrl+Alt+R reveals the reset button and its separator whatever the connection state. The
        /// form sets KeyPreview, so it sees this key press even when a child control has focus.
        /// </summary>
        private void RoleAdminForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { RoleAdminForm_KeyUp(sender, e); }));
                return;
            }

            if (e.Control && e.Alt && e.KeyCode == Keys.R)
            {
                resetToolStripSeparator.Visible = resetToDefaultToolStripButton.Enabled = resetToDefaultToolStripButton.Visible = true;
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns the context menus, the image list and the
        /// toolbar separators that were created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. A three-row table holds the toolbar and logo, the main split container
        /// and the status strip. The left panel holds the roles tree; the right panel holds the
        /// privilege tree above a description panel. Menu items and toolbar buttons share click
        /// handlers, so both paths run the same code. Keep this method free of hand edits, since
        /// the form designer rewrites it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoleAdminForm));
            this.mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.mainSplitContainer = new System.Windows.Forms.SplitContainer();
            this.rolesTreeListView = new Brimelio.Controls.TreeListView();
            this.roleNameOlvColumn = new Brimelio.Controls.OLVColumn();
            this.rolesContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.rolesAddToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rolesRemoveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.rolesAddMembersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rolesRemoveMembersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.copyPrivToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pastePrivToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deletePrivToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.rolesReloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rolesSaveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.smallImageList = new System.Windows.Forms.ImageList(this.components);
            this.rolesHeaderLabel = new System.Windows.Forms.Label();
            this.privilegesSplitContainer = new System.Windows.Forms.SplitContainer();
            this.privilegeTreeListView = new Brimelio.Controls.TreeListView();
            this.olvColumnPrivilege = new Brimelio.Controls.OLVColumn();
            this.olvColumnEnabled = new Brimelio.Controls.OLVColumn();
            this.olvColumnFreeSpace = new Brimelio.Controls.OLVColumn();
            this.privilegeDescriptionPanel = new System.Windows.Forms.Panel();
            this.privilegeDescriptionLabel = new System.Windows.Forms.Label();
            this.privilegeNameLabel = new System.Windows.Forms.Label();
            this.privilegeHeaderLabel = new System.Windows.Forms.Label();
            this.mainToolStrip = new System.Windows.Forms.ToolStrip();
            this.membersToolStripSeparator = new Brimelio.Controls.TzToolBarSeparator(this.components);
            this.copyPasteToolStripSeparator = new Brimelio.Controls.TzToolBarSeparator(this.components);
            this.loadSaveToolStripSeparator = new Brimelio.Controls.TzToolBarSeparator(this.components);
            this.settingsToolBarSeparator = new Brimelio.Controls.TzToolBarSeparator(this.components);
            this.tzToolBarSeparator1 = new Brimelio.Controls.TzToolBarSeparator(this.components);
            this.resetToolStripSeparator = new Brimelio.Controls.TzToolBarSeparator(this.components);
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.addContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addRolesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addRoleToolStripMenuSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.reloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.auditLogToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.addRolesToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.removeRolesToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.addMembersToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.removeMembersToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.pasteToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.deleteToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.reloadToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.settingsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.resetToDefaultToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.mainTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).BeginInit();
            this.mainSplitContainer.Panel1.SuspendLayout();
            this.mainSplitContainer.Panel2.SuspendLayout();
            this.mainSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rolesTreeListView)).BeginInit();
            this.rolesContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.privilegesSplitContainer)).BeginInit();
            this.privilegesSplitContainer.Panel1.SuspendLayout();
            this.privilegesSplitContainer.Panel2.SuspendLayout();
            this.privilegesSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.privilegeTreeListView)).BeginInit();
            this.privilegeDescriptionPanel.SuspendLayout();
            this.mainToolStrip.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.addContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mainTableLayoutPanel
            // 
            this.mainTableLayoutPanel.ColumnCount = 2;
            this.mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.mainTableLayoutPanel.Controls.Add(this.logoPictureBox, 1, 0);
            this.mainTableLayoutPanel.Controls.Add(this.mainSplitContainer, 0, 1);
            this.mainTableLayoutPanel.Controls.Add(this.mainToolStrip, 0, 0);
            this.mainTableLayoutPanel.Controls.Add(this.statusStrip1, 0, 2);
            this.mainTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.mainTableLayoutPanel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.mainTableLayoutPanel.Name = "mainTableLayoutPanel";
            this.mainTableLayoutPanel.RowCount = 3;
            this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.mainTableLayoutPanel.Size = new System.Drawing.Size(1008, 730);
            this.mainTableLayoutPanel.TabIndex = 0;
            // 
            // mainSplitContainer
            // 
            this.mainTableLayoutPanel.SetColumnSpan(this.mainSplitContainer, 2);
            this.mainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.mainSplitContainer.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.mainSplitContainer.Location = new System.Drawing.Point(3, 60);
            this.mainSplitContainer.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.mainSplitContainer.Name = "mainSplitContainer";
            // 
            // mainSplitContainer.Panel1
            // 
            this.mainSplitContainer.Panel1.Controls.Add(this.rolesTreeListView);
            this.mainSplitContainer.Panel1.Controls.Add(this.rolesHeaderLabel);
            this.mainSplitContainer.Panel1.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.mainSplitContainer.Panel1MinSize = 237;
            // 
            // mainSplitContainer.Panel2
            // 
            this.mainSplitContainer.Panel2.Controls.Add(this.privilegesSplitContainer);
            this.mainSplitContainer.Panel2.Controls.Add(this.privilegeHeaderLabel);
            this.mainSplitContainer.Panel2.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.mainSplitContainer.Size = new System.Drawing.Size(1002, 642);
            this.mainSplitContainer.SplitterDistance = 300;
            this.mainSplitContainer.SplitterWidth = 5;
            this.mainSplitContainer.TabIndex = 1;
            // 
            // rolesTreeListView
            // 
            this.rolesTreeListView.AllColumns.Add(this.roleNameOlvColumn);
            this.rolesTreeListView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.rolesTreeListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.rolesTreeListView.CellEditUseWholeCell = false;
            this.rolesTreeListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.roleNameOlvColumn});
            this.rolesTreeListView.ContextMenuStrip = this.rolesContextMenuStrip;
            this.rolesTreeListView.Cursor = System.Windows.Forms.Cursors.Default;
            this.rolesTreeListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rolesTreeListView.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rolesTreeListView.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.rolesTreeListView.FullRowSelect = true;
            this.rolesTreeListView.HideSelection = false;
            this.rolesTreeListView.Location = new System.Drawing.Point(0, 0);
            this.rolesTreeListView.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.rolesTreeListView.Name = "rolesTreeListView";
            this.rolesTreeListView.RowHeight = 32;
            this.rolesTreeListView.ShowGroups = false;
            this.rolesTreeListView.Size = new System.Drawing.Size(300, 642);
            this.rolesTreeListView.SmallImageList = this.smallImageList;
            this.rolesTreeListView.TabIndex = 0;
            this.rolesTreeListView.UseCompatibleStateImageBehavior = false;
            this.rolesTreeListView.UseHotItem = true;
            this.rolesTreeListView.View = System.Windows.Forms.View.Details;
            this.rolesTreeListView.VirtualMode = true;
            this.rolesTreeListView.SelectedIndexChanged += new System.EventHandler(this.rolesTreeListView_SelectedIndexChanged);
            this.rolesTreeListView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.rolesTreeListView_KeyUp);
            // 
            // roleNameOlvColumn
            // 
            this.roleNameOlvColumn.FillsFreeSpace = true;
            this.roleNameOlvColumn.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.roleNameOlvColumn.Text = "Roles";
            // 
            // rolesContextMenuStrip
            // 
            this.rolesContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rolesAddToolStripMenuItem,
            this.rolesRemoveToolStripMenuItem,
            this.toolStripMenuItem1,
            this.rolesAddMembersToolStripMenuItem,
            this.rolesRemoveMembersToolStripMenuItem,
            this.toolStripMenuItem2,
            this.copyPrivToolStripMenuItem,
            this.pastePrivToolStripMenuItem,
            this.deletePrivToolStripMenuItem,
            this.toolStripMenuItem3,
            this.rolesReloadToolStripMenuItem,
            this.rolesSaveToolStripMenuItem});
            this.rolesContextMenuStrip.Name = "groupContextMenuStrip";
            this.rolesContextMenuStrip.Size = new System.Drawing.Size(190, 220);
            this.rolesContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.rolesContextMenuStrip_Opening);
            // 
            // rolesAddToolStripMenuItem
            // 
            this.rolesAddToolStripMenuItem.Name = "rolesAddToolStripMenuItem";
            this.rolesAddToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.rolesAddToolStripMenuItem.Text = "Add role(s)";
            this.rolesAddToolStripMenuItem.Click += new System.EventHandler(this.addRolesToolStripButton_Click);
            // 
            // rolesRemoveToolStripMenuItem
            // 
            this.rolesRemoveToolStripMenuItem.Name = "rolesRemoveToolStripMenuItem";
            this.rolesRemoveToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.rolesRemoveToolStripMenuItem.Text = "Remove role";
            this.rolesRemoveToolStripMenuItem.Click += new System.EventHandler(this.removeRolesToolStripButton_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(186, 6);
            // 
            // rolesAddMembersToolStripMenuItem
            // 
            this.rolesAddMembersToolStripMenuItem.Name = "rolesAddMembersToolStripMenuItem";
            this.rolesAddMembersToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.rolesAddMembersToolStripMenuItem.Text = "Add member(s)";
            this.rolesAddMembersToolStripMenuItem.Click += new System.EventHandler(this.addMembersToolStripButton_Click);
            // 
            // rolesRemoveMembersToolStripMenuItem
            // 
            this.rolesRemoveMembersToolStripMenuItem.Name = "rolesRemoveMembersToolStripMenuItem";
            this.rolesRemoveMembersToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.rolesRemoveMembersToolStripMenuItem.Text = "Remove member";
            this.rolesRemoveMembersToolStripMenuItem.Click += new System.EventHandler(this.removeMembersToolStripButton_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(186, 6);
            // 
            // copyPrivToolStripMenuItem
            // 
            this.copyPrivToolStripMenuItem.Name = "copyPrivToolStripMenuItem";
            this.copyPrivToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.copyPrivToolStripMenuItem.Text = "Copy privileges";
            this.copyPrivToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripButton_Click);
            // 
            // pastePrivToolStripMenuItem
            // 
            this.pastePrivToolStripMenuItem.Name = "pastePrivToolStripMenuItem";
            this.pastePrivToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.pastePrivToolStripMenuItem.Text = "Paste privileges";
            this.pastePrivToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripButton_Click);
            // 
            // deletePrivToolStripMenuItem
            // 
            this.deletePrivToolStripMenuItem.Name = "deletePrivToolStripMenuItem";
            this.deletePrivToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.deletePrivToolStripMenuItem.Text = "Delete Privileges";
            this.deletePrivToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripButton_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(186, 6);
            // 
            // rolesReloadToolStripMenuItem
            // 
            this.rolesReloadToolStripMenuItem.Name = "rolesReloadToolStripMenuItem";
            this.rolesReloadToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.rolesReloadToolStripMenuItem.Text = "Reload from database";
            this.rolesReloadToolStripMenuItem.Click += new System.EventHandler(this.reloadToolStripButton_Click);
            // 
            // rolesSaveToolStripMenuItem
            // 
            this.rolesSaveToolStripMenuItem.Name = "rolesSaveToolStripMenuItem";
            this.rolesSaveToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.rolesSaveToolStripMenuItem.Text = "Save";
            this.rolesSaveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripButton_Click);
            // 
            // smallImageList
            // 
            this.smallImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallImageList.ImageStream")));
            this.smallImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.smallImageList.Images.SetKeyName(0, "lock.png");
            this.smallImageList.Images.SetKeyName(1, "group.png");
            this.smallImageList.Images.SetKeyName(2, "user.png");
            this.smallImageList.Images.SetKeyName(3, "member_group.png");
            this.smallImageList.Images.SetKeyName(4, "member_user.png");
            // 
            // rolesHeaderLabel
            // 
            this.rolesHeaderLabel.BackColor = System.Drawing.Color.DimGray;
            this.rolesHeaderLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rolesHeaderLabel.Location = new System.Drawing.Point(0, 0);
            this.rolesHeaderLabel.Name = "rolesHeaderLabel";
            this.rolesHeaderLabel.Size = new System.Drawing.Size(300, 30);
            this.rolesHeaderLabel.TabIndex = 2;
            this.rolesHeaderLabel.Text = "Roles";
            this.rolesHeaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // privilegesSplitContainer
            // 
            this.privilegesSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.privilegesSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.privilegesSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.privilegesSplitContainer.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.privilegesSplitContainer.Name = "privilegesSplitContainer";
            this.privilegesSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // privilegesSplitContainer.Panel1
            // 
            this.privilegesSplitContainer.Panel1.Controls.Add(this.privilegeTreeListView);
            // 
            // privilegesSplitContainer.Panel2
            // 
            this.privilegesSplitContainer.Panel2.Controls.Add(this.privilegeDescriptionPanel);
            this.privilegesSplitContainer.Panel2MinSize = 100;
            this.privilegesSplitContainer.Size = new System.Drawing.Size(697, 642);
            this.privilegesSplitContainer.SplitterDistance = 538;
            this.privilegesSplitContainer.TabIndex = 4;
            // 
            // privilegeTreeListView
            // 
            this.privilegeTreeListView.AllColumns.Add(this.olvColumnPrivilege);
            this.privilegeTreeListView.AllColumns.Add(this.olvColumnEnabled);
            this.privilegeTreeListView.AllColumns.Add(this.olvColumnFreeSpace);
            this.privilegeTreeListView.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.privilegeTreeListView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.privilegeTreeListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.privilegeTreeListView.CellEditUseWholeCell = false;
            this.privilegeTreeListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvColumnPrivilege,
            this.olvColumnEnabled,
            this.olvColumnFreeSpace});
            this.privilegeTreeListView.Cursor = System.Windows.Forms.Cursors.Default;
            this.privilegeTreeListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.privilegeTreeListView.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.privilegeTreeListView.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.privilegeTreeListView.FullRowSelect = true;
            this.privilegeTreeListView.HideSelection = false;
            this.privilegeTreeListView.Location = new System.Drawing.Point(0, 0);
            this.privilegeTreeListView.Name = "privilegeTreeListView";
            this.privilegeTreeListView.RowHeight = 32;
            this.privilegeTreeListView.ShowGroups = false;
            this.privilegeTreeListView.ShowImagesOnSubItems = true;
            this.privilegeTreeListView.ShowItemToolTips = true;
            this.privilegeTreeListView.Size = new System.Drawing.Size(697, 538);
            this.privilegeTreeListView.TabIndex = 1;
            this.privilegeTreeListView.UseAlternatingBackColors = true;
            this.privilegeTreeListView.UseCompatibleStateImageBehavior = false;
            this.privilegeTreeListView.UseHotItem = true;
            this.privilegeTreeListView.View = System.Windows.Forms.View.Details;
            this.privilegeTreeListView.VirtualMode = true;
            this.privilegeTreeListView.SelectedIndexChanged += new System.EventHandler(this.privilegeTreeListView_SelectedIndexChanged);
            // 
            // olvColumnPrivilege
            // 
            this.olvColumnPrivilege.AspectName = "PrivilegeDisplayName";
            this.olvColumnPrivilege.CellPadding = new System.Drawing.Rectangle(5, 0, 0, 0);
            this.olvColumnPrivilege.Groupable = false;
            this.olvColumnPrivilege.Hideable = false;
            this.olvColumnPrivilege.IsEditable = false;
            this.olvColumnPrivilege.MinimumWidth = 300;
            this.olvColumnPrivilege.Text = "Privilege";
            this.olvColumnPrivilege.Width = 360;
            // 
            // olvColumnEnabled
            // 
            this.olvColumnEnabled.AspectName = "Enabled";
            this.olvColumnEnabled.AspectToStringFormat = "\"\"";
            this.olvColumnEnabled.CheckBoxes = true;
            this.olvColumnEnabled.Hideable = false;
            this.olvColumnEnabled.Text = "Enabled";
            this.olvColumnEnabled.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.olvColumnEnabled.Width = 65;
            // 
            // olvColumnFreeSpace
            // 
            this.olvColumnFreeSpace.FillsFreeSpace = true;
            this.olvColumnFreeSpace.Groupable = false;
            this.olvColumnFreeSpace.Hideable = false;
            this.olvColumnFreeSpace.IsEditable = false;
            this.olvColumnFreeSpace.Searchable = false;
            this.olvColumnFreeSpace.ShowTextInHeader = false;
            this.olvColumnFreeSpace.Sortable = false;
            this.olvColumnFreeSpace.Text = "";
            // 
            // privilegeDescriptionPanel
            // 
            this.privilegeDescriptionPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.privilegeDescriptionPanel.Controls.Add(this.privilegeDescriptionLabel);
            this.privilegeDescriptionPanel.Controls.Add(this.privilegeNameLabel);
            this.privilegeDescriptionPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.privilegeDescriptionPanel.Location = new System.Drawing.Point(0, 0);
            this.privilegeDescriptionPanel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.privilegeDescriptionPanel.Name = "privilegeDescriptionPanel";
            this.privilegeDescriptionPanel.Size = new System.Drawing.Size(697, 100);
            this.privilegeDescriptionPanel.TabIndex = 0;
            // 
            // privilegeDescriptionLabel
            // 
            this.privilegeDescriptionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.privilegeDescriptionLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.privilegeDescriptionLabel.ForeColor = System.Drawing.Color.Gainsboro;
            this.privilegeDescriptionLabel.Location = new System.Drawing.Point(36, 27);
            this.privilegeDescriptionLabel.Name = "privilegeDescriptionLabel";
            this.privilegeDescriptionLabel.Size = new System.Drawing.Size(657, 66);
            this.privilegeDescriptionLabel.TabIndex = 1;
            this.privilegeDescriptionLabel.Text = "Privilege Description";
            // 
            // privilegeNameLabel
            // 
            this.privilegeNameLabel.AutoSize = true;
            this.privilegeNameLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.privilegeNameLabel.Location = new System.Drawing.Point(12, 11);
            this.privilegeNameLabel.Name = "privilegeNameLabel";
            this.privilegeNameLabel.Size = new System.Drawing.Size(92, 15);
            this.privilegeNameLabel.TabIndex = 0;
            this.privilegeNameLabel.Text = "Privilege Name";
            // 
            // privilegeHeaderLabel
            // 
            this.privilegeHeaderLabel.BackColor = System.Drawing.Color.DimGray;
            this.privilegeHeaderLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.privilegeHeaderLabel.Location = new System.Drawing.Point(0, 0);
            this.privilegeHeaderLabel.Name = "privilegeHeaderLabel";
            this.privilegeHeaderLabel.Size = new System.Drawing.Size(697, 30);
            this.privilegeHeaderLabel.TabIndex = 3;
            this.privilegeHeaderLabel.Text = "Privileges";
            this.privilegeHeaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // mainToolStrip
            // 
            this.mainToolStrip.BackColor = System.Drawing.Color.Transparent;
            this.mainToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.mainToolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addRolesToolStripButton,
            this.removeRolesToolStripButton,
            this.membersToolStripSeparator,
            this.addMembersToolStripButton,
            this.removeMembersToolStripButton,
            this.copyPasteToolStripSeparator,
            this.copyToolStripButton,
            this.pasteToolStripButton,
            this.deleteToolStripButton,
            this.loadSaveToolStripSeparator,
            this.reloadToolStripButton,
            this.saveToolStripButton,
            this.settingsToolBarSeparator,
            this.auditLogToolStripButton,
            this.tzToolBarSeparator1,
            this.settingsToolStripButton,
            this.resetToolStripSeparator,
            this.resetToDefaultToolStripButton});
            this.mainToolStrip.Location = new System.Drawing.Point(0, 0);
            this.mainToolStrip.Name = "mainToolStrip";
            this.mainToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.mainToolStrip.Size = new System.Drawing.Size(904, 56);
            this.mainToolStrip.TabIndex = 2;
            this.mainToolStrip.Text = "mainToolStrip";
            // 
            // membersToolStripSeparator
            // 
            this.membersToolStripSeparator.AutoSize = false;
            this.membersToolStripSeparator.BackColor = System.Drawing.Color.DimGray;
            this.membersToolStripSeparator.ForeColor = System.Drawing.Color.DimGray;
            this.membersToolStripSeparator.Margin = new System.Windows.Forms.Padding(5);
            this.membersToolStripSeparator.Name = "membersToolStripSeparator";
            this.membersToolStripSeparator.Padding = new System.Windows.Forms.Padding(5);
            this.membersToolStripSeparator.Size = new System.Drawing.Size(2, 46);
            // 
            // copyPasteToolStripSeparator
            // 
            this.copyPasteToolStripSeparator.AutoSize = false;
            this.copyPasteToolStripSeparator.BackColor = System.Drawing.Color.DimGray;
            this.copyPasteToolStripSeparator.ForeColor = System.Drawing.Color.DimGray;
            this.copyPasteToolStripSeparator.Margin = new System.Windows.Forms.Padding(5);
            this.copyPasteToolStripSeparator.Name = "copyPasteToolStripSeparator";
            this.copyPasteToolStripSeparator.Padding = new System.Windows.Forms.Padding(5);
            this.copyPasteToolStripSeparator.Size = new System.Drawing.Size(2, 46);
            // 
            // loadSaveToolStripSeparator
            // 
            this.loadSaveToolStripSeparator.AutoSize = false;
            this.loadSaveToolStripSeparator.BackColor = System.Drawing.Color.DimGray;
            this.loadSaveToolStripSeparator.ForeColor = System.Drawing.Color.DimGray;
            this.loadSaveToolStripSeparator.Margin = new System.Windows.Forms.Padding(5);
            this.loadSaveToolStripSeparator.Name = "loadSaveToolStripSeparator";
            this.loadSaveToolStripSeparator.Padding = new System.Windows.Forms.Padding(5);
            this.loadSaveToolStripSeparator.Size = new System.Drawing.Size(2, 46);
            // 
            // settingsToolBarSeparator
            // 
            this.settingsToolBarSeparator.AutoSize = false;
            this.settingsToolBarSeparator.BackColor = System.Drawing.Color.DimGray;
            this.settingsToolBarSeparator.ForeColor = System.Drawing.Color.DimGray;
            this.settingsToolBarSeparator.Margin = new System.Windows.Forms.Padding(5);
            this.settingsToolBarSeparator.Name = "settingsToolBarSeparator";
            this.settingsToolBarSeparator.Padding = new System.Windows.Forms.Padding(5);
            this.settingsToolBarSeparator.Size = new System.Drawing.Size(2, 46);
            // 
            // tzToolBarSeparator1
            // 
            this.tzToolBarSeparator1.AutoSize = false;
            this.tzToolBarSeparator1.BackColor = System.Drawing.Color.DimGray;
            this.tzToolBarSeparator1.ForeColor = System.Drawing.Color.DimGray;
            this.tzToolBarSeparator1.Margin = new System.Windows.Forms.Padding(5);
            this.tzToolBarSeparator1.Name = "tzToolBarSeparator1";
            this.tzToolBarSeparator1.Padding = new System.Windows.Forms.Padding(5);
            this.tzToolBarSeparator1.Size = new System.Drawing.Size(2, 46);
            // 
            // resetToolStripSeparator
            // 
            this.resetToolStripSeparator.AutoSize = false;
            this.resetToolStripSeparator.BackColor = System.Drawing.Color.DimGray;
            this.resetToolStripSeparator.ForeColor = System.Drawing.Color.DimGray;
            this.resetToolStripSeparator.Margin = new System.Windows.Forms.Padding(5);
            this.resetToolStripSeparator.Name = "resetToolStripSeparator";
            this.resetToolStripSeparator.Padding = new System.Windows.Forms.Padding(5);
            this.resetToolStripSeparator.Size = new System.Drawing.Size(2, 46);
            this.resetToolStripSeparator.Visible = false;
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.mainTableLayoutPanel.SetColumnSpan(this.statusStrip1, 2);
            this.statusStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 706);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1008, 24);
            this.statusStrip1.TabIndex = 3;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripStatusLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.toolStripStatusLabel.Margin = new System.Windows.Forms.Padding(0, 3, 20, 2);
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(973, 19);
            this.toolStripStatusLabel.Spring = true;
            this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // addContextMenuStrip
            // 
            this.addContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addRolesToolStripMenuItem,
            this.addRoleToolStripMenuSeparator,
            this.reloadToolStripMenuItem,
            this.saveToolStripMenuItem});
            this.addContextMenuStrip.Name = "groupContextMenuStrip";
            this.addContextMenuStrip.Size = new System.Drawing.Size(190, 76);
            this.addContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.addContextMenuStrip_Opening);
            // 
            // addRolesToolStripMenuItem
            // 
            this.addRolesToolStripMenuItem.Name = "addRolesToolStripMenuItem";
            this.addRolesToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.addRolesToolStripMenuItem.Text = "Add Role(s)...";
            this.addRolesToolStripMenuItem.Click += new System.EventHandler(this.addRolesToolStripButton_Click);
            // 
            // addRoleToolStripMenuSeparator
            // 
            this.addRoleToolStripMenuSeparator.Name = "addRoleToolStripMenuSeparator";
            this.addRoleToolStripMenuSeparator.Size = new System.Drawing.Size(186, 6);
            // 
            // reloadToolStripMenuItem
            // 
            this.reloadToolStripMenuItem.Name = "reloadToolStripMenuItem";
            this.reloadToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.reloadToolStripMenuItem.Text = "Reload from database";
            this.reloadToolStripMenuItem.Click += new System.EventHandler(this.reloadToolStripButton_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.saveToolStripMenuItem.Text = "Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripButton_Click);
            // 
            // auditLogToolStripButton
            // 
            this.auditLogToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.auditLogToolStripButton.Image = global::MgrRoleAdminTool.Properties.Resources.audit_log;
            this.auditLogToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.auditLogToolStripButton.Name = "auditLogToolStripButton";
            this.auditLogToolStripButton.Padding = new System.Windows.Forms.Padding(5);
            this.auditLogToolStripButton.Size = new System.Drawing.Size(46, 53);
            this.auditLogToolStripButton.Text = "Settings...";
            this.auditLogToolStripButton.ToolTipText = "Audit Log...";
            this.auditLogToolStripButton.Click += new System.EventHandler(this.auditLogToolStripButton_Click);
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.Image = global::MgrRoleAdminTool.Properties.Resources.small_logo_white_letters_transparent;
            this.logoPictureBox.Location = new System.Drawing.Point(904, 0);
            this.logoPictureBox.Margin = new System.Windows.Forms.Padding(0);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.logoPictureBox.Size = new System.Drawing.Size(104, 56);
            this.logoPictureBox.TabIndex = 0;
            this.logoPictureBox.TabStop = false;
            // 
            // addRolesToolStripButton
            // 
            this.addRolesToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.addRolesToolStripButton.Image = global::MgrRoleAdminTool.Properties.Resources.role_add;
            this.addRolesToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.addRolesToolStripButton.Margin = new System.Windows.Forms.Padding(5);
            this.addRolesToolStripButton.Name = "addRolesToolStripButton";
            this.addRolesToolStripButton.Padding = new System.Windows.Forms.Padding(5);
            this.addRolesToolStripButton.Size = new System.Drawing.Size(46, 46);
            this.addRolesToolStripButton.Text = "Add role(s)";
            this.addRolesToolStripButton.Click += new System.EventHandler(this.addRolesToolStripButton_Click);
            // 
            // removeRolesToolStripButton
            // 
            this.removeRolesToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.removeRolesToolStripButton.Image = global::MgrRoleAdminTool.Properties.Resources.role_remove;
            this.removeRolesToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.removeRolesToolStripButton.Margin = new System.Windows.Forms.Padding(5);
            this.removeRolesToolStripButton.Name = "removeRolesToolStripButton";
            this.removeRolesToolStripButton.Padding = new System.Windows.Forms.Padding(5);
            this.removeRolesToolStripButton.Size = new System.Drawing.Size(46, 46);
            this.removeRolesToolStripButton.Text = "Remove role";
            this.removeRolesToolStripButton.Click += new System.EventHandler(this.removeRolesToolStripButton_Click);
            // 
            // addMembersToolStripButton
            // 
            this.addMembersToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.addMembersToolStripButton.Image = global::MgrRoleAdminTool.Properties.Resources.member_add;
            this.addMembersToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.addMembersToolStripButton.Margin = new System.Windows.Forms.Padding(5);
            this.addMembersToolStripButton.Name = "addMembersToolStripButton";
            this.addMembersToolStripButton.Padding = new System.Windows.Forms.Padding(5);
            this.addMembersToolStripButton.Size = new System.Drawing.Size(46, 46);
            this.addMembersToolStripButton.Text = "Add member(s) to role";
            this.addMembersToolStripButton.Click += new System.EventHandler(this.addMembersToolStripButton_Click);
            // 
            // removeMembersToolStripButton
            // 
            this.removeMembersToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.removeMembersToolStripButton.Image = global::MgrRoleAdminTool.Properties.Resources.member_remove;
            this.removeMembersToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.removeMembersToolStripButton.Margin = new System.Windows.Forms.Padding(5);
            this.removeMembersToolStripButton.Name = "removeMembersToolStripButton";
            this.removeMembersToolStripButton.Padding = new System.Windows.Forms.Padding(5);
            this.removeMembersToolStripButton.Size = new System.Drawing.Size(46, 46);
            this.removeMembersToolStripButton.Text = "Add user(s) to role";
            this.removeMembersToolStripButton.ToolTipText = "Remove member from role";
            this.removeMembersToolStripButton.Click += new System.EventHandler(this.removeMembersToolStripButton_Click);
            // 
            // copyToolStripButton
            // 
            this.copyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.copyToolStripButton.Enabled = false;
            this.copyToolStripButton.Image = global::MgrRoleAdminTool.Properties.Resources.priv_copy;
            this.copyToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyToolStripButton.Margin = new System.Windows.Forms.Padding(5);
            this.copyToolStripButton.Name = "copyToolStripButton";
            this.copyToolStripButton.Padding = new System.Windows.Forms.Padding(5);
            this.copyToolStripButton.Size = new System.Drawing.Size(46, 46);
            this.copyToolStripButton.Text = "Copy privileges";
            this.copyToolStripButton.Click += new System.EventHandler(this.copyToolStripButton_Click);
            // 
            // pasteToolStripButton
            // 
            this.pasteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.pasteToolStripButton.Enabled = false;
            this.pasteToolStripButton.Image = global::MgrRoleAdminTool.Properties.Resources.priv_paste;
            this.pasteToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.pasteToolStripButton.Margin = new System.Windows.Forms.Padding(5);
            this.pasteToolStripButton.Name = "pasteToolStripButton";
            this.pasteToolStripButton.Padding = new System.Windows.Forms.Padding(5);
            this.pasteToolStripButton.Size = new System.Drawing.Size(46, 46);
            this.pasteToolStripButton.Text = "Paste privileges";
            this.pasteToolStripButton.Click += new System.EventHandler(this.pasteToolStripButton_Click);
            // 
            // deleteToolStripButton
            // 
            this.deleteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.deleteToolStripButton.Enabled = false;
            this.deleteToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("deleteToolStripButton.Image")));
            this.deleteToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.deleteToolStripButton.Margin = new System.Windows.Forms.Padding(5);
            this.deleteToolStripButton.Name = "deleteToolStripButton";
            this.deleteToolStripButton.Padding = new System.Windows.Forms.Padding(5);
            this.deleteToolStripButton.Size = new System.Drawing.Size(46, 46);
            this.deleteToolStripButton.Text = "Delete privileges";
            this.deleteToolStripButton.ToolTipText = "Delete privileges";
            this.deleteToolStripButton.Click += new System.EventHandler(this.deleteToolStripButton_Click);
            // 
            // reloadToolStripButton
            // 
            this.reloadToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.reloadToolStripButton.Image = global::MgrRoleAdminTool.Properties.Resources.role_reload;
            this.reloadToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.reloadToolStripButton.Margin = new System.Windows.Forms.Padding(5);
            this.reloadToolStripButton.Name = "reloadToolStripButton";
            this.reloadToolStripButton.Padding = new System.Windows.Forms.Padding(5);
            this.reloadToolStripButton.Size = new System.Drawing.Size(46, 46);
            this.reloadToolStripButton.Text = "Reload from database";
            this.reloadToolStripButton.Click += new System.EventHandler(this.reloadToolStripButton_Click);
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("saveToolStripButton.Image")));
            this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripButton.Margin = new System.Windows.Forms.Padding(5);
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Padding = new System.Windows.Forms.Padding(5);
            this.saveToolStripButton.Size = new System.Drawing.Size(46, 46);
            this.saveToolStripButton.Text = "Save changes";
            this.saveToolStripButton.Click += new System.EventHandler(this.saveToolStripButton_Click);
            // 
            // settingsToolStripButton
            // 
            this.settingsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.settingsToolStripButton.Image = global::MgrRoleAdminTool.Properties.Resources.gear;
            this.settingsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.settingsToolStripButton.Name = "settingsToolStripButton";
            this.settingsToolStripButton.Padding = new System.Windows.Forms.Padding(5);
            this.settingsToolStripButton.Size = new System.Drawing.Size(46, 53);
            this.settingsToolStripButton.Text = "Settings...";
            this.settingsToolStripButton.Visible = false;
            this.settingsToolStripButton.Click += new System.EventHandler(this.settingsToolStripButton_Click);
            // 
            // resetToDefaultToolStripButton
            // 
            this.resetToDefaultToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.resetToDefaultToolStripButton.Image = global::MgrRoleAdminTool.Properties.Resources.data_reset;
            this.resetToDefaultToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.resetToDefaultToolStripButton.Margin = new System.Windows.Forms.Padding(5);
            this.resetToDefaultToolStripButton.Name = "resetToDefaultToolStripButton";
            this.resetToDefaultToolStripButton.Padding = new System.Windows.Forms.Padding(5);
            this.resetToDefaultToolStripButton.Size = new System.Drawing.Size(46, 46);
            this.resetToDefaultToolStripButton.Text = "Reset to default";
            this.resetToDefaultToolStripButton.ToolTipText = "Reset to default access roles and privileges";
            this.resetToDefaultToolStripButton.Visible = false;
            this.resetToDefaultToolStripButton.Click += new System.EventHandler(this.resetToDefaultToolStripButton_Click);
            // 
            // RoleAdminForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.ClientSize = new System.Drawing.Size(1008, 730);
            this.Controls.Add(this.mainTableLayoutPanel);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Name = "RoleAdminForm";
            this.Text = "telveNia Manager Role Administration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RoleAdminForm_FormClosing);
            this.Load += new System.EventHandler(this.RoleAdminForm_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.RoleAdminForm_KeyUp);
            this.mainTableLayoutPanel.ResumeLayout(false);
            this.mainTableLayoutPanel.PerformLayout();
            this.mainSplitContainer.Panel1.ResumeLayout(false);
            this.mainSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).EndInit();
            this.mainSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rolesTreeListView)).EndInit();
            this.rolesContextMenuStrip.ResumeLayout(false);
            this.privilegesSplitContainer.Panel1.ResumeLayout(false);
            this.privilegesSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.privilegesSplitContainer)).EndInit();
            this.privilegesSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.privilegeTreeListView)).EndInit();
            this.privilegeDescriptionPanel.ResumeLayout(false);
            this.privilegeDescriptionPanel.PerformLayout();
            this.mainToolStrip.ResumeLayout(false);
            this.mainToolStrip.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.addContextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
