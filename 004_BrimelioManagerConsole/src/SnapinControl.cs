/*
 * Holds the state and child controls of a Windows Forms user control that an MMC snap-in form view
 * hosts (it implements IFormViewControl), with the class split across partial files. Constants
 * name registry values and timing intervals, and the fields keep background refresh tasks,
 * debounce timers, clicked list items, group selections, sort state and designer-created toolbars,
 * menus and list views. Assigning FormView also copies the snap-in's console into the Console
 * property, so the console is reachable once the view is attached. IsAuthorizedControl filters
 * controls by name against an optional allow-list, where a null list means no filtering.
 */
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using System.Security;

using Brimelio;
using Brimelio.Controls;
using Brimelio.Manager;
using Brimelio.Manager.Remoting;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;

using Brimelio.Manager.Console.Remoting;
using Brimelio.Manager.Console.Recovery;
using Newtonsoft.Json.Linq;
using Environment = System.Environment;
using Microsoft.Win32;
using Image = System.Drawing.Image;
using Timer = System.Windows.Forms.Timer;

namespace Brimelio.Manager.Console
{
    public partial class SnapinControl : UserControl, IFormViewControl
    {
        /// <summary>
        /// Registry subkey path; the doubled backslashes are C# escapes, so the stored string uses
        /// single backslashes between key names. Any value stored under it is found only while this
        /// path and the value names below stay the same.
        /// </summary>
        private const string CONSOLE_REG_SUBKEY_PATH = "SOFTWARE\\telveNia\\MgrConsole";
        /// <summary>
        /// Value names for the sort column and sort order of the thin-client list, kept apart from
        /// the recovery list's pair so each list keeps its own sort.
        /// </summary>
        private const string TC_SORT_COLUMN_VALUE = "TCSortColumn";
        private const string TC_SORT_ORDER_VALUE = "TCSortOrder";

        /// <summary>
        /// Value names for the sort column and sort order of the recovery list, matching the pair
        /// above.
        /// </summary>
        private const string RCV_SORT_COLUMN_VALUE = "RCVSortColumn";
        private const string RCV_SORT_ORDER_VALUE = "RCVSortOrder";

        /// <summary>
        /// Value name paired with the subkey above for the last selected thin-client group.
        /// </summary>
        private const string TC_LAST_GROUP_VALUE = "LastGroup";

        /// <summary>
        /// Jobs refresh interval of 2000. When assigned to a Windows Forms Timer.Interval it is
        /// read as milliseconds, which is two seconds.
        /// </summary>
        private const int JOBS_REFRESH_INTERVAL = 2000;

        /// <summary>
        /// Bare executable file name with no directory part; bPxeToolsExist records whether the
        /// tool was found.
        /// </summary>
        private const string PXE_TOOLS_EXE = "PXETools.exe";
        /// <summary>
        /// Relative path one directory deep, meant to be combined with a base directory rather than
        /// used alone.
        /// </summary>
        private const string VNCVIEWER_SUBPATH = "vnc\\vncviewer.exe";

        /// <summary>
        /// Handles to the discovery and manual refresh tasks, so callers can check whether one is
        /// still running before starting another.
        /// </summary>
        private Task DiscoveryTask;
        private Task ManualRefreshTask;
        /// <summary>
        /// Static, so one thread reference is shared by every SnapinControl instance in the
        /// process, not one per control.
        /// </summary>
        private static Thread SelectedRefreshThread;

        /// <summary>
        /// Backing field for FormView; writes go through the property setter so Console stays in
        /// step.
        /// </summary>
        private SnapinFormView formView;

        /// <summary>
        /// Refresh task and its cancellation source, kept as a pair so the running refresh can be
        /// cancelled through the token it was started with.
        /// </summary>
        private Task refreshTask;
        private CancellationTokenSource refreshCancelSource;
        /// <summary>
        /// A second task and cancellation source pair for the refresh pipeline, separate from
        /// refreshTask above.
        /// </summary>
        private CancellationTokenSource _refreshPipelineCts;
        private Task _refreshPipelineTask;
        /// <summary>
        /// Pending-refresh flag kept as an int rather than a bool, because Interlocked.Exchange and
        /// CompareExchange have no bool overloads.
        /// </summary>
        private int _refreshPending;

