/*
 * Holds one client's SolriZa plugin settings in memory and moves them between two places: a remote
 * registry-style store, reached through the RemotingClient in rem by integer key IDs, and the
 * local machine's 32-bit HKLM view. GetSettings and SaveSettings pick the client's SolriZa key and
 * hand it to per-area readers and writers for hosts, advanced proxy options, emulation data,
 * session naming and the policy tree. On load, a client with no key of its own falls back to the
 * shared template, which VerifyTemplateInstallation re-imports when it is missing. Emulation data
 * is copied into the local registry on a background thread that sets EmulSettingsLoaded when it
 * finishes, so the local copy may not be filled yet when GetSettings returns. Passwords pass
 * through EncodeString on every write and DecodeString on every read, and the Update*Registry
 * methods push in-memory host and session values straight into the local registry.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Common = Brimelio.Manager.Common;
using Client = Brimelio.Manager.Client;
using ToolkitCustomAttributes = Brimelio.Manager.Toolkit.CustomAttributes;
using Resources = Brimelio.Manager.Plugins.SolrizaPlugin.Properties.Resources;

namespace Brimelio.Manager.Plugins.SolrizaPlugin
{
	/// <summary>
	/// Class containing all the SolriZa settings to configure, serialize, or release
	/// </summary>
	[Serializable()]
	public class SolrizaSettings
	{
		#region Constructors

		/// <summary>
		/// Leaves rem unset and clientKeyId at -1, so GetSettings and SaveSettings return false
		/// without touching rem until a positive key ID and a remoting client are supplied.
		/// </summary>
		public SolrizaSettings()
		{
		}

		/// <summary>
		/// Binds the instance to one client: remoting is the channel that every member read and
		/// write goes through, and clientKeyId must be a positive remote key ID for GetSettings and
		/// SaveSettings to do anything.
		/// </summary>
		public SolrizaSettings(Client.RemotingClient remoting, int clientKeyId) : this()
		{
			rem = remoting;
			this.clientKeyId = clientKeyId;
		}

		#endregion Constructors

		#region Variables

		/// <summary>
		/// EncodeString and DecodeString both cut their input to this many characters, so a longer
		/// password is stored and recovered only as its first 10 characters.
		/// </summary>
		public const int MAX_PASSWORD_LENGTH = 10;

		/// <summary>
		/// These defaults seed the matching port and interval fields below, and the readers keep
		/// them whenever the stored DWord reads as zero or less.
		/// </summary>
		public const int DEFAULT_KEEPALIVE_INTERVAL = 90;

		public const int DEFAULT_TELNET_PROXY_PORT = 23;

		public const int DEFAULT_SOCKS_PROXY_PORT = 1080;

		public const int DEFAULT_FTP_PROXY_PORT = 21;

		public const int DEFAULT_LPD_PORT = 515;

		/// <summary>
		/// Remote registry channel used by every member method that reads or writes the database,
		/// so it must be set through the two-argument constructor before those methods are called.
		/// </summary>
		private Client.RemotingClient rem;

		/// <summary>
		/// GetEmulationSettings sets this to the background thread that copies emulation data into
		/// the local registry; callers that need that data can Join it or check EmulSettingsLoaded.
		/// </summary>
		public Thread getEmulSettingsThread;

		public Thread saveEmulSettingsThread;

		/// <summary>
		/// Changing this redirects later GetSettings and SaveSettings calls to another client's
		/// key; a value of zero or less makes both return false.
		/// </summary>
		public int ClientKeyId { get => clientKeyId; set => clientKeyId = value; }
		[ToolkitCustomAttributes.RegistryValueInfo("DefaultHostName", ValueKind = RegistryValueKind.String)]
		public string DefaultHostName { get => defaultHostName; set => defaultHostName = value; }

		[ToolkitCustomAttributes.RegistryValueInfo("DefaultUserID", ValueKind = RegistryValueKind.String)]
		public string DefaultUserId { get => defaultUserId; set => defaultUserId = value; }

		[ToolkitCustomAttributes.RegistryValueInfo("DefaultPassword", ValueKind = RegistryValueKind.String)]
		public string DefaultPassword { get => defaultPassword; set => defaultPassword = value; }

		[ToolkitCustomAttributes.RegistryValueInfo("EnableCaseSensitivity", ValueKind = RegistryValueKind.String)]
		public bool EnableCaseSensitivity { get; set; }

		[ToolkitCustomAttributes.RegistryValueInfo("DoSSO", ValueKind = RegistryValueKind.String)]
		public bool DefaultDoSSO { get; set; }

		[ToolkitCustomAttributes.RegistryValueInfo("UseWindCred", ValueKind = RegistryValueKind.String)]
		public bool DefaultUseWinCred { get; set; }

		/// <summary>
		/// GetHostsSettings replaces this list wholesale only when the stored Hosts key has
		/// subkeys. SaveHostsSettings keys each entry by its ID, while UpdateHostsRegistry keys
		/// entries by list position starting at 1.
		/// </summary>
		public List<HostConfig> HostConfigList { get => hostConfigList; set => hostConfigList = value; }

		public int KeepAliveMode { get; set; }

		public int KeepAlivePeriod { get => keepAlivePeriod; set => keepAlivePeriod = value; }

		public bool FTPProxyEnabled { get; set; }

		public string FTPProxyAddress { get => ftpProxyAddress; set => ftpProxyAddress = value; }

		public int FTPProxyPort { get => ftpProxyPort; set => ftpProxyPort = value; }

		public int LPDPort { get => lpdPort; set => lpdPort = value; }

		public int SOCKSType { get; set; }

		public string SOCKS4Address { get => socks4Address; set => socks4Address = value; }

		public int SOCKS4Port { get => socks4Port; set => socks4Port = value; }

		public string SOCKS4UserName { get => socks4Username; set => socks4Username = value; }

		public string SOCKS5Address { get => socks5Address; set => socks5Address = value; }

		public int SOCKS5Port { get => socks5Port; set => socks5Port = value; }

		public bool SOCKS5AuthEnabled { get; set; }

		public string SOCKS5UserName { get => socks5Username; set => socks5Username = value; }

		public string SOCKS5Password { get => socks5Password; set => socks5Password = value; }

		public bool TelnetProxyEnabled { get; set; }

		public string TelnetProxyAddress { get => telnetProxyAddress; set => telnetProxyAddress = value; }

		public int TelnetProxyPort { get => telnetProxyPort; set => telnetProxyPort = value; }

		/// <summary>
		/// Only SyncFromDBProc sets this to true, and only after both local subtrees are copied;
		/// while it is true, GetEmulationSettings skips the download, so it must be reset to force
		/// a refresh.
		/// </summary>
		public bool EmulSettingsLoaded { get; set; }

		/// <summary>
		/// Read from a DWord by a direct cast, so any stored number becomes an enum value;
		/// SessionNaming.Fixed makes SaveSessionNamingSettings copy each session's permanent name.
		/// </summary>
		public SessionNaming SessionNameFactory { get; set; }

		/// <summary>
		/// GetSessionNamingSettings and SaveSessionNamingSettings both lowercase this value, so
		/// mixed-case text does not survive a round trip through the remote store.
		/// </summary>
		public string SessionNameFormat { get => sessNameFormat; set => sessNameFormat = value; }

		public int SessionNameIndexType { get; set; }

		public bool SessionDynamicIndex { get; set; }

		/// <summary>
		/// The getter returns a new array on each call, but it holds the same TreeNode objects as
		/// policyTree, so changing Checked on them changes what SavePolicies writes. The setter
		/// clears the list and refills it, and AddRange throws ArgumentNullException on a null
		/// array.
		/// </summary>
		public TreeNode[] PolicyTree { get => policyTree.ToArray(); set
			{
				policyTree.Clear();
				policyTree.AddRange(value);
			}
		}

		#region Connection Settings

		/// <summary>
		/// -1 means no client is set; throughout this class a remote key ID counts as valid only
		/// when it is greater than zero.
		/// </summary>
		private int clientKeyId = -1;

		private string defaultHostName = string.Empty;

		private string defaultUserId = string.Empty;

		private string defaultPassword = string.Empty;

		private List<HostConfig> hostConfigList = new List<HostConfig>();

		#endregion Connection Settings

		#region Advanced Settings

		private int keepAlivePeriod = DEFAULT_KEEPALIVE_INTERVAL;

		private string ftpProxyAddress = string.Empty;

		private int ftpProxyPort = DEFAULT_FTP_PROXY_PORT;

		private int lpdPort = DEFAULT_LPD_PORT;

		private string socks4Address = string.Empty;

		private int socks4Port = DEFAULT_SOCKS_PROXY_PORT;

		private string socks4Username = string.Empty;

		private string socks5Address = string.Empty;

		private int socks5Port = DEFAULT_SOCKS_PROXY_PORT;

		private string socks5Username = string.Empty;

		private string socks5Password = string.Empty;

		private string telnetProxyAddress = string.Empty;

		private int telnetProxyPort = DEFAULT_TELNET_PROXY_PORT;

		#endregion Advanced Settings

		#region Session Settings

		private string sessNameFormat = string.Empty;

		#endregion Session Settings

		#region Policy Settings

		/// <summary>
		/// Stays empty until BuildPolicyTree runs from GetPolicies or GetDefaultPolicies, and
		/// SavePolicies writes nothing while it is empty.
		/// </summary>
		private List<TreeNode> policyTree = new List<TreeNode>();

		#endregion Policy Settings

		#region Encoding

		/// <summary>
		/// Substitution table indexed by a lowercase letter's offset from 'a', so it must hold
		/// exactly 26 distinct entries in alphabet order; DecodeString finds the letter again with
		/// IndexOf, so a duplicate entry would decode to the earlier letter.
		/// </summary>
		private static List<char> g_encMap = new List<char>()
		{
			'ž', '\u009D', 'œ', '›', 'š', '™', '˜', '—', '–', '•', '”', '“', '’',
			'‘', '\u0090', '\u008F', 'Ž', '\u008D', 'Œ', '‹', 'Š', '‰', 'ˆ', '‡', '†', '…'
		};

		#endregion Encoding
		#endregion Variables

		#region Static Methods

		/// <summary>
		/// Encrypts a plain text string into an encrypted string
		/// </summary>
		/// <param name="plainText"></param>
		/// <returns></returns>
		public static string EncodeString(string plainText)
		{
			// Null, empty or whitespace-only input gives an empty string, so a password made only
			// of spaces is stored as empty.
			if (!string.IsNullOrWhiteSpace(plainText))
			{
				if (plainText.Length > MAX_PASSWORD_LENGTH)
				{
					plainText = plainText.Substring(0, MAX_PASSWORD_LENGTH);
				}
				StringBuilder sb = new StringBuilder();
				foreach (char c in plainText)
				{
					// Lowercase ASCII letters are swapped through the table by offset: 'c' has
					// offset 2 and becomes g_encMap[2].
					if (c >= 'a' && c <= 'z')
					{
						sb.Append(g_encMap[c - 'a']);
					}
					else
					{
						// Every other character is replaced by 255 minus its code, and the byte
						// cast keeps only the low 8 bits: 'A' (65) becomes char 190 and '7' (55)
						// becomes char 200.
						sb.Append((char)((byte)(255 - c) & 0xff));
					}
				}
				return sb.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Decrypts an encrypted string into plain text
		/// </summary>
		/// <param name="encoded"></param>
		/// <returns></returns>
		public static string DecodeString(string encoded)
		{
			// Uses the same empty-input and length rules as EncodeString, so a stored value is
			// read back only up to 10 characters.
			if (!string.IsNullOrWhiteSpace(encoded))
			{
				if (encoded.Length > MAX_PASSWORD_LENGTH)
				{
					encoded = encoded.Substring(0, MAX_PASSWORD_LENGTH);
				}
				StringBuilder sb = new StringBuilder();
				foreach (char c in encoded)
				{
					// A character found in the table maps back to 'a' plus its index, so
					// g_encMap[2] gives 'c' again.
					int i = g_encMap.IndexOf(c);
					if (i >= 0)
					{
						sb.Append((char)('a' + i));
					}
					else
					{
						// Any other character is inverted exactly as it was encoded, because 255
						// minus (255 minus c) is c: char 190 gives back 'A'.
						sb.Append((char)((byte)(255 - c) & 0xff));
					}
				}
				return sb.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Opens a registry node path using the short or long form of the root hive
		/// (ex., HKCR or HKEY_CLASSES_ROOT)
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static RegistryKey OpenRegSubKey(string path)
		{
			// An empty or whitespace-only path gives null instead of a key.
			if(string.IsNullOrWhiteSpace(path))
			{
				return null;
			}
			string[] split;
			try
			{
				split = path.Split('\\');
			}
			catch
			{
				return null;
			}
			string root = string.Empty;
			string connStr = string.Empty;
			// The first backslash-separated part is the hive name and the rest are joined back
			// with backslashes, so @"HKCU\Software\Tool" gives root "HKCU" and subkey
			// "Software\Tool"; empty parts directly after the hive name are dropped.
			for (int i = 0; i < split.Length; ++i)
			{
				if (i == 0)
				{
					root = split[i];
				}
				else if(i > 0 && i < split.Length)
				{
					connStr += (string.IsNullOrWhiteSpace(connStr) ? "" : "\\") + split[i];
				}
			}
			// A path that starts with a backslash leaves the hive name empty and returns null.
			if (string.IsNullOrWhiteSpace(root))
			{
				return null;
			}
			// Each branch calls CreateSubKey on the 32-bit registry view, so a missing subkey is
			// created and the returned key is writable; the caller owns the returned key and
			// should dispose it.
			if(root == "HKCR" || root == "HKEY_CLASSES_ROOT")
			{
				return RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry32).CreateSubKey(connStr)
					as RegistryKey;
			}
			else if(root == "HKCC" || root == "HKEY_CURRENT_CONFIG")
			{
				return RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, RegistryView.Registry32).CreateSubKey(connStr)
					as RegistryKey;
			}
			else if(root == "HKCU" || root == "HKEY_CURRENT_USER")
			{
				return RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32).CreateSubKey(connStr)
					as RegistryKey;
			}
			else if(root == "HKDD" || root == "HKEY_DYN_DATA")
			{
				return RegistryKey.OpenBaseKey(RegistryHive.DynData, RegistryView.Registry32).CreateSubKey(connStr)
					as RegistryKey;
			}
			else if(root == "HKLM" || root == "HKEY_LOCAL_MACHINE")
			{
				return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(connStr)
					as RegistryKey;
			}
			else if(root == "HKPD" || root == "HKEY_PERFORMANCE_DATA")
			{
				return RegistryKey.OpenBaseKey(RegistryHive.PerformanceData, RegistryView.Registry32).CreateSubKey(connStr)
					as RegistryKey;
			}
			else if(root == "HKU" || root == "HKEY_USERS")
			{
				return RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry32).CreateSubKey(connStr)
					as RegistryKey;
			}
			else
			{
				// We'll default to HKLM if we don't recognize the root hive
				connStr = connStr.Insert(0, $@"{root}\");
				// The unrecognised first part is put back in front of the subkey, so
				// "Software\Tool" opens HKLM\Software\Tool instead of losing "Software".
				return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(connStr) 
					as RegistryKey;
			}
		}

		#region SolriZa Template Loading & Checking

		/// <summary>
		/// Perform a check to make sure the SolriZa template has been imported correctly into the database,
		/// and attempt re-importing if it is missing
		/// </summary>
		/// <param name="remoting"></param>
		/// <returns></returns>
		public static bool VerifyTemplateInstallation(Client.RemotingClient remoting)
		{
			// The template counts as installed only when its named root and the SolriZa key under
			// it both open with a positive ID.
			int rootKeyShell = -1;
			int tmpKeyId = 0;
			tmpKeyId = rootKeyShell = remoting.Reg_OpenRootWithName(Resources.SolrizaTemplate, false);
			if (tmpKeyId > 0 && 
				remoting.Reg_OpenKey(rootKeyShell, Resources.SolrizaKey, false) > 0)
			{
				return true;
			}
			else
			{
				// Otherwise the template is imported again from the file named by
				// Resources.TemplateName in this assembly's directory, and both opens are tried
				// once more; the result of that second check is what the method returns.
				Client.XmlRegistry.ImportFile(
					Resources.SolrizaTemplate,
					Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), 
						Resources.TemplateName));
				if ((rootKeyShell = remoting.Reg_OpenRootWithName(Resources.SolrizaTemplate, false)) > 0)
				{
					return remoting.Reg_OpenKey(rootKeyShell, Resources.SolrizaKey, false) > 0;
				}
			}
			return false;
		}
		#endregion SolriZa Template Loading & Checking

		#endregion Static Methods

		#region Member Methods

		#region Load Settings

		/// <summary>
		/// Gets plugin settings from an already validated template key
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		private bool GetSettings(int pid)
		{
			// Uses non-short-circuit & so that every section loads even when an earlier one fails.
			// The result is true only when all five succeed, and a false result can leave some
			// fields updated and others not.
			return GetHostsSettings(pid)
				& GetAdvancedSettings(pid)
				& GetEmulationSettings(pid)
				& GetSessionNamingSettings(pid)
				& GetPolicies(pid);
		}

		/// <summary>
		/// Loads plugin settings from the remote database
		/// </summary>
		/// <returns></returns>
		public bool GetSettings()
		{
			// The client's own SolriZa key is tried first, and loading falls back to the shared
			// template only when that key is missing and the template installs. For example, a new
			// client with no saved key loads the template's values, and a later SaveSettings
			// writes those values under the client's key.
			int kid = -1;
			if (clientKeyId > 0)
			{
				if (0 >= (kid = rem.Reg_OpenKey(clientKeyId, Resources.SolrizaKey, false)) &&
					(!VerifyTemplateInstallation(rem) ||
					0 >= (kid = rem.Reg_OpenKey(rem.Reg_OpenRootWithName(Resources.SolrizaTemplate, false), Resources.SolrizaKey, false))))
				{
					return false;
				}
				return GetSettings(kid);
			}
			return false;
		}
		#endregion Load Settings

		#region Save Settings

		/// <summary>
		/// Saves settings to the provided key ID
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		private bool SaveSettings(int pid)
		{
			// Uses the same all-sections & as the loader: emulation data is saved first, and the
			// host, advanced, session and policy data are saved after it whatever the earlier
			// results.
			return SaveEmulationSettings(pid)
				& SaveHostsSettings(pid)
				& SaveAdvancedSettings(pid)
				& SaveSessionNamingSettings(pid)
				& SavePolicies(pid);
		}

		/// <summary>
		/// Saves settings to the remote storage location
		/// </summary>
		/// <returns></returns>
		public bool SaveSettings()
		{
			int kid = -1;
			if (0 < clientKeyId)
			{
				// Reg_CreateKey is used instead of Reg_OpenKey so that the first save for a client
				// creates its SolriZa key; saving never writes to the template.
				if (0 < (kid = rem.Reg_CreateKey(clientKeyId, Resources.SolrizaKey)))
				{
					return SaveSettings(kid);
				}
			}
			return false;
		}
		#endregion Save Settings

		#region Host Connection Config

		/// <summary>
		/// Retrieves a host config instance from a host key ID
		/// </summary>
		/// <param name="hostsKeyId"></param>
		/// <param name="hostId"></param>
		/// <returns></returns>
		private HostConfig RetrieveHostConfig(int hostsKeyId, string hostId)
		{
			int hKeyId = -1;
			Common.RegistryValue tmp = null;
			if(hostsKeyId > 0)
			{
				// The host's subkey name must be a decimal integer because it becomes the
				// HostConfig ID; int.Parse throws on anything else, such as a subkey named "abc".
				if (0 < (hKeyId = rem.Reg_OpenKey(hostsKeyId, hostId, false)))
				{
					HostConfig config = new HostConfig(int.Parse(hostId));
					config.DoSSO = rem.Reg_GetValue(hKeyId, Resources.DoSSO).Boolean;
					config.EnableCaseSensitivity = rem.Reg_GetValue(hKeyId, Resources.EnableCaseSensitivity).Boolean;
					// A port replaces the HostConfig default only when its stored DWord is above
					// zero, so a zero port in the store keeps the default.
					if ((tmp = rem.Reg_GetValue(hKeyId, Resources.FTPPort)).DWord > 0)
					{
						config.FTPPort = tmp.DWord;
					}
					config.HostDNSName = rem.Reg_GetValue(hKeyId, Resources.HostDNSName).String;
					config.HostIPAddress = rem.Reg_GetValue(hKeyId, Resources.HostIPAddress).String;
					// Passwords are stored encoded, so they come back through DecodeString limited
					// to MAX_PASSWORD_LENGTH characters.
					config.Password = DecodeString(rem.Reg_GetValue(hKeyId, Resources.Password).String);
					if ((tmp = rem.Reg_GetValue(hKeyId, Resources.SvrMapPort)).DWord > 0)
					{
						config.SvrMapPort = tmp.DWord;
					}
					config.SystemName = rem.Reg_GetValue(hKeyId, Resources.SystemName).String;
					if ((tmp = rem.Reg_GetValue(hKeyId, Resources.TelnetPort)).DWord > 0)
					{
						config.TelnetPort = tmp.DWord;
					}
					if ((tmp = rem.Reg_GetValue(hKeyId, Resources.TelnetSslPort)).DWord > 0)
					{
						config.TelnetSslPort = tmp.DWord;
					}
					config.UseIPAddress = rem.Reg_GetValue(hKeyId, Resources.UseIPAddress).Boolean;
					config.UserID = rem.Reg_GetValue(hKeyId, Resources.UserID).String;
					config.UseSSL = rem.Reg_GetValue(hKeyId, Resources.UseSSL).Boolean;
					config.UseWindCred = rem.Reg_GetValue(hKeyId, Resources.UseWindCred).Boolean;
					return config;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets default & list of host settings
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		private bool GetHostsSettings(int pid)
		{
			int hostsKeyId = -1;
			int hKeyId = -1;
			// The default host values live on the Hosts key itself, and each configured host is a
			// numbered subkey under it.
			if (0 < (hostsKeyId = rem.Reg_OpenKey(pid, Resources.TCPIPKey, false)))
			{
				if (0 < (hKeyId = rem.Reg_OpenKey(hostsKeyId, Resources.Hosts, false)))
				{
					defaultHostName = rem.Reg_GetValue(hKeyId, Resources.DefaultHostName).String;
					defaultUserId = rem.Reg_GetValue(hKeyId, Resources.DefaultUserID).String;
					defaultPassword = DecodeString(rem.Reg_GetValue(hKeyId, Resources.DefaultPassword).String);
					EnableCaseSensitivity = rem.Reg_GetValue(hKeyId, Resources.EnableCaseSensitivity).Boolean;
					DefaultDoSSO = rem.Reg_GetValue(hKeyId, Resources.DoSSO).Boolean;
					DefaultUseWinCred = rem.Reg_GetValue(hKeyId, Resources.UseWindCred).Boolean;
					List<string> subKeys = rem.Reg_EnumerateSubKeys(hKeyId);
					// When there are no subkeys, hostConfigList is left as it was, so hosts
					// already in memory survive a load from a store that has none.
					if (subKeys.Count > 0)
					{
						hostConfigList = new List<HostConfig>();
						foreach (string id in subKeys)
						{
							HostConfig tmp = RetrieveHostConfig(hKeyId, id);
							// Subkeys that fail to open are skipped without failing the whole
							// load.
							if (tmp != null)
							{
								// A host is flagged as the default when its SystemName equals the
								// stored default host name, compared exactly and case-sensitively;
								// several hosts can be flagged if they share that name.
								if (defaultHostName == tmp.SystemName)
								{
									tmp.IsDefaultHost = true;
								}
								hostConfigList.Add(tmp);
							}
						}
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Saves a provided host config to the provided host config key
		/// </summary>
		/// <param name="hostsKeyId"></param>
		/// <param name="config"></param>
		/// <returns></returns>
		private bool SaveHostConfig(int hostsKeyId, HostConfig config)
		{
			int kid = -1;
			if (hostsKeyId > 0)
			{
				// The subkey is named after config.ID, the same name RetrieveHostConfig parses
				// back, and is created if it does not exist.
				if (0 < (kid = rem.Reg_CreateKey(hostsKeyId, config.ID.ToString())))
				{
					rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.DoSSO,
						Common.ConfigBool.ToIntString(config.DoSSO));
					rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.EnableCaseSensitivity,
						Common.ConfigBool.ToIntString(config.EnableCaseSensitivity));
					// DWord values are sent as eight-digit hexadecimal text, so an FTP port of 21
					// is sent as "00000015".
					rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.FTPPort,
						config.FTPPort.ToString("x8"));
					rem.Reg_SetValue(kid, RegistryValueKind.String, Resources.HostDNSName,
						config.HostDNSName);
					rem.Reg_SetValue(kid, RegistryValueKind.String, Resources.HostIPAddress,
						config.HostIPAddress);
					rem.Reg_SetValue(kid, RegistryValueKind.String, Resources.Password,
						EncodeString(config.Password));
					rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.SvrMapPort,
						config.SvrMapPort.ToString("x8"));
					rem.Reg_SetValue(kid, RegistryValueKind.String, Resources.SystemName,
						config.SystemName);
					rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.TelnetPort,
						config.TelnetPort.ToString("x8"));
					rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.TelnetSslPort,
						config.TelnetSslPort.ToString("x8"));
					rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.UseIPAddress,
						Common.ConfigBool.ToIntString(config.UseIPAddress));
					rem.Reg_SetValue(kid, RegistryValueKind.String, Resources.UserID, 
						config.UserID);
					rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.UseSSL,
						Common.ConfigBool.ToIntString(config.UseSSL));
					rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.UseWindCred,
						Common.ConfigBool.ToIntString(config.UseWindCred));
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Saves the hosts settings to the database
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		private bool SaveHostsSettings(int pid)
		{
			int hostsKeyId = -1;
			int hKeyId = -1;
			// Creates the TCP/IP and Hosts keys if needed, then writes the default values before
			// the per-host subkeys.
			if (0 < (hostsKeyId = rem.Reg_CreateKey(pid, Resources.TCPIPKey)))
			{
				if (0 < (hKeyId = rem.Reg_CreateKey(hostsKeyId, Resources.Hosts)))
				{
					rem.Reg_SetValue(hKeyId, RegistryValueKind.String, Resources.DefaultHostName, defaultHostName);
					rem.Reg_SetValue(hKeyId, RegistryValueKind.String, Resources.DefaultUserID, defaultUserId);
					rem.Reg_SetValue(hKeyId, RegistryValueKind.String, Resources.DefaultPassword, EncodeString(defaultPassword));
					rem.Reg_SetValue(hKeyId, RegistryValueKind.DWord, Resources.EnableCaseSensitivity, Common.ConfigBool.ToIntString(EnableCaseSensitivity));
					rem.Reg_SetValue(hKeyId, RegistryValueKind.DWord, Resources.DoSSO, Common.ConfigBool.ToIntString(DefaultDoSSO));
					rem.Reg_SetValue(hKeyId, RegistryValueKind.DWord, Resources.UseWindCred, Common.ConfigBool.ToIntString(DefaultUseWinCred));
					// Hosts removed from the list (their IDs are renumbered 1..Count) lose their keys.
					foreach (string id in rem.Reg_EnumerateSubKeys(hKeyId))
					{
						// Matching uses the ID's decimal text, so a stored subkey named "01" is
						// deleted even when a host has ID 1.
						if (!hostConfigList.Exists(h => h.ID.ToString() == id))
						{
							rem.Reg_DeleteKey(rem.Reg_OpenKey(hKeyId, id, false));
						}
					}
					// Stops at the first host whose key cannot be created and returns false; hosts
					// later in the list are not written, and stale keys have already been removed
					// by then.
					for (int i = 0; i < hostConfigList.Count; ++i)
					{
						if (!SaveHostConfig(hKeyId, hostConfigList[i]))
						{
							return false;
						}
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Updates the registry hosts settings manually
		/// </summary>
		/// <returns></returns>
		public bool UpdateHostsRegistry()
		{
			try
			{
				// Writes the same host values straight to the local 32-bit HKLM view under the
				// AdmSet1SubKey path, without going through rem; Path.Combine joins the three
				// parts with backslashes.
				using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(
					Path.Combine(Resources.AdmSet1SubKey, Resources.TCPIP, Resources.Hosts)))
				{
					if (key == null)
					{
						return false;
					}
					key.SetValue(Resources.DefaultHostName, defaultHostName, RegistryValueKind.String);
					key.SetValue(Resources.DefaultUserID, defaultUserId, RegistryValueKind.String);
					key.SetValue(Resources.DefaultPassword, EncodeString(defaultPassword), RegistryValueKind.String);
					// Unlike the remote writers, these DWords are passed as ints, so true becomes
					// 1 and false becomes 0.
					key.SetValue(Resources.EnableCaseSensitivity, EnableCaseSensitivity ? 1 : 0, RegistryValueKind.DWord);
					key.SetValue(Resources.DoSSO, DefaultDoSSO ? 1 : 0, RegistryValueKind.DWord);
					key.SetValue(Resources.UseWindCred, DefaultUseWinCred ? 1 : 0, RegistryValueKind.DWord);
					// Every existing host subkey is deleted first, so afterwards the local hosts
					// match hostConfigList exactly.
					string[] subKeyNames = key.GetSubKeyNames();
					foreach(string name in subKeyNames)
					{
						key.DeleteSubKeyTree(name);
					}
					for (int i = 0; i < hostConfigList.Count; ++i)
					{
						// Local host keys are numbered by list position from 1, not by
						// HostConfig.ID, so the third host goes to subkey "3" whatever its ID.
						using (RegistryKey hostKey = key.CreateSubKey((i + 1).ToString()))
						{
							hostKey.SetValue(Resources.DoSSO, this.HostConfigList[i].DoSSO ? 1 : 0, RegistryValueKind.DWord);
							hostKey.SetValue(Resources.EnableCaseSensitivity, this.HostConfigList[i].EnableCaseSensitivity ? 1 : 0, RegistryValueKind.DWord);
							hostKey.SetValue(Resources.FTPPort, this.HostConfigList[i].FTPPort, RegistryValueKind.DWord);
							hostKey.SetValue(Resources.HostDNSName, this.HostConfigList[i].HostDNSName, RegistryValueKind.String);
							hostKey.SetValue(Resources.HostIPAddress, this.HostConfigList[i].HostIPAddress, RegistryValueKind.String);
							hostKey.SetValue(Resources.Password, EncodeString(this.HostConfigList[i].Password), RegistryValueKind.String);
							hostKey.SetValue(Resources.SvrMapPort, this.HostConfigList[i].SvrMapPort, RegistryValueKind.DWord);
							hostKey.SetValue(Resources.SystemName, this.HostConfigList[i].SystemName, RegistryValueKind.String);
							hostKey.SetValue(Resources.TelnetPort, this.HostConfigList[i].TelnetPort, RegistryValueKind.DWord);
							hostKey.SetValue(Resources.TelnetSslPort, this.HostConfigList[i].TelnetSslPort, RegistryValueKind.DWord);
							hostKey.SetValue(Resources.UseIPAddress, this.HostConfigList[i].UseIPAddress ? 1 : 0, RegistryValueKind.DWord);
							hostKey.SetValue(Resources.UserID, this.HostConfigList[i].UserID, RegistryValueKind.String);
							hostKey.SetValue(Resources.UseSSL, this.HostConfigList[i].UseSSL ? 1 : 0, RegistryValueKind.DWord);
							hostKey.SetValue(Resources.UseWindCred, this.HostConfigList[i].UseWindCred ? 1 : 0, RegistryValueKind.DWord);
						}
					}
				}
			}
			catch
			{
				// Any registry exception, such as having no write access to HKLM, returns false,
				// possibly after some values were already written.
				return false;
			}
			return true;
		}
		#endregion Host Connection Config

		#region Advanced

		/// <summary>
		/// Gets the advanced settings
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		private bool GetAdvancedSettings(int pid)
		{
			int tcpipKeyId = -1;
			int kid = -1;
			Common.RegistryValue tmp = new Common.RegistryValue();

			// The keep-alive values sit on the TCP/IP key itself; the proxy and LPD options sit in
			// the Advanced, FTPProxy, SOCKS4, SOCKS5 and TelnetProxy subkeys, which are read in
			// that order.
			if(0 >= (tcpipKeyId = rem.Reg_OpenKey(pid, Resources.TCPIPKey, false)))
			{
				return false;
			}
			KeepAliveMode = rem.Reg_GetValue(tcpipKeyId, 
				Resources.KeepAliveMode).DWord;
			if ((tmp = rem.Reg_GetValue(tcpipKeyId, Resources.KeepAlivePeriod)).DWord > 0)
			{
				keepAlivePeriod = tmp.DWord;
			}
			
			// A missing subkey returns false at once, leaving the fields read before it updated
			// and the rest unchanged.
			if (0 >= (kid = rem.Reg_OpenKey(tcpipKeyId, Resources.Advanced, false)))
			{
				return false;
			}

			FTPProxyEnabled = rem.Reg_GetValue(kid,
				Resources.FTPProxyEnabled).Boolean;
			if ((tmp = rem.Reg_GetValue(kid, Resources.LPDPort)).DWord > 0)
			{
				lpdPort = tmp.DWord;
			}
			SOCKSType = rem.Reg_GetValue(kid,
				Resources.SOCKSType).DWord;
			TelnetProxyEnabled = rem.Reg_GetValue(kid,
				Resources.TelnetProxyEnabled).Boolean;

			if(0 >= (kid = rem.Reg_OpenKey(tcpipKeyId, Resources.FTPProxy, false)))
			{
				return false;
			}
			ftpProxyAddress = rem.Reg_GetValue(kid,
				Resources.ServerAddress).String;
			if ((tmp = rem.Reg_GetValue(kid, Resources.Port)).DWord > 0)
			{
				ftpProxyPort = tmp.DWord;
			}

			if (0 >= (kid = rem.Reg_OpenKey(tcpipKeyId, Resources.SOCKS4, false)))
			{
				return false;
			}
			socks4Address = rem.Reg_GetValue(kid,
				Resources.ServerAddress).String;
			if ((tmp = rem.Reg_GetValue(kid, Resources.Port)).DWord > 0)
			{
				socks4Port = tmp.DWord;
			}
			socks4Username = rem.Reg_GetValue(kid,
				Resources.UserName).String;

			if (0 >= (kid = rem.Reg_OpenKey(tcpipKeyId, Resources.SOCKS5, false)))
			{
				return false;
			}
			socks5Address = rem.Reg_GetValue(kid,
				Resources.ServerAddress).String;
			if ((tmp = rem.Reg_GetValue(kid, Resources.Port)).DWord > 0)
			{
				socks5Port = tmp.DWord;
			}
			SOCKS5AuthEnabled = rem.Reg_GetValue(kid,
				Resources.AuthenticationEnabled).Boolean;
			socks5Username = rem.Reg_GetValue(kid,
				Resources.UserName).String;
			// The SOCKS5 password is stored encoded like the host passwords, so it is limited to
			// MAX_PASSWORD_LENGTH characters.
			socks5Password = DecodeString(rem.Reg_GetValue(kid,
				Resources.Password).String);

			if (0 >= (kid = rem.Reg_OpenKey(tcpipKeyId, Resources.TelnetProxy, false)))
			{
				return false;
			}
			telnetProxyAddress = rem.Reg_GetValue(kid,
				Resources.ServerAddress).String;
			if ((tmp = rem.Reg_GetValue(kid, Resources.Port)).DWord > 0)
			{
				telnetProxyPort = tmp.DWord;
			}
			return true;
		}

		/// <summary>
		/// Saves the advanced settings
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		private bool SaveAdvancedSettings(int pid)
		{
			int tcpipKeyId = -1;
			int kid = -1;
			Common.RegistryValue tmp = new Common.RegistryValue();

			// Mirrors GetAdvancedSettings key for key and creates each key as needed; if a key
			// cannot be created the save ends with false and the later keys stay unwritten.
			if (0 >= (tcpipKeyId = rem.Reg_CreateKey(pid, Resources.TCPIPKey)))
			{
				return false;
			}
			// Numbers go out as eight-digit hexadecimal text, so a KeepAliveMode of 1 is sent as
			// "00000001".
			rem.Reg_SetValue(tcpipKeyId, RegistryValueKind.DWord, Resources.KeepAliveMode,
				KeepAliveMode.ToString("x8"));
			rem.Reg_SetValue(tcpipKeyId, RegistryValueKind.DWord, Resources.KeepAlivePeriod,
				keepAlivePeriod.ToString("x8"));
			if (0 >= (kid = rem.Reg_CreateKey(tcpipKeyId, Resources.Advanced)))
			{
				return false;
			}
			rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.FTPProxyEnabled,
				Common.ConfigBool.ToIntString(FTPProxyEnabled));
			rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.LPDPort,
				lpdPort.ToString("x8"));
			rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.SOCKSType,
				SOCKSType.ToString("x8"));
			rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.TelnetProxyEnabled,
				Common.ConfigBool.ToIntString(TelnetProxyEnabled));
			if (0 >= (kid = rem.Reg_CreateKey(tcpipKeyId, Resources.FTPProxy)))
			{
				return false;
			}
			rem.Reg_SetValue(kid, RegistryValueKind.String, Resources.ServerAddress,
				ftpProxyAddress);
			rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.Port,
				ftpProxyPort.ToString("x8"));
			if (0 >= (kid = rem.Reg_CreateKey(tcpipKeyId, Resources.SOCKS4)))
			{
				return false;
			}
			rem.Reg_SetValue(kid, RegistryValueKind.String, Resources.ServerAddress,
				socks4Address);
			rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.Port,
				socks4Port.ToString("x8"));
			rem.Reg_SetValue(kid, RegistryValueKind.String, Resources.UserName,
				socks4Username);
			if (0 >= (kid = rem.Reg_CreateKey(tcpipKeyId, Resources.SOCKS5)))
			{
				return false;
			}
			rem.Reg_SetValue(kid, RegistryValueKind.String, Resources.ServerAddress,
				socks5Address);
			rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.Port,
				socks5Port.ToString("x8"));
			rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.AuthenticationEnabled,
				Common.ConfigBool.ToIntString(SOCKS5AuthEnabled));
			rem.Reg_SetValue(kid, RegistryValueKind.String, Resources.UserName,
				socks5Username);
			rem.Reg_SetValue(kid, RegistryValueKind.String, Resources.Password,
				EncodeString(socks5Password));
			if (0 >= (kid = rem.Reg_CreateKey(tcpipKeyId, Resources.TelnetProxy)))
			{
				return false;
			}
			rem.Reg_SetValue(kid, RegistryValueKind.String, Resources.ServerAddress,
				telnetProxyAddress);
			rem.Reg_SetValue(kid, RegistryValueKind.DWord, Resources.Port,
				telnetProxyPort.ToString("x8"));
			return true;
		}
		#endregion Advanced

		#region Emulation Configurator

		/// <summary>
		/// Loads emulation settings from the provided remote key into the local registry
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		private bool GetEmulationSettings(int pid)
		{
			try
			{
				// Runs only until the first successful download; once EmulSettingsLoaded is true,
				// this returns true without contacting the store.
				if (!EmulSettingsLoaded)
				{
					int setKid = -1;
					if (0 >= (setKid = rem.Reg_OpenKey(pid, Resources.Set1Key, false)))
					{
						return false;
					}

					// The local target is created in the 32-bit HKLM view if it is missing; this
					// key is handed to the worker thread, which closes it.
					RegistryKey set1Key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
						RegistryView.Registry32).CreateSubKey(Resources.AdmSet1SubKey);

					// Cleanup previous data if it exists
					if (set1Key == null)
					{
						return false;
					}
					// The local Cfg and TCPIP subtrees are wiped before the copy so that values
					// missing from the store do not stay behind locally.
					if (set1Key.OpenSubKey(Resources.Cfg) != null)
					{
						set1Key.DeleteSubKeyTree(Resources.Cfg);
					}
					if (set1Key.OpenSubKey(Resources.TCPIP) != null)
					{
						set1Key.DeleteSubKeyTree(Resources.TCPIP);
					}

					// Use new thread to manage remoting calls
					getEmulSettingsThread = new Thread(new ParameterizedThreadStart(SyncFromDBProc));
					// A background thread does not keep the process alive. This method returns
					// true as soon as the thread starts, before any data is copied, so a true
					// result does not mean the local registry is filled yet.
					getEmulSettingsThread.IsBackground = true;
					// The arguments travel as an object array holding the local key and then the
					// remote Set1 key ID, the layout SyncFromDBProc casts back.
					getEmulSettingsThread.Start(new object[] { set1Key, setKid });
				}
			}
			catch
			{
				// Registry and thread-start exceptions are turned into false.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Procedure to handle remoting calls in its own thread for sync from DB
		/// </summary>
		/// <param name="dataObj"></param>
		private void SyncFromDBProc(object dataObj)
		{
			object[] data = dataObj as object[];
			// Cfg is copied before TCPIP, and the key is closed and the loaded flag set only after
			// both copies return.
			if (data[0] != null && ((int)data[1]) >= 0)
			{
				Client.SyncRegistry.SyncFromDB(rem, (RegistryKey)data[0], (int)data[1], Resources.Cfg);
				Client.SyncRegistry.SyncFromDB(rem, (RegistryKey)data[0], (int)data[1], Resources.TCPIP);
				((RegistryKey)data[0]).Close();
				EmulSettingsLoaded = true;
			}
		}

		/// <summary>
		/// Saves the emulation setting from the local registry to the provided remote key ID
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		private bool SaveEmulationSettings(int pid)
		{
			int setKid = -1;
			// Only pid 0 is rejected here; negative IDs go on to Reg_CreateKey.
			if(pid == 0)
			{
				return false;
			}
			try
			{
				using (RegistryKey adm1 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
					RegistryView.Registry32).CreateSubKey(Resources.AdmSet1SubKey))
				{
					if (adm1 != null)
					{
						// Unlike the load, this copies the local Cfg and TCPIP subtrees to the
						// store synchronously. The return value depends only on whether the local
						// key opened; the remote copy is skipped when the Set1 key cannot be
						// created.
						if (0 < (setKid = rem.Reg_CreateKey(pid, Resources.Set1Key)))
						{
							Client.SyncRegistry.SyncToDB(rem, adm1, setKid, Resources.Cfg);
							Client.SyncRegistry.SyncToDB(rem, adm1, setKid, Resources.TCPIP);
						}
						return true;
					}
				}
			}
			catch
			{
			}
			// Exceptions are swallowed and reported as false.
			return false;
		}

		/// <summary>
		/// Procedure to handle remoting calls in its own thread for sync to DB
		/// </summary>
		/// <param name="dataObj"></param>
		private void SyncToDBProc(object dataObj)
		{
			object[] data = dataObj as object[];
			// Expects the same object array as SyncFromDBProc, but it neither closes the key nor
			// changes EmulSettingsLoaded.
			if (data[0] != null && ((int)data[1]) >= 0)
			{
				Client.SyncRegistry.SyncToDB(rem, (RegistryKey)data[0], (int)data[1], Resources.Cfg);
				Client.SyncRegistry.SyncToDB(rem, (RegistryKey)data[0], (int)data[1], Resources.TCPIP);
			}
		}
		#endregion Emulation Configurator

		#region Session Naming

		/// <summary>
		/// Loads the session naming settings from the provided remote key
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		private bool GetSessionNamingSettings(int pid)
		{
			int cfgKid = -1;
			// All four values come from the Cfg key; if that key is missing nothing changes and
			// false is returned.
			if (0 < (cfgKid = rem.Reg_OpenKey(pid, Resources.CfgKey, false)))
			{
				SessionNameFactory = (SessionNaming)rem.Reg_GetValue(cfgKid, Resources.SessNameFactory).DWord;
				sessNameFormat = rem.Reg_GetValue(cfgKid, Resources.SessNameFactoryFormat).String.ToLower();
				SessionNameIndexType = rem.Reg_GetValue(cfgKid, Resources.SessIndexType).DWord;
				SessionDynamicIndex = rem.Reg_GetValue(cfgKid, Resources.SessDynamicIndex).Boolean;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Saves the session naming settings to the provided key ID
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		private bool SaveSessionNamingSettings(int pid)
		{
			int cfgKid = -1, tmpKid = -1;
			if (0 >= (cfgKid = rem.Reg_CreateKey(pid, Resources.CfgKey)))
			{
				return false;
			}
			rem.Reg_SetValue(cfgKid, RegistryValueKind.DWord,
				Resources.SessNameFactory, ((int)SessionNameFactory).ToString("x8"));
			rem.Reg_SetValue(cfgKid, RegistryValueKind.String,
				Resources.SessNameFactoryFormat, sessNameFormat.ToLower());
			rem.Reg_SetValue(cfgKid, RegistryValueKind.DWord,
				Resources.SessIndexType, SessionNameIndexType.ToString("x8"));
			rem.Reg_SetValue(cfgKid, RegistryValueKind.DWord,
				Resources.SessDynamicIndex, Common.ConfigBool.ToIntString(SessionDynamicIndex));

			// cfgKid is reused here to hold the Sessions key.
			if(0 >= (cfgKid = rem.Reg_CreateKey(pid, Resources.SessionsKey)))
			{
				return false;
			}
			
			// Each existing session's name and name rule are rewritten so they follow the chosen
			// naming mode.
			foreach (string s in rem.Reg_EnumerateSubKeys(cfgKid))
			{
				// Reg_CreateKey is called on an existing subkey name to get its ID.
				if (0 < (tmpKid = rem.Reg_CreateKey(cfgKid, s)))
				{
					string tmpName = string.Empty;
					// With Fixed naming, both values take the session's PermanentSessionName; in
					// any other mode, both are cleared to an empty string.
					if (SessionNameFactory == SessionNaming.Fixed)
					{
						Common.RegistryValue pName = rem.Reg_GetValue(tmpKid, Resources.PermanentSessionName);
						if (pName != null)
						{
							tmpName = pName.String;
						}
					}
					rem.Reg_SetValue(tmpKid, RegistryValueKind.String, Resources.SessionName, tmpName);
					rem.Reg_SetValue(tmpKid, RegistryValueKind.String, Resources.SessionNameRule, tmpName);
				}
			}
			return true;
		}

		/// <summary>
		/// Allows updating the session naming manually in the local registry
		/// </summary>
		/// <returns></returns>
		public bool UpdateSessionRegistry()
		{
			try
			{
				// Writes to the local Cfg subkey under the AdmSet1SubKey path and creates it if
				// needed; the format is written as given, without the lowercasing the remote
				// writer applies.
				using (RegistryKey cfgKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(
					Path.Combine(Resources.AdmSet1SubKey, Resources.Cfg)))
				{
					// Assume default Administrator Configurator local location
					if (cfgKey != null)
					{
						cfgKey.SetValue(Resources.SessNameFactory, SessionNameFactory, RegistryValueKind.DWord);
						cfgKey.SetValue(Resources.SessNameFactoryFormat, SessionNameFormat, RegistryValueKind.String);
						cfgKey.SetValue(Resources.SessIndexType, SessionNameIndexType, RegistryValueKind.DWord);
						cfgKey.SetValue(Resources.SessDynamicIndex, SessionDynamicIndex ? 1 : 0, RegistryValueKind.DWord);
						return true;
					}
				}
			}
			catch
			{
			}
			// False covers both a missing key and any registry exception, which is swallowed.
			return false;
		}
		#endregion Session Naming

		#region Policies
		/// <summary>
		/// Builds the local policy tree with empty activation settings for when 
		/// the remote solriza template has NOT yet been imported (thus a local
		/// list with no saved data)
		/// </summary>
		/// <returns></returns>
		private void BuildPolicyTree()
		{
			// Throws away the current tree and its check states, and new nodes start unchecked.
			// Each node's Name is the subkey that holds its Enabled value, and the tree has 13
			// top-level entries. The grouping nodes Dialogs, Menus and Properties have no Name, so
			// the load and save walkers only pass through them to their children.
			policyTree.Clear();
			policyTree.AddRange(new TreeNode[]
							{
								new TreeNode("Enable SolriZa Administrator")
								{Name = Resources.SolrizaAdmin, ToolTipText = "Permits running the SolriZa Administrator Configuration application."},
								new TreeNode("Enable SolriZa IFS Configurator")
								{Name = Resources.IFSCfg, ToolTipText = "Permits running the SolriZa IFS Configuration application."},
								new TreeNode("Enable SolriZa Macro Organizer", new[]
								{
									new TreeNode("Enable Main Dialog", new[]
									{
										new TreeNode("Enable Add Button")
										{Name = Resources.MacroOrgMainAdd, ToolTipText = "Enables adding new macros."},
										new TreeNode("Enable Edit Button")
										{Name = Resources.MacroOrgMainEdit, ToolTipText = "Enables editing existing macros."},
										new TreeNode("Enable Export Button")
										{Name = Resources.MacroOrgMainExport, ToolTipText = "Enables exporting macros to file."},
										new TreeNode("Enable Import Button")
										{Name = Resources.MacroOrgMainImport, ToolTipText = "Enables importing macros from file."},
										new TreeNode("Enable Remove Button")
										{Name = Resources.MacroOrgMainRemove, ToolTipText = "Enables deleting existing macros."},
										new TreeNode("Enable Rename Button")
										{Name = Resources.MacroOrgMainRename, ToolTipText = "Enables renaming existing macros."},
									})
									{Name = Resources.MacroOrgMain, ToolTipText = "Enables the Macro Organizer main dialog."},
								})
								{Name = Resources.MacroOrganizer, ToolTipText = "Permits running the SolriZa Macro Organizer application."},
								new TreeNode("Enable Data Transfer Function (DTF)", new[]
								{
									new TreeNode("Enable Download from Host")
									{Name = Resources.DTFDownload, ToolTipText = "Enables downloading from the Host System."},
									new TreeNode("Enable Profile Management")
									{Name = Resources.DTFProfile, ToolTipText = "Enables creation, editing, and usage of DTF Profiles."},
									new TreeNode("Enable Upload to Host")
									{Name = Resources.DTFUpload, ToolTipText = "Enables uploading to the Host System."},
								})
								{Name = Resources.DTF, ToolTipText = "Permits using Data Transfer Functionality."},
								new TreeNode("Enable Emulation Configurator", new[]
								{
									new TreeNode("Enable Change Diagnostics Settings")
									{Name = Resources.EmulCfgDiag, ToolTipText = "Enables changing emulation diagnostics settings."},
									new TreeNode("Enable Change Display Settings")
									{Name = Resources.EmulCfgDisplayProp, ToolTipText = "Enables changing emulation display settings."},
									new TreeNode("Enable Change Keyboard Settings")
									{Name = Resources.EmulCfgKeyboard, ToolTipText = "Enables changing emulation keyboard settings."},
									new TreeNode("Enable Change MorphExpress Settings")
									{Name = Resources.EmulCfgMorphExpress, ToolTipText = "Enables changing MorphExpress settings."},
									new TreeNode("Enable Change Mouse Settings")
									{Name = Resources.EmulCfgMouse, ToolTipText = "Enables changing emulation mouse settings."},
									new TreeNode("Enable Change Emulation Options")
									{Name = Resources.EmulCfgOptions, ToolTipText = "Enables changing emulation options."},
									new TreeNode("Enable Session Management")
									{Name = Resources.EmulCfgSession, ToolTipText = "Enables creating, editing, and removing emulation sessions."},
									new TreeNode("Enable Change Session Preferences")
									{Name = Resources.EmulCfgSessionPref, ToolTipText = "Enables changing session preferences."},
									new TreeNode("Enable Change Sign-on Screen")
									{Name = Resources.EmulCfgSSO, ToolTipText = "Enables changing Sign-on Screen settings."},
								})
								{Name = Resources.EmulCfg, ToolTipText = "Permits running the Emulation Configurator application."},
								new TreeNode("Enable FTP Client")
								{Name = Resources.FTPClient, ToolTipText = "Permits running FTP Client application."},
								new TreeNode("Enable Host Explorer", new[]
								{
									new TreeNode("Enable Folders")
									{Name = Resources.HostExplFolders, ToolTipText = "Enables folders."},
									new TreeNode("Enable Printers")
									{Name = Resources.HostExplPrinters, ToolTipText = "Enables printers."},
								})
								{Name = Resources.HostExplorer, ToolTipText = "Permits running Host Explorer application."},
								new TreeNode("Enable Keyboard Customization", new[]
								{
									new TreeNode("Enable Main Dialog", new[]
									{
										new TreeNode("Enable Delete Button")
										{Name = Resources.KbCustMainDlgDelete, ToolTipText = "Enables deleting existing keyboard mappings."},
										new TreeNode("Enable Edit Button")
										{Name = Resources.KbCustMainDlgEdit, ToolTipText = "Enables editing existing keyboard mappings."},
										new TreeNode("Enable Export Button")
										{Name = Resources.KbCustMainDlgExport, ToolTipText = "Enables exporting existing keyboard mappings to file."},
										new TreeNode("Enable Import Button")
										{Name = Resources.KbCustMainDlgImport, ToolTipText = "Enables importing keyboard mappings from file."},
										new TreeNode("Enable OK Button")
										{Name = Resources.KbCustMainDlgOK, ToolTipText = "Enables applying keyboard customization settings."},
									})
									{Name = Resources.KbCustMainDlg, ToolTipText = "Enables the Keyboard Customization main dialog."},
									new TreeNode("Enable Mapping Editor", new[]
									{
										new TreeNode("Enable OK Button")
										{Name = Resources.KbCustMapEditorOK, ToolTipText = "Enables saving changes to current keyboard mapping."},
										new TreeNode("Enable Save As Button")
										{Name = Resources.KbCustMapEditorSaveAs, ToolTipText = "Enables saving the modified keyboard mapping to a new name."},
									})
									{Name = Resources.KbCustMapEditor, ToolTipText = "Enables the Mapping Editor dialog."},
								})
								{Name = Resources.KbCustomize, ToolTipText = "Permits running the Keyboard Customization application."},
								new TreeNode("Enable LPD Print Manager")
								{Name = Resources.LDP, ToolTipText = "Permits running the LPD Print Manager application."},
								new TreeNode("Enable LPD Print Manager Configurator")
								{Name = Resources.LDPCfg, ToolTipText = "Permits configuring the LPD Print Manager application."},
								new TreeNode("Enable MDI Display Emulation", new[]
								{
									new TreeNode("Dialogs", new[]
									{
										new TreeNode("Enable Macros", new[]
										{
											new TreeNode("Enable OK Button")
											{Name = Resources.MDIDlgMacroOK, ToolTipText = "Enables OK button."},
											new TreeNode("Enable Play Button")
											{Name = Resources.MDIDlgMacroPlay, ToolTipText = "Enables play button."},
											new TreeNode("Enable Remove Button")
											{Name = Resources.MDIDlgMacroRemove, ToolTipText = "Enables remove button."},
										})
										{Name = Resources.MDIDlgMacro, ToolTipText = "Enables macro usage."},
										new TreeNode("Enable Toolbars", new[]
										{
											new TreeNode("Enable Customize Button")
											{Name = Resources.MDIDlgToolBarsCustom, ToolTipText = "Enables customizing the toolbars." },
											new TreeNode("Enable OK Button")
											{Name = Resources.MDIDlgToolBarsOK, ToolTipText = "Enables applying any changes withing the toolbar dialog."},
											new TreeNode("Enable Reset Button")
											{Name = Resources.MDIDlgToolBarsReset, ToolTipText = "Enables resetting the toolbars to default."},
											new TreeNode("Enable Set MSIE style CheckBox")
											{Name = Resources.MDIDlgToolBarsMSIEStyle, ToolTipText = "Enables selecting the MSIE styles option." },
											new TreeNode("Enable Show ToolTips CheckBox")
											{Name = Resources.MDIDlgToolBarsShowTips, ToolTipText = "Permits enabling tooltips."},
										})
										{Name = Resources.MDIDlgToolBars, ToolTipText = "Enables launching the toolbars dialog from the menu."},
									}),
									new TreeNode("Menus", new[]
									{
										new TreeNode("Enable Display Session Menus")
										{Name = Resources.MDIMenuDSP, ToolTipText = "Enables menus within a display session."},
										new TreeNode("Enable Printer Session Menus")
										{Name = Resources.MDIMenuPRT, ToolTipText = "Enables menus within a printer session."},
									}),
									new TreeNode("Properties", new[]
									{
										new TreeNode("Enable Display Session Context Menu")
										{Name = Resources.MDIPropDSPSession, ToolTipText = "Enables right-click context menu within display sessions."},
										new TreeNode("Enable Macros with Hidden Fields")
										{Name = Resources.MDIPropMacrosHidFields, ToolTipText = "Enables macros context menu item on screens with hidden fields."},
										new TreeNode("Enable MorphExpress")
										{Name = Resources.MDIPropMorphExpress, ToolTipText = "Enables the MorphExpress context menu item."},
										new TreeNode("Enable Printer Session Context Menu")
										{Name = Resources.MDIPropPRTSession, ToolTipText = "Enables right-click context menu with printer sessions."},
										new TreeNode("Enable Record Macro")
										{Name = Resources.MDIPropRecordMacro, ToolTipText = "Enables Record Macro context menu item."},
										new TreeNode("Enable Run Administrator")
										{Name = Resources.MDIPropRunAdmin, ToolTipText = "Enables Run Administrator context menu item."},
										new TreeNode("Enable Run Configurator")
										{Name = Resources.MDIPropRunCfg, ToolTipText = "Enables Run Configurator context menu item."},
										new TreeNode("Enable Run File Transfer")
										{Name = Resources.MDIPropRunFileTrans, ToolTipText = "Enables Run File Transfer context menu item."},
										new TreeNode("Enable Show Toolbars")
										{Name = Resources.MDIPropShowToolbars, ToolTipText = "Enables show toolbars context menu item."},
										new TreeNode("Enable Toolbars Context Menu")
										{Name = Resources.MDIPropToolbarRClick, ToolTipText = "Enables rigt-click context menu for toolbars."},
									}),
								 })
								{Name = Resources.MDI, ToolTipText = "Permits launching SolriZa Emulation."},
								new TreeNode("Enable Printing Configuration Advisor")
								{Name = Resources.PrintingCfgAdv, ToolTipText = "Permits using the Printing Configuration Advisor application."},
								new TreeNode("Enable TCP/IP Configurator")
								{Name = Resources.TCPIPCfg, ToolTipText = "Permits launching the TCP/IP Configurator application."},
							});
		}

		/// <summary>
		/// Updates the check state of default values by reference
		/// </summary>
		/// <param name="keyid"></param>
		/// <param name="node"></param>
		/// <returns></returns>
		private void GetPolicyState(int keyid, TreeNode node)
		{
			// Visits the children before the node itself. Every named node is looked up directly
			// under keyid, not under its parent's key, so the stored policy keys form one flat
			// list whatever the depth of the tree.
			int polKid = -1;
			foreach(TreeNode child in node.Nodes)
			{
				GetPolicyState(keyid, child);
			}
			if (!string.IsNullOrWhiteSpace(node.Name))
			{
				// A node with no stored key keeps its current Checked state, which is unchecked on
				// a freshly built tree.
				if (0 < (polKid = rem.Reg_OpenKey(keyid, node.Name, false)))
				{
					node.Checked = rem.Reg_GetValue(polKid, "Enabled").Boolean;
				}
			}
		}

		/// <summary>
		/// Fills in the policy tree with default values according to the remote solriza template
		/// </summary>
		/// <returns></returns>
		public bool GetDefaultPolicies()
		{
			int rootKid = -1;
			int polKid = -1;
			// Always rebuilds the tree, so any checks made in memory are lost; if the template or
			// its policies key is missing, the fresh tree stays unchecked and false is returned.
			policyTree.Clear();
			BuildPolicyTree();
			if (0 < (rootKid = rem.Reg_OpenRootWithName(Resources.SolrizaTemplate, false)))
			{
				// Template policies live at SolrizaKey\PoliciesKey under the template root, the
				// same layout GetPolicies reads under a client's SolriZa key.
				if (0 < (polKid = rem.Reg_OpenKey(rootKid, 
					Path.Combine(Resources.SolrizaKey, Resources.PoliciesKey), false)))
				{
					foreach (TreeNode child in policyTree)
					{
						GetPolicyState(polKid, child);
					}
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Loads the saved policies from the remote storage into the tree in the provided key
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		private bool GetPolicies(int pid)
		{
			int polKid = -1;
			// The tree is built only when it is empty, so existing nodes keep their check states
			// wherever the store has no key for them.
			if(policyTree.Count == 0)
			{
				BuildPolicyTree();
			}
			// A missing policies key returns false and leaves the tree unchanged.
			if (0 < (polKid = rem.Reg_OpenKey(pid, Resources.PoliciesKey, false)))
			{
				foreach (TreeNode n in policyTree)
				{
					GetPolicyState(polKid, n);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Saves the policy state for the provided node and children to the provided key ID
		/// </summary>
		/// <param name="keyid"></param>
		/// <param name="node"></param>
		private void SavePolicyState(int keyid, TreeNode node)
		{
			// Uses the same flat, children-first layout as GetPolicyState: it creates each named
			// node's key and writes Enabled as a DWord taken from Checked.
			int polKid = -1;
			foreach (TreeNode child in node.Nodes)
			{
				SavePolicyState(keyid, child);
			}
			if (!string.IsNullOrWhiteSpace(node.Name))
			{
				if (0 < (polKid = rem.Reg_CreateKey(keyid, node.Name)))
				{
					rem.Reg_SetValue(polKid, RegistryValueKind.DWord, "Enabled", 
						Common.ConfigBool.ToIntString(node.Checked));
				}
			}
		}

		/// <summary>
		/// Commits the policy tree to the provided key ID
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		private bool SavePolicies(int pid)
		{
			int kid = -1;
			int tmpRootKid = -1;
			int tmpPolKid = -1;
			// An empty tree saves nothing and returns false, which also makes SaveSettings return
			// false.
			if(policyTree != null && policyTree.Count > 0)
			{
				// When the client has no policies key yet, one is created and first filled with a
				// copy of the template's policy subkeys, so entries the tree does not name still
				// come from the template.
				if (0 >= (tmpPolKid = rem.Reg_OpenKey(pid, Resources.PoliciesKey, false)))
				{
					if (0 < (kid = rem.Reg_OpenRootWithName(Resources.SolrizaTemplate, false)))
					{
						if (0 < (tmpRootKid = rem.Reg_OpenKey(kid,
							Path.Combine(Resources.SolrizaKey, Resources.PoliciesKey), false)))
						{
							if (0 < (tmpPolKid = rem.Reg_CreateKey(pid, Resources.PoliciesKey)))
							{
								rem.Reg_DuplicateSubKeys(tmpRootKid, tmpPolKid, true);
							}
							else
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				// Every named node's state then overwrites its matching key, whether in the
				// existing policies key or in the freshly copied one.
				foreach (TreeNode n in policyTree)
				{
					SavePolicyState(tmpPolKid, n);
				}
				return true;
			}
			return false;
		}
		#endregion Policies
		#endregion Member Methods
	}
}
