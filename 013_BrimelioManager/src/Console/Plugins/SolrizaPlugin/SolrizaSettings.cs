/*
 * Holds one client's configuration in memory and moves it between that memory and a remote
 * registry reached through RemotingClient key ids. A few public methods write the local machine
 * registry directly instead. GetSettings finds the Resources.SolrizaKey subkey under ClientKeyId,
 * falling back to a template root, and then fills hosts, advanced proxy values, session naming,
 * policy check states and, on a background thread, the local Cfg and TCPIP trees. SaveSettings
 * walks the same sections in the other direction. Each section opens its own subkeys from the id
 * it is given and reports failure as false without stopping the other sections. The policy tree is
 * a fixed set of TreeNode objects whose Name is a registry subkey and whose Checked flag mirrors
 * an Enabled value.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Threading;

using Microsoft.Win32;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Plugins.SolrizaPlugin.Properties;
using Brimelio.Manager.Controls;
using Brimelio.Manager.Utility;

namespace Brimelio.Manager.Console.Plugins.SolrizaPlugin
{
    /// <summary>
    /// Provides access to SolriZa settings in the ManagerServer.
    /// </summary>
    /// <seealso cref="Brimelio.Manager.Client.RemotingClient"/>.
    public class SolrizaSettings
    {
        public const int MAX_PASSWORD = 20;

		/// <summary>
		/// These defaults seed the fields below and survive a load whenever the registry value is
		/// absent or not above zero, because each Get method only overwrites a port or period with
		/// a positive DWord.
		/// </summary>
		public const int DEFAULT_KEEPALIVE_INTERVAL = 90;
        public const int DEFAULT_TELNET_PROXY_PORT = 23;
        public const int DEFAULT_SOCKS_PROXY_PORT = 1080;
        public const int DEFAULT_FTP_PROXY_PORT = 21;
        public const int DEFAULT_LPD_PORT = 515;

        /// <summary>
        /// Every remote read and write goes through this client, so it must be set, through the
        /// second constructor or the Remoting property, before GetSettings, SaveSettings,
        /// GetDefaultPolicies or InstallTemplate-based paths run.
        /// </summary>
        private RemotingClient _remoting;
        /// <summary>
        /// -1 marks an unset key id; GetSettings and SaveSettings both return false at once while
        /// it holds.
        /// </summary>
        private int _clientKeyId = -1;
        private string _defaultHostName = "";
        private string _defaultUserId = "";
        private string _defaultPassword = "";
        private bool _enableCaseSensitivity;
        private bool _defaultDoSSO;
        private bool _defaultUseWinCred;
        /// <summary>
        /// Holds HostConfig objects; GetHostsSettings fills it from the numbered subkeys of Hosts
        /// and the save paths write it back, one subkey per entry.
        /// </summary>
        private ArrayList _hostConfigList = new ArrayList();
        private int _keepAliveMode;
        private int _keepAlivePeriod = DEFAULT_KEEPALIVE_INTERVAL;
        private int _lpdPort = DEFAULT_LPD_PORT;
        private bool _ftpProxyEnabled;
        private string _ftpProxyAddress = "";
        private int _ftpProxyPort = DEFAULT_FTP_PROXY_PORT;
        private int _socksType;
        private string _socks4Address = "";
        private int _socks4Port = DEFAULT_SOCKS_PROXY_PORT;
        private string _socks4Username = "";
        private string _socks5Address = "";
        private int _socks5Port = DEFAULT_SOCKS_PROXY_PORT;
        private bool _socks5AuthEnabled;
        private string _socks5Username = "";
        private string _socks5Password = "";
        private bool _telnetProxyEnabled;
        private string _telnetProxyAddress = "";
        private int _telnetProxyPort = DEFAULT_TELNET_PROXY_PORT;
        /// <summary>
        /// Gates GetEmulationSettings: once true, no further copy from the remote Set1 key happens.
        /// SyncFromDBProc sets it only after both Cfg and TCPIP have been copied.
        /// </summary>
        private bool _bEmulSettingsLoaded;
        /// <summary>
        /// Assigned by GetEmulationSettings each time it starts a copy; it is a background thread,
        /// so a caller that needs the local Cfg and TCPIP data can Join it or poll
        /// EmulSettingsLoaded.
        /// </summary>
        public Thread getEmulSettingsThread;
        public Thread saveEmulSettingsThread;

        /// <summary>
        /// The remote read and save paths keep only the low four bits of these DWords, so after a
        /// remote read they lie in 0 to 15.
        /// </summary>
        private uint _sessNameFactory;
        private string _sNameFormat = "";
        private uint _indexType;
        private bool _bDynamicIndex;

        /// <summary>
        /// Top-level policy nodes only; child nodes hang off them through TreeNode.Nodes, and
        /// GetPolicyState and SavePolicyState reach them by recursion.
        /// </summary>
        private ArrayList _policyTree = new ArrayList();

        /// <summary>
        /// Gets or sets the remote manager.
        /// </summary>
        /// <value>The <see cref="Brimelio.Manager.Client.RemotingClient"/>.</value>
        public RemotingClient Remoting
        {
            get { return _remoting; }
            set { _remoting = value; }
        }

        /// <summary>
        /// Gets or sets the key id of the remote Settings registry key (not the SolriZa subkey).
        /// </summary>
        /// <value>The key id.</value>
        public int ClientKeyId
        {
            get { return _clientKeyId; }
            set { _clientKeyId = value; }
        }
        /// <summary>
        /// Gets or sets the name of the default host.
        /// </summary>
        /// <value>The name of the default host.</value>
        public string DefaultHostName
        {
            get { return _defaultHostName; }
            set { _defaultHostName = value; }
        }
        /// <summary>
        /// Gets or sets the default user id.
        /// </summary>
        /// <value>The default user id.</value>
        public string DefaultUserId
        {
            get { return _defaultUserId; }
            set { _defaultUserId = value; }
        }
        /// <summary>
        /// Gets or sets the default password.
        /// </summary>
        /// <value>The default password.</value>
        public string DefaultPassword
        {
            get { return _defaultPassword; }
            set { _defaultPassword = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [enable case sensitivity].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [enable case sensitivity]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableCaseSensitivity
        {
            get { return _enableCaseSensitivity; }
            set { _enableCaseSensitivity = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [doss o default] [this host config].
        /// </summary>
        /// <value><c>true</c> if [doss o default]; otherwise, <c>false</c>.</value>
        public bool DefaultDoSSO
        {
            get { return _defaultDoSSO; }
            set { _defaultDoSSO = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [default use win cred] [this host config].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [default use win cred]; otherwise, <c>false</c>.
        /// </value>
        public bool DefaultUseWinCred
        {
            get { return _defaultUseWinCred; }
            set { _defaultUseWinCred = value; }
        }
        /// <summary>
        /// Gets or sets the host config list.
        /// </summary>
        /// <value>The host config list.</value>
        public ArrayList HostConfigList
        {
            get { return _hostConfigList; }
            // Replaces the list reference itself, so later loads and saves work on the list passed
            // in here, not on the previous one.
            set { _hostConfigList = value; }
        }
        /// <summary>
        /// Gets or sets the keep alive mode.
        /// </summary>
        /// <value>The keep alive mode.</value>
        public int KeepAliveMode
        {
            get { return _keepAliveMode; }
            set { _keepAliveMode = value; }
        }
        /// <summary>
        /// Gets or sets the keep alive period.
        /// </summary>
        /// <value>The keep alive period.</value>
        public int KeepAlivePeriod
        {
            get { return _keepAlivePeriod; }
            set { _keepAlivePeriod = value; }
        }
		/// <summary>
		/// Gets or sets a value indicating whether [FTP proxy enabled].
		/// </summary>
		/// <value><c>true</c> if [FTP proxy enabled]; otherwise, <c>false</c>.</value>
        public bool FTPProxyEnabled
        {
            get { return _ftpProxyEnabled; }
            set { _ftpProxyEnabled = value; }
        }
        /// <summary>
        /// Gets or sets the FTP proxy server address.
        /// </summary>
        /// <value>The FTP proxy server address.</value>
        public string FTPProxyServerAddress
        {
            get { return _ftpProxyAddress; }
            set { _ftpProxyAddress = value; }
        }
        /// <summary>
        /// Gets or sets the FTP proxy port.
        /// </summary>
        /// <value>The FTP proxy port.</value>
        public int FTPProxyPort
        {
            get { return _ftpProxyPort; }
            set { _ftpProxyPort = value; }
        }
        /// <summary>
        /// Gets or sets the LPD port.
        /// </summary>
        /// <value>The LPD port.</value>
        public int LPDPort
        {
            get { return _lpdPort; }
            set { _lpdPort = value; }
        }
        /// <summary>
        /// Gets or sets the type of the SOCKS.
        /// </summary>
        /// <value>The type of the SOCKS.</value>
        public int SOCKSType
        {
            get { return _socksType; }
            set { _socksType = value; }
        }
        /// <summary>
        /// Gets or sets the SOCKS4 server address.
        /// </summary>
        /// <value>The SOCKS4 server address.</value>
        public string SOCKS4ServerAddress
        {
            get { return _socks4Address; }
            set { _socks4Address = value; }
        }
        /// <summary>
        /// Gets or sets the SOCKS4 port.
        /// </summary>
        /// <value>The SOCKS4 port.</value>
        public int SOCKS4Port
        {
            get { return _socks4Port; }
            set { _socks4Port = value; }
        }
        /// <summary>
        /// Gets or sets the name of the SOCKS4 user.
        /// </summary>
        /// <value>The name of the SOCKS4 user.</value>
        public string SOCKS4UserName
        {
            get { return _socks4Username; }
            set { _socks4Username = value; }
        }
        /// <summary>
        /// Gets or sets the SOCKS5 server address.
        /// </summary>
        /// <value>The SOCKS5 server address.</value>
        public string SOCKS5ServerAddress
        {
            get { return _socks5Address; }
            set { _socks5Address = value; }
        }
        /// <summary>
        /// Gets or sets the SOCKS5 port.
        /// </summary>
        /// <value>The SOCKS5 port.</value>
        public int SOCKS5Port
        {
            get { return _socks5Port; }
            set { _socks5Port = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [SOC K5 authentication enabled].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [SOC K5 authentication enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool SOCKS5AuthenticationEnabled
        {
            get { return _socks5AuthEnabled; }
            set { _socks5AuthEnabled = value; }
        }
        /// <summary>
        /// Gets or sets the name of the SOC k5 user.
        /// </summary>
        /// <value>The name of the SOC k5 user.</value>
        public string SOCKS5UserName
        {
            get { return _socks5Username; }
            set { _socks5Username = value; }
        }
        /// <summary>
        /// Gets or sets the SOC k5 password.
        /// </summary>
        /// <value>The SOC k5 password.</value>
        public string SOCKS5Password
        {
            get { return _socks5Password; }
            set { _socks5Password = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [telnet proxy enabled].
        /// </summary>
        /// <value><c>true</c> if [telnet proxy enabled]; otherwise, <c>false</c>.</value>
        public bool TelnetProxyEnabled
        {
            get { return _telnetProxyEnabled; }
            set { _telnetProxyEnabled = value; }
        }
        /// <summary>
        /// Gets or sets the telnet proxy server address.
        /// </summary>
        /// <value>The telnet proxy server address.</value>
        public string TelnetProxyServerAddress
        {
            get { return _telnetProxyAddress; }
            set { _telnetProxyAddress = value; }
        }
        /// <summary>
        /// Gets or sets the telnet proxy port.
        /// </summary>
        /// <value>The telnet proxy port.</value>
        public int TelnetProxyPort
        {
            get { return _telnetProxyPort; }
            set { _telnetProxyPort = value; }
        }
        /// <summary>
        /// Emulation providers registry settings loaded into LM.
        /// </summary>
        /// <value><c>true</c> if emul settings loaded; otherwise, <c>false</c>.</value>
        public bool EmulSettingsLoaded
        {
            get { return _bEmulSettingsLoaded; }
            set { _bEmulSettingsLoaded = value; }
        }
        /// <summary>
        /// Gets or sets the factory setting for default session naming.
        /// </summary>
        /// <value>The session name factory.</value>
        public uint SessionNameFactory
        {
            get { return _sessNameFactory; }
            set { _sessNameFactory = value; }
        }
        /// <summary>
        /// Gets or sets the format that emulation provider uses for default
        /// session naming.
        /// </summary>
        /// <value>The session name format.</value>
        public string SessionNameFormat
        {
            get { return _sNameFormat; }
            set { _sNameFormat = value; }
        }
        /// <summary>
        /// Gets or sets the type of the session name index.
        /// </summary>
        /// <value>The type of the session name index.</value>
        public uint SessionNameIndexType
        {
            get { return _indexType; }
            set { _indexType = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [session dynamic index].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [session dynamic index]; otherwise, <c>false</c>.
        /// </value>
        public bool SessionDynamicIndex
        {
            get { return _bDynamicIndex; }
            set { _bDynamicIndex = value; }
        }
        /// <summary>
        /// Gets or sets the policy tree.
        /// </summary>
        /// <value>The policy tree.</value>
        public TreeNode[] PolicyTree
        {
            // ToArray builds a new array on each call, but the TreeNode objects in it are the same
            // ones held here, so checking a node in the returned array changes what SavePolicies
            // writes.
            get { return (TreeNode[])_policyTree.ToArray(typeof(TreeNode)); }
            set
            {
                // The setter replaces every top-level node; the given nodes are kept as they are,
                // so their Name values must match subkeys under Policies for GetPolicyState and
                // SavePolicyState to act on them. A null array makes AddRange throw after the list
                // has already been cleared.
                _policyTree.Clear();
                _policyTree.AddRange(value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SolrizaSettings"/> class.
        /// </summary>
        public SolrizaSettings()
        { }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SolrizaSettings"/> class.
        /// </summary>
        /// <param name="remoting">The remote ManagerServer instance.</param>
        /// <param name="clientKeyId">The client key id.</param>
        public SolrizaSettings(RemotingClient remoting, int clientKeyId)
        {
            // Every other field keeps its default; nothing is read from the registry until
            // GetSettings is called.
            _remoting = remoting;
            _clientKeyId = clientKeyId;
        }

        /// <summary>
        /// Encrypts a string.
        /// </summary>
        /// <param name="strIn">The string to be encoded.</param>
        /// <returns>Encrypted string.</returns>
        public static string EncodeString(string strIn)
        {
            // The table has 26 entries, one per lowercase letter, indexed by the letter's distance
            // from 'a'. EncodeString and DecodeString each hold their own copy, so both copies
            // must change together or stored passwords stop reading back as written.
            char [] cryptTable = { 'ž', '\x9D', 'œ', '›', 'š', '™', '˜', '—', '–', '•',
										 '”', '“', '’', '‘', '\x90', '\x8f', 'Ž', '\x8D', 'Œ', '‹',
										 'Š', '‰', 'ˆ', '‡', '†', '…' };
            string strOut = "";

            // Input over ten characters gives an empty string rather than an exception, so a
            // longer password is stored as empty and later reads back as empty.
            if (strIn.Length > 10)
            {
                return "";
            }

            for (int i = 0; i < strIn.Length; i++)
            {
                // Lowercase letters map through the table: 'c' gives index 2 and so cryptTable[2].
                if ((strIn[i] >= 'a') && (strIn[i] <= 'z'))
                {
                    strOut = strOut + cryptTable[strIn[i] - 'a'];
                }
                else
                {
                    // Every other character is reflected in 255: '1' (49) becomes char 206 and 'A'
                    // (65) becomes char 190; the mask keeps the result within 0 to 255.
                    strOut = strOut + (char)((255 - strIn[i]) & 255);
                }
            }
            return strOut;
        }

        /// <summary>
        /// Decrypts an encrypted string.
        /// </summary>
        /// <param name="strIn">The string to be decoded.</param>
        /// <returns>Decrypted string.</returns>
        public static string DecodeString(string strIn)
        {
            // Must stay identical to the table in EncodeString, since decoding is a search for the
            // same entries.
            char [] cryptTable = { 'ž', '\x9D', 'œ', '›', 'š', '™', '˜', '—', '–', '•',
										 '”', '“', '’', '‘', '\x90', '\x8f', 'Ž', '\x8D', 'Œ', '‹',
										 'Š', '‰', 'ˆ', '‡', '†', '…' };
            string strOut = "";
            int idx = -1;

            // Same ten-character limit as EncodeString; over-long stored text yields an empty
            // password.
            if (strIn.Length > 10)
            {
                return "";	// encrypted password wouldn't have been longer than 10
            }

            for (int i = 0; i < strIn.Length; i++)
            {
                // A linear search of the 26 entries; on a match the position becomes idx and the
                // search stops.
                for (int x = 0; x < cryptTable.Length; x++)
                {
                    if (strIn[i] == cryptTable[x])
                    {
                        idx = x;
                        break;
                    }
                }

                // A match maps back to a letter, so table entry 2 gives 'c'. idx is reset to -1 so
                // the next character starts with no match.
                if (idx >= 0)
                {
                    strOut = strOut + (char)('a' + idx);
                    idx = -1;
                }
                else
                {
                    // Unmatched characters go through the same 255 reflection that EncodeString
                    // uses, which undoes itself: char 206 gives 255 - 206 = 49, which is '1'
                    // again.
                    strOut = strOut + (char)((255 - strIn[i]) & 255);
                }
            }
            return strOut;
        }

        /// <summary>
        /// Opens a registry subkey by creating the subkey one level at a time if it doesn't currently exist.
        /// </summary>
        /// <param name="path">The registry subkey path string.</param>
        /// <returns>The <see cref="Microsoft.Win32.RegistryKey"/> or <c>null</c> if failure.</returns>
        public static RegistryKey OpenRegSubKey(string path)
        {
            // Splits the path on backslashes, treats the first part as the hive name and rejoins
            // the rest as the subkey path.
            string [] parts;
            string root = "", subkey = "";

            if (String.IsNullOrEmpty(path))
            {
                return null;
            }

            RegistryKey key;
            try
            {
                parts = path.Split('\\');
            }
            catch
            {
                return null;
            }

            for (int i = 0; i < parts.Length; i++)
            {
                // Index 0 is the hive; later parts are joined back with single backslashes, so
                // HKCU\Software\A gives root HKCU and subkey Software\A.
                if (i == 0)
                {
                    root = parts[i];
                    continue;
                }

                if (i < parts.Length)
                {
                    subkey += (String.IsNullOrEmpty(subkey) ? "" : "\\") + parts[i];
                }
            }

            // A path that begins with a backslash leaves the first part empty and returns null.
            if (String.IsNullOrEmpty(root))
            {
                return null;
            }

            // Both short and long hive names are accepted and compared case-sensitively, so hklm
            // falls to the final branch. CreateSubKey creates every missing level and opens the
            // key for writing.
            if (root == "HKCR" || root == "HKEY_CLASSES_ROOT")
            {
                key = Registry.ClassesRoot.CreateSubKey(subkey);
            }
            else if (root == "HKCC" || root == "HKEY_CURRENT_CONFIG")
            {
                key = Registry.CurrentConfig.CreateSubKey(subkey);
            }
            else if (root == "HKCU" || root == "HKEY_CURRENT_USER")
            {
                key = Registry.CurrentUser.CreateSubKey(subkey);
            }
            else if (root == "HKDD" || root == "HKEY_DYN_DATA")
            {
                key = Registry.DynData.CreateSubKey(subkey);
            }
            else if (root == "HKLM" || root == "HKEY_LOCAL_MACHINE")
            {
                key = Registry.LocalMachine.CreateSubKey(subkey);
            }
            else if (root == "HKPD" || root == "HKEY_PERFORMANCE_DATA")
            {
                key = Registry.PerformanceData.CreateSubKey(subkey);
            }
            else if (root == "HKU" || root == "HKEY_USERS")
            {
                key = Registry.Users.CreateSubKey(subkey);
            }
            else
            {
                // An unknown first part is treated as part of a path under HKEY_LOCAL_MACHINE:
                // Software\A\B gives root Software and subkey A\B, rebuilt as Software\A\B under
                // LocalMachine.
                subkey = subkey.Insert(0, root + "\\");
                key = Registry.LocalMachine.CreateSubKey(subkey);
            }
            return key;
        }

		/// <summary>
		/// Installs the SolriZa registry template.
		/// </summary>
		/// <param name="remoting">The remoting client.</param>
		public static void InstallTemplate(RemotingClient remoting)
		{
			// Opens the template root and, if a Resources.SolrizaKey subkey is found beneath it,
			// passes the root id to Reg_DeleteKey before loading the template file again.
			int template = remoting.Reg_OpenRoot(Resources.SolrizaTemplate);
			if (-1 != remoting.Reg_OpenKey(template, Resources.SolrizaKey, false))
			{
				remoting.Reg_DeleteKey(template);
			}
			// The template file is looked for in the executing assembly's directory, joined by a
			// backslash to Resources.TemplateName, and is loaded under the root named by
			// Resources.SolrizaTemplate.
			XMLConfig.Load(remoting, Resources.SolrizaTemplate, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + Resources.TemplateName);
		}

        private bool GetSettings(int pid)
        {
            // Every section runs even after an earlier one fails, and the result is true only when
            // all five return true. This overload takes a key id directly and reads emulation
            // settings before session naming and policies.
            bool ret = true;
            if (!GetHostsSettings(pid))
            {
                ret = false;
            }
            if (!GetAdvancedSettings(pid))
            {
                ret = false;
            }
            if (!GetEmulationSettings(pid))
            {
                ret = false;
            }
            if (!GetSessionNamingSettings(pid))
            {
                ret = false;
            }
            if (!GetPolicies(pid))
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Gets the SolriZa settings from remote registry.
        /// </summary>
        /// <returns></returns>
        public bool GetSettings()
        {
            bool ret = true;
            int solriza, template;

			// Without a client key id nothing can be located, so the call fails before touching
			// _remoting.
			if (-1 == _clientKeyId)
			{
				return false;
			}

            // Reads from the client's own key when it exists. Otherwise it reads the template
            // root's key, installing the template first if even that is absent, so in that case
            // the values loaded are the template defaults.
            if (-1 == (solriza = _remoting.Reg_OpenKey(_clientKeyId, Resources.SolrizaKey, false)))
            {
                // should never happen, but just in case...
                template = _remoting.Reg_OpenRoot(Resources.SolrizaTemplate);
                if (-1 == (solriza = _remoting.Reg_OpenKey(template, Resources.SolrizaKey, false)))
                {
                    // After InstallTemplate the open is retried with the root id obtained before
                    // the install, and false is returned only if that retry also fails.
                    InstallTemplate(_remoting);
                    if (-1 == (solriza = _remoting.Reg_OpenKey(template, Resources.SolrizaKey, false)))
                    {
                        return false;
                    }
                }
            }
            // Each section is attempted regardless of earlier failures. Emulation comes last
            // because it starts a background copy and returns at once, so true here does not mean
            // the local Cfg and TCPIP trees are filled yet.
            if (!GetHostsSettings(solriza))
            {
                ret = false;
            }
            if (!GetAdvancedSettings(solriza))
            {
                ret = false;
            }
            if (!GetSessionNamingSettings(solriza))
            {
                ret = false;
            }
            if (!GetPolicies(solriza))
            {
                ret = false;
            }
            if (!GetEmulationSettings(solriza))
            {
                ret = false;
            }
            return ret;
        }

        private bool SaveSettings(int pid)
        {
            // Same aggregation as the public SaveSettings: every section runs and any failure
            // makes the result false.
            bool ret = true;
            if (!SaveEmulationSettings(pid))
            {
                ret = false;
            }
            if (!SaveHostsSettings(pid))
            {
                ret = false;
            }
            if (!SaveAdvancedSettings(pid))
            {
                ret = false;
            }
            if (!SaveSessionNamingSettings(pid))
            {
                ret = false;
            }
            if (!SavePolicies(pid))
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Saves the SolriZa settings to remote registry.
        /// </summary>
        /// <returns></returns>
        public bool SaveSettings()
        {
            bool ret = true;
            int solriza;

            // Fails before any write when no client key id is set.
            if ((_clientKeyId == -1))
            {
                return false;
            }

            // Passes true as the third argument, as all save paths do while the read paths pass
            // false; if this open fails, nothing is written.
            if (-1 == (solriza = _remoting.Reg_OpenKey(_clientKeyId, Resources.SolrizaKey, true)))
            {
                return false;
            }

            // Emulation goes first and runs on this thread, copying the local Cfg and TCPIP trees
            // into the remote Set1 key before the host, advanced, naming and policy values are
            // written. Later sections still run after an earlier one fails.
            if (!SaveEmulationSettings(solriza))
            {
                ret = false;
            }
            if (!SaveHostsSettings(solriza))
            {
                ret = false;
            }
            if (!SaveAdvancedSettings(solriza))
            {
                ret = false;
            }
            if (!SaveSessionNamingSettings(solriza))
            {
                ret = false;
            }
            if (!SavePolicies(solriza))
            {
                ret = false;
            }
            return ret;
        }

		/// <summary>
		/// Fills a HostConfig from the subkey named by its numeric ID under Hosts. Every value is
		/// optional: an absent value leaves the field as the HostConfig already had it.
		/// </summary>
		private bool RetrieveHostConfig(int hostsKeyId, HostConfig hostConfig)
        {
			int keyId;
			RegistryValue regValue;

			// -1 is the failure id Reg_OpenKey returns, so a caller passing a failed open gets
			// false here.
			if (-1 == hostsKeyId)
			{
				return false;
			}
			if (-1 == (keyId = _remoting.Reg_OpenKey(hostsKeyId, hostConfig.ID.ToString(), false)))
			{
				return false;
			}
			else
			{
				if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.DoSSO)))
				{
					// Flags are true only for exactly 1, so a stored 2 reads as false.
					hostConfig.DoSSO = (1 == regValue.DWord) ? true : false;
				}
				if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.EnableCaseSensitivity)))
				{
					hostConfig.EnableCaseSensitivity = (1 == regValue.DWord) ? true : false;
				}
				if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.FTPPort)))
				{
					// Ports of zero or below are ignored and the existing port is kept; the same
					// rule holds for the other port values below.
					if (regValue.DWord > 0)
					{
						hostConfig.FTPPort = regValue.DWord;
					}
				}
                if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.HostDNSName)))
                {
                    hostConfig.HostDNSName = regValue.Sz;
                }

                if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.HostIPAddress)))
                {
                    hostConfig.HostIPAddress = regValue.Sz;
                }
                if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.Password)))
                {
                    // Stored passwords are encoded; DecodeString returns an empty string for
                    // stored text over ten characters.
                    hostConfig.Password = DecodeString(regValue.Sz);
                }
                if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.SvrMapPort)))
                {
					if (regValue.DWord > 0)
					{
						hostConfig.SvrMapPort = regValue.DWord;
					}
                }
				if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.SystemName)))
				{
					hostConfig.SystemName = regValue.Sz;
				}
				if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.TelnetPort)))
				{
					if (regValue.DWord > 0)
					{
						hostConfig.TelnetPort = regValue.DWord;
					}
				}
				if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.TelnetSslPort)))
				{
					if (regValue.DWord > 0)
					{
						hostConfig.TelnetSslPort = regValue.DWord;
					}
				}
				if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.UseIPAddress)))
				{
					hostConfig.UseIPAddress = (1 == regValue.DWord) ? true : false;
				}
				if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.UserID)))
                {
                    hostConfig.UserID = regValue.Sz;
                }
				if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.UseSSL)))
				{
					hostConfig.UseSSL = (1 == regValue.DWord) ? true : false;
				}
				if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.UseWindCred)))
				{
					hostConfig.UseWindCred = (1 == regValue.DWord) ? true : false;
				}
			}
			return true;
        }

        /// <summary>
        /// Gets the hosts settings.
        /// </summary>
        /// <param name="pid">The pid.</param>
        /// <returns></returns>
        private bool GetHostsSettings(int pid)
        {
			// Reads the host defaults from the Hosts key under the TCPIP key, then builds one
			// HostConfig per subkey of Hosts.
			int tcpipKeyId;
			int hostsKeyId;
			ArrayList subKeyNames;
			RegistryValue regValue = null;
			HostConfig config;

			if (-1 == (tcpipKeyId = _remoting.Reg_OpenKey(pid, Resources.TCPIPKey, false)))
			{
				return false;
			}
			if (-1 == (hostsKeyId = _remoting.Reg_OpenKey(tcpipKeyId, Resources.Hosts, false)))
			{
				return false;
			}else
			{
				// pull the global HostDefaults settings first
				if (null != (regValue = _remoting.Reg_GetValue(hostsKeyId, Resources.DefaultHostName)))
				{
					_defaultHostName = regValue.Sz;
				}
				if (null != (regValue = _remoting.Reg_GetValue(hostsKeyId, Resources.DefaultUserID)))
				{
					_defaultUserId = regValue.Sz;
				}
				if (null != (regValue = _remoting.Reg_GetValue(hostsKeyId, Resources.DefaultPassword)))
				{
					_defaultPassword = DecodeString(regValue.Sz);
				}
				if (null != (regValue = _remoting.Reg_GetValue(hostsKeyId, Resources.EnableCaseSensitivity)))
				{
					_enableCaseSensitivity = (1 == regValue.DWord) ? true : false;
				}
				if (null != (regValue = _remoting.Reg_GetValue(hostsKeyId, Resources.DoSSO)))
				{
					_defaultDoSSO = (1 == regValue.DWord) ? true : false;
				}
				if (null != (regValue = _remoting.Reg_GetValue(hostsKeyId, Resources.UseWindCred)))
				{
					_defaultUseWinCred = (1 == regValue.DWord) ? true : false;
				}
				// When Hosts has no subkeys the current list is kept rather than emptied;
				// otherwise it is cleared and rebuilt.
				subKeyNames = _remoting.Reg_EnumerateSubKeys(hostsKeyId);
				if (subKeyNames.Count > 0)
				{
					_hostConfigList.Clear();
					foreach (string subKeyName in subKeyNames)
					{
						// Subkey names must be decimal integers; int.Parse throws FormatException
						// on anything else, and nothing between here and GetSettings catches it.
						config = new HostConfig(int.Parse(subKeyName));
						// A host whose subkey cannot be opened is skipped without failing the
						// section.
						if (RetrieveHostConfig(hostsKeyId, config))
						{
							// The default host is found by an exact, case-sensitive comparison
							// with the default host name read above: default SYS1 marks a host
							// whose SystemName is SYS1 but not sys1.
							if (_defaultHostName == config.SystemName)
							{
								config.IsDefaultHost = true;
							}
							_hostConfigList.Add(config);
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Writes every field of one host into the subkey named by its ID, which the true flag lets
		/// Reg_OpenKey create. The RegistryValue is reused: each DWord is set and its Value passed
		/// for the REG_DWORD writes, while strings go straight through.
		/// </summary>
		private bool SaveHostConfig(int hostsKeyId, HostConfig hostConfig)
		{
			int keyId;
			RegistryValue regValue = new RegistryValue();

			if (-1 == hostsKeyId)
			{
				return false;
			}
			if (-1 == (keyId = _remoting.Reg_OpenKey(hostsKeyId, hostConfig.ID.ToString(), true)))
			{
				return false;
			}
			else
			{
				regValue.DWord = hostConfig.DoSSO ? 1 : 0;
				_remoting.Reg_SetValue(keyId, (int)RegType.REG_DWORD, Resources.DoSSO, regValue.Value);
				regValue.DWord = hostConfig.EnableCaseSensitivity ? 1 : 0;
				_remoting.Reg_SetValue(keyId, (int)RegType.REG_DWORD, Resources.EnableCaseSensitivity, regValue.Value);
				regValue.DWord = hostConfig.FTPPort;
				_remoting.Reg_SetValue(keyId, (int)RegType.REG_DWORD, Resources.FTPPort, regValue.Value);
				_remoting.Reg_SetValue(keyId, (int)RegType.REG_SZ, Resources.HostDNSName, hostConfig.HostDNSName);
				_remoting.Reg_SetValue(keyId, (int)RegType.REG_SZ, Resources.HostIPAddress, hostConfig.HostIPAddress);
				// The password is encoded first, so one over ten characters is stored as an empty
				// string.
				_remoting.Reg_SetValue(keyId, (int)RegType.REG_SZ, Resources.Password, EncodeString(hostConfig.Password));
				regValue.DWord = hostConfig.SvrMapPort;
				_remoting.Reg_SetValue(keyId, (int)RegType.REG_DWORD, Resources.SvrMapPort, regValue.Value);
				_remoting.Reg_SetValue(keyId, (int)RegType.REG_SZ, Resources.SystemName, hostConfig.SystemName);
				regValue.DWord = hostConfig.TelnetPort;
				_remoting.Reg_SetValue(keyId, (int)RegType.REG_DWORD, Resources.TelnetPort, regValue.Value);
				regValue.DWord = hostConfig.TelnetSslPort;
				_remoting.Reg_SetValue(keyId, (int)RegType.REG_DWORD, Resources.TelnetSslPort, regValue.Value);
				regValue.DWord = hostConfig.UseIPAddress ? 1 : 0;
				_remoting.Reg_SetValue(keyId, (int)RegType.REG_DWORD, Resources.UseIPAddress, regValue.Value);
				_remoting.Reg_SetValue(keyId, (int)RegType.REG_SZ, Resources.UserID, hostConfig.UserID);
				regValue.DWord = hostConfig.UseSSL ? 1 : 0;
				_remoting.Reg_SetValue(keyId, (int)RegType.REG_DWORD, Resources.UseSSL, regValue.Value);
				regValue.DWord = hostConfig.UseWindCred ? 1 : 0;
				_remoting.Reg_SetValue(keyId, (int)RegType.REG_DWORD, Resources.UseWindCred, regValue.Value);
			}
			return true;
		}

		private bool SaveHostsSettings(int pid)
		{
			int tcpipKeyId, hostsKeyId;
			RegistryValue regValue = new RegistryValue();

			// Opens or creates TCPIP and Hosts, then writes the defaults, prunes host subkeys no
			// longer listed, and writes each listed host.
			if (-1 == (tcpipKeyId = _remoting.Reg_OpenKey(pid, Resources.TCPIPKey, true)))
			{
				return false;
			}
			if (-1 == (hostsKeyId = _remoting.Reg_OpenKey(tcpipKeyId, Resources.Hosts, true)))
			{
				return false;
			}
			else
			{
				// save the global HostDefaults settings first
				_remoting.Reg_SetValue(hostsKeyId, (int)RegType.REG_SZ, Resources.DefaultHostName, _defaultHostName);
				// Defaults are written before the host subkeys; the default password goes through
				// EncodeString, so one longer than ten characters is saved as empty.
				_remoting.Reg_SetValue(hostsKeyId, (int)RegType.REG_SZ, Resources.DefaultUserID, _defaultUserId);
				_remoting.Reg_SetValue(hostsKeyId, (int)RegType.REG_SZ, Resources.DefaultPassword, EncodeString(_defaultPassword));
				regValue.DWord = _enableCaseSensitivity ? 1 : 0;
				_remoting.Reg_SetValue(hostsKeyId, (int)RegType.REG_DWORD, Resources.EnableCaseSensitivity, regValue.Value);
				regValue.DWord = _defaultDoSSO ? 1 : 0;
				_remoting.Reg_SetValue(hostsKeyId, (int)RegType.REG_DWORD, Resources.DoSSO, regValue.Value);
				regValue.DWord = _defaultUseWinCred ? 1 : 0;
				_remoting.Reg_SetValue(hostsKeyId, (int)RegType.REG_DWORD, Resources.UseWindCred, regValue.Value);
				// remove host subkeys that are no longer in the host list
				foreach (string subKeyName in _remoting.Reg_EnumerateSubKeys(hostsKeyId))
				{
					// A subkey survives only if some HostConfig ID renders to the same text: with
					// subkeys 1, 2 and 3 and hosts with IDs 1 and 3, subkey 2 is deleted. Pruning
					// runs before the writes, so a newly added host gets its subkey created in the
					// loop below.
					bool found = false;
					foreach (HostConfig config in _hostConfigList)
					{
						if (config.ID.ToString() == subKeyName)
						{
							found = true;
							break;
						}
					}
					int oldKeyId;
					if (!found && -1 != (oldKeyId = _remoting.Reg_OpenKey(hostsKeyId, subKeyName, false)))
					{
						_remoting.Reg_DeleteKey(oldKeyId);
					}
				}
				// Hosts are written in list order and the first failure returns false at once,
				// leaving later hosts unwritten while the pruning already done stays.
				for (int i = 0; i < _hostConfigList.Count; i++)
				{
					if (!SaveHostConfig(hostsKeyId, (HostConfig)_hostConfigList[i]))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Caution! UpdateHostsRegistry() only works when called locally on the ManagerServer.
		/// </summary>
		/// <returns>If succeeded, returns <c>true</c> otherwise, <c>false</c>.</returns>
        public bool UpdateHostsRegistry()
        {
            // Writes straight into the local registry through OpenRegSubKey rather than through
            // _remoting, under the admin Set1 path, then TCPIP, then Hosts.
            RegistryKey key = null;
            RegistryKey sub = null;
            string [] subKeys;

            if ((key = OpenRegSubKey(Resources.AdmSet1Key + "\\" + Resources.TCPIP + "\\"
                                     + Resources.Hosts)) == null)
            {
                return false;
            }

            // save the global HostDefaults settings first
            key.SetValue(Resources.DefaultHostName, _defaultHostName, RegistryValueKind.String);
            key.SetValue(Resources.DefaultUserID, _defaultUserId, RegistryValueKind.String);
			key.SetValue(Resources.DefaultPassword, EncodeString(_defaultPassword), RegistryValueKind.String);
            key.SetValue(Resources.EnableCaseSensitivity, _enableCaseSensitivity ? 1 : 0, RegistryValueKind.DWord);
            key.SetValue(Resources.DoSSO, _defaultDoSSO ? 1 : 0, RegistryValueKind.DWord);
            key.SetValue(Resources.UseWindCred, _defaultUseWinCred ? 1 : 0, RegistryValueKind.DWord);

            // clear all subkeys so we can do a straight save
            subKeys = key.GetSubKeyNames();
            // Every existing host subkey and its children are removed, so hosts dropped from the
            // list disappear without any comparison.
            foreach (string subKey in subKeys)
            {
                key.DeleteSubKeyTree(subKey);
            }
            
            // save the host definitions
            for (int i = 0; i < _hostConfigList.Count; i++)
            {
                // Subkeys are named by list position, not by HostConfig.ID: hosts with IDs 4 and 7
                // are saved as 1 and 2, and a later GetHostsSettings over this key creates
                // HostConfig objects with IDs 1 and 2.
                sub = key.CreateSubKey((i+1).ToString());	// begin index at 1
                sub.SetValue(Resources.DoSSO, ((HostConfig)HostConfigList[i]).DoSSO ? 1 : 0, RegistryValueKind.DWord);
                sub.SetValue(Resources.EnableCaseSensitivity, ((HostConfig) HostConfigList[i]).EnableCaseSensitivity ? 1 : 0, RegistryValueKind.DWord);
                sub.SetValue(Resources.DoSSO, ((HostConfig) HostConfigList[i]).DoSSO ? 1 : 0, RegistryValueKind.DWord);
                sub.SetValue(Resources.FTPPort, ((HostConfig)HostConfigList[i]).FTPPort, RegistryValueKind.DWord);
                sub.SetValue(Resources.HostDNSName, ((HostConfig)HostConfigList[i]).HostDNSName, RegistryValueKind.String);
                sub.SetValue(Resources.HostIPAddress, ((HostConfig)HostConfigList[i]).HostIPAddress, RegistryValueKind.String);
				sub.SetValue(Resources.Password, EncodeString(((HostConfig)HostConfigList[i]).Password), RegistryValueKind.String);
                sub.SetValue(Resources.SvrMapPort, ((HostConfig)HostConfigList[i]).SvrMapPort, RegistryValueKind.DWord);
                sub.SetValue(Resources.SystemName, ((HostConfig)HostConfigList[i]).SystemName , RegistryValueKind.String);
                sub.SetValue(Resources.TelnetPort, ((HostConfig)HostConfigList[i]).TelnetPort, RegistryValueKind.DWord);
                sub.SetValue(Resources.TelnetSslPort, ((HostConfig)HostConfigList[i]).TelnetSslPort, RegistryValueKind.DWord);
                sub.SetValue(Resources.UseIPAddress, ((HostConfig)HostConfigList[i]).UseIPAddress ? 1 : 0, RegistryValueKind.DWord);
                sub.SetValue(Resources.UserID, ((HostConfig)HostConfigList[i]).UserID , RegistryValueKind.String);
                sub.SetValue(Resources.UseSSL, ((HostConfig)HostConfigList[i]).UseSSL ? 1 : 0, RegistryValueKind.DWord);
                sub.SetValue(Resources.UseWindCred, ((HostConfig)HostConfigList[i]).UseWindCred ? 1 : 0, RegistryValueKind.DWord);
            }
            return true;
        }

        /// <summary>
        /// Gets the advanced settings from the registry.
        /// </summary>
        /// <param name="pid">The pid.</param>
        /// <returns></returns>
        private bool GetAdvancedSettings(int pid)
        {
			// Keep-alive values sit on the TCPIP key itself and the proxy flags, LPD port and
			// SOCKS type on its Advanced subkey. FTPProxy, SOCKS4, SOCKS5 and TelnetProxy are
			// opened from the TCPIP key, beside Advanced rather than under it.
			int tcpipKeyId, keyId;
			int advancedKeyId;
			RegistryValue regValue = new RegistryValue();

			if (-1 == (tcpipKeyId = _remoting.Reg_OpenKey(pid, Resources.TCPIPKey, false)))
			{
				return false;
			}else
			{
				if (null != (regValue = _remoting.Reg_GetValue(tcpipKeyId, Resources.KeepAliveMode)))
				{
					// The keep-alive mode is taken as stored with no range check, while the period
					// keeps its current value unless the stored one is above zero.
					_keepAliveMode = regValue.DWord;
				}
				if (null != (regValue = _remoting.Reg_GetValue(tcpipKeyId, Resources.KeepAlivePeriod)))
				{
					if (regValue.DWord > 0)
					{
						_keepAlivePeriod = regValue.DWord;
					}
				}
				// Each absent subkey returns false at once, but fields already read stay updated,
				// so a failure leaves a mix of new and old values and skips the later proxy
				// groups.
				if (-1 == (advancedKeyId = _remoting.Reg_OpenKey(tcpipKeyId, Resources.Advanced, false)))
				{
					return false;
				}
				if (null != (regValue = _remoting.Reg_GetValue(advancedKeyId, Resources.FTPProxyEnabled)))
				{
					// As with the host flags, only a stored 1 turns a flag on.
					_ftpProxyEnabled = (1 == regValue.DWord) ? true : false;
				}
				if (null != (regValue = _remoting.Reg_GetValue(advancedKeyId, Resources.LPDPort)))
				{
					if (regValue.DWord > 0)
					{
						_lpdPort = regValue.DWord;
					}
				}
				if (null != (regValue = _remoting.Reg_GetValue(advancedKeyId, Resources.SOCKSType)))
				{
					// The SOCKS type is kept as a raw integer with no range check.
					_socksType = regValue.DWord;
				}
				if (null != (regValue = _remoting.Reg_GetValue(advancedKeyId, Resources.TelnetProxyEnabled)))
				{
					_telnetProxyEnabled = (1 == regValue.DWord) ? true : false;
				}
				if (-1 == (keyId = _remoting.Reg_OpenKey(tcpipKeyId, Resources.FTPProxy, false)))
				{
					return false;
				}
				else
				{
					if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.ServerAddress)))
					{
						_ftpProxyAddress = regValue.Sz;
					}
					if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.Port)))
					{
						if (regValue.DWord > 0)
						{
							_ftpProxyPort = regValue.DWord;
						}
					}
				}
				if (-1 == (keyId = _remoting.Reg_OpenKey(tcpipKeyId, Resources.SOCKS4, false)))
				{
					return false;
				}
				else
				{
					if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.ServerAddress)))
					{
						_socks4Address = regValue.Sz;
					}
					if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.Port)))
					{
						if (regValue.DWord > 0)
						{
							_socks4Port = regValue.DWord;
						}
					}
					if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.UserName)))
					{
						_socks4Username = regValue.Sz;
					}
				}
				if (-1 == (keyId = _remoting.Reg_OpenKey(tcpipKeyId, Resources.SOCKS5, false)))
				{
					return false;
				}
				else
				{
					if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.ServerAddress)))
					{
						_socks5Address = regValue.Sz;
					}
					if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.Port)))
					{
						if (regValue.DWord > 0)
						{
							_socks5Port = regValue.DWord;
						}
					}
					if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.AuthenticationEnabled)))
					{
						_socks5AuthEnabled = (1 == regValue.DWord) ? true : false;
					}
					if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.UserName)))
					{
						_socks5Username = regValue.Sz;
					}
					// The SOCKS5 password is read as stored, without DecodeString, matching
					// SaveAdvancedSettings, which writes it without EncodeString.
					if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.Password)))
					{
						_socks5Password = regValue.Sz;
					}
				}
				if (-1 == (keyId = _remoting.Reg_OpenKey(tcpipKeyId, Resources.TelnetProxy, false)))
				{
					return false;
				}else
				{
					if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.ServerAddress)))
					{
						_telnetProxyAddress = regValue.Sz;
					}
					if (null != (regValue = _remoting.Reg_GetValue(keyId, Resources.Port)))
					{
						if (regValue.DWord > 0)
						{
							_telnetProxyPort = regValue.DWord;
						}
					}
				}
			}
			return true;
        }

        private bool SaveAdvancedSettings(int pid)
        {
			int tcpipKeyId, keyId;
			int advancedKeyId;
			RegistryValue regValue = new RegistryValue();

			// Mirrors GetAdvancedSettings key for key, creating keys as needed, and stops at the
			// first key it cannot open, leaving earlier writes in place.
			if (-1 == (tcpipKeyId = _remoting.Reg_OpenKey(pid, Resources.TCPIPKey, true)))
			{
				return false;
			}
			// Keep-alive values are formatted here as eight lowercase hex digits instead of going
			// through RegistryValue: the default period 90 becomes 0000005a, the same eight-digit
			// form SavePolicyState passes literally.
			_remoting.Reg_SetValue(tcpipKeyId, (int)RegType.REG_DWORD, Resources.KeepAliveMode, _keepAliveMode.ToString("x8"));
			_remoting.Reg_SetValue(tcpipKeyId, (int)RegType.REG_DWORD, Resources.KeepAlivePeriod, _keepAlivePeriod.ToString("x8"));
			if (-1 ==(advancedKeyId = _remoting.Reg_OpenKey(tcpipKeyId, Resources.Advanced, true)))
			{
				return false;
			}
			else
			{
				regValue.DWord = _ftpProxyEnabled ? 1 : 0;
				_remoting.Reg_SetValue(advancedKeyId, (int)RegType.REG_DWORD, Resources.FTPProxyEnabled, regValue.Value);
				regValue.DWord = _lpdPort;
				_remoting.Reg_SetValue(advancedKeyId, (int)RegType.REG_DWORD, Resources.LPDPort, regValue.Value);
				regValue.DWord = _socksType;
				_remoting.Reg_SetValue(advancedKeyId, (int)RegType.REG_DWORD, Resources.SOCKSType, regValue.Value);
				regValue.DWord = _telnetProxyEnabled ? 1 : 0;
				_remoting.Reg_SetValue(advancedKeyId, (int)RegType.REG_DWORD, Resources.TelnetProxyEnabled, regValue.Value);
				// These proxy keys are created under the TCPIP key, beside Advanced, matching
				// where GetAdvancedSettings reads them.
				if (-1 == (keyId = _remoting.Reg_OpenKey(tcpipKeyId, Resources.FTPProxy, true)))
				{
					return false;
				}
				else
				{
					_remoting.Reg_SetValue(keyId, (int)RegType.REG_SZ, Resources.ServerAddress, _ftpProxyAddress);
					regValue.DWord = _ftpProxyPort;
					_remoting.Reg_SetValue(keyId, (int)RegType.REG_DWORD, Resources.Port, regValue.Value);
				}
				if (-1 == (keyId = _remoting.Reg_OpenKey(tcpipKeyId, Resources.SOCKS4, true)))
				{
					return false;
				}
				else
				{
					_remoting.Reg_SetValue(keyId, (int)RegType.REG_SZ, Resources.ServerAddress, _socks4Address);
					regValue.DWord = _socks4Port;
					_remoting.Reg_SetValue(keyId, (int)RegType.REG_DWORD, Resources.Port, regValue.Value);
					_remoting.Reg_SetValue(keyId, (int)RegType.REG_SZ, Resources.UserName, _socks4Username);
				}
				if (-1 == (keyId = _remoting.Reg_OpenKey(tcpipKeyId, Resources.SOCKS5, true)))
				{
					return false;
				}
				else
				{
					_remoting.Reg_SetValue(keyId, (int)RegType.REG_SZ, Resources.ServerAddress, _socks5Address);
					regValue.DWord = _socks5Port;
					_remoting.Reg_SetValue(keyId, (int)RegType.REG_DWORD, Resources.Port, regValue.Value);
					regValue.DWord = _socks5AuthEnabled ? 1 : 0;
					_remoting.Reg_SetValue(keyId, (int)RegType.REG_DWORD, Resources.AuthenticationEnabled, regValue.Value);
					_remoting.Reg_SetValue(keyId, (int)RegType.REG_SZ, Resources.UserName, _socks5Username);
					_remoting.Reg_SetValue(keyId, (int)RegType.REG_SZ, Resources.Password, _socks5Password);
				}
				if (-1 == (keyId = _remoting.Reg_OpenKey(tcpipKeyId, Resources.TelnetProxy, true)))
				{
					return false;
				}
				else
				{
					_remoting.Reg_SetValue(keyId, (int)RegType.REG_SZ, Resources.ServerAddress, _telnetProxyAddress);
					regValue.DWord = _telnetProxyPort;
					_remoting.Reg_SetValue(keyId, (int)RegType.REG_DWORD, Resources.Port, regValue.Value);
				}
			}
            return true;
        }

		/// <summary>
		/// Gets the emulation provider Cfg settings from the remote registry.  Since this transfer can be large, we load them in a thread.
		/// </summary>
		/// <param name="pid">The Settings registry key id from the remote registry.</param>
		/// <returns>If succeeded, returns <c>true</c> otherwise, <c>false</c>.</returns>
		private bool GetEmulationSettings(int pid)
		{
			int set1KeyId;
			RegistryKey key;

			// Does nothing once EmulSettingsLoaded is true; until then each call clears the local
			// trees and starts a new copy.
			if (!_bEmulSettingsLoaded)
			{
				// Fails without touching the local registry when the remote Set1 key cannot be
				// opened.
				if (-1 == (set1KeyId = _remoting.Reg_OpenKey(pid, Resources.Set1Key, false)))
				{
					return false;
				}
				// One time copy of Profile section

				// Get descriptor for LM's settings registry
				if ((key = OpenRegSubKey(Resources.AdmSet1Key)) == null)
				{
					return false;
				}
				// The local Cfg and TCPIP trees are deleted so the copy replaces them instead of
				// merging into them. Errors while clearing are swallowed, so the copy still starts
				// even if old local values remain.
				try
				{
					// See if there already exist Cfg & TCPIP key on this Local Machine
					if (null != key.OpenSubKey(Resources.Cfg))
					{
						// if yes, delete them, we dont want to merge these with the Remote values
						key.DeleteSubKeyTree(Resources.Cfg);
					}
					if (null != key.OpenSubKey(Resources.TCPIP))
					{
						key.DeleteSubKeyTree(Resources.TCPIP);
					}
				}
				catch
				{ }	// ignore

				// The local key and the remote Set1 id travel to SyncFromDBProc as a two-element
				// object array. IsBackground lets the process exit while the copy runs, and true
				// is returned without waiting, so success here only means the copy was started.
				getEmulSettingsThread = new Thread(new ParameterizedThreadStart(SyncFromDBProc));
				getEmulSettingsThread.IsBackground = true;
				getEmulSettingsThread.Start(new object[] { key, set1KeyId });
			}
			return true;
		}

		/// <summary>
		/// Processing thread.
		/// </summary>
		/// <param name="dataObj">The <see cref="RegistryKey"/> and Settings registry key id as pair. Key is <c>object[0]</c>, Settings id is <c>object[1]</c>.</param>
		private void SyncFromDBProc(object dataObj)
		{
			// A null key or a -1 id ends the thread early and leaves EmulSettingsLoaded false, so
			// the next GetEmulationSettings call tries again.
			object[] pair = dataObj as object[];
			if (null == pair[0] || -1 == (int)pair[1])
			{
				return; // graceful exit
			}
			// Sync In Cfg
			SyncRegistry.SyncFromDB(_remoting, (RegistryKey)pair[0], (int)pair[1], Resources.Cfg);

			//Sync in TCPIP
			SyncRegistry.SyncFromDB(_remoting, (RegistryKey)pair[0], (int)pair[1], Resources.TCPIP);

			// Set only after both Cfg and TCPIP have been copied, so a true flag means both local
			// trees hold the remote data.
			EmulSettingsLoaded = true;
		}

		/// <summary>
		/// Save the Local Machine's emulation provider configuration to the remote registry.
		/// </summary>
		/// <param name="pid">The Settings key id in the remote registry.</param>
		/// <returns><c>true</c> if succeed.</returns>
		private bool SaveEmulationSettings(int pid)
		{
			int set1KeyId;
			RegistryKey key;

			// Runs on the calling thread, so SaveSettings waits until both trees have been sent.
			// The local admin Set1 key comes from OpenRegSubKey, which creates it if absent.
			if (pid == 0)
			{
				return false;
			}

			// Get descriptor for LM's settings registry
			key = OpenRegSubKey(Resources.AdmSet1Key);

			// Get key Settings key id
			if (-1 != (set1KeyId = _remoting.Reg_OpenKey(pid, Resources.Set1Key, true)))
			{
				// Save profile settings
				SyncRegistry.SyncToDB(_remoting, key, set1KeyId, Resources.Cfg);
				SyncRegistry.SyncToDB(_remoting, key, set1KeyId, Resources.TCPIP);
			}
			// Reached whether or not the Set1 key opened, so true does not show that anything was
			// copied.
			return true;
		}

		private void SyncToDBProc(object dataObj)
		{
			// Same argument shape and guard as SyncFromDBProc, pushing Cfg and then TCPIP from the
			// local key to the remote Set1 id, with no loaded flag to set.
			object [] pair = dataObj as object [];
			if (null == pair[0] || -1 == (int)pair[1])
			{
				return; // graceful exit
			}
			// Sync To Cfg
			SyncRegistry.SyncToDB(_remoting, (RegistryKey)pair[0], (int)pair[1], Resources.Cfg);

			//Sync To TCPIP
			SyncRegistry.SyncToDB(_remoting, (RegistryKey)pair[0], (int)pair[1], Resources.TCPIP);
		}

		/// <summary>
		/// Gets the session naming settings.
		/// </summary>
		/// <param name="pid">The pid.</param>
		/// <returns></returns>
		private bool GetSessionNamingSettings(int pid)
		{
			int cfgKeyId;
			RegistryValue regValue = null;

			// Reads four values from the remote Cfg key; each absent value leaves its field
			// unchanged.
			if (-1 == (cfgKeyId = _remoting.Reg_OpenKey(pid, Resources.CfgKey, false)))
			{
				return false;
			}
			if (null != (regValue = _remoting.Reg_GetValue(cfgKeyId, Resources.SessNameFactory)))
			{
				// Only the low four bits are kept: a stored 0x23 gives 3.
				_sessNameFactory = (uint)(regValue.DWord & 0x0000000F);
			}
			if (null != (regValue = _remoting.Reg_GetValue(cfgKeyId, Resources.SessNameFactoryFormat)))
			{
				// The format is lowercased on read and again on save, so ABC is held and stored as
				// abc.
				_sNameFormat = regValue.Value.ToLower();
			}
			if (null != (regValue = _remoting.Reg_GetValue(cfgKeyId, Resources.SessIndexType)))
			{
				_indexType = (uint)(regValue.DWord & 0x0000000F);
			}
			if (null != (regValue = _remoting.Reg_GetValue(cfgKeyId, Resources.SessDynamicIndex)))
			{
				// Dynamic indexing is on only when the low four bits equal exactly 1: 0x11 gives
				// true, 0x12 gives false.
				_bDynamicIndex = (1 == (regValue.DWord & 0x0000000F)) ? true : false;
			}
			return true;
		}

		private bool SaveSessionNamingSettings(int pid)
		{
			int cfgKeyId;
			RegistryValue regValue = new RegistryValue();

			if (-1 == (cfgKeyId = _remoting.Reg_OpenKey(pid, Resources.CfgKey, true)))
			{
				return false;
			}
			// Values are masked to four bits again before writing, so a factory value of 0x13 set
			// through the property is saved as 3.
			regValue.DWord = (int)(_sessNameFactory & 0x0000000F);
			_remoting.Reg_SetValue(cfgKeyId, (int)RegType.REG_DWORD, Resources.SessNameFactory, regValue.Value);
			_remoting.Reg_SetValue(cfgKeyId, (int)RegType.REG_SZ, Resources.SessNameFactoryFormat, _sNameFormat.ToLower());
			regValue.DWord = (int)(_indexType & 0x0000000F);
			_remoting.Reg_SetValue(cfgKeyId, (int)RegType.REG_DWORD, Resources.SessIndexType, regValue.Value);
			regValue.DWord = _bDynamicIndex ? 1 : 0;
			_remoting.Reg_SetValue(cfgKeyId, (int)RegType.REG_DWORD, Resources.SessDynamicIndex, regValue.Value);
			return true;
		}

        /// <summary>
        /// Caution! UpdateSessionRegistry() only works when called locally on the ManagerServer.
        /// </summary>
        /// <returns>If succeeded, returns <c>true</c> otherwise, <c>false</c>.</returns>
        public bool UpdateSessionRegistry()
        {
            RegistryKey key = null;

            // Writes to the local registry under the admin Set1 Cfg path instead of through
            // _remoting.
            if ((key = OpenRegSubKey(Resources.AdmSet1Key + "\\" + Resources.Cfg)) == null)
            {
                return false;
            }

            // The fields are written as they are, without the four-bit masking or lowercasing the
            // remote paths apply, so a value above 15 set through a property reaches the local key
            // unchanged.
            key.SetValue(Resources.SessNameFactory, _sessNameFactory, RegistryValueKind.DWord);
            key.SetValue(Resources.SessNameFactoryFormat, _sNameFormat, RegistryValueKind.String);
            key.SetValue(Resources.SessIndexType, _indexType, RegistryValueKind.DWord);
            key.SetValue(Resources.SessDynamicIndex, _bDynamicIndex ? 1 : 0, RegistryValueKind.DWord);

            // Flush pushes the values to the registry before Close releases the handle.
            key.Flush();
            key.Close();

            return true;
        }

		/// <summary>
		/// Builds the SolriZa policy definitions.
		/// </summary>
		private void BuildPolicyTree()
		{
			// Each node's Name is the policy subkey read and written under Policies. Only the
			// thirteen top-level nodes go into _policyTree, and every node starts unchecked until
			// a policy state is read.
			_policyTree.Clear();
			TreeNode tBosaAdmin = new TreeNode("Enable SolriZa Administrator");
			tBosaAdmin.Name = Resources.SolrizaAdmin;
			tBosaAdmin.ToolTipText = "Permits running the SolriZa Administrator Configuration application.";
			_policyTree.Add(tBosaAdmin);

			TreeNode tIFSCfg = new TreeNode("Enable SolriZa IFS Configurator");
			tIFSCfg.Name = Resources.IFSCfg;
			tIFSCfg.ToolTipText = "Permits running the SolriZa IFS Configuration application.";
			_policyTree.Add(tIFSCfg);

			TreeNode tMacroOrg = new TreeNode("Enable SolriZa Macro Organizer");
			tMacroOrg.Name = Resources.MacroOrganizer;
			tMacroOrg.ToolTipText = "Permits running the SolriZa Macro Organizer application.";
			_policyTree.Add(tMacroOrg);

			// Children are attached to their parent node, not to _policyTree, so they are reached
			// only by recursion from a top-level node.
			TreeNode tMacroOrgMain = new TreeNode("Enable Main Dialog");
			tMacroOrgMain.Name = Resources.MacroOrgMain;
			tMacroOrgMain.ToolTipText = "Enables the Macro Organizer main dialog.";
			tMacroOrg.Nodes.Add(tMacroOrgMain);

			TreeNode tMacroOrgMainAdd = new TreeNode("Enable Add Button");
			tMacroOrgMainAdd.Name = Resources.MacroOrgMainAdd;
			tMacroOrgMainAdd.ToolTipText = "Enables adding new macros.";
			tMacroOrgMain.Nodes.Add(tMacroOrgMainAdd);

			TreeNode tMacroOrgMainEdit = new TreeNode("Enable Edit Button");
			tMacroOrgMainEdit.Name = Resources.MacroOrgMainEdit;
			tMacroOrgMainEdit.ToolTipText = "Enables editing existing macros.";
			tMacroOrgMain.Nodes.Add(tMacroOrgMainEdit);

			TreeNode tMacroOrgMainExport = new TreeNode("Enable Export Button");
			tMacroOrgMainExport.Name = Resources.MacroOrgMainExport;
			tMacroOrgMainExport.ToolTipText = "Enables exporting macros to file.";
			tMacroOrgMain.Nodes.Add(tMacroOrgMainExport);

			TreeNode tMacroOrgMainImport = new TreeNode("Enable Import Button");
			tMacroOrgMainImport.Name = Resources.MacroOrgMainImport;
			tMacroOrgMainImport.ToolTipText = "Enables importing macros from file.";
			tMacroOrgMain.Nodes.Add(tMacroOrgMainImport);

			TreeNode tMacroOrgMainRemove = new TreeNode("Enable Remove Button");
			tMacroOrgMainRemove.Name = Resources.MacroOrgMainRemove;
			tMacroOrgMainRemove.ToolTipText = "Enables deleting existing macros.";
			tMacroOrgMain.Nodes.Add(tMacroOrgMainRemove);

			TreeNode tMacroOrgMainRename = new TreeNode("Enable Rename Button");
			tMacroOrgMainRename.Name = Resources.MacroOrgMainRename;
			tMacroOrgMainRename.ToolTipText = "Enables renaming existing macros.";
			tMacroOrgMain.Nodes.Add(tMacroOrgMainRename);

			TreeNode tDTF = new TreeNode("Enable Data Transfer Function (DTF)");
			tDTF.Name = Resources.DTF;
			tDTF.ToolTipText = "Permits using Data Transfer Functionality.";
			_policyTree.Add(tDTF);

			TreeNode tDTFDownload = new TreeNode("Enable Download from Host");
			tDTFDownload.Name = Resources.DTFDownload;
			tDTFDownload.ToolTipText = "Enables downloading from the Host System.";
			tDTF.Nodes.Add(tDTFDownload);

			TreeNode tDTFProfile = new TreeNode("Enable Profile Management");
			tDTFProfile.Name = Resources.DTFProfile;
			tDTFProfile.ToolTipText = "Enables creation, editing, and usage of DTF Profiles.";
			tDTF.Nodes.Add(tDTFProfile);

			TreeNode tDTFUpload = new TreeNode("Enable Upload to Host");
			tDTFUpload.Name = Resources.DTFUpload;
			tDTFUpload.ToolTipText = "Enables uploading to the Host System.";
			tDTF.Nodes.Add(tDTFUpload);

			TreeNode tEmulCfg = new TreeNode("Enable Emulation Configurator");
			tEmulCfg.Name = Resources.EmulCfg;
			tEmulCfg.ToolTipText = "Permits running the Emulation Configurator application.";
			_policyTree.Add(tEmulCfg);

			TreeNode tEmulCfgDiag = new TreeNode("Enable Change Diagnostics Settings");
			tEmulCfgDiag.Name = Resources.EmulCfgDiag;
			tEmulCfgDiag.ToolTipText = "Enables changing emulation diagnostics settings.";
			tEmulCfg.Nodes.Add(tEmulCfgDiag);

			TreeNode tEmulCfgDisplayProp = new TreeNode("Enable Change Display Settings");
			tEmulCfgDisplayProp.Name = Resources.EmulCfgDisplayProp;
			tEmulCfgDisplayProp.ToolTipText = "Enables changing emulation display settings.";
			tEmulCfg.Nodes.Add(tEmulCfgDisplayProp);

			TreeNode tEmulCfgKeyboard = new TreeNode("Enable Change Keyboard Settings");
			tEmulCfgKeyboard.Name = Resources.EmulCfgKeyboard;
			tEmulCfgKeyboard.ToolTipText = "Enables changing emulation keyboard settings.";
			tEmulCfg.Nodes.Add(tEmulCfgKeyboard);

			TreeNode tEmulCfgMorphExpress = new TreeNode("Enable Change MorphExpress Settings");
			tEmulCfgMorphExpress.Name = Resources.EmulCfgMorphExpress;
			tEmulCfgMorphExpress.ToolTipText = "Enables changing MorphExpress settings.";
			tEmulCfg.Nodes.Add(tEmulCfgMorphExpress);

			TreeNode tEmulCfgMouse = new TreeNode("Enable Change Mouse Settings");
			tEmulCfgMouse.Name = Resources.EmulCfgMouse;
			tEmulCfgMouse.ToolTipText = "Enables changing emulation mouse settings.";
			tEmulCfg.Nodes.Add(tEmulCfgMouse);

			TreeNode tEmulCfgOptions = new TreeNode("Enable Change Emulation Options");
			tEmulCfgOptions.Name = Resources.EmulCfgOptions;
			tEmulCfgOptions.ToolTipText = "Enables changing emulation options.";
			tEmulCfg.Nodes.Add(tEmulCfgOptions);

			TreeNode tEmulCfgSession = new TreeNode("Enable Session Management");
			tEmulCfgSession.Name = Resources.EmulCfgSession;
			tEmulCfgSession.ToolTipText = "Enables creating, editing, and removing emulation sessions.";
			tEmulCfg.Nodes.Add(tEmulCfgSession);

			TreeNode tEmulCfgSessionPref = new TreeNode("Enable Change Session Preferences");
			tEmulCfgSessionPref.Name = Resources.EmulCfgSessionPref;
			tEmulCfgSessionPref.ToolTipText = "Enables changing session preferences.";
			tEmulCfg.Nodes.Add(tEmulCfgSessionPref);

			TreeNode tEmulCfgSSO = new TreeNode("Enable Change Sign-on Screen");
			tEmulCfgSSO.Name = Resources.EmulCfgSSO;
			tEmulCfgSSO.ToolTipText = "Enables changing Sign-on Screen settings.";
			tEmulCfg.Nodes.Add(tEmulCfgSSO);

			TreeNode tFTP = new TreeNode("Enable FTP Client");
			tFTP.Name = Resources.FTPClient;
			tFTP.ToolTipText = "Permits running FTP Client application.";
			_policyTree.Add(tFTP);

			TreeNode tHostExplorer = new TreeNode("Enable Host Explorer");
			tHostExplorer.Name = Resources.HostExplorer;
			tHostExplorer.ToolTipText = "Permits running Host Explorer application.";
			_policyTree.Add(tHostExplorer);

			TreeNode tHostExplFolders = new TreeNode("Enable Folders");
			tHostExplFolders.Name = Resources.HostExplFolders;
			tHostExplFolders.ToolTipText = "Enables folders.";
			tHostExplorer.Nodes.Add(tHostExplFolders);

			TreeNode tHostExplPrinters = new TreeNode("Enable Printers");
			tHostExplPrinters.Name = Resources.HostExplPrinters;
			tHostExplPrinters.ToolTipText = "Enables printers.";
			tHostExplorer.Nodes.Add(tHostExplPrinters);

			TreeNode tKbCustomize = new TreeNode("Enable Keyboard Customization");
			tKbCustomize.Name = Resources.KbCustomize;
			tKbCustomize.ToolTipText = "Permits running the Keyboard Customization application.";
			_policyTree.Add(tKbCustomize);

			TreeNode tKbCustMainDlg = new TreeNode("Enable Main Dialog");
			tKbCustMainDlg.Name = Resources.KbCustMainDlg;
			tKbCustMainDlg.ToolTipText = "Enables the Keyboard Customization main dialog.";
			tKbCustomize.Nodes.Add(tKbCustMainDlg);

			TreeNode tKbCustMainDlgDelete = new TreeNode("Enable Delete Button");
			tKbCustMainDlgDelete.Name = Resources.KbCustMainDlgDelete;
			tKbCustMainDlgDelete.ToolTipText = "Enables deleting existing keyboard mappings.";
			tKbCustMainDlg.Nodes.Add(tKbCustMainDlgDelete);

			TreeNode tKbCustMainDlgEdit = new TreeNode("Enable Edit Button");
			tKbCustMainDlgEdit.Name = Resources.KbCustMainDlgEdit;
			tKbCustMainDlgEdit.ToolTipText = "Enables editing existing keyboard mappings.";
			tKbCustMainDlg.Nodes.Add(tKbCustMainDlgEdit);

			TreeNode tKbCustMainDlgExport = new TreeNode("Enable Export Button");
			tKbCustMainDlgExport.Name = Resources.KbCustMainDlgExport;
			tKbCustMainDlgExport.ToolTipText = "Enables exporting existing keyboard mappings to file.";
			tKbCustMainDlg.Nodes.Add(tKbCustMainDlgExport);

			TreeNode tKbCustMainDlgImport = new TreeNode("Enable Import Button");
			tKbCustMainDlgImport.Name = Resources.KbCustMainDlgImport;
			tKbCustMainDlgImport.ToolTipText = "Enables importing keyboard mappings from file.";
			tKbCustMainDlg.Nodes.Add(tKbCustMainDlgImport);

			TreeNode tKbCustMainDlgOK = new TreeNode("Enable OK Button");
			tKbCustMainDlgOK.Name = Resources.KbCustMainDlgOK;
			tKbCustMainDlgOK.ToolTipText = "Enables applying keyboard customization settings.";
			tKbCustMainDlg.Nodes.Add(tKbCustMainDlgOK);

			TreeNode tKbCustMapEditor = new TreeNode("Enable Mapping Editor");
			tKbCustMapEditor.Name = Resources.KbCustMapEditor;
			tKbCustMapEditor.ToolTipText = "Enables the Mapping Editor dialog.";
			tKbCustomize.Nodes.Add(tKbCustMapEditor);

			TreeNode tKbCustMapEditorOK = new TreeNode("Enable OK Button");
			tKbCustMapEditorOK.Name = Resources.KbCustMapEditorOK;
			tKbCustMapEditorOK.ToolTipText = "Enables saving changes to current keyboard mapping.";
			tKbCustMapEditor.Nodes.Add(tKbCustMapEditorOK);

			TreeNode tKbCustMapEditorSaveAs = new TreeNode("Enable Save As Button");
			tKbCustMapEditorSaveAs.Name = Resources.KbCustMapEditorSaveAs;
			tKbCustMapEditorSaveAs.ToolTipText = "Enables saving the modified keyboard mapping to a new name.";
			tKbCustMapEditor.Nodes.Add(tKbCustMapEditorSaveAs);

			// The Names come from Resources.LDP and Resources.LDPCfg; changing either resource
			// changes which registry subkey holds the policy.
			TreeNode tLPD = new TreeNode("Enable LPD Print Manager");
			tLPD.Name = Resources.LDP;
			tLPD.ToolTipText = "Permits running the LPD Print Manager application.";
			_policyTree.Add(tLPD);

			TreeNode tLPDCfg = new TreeNode("Enable LPD Print Manager Configurator");
			tLPDCfg.Name = Resources.LDPCfg;
			tLPDCfg.ToolTipText = "Permits configuring the LPD Print Manager application.";
			_policyTree.Add(tLPDCfg);

			TreeNode tMDI = new TreeNode("Enable MDI Display Emulation");
			tMDI.Name = Resources.MDI;
			tMDI.ToolTipText = "Permits launching SolriZa Emulation.";
			_policyTree.Add(tMDI);

			// Has no Name, so GetPolicyState and SavePolicyState skip it but still visit its
			// children; the Menus and Properties nodes below work the same way.
			TreeNode tMDIDlg = new TreeNode("Dialogs");
			tMDI.Nodes.Add(tMDIDlg);

			TreeNode tMDIDlgMacro = new TreeNode("Enable Macros");
			tMDIDlgMacro.Name = Resources.MDIDlgMacro;
			tMDIDlgMacro.ToolTipText = "Enables macro usage.";
			tMDIDlg.Nodes.Add(tMDIDlgMacro);

			TreeNode tMDIDlgMacroOK = new TreeNode("Enable OK Button");
			tMDIDlgMacroOK.Name = Resources.MDIDlgMacroOK;
			tMDIDlgMacroOK.ToolTipText = "Enables OK button.";
			tMDIDlgMacro.Nodes.Add(tMDIDlgMacroOK);

			TreeNode tMDIDlgMacroPlay = new TreeNode("Enable Play Button");
			tMDIDlgMacroPlay.Name = Resources.MDIDlgMacroPlay;
			tMDIDlgMacroPlay.ToolTipText = "Enables play button.";
			tMDIDlgMacro.Nodes.Add(tMDIDlgMacroPlay);

			TreeNode tMDIDlgMacroRemove = new TreeNode("Enable Remove Button");
			tMDIDlgMacroRemove.Name = Resources.MDIDlgMacroRemove;
			tMDIDlgMacroRemove.ToolTipText = "Enables remove button.";
			tMDIDlgMacro.Nodes.Add(tMDIDlgMacroRemove);

			TreeNode tMDIDlgToolBars = new TreeNode("Enable Toolbars");
			tMDIDlgToolBars.Name = Resources.MDIDlgToolBars;
			tMDIDlgToolBars.ToolTipText = "Enables launching the toolbars dialog from the menu.";
			tMDIDlg.Nodes.Add(tMDIDlgToolBars);

			TreeNode tMDIDlgToolBarsCustom = new TreeNode("Enable Customize Button");
			tMDIDlgToolBarsCustom.Name = Resources.MDIDlgToolBarsCustom;
			tMDIDlgToolBarsCustom.ToolTipText = "Enables customizing the toolbars.";
			tMDIDlgToolBars.Nodes.Add(tMDIDlgToolBarsCustom);

			TreeNode tMDIDlgToolBarsOK = new TreeNode("Enable OK Button");
			tMDIDlgToolBarsOK.Name = Resources.MDIDlgToolBarsOK;
			tMDIDlgToolBarsOK.ToolTipText = "Enables applying any changes withing the toolbar dialog.";
			tMDIDlgToolBars.Nodes.Add(tMDIDlgToolBarsOK);

			TreeNode tMDIDlgToolBarsReset = new TreeNode("Enable Reset Button");
			tMDIDlgToolBarsReset.Name = Resources.MDIDlgToolBarsReset;
			tMDIDlgToolBarsReset.ToolTipText = "Enables resetting the toolbars to default.";
			tMDIDlgToolBars.Nodes.Add(tMDIDlgToolBarsReset);

			TreeNode tMDIDlgToolBarsMSIEStyle = new TreeNode("Enable Set MSIE style CheckBox");
			tMDIDlgToolBarsMSIEStyle.Name = Resources.MDIDlgToolBarsMSIEStyle;
			tMDIDlgToolBarsMSIEStyle.ToolTipText = "Enables selecting the MSIE styles option.";
			tMDIDlgToolBars.Nodes.Add(tMDIDlgToolBarsMSIEStyle);

			TreeNode tMDIDlgToolBarsShowTips = new TreeNode("Enable Show ToolTips CheckBox");
			tMDIDlgToolBarsShowTips.Name = Resources.MDIDlgToolBarsShowTips;
			tMDIDlgToolBarsShowTips.ToolTipText = "Permits enabling tooltips.";
			tMDIDlgToolBars.Nodes.Add(tMDIDlgToolBarsShowTips);

			TreeNode tMDIMenu = new TreeNode("Menus");
			tMDI.Nodes.Add(tMDIMenu);

			TreeNode tMDIMenuDISPLAY = new TreeNode("Enable Display Session Menus");
			tMDIMenuDISPLAY.Name = Resources.MDIMenuDSP;
			tMDIMenuDISPLAY.ToolTipText = "Enables menus within a display session.";
			tMDIMenu.Nodes.Add(tMDIMenuDISPLAY);

			TreeNode tMDIMenuPRINTER = new TreeNode("Enable Printer Session Menus");
			tMDIMenuPRINTER.Name = Resources.MDIMenuPRT;
			tMDIMenuPRINTER.ToolTipText = "Enables menus within a printer session.";
			tMDIMenu.Nodes.Add(tMDIMenuPRINTER);

			TreeNode tMDIProp = new TreeNode("Properties");
			tMDI.Nodes.Add(tMDIProp);

			TreeNode tMDIPropDSPSession = new TreeNode("Enable Display Session Context Menu");
			tMDIPropDSPSession.Name = Resources.MDIPropDSPSession;
			tMDIPropDSPSession.ToolTipText = "Enables right-click context menu within display sessions.";
			tMDIProp.Nodes.Add(tMDIPropDSPSession);

			TreeNode tMDIPropMacrosHidFields = new TreeNode("Enable Macros with Hidden Fields");
			tMDIPropMacrosHidFields.Name = Resources.MDIPropMacrosHidFields;
			tMDIPropMacrosHidFields.ToolTipText = "Enables macros context menu item on screens with hidden fields.";
			tMDIProp.Nodes.Add(tMDIPropMacrosHidFields);

			TreeNode tMDIPropMorphExpress = new TreeNode("Enable MorphExpress");
			tMDIPropMorphExpress.Name = Resources.MDIPropMorphExpress;
			tMDIPropMorphExpress.ToolTipText = "Enables the MorphExpress context menu item.";
			tMDIProp.Nodes.Add(tMDIPropMorphExpress);

			TreeNode tMDIPropPRTSession = new TreeNode("Enable Printer Session Context Menu");
			tMDIPropPRTSession.Name = Resources.MDIPropPRTSession;
			tMDIPropPRTSession.ToolTipText = "Enables right-click context menu with printer sessions.";
			tMDIProp.Nodes.Add(tMDIPropPRTSession);

			TreeNode tMDIPropRecordMacro = new TreeNode("Enable Record Macro");
			tMDIPropRecordMacro.Name = Resources.MDIPropRecordMacro;
			tMDIPropRecordMacro.ToolTipText = "Enables Record Macro context menu item.";
			tMDIProp.Nodes.Add(tMDIPropRecordMacro);

			TreeNode tMDIPropRunAdmin = new TreeNode("Enable Run Administrator");
			tMDIPropRunAdmin.Name = Resources.MDIPropRunAdmin;
			tMDIPropRunAdmin.ToolTipText = "Enables Run Administrator context menu item.";
			tMDIProp.Nodes.Add(tMDIPropRunAdmin);

			TreeNode tMDIPropRunCfg = new TreeNode("Enable Run Configurator");
			tMDIPropRunCfg.Name = Resources.MDIPropRunCfg;
			tMDIPropRunCfg.ToolTipText = "Enables Run Configurator context menu item.";
			tMDIProp.Nodes.Add(tMDIPropRunCfg);

			TreeNode tMDIPropRunFileTrans = new TreeNode("Enable Run File Transfer");
			tMDIPropRunFileTrans.Name = Resources.MDIPropRunFileTrans;
			tMDIPropRunFileTrans.ToolTipText = "Enables Run File Transfer context menu item.";
			tMDIProp.Nodes.Add(tMDIPropRunFileTrans);

			TreeNode tMDIPropShowToolbars = new TreeNode("Enable Show Toolbars");
			tMDIPropShowToolbars.Name = Resources.MDIPropShowToolbars;
			tMDIPropShowToolbars.ToolTipText = "Enables show toolbars context menu item.";
			tMDIProp.Nodes.Add(tMDIPropShowToolbars);

			TreeNode tMDIPropToolbarRClick = new TreeNode("Enable Toolbars Context Menu");
			tMDIPropToolbarRClick.Name = Resources.MDIPropToolbarRClick;
			tMDIPropToolbarRClick.ToolTipText = "Enables rigt-click context menu for toolbars.";
			tMDIProp.Nodes.Add(tMDIPropToolbarRClick);

			TreeNode tPrintingCfgAdvisor = new TreeNode("Enable Printing Configuration Advisor");
			tPrintingCfgAdvisor.Name = Resources.PrintingCfgAdv;
			tPrintingCfgAdvisor.ToolTipText = "Permits using the Printing Configuration Advisor application.";
			_policyTree.Add(tPrintingCfgAdvisor);

			TreeNode tTCPIPCfg = new TreeNode("Enable TCP/IP Configurator");
			tTCPIPCfg.Name = Resources.TCPIPCfg;
			tTCPIPCfg.ToolTipText = "Permits launching the TCP/IP Configurator application.";
			_policyTree.Add(tTCPIPCfg);
		}

		/// <summary>
		/// Gets the SolriZa policy's current state into the <see cref="TreeNode.Checked"/> property (on each node)
		/// from the registry.
		/// </summary>
		/// <param name="keyId">The Policies key id.</param>
		/// <param name="node">The <see cref="TreeNode"/>.</param>
		private void GetPolicyState(int keyId, TreeNode node)
		{
			RegistryValue regValue;
			int childKeyId;

			// Visits children before the node itself. Every node, whatever its depth, is looked up
			// directly under the one Policies key, so the registry layout is flat even though the
			// tree is nested.
			foreach (TreeNode childNode in node.Nodes)
			{
				GetPolicyState(keyId, childNode);
			}

			// parent or invalid, skip value retrieval
			if (string.IsNullOrEmpty(node.Name) || 0 > (childKeyId = _remoting.Reg_OpenKey(keyId, node.Name, false)))
			{
				// Any negative id counts as failure; a node without a Name or without a subkey
				// keeps its current Checked state.
				return;
			}
			regValue = _remoting.Reg_GetValue(childKeyId, "Enabled");
			// Any Enabled value of 1 or more checks the node: 0 unchecks, while 1 or 5 checks.
			node.Checked = (regValue.DWord < 1) ? false : true;
		}

		/// <summary>
		/// Gets the default SolriZa policies from the registry, which is located
		/// in the registry template.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if succeeded; otherwise, <c>false</c>.
		/// </returns>
		public bool GetDefaultPolicies()
		{
			int templateKeyId, policiesKeyId;

			// rebuild policy tree
			_policyTree.Clear();
			// Always rebuilds the tree first, discarding any checked states and any nodes set
			// through PolicyTree, then reads the template's Solriza\Policies key.
			BuildPolicyTree();

			if (-1 == (templateKeyId = _remoting.Reg_OpenRoot(Resources.SolrizaTemplate))
				|| -1 == (policiesKeyId = _remoting.Reg_OpenKey(templateKeyId, Resources.SolrizaKey + "\\" + Resources.PoliciesKey, false)))
			{
				// On failure the freshly built tree is left with every node unchecked.
				return false;
			}
			foreach (TreeNode node in _policyTree)
			{
				GetPolicyState(policiesKeyId, node);
			}
			return true;
		}

		/// <summary>
		/// Gets the SolriZa policies.
		/// </summary>
		/// <param name="pid">The pid.</param>
		/// <returns></returns>
		private bool GetPolicies(int pid)
		{
			int policiesKeyId;

			// Builds the tree only when it is empty, so nodes set through PolicyTree or loaded
			// earlier are kept and updated only where a matching subkey exists.
			if (_policyTree.Count == 0)
			{
				BuildPolicyTree();
			}
			if (-1 == (policiesKeyId = _remoting.Reg_OpenKey(pid, Resources.PoliciesKey, false)))
			{
				return false;
			}
			foreach (TreeNode node in _policyTree)
			{
				GetPolicyState(policiesKeyId, node);
			}
			return true;
		}

		/// <summary>
		/// Saves the SolriZa policy's current state from the <see cref="TreeNode.Checked"/> property (on each node)
		/// to the registry.
		/// </summary>
		/// <param name="keyId">The Policies key id.</param>
		/// <param name="node">The <see cref="TreeNode"/>.</param>
		private void SavePolicyState(int keyId, TreeNode node)
		{
			int childKeyId;

			// Same child-first, flat walk as GetPolicyState, but each named subkey is opened with
			// true so absent ones are created.
			foreach (TreeNode childNode in node.Nodes)
			{
				SavePolicyState(keyId, childNode);
			}

			// parent or invalid, skip value save
			if (string.IsNullOrEmpty(node.Name) || 0 > (childKeyId = _remoting.Reg_OpenKey(keyId, node.Name, true)))
			{
				return;
			}
			// Enabled is passed as eight-hex-digit text, 00000001 or 00000000, the same form
			// SaveAdvancedSettings builds with the x8 format.
			_remoting.Reg_SetValue(childKeyId, (int)RegType.REG_DWORD, "Enabled", node.Checked ? "00000001" : "00000000");
		}

		/// <summary>
		/// Saves the SolriZa policies in the <see cref="TreeNode.Checked"/> property (on each node)
		/// to the registry.
		/// </summary>
		/// <param name="pid">The pid.</param>
		/// <returns></returns>
		private bool SavePolicies(int pid)
		{
			int rootKeyId, templateKeyId, policiesKeyId;

			// Fails while the tree is empty, which holds until GetPolicies, GetDefaultPolicies or
			// the PolicyTree setter has filled it.
			if (_policyTree == null || _policyTree.Count == 0)
			{
				return false;
			}
			// if SolriZa's Policies key doesn't exist in the remote registry Settings key, we should create it
			if (-1 == (policiesKeyId = _remoting.Reg_OpenKey(pid, Resources.PoliciesKey, false)))
			{
				// A client without a Policies key first gets a copy of the template's Policies
				// subtree, so subkeys that no tree node names still receive the template's values
				// before the tree's states are written over the named ones.
				if (-1 == (rootKeyId = _remoting.Reg_OpenRoot(Resources.SolrizaTemplate))
					|| -1 == (templateKeyId = _remoting.Reg_OpenKey(rootKeyId, Resources.SolrizaKey + "\\" + Resources.PoliciesKey, false))
					|| -1 == (policiesKeyId = _remoting.Reg_OpenKey(pid, Resources.PoliciesKey, true)))
				{
					return false;
				}
				_remoting.Reg_DuplicateSubKeys(templateKeyId, policiesKeyId, true);
			}
			foreach (TreeNode node in _policyTree)
			{
				SavePolicyState(policiesKeyId, node);
			}
			return true;
		}
    }
}
