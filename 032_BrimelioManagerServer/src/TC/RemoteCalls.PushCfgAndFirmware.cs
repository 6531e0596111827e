/*
 * Runs remote operations on thin clients: pushing configuration, switching or committing the
 * Windows write filter, and upgrading firmware either straight from the server repository or by
 * copying it from a peer client in the same IP range. Each handler checks the client's platform,
 * and often its Windows version and agent type, then calls the matching agent manager. It records
 * progress and outcome on the operation row through DAOThinClientOperation, keyed by
 * op.OperationId, and throws InvalidOperationException for platforms it does not handle. The peer
 * upgrade coordinates through a shared semaphore, a named mutex per firmware and range pair, host
 * and client references kept by Firmware, and host locks in MgrThinClient, and its finally block
 * releases whatever is still held.
 */
using System;
using System.Threading;
using System.Xml.Serialization;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Brimelio.Manager.Common;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;


namespace Brimelio.Manager.Server.TC 
{
    public partial class RemoteCalls
    {
        /// <summary>
        /// Sends the stored configuration to a client, choosing the call by platform and agent
        /// type, and returns that call's result. The deferral arguments matter only for Linux
        /// clients: elsewhere they are ignored, and on Linux a deferral request from an agent that
        /// cannot defer throws.
        /// </summary>
        public static bool PushCfg(MgrRPCOperation op, 
                                    ThinClient tc,
                                    bool canDefer = false,
                                    int acceptTimeout = 0,
                                    int idlePeriod = 0,
                                    int maxDeferralTime = 0) 
        {
            // Starts true, but every supported branch overwrites it and unsupported platforms
            // throw before it is read.
            bool success = true;

            // Marks the operation in progress before any agent call; nothing in this method
            // updates the row again if an exception is thrown below.
            DAOThinClientOperation.UpdateStatus(op.OperationId,
                                                ThinClientOperationStatus.IN_PROGRESS,
                                                "Sending configuration to '{0}'...",
                                                tc.Name);
                                                
            // Windows clients always go through the XTC agent, whatever their agent type.
            if (tc.Platform == ClientPlatform.Windows) 
            {
                success = XtcAgentManager.PushConfig(op.TcId);
            }
            else if (tc.Platform == ClientPlatform.Linux) 
            {
                // Deferral is asked for either explicitly or by a positive idle period; for
                // example, canDefer=false with idlePeriod=300 still takes this path.
                if (canDefer || idlePeriod > 0)
                {
                    // Deferral needs the LinuxTC agent plus either the client's reported support
                    // or a platform name equal to the BalenaOS enum name, compared
                    // case-sensitively with Equals.
                    if (tc.AgentType == AgentType.LinuxTC &&
                        (tc.SupportsDeferral ||
                            tc.PlatformName.Equals(LinuxPlatform.BalenaOS.ToString())))
                    {
                        // Unlike the other push calls, this one receives the operation id as well
                        // as every deferral limit.
                        success = ObderenAgentManager.DeferrableSetConfig(op.TcId,
                                                                        op.OperationId,
                                                                        true,
                                                                        canDefer,
                                                                        acceptTimeout,
                                                                        idlePeriod,
                                                                        maxDeferralTime);
                    }
                    else
                    {
                        // Thrown rather than falling back to an immediate push, so a deferral
                        // request never turns into an undeferred one.
                        throw new InvalidOperationException(
                            string.Format("Deferrable shutdown operation is not supported on {0} client '{1}'.",
                                            tc.Platform.GetDisplayName(), tc.Name)
                        );
                    }
                }
                else if (tc.AgentType == AgentType.LinuxTC)
                {
                    success = ObderenAgentManager.SetConfig(op.TcId, true);
                }
                else
                {
                    // Linux clients without the LinuxTC agent use the CM agent, which takes only
                    // the client id.
                    success = CMAgentManager.SetLinuxConfig(op.TcId);
                }
            }
            else if (tc.Platform == ClientPlatform.WinCE) 
            {
                // WinCE clients split on agent type the same way: the WindowsTC agent gets its own
                // call, and any other agent uses the CM path.
                if (tc.AgentType == AgentType.WindowsTC)
                {
                    success = WtcAgentManager.SetConfig(op.TcId);
                }
                else
                {
                    success = CMAgentManager.SetWinCEConfig(op.TcId);
                }
            }            
            else 
            {
                // Any other platform is rejected before an agent is contacted.
                throw new InvalidOperationException(
                    string.Format("Push Configuration operation is not supported on {0} client '{1}'.",
                                    tc.Platform.GetDisplayName(),
                                    tc.Name)
                );
            }
                        
            if (success)
            {
                // If the operation's stored status already reads SUCCEEDED at this point, its
                // existing message is kept and the success text is placed in front of it;
                // otherwise the message is replaced outright.
                if (DAOThinClientOperationBase.GetStatus(op.OperationId) ==
                    ThinClientOperationStatus.SUCCEEDED)
                {
                    // Prepend to the message
                    DAOThinClientOperation.PrependMessage(op.OperationId, 
                        "Successfully sent configuration to '{0}'. ",
                        tc.Name);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully sent configuration to '{0}'.",
                                                        tc.Name);
                }
            }
            else
            {
                // Only the message is rewritten on failure; this method never sets a failed status
                // itself.
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to send configuration to '{0}'.",
                                                    tc.Name);
            }
            
