using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// A connection to a network share with given credentials (WNetAddConnection2 on Windows).
    /// Where there's no Windows networking, a share of this machine counts as connected and any
    /// other can't be reached.
    /// </summary>
    public class WNetConnection : IDisposable
    {
        private const int RESOURCETYPE_DISK = 1;
        private const int CONNECT_TEMPORARY = 4;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NETRESOURCE
        {
            public int dwScope;
            public int dwType = RESOURCETYPE_DISK;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NETRESOURCE netResource, string password, string username, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        private readonly string _username;
        private readonly string _password;

        public string RemoteName { get; }

        public bool Connected { get; private set; }

        /// <summary>
        /// Win32 error of the last Connect; 0 on success.
        /// </summary>
        public int LastError { get; private set; }

        public WNetConnection(string remoteName, string username = null, string password = null)
        {
            RemoteName = (remoteName ?? "").TrimEnd('\\', '/');
            _username = username;
            _password = password;
        }

        /// <summary>
        /// True when the share can be reached already, without connecting.
        /// </summary>
        public static bool Exists(string remoteName)
        {
            if (!IsWindows)
                return NetPath.IsLocal(remoteName) && Directory.Exists(NetPath.GetLocalPath(remoteName));
            return Directory.Exists(remoteName);
        }

        public bool Connect()
        {
            if (!IsWindows)
            {
                Connected = Exists(RemoteName);
                LastError = Connected ? 0 : 53; // ERROR_BAD_NETPATH
                return Connected;
            }
            LastError = WNetAddConnection2(new NETRESOURCE { lpRemoteName = RemoteName }, _password, _username, CONNECT_TEMPORARY);
            Connected = LastError == 0;
            return Connected;
        }

        public void Disconnect()
        {
            if (Connected && IsWindows)
                WNetCancelConnection2(RemoteName, 0, true);
            Connected = false;
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
