using System;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Logs an exception to the server log from the exception itself.
    /// </summary>
    internal static class ExceptionLogExtensions
    {
        public static void LogException(this Exception ex, bool showCallStack, string messageOrFormat, params object[] args)
        {
            ServerLog.LogException(ex, showCallStack, messageOrFormat, args);
        }

        public static void LogException(this Exception ex, Level level, bool showCallStack, string messageOrFormat, params object[] args)
        {
            ServerLog.LogException(level, ex, showCallStack, messageOrFormat, args);
        }
    }
}
