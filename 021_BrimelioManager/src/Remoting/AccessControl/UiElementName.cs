/*
 * Gives each gated toolbar button, menu item, tab page or client action a fixed number, and
 * through PrivilegeAttribute attaches the Privilege values tied to it. No member has an
 * initializer, so each value is its position in the list counting from zero. The trailing "= N"
 * notes only restate that order by hand. The attribute lists can be read back by reflection on
 * each member's field. Many controls appear twice, as a toolbar button and as a menu item, with
 * matching lists. Removing or reordering members shifts later numbers in the same way that
 * inserting one does.
 */
using System;

namespace Brimelio.Manager.Remoting.AccessControl
{
	/// <summary>
	/// Enum members without initializers take int values in declaration order, so inserting one
	/// moves every member after it. Example: a member inserted after refreshToolStripButton would
	/// become 2, reregisterToolStripButton would move to 3 and FlashClientBios to 170, and a stored
	/// or received 2 would then name the new member rather than reregisterToolStripButton. Renaming
	/// a member keeps its number but changes the text that ToString and Enum.Parse use.
	/// </summary>
	[Serializable]
	public enum UiElementName
	{
		// do not insert any other enum types! always add to end or you will break verion compatibility.

		[PrivilegeAttribute(Privilege.GeneralAuthorization)]
		discoveryToolStripButton,																 // = 0
		/// <summary>
		/// GeneralAuthorization is the only privilege on six members: discoveryToolStripButton,
		/// this one, imageStoreToolStripButton, settingsToolStripButton, tcRefreshToolStripMenuItem
		/// (= 81) and jobListToolStripButton (= 86).
		/// </summary>
		[PrivilegeAttribute(Privilege.GeneralAuthorization)]
		refreshToolStripButton,																	 // = 1
		/// <summary>
		/// This three-privilege list recurs unchanged on tcReregisterToolStripMenuItem (= 82) and
		/// tcGroupReregisterToolStripMenuItem (= 102). Editing it here leaves those two as they
		/// are, so the three lists would then differ.
		/// </summary>
		[PrivilegeAttribute(Privilege.RenameClient, Privilege.SendClientConfiguration, Privilege.UpdateClientFirmware)]
		reregisterToolStripButton,															 // = 2
		[PrivilegeAttribute(Privilege.GeneralAuthorization)]
		imageStoreToolStripButton,															 // = 3
		[PrivilegeAttribute(Privilege.GeneralAuthorization)]
		settingsToolStripButton,																 // = 4
		/// <summary>
		/// One of two TabPage members; cfgTabPage (= 105) is the other, and each carries a single
		/// privilege.
		/// </summary>
		[PrivilegeAttribute(Privilege.ManageDiscoverySettings)]
		discoveryTabPage,																				 // = 5
		/// <summary>
		/// Values 6 to 11 give the same three actions once as toolbar buttons and once as menu
		/// items. The enable and disable entries carry EnableDisableWriteFilter and both commit
		/// entries carry CommitWriteFilter, though the buttons and the menu items run in different
		/// orders.
		/// </summary>
		[PrivilegeAttribute(Privilege.EnableDisableWriteFilter)]
		tcEwfEnableToolStripButton,															 // = 6
		[PrivilegeAttribute(Privilege.EnableDisableWriteFilter)]
		tcEwfDisableToolStripButton,														 // = 7
		[PrivilegeAttribute(Privilege.CommitWriteFilter)]
		tcEwfCommitToolStripButton,															 // = 8
		[PrivilegeAttribute(Privilege.CommitWriteFilter)]
		tcCommitEWFToolStripMenuItem,														 // = 9
		[PrivilegeAttribute(Privilege.EnableDisableWriteFilter)]
		tcEnableEWFToolStripMenuItem,														 // = 10
		[PrivilegeAttribute(Privilege.EnableDisableWriteFilter)]
		tcDisableEWFToolStripMenuItem,													 // = 11
		/// <summary>
		/// The recovery button lists SetClientForRecoveryMode alongside BackupRestoreSystemImage,
		/// and the deploy button lists DeploySystemImage alongside it, whereas
		/// tcDeployImageToolStripMenuItem (= 15) lists DeploySystemImage alone.
		/// </summary>
		[PrivilegeAttribute(Privilege.SetClientForRecoveryMode, Privilege.BackupRestoreSystemImage)]
		tcRecoveryToolStripButton,															 // = 12
		[PrivilegeAttribute(Privilege.DeploySystemImage, Privilege.BackupRestoreSystemImage)]
		tcDeployImageToolStripButton,														 // = 13
		[PrivilegeAttribute(Privilege.CloneSystemImage)]
		tcCloneImageToolStripMenuItem,													 // = 14
		[PrivilegeAttribute(Privilege.DeploySystemImage)]
		tcDeployImageToolStripMenuItem,													 // = 15
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage)]
		tcBackupRestoreToolStripMenuItem,												 // = 16
		[PrivilegeAttribute(Privilege.SetClientForRecoveryMode)]
		tcDisableRecoveryToolStripMenuItem,										 // = 17
		[PrivilegeAttribute(Privilege.EnablePxeRelay)]
		tcEnablePxeRelayToolStripMenuItem,									   // = 18
		/// <summary>
		/// Buttons 19 to 22 and menu items 23 to 26 run in the same power-on, log-off, reboot,
		/// shutdown order with the same privileges. Reboot and shutdown share ShutdownClient, so
		/// the privilege alone cannot tell them apart.
		/// </summary>
		[PrivilegeAttribute(Privilege.PowerOnClient)]
		tcPowerOnToolStripButton,															 // = 19
		[PrivilegeAttribute(Privilege.LogOffUser)]
		tcLogOffToolStripButton,															 // = 20
		[PrivilegeAttribute(Privilege.ShutdownClient)]
		tcRebootToolStripButton,															 // = 21
		[PrivilegeAttribute(Privilege.ShutdownClient)]
		tcShutdownToolStripButton,														 // = 22
		[PrivilegeAttribute(Privilege.PowerOnClient)]
		tcPowerOnToolStripMenuItem,														 // = 23
		[PrivilegeAttribute(Privilege.LogOffUser)]
		tcLogOffToolStripMenuItem,														 // = 24
		[PrivilegeAttribute(Privilege.ShutdownClient)]
		tcRebootToolStripMenuItem,														 // = 25
		[PrivilegeAttribute(Privilege.ShutdownClient)]
		tcShutdownToolStripMenuItem,													 // = 26
		/// <summary>
		/// Update packages split into two privileges: ManageUpdatePackages on the manage button and
		/// menu item (27, 32), and ExecuteUpdatePackage on the execute pair (28, 33), which
		/// ExecuteUpdate (= 165) also carries.
		/// </summary>
		[PrivilegeAttribute(Privilege.ManageUpdatePackages)]
		tcWinUpdateManageToolStripButton,												 // = 27
		[PrivilegeAttribute(Privilege.ExecuteUpdatePackage)]
		tcWinUpdateExecuteToolStripButton,											 // = 28
		[PrivilegeAttribute(Privilege.TakeOwnershipOfClient)]
		tcTakeOwnershipToolStripMenuItem,												 // = 29
		[PrivilegeAttribute(Privilege.SetLocalAdminPassword)]
		tcWinSetAdminPassToolStripMenuItem,											 // = 30
		[PrivilegeAttribute(Privilege.ConfigureAutoLogon)]
		tcWinAutologonToolStripMenuItem,												 // = 31
		[PrivilegeAttribute(Privilege.ManageUpdatePackages)]
		tcWinUpdateManageToolStripMenuItem,											 // = 32
		[PrivilegeAttribute(Privilege.ExecuteUpdatePackage)]
		tcWinUpdateExecuteToolStripMenuItem,											 // = 33
		[PrivilegeAttribute(Privilege.EnableVncPrompting)]
		tcWinVncPromptToolStripMenuItem,												 // = 34
		[PrivilegeAttribute(Privilege.RdpConnect)]
		tcWinRdpConnectToolStripMenuItem,												 // = 35
		[PrivilegeAttribute(Privilege.ViewProcesses)]
		tcWinProcessesToolStripMenuItem,												 // = 36
		[PrivilegeAttribute(Privilege.KillProcesses)]
		killProcessToolStripMenuItem,														 // = 37
		[PrivilegeAttribute(Privilege.ConnectToSystemDrive)]
		tcWinSysDriveToolStripMenuItem,											       // = 38
		[PrivilegeAttribute(Privilege.RetrieveClientConfiguration)]
		tcRetrieveCfgToolStripButton,												   	 // = 39
		[PrivilegeAttribute(Privilege.SendClientConfiguration)]
		tcSendCfgToolStripButton,														     // = 40
		/// <summary>
		/// ManageTemplateConfigurations appears only on this button and on
		/// tcManageCfgTemplatesToolStripMenuItem (= 50).
		/// </summary>
		[PrivilegeAttribute(Privilege.ManageTemplateConfigurations)]
		tcManageCfgTemplatesToolStripButton,								     // = 41
		[PrivilegeAttribute(Privilege.EditClientConfiguration)]
		tcEditCfgToolStripMenuItem,														   // = 42
		[PrivilegeAttribute(Privilege.RetrieveClientConfiguration)]
		tcRetrieveCfgToolStripMenuItem,												   // = 43
		[PrivilegeAttribute(Privilege.SendClientConfiguration)]
		tcSendCfgToolStripMenuItem,														   // = 44
		[PrivilegeAttribute(Privilege.CloneClientConfiguration)]
		tcCloneCfgToolStripMenuItem,													   // = 45
		[PrivilegeAttribute(Privilege.GenerateTemplateConfiguration)]
		tcGenCfgTemplateToolStripMenuItem,									     // = 46
		[PrivilegeAttribute(Privilege.ApplyTemplateConfiguration)]
		tcApplyCfgTemplateToolStripMenuItem,							       // = 47
		/// <summary>
		/// ApplyTemplateConfiguration is carried by five members: the apply menu item and button
		/// (47, 48), tcRemoveCfgOverridesToolStripMenuItem (49),
		/// tcGroupForceAutoConfigToolStripMenuItem (91) and ApplyTemplateConfig (166).
		/// </summary>
		[PrivilegeAttribute(Privilege.ApplyTemplateConfiguration)]
		tcApplyCfgTemplateToolStripButton,							         // = 48
		[PrivilegeAttribute(Privilege.ApplyTemplateConfiguration)]
		tcRemoveCfgOverridesToolStripMenuItem,							     // = 49
		[PrivilegeAttribute(Privilege.ManageTemplateConfigurations)]
		tcManageCfgTemplatesToolStripMenuItem,						       // = 50
		[PrivilegeAttribute(Privilege.ResetToFactory)]
		tcFactoryCfgToolStripMenuItem,														 // = 51
		[PrivilegeAttribute(Privilege.DeleteClientConfiguration)]
		tcDeleteCfgToolStripMenuItem,													   // = 52
		/// <summary>
		/// RenameClient alone is carried by the auto-naming entries 53 to 55 and by
		/// tcRenameToolStripMenuItem (= 80). It also appears in the three-privilege reregister
		/// lists.
		/// </summary>
		[PrivilegeAttribute(Privilege.RenameClient)]
		tcManageAutoNamingToolStripButton,										   // = 53
		[PrivilegeAttribute(Privilege.RenameClient)]
		tcManageAutoNamingToolStripMenuItem,									   // = 54
		[PrivilegeAttribute(Privilege.RenameClient)]
		tcEditAutoNamingEntryToolStripMenuItem,									   // = 55
		/// <summary>
		/// Agent software uses two privileges. ManageAgentSofwarePackages covers the packages
		/// button and menu item (56, 58), and UpdateAgentSoftware covers the install entries (57,
		/// 59, 60) and UpdateXtcAgent (= 162).
		/// </summary>
		[PrivilegeAttribute(Privilege.ManageAgentSofwarePackages)]
		tcXtaPackagesToolStripButton,												   // = 56
		[PrivilegeAttribute(Privilege.UpdateAgentSoftware)]
		tcXtaInstallLatestToolStripButton,										   // = 57
		[PrivilegeAttribute(Privilege.ManageAgentSofwarePackages)]
		tcXtaPackagesToolStripMenuItem,											   // = 58
		[PrivilegeAttribute(Privilege.UpdateAgentSoftware)]
		tcXtaInstallSpecificToolStripMenuItem,							     // = 59
		[PrivilegeAttribute(Privilege.UpdateAgentSoftware)]
		tcXtaInstallLatestToolStripMenuItem,								     // = 60
		[PrivilegeAttribute(Privilege.UpdateClientFirmware)]
		tcFirmwareUpdateToolStripButton,												 // = 61
		/// <summary>
		/// installFirmwareButton, removeFirmwareButton and applyFirmwareButton are named without
		/// the tc prefix and the ToolStrip suffix. Install and remove carry ManageFirmwarePackages,
		/// while apply carries UpdateClientFirmware like the firmware button and menu item (61,
		/// 65).
		/// </summary>
		[PrivilegeAttribute(Privilege.ManageFirmwarePackages)]
		installFirmwareButton,																	 // = 62
		[PrivilegeAttribute(Privilege.ManageFirmwarePackages)]
		removeFirmwareButton,																	 // = 63
		[PrivilegeAttribute(Privilege.UpdateClientFirmware)]
		applyFirmwareButton,																		 // = 64
		[PrivilegeAttribute(Privilege.UpdateClientFirmware)]
		tcFirmwareUpdateToolStripMenuItem,											 // = 65
		[PrivilegeAttribute(Privilege.SetBiosPassword)]
		tcSetBiosPasswordToolStripMenuItem,										   // = 66
		/// <summary>
		/// This menu item lists both BIOS privileges, and the next two members carry one each:
		/// ManageBiosPackages on 68 and FlashClientBios on 69.
		/// </summary>
		[PrivilegeAttribute(Privilege.ManageBiosPackages, Privilege.FlashClientBios)]
		tcBiosUpdateToolStripMenuItem,												   // = 67
		[PrivilegeAttribute(Privilege.ManageBiosPackages)]
		tcBiosManagePackagesToolStripMenuItem,									   // = 68
		[PrivilegeAttribute(Privilege.FlashClientBios)]
		tcBiosFlashToolStripMenuItem,														 // = 69
		[PrivilegeAttribute(Privilege.RetrieveClientConfiguration)]
		tcDownloadLogsToolStripMenuItem,  									     // = 70
		/// <summary>
		/// Values 71 to 73 all carry VncConnect and nothing else.
		/// </summary>
		[PrivilegeAttribute(Privilege.VncConnect)]
		tcVNCToolStripMenuItem,															       // = 71
		[PrivilegeAttribute(Privilege.VncConnect)]
		tcVNCToolStripButton,                                                // = 72
		[PrivilegeAttribute(Privilege.VncConnect)]
		tcSSHToolStripMenuItem,															       // = 73
		/// <summary>
		/// Delete and remove each appear as a button and a menu item: DeleteThinClientEntry on 74
		/// and 79, and RemoveThinClientEntryFromGroup on 75 and 78. Copy and move (76, 77) each
		/// have their own privilege.
		/// </summary>
		[PrivilegeAttribute(Privilege.DeleteThinClientEntry)]
		tcDeleteToolStripButton,												             // = 74
		[PrivilegeAttribute(Privilege.RemoveThinClientEntryFromGroup)]
		tcRemoveToolStripButton,												             // = 75
		[PrivilegeAttribute(Privilege.CopyThinClientEntryIntoGroup)]
		tcCopyToolStripMenuItem,													           // = 76
		[PrivilegeAttribute(Privilege.MoveThinClientEntryIntoGroup)]
		tcMoveToolStripMenuItem,													           // = 77
		[PrivilegeAttribute(Privilege.RemoveThinClientEntryFromGroup)]
		tcRemoveToolStripMenuItem,												           // = 78
		[PrivilegeAttribute(Privilege.DeleteThinClientEntry)]
		tcDeleteToolStripMenuItem,												           // = 79
		[PrivilegeAttribute(Privilege.RenameClient)]
		tcRenameToolStripMenuItem,												           // = 80
		[PrivilegeAttribute(Privilege.GeneralAuthorization)]
		tcRefreshToolStripMenuItem,												           // = 81
		[PrivilegeAttribute(Privilege.RenameClient, Privilege.SendClientConfiguration, Privilege.UpdateClientFirmware)]
		tcReregisterToolStripMenuItem,										       // = 82
		/// <summary>
		/// tcUpdateInfo is the only member carrying AddEditThinClientInfo, and it has no
		/// control-type suffix.
		/// </summary>
		[PrivilegeAttribute(Privilege.AddEditThinClientInfo)]
		tcUpdateInfo,															               // = 83
		/// <summary>
		/// GenerateReports is carried by the reporting button and menu item (84, 85) and by
		/// tcGroupReportingToolStripMenuItem (= 92).
		/// </summary>
		[PrivilegeAttribute(Privilege.GenerateReports)]
		tcReportingToolStripButton,											             // = 84
		[PrivilegeAttribute(Privilege.GenerateReports)]
		tcReportingToolStripMenuItem,											           // = 85
		[PrivilegeAttribute(Privilege.GeneralAuthorization)]
		jobListToolStripButton,														           // = 86
		[PrivilegeAttribute(Privilege.UpdateClientFirmware)]
		jobsCancelToolStripMenuItem,												         // = 87
		/// <summary>
		/// ClearJobsLog is carried only by jobsClearToolStripMenuItem and
		/// logJobsClearToolStripMenuItem (88, 89).
		/// </summary>
		[PrivilegeAttribute(Privilege.ClearJobsLog)]
		jobsClearToolStripMenuItem,														       // = 88
		[PrivilegeAttribute(Privilege.ClearJobsLog)]
		logJobsClearToolStripMenuItem,												       // = 89
		[PrivilegeAttribute(Privilege.ManageGroupAutoConfiguration)]
		tcGroupEditConfigToolStripMenuItem,								       // = 90
		[PrivilegeAttribute(Privilege.ApplyTemplateConfiguration)]
		tcGroupForceAutoConfigToolStripMenuItem,					       // = 91
		[PrivilegeAttribute(Privilege.GenerateReports)]
		tcGroupReportingToolStripMenuItem,										     // = 92
		[PrivilegeAttribute(Privilege.MoveGroup)]
		tcGroupCutToolStripMenuItem,													       // = 93
		[PrivilegeAttribute(Privilege.CopyGroup)]
		tcGroupCopyToolStripMenuItem,													       // = 94
		/// <summary>
		/// Paste lists MoveGroup and CopyGroup, the privileges of cut (= 93) and copy (= 94).
		/// </summary>
		[PrivilegeAttribute(Privilege.MoveGroup, Privilege.CopyGroup)]
		tcGroupPasteToolStripMenuItem,												       // = 95
		[PrivilegeAttribute(Privilege.DeleteGroup)]
		tcGroupDeleteToolStripMenuItem,												       // = 96
		/// <summary>
		/// EditGroupProperties covers both the group rename entry (= 97) and the group properties
		/// entry (= 104).
		/// </summary>
		[PrivilegeAttribute(Privilege.EditGroupProperties)]
		tcGroupRenameToolStripMenuItem,												       // = 97
		[PrivilegeAttribute(Privilege.CreateNewGroup)]
		tcGroupNewGroupToolStripMenuItem,											       // = 98
		[PrivilegeAttribute(Privilege.AddGroupScheduledTasks)]
		tcGroupNewTaskToolStripMenuItem,											       // = 99
		/// <summary>
		/// The group repopulate and refresh entries use their own privileges, RepopulateGroup and
		/// RefreshGroup, rather than the GeneralAuthorization carried by tcRefreshToolStripMenuItem
		/// (= 81).
		/// </summary>
		[PrivilegeAttribute(Privilege.RepopulateGroup)]
		tcGroupRepopulateToolStripMenuItem,										     // = 100
		[PrivilegeAttribute(Privilege.RefreshGroup)]
		tcGroupRefreshToolStripMenuItem,											       // = 101
		[PrivilegeAttribute(Privilege.RenameClient, Privilege.SendClientConfiguration, Privilege.UpdateClientFirmware)]
		tcGroupReregisterToolStripMenuItem,								       // = 102
		[PrivilegeAttribute(Privilege.ManageAccessPrivileges)]
		tcGroupAccessControlToolStripMenuItem,						       // = 103
		[PrivilegeAttribute(Privilege.EditGroupProperties)]
		tcGroupPropertiesToolStripMenuItem,										     // = 104
		/// <summary>
		/// Values 105 to 114, this tab page and the cfg menu items, all carry
		/// ManageConfigurationGroups and nothing else.
		/// </summary>
		[PrivilegeAttribute(Privilege.ManageConfigurationGroups)]
		cfgTabPage,																               // = 105
		[PrivilegeAttribute(Privilege.ManageConfigurationGroups)]
		cfgEditGroupToolStripMenuItem,											           // = 106
		[PrivilegeAttribute(Privilege.ManageConfigurationGroups)]
		cfgEditUserToolStripMenuItem,											           // = 107
		[PrivilegeAttribute(Privilege.ManageConfigurationGroups)]
		cfgEditLocalUserToolStripMenuItem,										       // = 108
		[PrivilegeAttribute(Privilege.ManageConfigurationGroups)]
		cfgEditConfigToolStripMenuItem,											         // = 109
		[PrivilegeAttribute(Privilege.ManageConfigurationGroups)]
		cfgAddGroupToolStripMenuItem,											           // = 110
		[PrivilegeAttribute(Privilege.ManageConfigurationGroups)]
		cfgAddUserToolStripMenuItem,												         // = 111
		[PrivilegeAttribute(Privilege.ManageConfigurationGroups)]
		cfgImportADUsersToolStripMenuItem,								       // = 112
		[PrivilegeAttribute(Privilege.ManageConfigurationGroups)]
		cfgDeleteToolStripMenuItem,												           // = 113
		[PrivilegeAttribute(Privilege.ManageConfigurationGroups)]
		cfgMultipleDeleteToolStripMenuItem,				 				       // = 114
		/// <summary>
		/// Every rcv member from 115 to 142 lists BackupRestoreSystemImage. Backup and clone
		/// entries add CloneSystemImage, restore and deploy entries add DeploySystemImage, and
		/// entries shared across tasks list CloneSystemImage, DeploySystemImage and often
		/// SetClientForRecoveryMode as well.
		/// </summary>
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage)]
		rcvCmpBackupToolStripButton,											             // = 115
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.DeploySystemImage)]
		rcvCmpRestoreToolStripButton,											           // = 116
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage)]
		rcvBinBackupToolStripButton,											           // = 117
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.DeploySystemImage)]
		rcvBinRestoreToolStripButton,											           // = 118
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode)]
		rcvImportToolStripButton,												             // = 119
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode)]
		rcvAddToolStripButton,													             // = 120
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode)]
		rcvDeleteToolStripButton,												             // = 121
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode)]
		rcvEnablePXEToolStripButton,									             // = 122
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode)]
		rcvDisablePXEToolStripButton,									             // = 123
		/// <summary>
		/// This entry extends the four-privilege list of the rcv add, delete, PXE and import
		/// entries with PowerOnClient. The reboot and shutdown entries (125, 126, 140, 141) extend
		/// the same list with ShutdownClient instead.
		/// </summary>
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.PowerOnClient)]
		rcvWOLToolStripButton,												               // = 124
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.ShutdownClient)]
		rcvRebootToolStripButton,													           // = 125
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.ShutdownClient)]
		rcvShutdownToolStripButton,												         // = 126
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode)]
		rcvAddToolStripMenuItem,													           // = 127
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage)]
		rcvCmpBackupToolStripMenuItem,										       // = 128
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.DeploySystemImage)]
		rcvCmpRestoreToolStripMenuItem,										     // = 129
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage)]
		rcvBinBackupToolStripMenuItem,										       // = 130
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.DeploySystemImage)]
		rcvBinRestoreToolStripMenuItem,										     // = 131
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage)]
		rcvCloneWinImageToolStripMenuItem,								       // = 132
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.DeploySystemImage)]
		rcvDeployWinImageToolStripMenuItem,								       // = 133
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.DeploySystemImage)]
		rcvDeployFirmwareToolStripMenuItem,								       // = 134
		/// <summary>
		/// Values 135 to 137 list the three image privileges without SetClientForRecoveryMode.
		/// </summary>
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage)]
		rcvCancelTaskToolStripMenuItem,										     // = 135
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage)]
		rcvPuttyToolStripMenuItem,												           // = 136
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage)]
		rcvDriveBrowseToolStripMenuItem,									       // = 137
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode)]
		rcvSetPXEToolStripMenuItem,											           // = 138
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.PowerOnClient)]
		rcvWOLToolStripMenuItem,													           // = 139
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.ShutdownClient)]
		rcvRebootToolStripMenuItem,												         // = 140
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode, Privilege.ShutdownClient)]
		rcvShutdownToolStripMenuItem,											         // = 141
		[PrivilegeAttribute(Privilege.BackupRestoreSystemImage, Privilege.CloneSystemImage, Privilege.DeploySystemImage, Privilege.SetClientForRecoveryMode)]
		rcvDeleteToolStripMenuItem,												         // = 142
		/// <summary>
		/// ManageAccessPrivileges is carried by the six role entries 143 to 148 and by
		/// tcGroupAccessControlToolStripMenuItem (= 103).
		/// </summary>
		[PrivilegeAttribute(Privilege.ManageAccessPrivileges)]
		roleAddToolStripButton,														           // = 143
		[PrivilegeAttribute(Privilege.ManageAccessPrivileges)]
		roleAddToolStripMenuItem,													           // = 144
		[PrivilegeAttribute(Privilege.ManageAccessPrivileges)]
		roleEditToolStripButton,													           // = 145
		[PrivilegeAttribute(Privilege.ManageAccessPrivileges)]
		roleEditToolStripMenuItem,												           // = 146
		[PrivilegeAttribute(Privilege.ManageAccessPrivileges)]
		roleDeleteToolStripButton,												           // = 147
		[PrivilegeAttribute(Privilege.ManageAccessPrivileges)]
		roleDeleteToolStripMenuItem,												         // = 148
		/// <summary>
		/// Scheduled-task entries split by privilege: AddEditScheduledTasks on 149 to 155 and
		/// DeleteScheduledTasks on 156 and 157. tcGroupNewTaskToolStripMenuItem (= 99) uses
		/// AddGroupScheduledTasks instead.
		/// </summary>
		[PrivilegeAttribute(Privilege.AddEditScheduledTasks)]
		tcAddTaskToolStripButton,										       // = 149
		[PrivilegeAttribute(Privilege.AddEditScheduledTasks)]
		tcEditTasksToolStripButton,									       // = 150
		[PrivilegeAttribute(Privilege.AddEditScheduledTasks)]
		tcAddTaskToolStripMenuItem,									       // = 151
		[PrivilegeAttribute(Privilege.AddEditScheduledTasks)]
		tcEditTaskToolStripMenuItem,								       // = 152
		[PrivilegeAttribute(Privilege.AddEditScheduledTasks)]
		editTaskButton,			             // = 153
		[PrivilegeAttribute(Privilege.AddEditScheduledTasks)]
		editTaskMenuItem,			           // = 154
		[PrivilegeAttribute(Privilege.AddEditScheduledTasks)]
		copyTaskMenuItem,											       // = 155
		[PrivilegeAttribute(Privilege.DeleteScheduledTasks)]
		deleteTaskButton,			           // = 156
		[PrivilegeAttribute(Privilege.DeleteScheduledTasks)]
		deleteTaskMenuItem,			         // = 157
		/// <summary>
		/// From Wake to the end the names carry no control suffix, and each reuses the privilege of
		/// a matching control. Wake has PowerOnClient like 19 and 23, Logoff has LogOffUser like 20
		/// and 24, and Reboot and Shutdown both have ShutdownClient.
		/// </summary>
		[PrivilegeAttribute(Privilege.PowerOnClient)]
		Wake,			                       // = 158
		[PrivilegeAttribute(Privilege.LogOffUser)]
		Logoff,			                     // = 159
		[PrivilegeAttribute(Privilege.ShutdownClient)]
		Reboot,			                     // = 160
		[PrivilegeAttribute(Privilege.ShutdownClient)]
		Shutdown,			                   // = 161
		[PrivilegeAttribute(Privilege.UpdateAgentSoftware)]
		UpdateXtcAgent,			             // = 162
		[PrivilegeAttribute(Privilege.UpdateClientFirmware)]
		UpdateFirmware,			             // = 163
		/// <summary>
		/// DeployImage carries DeploySystemImage alone, matching tcDeployImageToolStripMenuItem (=
		/// 15) rather than the two-privilege deploy button (= 13).
		/// </summary>
		[PrivilegeAttribute(Privilege.DeploySystemImage)]
		DeployImage,			                 // = 164
		[PrivilegeAttribute(Privilege.ExecuteUpdatePackage)]
		ExecuteUpdate,			             // = 165
		[PrivilegeAttribute(Privilege.ApplyTemplateConfiguration)]
		ApplyTemplateConfig,		           // = 166
		/// <summary>
		/// FactoryDefault shares ResetToFactory with tcFactoryCfgToolStripMenuItem (= 51), the only
		/// other member carrying it.
		/// </summary>
		[PrivilegeAttribute(Privilege.ResetToFactory)]
		FactoryDefault,			             // = 167
		/// <summary>
		/// DisplayRemoteMessage carries SendClientConfiguration, the privilege of the
		/// send-configuration button and menu item (40, 44).
		/// </summary>
		[PrivilegeAttribute(Privilege.SendClientConfiguration)]
		DisplayRemoteMessage,								 // = 168
		/// <summary>
		/// FlashClientBios holds 169, the highest value, so a member appended after it gets 170.
		/// The name matches Privilege.FlashClientBios, but the two live in different enum types and
		/// do not clash. The compiler does not check the "= N" notes, so a new member needs its own
		/// note kept in step by hand.
		/// </summary>
		[PrivilegeAttribute(Privilege.FlashClientBios)]
		FlashClientBios,										 // = 169

		// DO NOT INSERT ANY NEW VALUES!  Always add new values to the END of list!
	}
}
