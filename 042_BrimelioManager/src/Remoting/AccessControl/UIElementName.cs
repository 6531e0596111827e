/*
 * Lists named user-interface elements (tool strip buttons, menu items, tab pages and a handful of
 * action names) and tags each member with a Privilege attribute that names one or more Privilege
 * values. Members are grouped under comments by feature area, and a single privilege often guards
 * several members: a tool strip button and its matching menu item usually carry the same list. No
 * member sets an explicit value, so each one's numeric value is its position in declaration order,
 * counting from zero. Any code that stores or sends these values by number depends on that order
 * staying fixed.
 */
using System;

namespace Brimelio.Manager.Remoting.AccessControl
{
	/// <summary>
	/// The enum is marked Serializable, and enum values serialize as their underlying integer.
	/// Inserting, removing or reordering members therefore changes the number that every later
	/// member stands for.
	/// </summary>
	[Serializable]
	public enum UiElementName
	{
		/// <summary>
		/// This is the first member, so it has the value 0. refreshToolStripButton is 1, and each
		/// following member is one higher.
		/// </summary>
		[Privilege(Privilege.GeneralAuthorization)]
		discoveryToolStripButton,
		[Privilege(Privilege.GeneralAuthorization)]
		refreshToolStripButton,
		/// <summary>
		/// This element is tagged with three privileges. The same three are listed on
		/// tcReregisterToolStripMenuItem and tcGroupReregisterToolStripMenuItem, so a change to one
		/// list should be made on all three to keep them alike.
		/// </summary>
		[Privilege(Privilege.RenameClient,Privilege.SendClientConfiguration,Privilege.UpdateClientFirmware)]
		reregisterToolStripButton,
		[Privilege(Privilege.GeneralAuthorization)]
		imageStoreToolStripButton,
		[Privilege(Privilege.GeneralAuthorization)]
		settingsToolStripButton,
		/// <summary>
		/// A whole tab page is gated here by one privilege, ManageDiscoverySettings. This is the
		/// same mechanism used for single buttons.
		/// </summary>
		[Privilege(Privilege.ManageDiscoverySettings)]
		discoveryTabPage,

		//EWF:
		[Privilege(Privilege.EnableDisableWriteFilter)]
		tcEwfEnableToolStripButton,
		/// <summary>
		/// Tracing the implicit numbering: discoveryToolStripButton is 0, refreshToolStripButton 1,
		/// reregisterToolStripButton 2, imageStoreToolStripButton 3, settingsToolStripButton 4 and
		/// discoveryTabPage 5. That makes tcEwfEnableToolStripButton 6, so this member is 7.
		/// </summary>
		[Privilege(Privilege.EnableDisableWriteFilter)]
		tcEwfDisableToolStripButton,
		[Privilege(Privilege.CommitWriteFilter)]
		tcEwfCommitToolStripButton,
		[Privilege(Privilege.CommitWriteFilter)]
		tcCommitEWFToolStripMenuItem,
		[Privilege(Privilege.EnableDisableWriteFilter)]
		tcEnableEWFToolStripMenuItem  ,
		[Privilege(Privilege.EnableDisableWriteFilter)]
		tcDisableEWFToolStripMenuItem,
		
		//Rcv selective:
		[Privilege(Privilege.SetClientForRecoveryMode,Privilege.BackupRestoreSystemImage)]
		tcRecoveryToolStripButton,
		/// <summary>
		/// This button lists DeploySystemImage together with BackupRestoreSystemImage.
		/// tcDeployImageToolStripMenuItem, just below, lists only DeploySystemImage. Because the
		/// two lists differ, editing one does not carry over to the other.
		/// </summary>
		[Privilege(Privilege.DeploySystemImage,Privilege.BackupRestoreSystemImage)]
		tcDeployImageToolStripButton,
		[Privilege(Privilege.CloneSystemImage)]
		tcCloneImageToolStripMenuItem,
		[Privilege(Privilege.DeploySystemImage)]
		tcDeployImageToolStripMenuItem,
		[Privilege(Privilege.BackupRestoreSystemImage)]
		tcBackupRestoreToolStripMenuItem,
		[Privilege(Privilege.SetClientForRecoveryMode)]
		tcDisableRecoveryToolStripMenuItem,
		/// <summary>
		/// This is the only member tagged with EnablePxeRelay. The PXE buttons and menu items on
		/// the recovery tab use the recovery privileges instead.
		/// </summary>
		[Privilege(Privilege.EnablePxeRelay)]
		tcEnablePxeRelayToolStripMenuItem,
			
