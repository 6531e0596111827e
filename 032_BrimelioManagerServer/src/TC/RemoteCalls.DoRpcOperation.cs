/*
 * Runs one queued remote operation by matching its type to a handler, turning its string
 * parameters into typed arguments by position, and recording the outcome on the operation's stored
 * record. Control passes through three nested switches. The outer one holds types that run with no
 * precondition. Its default first checks that the target is not locked and then handles lock-only
 * types. That default in turn checks that the target is alive before the remaining types. Each
 * handler's bool result goes into op.Success. Any exception is caught, logged with the target's
 * details and written to the record, and the finally block then sets the stored status from
 * op.Success unless the record already holds a later status.
 */
using System;
using System.Linq;
using System.Security;
using System.Threading;
using System.Security.AccessControl;
using System.Net.Sockets;
using System.Net.Http;
using System.ServiceProcess;
using System.Xml.XPath;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Common.Models;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
    public partial class RemoteCalls
    {
        /// <summary>
        /// Exceptions raised inside the try block are not rethrown, so the caller learns the result
        /// only through op.Success and the stored operation status. Parameters arrive as strings
        /// and are read by position. Optional ones that are absent become false, 0, null or an
        /// empty string, depending on the case. Text that bool.Parse or int.Parse rejects raises a
        /// FormatException, which the catch block records like any other failure.
        /// </summary>
        public static void DoRpcOperation(MgrRPCOperation op)
        {
            try
            {
                // Cached once so every case indexes the same array; it may be null, which is why
                // most cases test it before checking Length.
                var _Args = op.Parameters;

                // An empty TcId skips the lookup and leaves the ThinClient null; otherwise one
                // lookup is made here and the same instance is passed to whichever handler the
                // switches select.
                ThinClient _TC = StringExtensions.IsEmpty(op.TcId) ? null : MgrThinClient.Instance.Get(op.TcId);
                var optype = op.Type;

                // Outer switch: the types listed directly here run without the lock and online
                // checks made in its default branch.
                switch (optype)
                {
                    case ThinClientOperationType.WindowsFirmwareActivate:

                        #region WindowsFirmwareActivate
                        // Requires exactly three arguments, so two or four are both rejected; for
                        // ["a","b","c"], all three are passed in order.
                        if (_Args != null && _Args.Length == 3)
                        {
                            op.Success = DisplayRemoteMessage(op, _TC, _Args[0], _Args[1], _Args[2]);
                        }
                        else
                        {
                            throw new ArgumentException(string.Format("({0}) Missing arguments.", op.Type));
                        }
                        break;

                    #endregion

                    case ThinClientOperationType.DOWNLOAD_LOGS:

                        #region DownloadLogs
                        // Only the first argument is read, as the file name; any further entries
                        // are ignored.
                        if (_Args != null && _Args.Length > 0)
                        {
                            op.Success = DownloadLogs(op, _TC, _Args[0]);
                        }
                        else
                        {
                            throw new ArgumentException(string.Format("({0}) No filename specified.", op.Type));
                        }
                        break;

                    #endregion

                    case ThinClientOperationType.RPC_RemoteControl_TakeOwnership: // 1

                        #region RPC_RemoteControl_TakeOwnership
                        // Both arguments are optional. With no array, the handler gets an empty
                        // string and false. With ["x"], it gets "x" and false. With ["x","True"],
                        // the second becomes true because bool.Parse ignores case.
                        op.Success = TakeOwnership(op, _TC, _Args != null && _Args.Length > 0 ? _Args[0] : string.Empty, _Args != null && _Args.Length > 1 ? bool.Parse(_Args[1]) : false);
                        break;

                    #endregion

                    case ThinClientOperationType.FirmwareInstall:

                        #region FirmwareInstall
                        // The target ThinClient is not passed on here; the handler receives only
                        // the operation, a trimmed name and an optional flag.
                        if (_Args != null && _Args.Length > 0)
                        {
                            // Trim strips slashes and backslashes from both ends only, so
                            // "/fw/v2\\" becomes "fw/v2" while inner separators stay.
                            op.Success = FirmwareInstall(op,
                                _Args[0].Trim(new[] { '/', '\\' }),
                                _Args.Length > 1 ? bool.Parse(_Args[1]) : false);
                        }
                        else
                        {
                            throw new ArgumentException(string.Format("({0}) No firmware name specified.", op.Type.GetName()));
                        }
                        break;

                    #endregion

                    case ThinClientOperationType.RPC_PowerOn: // 33

                        #region RPC_PowerOn
                        // Sits in the outer switch, so it is called whatever the target's lock
                        // state or Alive flag.
                        op.Success = Wake(op, _TC);
                        break;

                    #endregion

                    case ThinClientOperationType.RPC_ApplyCfgTemplateWake: // 35

                        #region RPC_ApplyCfgTemplateWake
                        // At least three arguments are needed. [0] is a string, [1] is a bool, and
                        // every entry from [2] on is collected as the target list. For example,
                        // ["t","false","a","b"] gives targets a and b.
                        if (_Args != null && _Args.Length > 2)
                        {
                            QueuedApplyCfgTemplate(_Args[0],
                                                   bool.Parse(_Args[1]),
                                                   _Args.Skip(2).ToList());
                        }
                        else
                        {
                            throw new ArgumentException(string.Format("({0}) No target clients specified.", op.Type));
                        }
                        break;

                    #endregion

                    case ThinClientOperationType.RPC_ApplyCfgTemplateWakeUsingMACs: // 39

                        #region RPC_ApplyCfgTemplateWakeUsingMACs
                        if (_Args != null && _Args.Length > 2)
                        {
                            // Same leading pair as the case above, but [2] is a single
                            // comma-separated string split by CsvStringToStringList. [3] to [6]
                            // are optional. With five arguments, [4] is parsed and the last two
                            // default to 0.
                            QueuedApplyCfgTemplate(_Args[0],
                                                   bool.Parse(_Args[1]),
                                                   _Args[2].CsvStringToStringList(),
                                                   _Args.Length > 3 ? bool.Parse(_Args[3]) : false,
                                                   _Args.Length > 4 ? int.Parse(_Args[4]) : 0, // Timeout
                                                   _Args.Length > 5 ? int.Parse(_Args[5]) : 0, // Task Buffer
                                                   _Args.Length > 6 ? int.Parse(_Args[6]) : 0 // Wake-on-LAN Attempts
                                                  );
                        }
                        else
                        {
                            throw new ArgumentException(string.Format("({0}) No target clients specified.", op.Type.GetName()));
                        }
                        break;

                    #endregion

                    // Every type not matched above passes through here, so the lock check guards
                    // both the lock-only cases and the online-only cases.
                    default: // ---------- Commands that require target to be unlocked --------------

                        #region Operation Lock Check
                        string _LockReason;
                        // The record is marked failed before the throw. The catch block then adds
                        // the error text, and the finally block may write FAILED again because
                        // catch leaves op.Success false.
                        if (MgrThinClient.Instance.GetIsLocked(op.TcId, out _LockReason))
                        {
                            DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED);
                            // The reason is appended only when non-empty. For a client named PC1
                            // with reason "imaging", the message is "'PC1' is locked by another
                            // process. (Reason: imaging)".
                            throw new InvalidOperationException(string.Format("'{0}' is locked by another process.", _TC.Name) +
                                                                (!StringExtensions.IsEmpty(_LockReason) ? string.Format(" (Reason: {0})", _LockReason) : string.Empty));
                        }
                        // Middle switch: types here need the target unlocked but not alive. Its
                        // default falls through to the online check.
                        switch (op.Type)
                        {
                            case ThinClientOperationType.RPC_SetForRecovery: // 2

                                // Unlike most optional flags, a missing argument here defaults to
                                // true rather than false.
                                op.Success = SetForRecovery(op, _TC, (_Args != null && _Args.Length > 0 ? bool.Parse(_Args[0]) : true));
                                break;

                            case ThinClientOperationType.RPC_CfgTemplateGenerate: // 23

                                // Three arguments are required: a string and two bools. A fourth,
                                // when present, is passed as is, and null is passed otherwise.
                                if (_Args != null && _Args.Length > 2)
                                {
                                    op.Success = GenerateCfgTemplate(op,
                                                                _TC,
                                                                _Args[0],
                                                                bool.Parse(_Args[1]),
                                                                bool.Parse(_Args[2]),
                                                                _Args.Length > 3 ? _Args[3] : null);
                                }
                                else
                                {
                                    throw new ArgumentException(string.Format("({0}) Invalid template arguments specified.", op.Type.GetName()));
                                }
                                break;

                            case ThinClientOperationType.RPC_CfgTemplateApply: // 24

                                if (_Args != null && _Args.Length > 0)
                                {
                                    // This handler takes the operation and client ids rather than
                                    // the objects. [0] is required, and [1] to [7] fall back to
                                    // false, null or 0 by position, so ["t","true"] leaves
                                    // everything after the second value at its default.
                                    op.Success = ApplyCfgTemplate(op.OperationId,
                                                             op.TcId,
                                                             _Args[0],
                                                             _Args.Length > 1 ? bool.Parse(_Args[1]) : false,
                                                             _Args.Length > 2 ? bool.Parse(_Args[2]) : false,
                                                             _Args.Length > 3 ? _Args[3] : null,
                                                             _Args.Length > 4 ? bool.Parse(_Args[4]) : false,
                                                             _Args.Length > 5 ? int.Parse(_Args[5]) : 0,
                                                             _Args.Length > 6 ? int.Parse(_Args[6]) : 0,
                                                             _Args.Length > 7 ? int.Parse(_Args[7]) : 0);
                                }
                                else
                                {
                                    throw new ArgumentException(string.Format("({0}) Invalid template arguments specified.", op.Type.GetName()));
                                }
                                break;

                            case ThinClientOperationType.ClearClientCfgOverrides: // 43

                                // Takes no arguments, so any parameters on the operation are
                                // ignored.
                                op.Success = RemoveClientCfgOverrides(op.OperationId, op.TcId);
                                break;

                            // Reached only after the lock check passes; every case in the inner
                            // switch also needs the target to report Alive.
                            default: // ---------- Commands that require client to be online -------------

                                // Alive is read from the ThinClient fetched at the start, so the
                                // check uses the state known at that lookup.
                                if (!_TC.Alive)
                                {
                                    throw new InvalidOperationException(string.Format("'{0}' is offline.", _TC.Name));
                                }

                                // Inner switch: the case values are not in numeric order, and
                                // order does not affect matching because each case is distinct.
                                switch (op.Type)
                                {
                                    case ThinClientOperationType.RPC_RemoteControl_StartShadow: // 12

                                        #region RPC_RemoteControl_StartShadow
                                        op.Success = StartShadowing(op, _TC);
                                        break;

                                    #endregion

                                    case ThinClientOperationType.RPC_RemoteControl_StopShadow: // 13

                                        #region RPC_RemoteControl_StopShadow
                                        op.Success = StopShadowing(op, _TC);
                                        break;

                                    #endregion

                                    case ThinClientOperationType.RPC_EnableMaintenance: // 3

                                        #region RPC_EnableMaintenance
                                        if (_Args != null && _Args.Length > 1)
                                        {
                                            // Both arguments are required: [0] as a bool, then [1]
                                            // as an int; ["true","30"] passes true and 30.
                                            op.Success = Reseal(op, _TC, bool.Parse(_Args[0]), int.Parse(_Args[1]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid reseal arguments specified.", op.Type.GetName()));
                                        }
                                        break;

                                    #endregion

                                    case ThinClientOperationType.RPC_BeginCfgMode: // 4

                                        #region RPC_BeginCfgMode
                                        if (_Args != null && _Args.Length > 0)
                                        {
                                            // [0] is required and [1] defaults to false when
                                            // absent.
                                            op.Success = Factory(op, _TC, bool.Parse(_Args[0]), _Args.Length > 1 ? bool.Parse(_Args[1]) : false);
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid do factory arguments specified.", op.Type.GetName()));
                                        }
                                        break;

                                    #endregion

                                    case ThinClientOperationType.RPC_UserLogoff: // 5

                                        #region RPC_UserLogoff
                                        // Reads [0] as a bool and passes it as the handler's only
                                        // extra argument.
                                        op.Success = LogoffActiveUser(op, _TC, bool.Parse(_Args[0]));
                                        break;

                                    #endregion

                                    case ThinClientOperationType.RPC_Shutdown: // 6

                                        #region RPC_Shutdown
                                        if (_Args != null && _Args.Length > 0)
                                        {
                                            // Only [0] is required. [1] to [4] take their defaults
                                            // of 0, false, 0 and 0 when missing; ["false","60"]
                                            // passes false and 60, then false, 0 and 0.
                                            op.Success = SystemShutdown(op,
                                                                        _TC,
                                                                        bool.Parse(_Args[0]),
                                                                        _Args.Length > 1 ? int.Parse(_Args[1]) : 0,
                                                                        _Args.Length > 2 ? bool.Parse(_Args[2]) : false,
                                                                        _Args.Length > 3 ? int.Parse(_Args[3]) : 0,
                                                                        _Args.Length > 4 ? int.Parse(_Args[4]) : 0);
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid shutdown arguments specified.", op.Type.GetName()));
                                        }
                                        break;

                                    #endregion

                                    case ThinClientOperationType.RPC_CancelShutdown: // 7

                                        #region RPC_CancelShutdown
                                        op.Success = CancelShutdown(op, _TC);
                                        break;

                                    #endregion

                                    case ThinClientOperationType.RPC_CfgPull: // 8

                                        #region RPC_CfgPull
                                        op.Success = PullCfg(op, _TC);
                                        break;

                                    #endregion

                                    case ThinClientOperationType.RPC_CfgPush: // 9

                                        #region RPC_CfgPush
                                        // Every argument is optional, and each position repeats
                                        // the null check, so an absent array yields false, 0, 0
                                        // and 0.
                                        op.Success = PushCfg(op,
                                                             _TC,
                                                             _Args != null && _Args.Length > 0 ? bool.Parse(_Args[0]) : false,
                                                             _Args != null && _Args.Length > 1 ? int.Parse(_Args[1]) : 0,
                                                             _Args != null && _Args.Length > 2 ? int.Parse(_Args[2]) : 0,
                                                             _Args != null && _Args.Length > 3 ? int.Parse(_Args[3]) : 0);
                                        break;

                                    #endregion // RPC_CfgPush

                                    case ThinClientOperationType.RPC_EwfStateConfigure: // 10

                                        #region RPC_EwfStateConfigure
                                        // Four bools are required, in order; anything after [3] is
                                        // ignored.
                                        if (_Args != null && _Args.Length > 3)
                                        {
                                            op.Success = SetEwfState(op,
                                                            _TC,
                                                            bool.Parse(_Args[0]),
                                                            bool.Parse(_Args[1]),
                                                            bool.Parse(_Args[2]),
                                                            bool.Parse(_Args[3]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid write filter arguments specified.", op.Type.GetName()));
                                        }
                                        break;

                                    #endregion // RPC_EwfStateConfigure

                                    case ThinClientOperationType.RPC_EwfCommit: // 11

                                        #region RPC_EwfCommit
                                        // Reads [0] as a bool for the commit call.
                                        op.Success = CommitEwf(op, _TC, bool.Parse(_Args[0]));
                                        break;

                                    #endregion

                                    // These three types share one handler here. The catch and
                                    // finally blocks below also single them out for different
                                    // message and status handling.
                                    case ThinClientOperationType.FirmwareUpgradeAuto:
                                    case ThinClientOperationType.FirmwareUpgradeSpecific:
                                    case ThinClientOperationType.FirmwareUpgrade:

                                        #region FirmwareUpgrade
                                        if (_Args != null && _Args.Length > 0)
                                        {
                                            // CancellationToken.None is passed, so this path gives
                                            // the handler no way to be cancelled from outside. [0]
                                            // is required, and [1] to [8] default by position to
                                            // false, null or 0.
                                            op.Success = _FirmwareUpgrade(op, _TC, _Args[0], CancellationToken.None,
                                                                          _Args.Length > 1 ? bool.Parse(_Args[1]) : false,
                                                                          _Args.Length > 2 ? bool.Parse(_Args[2]) : false,
                                                                          _Args.Length > 3 ? _Args[3] : null,
                                                                          _Args.Length > 4 ? bool.Parse(_Args[4]) : false,
                                                                          _Args.Length > 5 ? int.Parse(_Args[5]) : 0,
                                                                          _Args.Length > 6 ? int.Parse(_Args[6]) : 0,
                                                                          _Args.Length > 7 ? bool.Parse(_Args[7]) : false,
                                                                          _Args.Length > 8 ? int.Parse(_Args[8]) : 0);
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid firmware upgrade arguments specified.", op.Type.GetName()));
                                        }
                                        break;

                                    #endregion

                                    case ThinClientOperationType.INSTALL_XTA: // 17

                                        #region InstallXta
                                        if (_Args != null && _Args.Length > 0)
                                        {
                                            // [0] is passed as the version string with no parsing.
                                            op.Success = InstallXta(op, _TC, _Args[0]);
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid version argument specified.", op.Type));
                                        }
                                        break;

                                    #endregion

                                    case ThinClientOperationType.INSTALL_LATEST_XTA: // 18

                                        #region InstallLatestXta
                                        // Needs no arguments; the handler selects the version
                                        // itself from the operation and ThinClient it receives.
                                        op.Success = InstallLatestXta(op, _TC);
                                        break;

                                    #endregion

                                    case ThinClientOperationType.SET_ADMIN_PASSWORD: // 19

                                        #region SetAdminPassword
                                        if (_Args != null && _Args.Length > 0)
                                        {
                                            // [0] is passed through unchanged as the new password.
                                            op.Success = SetAdminPassword(op, _TC, _Args[0]);
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid admin password arguments specified.", op.Type));
                                        }
                                        break;
                                    #endregion

                                    case ThinClientOperationType.SET_BIOS_PASSWORD: // 44

                                        #region SetBiosPassword
                                        if (_Args != null && _Args.Length > 1)
                                        {
                                            // Two strings are required and passed in order; extra
                                            // entries are ignored.
                                            op.Success = SetBiosPassword(op, _TC, _Args[0], _Args[1]);
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid BIOS password arguments specified.", op.Type.GetName()));
                                        }
                                        break;
                                    #endregion

                                    case ThinClientOperationType.SET_COMPUTER_NAME: // 20

                                        #region SetComputerName
                                        if (_Args != null && _Args.Length > 1)
                                        {
                                            // [0] is the name as given, and [1] must parse as a
                                            // bool.
                                            op.Success = SetComputerName(op, _TC, _Args[0], bool.Parse(_Args[1]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid computer name arguments specified.", op.Type));
                                        }
                                        break;
                                    #endregion

                                    case ThinClientOperationType.SET_AUTO_LOGON_INFO: // 21

                                        #region SetAutoLogonInfo
                                        if (_Args != null && _Args.Length > 4)
                                        {
                                            // Five arguments are required: two bools first, then
                                            // three strings passed unchanged.
                                            op.Success = SetAutoLogonInfo(op, _TC,
                                                                          bool.Parse(_Args[0]),
                                                                          bool.Parse(_Args[1]),
                                                                          _Args[2], _Args[3], _Args[4]);
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid auto-logon arguments specified.", op.Type));
                                        }
                                        break;
                                    #endregion

                                    case ThinClientOperationType.PxeRelayEnable: // 22

                                        #region PxeRelayEnable
                                        if (_Args != null && _Args.Length > 0)
                                        {
                                            // [0] is required and parsed as a bool to switch the
                                            // relay on or off.
                                            op.Success = EnablePxeRelay(op, _TC, bool.Parse(_Args[0]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid PXE relay arguments specified.", op.Type.GetName()));
                                        }
                                        break;
                                    #endregion

                                    case ThinClientOperationType.EnableVncViewPrompt: // 34

                                        #region EnableVncViewPrompt
                                        if (_Args != null && _Args.Length > 0)
                                        {
                                            // [0] is required and parsed as a bool; nothing else
                                            // is read.
                                            op.Success = EnableVncPrompt(op, _TC, bool.Parse(_Args[0]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid VNC prompt arguments specified.", op.Type.GetName()));
                                        }
                                        break;
                                    #endregion

                                    case ThinClientOperationType.SysprepJoin: // 26

                                        #region SysprepJoin
                                        if (_Args != null && _Args.Length > 3)
                                        {
                                            // Three strings and then a bool are required, so four
                                            // entries minimum.
                                            op.Success = Sysprep(op,
                                                _TC,
                                                _Args[0],
                                                _Args[1],
                                                _Args[2],
                                                bool.Parse(_Args[3]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid sysprep arguments specified.", op.Type.GetName()));
                                        }
                                        break;

                                    #endregion

                                    case ThinClientOperationType.JOIN_DOMAIN: // 27

                                        #region JoinDomain
                                        if (_Args != null && _Args.Length > 5)
                                        {
                                            // Six arguments are required: three strings followed
                                            // by three bools.
                                            op.Success = JoinDomain(op,
                                                _TC,
                                                _Args[0],
                                                _Args[1],
                                                _Args[2],
                                                bool.Parse(_Args[3]),
                                                bool.Parse(_Args[4]),
                                                bool.Parse(_Args[5]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid join domain arguments specified.", op.Type));
                                        }
                                        break;

                                    #endregion

                                    case ThinClientOperationType.RENAME_AND_JOIN_DOMAIN: // 28

                                        #region RenameAndJoinDomain
                                        if (_Args != null && _Args.Length > 4)
                                        {
                                            // Five arguments are required: four strings and then
                                            // one bool.
                                            op.Success = RenameAndJoinDomain(op,
                                                _TC,
                                                _Args[0],
                                                _Args[1],
                                                _Args[2],
                                                _Args[3],
                                                bool.Parse(_Args[4]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid rename and join domain arguments specified.", op.Type));
                                        }
                                        break;

                                    #endregion

                                    case ThinClientOperationType.JOIN_WORKGROUP: // 29

                                        #region JoinWorkgroup
                                        if (_Args != null && _Args.Length > 3)
                                        {
                                            // Same shape as the sysprep case: three strings and a
                                            // trailing bool.
                                            op.Success = JoinWorkgroup(op,
                                                _TC,
                                                _Args[0],
                                                _Args[1],
                                                _Args[2],
                                                bool.Parse(_Args[3]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid join workgroup arguments specified.", op.Type));
                                        }
                                        break;

                                    #endregion

                                    case ThinClientOperationType.RENAME_IN_DOMAIN: // 30

                                        #region RenameInDomain
                                        if (_Args != null && _Args.Length > 3)
                                        {
                                            // Three strings and a bool are required; extra entries
                                            // are ignored.
                                            op.Success = RenameInDomain(op,
                                                _TC,
                                                _Args[0],
                                                _Args[1],
                                                _Args[2],
                                                bool.Parse(_Args[3]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid rename in domain arguments specified.", op.Type));
                                        }
                                        break;

                                    #endregion

                                    case ThinClientOperationType.UnjoinDomain: // 31

                                        #region UnjoinDomain
                                        if (_Args != null && _Args.Length > 3)
                                        {
                                            // Four arguments are required: two strings and then
                                            // two bools.
                                            op.Success = UnjoinDomainOrWorkgroup(op,
                                                _TC,
                                                _Args[0],
                                                _Args[1],
                                                bool.Parse(_Args[2]),
                                                bool.Parse(_Args[3]));
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid unjoin arguments specified.", op.Type));
                                        }
                                        break;

                                    #endregion

                                    case ThinClientOperationType.EXECUTE_WIN_UPDATE: // 32

                                        #region ExecuteWinUpdate
                                        if (_Args != null && _Args.Length > 0)
                                        {
                                            // [0] is passed as a string without parsing.
                                            op.Success = ExecuteWinUpdate(op, _TC, _Args[0]);
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid Win update arguments specified.", op.Type.GetName()));
                                        }
                                        break;
                                    #endregion

                                    case ThinClientOperationType.FlashBios: // 42

                                        #region FlashBios
                                        if (_Args != null && _Args.Length > 0)
                                        {
                                            // [0] is passed as a string; the BIOS flash runs only
                                            // after both the lock and online checks have passed.
                                            op.Success = FlashBios(op, _TC, _Args[0]);
                                        }
                                        else
                                        {
                                            throw new ArgumentException(string.Format("({0}) Invalid BIOS flash arguments specified.", op.Type.GetName()));
                                        }
                                        break;
                                    #endregion
                                }
                                // The inner switch has no default, so a type that matches no case
                                // in any switch calls no handler and leaves op.Success as it was
                                // on entry.
                                break;
                        }
                        break;
                        #endregion
                }
            }
            catch (Exception _Ex)
            {
                // The target is looked up again, with errors swallowed, so that a failing lookup
                // cannot stop the exception from being logged.
                ThinClient _TC = null;
                try
                {
                    _TC = MgrThinClient.Instance.Get(op.TcId);
                }
                catch { }

                // When the lookup failed, the IP and name slots are filled with null rather than
                // skipped, so the placeholder positions stay fixed.
                ServerLog.LogException(_Ex, true,
                    "(OperationID: {0}; Type: {1}; TargetID: {2}; TargetIP: {3}; TargetName: {4})",
                    op.OperationId,
                    op.Type.ToString(),
                    op.TcId,
                    _TC != null ? _TC.LastIP : null,
                    _TC != null ? _TC.Name : null);

                // Firmware types add the error through AppendMessage. All other types go through
                // UpdateMessage with a "Remote operation failed." prefix.
                if (op.Type == ThinClientOperationType.FirmwareUpgradeAuto
                    || op.Type == ThinClientOperationType.FirmwareUpgradeSpecific
                    || op.Type == (ThinClientOperationType.FirmwareUpgrade))
                {
                    if (op.OperationId > 0)
                    {
                        // With MessageInfo "step 2" and an InvalidOperationException reading
                        // "'PC1' is offline.", the text becomes "(step 2) (ERROR:
                        // InvalidOperationException - 'PC1' is offline.)".
                        DAOThinClientOperation.AppendMessage(op.OperationId, "{0}(ERROR: {1} - {2})",
                            !op.MessageInfo.IsEmpty() ? string.Format("({0}) ", op.MessageInfo) : string.Empty,
                            _Ex.GetType().Name, _Ex.Message);
                    }
                    else
                    {
                        // An OperationId of zero or less means no record exists yet, so one is
                        // inserted to hold the failure.
                        int _OpId = DAOThinClientOperation.Insert(op.TcId, _TC != null ? _TC.Name : null, op.Type, op.Parameters);
                        DAOThinClientOperation.AppendMessage(_OpId, "{0}(ERROR: {1} - {2})",
                            !op.MessageInfo.IsEmpty() ? string.Format("({0}) ", op.MessageInfo) : string.Empty,
                            _Ex.GetType().Name, _Ex.Message);

                        // True failure
                        DAOThinClientOperation.UpdateStatus(_OpId, ThinClientOperationStatus.FAILED);
                    }
                }
                else
                {
                    if (op.OperationId > 0)
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId, "Remote operation failed. {0}(ERROR: {1} - {2})",
                            !op.MessageInfo.IsEmpty() ? string.Format("({0}) ", op.MessageInfo) : string.Empty,
                            _Ex.GetType().Name, _Ex.Message);
                    }
                    else
                    {
                        // Same insert-then-fail sequence as the firmware branch, but the message
                        // carries the general failure prefix.
                        int _OpId = DAOThinClientOperation.Insert(op.TcId, _TC != null ? _TC.Name : null, op.Type, op.Parameters);
                        DAOThinClientOperation.UpdateMessage(_OpId, "Remote operation failed. {0}(ERROR: {1} - {2})",
                            !op.MessageInfo.IsEmpty() ? string.Format("({0}) ", op.MessageInfo) : string.Empty,
                            _Ex.GetType().Name, _Ex.Message);

                        // True failure
                        DAOThinClientOperation.UpdateStatus(_OpId, ThinClientOperationStatus.FAILED);
                    }
                }
                // Ensures that the finally block below records FAILED for an existing record,
                // whatever a handler may have set before throwing.
                op.Success = false;
            }
            finally
            {
                // Runs on both the success and exception paths. Records inserted in the catch
                // block are not covered here because op.OperationId is unchanged.
                if (op.OperationId > 0)
                {
                    // The stored status is read back, so any status a handler wrote during the
                    // call decides whether it gets overwritten.
                    var _Status = DAOThinClientOperationBase.GetStatus(op.OperationId);
                    // Statuses are compared by their enum order. A record already past Successful
                    // is left untouched, so a state set further along by the called operation is
                    // not replaced. Pending, the status a record is inserted with, counts as not
                    // yet there.
                    if (_Status <= ThinClientOperationStatus.SUCCEEDED || _Status == ThinClientOperationStatus.PENDING)
                    {
                        // Firmware types leave a record that already reads SUCCEEDED as it is,
                        // whereas other types overwrite it. For example, with op.Success false, a
                        // stored SUCCEEDED stays for a firmware upgrade but becomes FAILED for any
                        // other type.
                        if (op.Type == ThinClientOperationType.FirmwareUpgradeAuto
                         || op.Type == ThinClientOperationType.FirmwareUpgradeSpecific
                         || op.Type == (ThinClientOperationType.FirmwareUpgrade))
                        {
                            // Strictly below SUCCEEDED, or PENDING, gets the result written;
                            // equality with SUCCEEDED is excluded for these three types only.
                            if (_Status < ThinClientOperationStatus.SUCCEEDED || _Status == ThinClientOperationStatus.PENDING)
                                DAOThinClientOperation.UpdateStatus(op.OperationId, op.Success ? ThinClientOperationStatus.SUCCEEDED : ThinClientOperationStatus.FAILED);
                        }
                        else // True success or failure
                            DAOThinClientOperation.UpdateStatus(op.OperationId, op.Success ? ThinClientOperationStatus.SUCCEEDED : ThinClientOperationStatus.FAILED);
                    }
                }
            }
        }
    };
}