        /// <summary>
        /// Windows Forms timer used for debouncing; its Tick runs on the UI thread, so the handler
        /// may touch controls directly.
        /// </summary>
        private Timer _tcDebounceTimer;
        /// <summary>
        /// Debounce delay of 600 ms for the thin-client refresh, so a burst of requests inside that
        /// window collapses into one refresh.
        /// </summary>
        private const int TC_REFRESH_DEBOUNCE_MS = 600;

        /// <summary>
        /// A System.Threading.Timer, unlike the Forms timers here; its callback runs on a
        /// thread-pool thread and has to marshal to the UI thread before it touches any control.
        /// </summary>
        private System.Threading.Timer _refreshDebounceTimer;
        /// <summary>
        /// External refresh debounce delay of 10000 ms, ten seconds.
        /// </summary>
        private const int EXTERNAL_REFRESH_DEBOUNCE_MS = 10000;
        /// <summary>
        /// volatile makes each read see the latest write from any thread. It does not make a check
        /// followed by a set atomic.
        /// </summary>
        private volatile bool _refreshDebounceArmed;
        /// <summary>
        /// In-flight flag for thin-client list population, also an int so Interlocked operations
        /// can be used on it.
        /// </summary>
        private int _tcPopulateInFlight;
        /// <summary>
        /// Callback object, kept in a field so its reference lives as long as the control does.
        /// </summary>
        private RemoteConsole consoleCallback;

        private RemotingConnectionDialog connectionDialog;

        private RemotingClient rem;

        /// <summary>
        /// Last clicked thin-client item and last clicked recovery-client item.
        /// </summary>
        private ThinClient olvTcClicked;
        private RecoveryClient olvRcvClicked;

        /// <summary>
        /// Group currently shown and group targeted by an operation, as separate ids.
        /// </summary>
        private int currentGroupId;
        private int targetGroupId;

        /// <summary>
        /// Control currently shown in the thin-client area.
        /// </summary>
        private Control currentTcControl;

        /// <summary>
        /// Previously selected node of the configuration tree, and the node a drag is hovering
        /// over.
        /// </summary>
        private TreeNode prevSelectedCfgNode;
        private TreeNode dragHoverCfgNode;

        /// <summary>
        /// Control currently shown in the configuration area.
        /// </summary>
        private Control currentCtrl;

        /// <summary>
        /// Configuration group currently in view.
        /// </summary>
        private ConfigGroup currentCfgGroup;

        /// <summary>
        /// Id of the configuration group whose contents the list view shows.
        /// </summary>
        private int lvConfigGroupId;

        /// <summary>
        /// Whether the PXE tools executable named above was found.
        /// </summary>
        private bool bPxeToolsExist;

        /// <summary>
        /// Two Windows Forms timers for refreshing the thin-client and recovery views; both tick on
        /// the UI thread.
        /// </summary>
        private Timer tcViewRefreshTimer;
        private Timer rcvViewRefreshTimer;

        /// <summary>
        /// Marks whether the group on the clipboard was cut rather than copied.
        /// </summary>
        private bool clipCutTcGroup;

        /// <summary>
        /// Column and order saved for re-sorting the thin-client list, as a pair; a column without
        /// its order cannot reproduce the sort.
        /// </summary>
        private OLVColumn tcResortColumn;
        private SortOrder tcResortOrder;

        /// <summary>
        /// Column and order saved for re-sorting the recovery list, the same pattern as the
        /// thin-client pair.
        /// </summary>
        private OLVColumn rcvResortColumn;
        private SortOrder rcvResortOrder;

        /// <summary>
        /// Allow-list of control names. While it is null, IsAuthorizedControl lets every name
        /// through.
        /// </summary>
        private List<string> authorizedUiElements = null;

        // Support form window...
        private AddMACForm macSearchForm;

        /// <summary>
        /// Maximum wait of 5000 ms for an external refresh, measured from _refreshFirstSeenTicks.
        /// </summary>
        private const int EXTERNAL_REFRESH_MAXWAIT_MS = 5000;

        /// <summary>
        /// Tick count of the first external refresh request in the current wait. It is a long, and
        /// on a 32-bit process a 64-bit field read from another thread needs Interlocked.Read to
        /// avoid a torn value.
        /// </summary>
        private long _refreshFirstSeenTicks;