		//Power actions:
		[Privilege(Privilege.PowerOnClient)]
		tcPowerOnToolStripButton,
		[Privilege(Privilege.LogOffUser)]
		tcLogOffToolStripButton,
		/// <summary>
		/// Reboot and shutdown both use ShutdownClient. There is no separate reboot privilege, so
		/// granting one grants the other.
		/// </summary>
		[Privilege(Privilege.ShutdownClient)]
		tcRebootToolStripButton,
		[Privilege(Privilege.ShutdownClient)]
		tcShutdownToolStripButton,
		[Privilege(Privilege.PowerOnClient)]
		tcPowerOnToolStripMenuItem,
		[Privilege(Privilege.LogOffUser)]
		tcLogOffToolStripMenuItem  ,
		[Privilege(Privilege.ShutdownClient)]
		tcRebootToolStripMenuItem,
		[Privilege(Privilege.ShutdownClient)]
		tcShutdownToolStripMenuItem,
		
		//misc windows:

		[Privilege(Privilege.ManageUpdatePackages)]
		tcWinUpdateManageToolStripButton,
		[Privilege(Privilege.ExecuteUpdatePackage)]
		tcWinUpdateExecuteToolStripButton,
		[Privilege(Privilege.TakeOwnershipOfClient)]
		tcTakeOwnershipToolStripMenuItem,
		[Privilege(Privilege.SetLocalAdminPassword)]
		tcWinSetAdminPassToolStripMenuItem,
		[Privilege(Privilege.ConfigureAutoLogon)]
		tcWinAutologonToolStripMenuItem,
		[Privilege(Privilege.ManageUpdatePackages)]
		tcWinUpdateManageToolStripMenuItem,
		[Privilege(Privilege.ExecuteUpdatePackage)]
		tcWinUpdateExecuteToolStripMenuItem,
		[Privilege(Privilege.EnableVncPrompting)]
		tcWinVncPromptToolStripMenuItem,
		[Privilege(Privilege.RdpConnect)]
		tcWinRdpConnectToolStripMenuItem,
		[Privilege(Privilege.ViewProcesses)]
		tcWinProcessesToolStripMenuItem,
		/// <summary>
		/// Killing processes is tagged with KillProcesses, apart from ViewProcesses on the entry
		/// above. Viewing and killing can therefore be granted separately.
		/// </summary>
		[Privilege(Privilege.KillProcesses)]
		killProcessToolStripMenuItem,
		[Privilege(Privilege.ConnectToSystemDrive)]
		tcWinSysDriveToolStripMenuItem,
		
		//Configuration
		[Privilege(Privilege.RetrieveClientConfiguration)]
		tcRetrieveCfgToolStripButton,
		[Privilege(Privilege.SendClientConfiguration)]
		tcSendCfgToolStripButton,
		[Privilege(Privilege.ManageTemplateConfigurations)]
		tcManageCfgTemplatesToolStripButton,
		[Privilege(Privilege.EditClientConfiguration)]
		tcEditCfgToolStripMenuItem,
		[Privilege(Privilege.RetrieveClientConfiguration)]
		tcRetrieveCfgToolStripMenuItem,
		[Privilege(Privilege.SendClientConfiguration)]
		tcSendCfgToolStripMenuItem,
		[Privilege(Privilege.CloneClientConfiguration)]
		tcCloneCfgToolStripMenuItem,
		[Privilege(Privilege.GenerateTemplateConfiguration)]
		tcGenCfgTemplateToolStripMenuItem,
		[Privilege(Privilege.ApplyTemplateConfiguration)]
		tcApplyCfgTemplateToolStripMenuItem,
		[Privilege(Privilege.ApplyTemplateConfiguration)]
		tcApplyCfgTemplateToolStripButton,
		[Privilege(Privilege.ManageTemplateConfigurations)]
		tcManageCfgTemplatesToolStripMenuItem ,
		[Privilege(Privilege.ResetToFactory)]
		tcFactoryCfgToolStripMenuItem,
		[Privilege(Privilege.DeleteClientConfiguration)]
		tcDeleteCfgToolStripMenuItem,
		
