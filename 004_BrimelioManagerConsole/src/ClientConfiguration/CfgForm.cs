/*
 * Lists the client connections of one configuration group, or of one XML config object, and lets
 * the user add, edit, delete, copy, paste and customize them through console plugins. The
 * constructors store the group or object id. CfgForm_Load registers plugin icons and calls
 * RefreshConnectionList, which fetches the group or object over RemotingClient, sets up the
 * toolbar and calls PopulateListView to fill the list. Each connection action goes to the plugin
 * named by the connection and then refreshes the list. For thin clients, DoConfigJob starts a
 * retrieve or send job and timer_Tick polls it until it ends; the two share opId, opText, sending
 * and cfgDone.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Linq;
using Brimelio.Manager;
using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Common;
using Brimelio.Manager.Settings;
using Brimelio.Manager.NxcApi;
using Brimelio.Controls;

namespace Brimelio.Manager.Console.ClientConfiguration
{
    public partial class CfgForm : Form, IMgrConsole
    {
        /// <summary>
        /// File pattern handed to ConsolePluginLoader by the two shorter constructors when they
        /// look for plugin assemblies.
        /// </summary>
        private const string PluginFilter = "*_plg.dll";

        /// <summary>
        /// Plugin path
        /// </summary>
        private static readonly string PluginPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "plugins");

        /// <summary>
        /// Set once in the main constructor. Its Plugins list and its indexer by plugin name are
        /// how every handler reaches the plugin that owns a connection.
        /// </summary>
        ConsolePluginLoader loader = null;
        bool showAllPlugins = false;

        /// <summary>
        /// Shared remoting client. Every group, thin-client and RPC lookup on this form goes
        /// through it.
        /// </summary>
        RemotingClient rem = RemotingClient.Instance;
        /// <summary>
        /// Connection under the pointer or chosen for the context menu. The mouse handlers and the
        /// menu Opening handler set it, and the Edit menu item uses it.
        /// </summary>
        ClientConnection currentConn = null;
        ConfigGroup grp = null;
        XmlConfigObject xmlConfigObj = null;
        /// <summary>
        /// A value of -1 means no group. It stays -1 unless the constructor gets a positive grpid,
        /// and RefreshConnectionList then uses the XML config object branch instead.
        /// </summary>
        int grpId = -1;
        int xmlConfigObjId = -1;
        /// <summary>
        /// Group ids left by the Up button, newest on top. Back pops them, and the Back button is
        /// enabled only while this stack is not empty.
        /// </summary>
        Stack<int> history = new Stack<int>();

        ThinClient tc = null;
        bool isTC = false;
        /// <summary>
        /// canDelete and canCopy are recomputed on every selection change. They are true when at
        /// least one selected item's plugin allows the operation.
        /// </summary>
        bool canDelete = false;
        bool canCopy = false;
        /// <summary>
        /// Set when an edit goes to a plugin other than the three debug plugins. On closing it
        /// triggers the offer to send the configuration.
        /// </summary>
        bool cfgEdited = false;
        bool sending = false;
        bool closeWhenDone = false;

        /// <summary>
        /// Starts signalled, meaning no waiting job is running. DoConfigJob resets it when a
        /// waiting job begins and timer_Tick sets it again when that job ends.
        /// </summary>
        ManualResetEvent cfgDone = new ManualResetEvent(true);
        /// <summary>
        /// A value of -1 means no RPC job has been started. timer_Tick does nothing until this
        /// holds a real id.
        /// </summary>
        int opId = -1;
        /// <summary>
        /// Text such as "Sending configuration to …", saved when a job starts. timer_Tick later
        /// adds " succeeded." or " failed." to it for the status bar.
        /// </summary>
        string opText = string.Empty;

        /// <summary>
        /// Operation identifier
        /// </summary>
        public int OpId { get { return opId; } }

        /// <summary>
        /// Make the dialog into a Config Group dialog
        /// </summary>
        public void ShowConfigGroupButtons()
        {
            // The designer places both buttons in the content panel at y = 186.
            okButton.Visible = true;
            cancelButton.Visible = true;
            // The list is undocked so that, while it fills the panel, it does not cover the
            // buttons. It takes its minimum height of 180, which ends above the button row at 186.
            // Anchoring on all four sides then lets it grow with the form while the gap above the
            // buttons stays.
            appsListView.Dock = DockStyle.None;
            appsListView.Size = appsListView.MinimumSize;
            appsListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // The status bar is hidden in this dialog mode.
            statusStrip.Visible = false;
        }

        /// <summary>
        /// Construct a CfgForm to display the configurations in the configuration group with groupid 'grpid'
        /// </summary>
        /// <param name="grpid">The id of the configuration group</param>
        /// <param name="showNavButtons">Whether to show the 'Back' and 'Up' buttons</param>
        /// <param name="showAllPlugins">Whether to show all plugins available or just the XmlConfigEditor</param>
        public CfgForm( string pluginPath, string pluginFilter, int grpid, bool showNavButtons, bool showAllPlugins )
        {
            // InitializeComponent must run first, because the lines below set properties on
            // controls it creates.
            InitializeComponent();
            // The loader is fetched through GetInstance with the path and filter, then refreshed
            // with the one XmlConfig plugin file name.
            loader = ConsolePluginLoader.GetInstance( pluginPath, pluginFilter );
            loader.Refresh( new string[] { "XmlConfig_plg.dll" } );
            // A grpid of zero or less leaves grpId at -1. The form then shows the XML config
            // object branch, if an object id was given.
            if ( grpid > 0 ) 
            {
                grpId = grpid;
            }
            // Back, Up and the separator after them are shown or hidden together.
            backToolStripButton.Visible = showNavButtons;
            grpUpToolStripButton.Visible = showNavButtons;
            toolStripSeparator1.Visible = showNavButtons;
            this.showAllPlugins = showAllPlugins;
        }
        /// <summary>
        /// Uses the "plugins" folder beside the running assembly and the _plg.dll filter.
        /// </summary>
        public CfgForm( int grpid, bool showNavButtons = false, bool showAllPlugins = false ) : this(PluginPath, PluginFilter, grpid, showNavButtons, showAllPlugins)
        {
        }

        /// <summary>
        /// Construct a CfgForm to display the xmlconfigobject's connections
        /// </summary>
        /// <param name="xmlConfigObjectId">The id of the XmlConfigObject</param>
        /// <param name="grpid">The group it belongs</param>
        /// <param name="showNavButtons">Whether to display to navigation (back, previous)</param>
        /// <param name="showAllPlugins">Whether to show all plugins available or just the XmlConfigEditor</param>
        public CfgForm(int xmlConfigObjectId, int grpid, bool showNavButtons = false, bool showAllPlugins = false) : this(PluginPath, PluginFilter, grpid, showNavButtons, showAllPlugins)
        {
            // Assigned after the chained constructor has run. If grpid was also positive, the
            // group branch still wins in CfgForm_Load and RefreshConnectionList, because grpId is
            // tested first there.
            xmlConfigObjId = xmlConfigObjectId;
        }

        /// <summary>
        /// Enumerate the passed plugin for all connections
        /// </summary>
        private List<ClientConnection> EnumerateConnections( IMgrConsolePlugin plugin, int uid )
        {
            // Gathers connections from the given group and from every ancestor group, nearest
            // first. With uid 12 whose parent is 5, whose parent in turn returns a negative id,
            // the plugin is called for 12 and then 5. A connection already gathered from a nearer
            // group is not added a second time.
            var connList = new List<ClientConnection>();
            try
            {
                while ( uid >= 0 )
                {
                    connList.AddRange( plugin.EnumerateConnections( uid ).Where( c => !connList.Contains( c ) ) );
                    // The walk ends when the parent lookup returns a negative id.
                    uid = rem.ConfigGroup_GetParent( uid );
                }
            }
            catch ( Exception ex )
            {
                // On a plugin or remoting failure the error is shown, and whatever was gathered
                // before the failure is still returned.
                MessageDialog.ShowPluginError( plugin.GetPluginName(), ex.Message );
            }
            return connList;
        }
        
        /// <summary>
        /// Populates the ListView with plugin connections
        /// </summary>
        private void PopulateListView()
        {
            // imageIndex is set for each connection before it is used.
            var imageIndex = -1;
            
            // The BeginUpdate/EndUpdate pair stops the list from repainting once for each item
            // added.
            appsListView.BeginUpdate();
            appsListView.Items.Clear();

            // The XmlConfigEditor plugin is treated apart from the others. Only the first
            // connection it reports for the XML config object is listed, and it always gets image
            // 0.
            var plugin = loader.Plugins.FirstOrDefault( plg => plg.GetPluginName().Equals( "XmlConfigEditor" ) );
            if ( plugin != null && plugin.HasClient( xmlConfigObjId ) )
            {
                ClientConnection conn = EnumerateConnections( plugin, xmlConfigObjId )?.FirstOrDefault();
                if ( conn != null )
                {
                    appsListView.Items.Add( new ListViewItem( conn.DisplayName, 0 ) { Tag = conn } );
                }
            }

            // Group branch. Every other plugin contributes the connections of this group and of
            // its ancestors.
            if ( grp != null )
            {
                foreach ( IMgrConsolePlugin plg in loader.Plugins )
                {
                    if ( !plg.GetPluginName().Equals( "XmlConfigEditor" ) )
                    {
                        // These filters apply only to plugins that have no client of their own in
                        // this group. A plugin with its own client is always listed.
                        if ( plg.HasClient( grp.Id ) == false )
                        {
                            // Thin-client and policy groups show only plugins that already have a
                            // client there.
                            if ( grp.Type == ConfigGroupType.ThinClient ||
                                 grp.Type == ConfigGroupType.Policy )
                            {
                                continue;
                            }

                            if ( grp.Type == ConfigGroupType.Department ||
                                grp.Platform != ClientPlatform.Unknown )
                            {
                                //Skip any non-agent plugin for client platform configuration groups
                                if ( grp.Type >= ConfigGroupType.Department &&
                                    !plg.GetPlatformName().Equals( Brimelio.Manager.Toolkit.EnumHelper.GetName(grp.Platform), StringComparison.OrdinalIgnoreCase ) &&
                                    !plg.GetPlatformName().StartsWith( Brimelio.Manager.Toolkit.EnumHelper.GetName(grp.Platform), StringComparison.OrdinalIgnoreCase ) )
                                {
                                    continue;
                                }
                            }
                        }

                        // Connections come from grpId and its ancestors. Inherited ones therefore
                        // appear next to the group's own.
                        foreach ( ClientConnection conn in EnumerateConnections( plg, grpId ) )
                        {
                            // A connection owned by this group uses the icon registered in
                            // CfgForm_Load under the plugin name. If that key is missing it falls
                            // back to image 0, the first designer image.
                            if ( conn.UserId == grpId )
                            {
                                if ( -1 == ( imageIndex = cfgImageList.Images.IndexOfKey( conn.PluginName ) ) )
                                {
                                    imageIndex = 0;
                                }
                            }
                            else
                            {
                                // An inherited connection uses the "_alt" icon of its plugin. For
                                // plugin "Foo" the key is "Foo_alt". If that is missing it falls
                                // back to image 1.
                                if ( -1 == ( imageIndex = cfgImageList.Images.IndexOfKey( conn.PluginName + "_alt" ) ) )
                                {
                                    imageIndex = 1;
                                }
                            }
                            // The connection object is stored in Tag. Every handler reads it back
                            // from the selected item.
                            appsListView.Items.Add( new ListViewItem( conn.DisplayName, imageIndex ) { Tag = conn } );
                        }
                    }
                }
            }

            appsListView.EndUpdate();
        }

        /// <summary>
        /// Refreshes the list of connections
        /// </summary>
        public void RefreshConnectionList()
        {
            // A plug-in's own thread calls this too (NxcWebConnect, after its tool ends): the list is refreshed on
            // the form's thread, so two refreshes never fill it at once.
            if ( InvokeRequired )
            {
                Invoke( new Action( RefreshConnectionList ) );
                return;
            }
            // Every button is first disabled and the optional thin-client buttons hidden. Each
            // branch below then turns back on only what applies. If neither a group nor an object
            // id is set, all of them stay off.
            backToolStripButton.Enabled = false;
            grpUpToolStripButton.Enabled = false;
            addToolStripButton.Enabled = false;
            deleteToolStripButton.Enabled = false;
            copyToolStripButton.Enabled = false;
            pasteToolStripButton.Enabled = false;

            toolStripSeparator2.Visible = false;
            retrieveToolStripButton.Visible = false;
            retrieveToolStripButton.Enabled = false;
            sendToolStripButton.Visible = false;
            sendToolStripButton.Enabled = false;
            browseToolStripSeparator.Visible = false;
            browseToolStripButton.Visible = false;
            browseToolStripButton.Enabled = false;

            if ( grpId > 0 )
            {
                // The group is fetched again on each refresh, so the title, list and buttons
                // follow the server's current data.
                grp = rem.ConfigGroup_Get( grpId );
                if ( grp != null )
                {
                    // get ThinClient object if a Thin Client Configuration
                    if ( isTC = ( grp.Type == ConfigGroupType.ThinClient ) )
                    {
                        // In a thin-client group, the thin client is looked up by the group's
                        // name.
                        tc = rem.ThinClient_Get( grp.Name );
                    }
                    else
                    {
                        tc = null;
                    }

                    Text = grp.TypeString + " Configuration - " + grp.QName;
                    PopulateListView();
                    backToolStripButton.Enabled = ( ( history.Count > 0 ) ? true : false );
                    // Up is enabled only when the parent id is above 1. A group whose parent is 1
                    // cannot go up, even though the click handler itself would accept any parent
                    // above 0.
                    grpUpToolStripButton.Enabled = ( ( grp.ParentId > 1 ) ? true : false );
                    addToolStripButton.Enabled = true;
                    deleteToolStripButton.Enabled = false;
                    copyToolStripButton.Enabled = false;
                    // Paste is enabled when the shared clipboard holds at least one connection,
                    // whichever form copied it.
                    pasteToolStripButton.Enabled = ( ( ConnectionClipBoard.Instance.Count > 0 ) ? true : false );

                    if ( isTC && tc != null )
                    {
                        toolStripSeparator2.Visible = true;
                        retrieveToolStripButton.Visible = true;
                        // Retrieve and Send are shown for a thin client, but are enabled only
                        // while it reports itself alive.
                        retrieveToolStripButton.Enabled = tc.Alive;
                        sendToolStripButton.Visible = true;
                        sendToolStripButton.Enabled = tc.Alive;
                        // This relies on the numeric order of ClientPlatform: only platforms after
                        // Windows get the browse button. It is offered only when the console runs
                        // on the local host.
                        if ( tc.Platform > ClientPlatform.Windows )
                        {
                            browseToolStripSeparator.Visible =
                            browseToolStripButton.Visible =
                            browseToolStripButton.Enabled = ConsoleSettings.Instance.IsLocalHost;
                        }
                    }
                }
            }
            else if ( xmlConfigObjId > 0 )
            {
                // XML config object branch. The object is fetched again on each refresh.
                xmlConfigObj = rem.XMLConfig_FindConfigObject( xmlConfigObjId );
                if ( xmlConfigObj != null )
                {
                    // get ThinClient object if a Thin Client Configuration
                    if ( isTC = ( xmlConfigObj.Type == XmlConfigObjectType.Client ) )
                    {
                        // For a client object, the thin client is looked up by the object's UID.
                        tc = rem.ThinClient_Get( xmlConfigObj.UID );
                    }
                    else
                    {
                        tc = null;
                    }

                    Text = "Client Configuration - " + xmlConfigObj.Name;
                    PopulateListView();
                    // In this mode the navigation and editing buttons are hidden, not just
                    // disabled, so the toolbar shows only what applies to a single object.
                    backToolStripButton.Visible = false;
                    grpUpToolStripButton.Visible = false;
                    addToolStripButton.Visible = false;
                    deleteToolStripButton.Visible = false;
                    copyToolStripButton.Visible = false;
                    pasteToolStripButton.Visible = false;

                    if ( isTC && tc != null )
                    {
                        toolStripSeparator2.Visible = true;
                        retrieveToolStripButton.Visible = true;
                        retrieveToolStripButton.Enabled = tc.Alive;
                        sendToolStripButton.Visible = true;
                        sendToolStripButton.Enabled = tc.Alive;
                        // Unlike the group branch, the browse button here does not depend on the
                        // platform, only on the console running on the local host.
                        browseToolStripSeparator.Visible =
                        browseToolStripButton.Visible =
                        browseToolStripButton.Enabled = ConsoleSettings.Instance.IsLocalHost;
                    }
                }
            }
        }
        
        /// <summary>
        /// Occurs when the form is loaded
        /// </summary>
        private void CfgForm_Load( object sender, EventArgs e )
        {
            try
            {
                foreach ( var plg in loader.Plugins )
                {
                    // Two icons are added for each plugin, keyed by its name and by its name plus
                    // "_alt". PopulateListView looks them up by these keys. This must happen
                    // before the first RefreshConnectionList, or every item would fall back to
                    // image 0 or 1.
                    cfgImageList.Images.Add( plg.GetPluginName(), plg.GetIcon( MgrConsolePluginIconType.LARGE ) );
                    cfgImageList.Images.Add( plg.GetPluginName() + "_alt", plg.GetIcon( MgrConsolePluginIconType.ALT_LARGE ) );
                }
                currentConn = null;

                if ( grpId > 0 )
                {
                    grp = rem.ConfigGroup_Get( grpId );
                    // Modal is true only when the form is shown with ShowDialog. OK/Cancel appear
                    // for modal non-thin-client groups, and in the branch below for modal client
                    // objects.
                    if ( grp != null && Modal == true && grp.Type != ConfigGroupType.ThinClient )
                    {
                        ShowConfigGroupButtons();
                    }
                }
                else if ( xmlConfigObjId > 0 )
                {
                    xmlConfigObj = rem.XMLConfig_FindConfigObject( xmlConfigObjId );
                    if ( xmlConfigObj != null && Modal == true && xmlConfigObj.Type == XmlConfigObjectType.Client )
                    {
                        ShowConfigGroupButtons();
                    }
                }
                // The first fill of the list and toolbar; it also sets tc, which the check below
                // reads.
                RefreshConnectionList();

                // finish by showing the "Browse repository folder..." UI if needed
                if ( tc != null && ( tc.Platform == ClientPlatform.Linux || tc.Platform == ClientPlatform.Android ) )
                {
                    browseToolStripSeparator.Visible =
                    browseToolStripButton.Visible = ConsoleSettings.Instance.IsLocalHost;
                }
            }
            catch ( Exception ex )
            {
                // Any load failure is shown to the user and logged. The form stays open with
                // whatever was filled in.
                MessageBox.Show( this, "Error loading configuration. (" + ex.Message + ")", "Error Loading Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error );
                ConsoleLog.LogException( ex, true );
            }
        }

        #region Configuration Functions
        private void AddConnection()
        {
            IMgrConsolePlugin plugin;
            // This local group shadows the field. It is fetched again so the plugin picker is
            // built from current group data.
            ConfigGroup grp = rem.ConfigGroup_Get( grpId );
            if ( grp != null )
            {
                // The user picks a plugin in a modal dialog. Nothing happens unless the dialog
                // reports a valid choice.
                PluginListForm frm = new PluginListForm( loader, grp );
                frm.ShowDialog( this );
                if ( frm.Valid )
                {
                    plugin = frm.Plugin;
                    try
                    {
                        // The plugin creates the new connection in this group. The list is rebuilt
                        // only if New returns without throwing.
                        plugin.New( this, grpId );
                        RefreshConnectionList();
                    }
                    catch ( Exception ex )
                    {
                        MessageDialog.ShowPluginError( plugin.GetPluginName(), ex.Message ); ;
                    }
                }
            }
        }

        private void EditConn( ClientConnection conn )
        {
            IMgrConsolePlugin plugin = null;
            // Only connections owned by this group, or by the XML config object shown, can be
            // edited. A double-click on an inherited connection does nothing. Customize is the
            // route for those.
            if ( conn != null && (grpId == conn.UserId || (xmlConfigObjId > 0 && xmlConfigObjId == conn.UserId)) )
            {
                Cursor = Cursors.WaitCursor;
                if ( ( plugin = loader[ conn.PluginName ] ) != null )
                {
                    try
                    {
                        // Edits through these three debug plugins do not mark the configuration as
                        // edited, so they never cause the send prompt on close.
                        if ( plugin.GetPluginName() != "GlobalRegDebug" &&
                             plugin.GetPluginName() != "GroupDebug" &&
                             plugin.GetPluginName() != "RegDebug" )
                        {
                            cfgEdited = true;
                        }
                        // Called with the owner id and connection name. The list is rebuilt
                        // afterwards to show any renames or new items.
                        plugin.Edit( this, conn.UserId, conn.Name );
                        RefreshConnectionList();
                    }
                    catch ( Exception ex )
                    {
                        MessageDialog.ShowPluginError( plugin.GetPluginName(), ex.Message );
                    }
                }
                // Runs whether or not the plugin was found or threw, so the wait cursor is always
                // cleared.
                Cursor = Cursors.Default;    
            }
        }

        private void DeleteConnection()
        {
            DialogResult ret = DialogResult.None;
            // canDelete comes from the last selection change, and is true if any selected item can
            // be deleted.
            if ( canDelete == true )
            {
                if ( appsListView.SelectedItems.Count == 1 )
                {
                    ClientConnection conn = appsListView.SelectedItems[0].Tag as ClientConnection;
                    if ( conn != null )
                    {
                        // One selected item is confirmed by name, several by count. With nothing
                        // selected ret stays None and nothing is deleted.
                        ret = MessageDialog.ShowDeleteItem( this, conn.DisplayName );
                    }
                }
                else if ( appsListView.SelectedItems.Count > 1 )
                {
                    ret = MessageDialog.ShowDeleteItems( this, appsListView.SelectedItems.Count );
                }

                if ( ret == DialogResult.OK )
                {
                    foreach ( ListViewItem itm in appsListView.SelectedItems )
                    {
                        var conn = itm.Tag as ClientConnection;
                        // Only items owned by this group are deleted, and only when their plugin
                        // allows it. Inherited or protected items in a mixed selection are skipped
                        // silently.
                        if ( conn != null && conn.UserId == grpId )
                        {
                            IMgrConsolePlugin plugin = loader[ conn.PluginName ];
                            if ( plugin != null && plugin.CanDo( conn.UserId, MgrConsolePluginOperation.DELETE ) )
                            {
                                try
                                {
                                    plugin.Delete( conn.UserId, conn.Name );
                                }
                                catch (Exception ex )
                                {
                                    // A failure is reported for its own item only, and the loop
                                    // moves on to the next selected item.
                                    MessageDialog.ShowPluginError( plugin.GetPluginName(), ex.Message );
                                }
                            }
                        }
                    }
                    // The list is rebuilt once, after all deletions.
                    RefreshConnectionList();
                }
            }
        }

        private void CopyConnection()
        {
            int count = 0;
            if ( canCopy == false )
            {
                return;
            }
            // The clipboard is emptied first, so it holds only this copy. Only connections owned
            // by this group are added.
            ConnectionClipBoard.Instance.Clear();
            foreach ( ListViewItem itm in appsListView.SelectedItems )
            {
                var conn = itm.Tag as ClientConnection;
                if ( conn != null && conn.UserId == grpId )
                {
                    toolStripProgressBar.Visible = true;
                    ConnectionClipBoard.Instance.Add( conn );
                    toolStripProgressBar.Visible = false;
                    // Each copied item overwrites the status text. With three own items selected,
                    // the loop ends on the third name, and the count check below replaces it with
                    // "3 connections copied to clipboard."
                    statusToolStripStatusLabel.Text = "\"" + conn.DisplayName + "\" copied to clipboard.";
                    count++;
                    pasteToolStripButton.Enabled = true;
                }
            }
            if ( count > 1 )
            {
                statusToolStripStatusLabel.Text = count.ToString() + " connections copied to clipboard.";
            }
        }

        private void PasteConnection()
        {
            ClientConnection conn;
            IMgrConsolePlugin plugin;
            // Each clipboard entry is pasted into the current group, whichever group it was copied
            // from.
            for ( int i = 0; i < ConnectionClipBoard.Instance.Count; i++ )
            {
                conn = ConnectionClipBoard.Instance.Get( i );
                plugin = loader[ conn.PluginName ];
                try
                {
                    // Nothing is pasted unless the plugin allows copying into the target group.
                    if ( plugin.CanDo( grpId, MgrConsolePluginOperation.COPY ) )
                    {
                        // If a connection of the same name already exists there, it is replaced
                        // only after the user confirms. Declining skips this entry.
                        if ( plugin.Exists( grpId, conn.Name ) )
                        {
                            if ( MessageDialog.ShowReplaceItem( conn.Name ) == DialogResult.OK )
                            {
                                // Copy is given the source owner id and the name, with the current
                                // group as target.
                                plugin.Copy( conn.UserId, conn.Name, grpId );
                            }
                        }
                        else
                        {
                            plugin.Copy( conn.UserId, conn.Name, grpId );
                        }
                        // The list is rebuilt after each pasted entry the plugin accepts, not only
                        // once at the end.
                        RefreshConnectionList();
                    }
                }
                catch ( Exception ex )
                {
                    MessageDialog.ShowPluginError( plugin.GetPluginName(), ex.Message );
                }
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Occurs when the selection in the list view changes
        /// </summary>
        private void appListView_ItemSelectionChanged( object sender, ListViewItemSelectionChangedEventArgs e )
        {
            ClientConnection conn = null;
            IMgrConsolePlugin plugin = null;
            // Both flags are cleared before every recount, so an empty selection disables Delete
            // and Copy.
            canDelete = false;
            canCopy = false;

            if ( appsListView.SelectedItems.Count > 0 )
            {
                foreach ( ListViewItem itm in appsListView.SelectedItems )
                {
                    if ( ( conn = itm.Tag as ClientConnection ) != null )
                    {
                        if ( ( plugin = loader[ conn.PluginName ] ) != null )
                        {
                            // The flags are ORed across the selection. One deletable item is
                            // enough to enable Delete, which is why DeleteConnection checks
                            // ownership and CanDo again for each item.
                            canDelete |= plugin.CanDo( conn.UserId, MgrConsolePluginOperation.DELETE );
                            canCopy |= plugin.CanDo( conn.UserId, MgrConsolePluginOperation.COPY );
                        }
                    }
                }
            }
            deleteToolStripButton.Enabled = canDelete;
            copyToolStripButton.Enabled = canCopy;
        }

        /// <summary>
        /// Determines whetehr to show and which items should show based on the item(s) selected
        /// </summary>
        private void connContextMenuStrip_Opening( object sender, CancelEventArgs e )
        {
            // The menu is built from the selection count: one item, several items or none.
            if ( appsListView.SelectedItems.Count == 1 )
            {
                currentConn = appsListView.SelectedItems[ 0 ].Tag as ClientConnection;
                var plugin = loader[ currentConn.PluginName ];
                addToolStripMenuItem.Visible = false;
                pasteToolStripMenuItem.Visible = false;

                // Own connections, of the group or of the XML object, get Edit, plus Copy and
                // Delete as the plugin allows for this group. Inherited ones get only Customize.
                if ( currentConn.UserId == grpId || (xmlConfigObjId > 0 && xmlConfigObjId == currentConn.UserId) )
                {
                    editToolStripMenuItem.Visible = true;
                    customizeToolStripMenuItem.Visible = false;
                    copyToolStripMenuItem.Visible = plugin.CanDo( grpId, MgrConsolePluginOperation.COPY );
                    deleteToolStripMenuItem.Visible = plugin.CanDo( grpId, MgrConsolePluginOperation.DELETE );
                }
                else
                {
                    editToolStripMenuItem.Visible = false;
                    customizeToolStripMenuItem.Visible = true;
                    copyToolStripMenuItem.Visible = false;
                    deleteToolStripMenuItem.Visible = false;
                }
            }
            else if ( appsListView.SelectedItems.Count > 1 )
            {
                // For a multiple selection, Copy and Delete are always shown. The per-item checks
                // happen later in CopyConnection and DeleteConnection.
                addToolStripMenuItem.Visible = false;
                pasteToolStripMenuItem.Visible = false;
                editToolStripMenuItem.Visible = false;
                copyToolStripMenuItem.Visible = true;
                customizeToolStripMenuItem.Visible = false;
                deleteToolStripMenuItem.Visible = true;
            }
            else
            {
                // With nothing selected, the menu offers Add, and Paste when the clipboard is not
                // empty.
                addToolStripMenuItem.Visible = true;
                pasteToolStripMenuItem.Visible = ConnectionClipBoard.Instance.Count > 0;
                editToolStripMenuItem.Visible = false;
                copyToolStripMenuItem.Visible = false;
                customizeToolStripMenuItem.Visible = false;
                deleteToolStripMenuItem.Visible = false;
            }
        }

        /// <summary>
        /// Occurs when the mouse button is released over the list view
        /// </summary>
        private void appListView_MouseUp( object sender, MouseEventArgs e )
        {
            ListViewItem item;
            // currentConn is updated from the item under the pointer on any button release, so the
            // Edit menu item targets the item last clicked.
            if ( ( item = appsListView.GetItemAt( e.X, e.Y ) ) != null )
            {
                currentConn = item.Tag as ClientConnection;
            }

            if ( e.Button == MouseButtons.Right )
            {
                if ( appsListView.SelectedItems.Count == 1 && currentConn != null )
                {
                    var plugin = loader[ currentConn.PluginName ];
                    addToolStripMenuItem.Visible = false;
                    pasteToolStripMenuItem.Visible = false;
                    // Unlike the Opening handler, this check counts only group ownership, not the
                    // XML config object.
                    if ( currentConn.UserId == grpId )
                    {
                        editToolStripMenuItem.Visible = true;
                        customizeToolStripMenuItem.Visible = false;
                        copyToolStripMenuItem.Visible = plugin.CanDo( grpId, MgrConsolePluginOperation.COPY );
                        deleteToolStripMenuItem.Visible = plugin.CanDo( grpId, MgrConsolePluginOperation.DELETE );
                    }
                    else
                    {
                        editToolStripMenuItem.Visible = false;
                        customizeToolStripMenuItem.Visible = true;
                        copyToolStripMenuItem.Visible = false;
                        deleteToolStripMenuItem.Visible = false;
                    }
                }
                else if ( appsListView.SelectedItems.Count > 1 )
                {
                    addToolStripMenuItem.Visible = false;
                    pasteToolStripMenuItem.Visible = false;
                    editToolStripMenuItem.Visible = false;
                    copyToolStripMenuItem.Visible = true;
                    customizeToolStripMenuItem.Visible = false;
                    deleteToolStripMenuItem.Visible = true;
                }
                else
                {
                    addToolStripMenuItem.Visible = true;
                    pasteToolStripMenuItem.Visible = ConnectionClipBoard.Instance.Count > 0;
                    editToolStripMenuItem.Visible = false;
                    copyToolStripMenuItem.Visible = false;
                    customizeToolStripMenuItem.Visible = false;
                    deleteToolStripMenuItem.Visible = false;
                }
                // Shows the menu at the click point inside the list. Show raises Opening, and that
                // handler sets the items' visibility once more.
                connContextMenuStrip.Show( appsListView, e.Location );
            }
        }

        /// <summary>
        /// Occurs whenever the left mouse button is double clicked
        /// </summary>
        private void appListView_MouseDoubleClick( object sender, MouseEventArgs e )
        {
            // A left double-click on an item opens its editor through EditConn, which ignores
            // inherited connections.
            if ( e.Button == MouseButtons.Left )
            {
                ListViewItem item = appsListView.GetItemAt( e.X, e.Y );
                if ( item != null )
                {
                    ClientConnection conn;
                    if ( ( conn = item.Tag as ClientConnection ) != null )
                    {
                        EditConn( conn );
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when the list view has a key event
        /// </summary>
        private void appListView_KeyUp( object sender, KeyEventArgs e )
        {
            // The Delete key goes through the same confirmation and ownership checks as the
            // toolbar button.
            if ( e.KeyCode == Keys.Delete )
            {
                DeleteConnection();
            }
        }

        private void editToolStripMenuItem_Click( object sender, EventArgs e )
        {
            // currentConn was set by the mouse or Opening handler before the menu appeared.
            EditConn( currentConn );
        }

        private void addToolStripMenuItem_Click( object sender, EventArgs e )
        {
            AddConnection();
        }

        private void pasteToolStripMenuItem_Click( object sender, EventArgs e )
        {
            PasteConnection();
        }

        private void copyToolStripMenuItem_Click( object sender, EventArgs e )
        {
            CopyConnection();
        }

        /// <summary>
        /// Copies each selected connection into the current group so the group gets its own
        /// version. It calls the plugin without asking CanDo; a plugin exception is reported and
        /// the next item is tried.
        /// </summary>
        private void customizeToolStripMenuItem_Click( object sender, EventArgs e )
        {
            if ( appsListView.SelectedItems.Count < 1 )
            {
                return;
            }
            foreach ( ListViewItem itm in appsListView.SelectedItems )
            {
                ClientConnection conn;
                if ( ( conn = itm.Tag as ClientConnection ) != null )
                {
                    IMgrConsolePlugin plugin = loader[ conn.PluginName ];
                    if ( plugin != null )
                    {
                        try
                        {
                            // The copy goes into the current group, so the customized connection
                            // becomes one of the group's own.
                            plugin.Copy( conn.UserId, conn.Name, grpId );
                        }
                        catch ( Exception ex )
                        {
                            MessageDialog.ShowPluginError( plugin.GetPluginName(), ex.Message );
                        }
                    }
                }
            }
            // The list is rebuilt so that each new own copy appears with its plugin's own icon
            // rather than the "_alt" one. Unlike the other actions, the toolbar is not recomputed.
            PopulateListView();
        }

        private void deleteToolStripMenuItem_Click( object sender, EventArgs e )
        {
            DeleteConnection();
        }

        private void backToolStripButton_Click( object sender, EventArgs e )
        {
            // Returns to the group that was current before the last Up. The Back button is enabled
            // only while history has entries.
            grpId = history.Pop();
            RefreshConnectionList();
        }

        private void grpUpToolStripButton_Click( object sender, EventArgs e )
        {
            int id;
            // Moves only when the parent id is above 0. The current group is pushed first so that
            // Back can return to it.
            if ( ( id = rem.ConfigGroup_GetParent( grpId ) ) > 0 )
            {
                history.Push( grpId );
                grpId = id;
                RefreshConnectionList();
            }
        }

        private void addToolStripButton_Click( object sender, EventArgs e )
        {
            AddConnection();
        }

        private void deleteToolStripButton_Click( object sender, EventArgs e )
        {
            DeleteConnection();
        }

        private void copyToolStripButton_Click( object sender, EventArgs e )
        {
            CopyConnection();
        }

        private void pasteToolStripButton_Click( object sender, EventArgs e )
        {
            PasteConnection();
        }
        #endregion

        /// <summary>
        /// Performs a configuration job - launches a ThinClient Retrieve/Send-Config operation
        /// </summary>
        /// <param name="tc">The ThinClient object</param>
        /// <param name="opType">The operation type</param>
        /// <param name="bWait">If the operation should wait for the ThinClient operation to finish</param>
        private void DoConfigJob( ThinClient tc, ThinClientOperationType opType, bool bWait )
        {
            // With no thin client there is nothing to start.
            if ( tc == null )
            {
                return;
            }

            if ( bWait == true )
            {
                // Waiting mode blocks until no earlier waiting job is running, then resets the
                // event so the next call waits for this one. The event starts signalled, so the
                // first job goes through at once.
                cfgDone.WaitOne();
                cfgDone.Reset();

                Cursor.Current = Cursors.WaitCursor;                    
                if ( opType == ThinClientOperationType.PULL_CFG )
                {
                    opText = "Retrieving configuration for \"" + tc.Name + "\"";
                }
                else if ( opType == ThinClientOperationType.PUSH_CFG )
                {
                    // Marks a send in progress so that closing the form does not offer to send
                    // again.
                    sending = true;
                    opText = "Sending configuration to \"" + tc.Name + "\"";
                }
                toolStripProgressBar.Visible = true;
                statusToolStripStatusLabel.Text = opText + "...";
                // Starts the job over RPC with no arguments. The returned id is what timer_Tick
                // polls.
                opId = rem.RPC_BeginCall( tc.Id, opType, new string[0] );
                
                appsListView.Enabled = false;
                foreach ( ToolStripItem itm in connToolStrip.Items )
                {
                    // The type must be exactly ToolStripButton, so separators and other items are
                    // left alone. RefreshConnectionList turns the buttons back on when the job
                    // ends.
                    if ( itm.GetType() == typeof( ToolStripButton ) )
                    {
                        itm.Enabled = false;
                    }
                }
                // Polls every 500 ms, the designer's Interval, until the job leaves IN_PROGRESS.
                timer.Enabled = true;
            }
            else
            {
                // Non-waiting mode, used while closing, only starts the job. It shows no progress,
                // and the timer is not started to poll it.
                if ( opType == ThinClientOperationType.PUSH_CFG )
                {
                    sending = true;
                }
                opId = rem.RPC_BeginCall( tc.Id, opType, new string[0] );
            }
        }

        private void retrieveToolStripButton_Click( object sender, EventArgs e )
        {
            if ( tc != null && tc.Alive )
            {
                DoConfigJob( tc, ThinClientOperationType.PULL_CFG, true );                
            }
        }

        private void sendToolStripButton_Click( object sender, EventArgs e )
        {
            // Unknown platforms cannot be sent to. Windows clients are sent to at once, and other
            // platforms only after the user accepts that the client will reboot.
            if ( tc != null && tc.Alive && tc.Platform != ClientPlatform.Unknown )
            {
                if ( tc.Platform == ClientPlatform.Windows )
                {
                    DoConfigJob( tc, ThinClientOperationType.PUSH_CFG, true );
                }
                else
                {
                    if ( DialogResult.OK == MessageBox.Show( this, "Once the configuration has been sent, the client will be reboot.\r\nDo you wish to continue?", "Confirm Sending Configuration",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1 ) )
                    {
                        DoConfigJob( tc, ThinClientOperationType.PUSH_CFG, true );
                    }
                }
            }
        }

        private void browseToolStripButton_Click( object sender, EventArgs e )
        {
            // Opens Explorer on the plugin's config path for this thin client, after the user
            // accepts a warning that editing those files can harm the device.
            if ( tc != null && tc.Platform != ClientPlatform.Windows )
            {
                if ( DialogResult.OK == MmcMessageBox.Show( "WARNING: This functionality is available for debugging purposes. Please be aware that any changes to these configuration files can adversely affect the target device.",
                    "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning ) )
                {
                    System.Diagnostics.Process.Start( "explorer", NxcConsolePlugin.GetConfigPath( tc.Id ) );
                }
            }
        }

        private void CfgForm_FormClosing( object sender, FormClosingEventArgs e )
        {
            // A user close of a non-thin-client group dialog counts as Cancel, so closing from the
            // title bar never returns OK.
            if ( e.CloseReason == CloseReason.UserClosing &&
                grp != null && grp.Type != ConfigGroupType.ThinClient )
            {
                DialogResult = DialogResult.Cancel;
            }

            // Offers one final send when a plugin edit was made, no send is under way, and the
            // client is alive with a known platform.
            if ( tc != null && tc.Alive && cfgEdited == true && sending == false && tc.Platform != ClientPlatform.Unknown )
            {
                if ( DialogResult.Yes == MessageBox.Show( this, "Do you wish to send the configuration to \"" + tc.Name + "\" before exiting?", "Send Configuration?",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1 ) )
                {
                    // The send starts without waiting, so closing carries on while the job runs on
                    // the server.
                    DoConfigJob( tc, ThinClientOperationType.PUSH_CFG, false );
                }
            }
        }

        private void timer_Tick( object sender, EventArgs e )
        {
            ThinClientOperation op = null;
            // Nothing is polled until a job has been started.
            if ( -1 != opId )
            {
                op = rem.RPC_GetOp( opId );
                // A null result or an IN_PROGRESS status leaves the timer running for the next
                // tick.
                if ( op != null && op.Status != ThinClientOperationStatus.IN_PROGRESS )
                {
                    timer.Enabled = false;
                    toolStripProgressBar.Visible = false;
                    Cursor.Current = Cursors.Default;
                    // Only SUCCEEDED and FAILED change the status text. Any other finished status
                    // leaves the "..." text as it was.
                    if ( op.Status == ThinClientOperationStatus.SUCCEEDED )
                    {
                        statusToolStripStatusLabel.Text = opText + " succeeded.";
                    }
                    else if ( op.Status == ThinClientOperationStatus.FAILED )
                    {
                        statusToolStripStatusLabel.Text = opText + " failed.";
                    }

                    appsListView.Enabled = true;
                    // Rebuilds the list and restores the toolbar buttons that DoConfigJob
                    // disabled, with their states recomputed.
                    RefreshConnectionList();
                    if ( op.Type == ThinClientOperationType.PULL_CFG )
                    {
                        // Either job type signals cfgDone, so the next waiting DoConfigJob can
                        // start. A finished send also clears sending.
                        cfgDone.Set();
                    }
                    else if ( op.Type == ThinClientOperationType.PUSH_CFG )
                    {
                        sending = false;
                        cfgDone.Set();
                    }
                    // If closeWhenDone is set, the form closes once the job has ended and the UI
                    // has been restored.
                    if ( closeWhenDone == true )
                    {
                        Close();
                    }
                }
            }
        }
    }
}
