using System;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Brimelio.Manager.Settings
{
    /// <summary>
    /// Process-wide web console settings. On Windows they are read from the 32-bit registry view
    /// under HKLM. Elsewhere they come from a JSON file whose property names match the registry
    /// value names, so both sources use one set of keys.
    /// </summary>
    public class WebConsoleSettings
    {
        /// <summary>
        /// A relative name, so it is resolved against the current working directory rather than the
        /// assembly's folder.
        /// </summary>
        public const string DEFAULT_FILEPATH = "WebConsoleSettings.json";
        public const string DEFAULT_OUT_FILEPATH = "WebConsoleSettings.json";

        // Registry keys
        private const string REG_MGR_WEB_CONSOLE_KEY    = @"SOFTWARE\telveNia\MgrWebConsole";
        private const string REG_VERSION                = "WebConsolePackage";
        private const string REG_MGR_HOST   = "WebMgrHost";
        private const string REG_MGR_PORT       = "WebMgrPort";
        private const string REG_VNC_PORT       = "WebVncSitePort";
        private const string REG_ADDR_LOCKOUT_TIME  = "WebAddressLockoutTime";
        private const string REG_USER_LOCKOUT_TIME  = "WebUserLockoutTime";
        private const string REG_MAX_FAILED_FROM_ADDR   = "WebMaxFailedAttemptsFromAddress";
        private const string REG_MAX_FAILED_WITH_NAME   = "WebMaxFailedAttemptsWithName";
        private const string REG_PRIV_ACTIVITY_TIMEOUT  = "WebPrivateActivityTimeout";
        private const string REG_PUB_ACTIVITY_TIMEOUT   = "WebPublicActivityTimeout";

        // Default values
        private const string DEF_VERSION            = "1.0.0.0";
        private const string DEF_MGR_HOST   = "localhost";
        private const int DEF_MGR_PORT          = 11132;
        private const int DEF_VNC_PORT          = 5900;
        /// <summary>
        /// In milliseconds: 1000 * 60 = 60000, one minute.
        /// </summary>
        private const int DEF_ADDR_LOCKOUT_TIME = 1000 * 60;
        private const int DEF_USER_LOCKOUT_TIME = 1000 * 60;
        private const int DEF_MAX_FAILED_FROM_ADDR  = 10;
        private const int DEF_MAX_FAILED_WITH_NAME  = 5;
        /// <summary>
        /// The activity timeouts are in seconds, unlike the lockout times above.
        /// </summary>
        private const int DEF_PRIV_ACTIVITY_TIMEOUT = 30;
        private const int DEF_PUB_ACTIVITY_TIMEOUT  = 5;

        /// <summary>
        /// Kept out of the JSON so a written file never carries this flag. Only LoadJson sets it.
        /// </summary>
        [JsonIgnore]
        public bool LoadedFromJson { get; protected set; } = false;

        /// <summary>
        /// Singleton accessor property.
        /// </summary>
        protected static WebConsoleSettings instance = null;
        public static WebConsoleSettings Instance
        {
            get
            {
                // The first access creates and loads the object. Load logs and swallows every
                // exception, so this never throws but may return defaults.
                if (instance == null)
                {
                    instance = new WebConsoleSettings();
                    instance.Load();
                }
                return instance;
            }
        }

        /// <summary>
        /// Web console package version.
        /// </summary>
        [JsonProperty(REG_VERSION)]
        [DefaultValue(DEF_VERSION)]
        public string Version { get; set; } = DEF_VERSION;

        /// <summary>
        /// telveNia mgr console host IP.
        /// </summary>
        [JsonProperty(REG_MGR_HOST)]
        [DefaultValue(DEF_MGR_HOST)]
        public string MgrHost { get; set; } = DEF_MGR_HOST;

        /// <summary>
        /// telveNia mgr console host port number.
        /// </summary>
        [JsonProperty(REG_MGR_PORT)]
        [DefaultValue(DEF_MGR_PORT)]
        public int MgrPort { get; set; } = DEF_MGR_PORT;

        /// <summary>
        /// VNC site WebSocket port number.
        /// </summary>
        [JsonProperty(REG_VNC_PORT)]
        [DefaultValue(DEF_VNC_PORT)]
        public int VncPort { get; set; } = DEF_VNC_PORT;

        /// <summary>
        /// Length of time in milliseconds to lockout users from the same endpoint address making too many failed attempts.
        /// </summary>
        [JsonProperty(REG_ADDR_LOCKOUT_TIME)]
        [DefaultValue(DEF_ADDR_LOCKOUT_TIME)]
        public int AddressLockoutTime { get; set; } = DEF_ADDR_LOCKOUT_TIME;

        /// <summary>
        /// Length of time in milliseconds to lockout users with the same username making too many failed attempts.
        /// </summary>
        [JsonProperty(REG_USER_LOCKOUT_TIME)]
        [DefaultValue(DEF_USER_LOCKOUT_TIME)]
        public int UserLockoutTime { get; set; } = DEF_USER_LOCKOUT_TIME;

        /// <summary>
        /// The number of failed authentication attempts allowed from the same address within one minute before an address lockout is triggered.
        /// </summary>
        [JsonProperty(REG_MAX_FAILED_FROM_ADDR)]
        [DefaultValue(DEF_MAX_FAILED_FROM_ADDR)]
        public int MaxFailedAttemptsFromAddress { get; set; } = DEF_MAX_FAILED_FROM_ADDR;

        /// <summary>
        /// The number of failed authentication attempts allowed from the same username within one minute before a username lockout is triggered.
        /// </summary>
        [JsonProperty(REG_MAX_FAILED_WITH_NAME)]
        [DefaultValue(DEF_MAX_FAILED_WITH_NAME)]
        public int MaxFailedAttemptsWithName { get; set; } = DEF_MAX_FAILED_WITH_NAME;

        /// <summary>
        /// Timeout in seconds before the websocket connection is established.
        /// </summary>
        [JsonProperty(REG_PRIV_ACTIVITY_TIMEOUT)]
        [DefaultValue(DEF_PRIV_ACTIVITY_TIMEOUT)]
        public int PrivateActivityTimeout { get; set; } = DEF_PRIV_ACTIVITY_TIMEOUT;

        /// <summary>
        /// Timeout in seconds before an unauthenticated connection to the mgr console is dropped.  0 for no timeout.
        /// </summary>
        [JsonProperty(REG_PUB_ACTIVITY_TIMEOUT)]
        [DefaultValue(DEF_PUB_ACTIVITY_TIMEOUT)]
        public int PublicActivityTimeout { get; set; } = DEF_PUB_ACTIVITY_TIMEOUT;

        /// <summary>
        /// Named constructor. Use Instance property. WebConsoleSettings.Instance.
        /// </summary>
        protected WebConsoleSettings() { }

        /// <summary>
        /// Load the settings from the registry.  On other platforms the default JSON file is loaded.
        /// </summary>
        public void Load()
        {
            try
            {
               if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // Registry32 makes a 64-bit process read the same key a 32-bit installer
                    // wrote. A missing key leaves every property at its default.
                    using (RegistryKey mgrConsoleKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_MGR_WEB_CONSOLE_KEY))
                    {
                        if (mgrConsoleKey != null)
                        {
                            // GetValue's default applies only when a value is absent. A value
                            // stored with another type makes the cast throw. Properties assigned
                            // before it keep their registry values, and the rest keep what they
                            // held.
                            Version = (string)mgrConsoleKey.GetValue(REG_VERSION, DEF_VERSION);
                            MgrHost = (string)mgrConsoleKey.GetValue(REG_MGR_HOST, DEF_MGR_HOST);
                            MgrPort = (int)mgrConsoleKey.GetValue(REG_MGR_PORT, DEF_MGR_PORT);
                            VncPort = (int)mgrConsoleKey.GetValue(REG_VNC_PORT, DEF_VNC_PORT);

                            AddressLockoutTime      = (int)mgrConsoleKey.GetValue(REG_ADDR_LOCKOUT_TIME, DEF_ADDR_LOCKOUT_TIME);
                            UserLockoutTime         = (int)mgrConsoleKey.GetValue(REG_USER_LOCKOUT_TIME, DEF_USER_LOCKOUT_TIME);
                            MaxFailedAttemptsFromAddress    = (int)mgrConsoleKey.GetValue(REG_MAX_FAILED_FROM_ADDR, DEF_MAX_FAILED_FROM_ADDR);
                            MaxFailedAttemptsWithName       = (int)mgrConsoleKey.GetValue(REG_MAX_FAILED_WITH_NAME, DEF_MAX_FAILED_WITH_NAME);
                            PrivateActivityTimeout          = (int)mgrConsoleKey.GetValue(REG_PRIV_ACTIVITY_TIMEOUT, DEF_PRIV_ACTIVITY_TIMEOUT);
                            PublicActivityTimeout           = (int)mgrConsoleKey.GetValue(REG_PUB_ACTIVITY_TIMEOUT, DEF_PUB_ACTIVITY_TIMEOUT);
                        }
                    }
                }
                else
                {
                    // On OSs other than windows, load from json file ...
                    WebConsoleSettings jsonWebConsoleSettings = WebConsoleSettings.LoadJson();
                    // LoadJson returns a fresh default object rather than null when the file is
                    // missing or unreadable, so the copy below then resets every property to its
                    // default.
                    if (jsonWebConsoleSettings != null)
                    {
                        // Auto-property values live in hidden backing fields. Copying every
                        // instance field, public and non-public, therefore copies every property,
                        // LoadedFromJson included, and also any field added later.
                        foreach (FieldInfo fi in this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
                        {
                            fi.SetValue(this, fi.GetValue(jsonWebConsoleSettings));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logging.ConsoleLog.LogException(e);
            }
        }

        /// <summary>
        /// Create a WebConsoleSettings object from a JSON file.
        /// </summary>
        /// <param name="filepath"></param>
        public static WebConsoleSettings LoadJson(string filepath = "")
        {
            WebConsoleSettings newWebConsoleSettings = null;
            // A null, empty or blank path falls back to the default file name.
            if (string.IsNullOrWhiteSpace(filepath))
                filepath = DEFAULT_FILEPATH;
            try
            {
                if (File.Exists(filepath))
                {
                    string sJson = File.ReadAllText(filepath);
                    // Parsing first rejects text that is not a JSON object. The exception is
                    // caught below, and a default object is returned.
                    JObject settingsObject = JObject.Parse(sJson);
                    if (settingsObject != null)
                    {
                        // Keys absent from the file keep their initializer defaults. Json.NET
                        // falls back to the non-public default constructor here.
                        newWebConsoleSettings = JsonConvert.DeserializeObject<WebConsoleSettings>(sJson, new JsonSerializerSettings() { Formatting = Formatting.Indented, ContractResolver = new Brimelio.Manager.Settings.SettingsFileContractResolver() });
                        if (newWebConsoleSettings != null)
                            newWebConsoleSettings.LoadedFromJson = true;
                        return newWebConsoleSettings;
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Log.LogException(ex, true, "Failed to load JSON settings file. '$" + filepath + "'");
            }
            // Never null on this path: a missing or bad file yields an all-default object with
            // LoadedFromJson false.
            return new WebConsoleSettings();
        }

        /// <summary>
        /// Save the current object into JSON.
        /// </summary>
        public string ToJson()
        {
            try
            {
                return JsonConvert.SerializeObject(this, new JsonSerializerSettings() { Formatting = Formatting.Indented, ContractResolver = new Brimelio.Manager.Settings.SettingsFileContractResolver() });
            }
            catch (Exception ex)
            {
                Logging.Log.LogException(ex, true, "Failed to serialize.");
            }
            // An empty object, which LoadJson would read back as all defaults.
            return "{}";
        }
    }
}