		//Configurator:
		[Privilege(Privilege.RenameClient)]
		tcManageAutoNamingToolStripButton,
		[Privilege(Privilege.RenameClient)]
		tcManageAutoNamingToolStripMenuItem,
		[Privilege(Privilege.RenameClient)]
		tcEditAutoNamingEntryToolStripMenuItem,
		
		//Client-Side Software
		[Privilege(Privilege.ManageAgentSofwarePackages)]
		tcXtaPackagesToolStripButton,
		[Privilege(Privilege.UpdateAgentSoftware)]
		tcXtaInstallLatestToolStripButton,
		[Privilege(Privilege.ManageAgentSofwarePackages)]
		tcXtaPackagesToolStripMenuItem,
		[Privilege(Privilege.UpdateAgentSoftware)]
		tcXtaInstallSpecificToolStripMenuItem,
		[Privilege(Privilege.UpdateAgentSoftware)]
		tcXtaInstallLatestToolStripMenuItem,
		
		//Firmware
		[Privilege(Privilege.UpdateClientFirmware)]
		tcFirmwareUpdateToolStripButton,
		/// <summary>
		/// Firmware elements are split between two privileges. Installing and removing packages use
		/// ManageFirmwarePackages, while applying firmware to a client uses UpdateClientFirmware.
		/// </summary>
		[Privilege(Privilege.ManageFirmwarePackages)]
		installFirmwareButton,
		[Privilege(Privilege.ManageFirmwarePackages)]
		removeFirmwareButton,
		[Privilege(Privilege.UpdateClientFirmware)]
		applyFirmwareButton,
		[Privilege(Privilege.UpdateClientFirmware)]
		tcFirmwareUpdateToolStripMenuItem,
		
		//BIOS
		[Privilege(Privilege.ManageBiosPackages,Privilege.FlashClientBios)]
		tcBiosUpdateToolStripMenuItem,
		/// <summary>
		/// The parent BIOS entry above lists both ManageBiosPackages and FlashClientBios. Each
		/// child entry lists only the one privilege for its own action.
		/// </summary>
		[Privilege(Privilege.ManageBiosPackages)]
		tcBiosManagePackagesToolStripMenuItem,
		[Privilege(Privilege.FlashClientBios)]
		tcBiosFlashToolStripMenuItem,
		
		//Log Download
		[Privilege(Privilege.RetrieveClientConfiguration)]
		tcDownloadLogsToolStripMenuItem,
		
		//Access
		[Privilege(Privilege.VncConnect)]
		tcVNCToolStripMenuItem,
		[Privilege(Privilege.VncConnect)]
		tcVNCToolStripButton,
		/// <summary>
		/// This entry is tagged with VncConnect, the same privilege as the two VNC entries above.
		/// No other Privilege value is used for it in this enum.
		/// </summary>
		[Privilege(Privilege.VncConnect)]
		tcSSHToolStripMenuItem,
		
