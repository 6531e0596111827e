using System;
using Brimelio.Manager.Common;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.Remoting;
using Brimelio.Manager.Toolkit;
using System.ServiceModel;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Contains all client related remote procedure calls
    /// and helper functions to invoke them.
    /// </summary>
    public partial class RemoteCalls
    {
        private const int POOL_SIZE = 5;
        private const int BiosPasswordMaxLengthProduction = 32;
        private const int BiosPasswordMaxLengthLegacy = 10;
        private const string MsgValidatingSignedFirmware = "Validating signed firmware '{0}' before upgrade...";
        private const string MsgFirmwareValidatedSuccessfully = "Firmware '{0}' validated successfully.";
        private const string MsgFirmwareValidationFailed = "Firmware validation failed: {0}";

        /// <summary>
        /// Only Windows clients are handled. Any other platform throws before the operation record is
        /// touched. password and setPassword go unchanged to XtcAgentManager.TakeOwnership.
        /// </summary>
        public static bool TakeOwnership(MgrRPCOperation op, ThinClient tc, string password = "", bool setPassword = false)
        {
            bool bRes = true;

            if (tc.Platform == ClientPlatform.Windows)
            {
                // Update status
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS, "Taking ownership of '{0}'...", tc.Name);

                // After this call the client is re-registered by its IP whether ownership
                // succeeded or not. The registration result never changes bRes.
                bRes = XtcAgentManager.TakeOwnership(op.TcId, password, true, setPassword);

                if (bRes)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully taken ownership of '{0}'.", tc.Name);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to take ownership of '{0}'.", tc.Name);
                }

                // Re-register
                XtcAgentManager.Register(AgentConnections.GetIpString(op.TcId), true);

            }
            else
            {
                throw new InvalidOperationException(string.Format("Take Ownership operation is not supported on {0} client '{1}'.", EnumHelper.GetDisplayName(tc.Platform), tc.Name));
            }

            return bRes;
        }

        /// <summary>
        /// Attempts to install a firmware image using the specified ThinClientOperation.
        /// </summary>
        /// <param name="op">The operation parameters.</param>
        /// <param name="overwriteExisting">Whether or not to overwrite an existing image.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool FirmwareInstall(MgrRPCOperation op, string fwFileName, bool overwriteExisting)
        {
            bool bRes = true;

            // MessageInfo is set before the status update and stays set even when the install
            // fails. No client is passed in, so op.TcId is not read here.
            op.MessageInfo = "Firmware: " + fwFileName;

            // Update status
            DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                "Installing firmware '{0}'...", fwFileName);

            bRes = Firmware.InstallFirmware(fwFileName, overwriteExisting);

            if (bRes)
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId, 
                    "Successfully installed firmware '{0}'.", fwFileName);
            }
            else
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId,
                    "Failed to install firmware '{0}'.", fwFileName);
            }

            return bRes;
        }

        /// <summary>
        /// Attempts to wake the computer using the specified MgrRPCOperation.
        /// </summary>
        /// <param name="op">The operation parameters.</param>
        /// <param name="tc">The ThinClient for the specified operation.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool Wake(MgrRPCOperation op, ThinClient tc)
        {
            // Update status
            DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                "Sending WOL packet to '{0}'...", tc.Name);

            // There is no tc.Alive or platform check. The packet goes to the MAC and last known IP
            // whatever state the client is in.
            bool bRes = Brimelio.Manager.Server.TC.WakeOnLan.Send(tc.MAC, tc.LastIP);

            // WOL has no reply so simply check if the packet was sent
            if (bRes)
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully sent WOL packet.");
                return bRes;
            }

            DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to send WOL packet.");

            return bRes;
        }

        /// <summary>
        /// Attempts to downlaod system logs from the specified ThinClient.
        /// </summary>
        /// <param name="op">The operation parameters.</param>
        /// <param name="tc">The specified ThinClient to retrieve logs from.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool DownloadLogs(MgrRPCOperation op, ThinClient tc, string filename)
        {
            bool bRes = true;

            // When tc.Alive is false, no status update or agent call happens. bRes stays true, so
            // the success message below is recorded.
            if (tc.Alive)
            {
                // Update status
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                "Downloading logs from {0} ...", tc.Name);

                // Only OBDEREN agents can download logs. Any other agent throws after the InProgress
                // status was written, and no failure message is added. filename is passed through
                // unchanged.
                if (tc.AgentType == AgentType.OBDEREN)
                {
                    bRes = ObderenAgentManager.DownloadLogs(tc, filename);
                }
                else
                {
                    throw new InvalidOperationException(string.Format("Downloading logs operation is not supported on {0} client '{1}'.", EnumHelper.GetDisplayName(tc.Platform), tc.Name));
                }
            }

            if (bRes)
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully downloaded logs from '{0}'.", tc.Name);
            }
            else
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to download logs from '{0}'.", tc.Name);
            }

            return bRes;
        }

        /// <summary>
        /// Attempts to display system message remotely using the 
        /// specified ThinClientOperation.
        /// </summary>
        /// <param name="op">The operation parameters.</param>
        /// <param name="tc">The ThinClient.</param>
        /// <param name="type">The message type.</param>
        /// <param name="title">The message title.</param>
        /// <param name="content">The message content.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool DisplayRemoteMessage(MgrRPCOperation op, ThinClient tc, string type, string title, string content)
        {
            bool bRes = true;

            // No status or message is written to the operation record on any path. A client that
            // is not alive returns true without an agent call.
            if (tc.Alive)
            {
                if (tc.AgentType == AgentType.OBDEREN)
                {
                    bRes = ObderenAgentManager.DisplayRemoteMessage(tc, type, title, content);
                }
                else
                {
                    throw new InvalidOperationException(string.Format("Remote message display is not supported on {0} client '{1}'.", EnumHelper.GetDisplayName(tc.Platform), tc.Name));
                }
            }

            return bRes;
        }

        /// <summary>
        /// Attempts to configure the client to boot from the network the
        /// next time the os starts using the specified ThinClientOperation.
        /// </summary>
        /// <param name="op">The operation parameters.</param>
        /// <param name="tc">The ThinClient.</param>
        /// <param name="reboot">Boolean value to indicate whether to reboot also.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool SetForRecovery(MgrRPCOperation op, ThinClient tc, bool reboot = true)
        {
            bool bRes = true;

            // As in DownloadLogs, a client that is not alive gets no agent call, keeps bRes true
            // and gets the success message.
            if (tc.Alive)
            {
                // Update status
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                    "Setting '{0}' for PXE recovery boot...", tc.Name);

                if (tc.AgentType == AgentType.XTC)
                {
                    bRes = XtcAgentManager.SetForRecovery(op.TcId, reboot);
                }
                else if (tc.AgentType == AgentType.OBDEREN)
                {
                    bRes = ObderenAgentManager.SetForRecovery(op.TcId, reboot);
                }
                else if (tc.AgentType == AgentType.WinCM || tc.AgentType == AgentType.LinuxCM)
                {
                    // CM agents are given no reboot flag, so the reboot argument has no effect for
                    // them.
                    bRes = CMAgentManager.SetForRecovery(op.TcId);
                }
                else if (tc.AgentType == AgentType.WTC)
                {
                    // WTC clients get a SystemShutdown call with reboot forced to true, and the
                    // reboot argument is not used.
                    bRes = WtcAgentManager.SystemShutdown(op.TcId, true);
                }
                else if (tc.AgentType == AgentType.GaldaVio)
                {
                    bRes = GaldaVioAgentManager.SetForRecovery(op.TcId, reboot);
                }
                else
                {
                    throw new InvalidOperationException(string.Format("Set For Recovery operation is not supported on {0} client '{1}'.", EnumHelper.GetDisplayName(tc.Platform), tc.Name));
                }
            }

            if (bRes)
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully set '{0}' for PXE recovery boot.", tc.Name);
            }
            else
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to set '{0}' for PXE recovery boot.", tc.Name);
            }

            return bRes;
        }

        /// <summary>
        /// Attempts to start the shdowing service using the specified 
        /// ThinClientOperation.
        /// </summary>
        /// <param name="op">The operation parameters.</param>
        /// <param name="tc">The ThinClient.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool StartShadowing(MgrRPCOperation op, ThinClient tc)
        {
            bool bRes = true;
            // The caller is WcfCallerCheck's caller in WcfSecurityMode None, else the Windows identity of
            // the call's security context, which is null outside such a call, so this method must run
            // inside one or this line throws. It is read before the status update, so that failure
            // leaves the record untouched.
            string strUsername = (WcfCallerCheck.Caller ?? ServiceSecurityContext.Current.WindowsIdentity).Name;

            // Update status
            DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                "Starting shadowing services on '{0}'...", tc.Name);

            // Dispatch is by platform first. On LinuxTC every non-OBDEREN agent goes to CMAgentManager
            // with false. WinCE always goes to CMAgentManager with true, whatever the agent type.
            if (tc.Platform == ClientPlatform.LinuxTC)
            {
                if (tc.AgentType == AgentType.OBDEREN)
                {
                    bRes = ObderenAgentManager.StartShadowing(op.TcId);
                }
                else
                {
                    bRes = CMAgentManager.StartShadowing(op.TcId, false);
                }
            }
            else if (tc.Platform == ClientPlatform.WinCE)
            {
                bRes = CMAgentManager.StartShadowing(op.TcId, true);
            }
            else
            {
                // This throw comes after the InProgress status was written, so the record keeps
                // the start text and no failure message is added.
                throw new InvalidOperationException(string.Format("Start Shaadowing operation is not supported on {0} client '{1}'.", EnumHelper.GetDisplayName(tc.Platform), tc.Name));

            }

            // An empty identity name skips the audit entry. The same check below decides whether
            // the operation message ends with " (name)".
            if (!strUsername.IsEmpty())
            {
                ServerLog.LogMessage("{0} started shadowing on {1}.", strUsername, tc.ToString());
            }           

            if (bRes)
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId, 
                    "Successfully started shadowing services on '{0}'.{1}", 
                    tc.Name,
                    !strUsername.IsEmpty() ? " (" + strUsername + ")" : string.Empty);
            }
            else
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId,
                    "Failed to start shadowing services on '{0}'.{1}",
                    tc.Name,
                    !strUsername.IsEmpty() ? " (" + strUsername + ")" : string.Empty);
            }

            return bRes;
        }

        /// <summary>
        /// Attempts to stop shadowing using the specified ThinClientOperation.
        /// </summary>
        /// <param name="op">The operation parameters.</param>
        /// <param name="tc">The ThinClient.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool StopShadowing(MgrRPCOperation op, ThinClient tc)
        {
            bool bRes = true;

            // Update status
            DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                "Stopping shadowing services on '{0}'...", tc.Name);

            // Same dispatch as StartShadowing. No caller identity is read here.
            if (tc.Platform == ClientPlatform.LinuxTC)
            {
                if (tc.AgentType == AgentType.OBDEREN)
                {
                    bRes = ObderenAgentManager.StopShadowing(op.TcId);
                }
                else
                {
                    bRes = CMAgentManager.StopShadowing(op.TcId, false);
                }
            }
            else if (tc.Platform == ClientPlatform.WinCE)
            {
                bRes = CMAgentManager.StopShadowing(op.TcId, true);
            }
            else
            {
                throw new InvalidOperationException(string.Format("Stop Shadowing operation is not supported on {0} client '{1}'.", EnumHelper.GetDisplayName(tc.Platform), tc.Name));

            }

            if (bRes)
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully stopped shadowing services on '{0}'.", tc.Name);
            }
            else
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to stop shadowing services on '{0}'.", tc.Name);
            }

            return bRes;
        }

        /// <summary>
        /// Attempts to configure the client for cloning using the specified 
        /// ThinClientOperation.
        /// </summary>
        /// <param name="op">The operation parameters.</param>
        /// <param name="tc">The ThinClient.</param>
        /// <param name="reboot">Boolean value to indicate whether to reboot also.</param>
        /// <param name="timeout">The operation timeout.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool Reseal(MgrRPCOperation op, ThinClient tc, bool reboot, int timeout)
        {
            bool bRes = true;

            // Windows only, always through the XTC manager. reboot and timeout are passed through
            // unchanged.
            if (tc.Platform == ClientPlatform.Windows)
            {
                // Update status
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                    "Resealing Windows system on '{0}' for cloning...", tc.Name);

                bRes = XtcAgentManager.Reseal(op.TcId, reboot, timeout);

                if (bRes)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully resealed Windows system on '{0}' for cloning.", tc.Name);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to reseal Windows system on '{0}' for cloning.", tc.Name);
                }

            }
            else
            {
                throw new InvalidOperationException(string.Format("Reseal operation is not supported on {0} client '{1}'.", EnumHelper.GetDisplayName(tc.Platform), tc.Name));
            }

            return bRes;
        }

        /// <summary>
        /// Attempts to reset the client to factory state using the specified 
        /// ThinClientOperation.
        /// </summary>
        /// <param name="op">The operation parameters.</param>
        /// <param name="removeCfg">Boolean value to indicate 
        /// whether to remove client configuraiton also.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool Factory(MgrRPCOperation op, ThinClient tc, bool removeCfg, bool fullReset = false)
        {
            bool bRes = true;
            // -1 is the "no config found" value that FindTcConfigId is compared against below.
            int iCfgId = -1;

            if (tc.Platform == ClientPlatform.LinuxTC || tc.Platform == ClientPlatform.WinCE)
            {
                // Update status
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                    "Resetting configuration on '{0}' to factory defaults...", tc.Name);

                // Determine the agent and issue the factory command
                if (tc.AgentType == AgentType.OBDEREN)
                {
                    // fullReset reaches only the OBDEREN agent. The WTC and CM resets take no options.
                    bRes = ObderenAgentManager.Factory(op.TcId, fullReset, false);
                }
                else if(tc.AgentType == AgentType.WTC)
                {
                    bRes = WtcAgentManager.Factory(op.TcId);
                }
                else
                {
                    // Any agent on LinuxTC or WinCE other than OBDEREN or WTC is sent to
                    // CMAgentManager.
                    bRes = CMAgentManager.Factory(op.TcId);
                }

                // Extended options are handled here
                if (bRes)
                {
                    // Config removal runs only after a successful reset. Its outcome is recorded
                    // only as a message, so bRes reflects the reset alone. The XML delete goes
                    // through ObderenAgentManager whatever tc.AgentType is.
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully reset configuration on '{0}' to factory defaults.", tc.Name);

                    // Has asset cfg been requested to be deleted
                    if (removeCfg)
                    {
                        // Are we using xml config
                        if (tc.SupportsXmlConfig)
                        {
                            // Delete the xml config
                            if (ObderenAgentManager.DeleteXmlConfig(tc))
                            {
                                DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully removed configuration for '{0}'.", tc.Name);
                            }
                            else
                            {
                                DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to remove configuration for '{0}'.", tc.Name);
                            }
                        }
                        else // We are using cfg file
                        {
                            // When no config id is found, nothing is deleted, and the removal
                            // message below is written in both cases.
                            if ((iCfgId = MgrGroupConfig.FindTcConfigId(op.TcId)) != -1)
                            {
                                MgrGroupConfig.DeleteGroup(iCfgId);
                            }

                            DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully removed configuration for '{0}'.", tc.Name);
                        }
                    }
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to reset configuration on '{0}' to factory defaults.", tc.Name);
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("Factory Default operation is not supported on {0} client '{1}'.", EnumHelper.GetDisplayName(tc.Platform), tc.Name));
            }

            return bRes;
        }

        /// <summary>
        /// Attempts to log off the desktop user using the specified 
        /// ThinClientOperation.
        /// </summary>
        /// <param name="op">The operation parameters.</param>
        /// <param name="bWait">True to wait for a ok/cancel from user otherwise false.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool LogoffActiveUser(MgrRPCOperation op, ThinClient tc, bool bWait)
        {
            bool bRes = true;

            if (tc.Platform == ClientPlatform.Windows)
            {
                // Update status
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                    "Logging off active user on '{0}'...", tc.Name);

                // On Windows a GaldaVio agent takes precedence. bWait reaches only the XTC agent.
                if (tc.AgentType == AgentType.GaldaVio)
                {
                    bRes = GaldaVioAgentManager.LogOffActiveUser(op.TcId);
                }
                else
                {
                    bRes = XtcAgentManager.LogOffActiveUser(op.TcId, bWait);
                }

                if (bRes)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully logged off active user on '{0}'.", tc.Name);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to logged off active user on '{0}'.", tc.Name);
                }

            }
            else
            {
                throw new InvalidOperationException(string.Format("Log Off User operation is not supported on {0} client '{1}'.", EnumHelper.GetDisplayName(tc.Platform), tc.Name));
            }

            return bRes;
        }

        /// <summary>
        /// Attempts to shutdown/reboot the client computer using the specified 
        /// ThinClientOperation.
        /// </summary>
        /// <param name="op">The operation parameters.</param>
        /// <param name="reboot">Boolean value to indicate whether we are rebooting or shutting down.</param>
        /// <param name="timeout">The operation timeout.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool SystemShutdown(MgrRPCOperation op, ThinClient tc, bool reboot, int timeout)
        {
            // A call with exactly four arguments binds to this overload rather than the one below,
            // because C# prefers the candidate that needs no default arguments. A three-argument
            // call can only reach the overload below.
            bool bRes = true;

            // Update status
            DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                "{0} '{1}'...", reboot ? "Rebooting" : "Shutting down", tc.Name);

            if (tc.AgentType == AgentType.XTC)
            {
                // timeout is used only by the XTC agent. The other agents receive only the reboot
                // flag.
                bRes = XtcAgentManager.SystemShutdown(op.TcId, reboot, timeout, false);
            }
            else if (tc.AgentType == AgentType.OBDEREN)
            {
                bRes = ObderenAgentManager.SystemShutdown(op.TcId, reboot);
            }
            else if (tc.AgentType == AgentType.WinCM || tc.AgentType == AgentType.LinuxCM)
            {
                bRes = CMAgentManager.SystemShutdown(op.TcId, reboot);
            }
            else if (tc.AgentType == AgentType.WTC)
            {
                bRes = WtcAgentManager.SystemShutdown(op.TcId, reboot);
            }
            else if (tc.AgentType == AgentType.GaldaVio)
            {
                bRes = GaldaVioAgentManager.SystemShutdown(op.TcId, reboot);
            }
            else
            {
                throw new InvalidOperationException(string.Format("Shutdown operation is not supported on {0} client '{1}'.", EnumHelper.GetDisplayName(tc.Platform), tc.Name));
            }

            // The offline wait decides the return value. For example, a command the agent accepted
            // followed by a timed-out wait returns false.
            if (bRes)
            {
                // If this is a ws relay client then use online/offline status else use ip
                if (tc.UsingWsRelay)
                {
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS, "Waiting for '{0}' to go offline...", tc.Name);

                    // Relay clients are tracked by client id with 120 passed as the limit. IP
                    // clients are tracked by tc.LastIP with 0 passed.
                    if ((bRes = MgrDiscovery.WaitForClientOffline(tc.Id, 120)) == false)
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId, "Timed out waiting for to '{0}' to go offline.", tc.Name);
                    }
                    else
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully {0} '{1}'.", reboot ? "rebooted" : "shutdown", tc.Name);
                    }
                }

                else
                {
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS, "Waiting for '{0}' to go offline...", tc.Name);

                    if ((bRes = MgrDiscovery.WaitForOffline(tc.LastIP, 0)) == false)
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId, "Timed out waiting for to '{0}' to go offline.", tc.Name);
                    }
                    else
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully {0} '{1}'.", reboot ? "rebooted" : "shutdown", tc.Name);
                    }
                }
            }
            else
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to {0} '{1}'.", reboot ? "reboot" : "shutdown", tc.Name);
            }

            return bRes;
        }

        /// <summary>
        /// Deferral is attempted only when canDefer is true or idlePeriod is positive.
        /// maxDeferralTime on its own does not trigger it. With all defaults this behaves like an
        /// immediate shutdown.
        /// </summary>
        public static bool SystemShutdown(MgrRPCOperation op, ThinClient tc, bool reboot, int timeout = 0, bool canDefer = false, int idlePeriod = 0, int maxDeferralTime = 0)
        {
            bool bRes = true;

            // Update status
            DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                "{0} '{1}'...", reboot ? "Rebooting" : "Shutting down", tc.Name);

            if (canDefer || idlePeriod > 0)
            {
                // Only OBDEREN agents that report SupportsDeferral, or whose PlatformName equals the
                // EmbeddedTC name, take the deferrable path.
                if (tc.AgentType == AgentType.OBDEREN && (tc.SupportsDeferral || tc.PlatformName.Equals(LinuxPlatform.EmbeddedTC.ToString())))
                {
                    // The deferrable path returns the manager's result directly. Neither the
                    // failure message nor the offline wait below runs for it. op.OperationId is
                    // handed over in place of those steps.
                    return ObderenAgentManager.DeferrableShutdown(op.TcId, op.OperationId, reboot, canDefer, timeout, idlePeriod, maxDeferralTime);
                }

                // All other clients fall back to an immediate shutdown after this warning.
                // canDefer, idlePeriod and maxDeferralTime are dropped, and timeout still reaches
                // only XTC.
                ServerLog.LogWarning("Deferrable shutdown operation is not supported on {0} client '{1}'.",
                    EnumHelper.GetDisplayName(tc.Platform), tc.Name);

                if (tc.AgentType == AgentType.XTC)
                {
                    bRes = XtcAgentManager.SystemShutdown(op.TcId, reboot, timeout, false);
                }
                else if (tc.AgentType == AgentType.OBDEREN)
                {
                    bRes = ObderenAgentManager.SystemShutdown(op.TcId, reboot);
                }
                else if (tc.AgentType == AgentType.WinCM || tc.AgentType == AgentType.LinuxCM)
                {
                    bRes = CMAgentManager.SystemShutdown(op.TcId, reboot);
                }
                else if (tc.AgentType == AgentType.WTC)
                {
                    bRes = WtcAgentManager.SystemShutdown(op.TcId, reboot);
                }
                else if (tc.AgentType == AgentType.GaldaVio)
                {
                    bRes = GaldaVioAgentManager.SystemShutdown(op.TcId, reboot);
                }
                else
                {
                    throw new InvalidOperationException(string.Format("Deferrable shutdown operation is not supported on {0} client '{1}'.", EnumHelper.GetDisplayName(tc.Platform), tc.Name));
                }
            }
            else
            {
                if (tc.AgentType == AgentType.XTC)
                {
                    bRes = XtcAgentManager.SystemShutdown(op.TcId, reboot, timeout, false);
                }
                else if (tc.AgentType == AgentType.OBDEREN)
                {
                    bRes = ObderenAgentManager.SystemShutdown(op.TcId, reboot);
                }
                else if (tc.AgentType == AgentType.WinCM || tc.AgentType == AgentType.LinuxCM)
                {
                    bRes = CMAgentManager.SystemShutdown(op.TcId, reboot);
                }
                else if (tc.AgentType == AgentType.WTC)
                {
                    bRes = WtcAgentManager.SystemShutdown(op.TcId, reboot);
                }
                else if (tc.AgentType == AgentType.GaldaVio)
                {
                    bRes = GaldaVioAgentManager.SystemShutdown(op.TcId, reboot);
                }
                else
                {
                    throw new InvalidOperationException(string.Format("Shutdown operation is not supported on {0} client '{1}'.", EnumHelper.GetDisplayName(tc.Platform), tc.Name));
                }
            }

            // Returning here keeps a rejected command from waiting for the client to go offline.
            if (!bRes)
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to {0} '{1}'.", reboot ? "reboot" : "shutdown", tc.Name);

                return false;
            }

            // If this is a ws relay client then use online/offline status else use ip
            if (tc.UsingWsRelay)
            {
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS, "Waiting for '{0}' to go offline...", tc.Name);

                // As in the four-argument overload, a timed-out wait turns a sent command into a
                // false result.
                if ((bRes = MgrDiscovery.WaitForClientOffline(tc.Id, 120)) == false)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Timed out waiting for to '{0}' to go offline.", tc.Name);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully {0} '{1}'.", reboot ? "rebooted" : "shutdown", tc.Name);
                }
            }

            else
            {
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS, "Waiting for '{0}' to go offline...", tc.Name);

                if ((bRes = MgrDiscovery.WaitForOffline(tc.LastIP, 0)) == false)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Timed out waiting for to '{0}' to go offline.", tc.Name);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully {0} '{1}'.", reboot ? "rebooted" : "shutdown", tc.Name);
                }
            }


            return bRes;
        }
        /// <summary>
        /// Attempts to cancel the shutdown/reboot countdown on the client 
        /// computer using the specified ThinClientOperation.
        /// </summary>
        /// <param name="op">The operation parameters.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool CancelShutdown(MgrRPCOperation op, ThinClient tc)
        {
            bool bRes = true;

            // Windows only, and always the XTC manager whatever tc.AgentType is.
            if (tc.Platform == ClientPlatform.Windows)
            {
                // Update status
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                    "Cancelling shutdown on '{0}'...", tc.Name);

                bRes = XtcAgentManager.CancelShutdown(op.TcId);

                if (bRes)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully cancelled shutdown on '{0}'.", tc.Name);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to cancel shutdown on '{0}'.", tc.Name);
                }

            }
            else
            {
                throw new InvalidOperationException(string.Format("Cancel Shutdown operation is not supported on {0} client '{1}'.", EnumHelper.GetDisplayName(tc.Platform), tc.Name));
            }

            return bRes;
        }

        /// <summary>
        /// Attempts to retrieve the client configuration from the 
        /// specified ThinClientOperation.
        /// </summary>
        /// <param name="op">The operation parameters.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static bool PullCfg(MgrRPCOperation op, ThinClient tc)
        {
            bool bRes = true;

            // Update status
            DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                "Retrieving configuration from '{0}'...", tc.Name);

            // Attempt to get the local configuration cfg file
            if (tc.Platform == ClientPlatform.Windows)
            {
                // Windows always uses the XTC manager. LinuxTC and WinCE choose by agent type, and
                // agents other than OBDEREN or WTC go to the CM manager's platform-specific call.
                bRes = XtcAgentManager.PullConfig(op.TcId);
            }
            else if (tc.Platform == ClientPlatform.LinuxTC)
            {
                if (tc.AgentType == AgentType.OBDEREN)
                {
                    bRes = ObderenAgentManager.GetConfig(op.TcId);
                }
                else
                {
                    bRes = CMAgentManager.GetLinuxConfig(op.TcId);
                }
            }
            else if (tc.Platform == ClientPlatform.WinCE)
            {
                if (tc.AgentType == AgentType.WTC)
                {
                    bRes = WtcAgentManager.GetConfig(op.TcId);
                }
                else
                {
                    bRes = CMAgentManager.GetWinCEConfig(op.TcId);
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("Pull Configuration operation is not supported on {0} client '{1}'.", EnumHelper.GetDisplayName(tc.Platform), tc.Name));

            }

            if (bRes)
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully retrieved configuration from '{0}'.", tc.Name);
                // HasConfig is only ever set to true here. A failed pull leaves the stored flag as
                // it was.
                DAOThinClient.UpdateHasConfig(tc.Id, true);
            }
            else
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to retrieve configuration from '{0}'.", tc.Name);
            }

            return bRes;
        }
    }
}
