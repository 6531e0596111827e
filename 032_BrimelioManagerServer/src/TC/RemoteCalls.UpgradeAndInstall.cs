/*
 * Runs firmware upgrades, BIOS flashes and Windows Agent installs on a thin client, recording
 * progress and results on the operation's database record. The firmware upgrade first checks that
 * the operation exists, marks its type and status, and rejects unsupported platforms, firmware or
 * deferral modes. It then takes one of three routes: an XLC upgrade, a peer-hosted download with a
 * repository fallback, or a direct repository download. Between stages a cancelled token sets the
 * status to CANCELLED and throws. Peer upgrades share the static _fwUpdateSemaphore and a named
 * mutex per firmware and IP range, which makes a later immediate upgrade in the same range wait
 * for one already running. The BIOS and agent paths dispatch by platform, and the agent install
 * first deals with an enabled write filter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.JsonRpc;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.PelteVel;

namespace Brimelio.Manager.Server.TC
{
    public partial class RemoteCalls
    {
        /// <summary>
        /// Returns false with a message when the upgrade cannot start and throws when the platform
        /// or mode is unsupported. An upgrade is treated as deferred when canDefer is set,
        /// idlePeriod is positive or onReboot is set; otherwise it is immediate. Only immediate
        /// upgrades get a final success or failure message, create the per-range mutex, and wait
        /// for the client to come back online. Cancellation surfaces as OperationCanceledException
        /// from ThrowIfCancellationRequested.
        /// </summary>
        public static bool _FirmwareUpgrade(MgrRPCOperation op, ThinClient tc, string fwName, CancellationToken ct, bool doFactory = false, bool usePeer = false, string fwHostTcId = null, bool canDefer = false, int acceptTimeout = 0, int idlePeriod = 0, bool onReboot = false, int maxDeferralTime = 0)
        {
            var result = true;
            Mutex fwMutex = null;
            ThinClient fwHostTc = null;
            string hostIp = string.Empty;
            string useHostName = string.Empty;
            IpRange fwHostIpRange = null, privateIpRange = null;

            // A missing operation record ends the call with false before any status is written.
            if (DAOThinClientOperationBase.Get(op.OperationId) == null)
                return false;
            // Labels the operation with the requested firmware name before any check runs, so it
            // carries the name even when a later check fails or throws.
            op.MessageInfo = "Firmware: " + fwName;
            if (usePeer)
            {
                // Peer upgrades show Uploading at once and wait here for the shared semaphore. The
                // operation's type is left unchanged on this path.
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.Uploading);
                // Blocks until the semaphore reports a free slot or the token is cancelled. Which
                // handle fired is not checked; the cancellation test right after this call decides
                // what happens next.
                WaitHandle.WaitAny(new WaitHandle[] { _fwUpdateSemaphore.AvailableWaitHandle, ct.WaitHandle });
                if (ct.IsCancellationRequested)
                {
                    // Any exception from Release is swallowed, so cancellation always reaches the
                    // status update and the throw.
                    try { _fwUpdateSemaphore.Release(); } catch { }
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.CANCELLED, "Cancelled");
                    // The token is known to be cancelled here, so this always throws
                    // OperationCanceledException.
                    ct.ThrowIfCancellationRequested();
                }
            }
            else if (canDefer || idlePeriod > 0 || onReboot)
            {
                // Any deferral option records the operation as FirmwareUpdate_Deferred instead of
                // FirmwareUpgrade, both in PENDING status.
                DAOThinClientOperation.Update(op.OperationId, ThinClientOperationType.FirmwareUpdate_Deferred, ThinClientOperationStatus.PENDING);
            }
            else
            {
                DAOThinClientOperation.Update(op.OperationId, ThinClientOperationType.FirmwareUpgrade, ThinClientOperationStatus.PENDING);
            }
            // The same cancel-release-mark-throw sequence repeats after each stage, so a cancel
            // takes effect at the next checkpoint and not in the middle of a stage.
            if (ct.IsCancellationRequested)
            {
                try { _fwUpdateSemaphore.Release(); } catch { }
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.CANCELLED, "Cancelled");
                ct.ThrowIfCancellationRequested();
            }

            // OBDEREN accepts every mode. XLC accepts only a direct, non-deferred upgrade, and any
            // other platform is refused. These throws come after the status has already been set
            // above.
            switch (tc.Platform)
            {
                case ClientPlatform.OBDEREN:
                    break;
                case ClientPlatform.XLC:
                    if (usePeer)
                    {
                        throw new InvalidOperationException(string.Format("Firmware update from peer is not supported on {0} client '{1}'.", tc.PlatformName, tc.Name));
                    }
                    else if (canDefer || idlePeriod > 0 || onReboot)
                    {
                        throw new InvalidOperationException(string.Format("Deferrable firmware Update is not supported on {0} client '{1}'.", tc.PlatformName, tc.Name));
                    }
                    break;
                default:
                    throw new InvalidOperationException(string.Format("Firmware update operation is not supported on {0} client '{1}'.", tc.PlatformName, tc.Name));
            }

            // Firmware that cannot be found, or that is found but has no files present (Exists
            // false), fails with a message instead of throwing.
            var fw = Firmware.Find(fwName);
            if (fw == null || !fw.Exists)
            {
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to upgrade firmware on '{0}' because '{1}' is not installed.", tc.Name, fwName);
                return false;
            }
            if (!fw.IsCompatibleWith(tc.Model, tc.Version))
            {
                // With OnlyWarnFwIncompatible set, an incompatible package only records a warning
                // and the upgrade goes on; otherwise it fails.
                if (MgrSettings.Instance.OnlyWarnFwIncompatible)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "WARNING: Firmwre upgrade pacakage '{0}' may be incompatible with '{1}' ({2}).", fw.Name, tc.Name, tc.Model);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to upgrade firmware on '{0}' because '{1}' is incompatible.", tc.Name, fw.Name);
                    return false;
                }
            }
            else if (!fw.IsAddon && !MgrSettings.Instance.DisableRposLicenseCheck && tc.Model.StartsWith("RPOS", StringComparison.OrdinalIgnoreCase) && tc.LicenseType == RposLicenseType.Rpl)
            {
                // This license check is the else branch of the compatibility test, so it runs only
                // for compatible firmware. It refuses non-addon firmware for a client whose model
                // starts with "RPOS" (any case) and whose license is Rpl, unless
                // DisableRposLicenseCheck is set.
                DAOThinClientOperation.UpdateMessage(op.OperationId, "RepurpOS firmware updates require a software support subscription.  Please contact us via support.example/contact for further details.");
                return false;
            }
            if (ct.IsCancellationRequested)
            {
                try { _fwUpdateSemaphore.Release(); } catch { }
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.CANCELLED, "Cancelled");
                ct.ThrowIfCancellationRequested();
            }

            if (canDefer || idlePeriod > 0 || onReboot)
            {
                // Update on reboot needs deferral support both from the client's current firmware
                // and from the selected package; the client is checked first.
                if (onReboot)
                {
                    if (!tc.SupportsDeferral)
                    {
                        throw new InvalidOperationException(string.Format("Update on reboot is not supported by the current firmware on {0} client '{1}'.", tc.PlatformName, tc.Name));
                    }
                    else if (!fw.SupportsDeferral)
                    {
                        throw new InvalidOperationException(string.Format("({0}) Update on reboot is not supported by the selected firmware '{1}'.", tc.Name, fw.Name));
                    }
                }
                else if (!(tc.PlatformName.Equals(LinuxPlatform.Linux.ToString())))
                {
                    // Other deferral modes need the same support, except that a client whose
                    // PlatformName equals the Linux platform name skips both checks. For example,
                    // canDefer on such a client goes straight on without either check.
                    if (!tc.SupportsDeferral)
                    {
                        throw new InvalidOperationException(string.Format("Deferrable firmware update is not supported on the current firmware of {0} client '{1}'.", tc.PlatformName, tc.Name));
                    }
                    else if (!fw.SupportsDeferral)
                    {
                        throw new InvalidOperationException(string.Format("({0}) Deferrable firmware update is not supported by the selected firmware '{1}'.", tc.Name, fw.Name));
                    }
                }
            }

            if (ct.IsCancellationRequested)
            {
                try { _fwUpdateSemaphore.Release(); } catch { }
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.CANCELLED, "Cancelled");
                ct.ThrowIfCancellationRequested();
            }
            // The XLC upgrade goes through Firmware.UpgradeFirmware, and neither branch below runs
            // for it. On failure only the firmware name is prefixed to whatever message that call left.
            if (tc.Platform == ClientPlatform.XLC)
            {
                // Only the wording of the pending message depends on doFactory; the factory flag
                // itself goes to UpgradeFirmware.
                if (doFactory)
                {
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.PENDING, "Resetting factory default and upgrading firmware on '{0}' to '{1}'...", tc.Name, fwName);
                }
                else
                {
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.PENDING, "Upgrading firmware on '{0}' to '{1}'...", tc.Name, fwName);
                }
                result = Firmware.UpgradeFirmware(op.TcId, fwName, doFactory);
                if (result)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully {2}upgraded firmware on '{0}' to '{1}'.", tc.Name, fwName, doFactory ? "reset to factory default and " : String.Empty);
                }
                else
                {
                    DAOThinClientOperation.PrependMessage(op.OperationId, "({0})", fwName);
                }
            }
            else if (usePeer)
            {
                try
                {
                    // A case-insensitive match between the client's and the package's version
                    // strings ends the peer upgrade with false and a message. This return sits
                    // inside the try, so the finally still runs, but nothing is held yet.
                    if (tc.VersionString.EqualsIgnoreCase(fw.VersionString))
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId, "The client '{0}' already has the specified firmware version '{1}'.", tc.Name, fw.VersionString);
                        return false;
                    }
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.Uploading);
                    // A client behind the WebSocket relay has its LAN range found from its private
                    // IP. Other clients use the range that holds their LastIP.
                    if (tc.UsingWsRelay)
                    {
                        // The stored private IP is used first. Only when none is stored and the
                        // version passes the TcVersionHelper.IsMajor test is the address asked
                        // from the agent.
                        var privateIP = DAOWsClient.GetPrivateIP(tc.Id);
                        if (privateIP != null)
                        {
                            privateIpRange = DAOIPRange.FindIpRange(privateIP);
                        }
                        else if (TcVersionHelper.IsMajor(tc.Version, BiosPasswordMaxLengthLegacy, 11, 16))
                        {
                            // The agent is reached through its live connection address, falling
                            // back to the last known IP when that is empty.
                            var ip = AgentConnections.GetIpString(tc.Id);
                            if (StringExtensions.IsEmpty(ip))
                            {
                                ip = tc.LastIP;
                            }
                            // Agents that lack the get_inet_addr method first get the script
                            // installed; if that setup fails, the upgrade fails with false.
                            if (ObderenAgentManager.SupportsMethod(ip, MethodName.get_inet_addr))
                            {
                                privateIP = ObderenAgentManager._GetInetAddr(ip);
                            }
                            else if (ObderenAgentManager._SetupInetAddrScript(ip))
                            {
                                privateIP = ObderenAgentManager._GetInetAddr(ip);
                            }
                            else
                            {
                                ServerLog.LogError("Failed to set up inet addr script support.");
                                DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to set up support for private IP address retrieval.");
                                return false;
                            }
                            if (privateIP != null)
                            {
                                privateIpRange = DAOIPRange.FindIpRange(privateIP);
                            }
                        }
                        ServerLog.LogDebug(Logging.Level.Event, "({0}, {1}) Private IP: {2}, Private IP Range: {3}", tc.Name, tc.Id, privateIP, privateIpRange);
                        fwHostIpRange = privateIpRange ?? new IpRange(tc.LastIP, tc.LastIP, "255.255.255.255");
                        if (ct.IsCancellationRequested)
                        {
                            // Unlike the other cancellation checks, this one does not release the
                            // semaphore before throwing.
                            DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.CANCELLED, "Cancelled");
                            ct.ThrowIfCancellationRequested();
                        }
                        // Registers this client as a user of the firmware in this range; the
                        // finally block removes the reference on every exit from the try.
                        Firmware.AddFwClientReference(fw.Name, fwHostIpRange.RangeString, op.TcId);
                        // The mutex name joins the firmware name and the range string, so upgrades
                        // of the same firmware in the same range share it. If it already exists,
                        // this call waits for it, or for cancellation, before going on.
                        if (Mutex.TryOpenExisting(fw.Name + "_" + fwHostIpRange.RangeString, out fwMutex))
                        {
                            DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.Uploading, "Waiting for another firmware upgrade to complete...");
                            int idx = WaitHandle.WaitAny(new WaitHandle[] { fwMutex, ct.WaitHandle });
                            // On acquiring the mutex it is released and closed at once, so this
                            // upgrade proceeds without holding it and does not become the range's
                            // mutex owner.
                            if (idx == 0)
                            {
                                fwMutex.ReleaseMutex();
                                fwMutex.Close();
                                fwMutex = null;
                            }
                            else if (idx == 1 && ct.IsCancellationRequested)
                            {
                                // A cancelled wait never owned the mutex, so it is only closed
                                // before the throw.
                                fwMutex.Close();
                                try { _fwUpdateSemaphore.Release(); } catch { }
                                ct.ThrowIfCancellationRequested();
                            }
                        }
                        else if (!canDefer && idlePeriod <= 0 && !onReboot)
                        {
                            // The first immediate upgrade in a range creates the mutex already
                            // owned and registers itself as host id for this firmware and range.
                            // Deferred upgrades never create it.
                            fwMutex = new Mutex(true, fw.Name + "_" + fwHostIpRange.RangeString);
                            Firmware.AddFwHostId(fwName, fwHostIpRange.RangeString, op.TcId);
                        }
                        // The release comes before the retry loop, so none of the download
                        // attempts below runs under the semaphore.
                        try { _fwUpdateSemaphore.Release(); } catch { }

                        // Up to three attempts. A peer that reports "not found" or "timeout"
                        // triggers another peer search, except on the last attempt, where it fails
                        // the upgrade. If the last attempt still has no peer, the upgrade falls
                        // back to the repository.
                        const int MAX_RETRY = 3;
                        for (int i = 0; i < MAX_RETRY; ++i)
                        {
                            // A preferred host given by id is looked up again on every attempt.
                            // Only an alive one is asked to enable hosting, and if that request
                            // fails it is dropped so that a search follows.
                            if (!StringExtensions.IsEmpty(fwHostTcId))
                            {
                                fwHostTc = MgrThinClient.Instance.Get(fwHostTcId);
                                if (fwHostTc != null && fwHostTc.Alive && !ObderenAgentManager.EnableFwHosting(fwHostTc, out useHostName, true))
                                {
                                    ServerLog.LogWarning("({0}, {1}, {2}) Failed to enable firmware hosting on peer.", fwHostTc.Name, fwHostTc.Id, !StringExtensions.IsEmpty(fwHostTc.PrivateIP) ? fwHostTc.PrivateIP : fwHostTc.LastIP);
                                    fwHostTc = null;
                                    useHostName = string.Empty;
                                }
                            }
                            // With no usable preferred host, the agent manager searches for a
                            // client already hosting this firmware.
                            if (fwHostTc == null)
                            {
                                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.Uploading, "Locating peer hosting the firmware files...");
                                fwHostTc = ObderenAgentManager.FindFirmwareHost(tc, fw.Name);
                            }
                            if (doFactory)
                            {
                                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.Uploading, "Resetting factory default and upgrading firmware on '{0}' to '{1}'...", tc.Name, fw.Name);
                            }
                            if (fwHostTc != null)
                            {
                                // The peer's private IP is used when known, else its last IP.
                                hostIp = !StringExtensions.IsEmpty(fwHostTc.PrivateIP) ? fwHostTc.PrivateIP : fwHostTc.LastIP;
                                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.PENDING, "Upgrading from peer ({0} - {1})...", fwHostTc.Name, hostIp);
                                // The peer is registered as host for this range and locked. Each
                                // exit from this block unlocks it: the retry path, the normal path
                                // after the catch, and the finally.
                                Firmware.AddFwHostId(fwName, fwHostIpRange.RangeString, fwHostTc.Id);
                                MgrThinClient.Instance.LockFwHostId(fwHostTc.Id);
                                try
                                {
                                    // Downloads from the peer's firmware path over the peer's
                                    // address; every deferral setting is passed through unchanged.
                                    result = ObderenAgentManager.DeferrableFirmwareUpgrade(op.TcId, op.OperationId, hostIp, fwHostTc.FwHostPath, 80, doFactory, canDefer, acceptTimeout, idlePeriod, onReboot, maxDeferralTime);
                                }
                                catch (FirmwareUpdateException ex)
                                {
                                    // Retry is chosen by a case-insensitive substring of the
                                    // exception message, so changing those messages changes retry
                                    // behaviour. Any other FirmwareUpdateException, or one on the
                                    // last attempt, gives false without a retry.
                                    if (i < MAX_RETRY - 1 && (ex.Message.IndexOf("not found", StringComparison.OrdinalIgnoreCase) != -1 || ex.Message.IndexOf("timeout", StringComparison.OrdinalIgnoreCase) != -1))
                                    {
                                        // Retry path: undoes the lock and the client reference,
                                        // then clears the host so the next attempt looks one up
                                        // again. For example, a "Timeout" failure on attempt 0
                                        // leads to attempt 1, but the same failure on attempt 2
                                        // gives false.
                                        MgrThinClient.Instance.UnlockFwHostId(fwHostTc.Id);
                                        Firmware.RemoveFwClientReference(fw.Name, fwHostIpRange.RangeString, op.TcId);
                                        fwHostTc = null;
                                        continue;
                                    }
                                    result = false;
                                }
                                // Reached after a peer attempt returns normally or after a
                                // non-retried exception; either way the loop ends here.
                                MgrThinClient.Instance.UnlockFwHostId(fwHostTc.Id);
                                break;
                            }
                            else if (i >= MAX_RETRY - 1)
                            {
                                // Last attempt and still no peer: an immediate upgrade takes
                                // ownership of the range mutex and registers itself as host before
                                // downloading from the repository.
                                if (!canDefer && idlePeriod <= 0 && !onReboot)
                                {
                                    fwMutex = new Mutex(true, fw.Name + "_" + fwHostIpRange.RangeString);
                                    Firmware.AddFwHostId(fwName, fwHostIpRange.RangeString, op.TcId);
                                }
                                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.PENDING, "Upgrading from Manager repository...");
                                // This overload takes the firmware object itself instead of a peer
                                // address and path, so the files come from the Manager repository.
                                result = ObderenAgentManager.DeferrableFirmwareUpgrade(op.TcId, op.OperationId, fw, doFactory, canDefer, acceptTimeout, idlePeriod, onReboot, maxDeferralTime);
                                if (!canDefer && idlePeriod <= 0 && !onReboot)
                                {
                                    if (result)
                                    {
                                        DAOThinClientOperation.UpdateMessage(op.OperationId, "Upgrade successful. Waiting for client reboot...");
                                        // A successful immediate repository upgrade waits for the
                                        // client to come back online and then sleeps another 5000
                                        // ms before the final message.
                                        MgrDiscovery.WaitForClientOnline(op.TcId, 300);
                                        Thread.Sleep(5000);
                                    }
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Without the relay, the range comes from the database lookup on LastIP. A
                        // null range skips all peer logic and goes straight to the repository.
                        fwHostIpRange = DAOIPRange.FindIpRange(tc.LastIP);
                        if (fwHostIpRange != null)
                        {
                            Firmware.AddFwClientReference(fw.Name, fwHostIpRange.RangeString, op.TcId);
                            if (Mutex.TryOpenExisting(fw.Name + "_" + fwHostIpRange.RangeString, out fwMutex))
                            {
                                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.PENDING, "Waiting for another firmware upgrade to complete...");
                                // This wait takes no cancellation token, so a cancel is not seen
                                // until the other upgrade releases the mutex. The mutex is then
                                // released and closed at once, as in the relay branch.
                                if (fwMutex.WaitOne())
                                {
                                    fwMutex.ReleaseMutex();
                                    fwMutex.Close();
                                    fwMutex = null;
                                }
                            }
                            else if (!canDefer && idlePeriod <= 0 && !onReboot)
                            {
                                fwMutex = new Mutex(true, fw.Name + "_" + fwHostIpRange.RangeString);
                                Firmware.AddFwHostId(fwName, fwHostIpRange.RangeString, op.TcId);
                            }
                            try { _fwUpdateSemaphore.Release(); } catch { }

                            const int MAX_RETRY = 3;
                            for (int i = 0; i < MAX_RETRY; ++i)
                            {
                                if (!StringExtensions.IsEmpty(fwHostTcId))
                                {
                                    fwHostTc = MgrThinClient.Instance.Get(fwHostTcId);
                                    if (fwHostTc != null && fwHostTc.Alive && !ObderenAgentManager.EnableFwHosting(fwHostTc, out useHostName, true))
                                    {
                                        // This branch logs and addresses peers by LastIP only and
                                        // ignores PrivateIP.
                                        ServerLog.LogWarning("({0}, {1}, {2}) Failed to enable firmware hosting on peer.", fwHostTc.Name, fwHostTc.Id, fwHostTc.LastIP);
                                        fwHostTc = null;
                                        useHostName = string.Empty;
                                    }
                                }
                                if (fwHostTc == null)
                                {
                                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.PENDING, "Locating peer hosting the firmware files...");
                                    fwHostTc = ObderenAgentManager.FindFirmwareHost(tc, fw.Name);
                                }
                                if (doFactory)
                                {
                                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.PENDING, "Resetting factory default and upgrading firmware on '{0}' to '{1}'...", tc.Name, fw.Name);
                                }
                                if (fwHostTc != null)
                                {
                                    // The peer is always addressed by its last IP here.
                                    hostIp = fwHostTc.LastIP;
                                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.PENDING, "Upgrading from peer ({0} - {1})...", fwHostTc.Name, hostIp);
                                    Firmware.AddFwHostId(fwName, fwHostIpRange.RangeString, fwHostTc.Id);
                                    MgrThinClient.Instance.LockFwHostId(fwHostTc.Id);
                                    try
                                    {
                                        result = ObderenAgentManager.DeferrableFirmwareUpgrade(op.TcId, op.OperationId, hostIp, fwHostTc.FwHostPath, 80, doFactory, canDefer, acceptTimeout, idlePeriod, onReboot, maxDeferralTime);
                                    }
                                    catch (FirmwareUpdateException ex)
                                    {
                                        // Same retry rule as in the relay branch: only "not found"
                                        // or "timeout" before the last attempt leads to a new
                                        // search.
                                        if (i < MAX_RETRY - 1 && (ex.Message.IndexOf("not found", StringComparison.OrdinalIgnoreCase) != -1 || ex.Message.IndexOf("timeout", StringComparison.OrdinalIgnoreCase) != -1))
                                        {
                                            MgrThinClient.Instance.UnlockFwHostId(fwHostTc.Id);
                                            Firmware.RemoveFwClientReference(fw.Name, fwHostIpRange.RangeString, op.TcId);
                                            fwHostTc = null;
                                            continue;
                                        }
                                        result = false;
                                    }
                                    MgrThinClient.Instance.UnlockFwHostId(fwHostTc.Id);
                                    break;
                                }
                                else if (i >= MAX_RETRY - 1)
                                {
                                    if (!canDefer && idlePeriod <= 0 && !onReboot)
                                    {
                                        fwMutex = new Mutex(true, fw.Name + "_" + fwHostIpRange.RangeString);
                                        Firmware.AddFwHostId(fwName, fwHostIpRange.RangeString, op.TcId);
                                    }
                                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.PENDING, "Upgrading from Manager repository...");
                                    result = ObderenAgentManager.DeferrableFirmwareUpgrade(op.TcId, op.OperationId, fw, doFactory, canDefer, acceptTimeout, idlePeriod, onReboot, maxDeferralTime);
                                    if (!canDefer && idlePeriod <= 0 && !onReboot)
                                    {
                                        if (result)
                                        {
                                            DAOThinClientOperation.UpdateMessage(op.OperationId, "Upgrade successful. Waiting for client reboot...");
                                            // After the reboot wait, this branch adds no extra
                                            // sleep.
                                            MgrDiscovery.WaitForClientOnline(op.TcId, 300);
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // With no known range there is no mutex and no client reference, so
                            // the finally only has the host unlock left to try.
                            try { _fwUpdateSemaphore.Release(); } catch { }
                            ServerLog.LogWarning("Unable to determine client IP address range. Will now upgrade from Manager repository.");
                            DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.PENDING, "Unable to determine client IP address range. Upgrading from Manager repository...");
                            result = ObderenAgentManager.DeferrableFirmwareUpgrade(op.TcId, op.OperationId, fw, doFactory, canDefer, acceptTimeout, idlePeriod, onReboot, maxDeferralTime);
                        }
                    }
                    // Only immediate upgrades write a final message; deferred ones leave the
                    // record as the agent call left it. A successful factory reset also deletes
                    // the client's configured entry.
                    if (!canDefer && idlePeriod <= 0 && !onReboot)
                    {
                        if (result)
                        {
                            if (doFactory)
                            {
                                MgrThinClient.Instance.DeleteConfiguredClient(tc);
                            }
                            // For example, firmware "X" through a peer with doFactory set gives
                            // "Successfully reset to factory default and upgraded firmware to 'X'
                            // using peer (<peer ip>)." A repository upgrade leaves hostIp empty
                            // and drops the peer part.
                            DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully {2}upgraded firmware to '{0}'{1}.", fwName, !StringExtensions.IsEmpty(hostIp) ? " using peer (" + hostIp + ")" : String.Empty, doFactory ? "reset to factory default and " : String.Empty);
                        }
                        else
                        {
                            DAOThinClientOperation.PrependMessage(op.OperationId, "(Firmware: {0})", fwName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and thrown again; the finally below still runs its
                    // cleanup.
                    ServerLog.LogException(ex, true);
                    throw ex;
                }
                finally
                {
                    try
                    {
                        // Releases and closes a mutex this call still holds. Errors from either
                        // step are swallowed so that the host unlock and the reference removal
                        // still run.
                        if (fwMutex != null)
                        {
                            fwMutex.ReleaseMutex();
                            fwMutex.Close();
                        }
                    }
                    catch { }
                    try
                    {
                        if (fwHostTc != null)
                        {
                            MgrThinClient.Instance.UnlockFwHostId(fwHostTc.Id);
                        }
                    }
                    catch { }
                    // Removes the client reference added before the mutex step. Both values are
                    // checked because an early return or throw can leave the range unset.
                    if (fw != null && fwHostIpRange != null)
                    {
                        Firmware.RemoveFwClientReference(fw.Name, fwHostIpRange.RangeString, op.TcId);
                    }
                }
            }
            else
            {
                // OBDEREN without a peer: a direct repository upgrade that uses no semaphore, no
                // mutex and no host bookkeeping.
                if (doFactory)
                {
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.PENDING, "Resetting factory default and upgrading firmware on '{0}' to '{1}'...", tc.Name, fwName);
                }
                else
                {
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.PENDING, "Upgrading firmware on '{0}' to '{1}'...", tc.Name, fwName);
                }
                // The same repository overload as the peer fallback, but with no wait for the
                // client to come back online afterwards.
                result = ObderenAgentManager.DeferrableFirmwareUpgrade(op.TcId, op.OperationId, fw, doFactory, canDefer, acceptTimeout, idlePeriod, onReboot, maxDeferralTime);
                if (!canDefer && idlePeriod <= 0 && !onReboot)
                {
                    if (result)
                    {
                        if (doFactory)
                        {
                            // A successful factory reset removes the client's configured entry, as
                            // on the peer path.
                            MgrThinClient.Instance.DeleteConfiguredClient(tc);
                        }
                        DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully {2}upgraded firmware on '{0}' to '{1}'.", tc.Name, fwName, doFactory ? "reset to factory default and " : String.Empty);
                    }
                    else
                    {
                        DAOThinClientOperation.PrependMessage(op.OperationId, "(Firmware: {0})", fwName);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only OBDEREN clients can flash a BIOS. The status is set to Pending before the agent takes
        /// over, and other platforms throw.
        /// </summary>
        public static bool FlashBios(MgrRPCOperation op, ThinClient tc, string biosName)
        {
            // MessageInfo is set before the platform check, so the operation carries the BIOS name
            // even when the call throws.
            op.MessageInfo = "BIOS: " + biosName;
            if (tc.Platform == ClientPlatform.OBDEREN)
            {
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.PENDING);
                return ObderenAgentManager.FlashBios(op.OperationId, tc, biosName);
            }
            else
            {
                throw new InvalidOperationException("Flashing BIOS is not currently supported on " + tc.Platform.GetDisplayName() + " client '" + tc.Name + "'.");
            }
        }

        /// <summary>
        /// Installs the given Windows Agent version on XTC clients and throws for any other
        /// platform. With the write filter enabled it installs nothing and returns the result of
        /// disabling the filter. The return value is the installer's result, or false when a
        /// pending-reboot operation has timed out.
        /// </summary>
        public static bool InstallXta(MgrRPCOperation op, ThinClient tc, string version)
        {
            var result = true;
            op.MessageInfo = "Version: " + version;
            switch (tc.Platform)
            {
                case ClientPlatform.XTC:
                    // For a relay client running XTA, up to two connection attempts are made.
                    // After each failed attempt a "tcrefresh" JSON-RPC request goes to all
                    // receivers, with a 3000 ms sleep only if that send reports true. For example,
                    // two failed opens give r = 2 and end the loop with rmt null.
                    if (tc.UsingWsRelay && tc.AgentType == AgentType.XTA)
                    {
                        XtcRemoting rmt = null;
                        int r = 0;
                        while (r < 2 && ((rmt = XtcAgentManager.OpenConnection(tc.Id)) == null))
                        {
                            if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>() { { "tcid", tc.Id } }))
                            {
                                Thread.Sleep(3000);
                            }
                            r++;
                        }
                        if (rmt != null)
                        {
                            // A connection that opened is closed right away; nothing is sent over
                            // it here.
                            rmt.Close();
                        }
                    }
                    if (tc.EWFState == EWFState.Enabled)
                    {
                        // Passes false to DisableWriteFilterAndReboot and returns its result
                        // without installing anything.
                        return DisableWriteFilterAndReboot(op, tc, false);
                    }
                    else
                    {
                        // A PENDING_REBOOT operation one day old or more, measured from its
                        // record's DateTime to DateTime.Now, is cancelled with false. For example,
                        // one created 30 hours earlier is cancelled, while one created 2 hours
                        // earlier has its write filter re-enabled and goes on to install.
                        if (DAOThinClientOperationBase.GetStatus(op.OperationId) == ThinClientOperationStatus.PENDING_REBOOT)
                        {
                            var pendingOp = DAOThinClientOperationBase.Get(op.OperationId);
                            if (DateTime.Now - pendingOp.DateTime >= TimeSpan.FromDays(1))
                            {
                                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.CANCELLED, "Timed-out pending Windows Agent {0} installation on '{1}'.", version, tc.Name);
                                return false;
                            }
                            else
                            {
                                ReenableWriteFilter(op, tc);
                            }
                        }
                        DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.PENDING, "Installing Windows Agent package '{0}' on '{1}'...", version, tc.Name);
                        // GaldaVio agents use their own installer; all others use XtcAgentUpdate.
                        if (tc.AgentType == AgentType.GaldaVio)
                        {
                            result = GaldaVioAgentManager.InstallAgentPackage(op.OperationId, op.TcId, version);
                        }
                        else
                        {
                            result = XtcAgentUpdate.Instance.Install(op.TcId, version, true);
                        }
                        // Success and failure both overwrite the operation message; the status is
                        // left as the installer set it.
                        if (result)
                        {
                            DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully installed Windows Agent package '{0}' on '{1}'.", version, tc.Name);
                        }
                        else
                        {
                            DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to install Windows Agent package '{0}' on '{1}'.", version, tc.Name);
                        }
                    }
                    break;

                default:
                    // Every platform except XTC ends up here, with the platform's display name in
                    // the message.
                    throw new InvalidOperationException(string.Format("Install Windows Agent operation is not supported on {0} client '{1}'.", tc.Platform.GetDisplayName(), tc.Name));
            }
            return result;
        }
    }
}
