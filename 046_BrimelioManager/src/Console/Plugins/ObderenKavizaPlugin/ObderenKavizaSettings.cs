/*
 * Holds one Kaviza connection's values and moves them to and from a remote client's registry
 * through RemotingClient. The key id given to the constructor is the client's opened root;
 * GetSettings and SaveSettings each open the connection's own key below the connections path,
 * returning false when the id is -1 or the key fails to open. Values are stored as strings, with
 * booleans converted through LinuxCfgBool both ways, and saving also writes command lines that
 * pass the connection name to the Kaviza executable. ObderenKavizaCfgForm edits the same instance
 * between load and save.
 */
using System;
using System.Text;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Plugins.ObderenKavizaPlugin.Properties;

namespace Brimelio.Manager.Plugins.ObderenKavizaPlugin
{
    public class ObderenKavizaSettings
    {
        public RemotingClient Remoting
        {
            get { return _remoting; }
            set { _remoting = value; }
        }

        /// <summary>
        /// Opened root key id of the client; -1 means unbound, which makes both GetSettings and
        /// SaveSettings return false.
        /// </summary>
        public int ClientKeyId
        {
            get { return _clientKeyId; }
            set { _clientKeyId = value; }
        }

        public bool Valid
        {
            get { return _bValid; }
        }

        public bool NewConnection
        {
            get { return _bNewConnection; }
            set { _bNewConnection = value; }
        }

        public string Connection
        {
            get { return _sConnection; }
            set { _sConnection = value; }
        }

        public string Server
        {
            get { return _sMgrServer; }
            set { _sMgrServer = value; }
        }

        public bool KioskMode
        {
            get { return _bKiosk; }
            set { _bKiosk = value; }
        }

        public bool AutoReconnect
        {
            get { return _bAutoReconnect; }
            set { _bAutoReconnect = value; }
        }

        public bool Interactive
        {
            get { return _bInteractive; }
            set { _bInteractive = value; }
        }

        #region Member Variables

        private RemotingClient _remoting;
        private int _clientKeyId = -1;
        private bool _bValid = false;
        private bool _bNewConnection = true;
        /// <summary>
        /// Default used when no name is passed; the name also selects the subkey under the
        /// connections path.
        /// </summary>
        private string _sConnection = "kaviza";
        private string _sMgrServer = "";
        private bool _bKiosk = false;
        private bool _bAutoReconnect = false;
        /// <summary>
        /// Defaults to true, but the form only shows it checked while kiosk mode is on.
        /// </summary>
        private bool _bInteractive = true;

        #endregion

        #region Constructors
        public ObderenKavizaSettings()
        {
        }

        /// <summary>
        /// Binds to a client root; the connection name keeps its default.
        /// </summary>
        public ObderenKavizaSettings(RemotingClient remoting, int clientKeyId)
            : this()
        {
            _remoting = remoting;
            _clientKeyId = clientKeyId;
        }

        /// <summary>
        /// Binds to an existing connection; connName picks the subkey that GetSettings reads.
        /// </summary>
        public ObderenKavizaSettings(RemotingClient remoting, int clientKeyId, string connName)
            : this(remoting, clientKeyId)
        {
            _sConnection = connName;
        }
        #endregion

        #region Public Methods

