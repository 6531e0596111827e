/*
 * Holds the Secure Agent settings for one configuration uid and moves them to and from a
 * database-backed registry key by reflection. Each property marked RegistryValueInfo maps to a
 * named value. SaveToDatabase and LoadFromDatabase walk the TypeDescriptor properties and convert
 * bools, ints, enums and strings according to the attribute's ValueKind. The field initializers
 * act as defaults, so a value missing from the database keeps its initial value on load. Clone and
 * Equals let a caller keep an untouched copy and tell whether edits were made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.CloudAgent
{
    public class CloudAgentSettings : IEquatable<CloudAgentSettings>, ICloneable
    {
        #region Fields

        public const string SYSTEM_REGKEY = @"sessions.conf\HKEY_LOCAL_MACHINE\Software\telveNia";
        public const string REGKEY_PATH = SYSTEM_REGKEY + @"\tzwsagent";

        /// <summary>
        /// These initial values match the DefaultValue attributes on the properties, for example
        /// port 443 and keepAlive 55, and they survive a load when the stored value is absent.
        /// </summary>
        protected CertErrorAction cerErrAction = CertErrorAction.accept;
        protected int  connRetry = 30;
        protected bool     debug;
        protected int      dhcpOpt = 169;
        protected bool     enabled = true;
        protected bool     fromDhcp;
        protected bool     fromDnsSrv = true;
        protected int      keepAlive = 55;
        protected int      port = 443;
        protected int      proxyPort;
        protected string   proxyPw = string.Empty;
        protected string   proxyServer = string.Empty;
        protected string   proxyUser = string.Empty;
        protected string   registrationCode = string.Empty;
        protected string   registrationPw = string.Empty;
        protected string   registrationUser = string.Empty;
        protected bool     useProxy;
        protected bool     useRegCode = true;
        protected string   wsRelay = string.Empty;

        #endregion

        #region Properties

        /// <summary>
        /// UID has no RegistryValueInfo, so it is never written or read as a value. It only selects
        /// which uid's key is used.
        /// </summary>
        public int          UID { get; set; }

        [RegistryValueInfo("CerErrAction", ValueKind = RegistryValueKind.DWord)]
        [DefaultValue(CertErrorAction.accept)]
        [Description("Server Certificate error action")]
        public CertErrorAction CerErrAction { get { return cerErrAction; } set { cerErrAction = value; } }

        [RegistryValueInfo("ConnRetry", ValueKind = RegistryValueKind.DWord)]
        [DefaultValue(30)]
        [Description("Reconnection timeout (sec.)")]
        public int          ConnRetry { get { return connRetry; } set { connRetry = value; } }

        [RegistryValueInfo("Debug", ValueKind = RegistryValueKind.DWord)]
        [DefaultValue(false)]
        [Description("Enable Debug Mode")]
        public bool         Debug { get { return debug; } set { debug = value; } }

        [RegistryValueInfo("DhcpOpt", ValueKind = RegistryValueKind.DWord)]
        [DefaultValue(169)]
        [Description("Server Address DHCP Option Number")]
        public int          DhcpOpt { get { return dhcpOpt; } set { dhcpOpt = value; } }

        /// <summary>
        /// Enabled is stored with String kind, so saving writes it through ToNxcString instead of
        /// the integer string used for DWord booleans. Loading reads it back through rv.Boolean.
        /// </summary>
        [RegistryValueInfo("Enabled", ValueKind = RegistryValueKind.String)]
        [DefaultValue(true)]
        [Description("Enable telveNia Secure Management Agent")]
        public bool         Enabled { get { return enabled; } set { enabled = value; } }

        [RegistryValueInfo("FromDhcp", ValueKind = RegistryValueKind.DWord)]
        [DefaultValue(false)]
        [Description("Get Server Address from DHCP Option")]
        [Browsable(false)]
        public bool         FromDhcp { get { return fromDhcp; } set { fromDhcp = value; } }

        [RegistryValueInfo("FromDnsSrv", ValueKind = RegistryValueKind.DWord)]
        [DefaultValue(true)]
        [Description("Get Server Address from DNS SRV record")]
        public bool         FromDnsSrv { get { return fromDnsSrv; } set { fromDnsSrv = value; } }

        [RegistryValueInfo("KeepAlive", ValueKind = RegistryValueKind.DWord)]
        [DefaultValue(55)]
        [Description("Keepalive interval (sec.)")]
        public int          KeepAlive { get { return keepAlive; } set { keepAlive = value; } }

        [RegistryValueInfo("Port", ValueKind = RegistryValueKind.DWord)]
        [DefaultValue(443)]
        [Description("Port")]
        public int          Port { get { return port; } set { port = value; } }

        [RegistryValueInfo("ProxyPort", ValueKind = RegistryValueKind.DWord)]
        [DefaultValue(0)]
        [Description("Proxy Port")]
        public int          ProxyPort { get { return proxyPort; } set { proxyPort = value; } }

        [RegistryValueInfo("ProxyPw", ValueKind = RegistryValueKind.String)]
        [DefaultValue("")]
        [Description("Proxy Password")]
        public string       ProxyPw { get { return proxyPw; } set { proxyPw = value; } }

        [RegistryValueInfo("ProxyServer", ValueKind = RegistryValueKind.String)]
        [DefaultValue("")]
        [Description("Proxy Address")]
        public string       ProxyServer { get { return proxyServer; } set { proxyServer = value; } }

        [RegistryValueInfo("ProxyUser", ValueKind = RegistryValueKind.String)]
        [DefaultValue("")]
        [Description("Proxy Username")]
        public string       ProxyUser { get { return proxyUser; } set { proxyUser = value; } }

        [RegistryValueInfo("RegistrationCode", ValueKind = RegistryValueKind.String)]
        [DefaultValue("")]
        [Description("Registration Code")]
        public string       RegistrationCode { get { return registrationCode; } set { registrationCode = value; } }

        [RegistryValueInfo("RegistrationPw", ValueKind = RegistryValueKind.String)]
        [DefaultValue("")]
        [Description("Registration Password")]
        public string       RegistrationPw { get { return registrationPw; } set { registrationPw = value; } }

        [RegistryValueInfo("RegistrationUser", ValueKind = RegistryValueKind.String)]
        [DefaultValue("")]
        [Description("Registration Username")]
        public string       RegistrationUser { get { return registrationUser; } set { registrationUser = value; } }

        [RegistryValueInfo("UseProxy", ValueKind = RegistryValueKind.DWord)]
        [DefaultValue(false)]
        [Description("Use Proxy Server")]
        public bool         UseProxy { get { return useProxy; } set { useProxy = value; } }

        [RegistryValueInfo("UseRegCode", ValueKind = RegistryValueKind.DWord)]
        [DefaultValue(true)]
        [Description("Get Server Address from DNS SRV record")]
        public bool         UseRegCode { get { return useRegCode; } set { useRegCode = value; } }

        [RegistryValueInfo("WSRelay", ValueKind = RegistryValueKind.String)]
        [DefaultValue("")]
        [Description("Server Address")]
        public string       WSRelay { get { return wsRelay; } set { wsRelay = value; } }

        #endregion

        #region Constructors

        /// <summary>
        /// UID stays 0 here, so SaveToDatabase called without a uid returns false until UID is set.
        /// </summary>
        public CloudAgentSettings() : base()
        {

        }

        public CloudAgentSettings(int uid) : base()
        {
            UID = uid;
        }

        #endregion

        #region Methods

        public object Clone()
        {
            // Every property is copied, including UID, so a clone compares equal to its source
            // until one of them is edited.
            return new CloudAgentSettings()
            {
                UID                 = UID,

                Enabled             = Enabled,

                FromDnsSrv          = FromDnsSrv,
                WSRelay             = WSRelay,
                Port                = Port,

                CerErrAction        = CerErrAction,

                UseProxy            = UseProxy,
                ProxyServer         = ProxyServer,
                ProxyPort           = ProxyPort,
                ProxyUser           = ProxyUser,
                ProxyPw             = ProxyPw,
                KeepAlive           = KeepAlive,
                ConnRetry           = ConnRetry,

                UseRegCode          = UseRegCode,
                Debug               = Debug,
                FromDhcp            = FromDhcp,
                DhcpOpt             = DhcpOpt,
                RegistrationCode    = RegistrationCode,
                RegistrationUser    = RegistrationUser,
                RegistrationPw      = RegistrationPw
            };
        }

        public override bool Equals(object obj)
        {
            // Null and objects of other types are unequal. The rest is delegated to the typed
            // overload.
            if (ReferenceEquals(obj, null) || obj is CloudAgentSettings == false)
                return false;
            return Equals(obj as CloudAgentSettings);
        }

        public bool Equals(CloudAgentSettings other)
        {
            if (other == null)
                return false;

            // WSRelay, ProxyServer, ProxyUser and RegistrationUser are compared ignoring case.
            // ProxyPw, RegistrationCode and RegistrationPw must match exactly.
            bool r = UID.Equals(other.UID) &&

                     Enabled.Equals(other.Enabled) &&

                     FromDnsSrv.Equals(other.FromDnsSrv) && WSRelay.EqualsIgnoreCase(other.WSRelay) && Port.Equals(other.Port) &&

                     CerErrAction.Equals(other.CerErrAction) &&

                     UseProxy.Equals(other.UseProxy) && ProxyServer.EqualsIgnoreCase(other.ProxyServer) &&
                     ProxyPort.Equals(other.ProxyPort) && ProxyUser.EqualsIgnoreCase(other.ProxyUser) && ProxyPw.Equals(other.ProxyPw) &&
                     KeepAlive.Equals(other.KeepAlive) && ConnRetry.Equals(other.ConnRetry) &&

                     UseRegCode.Equals(other.UseRegCode) && Debug.Equals(other.Debug) && FromDhcp.Equals(other.fromDhcp) && DhcpOpt.Equals(other.DhcpOpt);

            // Registration fields are checked only after everything else matches, so both sides
            // already share the same UseRegCode. Only the credential set for that mode is
            // compared: with UseRegCode true, two settings differing only in RegistrationUser are
            // equal.
            if (r)
            {
                if (UseRegCode)
                    r &= RegistrationCode.Equals(other.RegistrationCode);
                else
                    r &= RegistrationUser.EqualsIgnoreCase(other.RegistrationUser) && RegistrationPw.Equals(other.RegistrationPw);
            }

            return r;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool SaveToDatabase(int uid = -1)
        {
            // A non-positive uid argument falls back to UID. For example, settings loaded for uid
            // 7 and saved with SaveToDatabase() write to 7, while SaveToDatabase(9) writes to 9
            // without changing UID.
            if (uid <= 0)
            {
                if (UID <= 0)
                    return false;
                uid = UID;
            }

            try
            {
                // The key is opened with create set to true, and a non-positive handle is treated
                // as failure.
                int key = DBRegHelper.OpenRegKey(uid, REGKEY_PATH, true);
                if (key <= 0)
                    return false;

                // Properties without RegistryValueInfo, such as UID, are skipped, and so are
                // properties whose current value is null.
                foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this))
                {
                    object value = null;

                    RegistryValueInfoAttribute attr = pd.Attributes[typeof(RegistryValueInfoAttribute)] as RegistryValueInfoAttribute;
                    if (attr == null)
                        continue;
                    if ((value = pd.GetValue(this)) == null)
                        continue;

                    int parentKey = -1;
                    // A non-empty KeyPath places the value in a subkey under REGKEY_PATH. If that
                    // subkey cannot be opened, the handle stays non-positive and the value is
                    // written to the main key instead.
                    if (!attr.KeyPath.IsEmpty())
                        parentKey = DBRegHelper.OpenRegKey(uid, Path.Combine(REGKEY_PATH, attr.KeyPath), true);

                    string strValue = string.Empty;
                    // Each supported type becomes a string. Booleans use ToIntString for DWord
                    // kind and ToNxcString otherwise. Ints use "D" format, so 443 becomes "443".
                    // Enums are written as their number when EnumAsInt32 is set or the kind is
                    // DWord, and as their name otherwise. Strings pass through unchanged.
                    if (pd.PropertyType == typeof(bool))
                        strValue = attr.ValueKind == RegistryValueKind.DWord ? ((bool)value).ToIntString() : ((bool)value).ToNxcString();
                    else if (pd.PropertyType == typeof(int))
                        strValue = ((int)value).ToString("D");
                    else if (pd.PropertyType.BaseType == typeof(Enum))
                        strValue = attr.EnumAsInt32 || attr.ValueKind == RegistryValueKind.DWord ? ((int)value).ToString("D") : value.ToString();
                    else if (pd.PropertyType == typeof(string))
                        strValue = value as string;

                    // SetRegValue receives the value kind together with the string form, for every
                    // kind.
                    DBRegHelper.SetRegValue(parentKey > 0 ? parentKey : key, attr.ValueKind, attr.ValueName, strValue); 
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and the method returns false. Values written before the
                // exception stay written.
                Log.LogException(ex, true);
            }

            return false;
        }

        /// <summary>
        /// Returns null when uid is not positive, when the key does not exist or when an exception
        /// occurs. Otherwise it returns a new instance with UID set and each stored value laid over
        /// the defaults.
        /// </summary>
        public static CloudAgentSettings LoadFromDatabase(int uid)
        {
            try
            {
                if (uid > 0)
                {
                    // The key is opened without create, so loading never adds a key for a uid that
                    // has no settings.
                    int key = DBRegHelper.OpenRegKey(uid, REGKEY_PATH, false);
                    if (key > 0)
                    {
                        CloudAgentSettings r = new CloudAgentSettings(uid);
                        foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(r))
                        {
                            // Read-only properties cannot be assigned through SetValue, so they
                            // are skipped.
                            if (pd.IsReadOnly)
                                continue;

                            RegistryValueInfoAttribute attr = pd.Attributes[typeof(RegistryValueInfoAttribute)] as RegistryValueInfoAttribute;
                            if (attr == null)
                                continue;

                            RegistryValue rv;
                            if (!attr.KeyPath.IsEmpty())
                            {
                                int parentKey = DBRegHelper.OpenRegKey(uid, Path.Combine(REGKEY_PATH, attr.KeyPath), false);
                                // As when saving, a subkey that cannot be opened falls back to the
                                // main key.
                                rv = DBRegHelper.GetRegValue(parentKey > 0 ? parentKey : key, attr.ValueName);
                            }
                            else
                                rv = DBRegHelper.GetRegValue(key, attr.ValueName);

                            // A missing value leaves the field initializer's default in place.
                            if (rv == null)
                                continue;

                            // Both handled kinds convert by the property type in the same way, and
                            // values of any other kind are left at their defaults. Enum.Parse
                            // ignores case and also accepts numeric strings, so a stored "0" or
                            // "accept" both give the same CerErrAction.
                            switch (attr.ValueKind)
                            {
                                case RegistryValueKind.String:
                                    if (pd.PropertyType == typeof(bool))            pd.SetValue(r, rv.Boolean);
                                    else if (pd.PropertyType == typeof(int))        pd.SetValue(r, rv.DWord);
                                    else if (pd.PropertyType.BaseType == typeof(Enum))
                                                                                    pd.SetValue(r, Enum.Parse(pd.PropertyType, rv.String, true));
                                    else if (pd.PropertyType == typeof(string))     pd.SetValue(r, rv.String);
                                    else if (pd.PropertyType == typeof(List<string>)) pd.SetValue(r, new List<string>(rv.MultiString));
                                    break;
                                case RegistryValueKind.DWord:
                                    if (pd.PropertyType == typeof(bool))            pd.SetValue(r, rv.Boolean);
                                    else if (pd.PropertyType == typeof(int))        pd.SetValue(r, rv.DWord);
                                    else if (pd.PropertyType.BaseType == typeof(Enum))
                                                                                    pd.SetValue(r, Enum.Parse(pd.PropertyType, rv.String, true));
                                    else if (pd.PropertyType == typeof(string))     pd.SetValue(r, rv.String);
                                    else if (pd.PropertyType == typeof(List<string>)) pd.SetValue(r, new List<string>(rv.MultiString));
                                    break;
                            }
                        }

                        // Values that were not found keep their defaults, so a key holding only
                        // Port still yields a complete settings object.
                        return r;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }

            return null;
        }

        public override string ToString()
        {
            // Only four fields are shown, so credentials never appear in this text. Doubled braces
            // print literal ones, for example "CloudAgentSettings {UID:7, Enabled:True, WSRelay:,
            // Port:443}".
            return string.Format("CloudAgentSettings {{UID:{0}, Enabled:{1}, WSRelay:{2}, Port:{3}}}", UID, Enabled, WSRelay, Port);
        }

        #endregion
    }
}
