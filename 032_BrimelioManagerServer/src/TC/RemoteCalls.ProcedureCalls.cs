/*
 * Turns thin-client operation requests into stored operation records and runs them through
 * per-type handlers. DoProcedureCall and its principal overload look up the client, validate
 * signed firmware, insert a record and call DoRpcOperation directly, while BeginProcedureCall
 * inserts the record, queues the work on one of three task schedulers and returns the record id at
 * once. DoCancellableRpcOperation reads the string parameters by position and routes each type
 * through three tiers: handlers with no client checks, handlers that need the client unlocked, and
 * handlers that also need it online. Failures are logged and written to the operation record, and
 * a finally block sets the stored status from op.Success. A signed firmware name gets its own
 * validation record, linked ahead of the upgrade record.
 */
namespace Brimelio.Manager.Server.TC
{
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Runtime.CompilerServices;
    using System.ServiceModel;
    using Brimelio.Manager.Common;
    using Brimelio.Manager.Logging;
    using Brimelio.Manager.Server.AccessControl;
    using Brimelio.Manager.Server.Data;
    using Brimelio.Manager.Server.TaskScheduling;
    using Brimelio.Manager.Toolkit;

    public partial class RemoteCalls
    {
        #region Public Static Methods

        /// <summary>
        /// Runs one operation and records its outcome, and lets no exception escape.
        /// BeginProcedureCall calls it for firmware upgrades and Windows updates with a
        /// per-operation token. Parameters are strings read by position; bool.Parse accepts only
        /// "true" or "false" in any case, and int.Parse only integer text, so any other value
        /// throws FormatException, which the catch below logs and stores as a failure.
        /// </summary>
        public static void DoCancellableRpcOperation(MgrRPCOperation op, CancellationToken ct)
        {
            try
            {
                // May be null; each branch checks the length it needs before indexing, and
                // optional trailing values fall back to false, 0 or null.
                var srvParams = op.Parameters;
                // With an empty TcId no client is looked up and tcObj stays null, which suits
                // types such as FirmwareInstall that never read it.
                var tcObj = !op.TcId.IsEmpty() ? MgrThinClient.Instance.Get(op.TcId) : null;

                // A token cancelled before dispatch throws OperationCanceledException here, so the
                // operation is logged and recorded as failed by the catch and finally blocks, not
                // skipped without a trace.
                ct.ThrowIfCancellationRequested();

                // First tier: these types run before the lock and online checks of the default
                // branch, so they can run on a locked or offline client or on no client at all.
                switch (op.Type)
                {
                    case ThinClientOperationType.Generic:
                        // Both values are optional: the first defaults to an empty string and the
                        // second to false, so a null or empty parameter array is accepted.
                        op.Success = TakeOwnership(op,
                                                   tcObj,
                                                   srvParams != null && srvParams.Length > 0 ? srvParams[0] : string.Empty,
                                                   srvParams != null && srvParams.Length > 1 ? bool.Parse(srvParams[1]) : false);
                        break;

                    case ThinClientOperationType.FirmwareInstall :
                        if (srvParams != null && srvParams.Length > 0)
                        {
                            // Trim removes every leading and trailing slash or backslash, so
                            // "\\pkg/" is passed as "pkg"; slashes inside the name stay. This
                            // handler gets no client object.
                            op.Success = FirmwareInstall(op,
                                                         srvParams[0].Trim('/', '\\'),
                                                         srvParams.Length > 1 ? bool.Parse(srvParams[1]) : false);
                        }
                        else
                        {
                            // FirmwareInstall requires at least the firmware name at index 0.
                            throw new ArgumentException($"({op.Type.GetName()}) No firmware name specified.");
                        }
                        break;

                    case ThinClientOperationType.WAKE_ON_LAN:
                        // Gets the client object without checking whether it is online or locked.
                        op.Success = Wake(op, tcObj);
                        break;

                    // Needs at least three values: template at index 0, a flag at 1, and one
                    // client id per remaining entry. For ["tpl","true","a","b"] the targets are a
                    // and b, and the last four arguments are fixed at false and 0.
                    case ThinClientOperationType.ApplyCfgTemplateBulk:
                        if (srvParams != null && srvParams.Length > 2)
                        {
                            // The result is not stored in op.Success, so op.Success keeps the
                            // value it had before dispatch.
                            QueuedApplyCfgTemplate(srvParams[0],
                                                   bool.Parse(srvParams[1]),
                                                   srvParams.Skip(2).ToList(),
                                                   false,
                                                   0,
                                                   0,
                                                   0);
                        }
                        else
                        {
                            throw new ArgumentException($"({op.Type.GetName()}) No target clients specified.");
                        }
                        break;

                    // Same template and flag as the bulk form, but the targets arrive as one
                    // comma-separated string at index 2, and indexes 3 to 6 are optional.
                    case ThinClientOperationType.QUEUED_APPLY_CFG_TEMPLATE:
                        if (srvParams != null && srvParams.Length > 2)
                        {
                            // For ["tpl","false","a,b"] the target list comes from
                            // CsvStringToStringList on "a,b", and the remaining arguments default
                            // to false, 0, 0 and 0.
                            QueuedApplyCfgTemplate(srvParams[0],
                                                   bool.Parse(srvParams[1]),
                                                   srvParams[2].CsvStringToStringList(),
                                                   srvParams.Length > 3 ? bool.Parse(srvParams[3]) : false,
                                                   srvParams.Length > 4 ? int.Parse(srvParams[4]) : 0,
                                                   srvParams.Length > 5 ? int.Parse(srvParams[5]) : 0,
                                                   srvParams.Length > 6 ? int.Parse(srvParams[6]) : 0);
                        }
                        else
                        {
                            throw new ArgumentException($"({op.Type}) No target clients specified.");
                        }
                        break;

                    // DOWNLOAD_LOGS needs the file name at index 0 and passes the client object
                    // with it.
                    case ThinClientOperationType.DOWNLOAD_LOGS:
                        if (srvParams != null && srvParams.Length > 0)
                        {
                            op.Success = DownloadLogs(op, tcObj, srvParams[0]);
                        }
                        else
                        {
                            throw new ArgumentException($"({op.Type}) No filename specified.");
                        }
                        break;

                    // Second tier: every type not handled above must pass the lock check before it
                    // is dispatched.
                    default:
                        // GetIsLocked also returns a reason, which is added to the message only
                        // when it is non-empty, e.g. "'PC1' is locked by another process. (Reason:
                        // upgrade)".
                        if (MgrThinClient.Instance.GetIsLocked(op.TcId, out var reason))
                        {
                            // The record is marked FAILED here, before the throw; the catch then
                            // writes the error message and the finally block reads the stored
                            // status back.
                            DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED);
                            throw new InvalidOperationException($"'{tcObj.Name}' is locked by another process." + (!reason.IsEmpty() ? $" (Reason: {reason})" : string.Empty));
                        }

                        // These three types need the client unlocked but not online, so they run
                        // before the Alive check below.
                        switch (op.Type)
                        {
                            case ThinClientOperationType.SET_FOR_RECOVERY:
                                // The flag at index 0 defaults to true when the parameters are
                                // missing, unlike most optional flags here, which default to
                                // false.
                                op.Success = SetForRecovery(op,
                                                            tcObj,
                                                            srvParams != null && srvParams.Length > 0 ? bool.Parse(srvParams[0]) : true);
                                break;

                            // Needs at least three values: a string at 0 and two flags at 1 and 2;
                            // a fourth string is optional and null when absent.
                            case ThinClientOperationType.GENERATE_CFG_TEMPLATE:
                                if (srvParams != null && srvParams.Length > 2)
                                {
                                    op.Success = GenerateCfgTemplate(op,
                                                                     tcObj,
                                                                     srvParams[0],
                                                                     bool.Parse(srvParams[1]),
                                                                     bool.Parse(srvParams[2]),
                                                                     srvParams.Length > 3 ? srvParams[3] : null);
                                }
                                else
                                {
                                    throw new ArgumentException($"({op.Type.GetName()}) Invalid template arguments specified.");
                                }
                                break;

                            case ThinClientOperationType.APPLY_CFG_TEMPLATE:
                                if (srvParams != null && srvParams.Length > 0)
                                {
                                    // Passes the operation and client ids, not the client object,
                                    // with the template name at index 0 and indexes 1 to 7
                                    // optional (flags default to false, numbers to 0).
                                    op.Success = ApplyCfgTemplate(op.OperationId,
                                                                  op.TcId,
                                                                  srvParams[0],
                                                                  srvParams.Length > 1 ? bool.Parse(srvParams[1]) : false,
                                                                  srvParams.Length > 2 ? bool.Parse(srvParams[2]) : false,
                                                                  srvParams.Length > 3 ? srvParams[3] : null,
                                                                  srvParams.Length > 4 ? bool.Parse(srvParams[4]) : false,
                                                                  srvParams.Length > 5 ? int.Parse(srvParams[5]) : 0,
                                                                  srvParams.Length > 6 ? int.Parse(srvParams[6]) : 0,
                                                                  srvParams.Length > 7 ? int.Parse(srvParams[7]) : 0);
                                }
                                else
                                {
                                    throw new ArgumentException($"({op.Type.GetName()}) Invalid template arguments specified.");
                                }
                                break;

                            // Third tier: every remaining type also requires the client to be
                            // online.
                            default:
                                // Alive is read from the client object fetched at the start of the
                                // method.
                                if (!tcObj.Alive)
                                {
                                    throw new InvalidOperationException($"'{tcObj.Name}' is offline.");
                                }

                                // Types that match no case here are dispatched to no handler, and
                                // op.Success keeps its prior value.
                                switch (op.Type)
                                {
                                    case ThinClientOperationType.Shadow:
                                        // Shadowing start and stop take only the client object.
                                        op.Success = StartShadowing(op, tcObj);
                                        break;

                                    case ThinClientOperationType.CancelShadow:
                                        op.Success = StopShadowing(op, tcObj);
                                        break;

                                    case ThinClientOperationType.RESEAL:
                                        // Only the presence of index 0 is checked, yet index 1 is
                                        // also read.
                                        if (srvParams != null && srvParams.Length > 0)
                                        {
                                            op.Success = Reseal(op,
                                                                tcObj,
                                                                bool.Parse(srvParams[0]),
                                                                int.Parse(srvParams[1]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type.GetName()}) Invalid reseal arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.DoFactory:
                                        if (srvParams != null && srvParams.Length > 0)
                                        {
                                            // Index 0 is a required flag; index 1 is an optional
                                            // flag that defaults to false.
                                            op.Success = Factory(op,
                                                                 tcObj,
                                                                 bool.Parse(srvParams[0]),
                                                                 srvParams.Length > 1 ? bool.Parse(srvParams[1]) : false);
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type.GetName()}) Invalid do factory arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.LogoffUser:
                                        // Reads index 0 without a length check.
                                        op.Success = LogoffActiveUser(op,
                                                                      tcObj,
                                                                      bool.Parse(srvParams[0]));
                                        break;

                                    case ThinClientOperationType.Shutdown:
                                        if (srvParams != null && srvParams.Length > 0)
                                        {
                                            // Index 0 is a required flag; indexes 1 to 4 are
                                            // optional, with numbers defaulting to 0 and the flag
                                            // at 2 to false.
                                            op.Success = SystemShutdown(op,
                                                                        tcObj,
                                                                        bool.Parse(srvParams[0]),
                                                                        srvParams.Length > 1 ?  int.Parse(srvParams[1]) : 0,
                                                                        srvParams.Length > 2 ? bool.Parse(srvParams[2]) : false,
                                                                        srvParams.Length > 3 ? int.Parse(srvParams[3]) : 0,
                                                                        srvParams.Length > 4 ? int.Parse(srvParams[4]) : 0);
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type.GetName()}) Invalid shutdown arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.CANCEL_SHUTDOWN:
                                        op.Success = CancelShutdown(op, tcObj);
                                        break;

                                    case ThinClientOperationType.PullConfig:
                                        // Takes no parameters; the pull runs against the live
                                        // client object.
                                        op.Success = PullCfg(op, tcObj);
                                        break;

                                    case ThinClientOperationType.PushConfig:
                                        // Every value is optional, so PushConfig runs even with a
                                        // null parameter array; each defaults to false or 0 when
                                        // its index is missing.
                                        op.Success = PushCfg(op,
                                                              tcObj,
                                                              srvParams != null && srvParams.Length > 0 ? bool.Parse(srvParams[0]) : false,
                                                              srvParams != null && srvParams.Length > 1 ? int.Parse(srvParams[1]) : 0,
                                                              srvParams != null && srvParams.Length > 2 ? int.Parse(srvParams[2]) : 0,
                                                              srvParams != null && srvParams.Length > 3 ? int.Parse(srvParams[3]) : 0);
                                        break;

                                    case ThinClientOperationType.EnableWriteFilter:
                                        // All four write filter flags are required, so fewer than
                                        // four values throws ArgumentException.
                                        if (srvParams != null && srvParams.Length > 3)
                                        {
                                            op.Success = SetEwfState(op,
                                                                     tcObj,
                                                                     bool.Parse(srvParams[0]),
                                                                     bool.Parse(srvParams[1]),
                                                                     bool.Parse(srvParams[2]),
                                                                     bool.Parse(srvParams[3]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type.GetName()}) Invalid write filter arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.CommitOverlay:
                                        // Reads the flag at index 0 without a length check.
                                        op.Success = CommitEwf(op,
                                                               tcObj,
                                                               bool.Parse(srvParams[0]));
                                        break;

                                    // The three firmware types share one branch, and the catch and
                                    // finally blocks below give them their own message and status
                                    // handling.
                                    case ThinClientOperationType.FirmwareUpgrade:
                                    case ThinClientOperationType.FirmwareUpgradeBios:
                                    case ThinClientOperationType.FirmwareUpgradeMsOsImage:
                                        if (srvParams != null && srvParams.Length > 0)
                                        {
                                            // This is the only dispatch that receives ct, so a
                                            // cancellation after start reaches firmware upgrades
                                            // only. Indexes 1 to 8 are optional. WinCE clients take
                                            // their own upgrade, direct or from a peer.
                                            if (tcObj.Platform == ClientPlatform.WinCE && op.Type != ThinClientOperationType.FW_UPGRADE_DEFERRABLE)
                                                op.Success = op.Type == ThinClientOperationType.FW_UPGRADE_USE_PEER
                                                    ? FirmwareUpgradeUsePeer(op, tcObj, srvParams[0], srvParams.Length > 1 && bool.Parse(srvParams[1]), srvParams.Length > 3 ? srvParams[3] : null)
                                                    : FirmwareUpgrade(op, tcObj, srvParams[0], srvParams.Length > 1 && bool.Parse(srvParams[1]));
                                            else
                                            op.Success = _FirmwareUpgrade(op,
                                                                          tcObj,
                                                                          srvParams[0],
                                                                          ct,
                                                                          srvParams.Length > 1 ? bool.Parse(srvParams[1]) : false,
                                                                          srvParams.Length > 2 ? bool.Parse(srvParams[2]) : false,
                                                                          srvParams.Length > 3 ? srvParams[3] : null,
                                                                          srvParams.Length > 4 ? bool.Parse(srvParams[4]) : false,
                                                                          srvParams.Length > 5 ? int.Parse(srvParams[5]) : 0,
                                                                          srvParams.Length > 6 ? int.Parse(srvParams[6]) : 0,
                                                                          srvParams.Length > 7 ? bool.Parse(srvParams[7]) : false,
                                                                          srvParams.Length > 8 ? int.Parse(srvParams[8]) : 0);
                                        }
                                        else
                                        {
                                            // Reached only when the parameter array is null or
                                            // empty; the firmware name at index 0 is the one
                                            // required value.
                                            throw new ArgumentException($"({op.Type.GetName()}) Invalid firmware upgrade arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.INSTALL_XTA:
                                        // InstallXta needs a version string at index 0, while
                                        // INSTALL_LATEST_XTA below takes no parameters.
                                        if (srvParams != null && srvParams.Length > 0)
                                        {
                                            op.Success = InstallXta(op, tcObj, srvParams[0]);
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type}) Invalid version argument specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.INSTALL_LATEST_XTA:
                                        op.Success = InstallLatestXta(op, tcObj);
                                        break;

                                    case ThinClientOperationType.SET_ADMIN_PASSWORD:
                                        if (srvParams != null && srvParams.Length > 0)
                                        {
                                            // The password at index 0 is passed on as given.
                                            op.Success = SetAdminPassword(op,
                                                                          tcObj,
                                                                          srvParams[0]);
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type}) Invalid admin password arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.SET_BIOS_PASSWORD:
                                        // Both BIOS password values are required, so fewer than
                                        // two throws ArgumentException.
                                        if (srvParams != null && srvParams.Length > 1)
                                        {
                                            op.Success = SetBiosPassword(op,
                                                                         tcObj,
                                                                         srvParams[0],
                                                                         srvParams[1]);
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type.GetName()}) Invalid BIOS password arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.SET_COMPUTER_NAME:
                                        if (srvParams != null && srvParams.Length > 1)
                                        {
                                            // The name at index 0 and the flag at index 1 are both
                                            // required.
                                            op.Success = SetComputerName(op,
                                                                         tcObj,
                                                                         srvParams[0],
                                                                         bool.Parse(srvParams[1]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type}) Invalid computer name arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.SET_AUTO_LOGON_INFO:
                                        // Needs five values: two flags at 0 and 1, then three
                                        // strings at 2, 3 and 4.
                                        if (srvParams != null && srvParams.Length > 4)
                                        {
                                            op.Success = SetAutoLogonInfo(op,
                                                                          tcObj,
                                                                          bool.Parse(srvParams[0]),
                                                                          bool.Parse(srvParams[1]),
                                                                          srvParams[2],
                                                                          srvParams[3],
                                                                          srvParams[4]);
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type}) Invalid auto-logon arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.ENABLE_PXE_RELAY:
                                        if (srvParams != null && srvParams.Length > 0)
                                        {
                                            // PXE relay and VNC prompt each need one flag at index
                                            // 0.
                                            op.Success = EnablePxeRelay(op,
                                                                        tcObj,
                                                                        bool.Parse(srvParams[0]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type.GetName()}) Invalid PXE relay arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.ENABLE_VNC_PROMPT:
                                        if (srvParams != null && srvParams.Length > 0)
                                        {
                                            op.Success = EnableVncPrompt(op,
                                                                         tcObj,
                                                                         bool.Parse(srvParams[0]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type.GetName()}) Invalid VNC prompt arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.SYSPREP:
                                        if (srvParams != null && srvParams.Length > 3)
                                        {
                                            // Three strings and then a required flag at index 3.
                                            op.Success = Sysprep(op,
                                                                 tcObj,
                                                                 srvParams[0],
                                                                 srvParams[1],
                                                                 srvParams[2],
                                                                 bool.Parse(srvParams[3]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type.GetName()}) Invalid sysprep arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.JOIN_DOMAIN:
                                        if (srvParams != null && srvParams.Length > 5)
                                        {
                                            // Needs six values: three strings, then three flags at
                                            // indexes 3 to 5.
                                            op.Success = JoinDomain(op,
                                                                    tcObj,
                                                                    srvParams[0],
                                                                    srvParams[1],
                                                                    srvParams[2],
                                                                    bool.Parse(srvParams[3]),
                                                                    bool.Parse(srvParams[4]),
                                                                    bool.Parse(srvParams[5]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type}) Invalid join domain arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.RENAME_AND_JOIN_DOMAIN:
                                        if (srvParams != null && srvParams.Length > 4)
                                        {
                                            // Needs five values: four strings, then a flag at
                                            // index 4.
                                            op.Success = RenameAndJoinDomain(op,
                                                                             tcObj,
                                                                             srvParams[0],
                                                                             srvParams[1],
                                                                             srvParams[2],
                                                                             srvParams[3],
                                                                             bool.Parse(srvParams[4]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type}) Invalid rename and join domain arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.JOIN_WORKGROUP:
                                        if (srvParams != null && srvParams.Length > 3)
                                        {
                                            // Joining a workgroup and renaming in a domain both
                                            // take three strings and a flag at index 3.
                                            op.Success = JoinWorkgroup(op,
                                                                       tcObj,
                                                                       srvParams[0],
                                                                       srvParams[1],
                                                                       srvParams[2],
                                                                       bool.Parse(srvParams[3]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type}) Invalid join workgroup arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.RENAME_IN_DOMAIN:
                                        if (srvParams != null && srvParams.Length > 3)
                                        {
                                            op.Success = RenameInDomain(op,
                                                                        tcObj,
                                                                        srvParams[0],
                                                                        srvParams[1],
                                                                        srvParams[2],
                                                                        bool.Parse(srvParams[3]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type}) Invalid rename in domain arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.Unjoin:
                                        if (srvParams != null && srvParams.Length > 3)
                                        {
                                            // Two strings at 0 and 1, then two flags at 2 and 3.
                                            op.Success = UnjoinDomainOrWorkgroup(op,
                                                                                 tcObj,
                                                                                 srvParams[0],
                                                                                 srvParams[1],
                                                                                 bool.Parse(srvParams[2]),
                                                                                 bool.Parse(srvParams[3]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type}) Invalid unjoin arguments specified.");
                                        }
                                        break;

                                    case ThinClientOperationType.EXECUTE_WIN_UPDATE:
                                        if (srvParams != null && srvParams.Length > 0)
                                        {
                                            // Windows update needs index 0; this path is also
                                            // queued on the long-running scheduler by
                                            // BeginProcedureCall.
                                            op.Success = ExecuteWinUpdate(op, tcObj, srvParams[0]);
                                        }
                                        else
                                        {
                                            throw new ArgumentException($"({op.Type.GetName()}) Invalid Win update arguments specified.");
                                        }
                                        break;
                                }
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // The client is fetched again because the tcObj from the try block is out of scope
                // here.
                Common.ThinClient tcObj = null;

                // A failing lookup is swallowed so that it cannot replace the original exception;
                // tcObj then stays null and the log gets empty IP and name fields.
                try
                {
                    tcObj = MgrThinClient.Instance.Get(op.TcId);
                }
                catch {}

                // The log line ties the exception to the operation id, type, client id, last IP
                // and name.
                ServerLog.LogException(ex, true, "(OperationID: {0}; Type: {1}; TargetID: {2}; TargetIP: {3}; TargetName: {4})", op.OperationId, op.Type.ToString(), op.TcId, tcObj?.LastIP, tcObj?.Name);

                // Firmware types add the error to the record's messages, while the other types
                // replace the message with one that starts with "Remote operation failed.".
                if (op.Type == ThinClientOperationType.FirmwareUpgrade ||
                    op.Type == ThinClientOperationType.FirmwareUpgradeBios ||
                    op.Type == ThinClientOperationType.FirmwareUpgradeMsOsImage)
                {
                    if (op.OperationId > 0)
                    {
                        // With MessageInfo "step 2" and an InvalidOperationException "'PC1' is
                        // offline.", the added text is "(step 2) (ERROR: InvalidOperationException
                        // - 'PC1' is offline.)"; an empty MessageInfo drops the first part.
                        DAOThinClientOperation.AppendMessage(op.OperationId, "{0}(ERROR: {1} - {2})", !op.MessageInfo.IsEmpty() ? $"({op.MessageInfo}) " : string.Empty, ex.GetType().Name, ex.Message);
                    }
                    else
                    {
                        // An operation with no stored record gets one here, marked FAILED straight
                        // away, because the finally block only updates records with a positive id.
                        var opId = DAOThinClientOperation.Insert(tcObj.Id, tcObj.Name, op.Type, op.Parameters);
                        DAOThinClientOperation.AppendMessage(opId, "{0}(ERROR: {1} - {2})", !op.MessageInfo.IsEmpty() ? $"({op.MessageInfo}) " : string.Empty, ex.GetType().Name, ex.Message);
                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED);
                    }
                }
                else
                {
                    if (op.OperationId > 0)
                    {
                        // Same format as the firmware message, prefixed with "Remote operation
                        // failed. ".
                        DAOThinClientOperation.UpdateMessage(op.OperationId, "Remote operation failed. {0}(ERROR: {1} - {2})", !op.MessageInfo.IsEmpty() ? $"({op.MessageInfo}) " : string.Empty, ex.GetType().Name, ex.Message);
                    }
                    else
                    {
                        // As in the firmware branch, an operation with no record gets a new one
                        // that is failed at once.
                        var opId = DAOThinClientOperation.Insert(tcObj.Id, tcObj.Name, op.Type, op.Parameters);
                        DAOThinClientOperation.UpdateMessage(opId, "Remote operation failed. {0}(ERROR: {1} - {2})", !op.MessageInfo.IsEmpty() ? $"({op.MessageInfo}) " : string.Empty, ex.GetType().Name, ex.Message);
                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED);
                    }
                }

                // Setting op.Success to false makes the finally block store FAILED for this
                // record.
                op.Success = false;
            }
            finally
            {
                // Runs on success, on failure and on cancellation, but only for operations with a
                // stored record.
                if (op.OperationId > 0)
                {
                    // The status is read back from the store, so a status written by a handler or
                    // by the lock check decides whether it is overwritten.
                    var status = DAOThinClientOperation.GetStatus(op.OperationId);
                    // Any status ordered after Completed is left as stored, except Pending, the
                    // status a record is inserted with.
                    if (status <= ThinClientOperationStatus.SUCCEEDED || status == ThinClientOperationStatus.PENDING)
                    {
                        switch (op.Type)
                        {
                            case ThinClientOperationType.FirmwareUpgrade:
                            case ThinClientOperationType.FirmwareUpgradeBios:
                            case ThinClientOperationType.FirmwareUpgradeMsOsImage:
                                // Unlike other types, a firmware record already at SUCCEEDED is
                                // left alone: with a stored SUCCEEDED and op.Success false it
                                // stays SUCCEEDED.
                                if (status < ThinClientOperationStatus.SUCCEEDED || status == ThinClientOperationStatus.PENDING)
                                {
                                    DAOThinClientOperation.UpdateStatus(op.OperationId, op.Success ? ThinClientOperationStatus.SUCCEEDED : ThinClientOperationStatus.FAILED);
                                }
                                break;

                            default:
                                // Other types are always overwritten inside the range above: a
                                // stored SUCCEEDED with op.Success false becomes FAILED.
                                DAOThinClientOperation.UpdateStatus(op.OperationId, op.Success ? ThinClientOperationStatus.SUCCEEDED : ThinClientOperationStatus.FAILED);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates a signed firmware package in its own operation record before an upgrade is
        /// queued. It returns false only when validation ran and failed; in every other case it
        /// returns true. validationOpId is the validation record id, or -1 when no validation
        /// record was made.
        /// </summary>
        private static bool ValidateSignedFirmwareBeforeUpgrade(string tcId, string tcName, string fwName, out int validationOpId)
        {
            validationOpId = -1;

            // An empty name or an unsigned package needs no validation, so the upgrade goes ahead
            // with no extra record.
            if (fwName.IsEmpty() || !FirmwareSignatureValidator.IsSignedFirmware(fwName))
            {
                return true;
            }

            // The validation gets its own record of type ValidateMgrPackageFile, for the same
            // client, with the firmware name as its parameter.
            validationOpId = DAOThinClientOperation.Insert(tcId, tcName, ThinClientOperationType.ValidateMgrPackageFile, fwName);

            // When the insert yields no valid id, validation is skipped and the upgrade is
            // allowed, with validationOpId holding that id.
            if (validationOpId <= 0)
            {
                return true;
            }

            // The record is marked IN_PROGRESS, with a message built from the firmware name,
            // before the check runs.
            DAOThinClientOperation.UpdateStatus(validationOpId, ThinClientOperationStatus.IN_PROGRESS, MsgValidatingSignedFirmware, fwName);

            // On failure the validator's error text goes into the record, the record is marked
            // FAILED, and the caller skips the upgrade.
            if (!FirmwareSignatureValidator.ValidateBeforeDeploy(fwName, out var validationError))
            {
                DAOThinClientOperation.UpdateMessage(validationOpId, MsgFirmwareValidationFailed, validationError);
                DAOThinClientOperation.UpdateStatus(validationOpId, ThinClientOperationStatus.FAILED);
                return false;
            }

            // Success is recorded in the same record, and the caller links it ahead of the upgrade
            // record.
            DAOThinClientOperation.UpdateMessage(validationOpId, MsgFirmwareValidatedSuccessfully, fwName);
            DAOThinClientOperation.UpdateStatus(validationOpId, ThinClientOperationStatus.SUCCEEDED);

            return true;
        }

        /// <summary>
        /// Creates and runs one operation for a client without a principal, returning the
        /// operation, or null when the id is empty, the client is unknown, a PullConfig is in
        /// progress, or signed firmware fails validation.
        /// </summary>
        public static MgrRPCOperation DoProcedureCall(string clientId, ThinClientOperationType type, params string[] args)
        {
            // Only an empty id is logged; the other refusals return null without a log entry.
            if (!clientId.IsEmpty())
            {
                var ssetObj = DAOThinClient.Get(clientId);

                // While a PullConfig for the client is in progress every new operation is refused,
                // including another PullConfig.
                if(ssetObj != null && !DAOThinClientOperation.IsInProgress(ssetObj.Id, ThinClientOperationType.PullConfig))
                {
                    // Stays -1 unless a signed firmware validation record is created.
                    int prerequisiteOpId = -1;

                    switch (type)
                    {
                        case ThinClientOperationType.FirmwareUpgrade:
                        case ThinClientOperationType.FirmwareUpgradeBios:
                        case ThinClientOperationType.FirmwareUpgradeMsOsImage:
                            // The firmware name is the first argument; a missing name skips
                            // validation.
                            var fwName = (args != null && args.Length > 0) ? args[0] : null;
                            if (!fwName.IsEmpty() && !ValidateSignedFirmwareBeforeUpgrade(ssetObj.Id, ssetObj.Name, fwName, out prerequisiteOpId))
                            {
                                // A failed validation leaves its FAILED validation record and
                                // inserts no upgrade record.
                                return null;
                            }
                            break;
                    }

                    // The stored record gets GetPersistableOperationArgs(type, args), while the
                    // operation object below keeps the raw args for the handlers.
                    var devOpId = DAOThinClientOperation.Insert(ssetObj.Id, ssetObj.Name, type, GetPersistableOperationArgs(type, args));
                    var op = new MgrRPCOperation(ssetObj.Id, devOpId, type, args);

                    // The two records are linked only when both ids are positive.
                    if (prerequisiteOpId > 0 && devOpId > 0)
                    {
                        DAOThinClientOperation.SetOptimeBefore(prerequisiteOpId, devOpId);
                    }

                    // The operation is returned after DoRpcOperation returns.
                    DoRpcOperation(op);
                    return op;
                }
            }
            else
            {
                ServerLog.LogError("Invalid client ID specified, '{0}'", clientId);
            }

            return null;
        }

        /// <summary>
        /// Same flow as the overload above, except that the record is inserted with the caller's
        /// principal.
        /// </summary>
        public static MgrRPCOperation DoProcedureCall(TzPermissionsPrincipal principal, string clientId, ThinClientOperationType type, params string[] args)
        {
            if (!clientId.IsEmpty())
            {
                var ssetObj = DAOThinClient.Get(clientId);

                if(ssetObj != null && !DAOThinClientOperation.IsInProgress(ssetObj.Id, ThinClientOperationType.PullConfig))
                {
                    int prerequisiteOpId = -1;

                    switch (type)
                    {
                        case ThinClientOperationType.FirmwareUpgrade:
                        case ThinClientOperationType.FirmwareUpgradeBios:
                        case ThinClientOperationType.FirmwareUpgradeMsOsImage:
                            var fwName = (args != null && args.Length > 0) ? args[0] : null;
                            if (!fwName.IsEmpty() && !ValidateSignedFirmwareBeforeUpgrade(ssetObj.Id, ssetObj.Name, fwName, out prerequisiteOpId))
                            {
                                return null;
                            }
                            break;
                    }

                    // The principal is passed to Insert; every other step matches the overload
                    // without a principal.
                    var devOpId = DAOThinClientOperation.Insert(principal, ssetObj.Id, ssetObj.Name, type, GetPersistableOperationArgs(type, args));
                    var op = new MgrRPCOperation(ssetObj.Id, devOpId, type, args);

                    if (prerequisiteOpId > 0 && devOpId > 0)
                    {
                        DAOThinClientOperation.SetOptimeBefore(prerequisiteOpId, devOpId);
                    }

                    DoRpcOperation(op);
                    return op;
                }
            }
            else
            {
                ServerLog.LogError("Invalid client ID specified, '{0}'", clientId);
            }

            return null;
        }

        /// <summary>
        /// Queues an operation and returns its record id without waiting for the work. It returns
        /// -1 when a PullConfig is in progress, and when signed firmware fails validation it
        /// returns the validation record id, or -1 if no record was made.
        /// </summary>
        public static int BeginProcedureCall(string clientId, ThinClientOperationType type, params string[] args)
        {
            // OperationContext.Current belongs to the calling thread, so it is captured here and
            // set again inside each task.
            var currentContext = OperationContext.Current;
            // With an empty clientId no record is inserted and devOpId stays -1, which then serves
            // as the task key and the return value.
            var devOpId = -1;
            Task opTask = null;

            if (!clientId.IsEmpty())
            {
                // Checks the raw clientId; unlike DoProcedureCall, there is no check here that the
                // client exists.
                if (DAOThinClientOperation.IsInProgress(clientId, ThinClientOperationType.PullConfig))
                {
                    return -1;
                }

                // The name is read only so that it can be stored with the records.
                var tcName = DAOThinClient.GetName(clientId);
                var prerequisiteOpId = -1;

                switch (type)
                {
                    case ThinClientOperationType.FirmwareUpgrade:
                    case ThinClientOperationType.FirmwareUpgradeBios:
                    case ThinClientOperationType.FirmwareUpgradeMsOsImage:
                        var fwName = (args != null && args.Length > 0) ? args[0] : null;
                        if (!fwName.IsEmpty() && !ValidateSignedFirmwareBeforeUpgrade(clientId, tcName, fwName, out prerequisiteOpId))
                        {
                            // The caller gets the failed validation record's id, so its FAILED
                            // status and message can be looked up; no upgrade record is inserted.
                            return (prerequisiteOpId > 0) ? prerequisiteOpId : -1;
                        }
                        break;
                }

                // The record is inserted before the task is queued, so the id returned at the end
                // exists in the store while the work waits.
                devOpId = DAOThinClientOperation.Insert(clientId, tcName, type, GetPersistableOperationArgs(type, args));

                if (prerequisiteOpId > 0 && devOpId > 0)
                {
                    DAOThinClientOperation.SetOptimeBefore(prerequisiteOpId, devOpId);
                }
            }

            // Configuration types run on _configTaskScheduler under the shared _cancelSource token
            // and are tracked in _pendingConfigTasks.
            if (type == ThinClientOperationType.APPLY_CFG_TEMPLATE ||
                type == ThinClientOperationType.PullConfig ||
                type == ThinClientOperationType.PushConfig)
            {
                // The task restores the caller's context, sets MgrOpTask.Current to its own task
                // and runs DoRpcOperation, then removes its entry by devOpId.
                opTask = Task.Factory.StartNew(() =>
                {
                    OperationContext.Current = currentContext;
                    MgrOpTask.Current = opTask;
                    Log.LogDebug($"Task ID: {Task.CurrentId}, Scheduler Count: {_pendingConfigTasks.Count}");
                    DoRpcOperation(new MgrRPCOperation(clientId, devOpId, type, args));
                    _pendingConfigTasks.TryRemove(devOpId, out var rmTask);
                }, _cancelSource.Token, TaskCreationOptions.None, _configTaskScheduler);
                // The task is added to the dictionary after StartNew returns.
                _pendingConfigTasks.TryAdd(devOpId, opTask);
            }
            else if (type == ThinClientOperationType.FirmwareUpgrade ||
                     type == ThinClientOperationType.FirmwareUpgradeBios ||
                     type == ThinClientOperationType.FirmwareUpgradeMsOsImage ||
                     type == ThinClientOperationType.EXECUTE_WIN_UPDATE)
            {
                // Firmware upgrades and Windows updates each get their own token source, passed
                // both to StartNew and to DoCancellableRpcOperation, so cancelling it stops a task
                // that has not started and reaches the dispatch check of one that has.
                var cs = new CancellationTokenSource();
                opTask = Task.Factory.StartNew(() =>
                {
                    // The token source is registered under devOpId once the task starts running,
                    // and it is removed when DoCancellableRpcOperation returns.
                    _taskCancellations.TryAdd(devOpId, cs);
                    Log.LogDebug($"Task ID: {Task.CurrentId}, Scheduler Count: {_pendingLongRunningTasks.Count} --- waiting ---");
                    // The task blocks for 250 ms before it restores the context and reads opTask.
                    Task.Delay(250).Wait();
                    OperationContext.Current = currentContext;
                    MgrOpTask.Current = opTask;
                    Log.LogDebug($"Task ID: {Task.CurrentId}, Scheduler Count: {_pendingLongRunningTasks.Count} --- starting ---");
                    // DoCancellableRpcOperation catches its own exceptions, so the two removals
                    // below run after it returns.
                    DoCancellableRpcOperation(new MgrRPCOperation(clientId, devOpId, type, args), cs.Token);
                    _taskCancellations.TryRemove(devOpId, out var rmTaskCancel);
                    _pendingLongRunningTasks.TryRemove(devOpId, out var rmTask);
                }, cs.Token, TaskCreationOptions.LongRunning, _longRunningTaskScheduler);
                // Long-running tasks are tracked in _pendingLongRunningTasks, keyed by record id.
                _pendingLongRunningTasks.TryAdd(devOpId, opTask);
            }
            else
            {
                // Every other type runs on _threadScheduler under the shared _cancelSource token.
                opTask = Task.Factory.StartNew(() =>
                {
                    OperationContext.Current = currentContext;
                    MgrOpTask.Current = opTask;
                    DoRpcOperation(new MgrRPCOperation(clientId, devOpId, type, args));
                    _pendingTasks.TryRemove(devOpId, out var rmTask);
                }, _cancelSource.Token, TaskCreationOptions.None, _threadScheduler);
                // Tracked in _pendingTasks and removed by the task once DoRpcOperation returns.
                _pendingTasks.TryAdd(devOpId, opTask);
            }

            // Returned as soon as the task is queued, so the record's status shows the outcome,
            // not this value.
            return devOpId;
        }

        #endregion
    }
}