            return success;
        }

        /// <summary>
        /// Turns off the Windows write filter with a reboot, but only when the client is Windows
        /// and its recorded filter state is Enabled. In every other case it returns false without
        /// touching the operation row, and flushReboot reaches only the legacy EWF call.
        /// </summary>
        private static bool DisableWriteFilterAndReboot(MgrRPCOperation op, ThinClient tc, bool flushReboot = false)
        {
            // Starts false, and that value is returned unchanged when the guard skips the work.
            bool success = false;
            
            if (tc.Platform == ClientPlatform.Windows && 
                tc.EWFState == EWFState.Enabled) 
            {
                DAOThinClientOperation.UpdateStatus(op.OperationId,
                                                    ThinClientOperationStatus.IN_PROGRESS,
                                                    "Disabling write protection on '{0}' and rebooting...",
                                                    tc.Name);
                                                    
                // WE8 and later use UWF: the GaldaVio agent has its own disable call, and other
                // agents go through XtcAgentManager with reboot set to true.
                if (tc.WindowsVersion.IsWE8OrLater) 
                {
                    if (tc.AgentType == AgentType.GaldaVio) {
                        success = GaldaVioAgentManager.DisableUwf(op.TcId, true);
                    }
                    else {
                        success = XtcAgentManager.SetUWFState(op.TcId, false, true);
                    }
                }
                else
                {
                    // Older Windows uses EWF; going by SetEwfState's call below, the arguments are
                    // enable=false, flushReboot, commitOnDisable=true and reboot=true.
                    success = XtcAgentManager.SetEWFState(op.TcId, false, flushReboot, true, true);
                }
                
                if (success)
                {
                    // Success moves the status to SUCCEEDED here, while failure below rewrites
                    // only the message.
                    DAOThinClientOperation.UpdateStatus(op.OperationId, 
                                                        ThinClientOperationStatus.SUCCEEDED, 
                                                        "Successfully disabled write protection and rebooted '{0}'.",
                                                        tc.Name);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                        "Failed to disable write protection and reboot '{0}'.",
                                                        tc.Name);
                }
            }
                 
            return success;
        }
        
        /// <summary>
        /// Turns the write filter back on when the client is Windows and its recorded state is
        /// anything but Enabled. An already Enabled client returns false, the same as a failed
        /// call, with no message written. The XTC calls pass no reboot flag, while the GaldaVio
        /// call passes true.
        /// </summary>
        private static bool ReenableWriteFilter(MgrRPCOperation op, ThinClient tc) 
        {
            // Stays false when the guard skips, so callers cannot tell a skipped call from a
            // failed one by the result.
            bool success = false;
            
            if (tc.Platform == ClientPlatform.Windows && 
                tc.EWFState != EWFState.Enabled) 
            {
                if (tc.WindowsVersion.IsWE8OrLater) 
                {
                    if (tc.AgentType == AgentType.GaldaVio) {
                        success = GaldaVioAgentManager.EnableUwf(op.TcId, true);                
                    }
                    else {
                        success = XtcAgentManager.SetUWFState(op.TcId, true);
                    }
                }
                else
                {
                    success = XtcAgentManager.SetEWFState(op.TcId, true);
                }
                
                // Only failure is recorded; a successful re-enable leaves the operation message as
                // it was.
                if (!success) 
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                        "Failed to reenable write protection on '{0}'.",
                                                        tc.Name);
                }
            }
            
            return success;
        }
        
        /// <summary>
        /// Enables or disables the Windows write filter with reboot behaviour chosen by the caller,
        /// recording progress and outcome on the operation; non-Windows clients throw. flushReboot
        /// and commitOnDisable reach only the pre-WE8 EWF call.
        /// </summary>
        public static bool SetEwfState(MgrRPCOperation op, ThinClient tc, bool enable, bool flushReboot, 
                                        bool commitOnDisable, bool reboot)
        {
            bool success = true;
            
            if (tc.Platform == ClientPlatform.Windows)
            {
                // The label shown follows IsWin10OrLater, while the agent call below follows
                // IsWE8OrLater, so the two version tests are made separately.
                string writeFilterName = ( tc.WindowsVersion.IsWin10OrLater ) ? "UWF" : "EWF";

                // Placeholders are filled out of order: {0} verb, {1} name, {2} reboot suffix, {3}
                // filter label. For example, enable=true, reboot=true on a Windows 10 client 'tc1'
                // gives "Enabling UWF write protection on 'tc1' and rebooting...".
                DAOThinClientOperation.UpdateStatus(op.OperationId, 
                                                    ThinClientOperationStatus.IN_PROGRESS,
                                                    "{0} {3} write protection on '{1}'{2}...",
                                                    enable ? "Enabling" : "Disabling",
                                                    tc.Name,
                                                    reboot ? " and rebooting" : string.Empty,
                                                    writeFilterName);
                                                    
                // GaldaVio agents use their own enable or disable call, and every other agent uses
                // one SetUWFState call with enable passed through.
                if (tc.WindowsVersion.IsWE8OrLater) 
                {
                    if (tc.AgentType == AgentType.GaldaVio) {
                        success = enable ? GaldaVioAgentManager.EnableUwf(op.TcId, reboot) 
                                    : GaldaVioAgentManager.DisableUwf(op.TcId, reboot);
                    }
                    else {
                        success = XtcAgentManager.SetUWFState(op.TcId, enable, reboot);
                    }
                }
                else
                {
                    success = XtcAgentManager.SetEWFState(op.TcId, enable, flushReboot, commitOnDisable, reboot);
                }
                
                if (success)
                {
                    // The {1} slot changes wording: disabling without reboot on an older client
                    // 'tc1' reads "Successfully disabled EWF write protection on 'tc1'.", while
                    // with reboot it reads "...write protection and rebooted 'tc1'.".
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                        "Successfully {0} {3} write protection {1} '{2}'.",
                                                        enable ? "enabled" : "disabled",
                                                        reboot ? "and rebooted" : "on",
                                                        tc.Name,
                                                        writeFilterName);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                        "Failed to {0} {3} write protection {1} '{2}'.",
                                                        enable ? "enable" : "disable",
                                                        reboot ? "and reboot" : "on",
                                                        tc.Name,
                                                        writeFilterName);
                }
            }
            else
            {
                throw new InvalidOperationException(
                    string.Format("Enable/Disable write protection operation is not supported on {0} client '{1}'.",
                                    tc.Platform.GetDisplayName(),
                                    tc.Name)
                );
            }
            
            return success;
        }

        /// <summary>
        /// Commits pending write-filter changes to the system drive. Only Windows clients older
        /// than Windows 10 are accepted; all others, Windows 10 and later included, throw.
        /// </summary>
        public static bool CommitEwf(MgrRPCOperation op, ThinClient tc, bool reboot)
        {
            bool success = true;
            
            if (tc.Platform == ClientPlatform.Windows && !tc.WindowsVersion.IsWin10OrLater)
            {
                // With reboot=false the text reads "Committing changes to the system drive on
                // 'tc1'...", and with true, "and rebooting" takes the place of "on".
                DAOThinClientOperation.UpdateStatus(op.OperationId, 
                                                    ThinClientOperationStatus.IN_PROGRESS,
                                                    "Committing changes to the system drive {0} '{1}'...",
                                                    reboot ? "and rebooting" : "on",
                                                    tc.Name);
                                                    
                success = XtcAgentManager.CommitEWF(op.TcId, reboot);
                
                if (success)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                        "Successfully committed changes to the system drive {0} '{1}'.",
                                                        reboot ? "and rebooted" : "on",
                                                        tc.Name
                    );
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                        "Failed to commit changes to the system drive {0} '{1}'.",
                                                        reboot ? "and reboot" : "on",
                                                        tc.Name);
                }
            }
            else
            {
                throw new InvalidOperationException(
                    string.Format("Commit EWF operation is not supported on {0} client '{1}'.",
                                    tc.Platform.GetDisplayName(),
                                    tc.Name)
                );
            }
            
            return success;
        }
        
        /// <summary>
        /// Upgrades a Linux or WinCE client straight from the server repository, with no peer,
        /// semaphore or mutex involved. It returns false without any agent call when the firmware
        /// is not installed or does not match the client's model and version.
        /// </summary>
        public static bool FirmwareUpgrade(MgrRPCOperation op, ThinClient tc, string fwName, bool doFactory = false) 
        {
            bool success = true;
            FirmwareInfo fwInfo = null;

            // Set on the operation object before any check, so the firmware name is attached even
            // when a check fails or the platform throws.
            op.MessageInfo = "Firmware: " + fwName;

            if (tc.Platform == ClientPlatform.Linux || tc.Platform == ClientPlatform.WinCE) 
            {
                fwInfo = Firmware.Find(fwName);
                
                // A null lookup and an entry whose files do not exist are handled the same way.
                if (fwInfo == null || !fwInfo.Exists) 
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                        "Failed to upgrade firmware on '{0}' because '{1}' is not installed.",
                        tc.Name, fwName);
                    
                    return false;
                }
                
                if (doFactory) {
                    DAOThinClientOperation.UpdateStatus(op.OperationId,
                        ThinClientOperationStatus.IN_PROGRESS,
                        "Resetting factory default and upgrading firmware on '{0}' to '{1}'...", 
                        tc.Name, fwName);
                }
                else {
                    DAOThinClientOperation.UpdateStatus(op.OperationId,
                        ThinClientOperationStatus.IN_PROGRESS,
                        "Upgrading firmware on '{0}' to '{1}'...", 
                        tc.Name, fwName);
                }
                
                // Compatibility is checked only after the in-progress status is written, so an
                // incompatible image first shows the upgrading text and then the failure message.
                if (fwInfo.IsCompatibleWith(tc.Model, tc.Version))
                {
                    success = Firmware.UpgradeFirmware(op.TcId, fwName, doFactory, false);
                    
                    if (success)
                    {
                        // {2} is empty or a prefix; for example, doFactory=true gives
                        // "Successfully reset to factory default and upgraded firmware on 'tc1' to
                        // 'fwA'.".
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "Successfully {2}upgraded firmware on '{0}' to '{1}'.",
                            tc.Name, fwName, doFactory ? "reset to factory default and " : string.Empty);
                    }
                    else 
                    {
                        // On failure the message already on the row is kept, with the firmware
                        // name put in front in parentheses.
                        DAOThinClientOperation.PrependMessage(op.OperationId, "({0})", fwName);
                    }
                }
                else 
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                        "Failed to upgrade firmware on '{0}' because '{1}' is incompatible.",
                        tc.Name, fwName);
                    
                    return false;
                }
            }
            else 
            {
                throw new InvalidOperationException(
                    string.Format("Firmware Update operation is not supported on {0} client '{1}'.",
                                    tc.Platform.GetDisplayName(),
                                    tc.Name)
                );
            }
            
            return success;
        }

        /// <summary>
        /// Upgrades a Linux or WinCE client, preferring to copy the image from a peer in the same
        /// IP range and falling back to the server repository. A peer named in fwHostTcId is tried
        /// before discovery. It returns false for missing, incompatible or already installed
        /// firmware, and logs and rethrows any exception.
        /// </summary>
        public static bool FirmwareUpgradeUsePeer(MgrRPCOperation op, ThinClient tc, 
                                                    string fwName, bool doFactory = false, 
                                                    string fwHostTcId = null) 
        {
            bool success = true;
            // These locals are read by the finally block: the named mutex, whether this call still
            // holds the shared semaphore, the chosen host to unlock, and the firmware and range
            // whose client reference is removed there.
            Mutex fwMutex = null;
            bool fwSemHeld = false;
            ThinClient fwHostTc = null;
            string fwHostUrl = string.Empty;
            FirmwareInfo fwInfo = null;
            IpRange ipRange = null;

            op.MessageInfo = "Firmware: " + fwName;
            
            try 
            {
                // Held from here until one of the upgrade paths or the finally block releases it.
                _fwUpdateSemaphore.Wait();
                // Lets the finally block release the semaphore only if no path below has already
                // handed it back.
                fwSemHeld = true;
                
                if (tc.Platform == ClientPlatform.Linux || tc.Platform == ClientPlatform.WinCE) 
                {
                    DAOThinClientOperation.UpdateStatus(op.OperationId,
                                    ThinClientOperationStatus.IN_PROGRESS);

                    fwInfo = Firmware.Find(fwName);
                    
                    if (fwInfo == null || !fwInfo.Exists) 
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "Failed to upgrade firmware on '{0}' because '{1}' is not installed.",
                            tc.Name, fwName);
                        
                        // The early returns leave while the semaphore is still held; the finally
                        // block releases it.
                        return false;
                    }

                    if (!fwInfo.IsCompatibleWith(tc.Model, tc.Version))
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "Failed to upgrade firmware on '{0}' because '{1}' is incompatible.",
                            tc.Name, fwInfo.Name);
                        
                        return false;
                    }

                    // A client already on the same version string, compared ignoring case, returns
                    // false just like a failure, with a message saying why.
                    if (tc.VersionString.EqualsIgnoreCase(fwInfo.VersionString))
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "The client '{0}' already has the specified firmware version '{1}'.",
                            tc.Name, fwInfo.VersionString);
                        
                        return false;
                    }

                    // The range found from the client's last IP keys all peer bookkeeping; without
                    // a range the method skips peers and upgrades from the repository.
                    ipRange = DAOIPRange.FindIpRange(tc.LastIP);
                    
                    if (ipRange != null)
                    {
                        // Registers this client against the firmware and range pair; the finally
                        // block removes the reference, since fwInfo and ipRange are both set from
                        // here on.
                        Firmware.AddFwClientReference(fwInfo.Name, ipRange.RangeString, op.TcId);
                        
                        // Don't peer copy if another client is doing the same thing
                        if (Mutex.TryOpenExisting(fwInfo.Name + "_" + ipRange.RangeString, out fwMutex) && 
                            fwMutex != null) 
                        {
                            // A mutex with this name is the one created at the repository fallback
                            // below, so finding it means that upgrade is still running.
                            DAOThinClientOperation.UpdateStatus(op.OperationId,
                                ThinClientOperationStatus.IN_PROGRESS,
                                "Waiting for another firmware upgrade to complete...");
                            
                            // Blocks until the owner releases, then releases and closes straight
                            // away, so the mutex acts only as a barrier here; the shared semaphore
                            // stays held the whole time.
                            fwMutex.WaitOne();
                            
                            fwMutex.ReleaseMutex();
                            fwMutex.Close();
                            fwMutex = null;
                        }

                        // Makes up to three passes, retryCount 0 to 2. The first two only look for
                        // a peer and go round again with no delay if none is found. On the third
                        // pass a missing peer sends the upgrade to the repository, and a peer
                        // error that reaches continue on that pass leaves the loop with success
                        // false.
                        for (int retryCount = 0; retryCount < 3; retryCount++) 
                        {
                            // If a specific peer was chosen, use it,
                            // else attempt to find an appropriate peer                            
                            if (!fwHostTcId.IsEmpty()) 
                            {
                                // Looked up again on every pass, so after a dropped peer the next
                                // pass tries the chosen one again.
                                fwHostTc = MgrThinClient.Instance.Get(fwHostTcId);
                            
                                // Hosting is only enabled on a live peer, because || stops at
                                // !Alive; the out value lands in fwHostUrl.
                                if (fwHostTc != null && 
                                    (!fwHostTc.Alive || 
                                    !ObderenAgentManager.EnableFwHosting(fwHostTc, out fwHostUrl, true))) 
                                {
                                    // A chosen peer that is offline or whose hosting could not be
                                    // enabled is dropped here, so discovery below takes over.
                                    ServerLog.LogWarning("({0}, {1}, {2}) Failed to enable firmware hosting on peer.", fwHostTc.Name, fwHostTc.Id, fwHostTc.LastIP);
                                    
                                    fwHostTc = null;
                                    fwHostUrl = string.Empty;
                                }
                            }

                            if (fwHostTc == null) 
                            {
                                DAOThinClientOperation.UpdateStatus(op.OperationId,
                                                ThinClientOperationStatus.IN_PROGRESS, 
                                                "Locating peer hosting the firmware files...");
                                // Discovery may also return null, which on passes 0 and 1 simply
                                // ends the pass.
                                fwHostTc = ObderenAgentManager.FindFirmwareHost(tc, fwInfo.Name);
                            }
                            
                            // Only the factory case writes its own status here; a plain upgrade
                            // relies on the peer or repository messages that follow.
                            if (doFactory) {
                                DAOThinClientOperation.UpdateStatus(op.OperationId,
                                    ThinClientOperationStatus.IN_PROGRESS,
                                    "Resetting factory default and upgrading firmware on '{0}' to '{1}'...", 
                                    tc.Name, fwInfo.Name);
                            }

                            // If a firmware host is found...
                            if (fwHostTc != null) 
                            {
                                // Cleared before Release so the finally block will not release a
                                // second time; the peer copy then runs outside the semaphore, and
                                // the empty catch swallows any release error.
                                fwSemHeld = false;
                                try {
                                    _fwUpdateSemaphore.Release();
                                }
                                catch {
                                }
                                
                                DAOThinClientOperation.UpdateStatus(op.OperationId,
                                                                    ThinClientOperationStatus.IN_PROGRESS,
                                                                    "Upgrading from peer ({0})...",
                                                                    fwHostTc.LastIP);
                                
                                // Records the peer as host for this firmware and range and locks
                                // its id for the length of the copy.
                                Firmware.AddFwHostId(fwName, ipRange.RangeString, fwHostTc.Id);
                                MgrThinClient.Instance.LockFwHostId(fwHostTc.Id);
                                
                                try {
                                    success = Firmware.FirmwareUpgradeUsePeer(op.TcId, fwInfo.Name, 
                                                                                doFactory, 
                                                                                fwHostTc.LastIP,
                                                                                fwHostTc.FwHostPath);
                                }
                                catch (FirmwareUpdateException fue) 
                                {
                                    // Only errors whose text contains "not found" or "timeout", in
                                    // any case, give up this peer: its lock and this client's
                                    // reference are dropped and another pass begins. Any other
                                    // FirmwareUpdateException ends the loop with success false,
                                    // and other exception types reach the outer catch.
                                    if (fue.Message.IndexOf("not found", StringComparison.OrdinalIgnoreCase) != -1 ||
                                        fue.Message.IndexOf("timeout", StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        MgrThinClient.Instance.UnlockFwHostId(fwHostTc.Id);
                                        Firmware.RemoveFwClientReference(fwInfo.Name, ipRange.RangeString, op.TcId);
                                        
                                        fwHostTc = null;
                                        success = false;
                                        continue;
                                    }

                                    success = false;
                                }

                                // Once a peer attempt gets here, the loop ends with no repository
                                // fallback in this call.
                                MgrThinClient.Instance.UnlockFwHostId(fwHostTc.Id);
                                
                                break;
                            }
                            else if (retryCount >= 2) 
                            {
                                // Can't find firmware host, upgrade from repository...
                                fwMutex = new Mutex(true, fwInfo.Name + "_" + ipRange.RangeString);
                                // The named mutex was just created with initial ownership
                                // requested, which makes other calls for the same firmware and
                                // range wait at TryOpenExisting above; this client is also
                                // recorded as host for the pair, and the finally block releases
                                // the mutex.
                                Firmware.AddFwHostId(fwName, ipRange.RangeString, op.TcId);
                                fwSemHeld = false;

                                try {
                                    _fwUpdateSemaphore.Release();
                                }
                                catch {
                                }
                                
                                // Update rewrites the operation type as UpgradeFirmware along with
                                // the status and message.
                                DAOThinClientOperation.Update(op.OperationId,
                                    ThinClientOperationType.UpgradeFirmware, 
                                    ThinClientOperationStatus.IN_PROGRESS, 
                                    "Upgrading from Manager repository...");

                                success = Firmware.UpgradeFirmware(op.TcId, fwInfo.Name, doFactory, false);
                                
                                if (success)
                                {
                                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                                        "Upgrade successful. Waiting for client reboot...");
                                    // The wait happens only on success and while the mutex is
                                    // still held, so waiting upgrades of the same pair resume only
                                    // after this client is back online.
                                    MgrDiscovery.WaitForClientOnline(op.TcId);
                                }
                                break;
                            }
                        }
                    }
                    else 
                    {
                        // Without a range there is no peer bookkeeping and no mutex; the semaphore
                        // is released first, and this path does not wait for the client to return
                        // online.
                        fwSemHeld = false;
                        try {
                            _fwUpdateSemaphore.Release();
                        }
                        catch {
                        }
                        
                        ServerLog.LogWarning("Unable to determine client IP address range. Will now upgrade from Manager repository.");
                        
                        DAOThinClientOperation.Update(op.OperationId,
                            ThinClientOperationType.UpgradeFirmware, 
                            ThinClientOperationStatus.IN_PROGRESS, 
                            "Unable to determine client IP address range. Upgrading from Manager repository...");
                        
                        success = Firmware.UpgradeFirmware(op.TcId, fwName, doFactory, false);
                    }
                    
                    // Outcome handling shared by the peer, repository and no-range paths.
                    if (success)
                    {
                        if (doFactory) 
                        {
                            // After a factory reset, the server deletes the client's stored
                            // configuration.
                            MgrThinClient.Instance.DeleteConfiguredClient(tc);
                        }

                        // {1} names the peer's last IP while a host is still set; for example,
                        // doFactory=false with a peer gives "Successfully upgraded firmware to
                        // 'fwA' using peer (<peer IP>).".
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "Successfully {2}upgraded firmware to '{0}'{1}.",
                            fwName,
                            fwHostTc != null ? " using peer (" + fwHostTc.LastIP + ")" : string.Empty,
                            doFactory ? "reset to factory default and " : string.Empty);
                    }
                    else 
                    {
                        // On failure the existing message is kept, prefixed with the firmware
                        // name.
                        DAOThinClientOperation.PrependMessage(op.OperationId, "(Firmware: {0})", fwName);
                    }
                }
                else {
                    
                    throw new InvalidOperationException(
                        string.Format("Firmware Update operation is not supported on {0} client '{1}'.",
                                        tc.Platform.GetDisplayName(),
                                        tc.Name)
                    );
                }
            }
            catch (Exception e)
            {
                // Every exception, the platform rejection included, is logged and rethrown, and
                // the finally block still runs afterwards.
                ServerLog.LogException(e, true);
                throw e;
            }
            finally 
            {
                // Each cleanup step has its own try so that one failure does not skip the rest.
                try { 
                    // Releases and closes the named mutex whenever this call still holds a
                    // reference to it, letting waiting calls for the same pair continue.
                    if (fwMutex != null) {
                        fwMutex.ReleaseMutex();
                        fwMutex.Close();
                    }
                }
                catch {
                }
                
                try {
                    // Unlocks whichever host is still set when the method leaves.
                    if (fwHostTc != null) {
                        MgrThinClient.Instance.UnlockFwHostId(fwHostTc.Id);
                    }
                }
                catch {
                }
                
                // Releases the semaphore only on paths that returned or threw before handing it
                // back, such as the early returns for missing, incompatible or same-version
                // firmware.
                if (fwSemHeld) {
                    try {
                        _fwUpdateSemaphore.Release();
                    }
                    catch {
                    }
                }

                // Drops this client's reference to the firmware and range pair whenever one was
                // registered.
                if (fwInfo != null && ipRange != null) 
                {
                    Firmware.RemoveFwClientReference(fwInfo.Name, ipRange.RangeString, op.TcId);
                }
            }
            
            return success;
        }
    }
}