        /// <summary>
        /// Designer-created controls from here on: toolbars, context menus, status labels, list
        /// views and their columns, and image lists.
        /// </summary>
        private ToolStripContainer mainToolStripContainer;
        private TabControl mainTabControl;
        private TabPage tcTabPage;
        private SplitContainer tcSplitContainer;
        private TabPage cfgTabPage;
        private TabPage rcvTabPage;
        private ToolStrip mainToolStrip;
        private ToolStripButton discoveryToolStripButton;
        private ToolStripButton imageStoreToolStripButton;
        private ToolStripButton settingsToolStripButton;
        private ToolStripButton helpToolStripButton;
        private ToolStrip rcvToolStrip;
        private ToolStripButton rcvCmpBackupToolStripButton;
        private ToolStripButton rcvCmpRestoreToolStripButton;
        private ToolStripButton rcvBinBackupToolStripButton;
        private ToolStripButton rcvBinRestoreToolStripButton;
        private TzToolBarSeparator rcvToolBarSeparator1;
        private ToolStripButton rcvAddToolStripButton;
        private ToolStripButton rcvDeleteToolStripButton;
        private TzToolBarSeparator rcvToolBarSeparator2;
        private ToolStripButton rcvEnablePXEToolStripButton;
        private ToolStripButton rcvDisablePXEToolStripButton;
        private TzToolBarSeparator rcvToolBarSeparator3;
        private ToolStripButton rcvWOLToolStripButton;
        private ToolStripButton rcvRebootToolStripButton;
        private TzToolBarSeparator rcvToolBarSeparator4;
        private ToolStripButton rcvSelectAllToolStripButton;
        private ToolStripButton rcvInvertSelectionToolStripButton;
        private ToolStrip tcToolStrip;
        private ToolStripButton tcDeleteToolStripButton;
        private ToolStripButton tcRemoveToolStripButton;
        private TzToolBarSeparator tcToolBarSeparator1;
        private ToolStripButton tcEwfEnableToolStripButton;
        private ToolStripButton tcEwfDisableToolStripButton;
        private ToolStripButton tcEwfCommitToolStripButton;
        private TzToolBarSeparator tcToolBarSeparator7;
        private ToolStripButton tcLogOffToolStripButton;
        private ToolStripButton tcShutdownToolStripButton;
        private ToolStripButton tcPowerOnToolStripButton;
        private ToolStripButton tcRebootToolStripButton;
        private TzToolBarSeparator tcToolBarSeparator8;
        private ToolStripButton tcEditTasksToolStripButton;
        private TzToolBarSeparator tcToolBarSeparator9;
        private ToolStripButton tcRecoveryToolStripButton;
        private ToolStripButton tcDeployImageToolStripButton;
        private ToolStripComboBox tcKeywordToolStripComboBox;
        private ToolStripButton tcSearchToolStripButton;
        private TzToolBarSeparator tcToolBarSeparator12;
        private ToolStripButton tcSelectAllToolStripButton;
        private ToolStripButton tcInvertSelectionToolStripButton;
        private ContextMenuStrip rcvContextMenuStrip;
        private ToolStripMenuItem rcvPuttyToolStripMenuItem;
        private ToolStripMenuItem rcvDriveToolStripMenuItem;
        private ToolStripMenuItem rcvLogToolStripMenuItem;
        private ToolStripSeparator rcvToolStripSeparator2;
        private ToolStripMenuItem rcvSetPXEToolStripMenuItem;
        private ToolStripSeparator rcvToolStripSeparator4;
        private ToolStripMenuItem rcvDeleteToolStripMenuItem;
        private ContextMenuStrip tcGroupContextMenuStrip;
        private ToolStripMenuItem tcGroupDeleteToolStripMenuItem;
        private ContextMenuStrip tcContextMenuStrip;
        private ToolStripMenuItem tcPropertiesToolStripMenuItem;
        private ToolStripSeparator tcToolStripSeparator3;
        private ToolStripMenuItem tcTakeOwnershipToolStripMenuItem;
        private ToolStripMenuItem tcAddTaskToolStripMenuItem;
        private ToolStripMenuItem tcEWFToolStripMenuItem;
        private ToolStripMenuItem tcCommitEWFToolStripMenuItem;
        private ToolStripSeparator tcEwfToolStripSeparator1;
        private ToolStripMenuItem tcEnableEWFToolStripMenuItem;
        private ToolStripMenuItem tcDisableEWFToolStripMenuItem;
        private ToolStripMenuItem tcRecoveryToolStripMenuItem;
        private ToolStripMenuItem tcCloneImageToolStripMenuItem;
        private ToolStripMenuItem tcDeployImageToolStripMenuItem;
        private ToolStripMenuItem tcBackupRestoreToolStripMenuItem;
        private ToolStripMenuItem tcSystemToolStripMenuItem;
        private ToolStripMenuItem tcLogOffToolStripMenuItem;
        private ToolStripMenuItem tcShutdownToolStripMenuItem;
        private ToolStripMenuItem tcRebootToolStripMenuItem;
        private ToolStripMenuItem tcConfigToolStripMenuItem;
        private ToolStripMenuItem tcRetrieveCfgToolStripMenuItem;
        private ToolStripMenuItem tcSendCfgToolStripMenuItem;
        private ToolStripMenuItem tcRemoveCfgOverridesToolStripMenuItem;
        private ToolStripMenuItem tcDownloadLogsToolStripMenuItem;
        private ToolStripMenuItem tcVNCToolStripMenuItem;
        private ToolStripMenuItem tcSSHToolStripMenuItem;
        private ToolStripSeparator tcOnToolStripSeparator;
        private ToolStripMenuItem tcRemoveToolStripMenuItem;
        private ToolStripMenuItem tcDeleteToolStripMenuItem;
        private ContextMenuStrip tcMoveContextMenuStrip;
        private ToolStripMenuItem tcCopyToolStripMenuItem;
        private ToolStripMenuItem tcMoveToolStripMenuItem;
        private ToolStripMenuItem tcFirmwareUpdateToolStripMenuItem;
        private TzToolBarSeparator tcToolBarSeparator2;
        private ToolStripButton tcFirmwareUpdateToolStripButton;
        private TzToolBarSeparator tcToolBarSeparator4;
        private ToolStripButton tcRetrieveCfgToolStripButton;
        private ToolStripButton tcSendCfgToolStripButton;
        private StatusStrip mainStatusStrip;
        private ToolStripMenuItem tcEditCfgToolStripMenuItem;
        private ToolStrip cfgToolStrip;
        private ToolStripSplitButton cfgViewTypeToolStripSplitButton;
        private ToolStripMenuItem cfgIconViewToolStripMenuItem;
        private ToolStripMenuItem cfgDetailViewToolStripMenuItem;
        private ToolStripMenuItem tcPowerOnToolStripMenuItem;
        private ToolStripButton refreshToolStripButton;
        private ToolTip toolTip;
        private ToolStripButton rcvShutdownToolStripButton;
        private ToolStripMenuItem rcvCmpBackupToolStripMenuItem;
        private ToolStripMenuItem rcvCmpRestoreToolStripMenuItem;
        private ToolStripSeparator rcvToolStripSeparator1;
        private ToolStripMenuItem rcvBinBackupToolStripMenuItem;
        private ToolStripMenuItem rcvBinRestoreToolStripMenuItem;
        private ToolStripSeparator rcvToolStripSeparator3;
        private ToolStripMenuItem rcvWOLToolStripMenuItem;
        private ToolStripMenuItem rcvRebootToolStripMenuItem;
        private ToolStripMenuItem rcvShutdownToolStripMenuItem;
        private ContextMenuStrip rcvEmptyContextMenuStrip;
        private ToolStripMenuItem rcvAddToolStripMenuItem;
        private ToolStripSeparator tcOffToolStripSeparator;
        private ToolStripButton tcAddTaskToolStripButton;
        private ToolStripButton tcSearchClearToolStripButton;
        private ToolStripSeparator tcCfgToolStripSeparator1;
        private ToolStripMenuItem tcCloneCfgToolStripMenuItem;
        private ToolStripMenuItem tcGenCfgTemplateToolStripMenuItem;
        private ToolStripMenuItem tcApplyCfgTemplateToolStripMenuItem;
        private ToolStripStatusLabel springToolStripStatusLabel;
        private ToolStripMenuItem rcvPxeToolsToolStripMenuItem;
        private ToolStripButton aboutToolStripButton;
        private ToolStripSeparator tcFactoryConfigToolStripSeparator;
        private ToolStripMenuItem tcFactoryCfgToolStripMenuItem;
        private ToolStripMenuItem tcXtaUpdateToolStripMenuItem;
        private ToolStripMenuItem tcXtaPackagesToolStripMenuItem;
        private ToolStripMenuItem tcXtaInstallLatestToolStripMenuItem;
        private ToolStripButton tcXtaPackagesToolStripButton;
        private ToolStripButton tcXtaInstallLatestToolStripButton;
        private TzToolBarSeparator tcToolBarSeparator3;
        private ToolStripMenuItem tcXtaInstallSpecificToolStripMenuItem;
        private ToolStripMenuItem tcRenameToolStripMenuItem;
        private ToolStripMenuItem tcWinAdminToolStripMenuItem;
        private ToolStripMenuItem tcWinSetAdminPassToolStripMenuItem;
        private ToolStripMenuItem tcWinVncPromptToolStripMenuItem;
        private ToolStripSeparator tcWinAdminToolStripSeparator2;
        private ToolStripMenuItem tcWinSysDriveToolStripMenuItem;
        private ToolStripMenuItem tcWinAutologonToolStripMenuItem;
        private ToolStripSeparator tcToolStripSeparator2;
        private ToolStripMenuItem tcRefreshToolStripMenuItem;
        private TzToolBarSeparator mainToolBarSeparator1;
        private TzToolBarSeparator mainToolBarSeparator2;
        private ToolStripButton jobListToolStripButton;
        private TzToolBarSeparator mainToolBarSeparator3;
        private ToolStripSeparator tcGroupToolStripSeparator1;
        private ToolStripSeparator tcToolStripSeparator1;
        private ToolStripMenuItem tcReportingToolStripMenuItem;
        private ToolStripButton tcReportingToolStripButton;
        private TzToolBarSeparator tcToolBarSeparator10;
        private SplitContainer tcListViewSplitContainer;
        private GlacialList jobsListView;
        /// <summary>
        /// readonly fixes the reference only, so items can still be added and removed. ArrayList is
        /// untyped, so items need a cast when read, and it has no locking of its own.
        /// </summary>
        private readonly System.Collections.ArrayList ActiveJobs = new System.Collections.ArrayList();
        private ToolStripContainer tcListViewToolStripContainer;
        private ToolStrip jobsToolStrip;
        private ToolStripLabel jobsToolStripLabel;
        private ToolStripButton jobsExpandToolStripButton;
        private ContextMenuStrip jobsContextMenuStrip;
        private ToolStripMenuItem jobsClearToolStripMenuItem;
        private ToolStripLabel jobsShownToolStripLabel;
        private ToolStripComboBox jobsToolStripComboBox;
        private ToolStripSeparator tcRecoveryAdvancedToolStripSeparator;
        private ToolStripMenuItem tcRecoveryAdvancedToolStripMenuItem;
        private ToolStripMenuItem tcEnablePxeRelayToolStripMenuItem;
        private ToolStripMenuItem tcManageCfgTemplatesToolStripMenuItem;
        private TzToolBarSeparator tcToolBarSeparator5;
        private ToolStripButton tcManageCfgTemplatesToolStripButton;
        private ToolStripSeparator jobsToolStripSeparator1;
        private ToolStripMenuItem jobsRefreshToolStripMenuItem;
        private ToolStripProgressBar jobsToolStripProgressBar;
        private ToolStripSeparator tcWinAdminToolStripSeparator1;
        private ToolStripMenuItem tcWinRdpConnectToolStripMenuItem;
        private ToolStripMenuItem rcvPropertiesToolStripMenuItem;
        private ToolStripMenuItem tcEditTaskToolStripMenuItem;
        private ToolStripMenuItem tcWinProcessesToolStripMenuItem;
        /// <summary>
        /// Recovery-client list view and its columns; FastObjectListView is the virtual-list
        /// variant of ObjectListView.
        /// </summary>
        private FastObjectListView rcvObjectListView;
        private OLVColumn rcvIconOlvColumn;
        private OLVColumn rcvMacOlvColumn;
        private OLVColumn rcvPxeOlvColumn;
        private OLVColumn rcvIpOlvColumn;
        private OLVColumn rcvMediaOlvColumn;
        private OLVColumn rcvHddCapOlvColumn;
        private OLVColumn rcvTaskOlvColumn;
        private OLVColumn rcvStatusOlvColumn;
        /// <summary>
        /// Thin-client list view and its columns, the same list view type as the recovery list.
        /// </summary>
        private FastObjectListView tcObjectListView;
        private OLVColumn tcIconOlvColumn;
        private OLVColumn tcUserBusyOlvColumn;
        private OLVColumn tcNameOlvColumn;
        private OLVColumn tcGroupOlvColumn;
        private OLVColumn tcIpOlvColumn;
        private OLVColumn tcLastIpOlvColumn;
        private OLVColumn tcPrivateIpOlvColumn;
        private OLVColumn tcMacOlvColumn;
        private OLVColumn tcLastUserOlvColumn;
        private OLVColumn tcPlatformOlvColumn;
        private OLVColumn tcModelOlvColumn;
        private OLVColumn tcVersionOlvColumn;
        private OLVColumn tcFwAddonsOlvColumn;
        private OLVColumn tcWinImageOlvColumn;
        private OLVColumn tcTemplateOlvColumn;
        private OLVColumn tcLastAppliedTemplateOlvColumn;
        private OLVColumn tcTemplateDateOlvColumn;
        private OLVColumn tcCommentOlvColumn;
        private OLVColumn tcHddCapOlvColumn;
        private OLVColumn tcHddFreeOlvColumn;
        private OLVColumn tcEwfOlvColumn;
        private OLVColumn tcRamOlvColumn;
        private OLVColumn tcLastRespondedOlvColumn;
        private OLVColumn tcBiosVersionOlvColumn;
        private ToolStripMenuItem cfgTileViewToolStripMenuItem;
        private ImageList tcImageList;
        private ImageList rcvImageList;
        private ImageList tcGroupImageList;
        private TzTreeView tcTreeView;
        private SplitContainer cfgSplitContainer;
        private TreeView cfgTreeView;
        private ImageList cfgSmallImageList;
        private ImageList cfgLargeImageList;
        /// <summary>
        /// Plain ObjectListView for configuration groups, with name and type columns.
        /// </summary>
        private ObjectListView cfgObjectListView;
        private OLVColumn cfgGroupNameOlvColumn;
        private OLVColumn cfgGroupTypeOlvColumn;
        private ContextMenuStrip cfgContextMenuStrip;
        private ToolStripMenuItem cfgEditGroupToolStripMenuItem;
        private ToolStripMenuItem cfgEditUserToolStripMenuItem;
        private ToolStripMenuItem cfgEditLocalUserToolStripMenuItem;
        private ToolStripMenuItem cfgEditConfigToolStripMenuItem;
        private ToolStripMenuItem cfgAddGroupToolStripMenuItem;
        private ToolStripMenuItem cfgAddLocalUserToolStripMenuItem;
        private ToolStripMenuItem cfgAddUserToolStripMenuItem;
        private ToolStripMenuItem cfgImportADUsersToolStripMenuItem;
        private ToolStripMenuItem cfgDeleteToolStripMenuItem;
        private ContextMenuStrip cfgMultipleContextMenuStrip;
        private ToolStripMenuItem cfgMultipleDeleteToolStripMenuItem;
        private ToolStripSeparator tcGroupToolStripSeparator2;
        private ToolStripMenuItem tcGroupCutToolStripMenuItem;
        private ToolStripMenuItem tcGroupCopyToolStripMenuItem;
        private ToolStripSeparator tcGroupToolStripSeparator3;
        private ToolStripMenuItem tcGroupRenameToolStripMenuItem;
        private ToolStripSeparator tcGroupToolStripSeparator5;
        private ToolStripMenuItem tcGroupNewSubMenuToolStripMenuItem;
        private ToolStripMenuItem tcGroupPropertiesToolStripMenuItem;
        private ToolStripMenuItem tcGroupNewGroupToolStripMenuItem;
        private ToolStripSeparator tcGroupNewItemToolStripSeparator1;
        private ToolStripMenuItem tcGroupNewTaskToolStripMenuItem;
        private ToolStripMenuItem tcGroupReportingToolStripMenuItem;
        private ToolStripMenuItem tcGroupEditConfigToolStripMenuItem;
        private ToolStripMenuItem tcGroupPasteToolStripMenuItem;
        private ToolStripSeparator tcDeleteConfigToolStripSeparator;
        private ToolStripMenuItem tcDeleteCfgToolStripMenuItem;
        private ToolStripMenuItem tcWinUpdateToolStripMenuItem;
        private ToolStripMenuItem tcWinUpdateManageToolStripMenuItem;
        private ToolStripMenuItem tcWinUpdateExecuteToolStripMenuItem;
        private ToolStripMenuItem tcAutoNamingToolStripMenuItem;
        private ToolStripMenuItem tcManageAutoNamingToolStripMenuItem;
        private ToolStripMenuItem tcEditAutoNamingEntryToolStripMenuItem;
        private TzToolBarSeparator tcToolBarSeparator6;
        private ToolStripButton tcManageAutoNamingToolStripButton;
        private ToolStripStatusLabel discoveringToolStripStatusLabel;
        private ToolStripStatusLabel refreshingToolStripStatusLabel;
        private ToolStripStatusLabel autoRefreshingToolStripStatusLabel;
        private ToolStripMenuItem rcvRefreshToolStripMenuItem;
        private ToolStripSeparator rcvToolStripSeparator6;
        private ToolStripSeparator tcGroupToolStripSeparator4;
        private ToolStripMenuItem tcGroupRefreshToolStripMenuItem;
        private ToolStripMenuItem tcGroupRepopulateToolStripMenuItem;
        private ToolStripStatusLabel clientCountToolStripStatusLabel;
        private ToolStripMenuItem rcvDriveBrowseToolStripMenuItem;
        private ToolStripMenuItem rcvDriveInfoToolStripMenuItem;
        private ToolStripSeparator tcDriveToolStripSeparator1;
        private ToolStripMenuItem rcvCancelTaskToolStripMenuItem;
        private MultiImageRenderer tcStatusRenderer;
        private ToolStripMenuItem tcGroupForceAutoConfigToolStripMenuItem;
        private ToolStripMenuItem tcDisableRecoveryToolStripMenuItem;
        private ToolStripMenuItem rcvWebToolStripMenuItem;
        private ToolStripStatusLabel messageToolStripStatusLabel;
        private ToolStripSeparator rcvToolStripSeparator5;
        private TzToolBarSeparator tcToolBarSeparator11;
        private TzToolBarSeparator jobsToolBarSeparator1;
        private ToolStripButton tcWinUpdateExecuteToolStripButton;
        private ToolStripButton tcWinUpdateManageToolStripButton;
        private ToolStripButton reregisterToolStripButton;
        private ToolStripMenuItem tcGroupReregisterToolStripMenuItem;
        private ToolStripMenuItem tcReregisterToolStripMenuItem;
        private ImageList userImageList;
        private ToolStripMenuItem jobsCancelToolStripMenuItem;
        private ToolStripSeparator jobsCancelToolStripSeparator;
        private ToolStripMenuItem rcvWinImageToolStripMenuItem;
        private ToolStripMenuItem rcvCloneWinImageToolStripMenuItem;
        private ToolStripMenuItem rcvDeployWinImageToolStripMenuItem;
        private ToolStripMenuItem tcBiosUpdateToolStripMenuItem;
        private ToolStripMenuItem tcBiosManagePackagesToolStripMenuItem;
        private ToolStripMenuItem tcBiosFlashToolStripMenuItem;
        private ToolStripMenuItem tcWebCgiToolStripMenuItem;
        private ToolStripMenuItem rcvDeployFirmwareToolStripMenuItem;
        private ToolStripButton rcvImportToolStripButton;

