/*
 * Prepares the database at startup: it runs the bundled creation script, then calls each table
 * class's Init in a fixed order and combines their results into one success flag.
 */
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.Data
{
    public class DAOInit
    {
        public static bool Init()
        {
            // The script runs before any Init, so each Init's existence and layout checks see
            // whatever the script has created.
            DBConnection.ExecCreateScript(Properties.Resources.create_db);

            // The Inits are combined with the non-short-circuit operator &, so each one still runs
            // after an earlier failure. For example, if DAOIPRange.Init returns false, retVal
            // stays false, but DAOLocalUser.Init and every later Init still run.
            bool retVal = DAOLocks.Init();
            // The debug line is written after each Init whether it succeeded or failed, so the log
            // shows progress but not the result of each step.
            ServerLog.LogDebug($"{nameof(DAOLocks)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOAutoNamingSettings.Init();
            ServerLog.LogDebug($"{nameof(DAOAutoNamingSettings)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOGroupAutoNaming.Init();
            ServerLog.LogDebug($"{nameof(DAOGroupAutoNaming)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOConfigGroup.Init();
            ServerLog.LogDebug($"{nameof(DAOConfigGroup)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOIPRange.Init();
            ServerLog.LogDebug($"{nameof(DAOIPRange)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOLocalUser.Init();
            ServerLog.LogDebug($"{nameof(DAOLocalUser)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOLogicalThinClient.Init();
            ServerLog.LogDebug($"{nameof(DAOLogicalThinClient)}.{nameof(Init)}() complete.");
            retVal = retVal & DAORecovery.Init();
            ServerLog.LogDebug($"{nameof(DAORecovery)}.{nameof(Init)}() complete.");
            retVal = retVal & DAORegKeys.Init();
            ServerLog.LogDebug($"{nameof(DAORegKeys)}.{nameof(Init)}() complete.");
            retVal = retVal & DAORegValues.Init();
            ServerLog.LogDebug($"{nameof(DAORegValues)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOSession.Init();
            ServerLog.LogDebug($"{nameof(DAOSession)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOSysprepSettings.Init();
            ServerLog.LogDebug($"{nameof(DAOSysprepSettings)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOTask.Init();
            ServerLog.LogDebug($"{nameof(DAOTask)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOWsClient.Init();
            ServerLog.LogDebug($"{nameof(DAOWsClient)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOThinClient.Init();
            ServerLog.LogDebug($"{nameof(DAOThinClient)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOThinClientGroup.Init();
            ServerLog.LogDebug($"{nameof(DAOThinClientGroup)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOThinClientOperation.Init();
            ServerLog.LogDebug($"{nameof(DAOThinClientOperation)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOWinClientUpdate.Init();
            ServerLog.LogDebug($"{nameof(DAOWinClientUpdate)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOAccessControl.Init();
            ServerLog.LogDebug($"{nameof(DAOAccessControl)}.{nameof(Init)}() complete.");
            // This call also sets DAODeferralOptions.TableExists.
            retVal = retVal & DAODeferralOptions.Init();
            ServerLog.LogDebug($"{nameof(DAODeferralOptions)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOCCAuthCode.Init();
            ServerLog.LogDebug($"{nameof(DAOCCAuthCode)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOXmlConfigObject.Init();
            ServerLog.LogDebug($"{nameof(DAOXmlConfigObject)}.{nameof(Init)}() complete.");
            retVal = retVal & DAOXmlRegistry.Init();
            ServerLog.LogDebug($"{nameof(DAOXmlRegistry)}.{nameof(Init)}() complete.");

            // true only if every Init returned true.
            return retVal;
        }
    }
}
