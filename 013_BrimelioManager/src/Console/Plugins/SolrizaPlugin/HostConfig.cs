/*
 * Holds the settings for one host connection as a mutable object: ports that start at the standard
 * defaults, DNS name and IP address, user ID and password, and flags for SSL, SSO, password case
 * sensitivity and Windows credentials. The id constructor also names the system after the id, and
 * every property reads or writes its field directly, without validation.
 */
using System;


namespace Brimelio.Manager.Console.Plugins.SolrizaPlugin
{
	public class HostConfig
	{
		/// <summary>
		/// These constants seed the matching port fields, so each new instance starts with them
		/// until a setter replaces them.
		/// </summary>
		public const int DEFAULT_FTP_PORT = 21;
		public const int DEFAULT_SVR_MAP_PORT = 449;
		public const int DEFAULT_TELNET_PORT = 23;
		public const int DEFAULT_TELNET_SSL_PORT = 992;

		private int _iId;
		private bool _bDefaultHost;
		private bool _bDoSSO;
		private bool _bPassCaseSensitive;
		private bool _bUseSSL;
		private bool _bUseWindCred;
		private int _iFTPPort=DEFAULT_FTP_PORT;
		/// <summary>
		/// Strings start empty rather than null, but the setters still accept null.
		/// </summary>
		private string _hostDNSName = "";
		private string _hostIPAddress = "";
		private string _password = "";
		private int _iSvrMapPort=DEFAULT_SVR_MAP_PORT;
		private string _sSystemName = "";
		private int _iTelnetPort=DEFAULT_TELNET_PORT;
		private int _iTelnetSslPort=DEFAULT_TELNET_SSL_PORT;
		/// <summary>
		/// This is the only flag that starts true; the other flags start false.
		/// </summary>
		private bool _bUseIPAddress=true;
		private string _userID = "";


		public HostConfig()
		{
		}


		/// <summary>
		/// For id 3, SystemName becomes BaseHostName followed by "3".
		/// </summary>
		public HostConfig(int id) : this()
		{
			ID = id;

			_sSystemName = Properties.Resources.BaseHostName + id.ToString();
		}

		public int ID
		{
			get { return _iId; }
			set { _iId = value; }
		}

		public bool IsDefaultHost
		{
			get { return _bDefaultHost; }
			set { _bDefaultHost = value; }
		}

		public bool DoSSO
		{
			get { return _bDoSSO; }
			set { _bDoSSO = value; }
		}

		public bool EnableCaseSensitivity
		{
			get { return _bPassCaseSensitive; }
			set { _bPassCaseSensitive = value; }
		}

		public int FTPPort
		{
			get { return _iFTPPort; }
			set { _iFTPPort = value; }
		}

		public string HostDNSName
		{
			get { return _hostDNSName; }
			set { _hostDNSName = value; }
		}

		public string HostIPAddress
		{
			get { return _hostIPAddress; }
			set { _hostIPAddress = value; }
		}

		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

		public int SvrMapPort
		{
			get { return _iSvrMapPort; }
			set { _iSvrMapPort = value; }
		}

		public string SystemName
		{
			get { return _sSystemName; }
			set { _sSystemName = value; }
		}

		public int TelnetPort
		{
			get { return _iTelnetPort; }
			set { _iTelnetPort = value; }
		}

		public int TelnetSslPort
		{
			get { return _iTelnetSslPort; }
			set { _iTelnetSslPort = value; }
		}

		public bool UseIPAddress
		{
			get { return _bUseIPAddress; }
			set { _bUseIPAddress = value; }
		}

		public string UserID
		{
			get { return _userID; }
			set { _userID = value; }
		}

		/// <summary>
		/// This flag and TelnetSslPort are stored separately; nothing here links them.
		/// </summary>
		public bool UseSSL
		{
			get { return _bUseSSL; }
			set { _bUseSSL = value; }
		}

		public bool UseWindCred
		{
			get { return _bUseWindCred; }
			set { _bUseWindCred = value; }
		}
	}
}