        /// <summary>
        /// MMC console handle. It is public and settable, and the FormView setter also assigns it.
        /// </summary>
        public Microsoft.ManagementConsole.Advanced.Console Console { get; set; }

        /// <summary>
        /// Form view this control belongs to. Setting it also pulls the console from the view's
        /// snap-in.
        /// </summary>
        public SnapinFormView FormView
        {
            get
            {
                return formView;
            }
            set
            {
                // The field is assigned first, so the getter returns the new value even when it is
                // null.
                formView = value;
                // Guards against dereferencing a null view. Setting null clears formView but
                // leaves Console holding its previous value.
                if (formView != null)
                {
                    this.Console = formView.SnapIn.Console;
                }
            }
        }

        /// <summary>
        /// Returns whether a control name passes the allow-list. With a null list every name
        /// passes, including an empty one. Otherwise the name must be non-empty and present in the
        /// list; for example, with the list ["a"], "a" gives true, while "b" and "" give false.
        /// </summary>
        private bool IsAuthorizedControl(string controlName)
        {
            if (authorizedUiElements == null)
            {
                return true;
            }
            else
            {
                // A non-null but empty list blocks every name, which is not the same as a null
                // list. List.Contains compares strings by ordinal equality, so case must match
                // exactly.
                return !controlName.IsEmpty() && authorizedUiElements.Contains(controlName);
            }
        }
    }
}
