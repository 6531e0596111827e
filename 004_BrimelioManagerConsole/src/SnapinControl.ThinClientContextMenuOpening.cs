namespace Brimelio.Manager.Console
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Brimelio.Controls;
    using Brimelio.Manager.Common;
    using Brimelio.Manager.Settings;
    using Brimelio.Manager.Toolkit;

    public partial class SnapinControl
    {
        #region Events

        #region Toolstrip Events

        private void tcContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool authorizeConfigMenu    = false;
            bool singleDeviceSelected   = true;
            bool multipleDevicesType    = true;
            bool multipleDevices        = true;
            bool allowed                = true;
            bool linuxSelected          = true;
            bool anySelected            = true;
            bool selectedToSpecs        = true;
            bool miscSelected           = true;
            bool allConfigGrouped       = true;
            bool enableTakeOwnership    = false;
            bool enableSystem           = false;
            bool anyUnauthorized        = false;
            bool anyAlive               = false;
            bool multipleModels         = true;
            bool anyLockedClients       = false;
            bool anyXmlConfigDevices    = false;
            
            this.Cursor = Cursors.AppStarting;

            try
            {
                if (olvTcClicked != null)
                {
                    tcPowerOnToolStripMenuItem.Enabled = false;
                    tcOffToolStripSeparator.Visible = true;
                    tcTakeOwnershipToolStripMenuItem.Visible = false;
                    tcTakeOwnershipToolStripMenuItem.Enabled = false;
                    tcAddTaskToolStripMenuItem.Enabled = false;
                    tcEditTaskToolStripMenuItem.Enabled = IsAuthorizedControl(tcEditTaskToolStripMenuItem.Name);

                    tcEWFToolStripMenuItem.Visible = false;
                    tcEWFToolStripMenuItem.Enabled = false;
                    tcDisableEWFToolStripMenuItem.Enabled = false;
                    tcEnableEWFToolStripMenuItem.Enabled = false;
                    tcCommitEWFToolStripMenuItem.Visible = false;
                    tcCommitEWFToolStripMenuItem.Enabled = false;

                    tcRecoveryToolStripMenuItem.Enabled = false;
                    tcCloneImageToolStripMenuItem.Visible = false;
                    tcCloneImageToolStripMenuItem.Enabled = false;
                    tcDeployImageToolStripMenuItem.Visible = false;
                    tcDeployImageToolStripMenuItem.Enabled = false;
                    tcBackupRestoreToolStripMenuItem.Enabled = false;
                    tcDisableRecoveryToolStripMenuItem.Enabled = false;
                    tcRecoveryAdvancedToolStripSeparator.Visible = false;
                    tcRecoveryAdvancedToolStripMenuItem.Visible = false;
                    tcRecoveryAdvancedToolStripMenuItem.Enabled = false;
                    tcEnablePxeRelayToolStripMenuItem.Visible = false;
                    tcEnablePxeRelayToolStripMenuItem.Enabled = false;
                    tcEnablePxeRelayToolStripMenuItem.Checked = false;

                    tcSystemToolStripMenuItem.Enabled = false;
                    tcLogOffToolStripMenuItem.Visible = false;
                    tcLogOffToolStripMenuItem.Enabled = false;
                    tcRebootToolStripMenuItem.Enabled = false;
                    tcShutdownToolStripMenuItem.Enabled = false;
                    tcWinAdminToolStripMenuItem.Visible = false;
                    tcWinAdminToolStripMenuItem.Enabled = false;
                    tcWinSetAdminPassToolStripMenuItem.Visible = false;
                    tcWinSetAdminPassToolStripMenuItem.Enabled = false;
                    tcWinAutologonToolStripMenuItem.Visible = false;
                    tcWinAutologonToolStripMenuItem.Enabled = false;
                    tcWinUpdateManageToolStripMenuItem.Visible = false;
                    tcWinUpdateManageToolStripMenuItem.Enabled = false;
                    tcWinUpdateExecuteToolStripMenuItem.Visible = false;
                    tcWinUpdateExecuteToolStripMenuItem.Enabled = false;
                    tcWinVncPromptToolStripMenuItem.Visible = false;
                    tcWinVncPromptToolStripMenuItem.Enabled = false;
                    tcWinVncPromptToolStripMenuItem.Checked = false;
                    tcWinRdpConnectToolStripMenuItem.Visible = false;
                    tcWinRdpConnectToolStripMenuItem.Enabled = false;

                    tcWinAdminToolStripSeparator2.Visible = false;
                    tcWinProcessesToolStripMenuItem.Visible = false;
                    tcWinProcessesToolStripMenuItem.Enabled = false;
                    tcWinSysDriveToolStripMenuItem.Visible = false;
                    tcWinSysDriveToolStripMenuItem.Enabled = false;

                    tcConfigToolStripMenuItem.Enabled = false;
                    tcEditCfgToolStripMenuItem.Enabled = false;
                    tcRetrieveCfgToolStripMenuItem.Enabled = false;
                    tcSendCfgToolStripMenuItem.Enabled = false;
                    tcCfgToolStripSeparator1.Visible = false;
                    tcCloneCfgToolStripMenuItem.Visible = false;
                    tcCloneCfgToolStripMenuItem.Enabled = false;
                    tcGenCfgTemplateToolStripMenuItem.Visible = false;
                    tcGenCfgTemplateToolStripMenuItem.Enabled = false;
                    tcApplyCfgTemplateToolStripMenuItem.Visible = false;
                    tcApplyCfgTemplateToolStripMenuItem.Enabled = false;
                    tcRemoveCfgOverridesToolStripMenuItem.Visible = false;
                    tcRemoveCfgOverridesToolStripMenuItem.Enabled = false;
                    tcManageCfgTemplatesToolStripMenuItem.Visible = false;
                    tcManageCfgTemplatesToolStripMenuItem.Enabled = false;
                    tcFactoryConfigToolStripSeparator.Visible = false;
                    tcFactoryCfgToolStripMenuItem.Visible = false;
                    tcFactoryCfgToolStripMenuItem.Enabled = false;
                    tcManageAutoNamingToolStripMenuItem.Enabled = false;
                    tcEditAutoNamingEntryToolStripMenuItem.Visible = false;
                    tcEditAutoNamingEntryToolStripMenuItem.Enabled = false;

                    tcXtaUpdateToolStripMenuItem.Visible = false;
                    tcXtaPackagesToolStripMenuItem.Enabled = false;
                    tcXtaInstallSpecificToolStripMenuItem.Enabled = false;
                    tcXtaInstallLatestToolStripMenuItem.Enabled = false;

                    tcFirmwareUpdateToolStripMenuItem.Visible = false;
                    tcFirmwareUpdateToolStripMenuItem.Enabled = false;
                    tcBiosUpdateToolStripMenuItem.Visible = false;
                    tcBiosUpdateToolStripMenuItem.Enabled = false;
                    tcBiosManagePackagesToolStripMenuItem.Visible = false;
                    tcBiosManagePackagesToolStripMenuItem.Enabled = false;
                    tcBiosFlashToolStripMenuItem.Visible = false;
                    tcBiosFlashToolStripMenuItem.Enabled = false;

                    tcDownloadLogsToolStripMenuItem.Visible = false;
                    tcDownloadLogsToolStripMenuItem.Enabled = false;

                    tcVNCToolStripMenuItem.Visible = true;
                    tcVNCToolStripMenuItem.Enabled = IsAuthorizedControl(tcVNCToolStripMenuItem.Name);

                    tcSSHToolStripMenuItem.Visible = false;
                    tcSSHToolStripMenuItem.Enabled = IsAuthorizedControl(tcVNCToolStripMenuItem.Name);

                    tcWebCgiToolStripMenuItem.Visible = false;
                    tcWebCgiToolStripMenuItem.Enabled = IsAuthorizedControl(tcVNCToolStripMenuItem.Name);

                    tcReportingToolStripMenuItem.Visible = true;
                    tcReportingToolStripMenuItem.Enabled = IsAuthorizedControl(tcReportingToolStripMenuItem.Name);
                    tcDeleteToolStripMenuItem.Visible = true;
                    tcDeleteToolStripMenuItem.Enabled = IsAuthorizedControl(tcDeleteToolStripMenuItem.Name);
                    tcRemoveToolStripMenuItem.Visible = currentGroupId > 0;
                    tcRemoveToolStripMenuItem.Enabled = IsAuthorizedControl(tcRemoveToolStripMenuItem.Name);
                    tcRenameToolStripMenuItem.Visible = true;

                    tcReregisterToolStripMenuItem.Enabled = IsAuthorizedControl(tcReregisterToolStripMenuItem.Name);

                    if (tcObjectListView.SelectedObjects.Count == 1)
                    {
                        authorizeConfigMenu = rem.ConfigGroup_FindThinClientGroupId(olvTcClicked.Id) > 0 || rem.XMLConfig_GetConfigObjectId(olvTcClicked.Id) > 0;
                        tcPowerOnToolStripMenuItem.Enabled = IsAuthorizedControl(tcPowerOnToolStripMenuItem.Name) && (!olvTcClicked.Alive);

                        tcTakeOwnershipToolStripMenuItem.Visible = olvTcClicked.AgentType == AgentType.SmodTC;
                        tcTakeOwnershipToolStripMenuItem.Enabled = IsAuthorizedControl(tcTakeOwnershipToolStripMenuItem.Name) &&
                                                                   (ModifierKeys == Keys.Shift || (olvTcClicked.Alive && (!olvTcClicked.Authorized)));

                        tcAddTaskToolStripMenuItem.Enabled = IsAuthorizedControl(tcAddTaskToolStripMenuItem.Name) && olvTcClicked.Authorized;
                        tcEditTaskToolStripMenuItem.Enabled = IsAuthorizedControl(tcEditTaskToolStripMenuItem.Name) && olvTcClicked.Authorized;

                        if (olvTcClicked.AgentType == AgentType.SmodTC || olvTcClicked.AgentType == AgentType.SmodTCIBR)
                        {
                            tcEWFToolStripMenuItem.Visible = true;

                            if (olvTcClicked.Alive && olvTcClicked.EWFState != EWFState.NotAvailable)
                            {
                                tcEWFToolStripMenuItem.Enabled = olvTcClicked.Authorized;
                                tcCommitEWFToolStripMenuItem.Visible = tcEwfToolStripSeparator1.Visible = !olvTcClicked.WindowsVersion.IsWin10OrLater;

                                if (olvTcClicked.EWFState == EWFState.Enabled)
                                {
                                    tcDisableEWFToolStripMenuItem.Enabled = IsAuthorizedControl(tcDisableEWFToolStripMenuItem.Name) && olvTcClicked.Authorized;
                                    tcCommitEWFToolStripMenuItem.Enabled = IsAuthorizedControl(tcCommitEWFToolStripMenuItem.Name) && olvTcClicked.Authorized && !olvTcClicked.WindowsVersion.IsWin10OrLater;
                                }
                                else
                                {
                                    tcEnableEWFToolStripMenuItem.Enabled = IsAuthorizedControl(tcEnableEWFToolStripMenuItem.Name) && olvTcClicked.Authorized;
                                }
                            }
                        }

                        tcRecoveryToolStripMenuItem.Enabled = !olvTcClicked.Locked;
                        tcBackupRestoreToolStripMenuItem.Enabled = IsAuthorizedControl(tcBackupRestoreToolStripMenuItem.Name) && !olvTcClicked.Locked;

                        //look for device's record in the recovery list
                        if (rcvClientList.Any(x => olvTcClicked.MAC.EqualsIgnoreCase(x.MAC) && x.PXE))
                            tcDisableRecoveryToolStripMenuItem.Enabled = IsAuthorizedControl(tcDisableRecoveryToolStripMenuItem.Name);

                        if (olvTcClicked.AgentType == AgentType.SmodTC || olvTcClicked.AgentType == AgentType.SmodTCIBR)
                        {
                            tcCloneImageToolStripMenuItem.Visible = true;
                            tcCloneImageToolStripMenuItem.Enabled = IsAuthorizedControl(tcCloneImageToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.Authorized && !olvTcClicked.Locked;

                            tcDeployImageToolStripMenuItem.Visible = true;
                            tcDeployImageToolStripMenuItem.Enabled = IsAuthorizedControl(tcDeployImageToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.Authorized && !olvTcClicked.Locked;

                            tcRecoveryAdvancedToolStripSeparator.Visible = true;
                            tcRecoveryAdvancedToolStripMenuItem.Visible = true;
                            tcRecoveryAdvancedToolStripMenuItem.Enabled = olvTcClicked.Alive && olvTcClicked.Authorized;
                            tcEnablePxeRelayToolStripMenuItem.Visible = true;
                            tcEnablePxeRelayToolStripMenuItem.Enabled = IsAuthorizedControl(tcEnablePxeRelayToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.Authorized;
                            tcEnablePxeRelayToolStripMenuItem.Checked = olvTcClicked.PXERelayEnabled;
                        }

                        tcSystemToolStripMenuItem.Enabled = olvTcClicked.Alive && olvTcClicked.Authorized && !olvTcClicked.Locked;
                        tcRebootToolStripMenuItem.Enabled = IsAuthorizedControl(tcRebootToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.Authorized && !olvTcClicked.Locked;
                        tcShutdownToolStripMenuItem.Enabled = IsAuthorizedControl(tcShutdownToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.Authorized && !olvTcClicked.Locked;

                        //Smod Windows agents only
                        if (olvTcClicked.AgentType == AgentType.SmodTC || olvTcClicked.AgentType == AgentType.SmodTCIBR)
                        {
                            tcLogOffToolStripMenuItem.Visible = true;
                            tcLogOffToolStripMenuItem.Enabled = IsAuthorizedControl(tcLogOffToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.Authorized && !olvTcClicked.Locked;
                            tcWinAdminToolStripMenuItem.Visible = true;
                            tcWinAdminToolStripMenuItem.Enabled = true;
                            tcWinSetAdminPassToolStripMenuItem.Visible = true;
                            tcWinSetAdminPassToolStripMenuItem.Enabled = IsAuthorizedControl(tcWinSetAdminPassToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.Authorized && !olvTcClicked.Locked;
                            tcWinAutologonToolStripMenuItem.Visible = true;
                            tcWinAutologonToolStripMenuItem.Enabled = IsAuthorizedControl(tcWinAutologonToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.Authorized && !olvTcClicked.Locked;

                            tcWinUpdateManageToolStripMenuItem.Visible = true;
                            tcWinUpdateManageToolStripMenuItem.Enabled = IsAuthorizedControl(tcWinUpdateManageToolStripMenuItem.Name);

                            tcWinUpdateExecuteToolStripMenuItem.Visible = true;
                            tcWinUpdateExecuteToolStripMenuItem.Enabled = IsAuthorizedControl(tcWinUpdateExecuteToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.Authorized && !olvTcClicked.Locked;

                            tcWinVncPromptToolStripMenuItem.Visible = true;
                            tcWinVncPromptToolStripMenuItem.Enabled = IsAuthorizedControl(tcWinVncPromptToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.Authorized && !olvTcClicked.Locked;

                            tcWinVncPromptToolStripMenuItem.Checked = olvTcClicked.VNCPromptEnabled;

                            tcWinRdpConnectToolStripMenuItem.Visible = true;
                            tcWinRdpConnectToolStripMenuItem.Enabled = IsAuthorizedControl(tcWinRdpConnectToolStripMenuItem.Name);

                            tcWinAdminToolStripSeparator2.Visible = true;
                            tcWinProcessesToolStripMenuItem.Visible = true;
                            tcWinProcessesToolStripMenuItem.Enabled = IsAuthorizedControl(tcWinProcessesToolStripMenuItem.Name) && olvTcClicked.Alive;
                            tcWinSysDriveToolStripMenuItem.Visible = true;

                            tcWinSysDriveToolStripMenuItem.Enabled = olvTcClicked.Alive && olvTcClicked.Authorized && !olvTcClicked.UsingWsRelay;
                            tcWinSysDriveToolStripMenuItem.ToolTipText = olvTcClicked.UsingWsRelay ? "Cannot browse system drives of secure connected devices." : string.Empty;
                        }

                        tcConfigToolStripMenuItem.Visible = olvTcClicked.Platform != ClientPlatform.X86;
                        tcConfigToolStripMenuItem.Enabled = olvTcClicked.Platform != ClientPlatform.X86 && olvTcClicked.Authorized;

                        tcEditCfgToolStripMenuItem.Enabled = (IsAuthorizedControl(tcEditCfgToolStripMenuItem.Name) && olvTcClicked.Platform != ClientPlatform.X86 && olvTcClicked.Authorized) &&
                                                             authorizeConfigMenu && !olvTcClicked.Locked;
                        tcRetrieveCfgToolStripMenuItem.Enabled = IsAuthorizedControl(tcRetrieveCfgToolStripMenuItem.Name) && olvTcClicked.Platform != ClientPlatform.X86 && olvTcClicked.Alive && !olvTcClicked.Locked;
                        tcSendCfgToolStripMenuItem.Enabled = (IsAuthorizedControl(tcSendCfgToolStripMenuItem.Name) && olvTcClicked.Platform != ClientPlatform.X86 && olvTcClicked.Authorized) &&
                                                             authorizeConfigMenu && olvTcClicked.Alive && !olvTcClicked.Locked;

                        tcDeleteCfgToolStripMenuItem.Enabled = (IsAuthorizedControl(tcDeleteCfgToolStripMenuItem.Name) && olvTcClicked.Platform != ClientPlatform.X86) &&
                                                               authorizeConfigMenu && !olvTcClicked.Locked;

                        if (olvTcClicked.Platform != ClientPlatform.X86)
                        {
                            tcFactoryConfigToolStripSeparator.Visible = true;
                            tcFactoryCfgToolStripMenuItem.Visible = true;
                            tcFactoryCfgToolStripMenuItem.Enabled = IsAuthorizedControl(tcFactoryCfgToolStripMenuItem.Name) && olvTcClicked.Alive && !olvTcClicked.Locked;
                        }

                        if (olvTcClicked.Platform == ClientPlatform.ARMV7 || olvTcClicked.Platform == ClientPlatform.ARM)
                        {
                            tcCfgToolStripSeparator1.Visible = true;
                            tcCloneCfgToolStripMenuItem.Visible = true;
                            tcCloneCfgToolStripMenuItem.Enabled = IsAuthorizedControl(tcCloneCfgToolStripMenuItem.Name) && !olvTcClicked.Locked;
                            tcGenCfgTemplateToolStripMenuItem.Visible = true;
                            tcGenCfgTemplateToolStripMenuItem.Enabled = IsAuthorizedControl(tcGenCfgTemplateToolStripMenuItem.Name) && !olvTcClicked.Locked;
                            tcApplyCfgTemplateToolStripMenuItem.Visible = true;
                            tcApplyCfgTemplateToolStripMenuItem.Enabled = IsAuthorizedControl(tcApplyCfgTemplateToolStripMenuItem.Name) && !olvTcClicked.Locked;
                            tcRemoveCfgOverridesToolStripMenuItem.Visible = olvTcClicked.SupportsXmlConfig;
                            tcRemoveCfgOverridesToolStripMenuItem.Enabled = IsAuthorizedControl(tcRemoveCfgOverridesToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.SupportsXmlConfig && !olvTcClicked.Locked;

                            tcManageCfgTemplatesToolStripMenuItem.Visible = true;
                            tcManageCfgTemplatesToolStripMenuItem.Enabled = IsAuthorizedControl(tcManageCfgTemplatesToolStripMenuItem.Name);
                        }

                        //IBR/BTLess thin clients REQUIRE auto-naming be set up so they CAN be identified. Allow this
                        //to be available on regular PC platforms to use for serial devices.
                        if (olvTcClicked.Platform == ClientPlatform.ARMV7 || (olvTcClicked.Platform == ClientPlatform.ARM && olvTcClicked.AgentType == AgentType.BTLessAgent) ||
                            olvTcClicked.Platform == ClientPlatform.X86)
                        {
                            tcManageAutoNamingToolStripMenuItem.Enabled = IsAuthorizedControl(tcManageAutoNamingToolStripMenuItem.Name);
                            tcEditAutoNamingEntryToolStripMenuItem.Visible = true;
                            tcEditAutoNamingEntryToolStripMenuItem.Enabled = IsAuthorizedControl(tcEditAutoNamingEntryToolStripMenuItem.Name);
                        }

                        //if smod agent/smod windows agent, then available
                        if (olvTcClicked.AgentType == AgentType.SmodTC || olvTcClicked.AgentType == AgentType.SmodTCIBR)
                        {
                            tcXtaUpdateToolStripMenuItem.Visible = true;
                            tcXtaPackagesToolStripMenuItem.Enabled = IsAuthorizedControl(tcXtaPackagesToolStripMenuItem.Name);
                            tcXtaInstallSpecificToolStripMenuItem.Enabled = IsAuthorizedControl(tcXtaInstallSpecificToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.Authorized && !olvTcClicked.Locked;
                            tcXtaInstallLatestToolStripMenuItem.Enabled = IsAuthorizedControl(tcXtaInstallLatestToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.Authorized && !olvTcClicked.Locked;
                        }

                        if (olvTcClicked.Platform == ClientPlatform.ARMV7 || olvTcClicked.Platform == ClientPlatform.ARM)
                        {
                            //ARM (BTLess) device support
                            tcFirmwareUpdateToolStripMenuItem.Visible = true;
                            tcFirmwareUpdateToolStripMenuItem.Enabled = IsAuthorizedControl(tcFirmwareUpdateToolStripMenuItem.Name) &&
                                olvTcClicked.Alive && !olvTcClicked.Locked;
                        }

                        if (ConsoleSettings.Instance.ShowBiosOperations && olvTcClicked.Platform == ClientPlatform.ARMV7)
                        {
                            tcBiosUpdateToolStripMenuItem.Visible = tcBiosUpdateToolStripMenuItem.Enabled = IsAuthorizedControl(tcBiosUpdateToolStripMenuItem.Name);
                            tcBiosManagePackagesToolStripMenuItem.Visible = tcBiosManagePackagesToolStripMenuItem.Enabled = IsAuthorizedControl(tcBiosManagePackagesToolStripMenuItem.Name);
                            tcBiosFlashToolStripMenuItem.Visible = IsAuthorizedControl(tcBiosFlashToolStripMenuItem.Name);
                            tcBiosFlashToolStripMenuItem.Enabled = IsAuthorizedControl(tcBiosFlashToolStripMenuItem.Name) && olvTcClicked.Alive && !olvTcClicked.Locked && !olvTcClicked.BiosModel.IsEmpty();

                            if (olvTcClicked.BiosModel.IsEmpty())
                            {
                                tcBiosFlashToolStripMenuItem.Text = "Flash BIOS (unsupported firmware)";
                            }
                            else
                            {
                                tcBiosFlashToolStripMenuItem.Text = "Flash BIOS";
                            }
                        }

                        if (olvTcClicked.Platform == ClientPlatform.ARMV7 && ParseInfoStringValue(olvTcClicked, "SupportsDownloadLogs").ToLower() == "true")
                        {
                            tcDownloadLogsToolStripMenuItem.Visible = true;
                            tcDownloadLogsToolStripMenuItem.Enabled = IsAuthorizedControl(tcDownloadLogsToolStripMenuItem.Name) && olvTcClicked.Alive && !olvTcClicked.Locked;
                        }

                        if (ConsoleSettings.Instance.ShowDebugMenuItems && olvTcClicked.Platform == ClientPlatform.ARMV7)
                        {
                            tcSSHToolStripMenuItem.Visible = tcSSHToolStripMenuItem.Enabled = IsAuthorizedControl(tcVNCToolStripMenuItem.Name);
                            tcWebCgiToolStripMenuItem.Visible = tcWebCgiToolStripMenuItem.Enabled = IsAuthorizedControl(tcVNCToolStripMenuItem.Name);
                        }

                        if (olvTcClicked.Platform == ClientPlatform.X86 || olvTcClicked.Platform == ClientPlatform.ARMV7 ||
                            (olvTcClicked.Platform == ClientPlatform.ARM && olvTcClicked.AgentType == AgentType.BTLessAgent))
                        {
                            tcRenameToolStripMenuItem.Enabled = IsAuthorizedControl(tcRenameToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.Authorized && !olvTcClicked.Locked;
                        }
                    }
                    else if (tcObjectListView.SelectedObjects.Count > 1)
                    {
                        string lastModel = string.Empty;

                        foreach (ThinClient tc in tcObjectListView.SelectedObjects)
                        {
                            if (tc != null)
                            {
                                if (tc.Alive)
                                {
                                    enableTakeOwnership = true;
                                }
                                else
                                {
                                    anyUnauthorized = true;
                                    singleDeviceSelected = false;
                                }

                                if (tc.Platform == ClientPlatform.X86)
                                {
                                    linuxSelected = false;
                                }
                                else
                                {
                                    multipleDevicesType = false;
                                }

                                if (tc.Platform != ClientPlatform.ARMV7)
                                {
                                    anySelected = false;
                                }

                                if (tc.Platform == ClientPlatform.ARM)
                                    selectedToSpecs = false;
                                else
                                    miscSelected = false;

                                if (tc.Authorized)
                                {
                                    enableSystem = true;
                                }
                                else
                                {
                                    anyAlive = true;
                                    allowed = false;
                                }

                                //If any EWF states are not equal
                                if (olvTcClicked.EWFState != tc.EWFState)
                                {
                                    multipleDevices = false;
                                }

                                if (0 >= rem.ConfigGroup_FindThinClientGroupId(tc.Id))
                                {
                                    allConfigGrouped = false;
                                }

                                //any locked device disables shutdown/reboot menu options
                                if (tc.Locked)
                                    anyLockedClients = true;

                                //can only send/retrieve/clone config of devices with the same model;
                                //a BTLess device may not clone a Clint device for example; if any
                                //devices have a different model than the last, throw out cloneability
                                if (lastModel.IsEmpty())
                                {
                                    lastModel = tc.Model;
                                }
                                else if (!lastModel.EqualsIgnoreCase(tc.Model))
                                {
                                    multipleModels = false;
                                }

                                if (tc.SupportsXmlConfig)
                                    anyXmlConfigDevices = true;
                            }
                            else
                            {
                                singleDeviceSelected = false;
                                multipleDevicesType = false;
                                anySelected = false;
                                miscSelected = false;
                                allowed = false;
                                multipleDevices = false;
                                break;
                            }
                        }

                        tcPowerOnToolStripMenuItem.Enabled = IsAuthorizedControl(tcPowerOnToolStripMenuItem.Name) && anyUnauthorized;

                        tcTakeOwnershipToolStripMenuItem.Visible = multipleDevicesType;
                        tcTakeOwnershipToolStripMenuItem.Enabled = IsAuthorizedControl(tcTakeOwnershipToolStripMenuItem.Name) && (ModifierKeys == Keys.Shift || (enableTakeOwnership && anyAlive));
                        tcAddTaskToolStripMenuItem.Enabled = IsAuthorizedControl(tcAddTaskToolStripMenuItem.Name) && allowed;

                        tcEWFToolStripMenuItem.Visible = multipleDevicesType;

                        if (singleDeviceSelected && allowed && multipleDevices && olvTcClicked.EWFState != EWFState.NotAvailable)
                        {
                            tcEWFToolStripMenuItem.Enabled = true;

                            if (olvTcClicked.EWFState == EWFState.Enabled)
                            {
                                tcDisableEWFToolStripMenuItem.Enabled = IsAuthorizedControl(tcDisableEWFToolStripMenuItem.Name);
                                tcCommitEWFToolStripMenuItem.Enabled = IsAuthorizedControl(tcCommitEWFToolStripMenuItem.Name);
                            }
                            else
                            {
                                tcEnableEWFToolStripMenuItem.Enabled = IsAuthorizedControl(tcEnableEWFToolStripMenuItem.Name);
                            }
                        }

                        tcRecoveryToolStripMenuItem.Enabled = true;

                        if (multipleDevicesType)
                        {
                            tcCloneImageToolStripMenuItem.Visible = true;
                            tcCloneImageToolStripMenuItem.Enabled = false;
                            tcDeployImageToolStripMenuItem.Visible = true;
                            tcDeployImageToolStripMenuItem.Enabled = IsAuthorizedControl(tcDeployImageToolStripMenuItem.Name) && singleDeviceSelected && allowed;
                        }

                        //enable backup/restore, let modal dialog control which clients get affected
                        tcBackupRestoreToolStripMenuItem.Enabled = IsAuthorizedControl(tcBackupRestoreToolStripMenuItem.Name);

                        //Any record in the recovery list is an attempt to disable PXE recovery
                        foreach (ThinClient tc in tcObjectListView.SelectedObjects)
                        {
                            if (rcvClientList.Any(x => tc.MAC.EqualsIgnoreCase(x.MAC) && x.PXE))
                            {
                                tcDisableRecoveryToolStripMenuItem.Enabled = IsAuthorizedControl(tcDisableRecoveryToolStripMenuItem.Name);
                                break;
                            }
                        }

                        tcSystemToolStripMenuItem.Enabled = enableTakeOwnership && enableSystem;
                        tcRebootToolStripMenuItem.Enabled = IsAuthorizedControl(tcRebootToolStripMenuItem.Name) && enableTakeOwnership && !anyLockedClients;
                        tcShutdownToolStripMenuItem.Enabled = IsAuthorizedControl(tcShutdownToolStripMenuItem.Name) && enableTakeOwnership && !anyLockedClients;

                        if (multipleDevicesType)
                        {
                            tcLogOffToolStripMenuItem.Visible = true;
                            tcLogOffToolStripMenuItem.Enabled = IsAuthorizedControl(tcLogOffToolStripMenuItem.Name) && singleDeviceSelected && allowed;
                            tcWinAdminToolStripMenuItem.Visible = true;
                            tcWinAdminToolStripMenuItem.Enabled = true;
                            tcWinSetAdminPassToolStripMenuItem.Visible = true;
                            tcWinSetAdminPassToolStripMenuItem.Enabled = IsAuthorizedControl(tcWinSetAdminPassToolStripMenuItem.Name) && singleDeviceSelected && allowed;
                            tcWinAutologonToolStripMenuItem.Visible = true;
                            tcWinAutologonToolStripMenuItem.Enabled = IsAuthorizedControl(tcWinAutologonToolStripMenuItem.Name) && singleDeviceSelected && allowed;

                            tcWinUpdateManageToolStripMenuItem.Visible = true;
                            tcWinUpdateManageToolStripMenuItem.Enabled = IsAuthorizedControl(tcWinUpdateManageToolStripMenuItem.Name);
                            tcWinUpdateExecuteToolStripMenuItem.Visible = true;
                            tcWinUpdateExecuteToolStripMenuItem.Enabled = IsAuthorizedControl(tcWinUpdateExecuteToolStripMenuItem.Name) && singleDeviceSelected && allowed;

                            tcWinVncPromptToolStripMenuItem.Visible = true;
                            tcWinVncPromptToolStripMenuItem.Enabled = IsAuthorizedControl(tcWinVncPromptToolStripMenuItem.Name) && singleDeviceSelected && allowed;
                            tcWinVncPromptToolStripMenuItem.Checked = (singleDeviceSelected && allowed && olvTcClicked.VNCPromptEnabled);

                            tcWinRdpConnectToolStripMenuItem.Visible = true;
                            tcWinRdpConnectToolStripMenuItem.Enabled = false;

                            tcWinAdminToolStripSeparator2.Visible = true;
                            tcWinSysDriveToolStripMenuItem.Visible = true;
                            tcWinSysDriveToolStripMenuItem.Enabled = IsAuthorizedControl(tcWinSysDriveToolStripMenuItem.Name) && olvTcClicked.Alive && olvTcClicked.Authorized;
                        }

                        tcConfigToolStripMenuItem.Visible = !multipleDevicesType;
                        tcConfigToolStripMenuItem.Enabled = linuxSelected && allowed;
                        tcEditCfgToolStripMenuItem.Enabled = false;
                        tcRetrieveCfgToolStripButton.Enabled = IsAuthorizedControl(tcRetrieveCfgToolStripButton.Name) && linuxSelected && allowed && singleDeviceSelected;
                        tcSendCfgToolStripMenuItem.Enabled = IsAuthorizedControl(tcSendCfgToolStripMenuItem.Name) && linuxSelected && allowed && singleDeviceSelected && allConfigGrouped;

                        //allow extraction/package installation/refresh only for all devices of the same platform
                        if (multipleDevicesType)
                        {
                            tcXtaUpdateToolStripMenuItem.Visible = true;
                            tcXtaPackagesToolStripMenuItem.Enabled = IsAuthorizedControl(tcXtaPackagesToolStripMenuItem.Name);
                            tcXtaInstallSpecificToolStripMenuItem.Enabled = IsAuthorizedControl(tcXtaInstallSpecificToolStripMenuItem.Name) && singleDeviceSelected && allowed;
                            tcXtaInstallLatestToolStripMenuItem.Enabled = IsAuthorizedControl(tcXtaInstallLatestToolStripMenuItem.Name) && singleDeviceSelected && allowed;
                        }

                        if (linuxSelected)
                        {
                            tcRetrieveCfgToolStripMenuItem.Visible = true;
                            tcRetrieveCfgToolStripMenuItem.Enabled = IsAuthorizedControl(tcRetrieveCfgToolStripMenuItem.Name) && singleDeviceSelected;
                            tcFactoryConfigToolStripSeparator.Visible = true;
                            tcFactoryCfgToolStripMenuItem.Visible = true;
                            tcFactoryCfgToolStripMenuItem.Enabled = IsAuthorizedControl(tcFactoryCfgToolStripMenuItem.Name) && singleDeviceSelected;
                        }

                        if (anySelected)
                        {
                            tcRetrieveCfgToolStripMenuItem.Visible = true;
                            tcRetrieveCfgToolStripMenuItem.Enabled = IsAuthorizedControl(tcRetrieveCfgToolStripMenuItem.Name) && singleDeviceSelected;
                            tcCfgToolStripSeparator1.Visible = true;
                            tcCloneCfgToolStripMenuItem.Visible = true;
                            tcCloneCfgToolStripMenuItem.Enabled = IsAuthorizedControl(tcCloneCfgToolStripMenuItem.Name) && multipleModels;
                            tcGenCfgTemplateToolStripMenuItem.Visible = true;
                            tcGenCfgTemplateToolStripMenuItem.Enabled = false;
                            tcApplyCfgTemplateToolStripMenuItem.Visible = true;
                            tcApplyCfgTemplateToolStripMenuItem.Enabled = IsAuthorizedControl(tcApplyCfgTemplateToolStripMenuItem.Name) && multipleModels;
                            tcRemoveCfgOverridesToolStripMenuItem.Visible = anyXmlConfigDevices;
                            tcRemoveCfgOverridesToolStripMenuItem.Enabled = IsAuthorizedControl(tcRemoveCfgOverridesToolStripMenuItem.Name) && enableTakeOwnership;
                            tcManageCfgTemplatesToolStripMenuItem.Visible = true;
                            tcManageCfgTemplatesToolStripMenuItem.Enabled = IsAuthorizedControl(tcManageCfgTemplatesToolStripMenuItem.Name);

                            tcFirmwareUpdateToolStripMenuItem.Visible = true;
                            tcFirmwareUpdateToolStripMenuItem.Enabled = IsAuthorizedControl(tcFirmwareUpdateToolStripMenuItem.Name) &&
                                multipleModels && singleDeviceSelected;
                        }

                        if (miscSelected)
                        {
                            tcRetrieveCfgToolStripMenuItem.Visible = true;
                            tcRetrieveCfgToolStripMenuItem.Enabled = IsAuthorizedControl(tcRetrieveCfgToolStripMenuItem.Name) && singleDeviceSelected;
                            tcCfgToolStripSeparator1.Visible = true;
                            tcCloneCfgToolStripMenuItem.Visible = true;
                            tcCloneCfgToolStripMenuItem.Enabled = IsAuthorizedControl(tcCloneCfgToolStripMenuItem.Name) && multipleModels;
                            tcGenCfgTemplateToolStripMenuItem.Visible = true;
                            tcGenCfgTemplateToolStripMenuItem.Enabled = false;
                            tcApplyCfgTemplateToolStripMenuItem.Visible = true;
                            tcApplyCfgTemplateToolStripMenuItem.Enabled = IsAuthorizedControl(tcApplyCfgTemplateToolStripMenuItem.Name) && multipleModels;
                            tcManageCfgTemplatesToolStripMenuItem.Visible = true;
                            tcManageCfgTemplatesToolStripMenuItem.Enabled = IsAuthorizedControl(tcManageCfgTemplatesToolStripMenuItem.Name);

                            tcFirmwareUpdateToolStripMenuItem.Visible = true;
                            tcFirmwareUpdateToolStripMenuItem.Enabled = IsAuthorizedControl(tcFirmwareUpdateToolStripMenuItem.Name) &&
                                multipleModels && singleDeviceSelected;
                        }

                        tcEditAutoNamingEntryToolStripMenuItem.Visible = true;
                        tcEditAutoNamingEntryToolStripMenuItem.Enabled = IsAuthorizedControl(tcEditAutoNamingEntryToolStripMenuItem.Name) && selectedToSpecs;

                        if (olvTcClicked.Platform == ClientPlatform.X86 || olvTcClicked.Platform == ClientPlatform.ARMV7 ||
                            (olvTcClicked.Platform == ClientPlatform.ARM && olvTcClicked.AgentType == AgentType.BTLessAgent))
                        {
                            tcRenameToolStripMenuItem.Enabled = IsAuthorizedControl(tcRenameToolStripMenuItem.Name) && singleDeviceSelected && allowed;
                        }
                    }
                }

                return;
            }
            catch
            {
                return;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }
        #endregion
        #endregion
    }
}
