using System;
using System.Linq;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Console
{
    /// <summary>Small forms of calls the console makes on library types.</summary>
    internal static class ConsoleExtensions
    {
        /// <summary>
        /// Connects to the share; the owner is the window a credentials prompt would belong to.
        /// Returns whether the share is connected.
        /// </summary>
        public static bool ConnectInteractive(this WNetConnection conn, object owner = null) => conn.Connect();

        /// <summary>True when the version's major number is one of those given.</summary>
        public static bool IsMajor(this Version version, params int[] majors) => version != null && majors.Contains(version.Major);
    }
}
