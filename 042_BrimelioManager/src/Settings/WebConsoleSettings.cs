using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Settings
{
    /// <summary>
    /// This class contains all the settings to control the Manager Web Console.
    /// </summary>
    public class WebConsoleSettings
    {
        /// <summary>
        /// Default input path for LoadJson; a relative name, so it resolves against the process's
        /// current working directory rather than the assembly folder.
        /// </summary>
        public const string DEFAULT_FILEPATH = "WebConsoleSettings.json";
        /// <summary>
        /// Output path for a written settings file; it holds the same name as the input path, so
        /// writing there replaces the file LoadJson reads.
        /// </summary>
        public const string DEFAULT_OUT_FILEPATH = "WebConsoleSettings.json";

        // The property, version of the Manager Web Console package
        private const string REG_MGR_WEB_CONSOLE_KEY = @"SOFTWARE\telveNia\MgrWebConsole";
        // Do NOT change this... WDIM and other software REQUIRES that this name stays "WebConsolePackage" to function
        private const string REG_VERSION = "WebConsolePackage";
        /// <summary>
        /// Used both as the property initializer and as the registry fallback, so a missing value
        /// and a fresh instance report the same version.
        /// </summary>
        private const string DEF_VERSION = "1.0.0.0";

        // The property, host address to use by the Manager Web Console to connect to the Manager
        private const string REG_MGR_HOST = "WebMgrHost";
        /// <summary>
        /// The Web Console reaches the Manager on the same machine, so the default host is the
        /// loopback name.
        /// </summary>
        private const string DEF_MGR_HOST = "localhost";

        // The property, port to use by the Manager Web Console to connect to the Manager
        private const string REG_MGR_PORT = "WebMgrPort";
        /// <summary>
        /// Fallback Manager port when neither the registry nor the JSON file gives one.
        /// </summary>
        private const int DEF_MGR_PORT = 11132;

        // The property, port to use by the Manager Web Console to connect to VNC
        private const string REG_VNC_PORT = "WebVncSitePort";
        /// <summary>
        /// Fallback VNC port used when the registry value or JSON key is absent.
        /// </summary>
        private const int DEF_VNC_PORT = 5900;

        // The property, multiplier that determines the lockout time based on the number of failed login attempts from a single web address
        private const string REG_ADDR_LOCKOUT_TIME = "WebAddressLockoutTime";
        /// <summary>
        /// Multiplier for address lockouts; no unit is stated here, and callers decide how it
        /// scales with failed attempts.
        /// </summary>
        private const int DEF_ADDR_LOCKOUT_TIME = 60000;

        // The property, multiplier that determines the lockout time based on the number of failed login attempts with a single username from any address
        private const string REG_USER_LOCKOUT_TIME = "WebUserLockoutTime";
        /// <summary>
        /// Same default as the address multiplier, so user and address lockouts grow at the same
        /// rate unless configured otherwise.
        /// </summary>
        private const int DEF_USER_LOCKOUT_TIME = 60000;

        // The property, the max number of failed login attempts from a single web address before the time multiplier is increased
        private const string REG_MAX_FAILED_FROM_ADDR = "WebMaxFailedAttemptsFromAddress";
        /// <summary>
        /// Failed attempts from one address allowed before the multiplier steps up.
        /// </summary>
        private const int DEF_MAX_FAILED_FROM_ADDR = 10;

        // The property, the max number of failed login attempts with a single username from any address before the time multiplier is increased
        private const string REG_MAX_FAILED_WITH_NAME = "WebMaxFailedAttemptsWithName";
        /// <summary>
        /// Lower than the per-address limit, so attempts on one username trip the lockout sooner
        /// than attempts from one address.
        /// </summary>
        private const int DEF_MAX_FAILED_WITH_NAME = 5;

        // The property, the amount of time in minutes that the Manager Web Console private view will stay logged in after there is no user activity
        private const string REG_PRIV_ACTIVITY_TIMEOUT = "WebPrivateActivityTimeout";
        /// <summary>
        /// Idle timeout in minutes for the private view.
        /// </summary>
        private const int DEF_PRIV_ACTIVITY_TIMEOUT = 30;

        // The property, the amount of time in minutes that the Manager Web Console public view will stay logged in after there is no user activity
        private const string REG_PUB_ACTIVITY_TIMEOUT = "WebPublicActivityTimeout";
        /// <summary>
        /// Idle timeout in minutes for the public view; shorter than the private view's 30 minutes.
        /// </summary>
        private const int DEF_PUB_ACTIVITY_TIMEOUT = 5;


        /// <summary>
        /// The singleton
        /// </summary>
        protected static WebConsoleSettings instance;
        
        /// <summary>
        /// Flag indicating this settings was loaded from JSON and NOT generated as the default (no JSON file at the time)
        /// </summary>
        [JsonIgnore]
        public bool LoadedFromJson { get; protected set; }

        /// <summary>
        /// Gets the IWebConsoleSettings singleton instance.
        /// </summary>	
        public static WebConsoleSettings Instance
        {
            // Lazy singleton with no lock; two threads reaching this first at the same time can
            // each build and load an instance.
            get
            {
                // Only the first access reads the registry or JSON; later changes to that source
                // are not seen until Load is called again.
                if (instance == null)
                {
                    // The constructor only sets defaults, so the instance holds defaults until
                    // Load finishes.
                    instance = new WebConsoleSettings();
                    // Load catches its own exceptions, so a failed read leaves the defaults in
                    // place rather than making Instance throw.
                    instance.Load();
                }

                // Never null once the getter has run, because the instance is built before it is
                // returned.
                return instance;
            }
        }

        /// <summary>
        /// Version of the Manager Web Console package
        /// </summary>
        [DefaultValue(DEF_VERSION)]
        [JsonProperty(REG_VERSION)]
        public string Version { get; set; } = DEF_VERSION;

        /// <summary>
        /// Address to use by the Manager Web Console to connect to the Manager on the same machine
        /// </summary>
        [DefaultValue(DEF_MGR_HOST)]
        [JsonProperty(REG_MGR_HOST)]
        public string MgrHost { get; set; } = DEF_MGR_HOST;

        /// <summary>
        /// Port to use by the Manager Web Console to connect to the Manager on the same machine
        /// </summary>
        [DefaultValue(DEF_MGR_PORT)]
        [JsonProperty(REG_MGR_PORT)]
        public int MgrPort { get; set; } = DEF_MGR_PORT;

        /// <summary>
        /// Port to use by the Manager Web Console to connect to the VNC site on remote thin thin clients
        /// </summary>
        [DefaultValue(DEF_VNC_PORT)]
        [JsonProperty(REG_VNC_PORT)]
        public int VncPort { get; set; } = DEF_VNC_PORT;

        /// <summary>
        /// Multiplier that determines the lockout time based on the number of failed login attempts from a single web address
        /// </summary>
        [DefaultValue(DEF_ADDR_LOCKOUT_TIME)]
        [JsonProperty(REG_ADDR_LOCKOUT_TIME)]
        public int AddressLockoutTime { get; set; } = DEF_ADDR_LOCKOUT_TIME;

        /// <summary>
        /// Multiplier that determines the lockout time based on the number of failed login attempts with a single username from any address
        /// </summary>
        [DefaultValue(DEF_USER_LOCKOUT_TIME)]
        [JsonProperty(REG_USER_LOCKOUT_TIME)]
        public int UserLockoutTime { get; set; } = DEF_USER_LOCKOUT_TIME;

        /// <summary>
        /// The max number of failed login attempts from a single web address before the time multiplier is increased
        /// </summary>
        [DefaultValue(DEF_MAX_FAILED_FROM_ADDR)]
        [JsonProperty(REG_MAX_FAILED_FROM_ADDR)]
        public int MaxFailedAttemptsFromAddress { get; set; } = DEF_MAX_FAILED_FROM_ADDR;

        /// <summary>
        /// The max number of failed login attempts with a single username from any address before the time multiplier is increased
        /// </summary>
        [DefaultValue(DEF_MAX_FAILED_WITH_NAME)]
        [JsonProperty(REG_MAX_FAILED_WITH_NAME)]
        public int MaxFailedAttemptsWithName { get; set; } = DEF_MAX_FAILED_WITH_NAME;
        
        /// <summary>
        /// The amount of time in minutes that the Manager Web Console private view will stay logged in after there is no user activity
        /// </summary>
        [DefaultValue(DEF_PRIV_ACTIVITY_TIMEOUT)]
        [JsonProperty(REG_PRIV_ACTIVITY_TIMEOUT)]
        public int PrivateActivityTimeout { get; set; } = DEF_PRIV_ACTIVITY_TIMEOUT;

        /// <summary>
        /// The amount of time in minutes that the Manager Web Console public view will stay logged in after there is no user activity
        /// </summary>
        [DefaultValue(DEF_PUB_ACTIVITY_TIMEOUT)]
        [JsonProperty(REG_PUB_ACTIVITY_TIMEOUT)]
        public int PublicActivityTimeout { get; set; } = DEF_PUB_ACTIVITY_TIMEOUT;


        /// <summary>
        /// WebConsoleSettings constructor
        /// </summary>
        protected WebConsoleSettings() { }

        /// <summary>
        /// Loads the Manager Web Console settings
        /// </summary>
        public void Load()
        {
            // Any failure, such as a registry value of an unexpected type, is logged and
            // swallowed; properties set before the failure keep their new values and the rest keep
            // earlier ones.
            try
            {
                // Only supports loading Web Console settings from registry for Windows
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // Reads the 32-bit registry view, so on a 64-bit OS the key is looked up under
                    // the WOW6432Node redirect. Opened read-only.
                    using (RegistryKey settingsKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                        RegistryView.Registry32).OpenSubKey(REG_MGR_WEB_CONSOLE_KEY, false))
                    {
                        // A missing key leaves every property at its current value, so the JSON
                        // file is not tried either on Windows.
                        if (settingsKey == null)
                        {
                            // Exiting here skips the JSON branch; on Windows the registry is the
                            // only source.
                            return;
                        }

                        // GetValue returns the supplied default when a value name is missing. The
                        // casts expect a REG_SZ here and REG_DWORD values for the integers; any
                        // other type throws and lands in the catch.
                        Version = (string)settingsKey.GetValue(REG_VERSION, DEF_VERSION);
                        MgrHost = (string)settingsKey.GetValue(REG_MGR_HOST, DEF_MGR_HOST);
                        // A port stored as a string instead of a DWORD makes this cast throw,
                        // which ends the load at this line.
                        MgrPort = (int)settingsKey.GetValue(REG_MGR_PORT, DEF_MGR_PORT);
                        VncPort = (int)settingsKey.GetValue(REG_VNC_PORT, DEF_VNC_PORT);
                        AddressLockoutTime = (int)settingsKey.GetValue(REG_ADDR_LOCKOUT_TIME, DEF_ADDR_LOCKOUT_TIME);
                        UserLockoutTime = (int)settingsKey.GetValue(REG_USER_LOCKOUT_TIME, DEF_USER_LOCKOUT_TIME);
                        MaxFailedAttemptsFromAddress = (int) settingsKey.GetValue(REG_MAX_FAILED_FROM_ADDR, DEF_MAX_FAILED_FROM_ADDR);
                        MaxFailedAttemptsWithName = (int)settingsKey.GetValue(REG_MAX_FAILED_WITH_NAME, DEF_MAX_FAILED_WITH_NAME);
                        PrivateActivityTimeout = (int)settingsKey.GetValue(REG_PRIV_ACTIVITY_TIMEOUT, DEF_PRIV_ACTIVITY_TIMEOUT);
                        PublicActivityTimeout = (int)settingsKey.GetValue(REG_PUB_ACTIVITY_TIMEOUT, DEF_PUB_ACTIVITY_TIMEOUT);
                    }

                    // On Windows the registry path always ends the method, so LoadedFromJson stays
                    // false for registry-loaded settings.
                    return;
                }

                // Load Manager Web Console settings from JSON file
                WebConsoleSettings other = LoadJson();
                // LoadJson never returns null in the shown code, so on failure this copies a
                // default instance over the current values.
                if (other != null)
                {
                    // Set the fields of this instance to the values of the fields from the other instance
                    FieldInfo[] fieldInfoAry = GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

                    foreach (FieldInfo fieldInfo in fieldInfoAry)
                    {
                        // Copies instance fields, including the compiler-generated backing fields
                        // of the auto-properties, so every property and LoadedFromJson move across
                        // from the loaded instance.
                        fieldInfo.SetValue(this, fieldInfo.GetValue(other));
                    }
                }
            }
            catch (Exception e)
            {
                ConsoleLog.LogException(e, false);
            }
        }

        /// <summary>
        /// Gets an instance of JsonWebConsoleSettings based on a JSON settings file.
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns>JsonWebConsoleSettings</returns>
        public static WebConsoleSettings LoadJson(string filepath = "")
        {
            // A local that hides the static singleton field of the same name; assigning it does
            // not change the singleton.
            WebConsoleSettings instance = null;

            // Null, empty and whitespace-only paths all fall back to the default file name.
            if (filepath.IsStrEmpty())
            {
                // Relative path, so where the file is found depends on the current working
                // directory.
                filepath = DEFAULT_FILEPATH;
            }

            // Errors while reading or parsing are logged with a full stack trace, and a default
            // instance is returned so callers always get an object.
            try
            {
                // A missing file is not an error: it falls through to the default instance with
                // LoadedFromJson left false.
                if (System.IO.File.Exists(filepath))
                {
                    // Reads the whole file into memory before parsing.
                    string json = System.IO.File.ReadAllText(filepath);

                    // JObject.Parse throws on malformed JSON or a non-object root, which sends
                    // malformed files to the catch. Its result is not reused, so the text is
                    // parsed twice.
                    if (Newtonsoft.Json.Linq.JObject.Parse(json) != null)
                    {
                        // JSON keys are the registry value names from the JsonProperty attributes;
                        // keys missing from the file keep the property initializer defaults.
                        instance = JsonConvert.DeserializeObject<WebConsoleSettings>(json,
                            new JsonSerializerSettings
                            {
                                Formatting = Formatting.Indented,
                                ContractResolver = new SettingsFileContractResolver(),
                            });
                        
                        // The null check guards the flag write; DeserializeObject can return null,
                        // for example for a literal null document.
                        if(instance != null)
                        {
                            // Marks that the values came from a file and not from the built-in
                            // defaults; JsonIgnore keeps this flag out of the file itself.
                            instance.LoadedFromJson = true;
                        }

                        // Returns even when the value is null, so this is the one path where the
                        // result may be null.
                        return instance;
                    }
                }
            }
            catch (Exception e)
            {
                // Includes the path in the message so a bad file can be located from the log.
                Log.LogException(e, true, $"Failed to load JSON settings file. '{filepath}'");
            }

            // Reached when the file is absent or loading threw; the instance has default values
            // and LoadedFromJson false.
            return new WebConsoleSettings();
        }

        /// <summary>
        /// Gets a JSON version of this IWebConsoleSettings instance
        /// </summary>
        public string ToJson()
        {
            // Serialization errors are logged and turned into an empty JSON object, so callers
            // always receive valid JSON.
            try
            {
                // Uses the same contract resolver as LoadJson, so written keys match the keys read
                // back.
                return JsonConvert.SerializeObject(this,
                    new JsonSerializerSettings
                    {
                        Formatting = Formatting.Indented,
                        ContractResolver = new SettingsFileContractResolver(),
                    });
            }
            catch (Exception e)
            {
                // Logged with the full stack trace; the caller sees only the empty-object result.
                Log.LogException(e, true, "Failed to serialize.");
            }

            // Empty object; loading it back yields an instance with all defaults.
            return "{}";
        }
    }
}