		//Manager - misc.
		[Privilege(Privilege.DeleteThinClientEntry)]
		tcDeleteToolStripButton,
		[Privilege(Privilege.RemoveThinClientEntryFromGroup)]
		tcRemoveToolStripButton,
		[Privilege(Privilege.CopyThinClientEntryIntoGroup)]
		tcCopyToolStripMenuItem,
		[Privilege(Privilege.MoveThinClientEntryIntoGroup)]
		tcMoveToolStripMenuItem,
		[Privilege(Privilege.RemoveThinClientEntryFromGroup)]
		tcRemoveToolStripMenuItem,
		[Privilege(Privilege.DeleteThinClientEntry)]
		tcDeleteToolStripMenuItem,
		[Privilege(Privilege.RenameClient)]
		tcRenameToolStripMenuItem,
		[Privilege(Privilege.GeneralAuthorization)]
		tcRefreshToolStripMenuItem,
		[Privilege(Privilege.RenameClient,Privilege.SendClientConfiguration,Privilege.UpdateClientFirmware)]
		tcReregisterToolStripMenuItem,
		/// <summary>
		/// tcUpdateInfo does not follow the ToolStripButton or ToolStripMenuItem suffix pattern,
		/// but it is tagged in the same way as its neighbours.
		/// </summary>
		[Privilege(Privilege.AddEditThinClientInfo)]
		tcUpdateInfo,
		[Privilege(Privilege.GenerateReports)]
		tcReportingToolStripButton,
		[Privilege(Privilege.GenerateReports)]
		tcReportingToolStripMenuItem,
		
		//More Manager - jobs
		[Privilege(Privilege.GeneralAuthorization)]
		jobListToolStripButton,
		[Privilege(Privilege.UpdateClientFirmware)]
		jobsCancelToolStripMenuItem,
		[Privilege(Privilege.ClearJobsLog)]
		jobsClearToolStripMenuItem,
		[Privilege(Privilege.ClearJobsLog)]
		logJobsClearToolStripMenuItem,
		
		
		//Group Manager - groups
		[Privilege(Privilege.ManageGroupAutoConfiguration)]
		tcGroupEditConfigToolStripMenuItem,
		[Privilege(Privilege.ApplyTemplateConfiguration)]
		tcGroupForceAutoConfigToolStripMenuItem,
		[Privilege(Privilege.GenerateReports)]
		tcGroupReportingToolStripMenuItem,
		[Privilege(Privilege.MoveGroup)]
		tcGroupCutToolStripMenuItem,
		[Privilege(Privilege.CopyGroup)]
		tcGroupCopyToolStripMenuItem,
		/// <summary>
		/// Paste lists both MoveGroup and CopyGroup, the privileges of cut and copy above. It is
		/// therefore tied to whichever of those two operations produced the clipboard content.
		/// </summary>
		[Privilege(Privilege.MoveGroup,Privilege.CopyGroup)]
		tcGroupPasteToolStripMenuItem,
		[Privilege(Privilege.DeleteGroup)]
		tcGroupDeleteToolStripMenuItem,
		[Privilege(Privilege.EditGroupProperties)]
		tcGroupRenameToolStripMenuItem,
		[Privilege(Privilege.CreateNewGroup)]
		tcGroupNewGroupToolStripMenuItem,
		[Privilege(Privilege.AddGroupScheduledTasks)]
		tcGroupNewTaskToolStripMenuItem,
		[Privilege(Privilege.RepopulateGroup)]
		tcGroupRepopulateToolStripMenuItem,
		[Privilege(Privilege.RefreshGroup)]
		tcGroupRefreshToolStripMenuItem,
		[Privilege(Privilege.RenameClient,Privilege.SendClientConfiguration,Privilege.UpdateClientFirmware)]
		tcGroupReregisterToolStripMenuItem,
		/// <summary>
		/// Group access control uses ManageAccessPrivileges, the same privilege as the role add,
		/// edit and delete entries further down.
		/// </summary>
		[Privilege(Privilege.ManageAccessPrivileges)]
		tcGroupAccessControlToolStripMenuItem,
		[Privilege(Privilege.EditGroupProperties)]
		tcGroupPropertiesToolStripMenuItem,
		
		
		//config tab:
		[Privilege(Privilege.ManageConfigurationGroups)]
		cfgTabPage, 
		/// <summary>
		/// Every member in the config tab block, including the tab page itself, carries the single
		/// privilege ManageConfigurationGroups.
		/// </summary>
		[Privilege(Privilege.ManageConfigurationGroups)]
		cfgEditGroupToolStripMenuItem, 
		[Privilege(Privilege.ManageConfigurationGroups)]
		cfgEditUserToolStripMenuItem, 
		[Privilege(Privilege.ManageConfigurationGroups)]
		cfgEditLocalUserToolStripMenuItem, 
		[Privilege(Privilege.ManageConfigurationGroups)]
		cfgEditConfigToolStripMenuItem, 
		[Privilege(Privilege.ManageConfigurationGroups)]
		cfgAddGroupToolStripMenuItem, 
		[Privilege(Privilege.ManageConfigurationGroups)]
		cfgAddUserToolStripMenuItem, 
		[Privilege(Privilege.ManageConfigurationGroups)]
		cfgImportADUsersToolStripMenuItem, 
		[Privilege(Privilege.ManageConfigurationGroups)]
		cfgDeleteToolStripMenuItem, 
		[Privilege(Privilege.ManageConfigurationGroups)]
		cfgMultipleDeleteToolStripMenuItem, 