        public bool GetSettings()
        {
            bool bRet = true;
            int pKey = -1;

            // Fails without reading anything when unbound, when the name is empty, or when the key
            // cannot be opened with the false flag; fields then keep their prior values.
            if ((_clientKeyId == -1) ||
                String.IsNullOrEmpty(_sConnection) ||
                (-1 == (pKey = _remoting.Reg_OpenKey(_clientKeyId, Resources.KAVIZA_CONNECTIONS_KEY + @"\" + _sConnection, false))))
            {
                return false;
            }

            if (false == GetConnSettings(pKey))
                bRet = false;

            return bRet;
        }

        public bool SaveSettings()
        {
            bool bRet = true;
            int pKey = -1;

            // Unlike GetSettings there is no empty-name check here, and the key is opened with the
            // true flag.
            if ((_clientKeyId == -1) ||
                (-1 == (pKey = _remoting.Reg_OpenKey(_clientKeyId, System.IO.Path.Combine(Resources.KAVIZA_CONNECTIONS_KEY, _sConnection), true))))
            {
                return false;
            }

            if (false == SaveConnSettings(pKey))
                bRet = false;

            return bRet;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the server and three flags; the connection name is not read back and stays as set
        /// by the constructor. Always returns true, so GetSettings fails only on its key checks.
        /// </summary>
        private bool GetConnSettings(int pid)
        {
            // Get the remote service server options
            _sMgrServer = _remoting.Reg_GetValue(pid, Resources.KAVIZA_VAL_SERVER).Value;
            _bKiosk = LinuxCfgBool.GetBool(_remoting.Reg_GetValue(pid, Resources.KAVIZA_VAL_KIOSK).Value);
            _bAutoReconnect = LinuxCfgBool.GetBool(_remoting.Reg_GetValue(pid, Resources.KAVIZA_VAL_RECONNECT).Value);
            _bInteractive = LinuxCfgBool.GetBool(_remoting.Reg_GetValue(pid, Resources.KAVIZA_VAL_INTERACTIVE).Value);

            return true;
        }

        private bool SaveConnSettings(int pid)
        {
            // Every value is written as a string (type 1) and booleans go through LinuxCfgBool so that
            // GetConnSettings reads them back with the same encoding.
            _remoting.Reg_SetValue(pid, Microsoft.Win32.RegistryValueKind.String, Resources.KAVIZA_VAL_CONNNAME, _sConnection);
            _remoting.Reg_SetValue(pid, Microsoft.Win32.RegistryValueKind.String, Resources.KAVIZA_VAL_SERVER, _sMgrServer);
            _remoting.Reg_SetValue(pid, Microsoft.Win32.RegistryValueKind.String, Resources.KAVIZA_VAL_KIOSK, LinuxCfgBool.GetString(_bKiosk));
            _remoting.Reg_SetValue(pid, Microsoft.Win32.RegistryValueKind.String, Resources.KAVIZA_VAL_RECONNECT, LinuxCfgBool.GetString(_bAutoReconnect));
            _remoting.Reg_SetValue(pid, Microsoft.Win32.RegistryValueKind.String, Resources.KAVIZA_VAL_INTERACTIVE, LinuxCfgBool.GetString(_bInteractive));
            // Start, properties and delete entries all point at the same executable and differ
            // only in the flag: -s, -e or -d, followed by the quoted connection name.
            _remoting.Reg_SetValue(pid, Microsoft.Win32.RegistryValueKind.String, Resources.KAVIZA_VAL_START_EXE, Resources.KAVIZA_EXE_PATH);
            _remoting.Reg_SetValue(pid, Microsoft.Win32.RegistryValueKind.String, Resources.KAVIZA_VAL_START_ARGS, String.Format("-s {0}", QuoteArg(_sConnection)));
            _remoting.Reg_SetValue(pid, Microsoft.Win32.RegistryValueKind.String, Resources.KAVIZA_VAL_PROP_EXE, Resources.KAVIZA_EXE_PATH);
            _remoting.Reg_SetValue(pid, Microsoft.Win32.RegistryValueKind.String, Resources.KAVIZA_VAL_PROP_ARGS, String.Format("-e {0}", QuoteArg(_sConnection)));
            _remoting.Reg_SetValue(pid, Microsoft.Win32.RegistryValueKind.String, Resources.KAVIZA_VAL_DELETE_EXE, Resources.KAVIZA_EXE_PATH);
            _remoting.Reg_SetValue(pid, Microsoft.Win32.RegistryValueKind.String, Resources.KAVIZA_VAL_DELETE_ARGS, String.Format("-d {0}", QuoteArg(_sConnection)));

            return true;
        }

        // Wraps a value in single quotes for the shell, escaping embedded single quotes.
        private static string QuoteArg(string value)
        {
            // Example: it's becomes 'it'\''s', closing the quote, adding an escaped quote and
            // reopening; null becomes ''.
            return "'" + (value ?? "").Replace("'", "'\\''") + "'";
        }

        #endregion
    }
}
