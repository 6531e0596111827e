/*
 * Defines fixed string names that code shares instead of repeating the literals; apart from one
 * entry, each value is the same text as its field name.
 */
using System;

namespace Brimelio.Manager.Console.Web
{
    /// <summary>
    /// Because every member is const, the compiler copies each value into calling code, so changing
    /// one requires rebuilding every assembly that uses it.
    /// </summary>
    public static class VarNames
    {
        // Variables that are maintained during a session
        public const string CurrentTcList = "CurrentTcList";
        public const string CurrentTreeGroup = "CurrentTreeGroup";
        public const string CurrentTreeList = "CurrentTreeList";
        public const string CurrentRecoveryList = "CurrentRecoveryList";

        /// <summary>
        /// Each constant below only names an entry, not the data stored under it.
        /// </summary>
        public const string DirectoryUser = "DirectoryUser";
        public const string DirectoryPass = "DirectoryPass";
        public const string DirectoryAuth = "DirectoryAuth";
        public const string FormsAuthentication = "FormsAuthentication";
        public const string MgrHostAddr = "MgrHostAddr";
        public const string MgrPort = "MgrPort";
        public const string RecoveryMode = "RecoveryMode";
        public const string RecoveryTimer = "RecoveryTimer";
        public const string RemotingHost = "RemotingHost";
        public const string SessionId = "SessionId";
        public const string SessionTimeoutInterval = "SessionTimeoutInterval";
        public const string SessionTimer = "SessionTimer";
        public const string SignalRId = "SignalRId";
        public const string SummaryTcList = "SummaryTcList";
        public const string SummaryTreeGroup = "SummaryTreeGroup";
        public const string SummaryMode = "SummaryMode";
        public const string SummaryTimer = "SummaryTimer";
        public const string TimerInterval = "TimerInterval";
        /// <summary>
        /// Unlike the others, this value differs from its field name, so code that matches the
        /// stored text must use "ThinClientTimer", not "TcTimer".
        /// </summary>
        public const string TcTimer = "ThinClientTimer";
        public const string TempFilePath = "TempFilePath";
        public const string UserAuthorizedPermissions = "UserAuthorizedPermissions";
        public const string UserUnAuthorizedPermissions = "UserUnAuthorizedPermissions";
        public const string UserWCFConnection = "UserWCFConnection";
        public const string UserWCFHasClosed = "UserWCFHasClosed";
    }
}