		//backup recovery tab, central toolstrip:
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage)]
		rcvCmpBackupToolStripButton,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.DeploySystemImage)]
		rcvCmpRestoreToolStripButton,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage)]
		rcvBinBackupToolStripButton,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.DeploySystemImage)]
		rcvBinRestoreToolStripButton,
		/// <summary>
		/// Import, add, delete and the PXE toggles list all four recovery privileges:
		/// BackupRestoreSystemImage, CloneSystemImage, DeploySystemImage and
		/// SetClientForRecoveryMode.
		/// </summary>
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage,Privilege.SetClientForRecoveryMode)]
		rcvImportToolStripButton,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage,Privilege.SetClientForRecoveryMode)]
		rcvAddToolStripButton,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage,Privilege.SetClientForRecoveryMode)]
		rcvDeleteToolStripButton,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage,Privilege.SetClientForRecoveryMode)]
		rcvEnablePXEToolStripButton,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage,Privilege.SetClientForRecoveryMode)]
		rcvDisablePXEToolStripButton,
		/// <summary>
		/// Wake-on-LAN takes the four recovery privileges plus PowerOnClient. Reboot and shutdown
		/// below take the same four plus ShutdownClient, so each list is the recovery set extended
		/// by the matching power privilege.
		/// </summary>
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage,Privilege.SetClientForRecoveryMode,Privilege.PowerOnClient)]
		rcvWOLToolStripButton,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage,Privilege.SetClientForRecoveryMode,Privilege.ShutdownClient)]
		rcvRebootToolStripButton,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage,Privilege.SetClientForRecoveryMode,Privilege.ShutdownClient)]
		rcvShutdownToolStripButton  ,
		
		//resources:
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage,Privilege.SetClientForRecoveryMode)]
		rcvAddToolStripMenuItem,
		/// <summary>
		/// These menu items repeat the lists of the central tool strip buttons of the same name.
		/// For example, backup pairs BackupRestoreSystemImage with CloneSystemImage, and restore
		/// pairs it with DeploySystemImage. Keep each pair matched when editing.
		/// </summary>
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage)]
		rcvCmpBackupToolStripMenuItem,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.DeploySystemImage)]
		rcvCmpRestoreToolStripMenuItem,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage)]
		rcvBinBackupToolStripMenuItem,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.DeploySystemImage)]
		rcvBinRestoreToolStripMenuItem,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage)]
		rcvCloneWinImageToolStripMenuItem,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.DeploySystemImage)]
		rcvDeployWinImageToolStripMenuItem,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.DeploySystemImage)]
		rcvDeployFirmwareToolStripMenuItem,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage)]
		rcvCancelTaskToolStripMenuItem,
		/// <summary>
		/// Cancel task, Putty and drive browse list three image privileges without
		/// SetClientForRecoveryMode. That is one fewer than the add and delete entries around them.
		/// </summary>
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage)]
		rcvPuttyToolStripMenuItem,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage)]
		rcvDriveBrowseToolStripMenuItem,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage,Privilege.SetClientForRecoveryMode)]
		rcvSetPXEToolStripMenuItem,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage,Privilege.SetClientForRecoveryMode,Privilege.PowerOnClient)]
		rcvWOLToolStripMenuItem,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage,Privilege.SetClientForRecoveryMode,Privilege.ShutdownClient)]
		rcvRebootToolStripMenuItem,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage,Privilege.SetClientForRecoveryMode,Privilege.ShutdownClient)]
		rcvShutdownToolStripMenuItem  ,
		[Privilege(Privilege.BackupRestoreSystemImage,Privilege.CloneSystemImage,Privilege.DeploySystemImage,Privilege.SetClientForRecoveryMode)]
		rcvDeleteToolStripMenuItem,
		
		//Access control -
		[Privilege(Privilege.ManageAccessPrivileges)]
		roleAddToolStripButton,
		/// <summary>
		/// All six role entries, three buttons and three menu items, use ManageAccessPrivileges.
		/// </summary>
		[Privilege(Privilege.ManageAccessPrivileges)]
		roleAddToolStripMenuItem  ,
		[Privilege(Privilege.ManageAccessPrivileges)]
		roleEditToolStripButton,
		[Privilege(Privilege.ManageAccessPrivileges)]
		roleEditToolStripMenuItem,
		[Privilege(Privilege.ManageAccessPrivileges)]
		roleDeleteToolStripButton,
		[Privilege(Privilege.ManageAccessPrivileges)]
		roleDeleteToolStripMenuItem ,

		//AddTaskDialog:
		[Privilege(Privilege.AddEditScheduledTasks)]
		tcAddTaskToolStripButton,
		[Privilege(Privilege.AddEditScheduledTasks)]
		tcEditTasksToolStripButton,
		[Privilege(Privilege.AddEditScheduledTasks)]
		tcAddTaskToolStripMenuItem,
		[Privilege(Privilege.AddEditScheduledTasks)]
		tcEditTaskToolStripMenuItem,
		[Privilege(Privilege.AddEditScheduledTasks)]
		editTaskButton,
		[Privilege(Privilege.AddEditScheduledTasks)]
		editTaskMenuItem,
		[Privilege(Privilege.AddEditScheduledTasks)]
		copyTaskMenuItem,
		/// <summary>
		/// Deleting tasks uses DeleteScheduledTasks, while adding, editing and copying use
		/// AddEditScheduledTasks. Deletion can therefore be granted on its own.
		/// </summary>
		[Privilege(Privilege.DeleteScheduledTasks)]
		deleteTaskButton,
		[Privilege(Privilege.DeleteScheduledTasks)]
		deleteTaskMenuItem   ,
		/// <summary>
		/// From here on, names describe actions rather than controls. Their privileges repeat the
		/// matching interactive entries: Wake uses PowerOnClient like tcPowerOnToolStripMenuItem,
		/// and Logoff uses LogOffUser like tcLogOffToolStripMenuItem.
		/// </summary>
		[Privilege(Privilege.PowerOnClient)]
		Wake,
		[Privilege(Privilege.LogOffUser)]
		Logoff,
		[Privilege(Privilege.ShutdownClient)]
		Reboot,
		[Privilege(Privilege.ShutdownClient)]
		Shutdown,
		/// <summary>
		/// UpdateXtcAgent uses UpdateAgentSoftware, the same privilege as the agent install entries
		/// in the client-side software block.
		/// </summary>
		[Privilege(Privilege.UpdateAgentSoftware)]
		UpdateXtcAgent,
		[Privilege(Privilege.UpdateClientFirmware)]
		UpdateFirmware,
		[Privilege(Privilege.DeploySystemImage)]
		DeployImage,
		[Privilege(Privilege.ExecuteUpdatePackage)]
		ExecuteUpdate,
		[Privilege(Privilege.ApplyTemplateConfiguration)]
		ApplyTemplateConfig,
		[Privilege(Privilege.ResetToFactory)]
		FactoryDefault,
		/// <summary>
		/// DisplayRemoteMessage is tagged with SendClientConfiguration, not a privilege of its own.
		/// </summary>
		[Privilege(Privilege.SendClientConfiguration)]
		DisplayRemoteMessage,
		/// <summary>
		/// This is the last member; the trailing comma after it is legal C#. Adding new members
		/// after this point leaves the numeric values of all existing members unchanged.
		/// </summary>
		[Privilege(Privilege.FlashClientBios)]
		FlashClientBios,
		
	}
}
