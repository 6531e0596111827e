/*
 * Holds the settings for one host: its DNS name and IP address, a user ID and password, several
 * boolean flags, and the FTP, telnet, telnet SSL and SvrMap port numbers. The string fields start
 * empty and the ports start at the DEFAULT_* constants. So a new instance returns no null until a
 * caller sets one. The id constructor also builds SystemName from a resource prefix and the id.
 */
using System;

namespace Brimelio.Manager.Plugins.SolrizaPlugin
{
    [Serializable]
    public class HostConfig
    {
        /// <summary>
        /// These are the ports a new instance starts with. The setters below accept any int with no
        /// range check.
        /// </summary>
        public const int DEFAULT_FTP_PORT = 21;
        public const int DEFAULT_SVR_MAP_PORT = 449;
        public const int DEFAULT_TELNET_PORT = 23;
        public const int DEFAULT_TELNET_SSL_PORT = 992;

        private int ftpPort = DEFAULT_FTP_PORT;
        private string hostDnsName = string.Empty;
        private string hostIpAddress = string.Empty;
        private string password = string.Empty;
        private int svrMapPort = DEFAULT_SVR_MAP_PORT;
        private string systemName = string.Empty;
        private int telnetPort = DEFAULT_TELNET_PORT;
        private int telnetSslPort = DEFAULT_TELNET_SSL_PORT;
        /// <summary>
        /// This starts true, unlike the auto-property flags, which start false.
        /// </summary>
        private bool useIpAddress = true;
        private string userId = string.Empty;

        public int ID { get; set; }

        public bool IsDefaultHost { get; set; }

        public bool DoSSO { get; set; }

        public bool EnableCaseSensitivity { get; set; }

        public int FTPPort
        {
            get { return ftpPort; }
            set { ftpPort = value; }
        }

        public string HostDNSName
        {
            get { return hostDnsName; }
            set { hostDnsName = value; }
        }

        public string HostIPAddress
        {
            get { return hostIpAddress; }
            set { hostIpAddress = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public int SvrMapPort
        {
            get { return svrMapPort; }
            set { svrMapPort = value; }
        }

        public string SystemName
        {
            get { return systemName; }
            set { systemName = value; }
        }

        public int TelnetPort
        {
            get { return telnetPort; }
            set { telnetPort = value; }
        }

        public int TelnetSslPort
        {
            get { return telnetSslPort; }
            set { telnetSslPort = value; }
        }

        public bool UseIPAddress
        {
            get { return useIpAddress; }
            set { useIpAddress = value; }
        }

        public string UserID
        {
            get { return userId; }
            set { userId = value; }
        }

        public bool UseSSL { get; set; }

        public bool UseWindCred { get; set; }

        /// <summary>
        /// Leaves ID at 0 and SystemName empty. Only the id constructor sets them.
        /// </summary>
        public HostConfig()
        {
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the field defaults are in place before ID
        /// is set.
        /// </summary>
        public HostConfig(int id)
            : this()
        {
            ID = id;
            // Appends the id's decimal text to the resource prefix. For a prefix P and id 3, the
            // result is "P3".
            SystemName = Properties.Resources.BaseHostName + ID;
        }
    }
}
