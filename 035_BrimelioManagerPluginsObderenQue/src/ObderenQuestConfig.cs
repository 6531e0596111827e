/*
 * Creates and edits vWorkspace connections for a device identified by uid, keeping each
 * connection's settings as registry values under its connection key. New and Edit show
 * QuestConfigForm; on OK they delete the stored connection and call Save with the form's
 * VworkspaceSettings. Load and Save walk the settings' properties through TypeDescriptor, and each
 * property's type and RegistryValueInfoAttribute pick how it is read or written. Save also records
 * the start, properties and delete commands, each running PNRDP_EXE_PATH with the quoted
 * connection name. The remaining interface members forward to the NxcLinuxConsolePlugin base.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;
using Brimelio.Manager.NxcApi;
using Brimelio.Manager.Console;
using Brimelio.Manager.Client;

namespace Brimelio.Manager.Plugins.ObderenQuestPlugin
{
    /// <summary>
    /// Registry helpers from the base return integer key handles, and every caller here treats only
    /// a handle above zero as an opened key.
    /// </summary>
    public class ObderenQuestConfig : NxcLinuxConsolePlugin, IMgrConsolePlugin
    {
        /// <summary>
        /// The constructor passes PLUGIN_NAME and NXC_TYPE to the base. GetPluginName also reports
        /// PLUGIN_NAME.
        /// </summary>
        public const string PLUGIN_NAME = "ObderenQuestConfig";
        public const string NXC_TYPE = "PNRDP";
        /// <summary>
        /// Written as StartExe, PropertiesExe and DeleteExe for every saved connection.
        /// </summary>
        public const string PNRDP_EXE_PATH = "/usr/X11R6/ProvisionNetworks/_AppPortal";

        #region ObderenQuestConfig Construction

        public ObderenQuestConfig()
        {
            base.SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
        }

        #endregion

        #region ObderenQuestConfig Members Related To IMgrConsolePlugin

        public string GetPluginName()
        {
            return PLUGIN_NAME;
        }
        
        public string GetDescription()
        {
            return "Quest vWorkspace client";
        }

        public Image GetIcon(MgrConsolePluginIconType type)
        {
            Image img = null;

            // Only ALT_LARGE selects quest32_alt; every other icon type gets quest32.
            if (type == MgrConsolePluginIconType.ALT_LARGE)
            {
                img = Properties.Resources.quest32_alt;
            }
            else
            {
                img = Properties.Resources.quest32;
            }

            return img;
        }

        /// <summary>
        /// Shows the form for a fresh connection. Any dialog result other than OK writes nothing.
        /// </summary>
        public void New(IMgrConsole console, int uid)
        {
            QuestConfigForm config = new QuestConfigForm(this, uid);

            if (DialogResult.OK == config.ShowDialog(console))
            {
                // Deleting any stored connection with the same name first makes the save replace
                // it, so values from the earlier connection cannot remain beside the new ones.
                base.Delete(uid, config.Settings.ConnectionName);
                Save(uid, config.Settings);
            }
        }

        /// <summary>
        /// Returns the QName of the device's config group, or an empty string when ConfigGroup_Get
        /// returns null.
        /// </summary>
        private string GetClientName(int uid)
        {
            ConfigGroup g = base.Remoting.ConfigGroup_Get(uid);

            if (g != null)
            {
                return g.QName;
            }

            return "";
        }

        /// <summary>
        /// Loads the named connection, shows it in the form, and rewrites it only when the user
        /// confirms with OK and the form reports changed values.
        /// </summary>
        public void Edit(IMgrConsole console, int uid, string name)
        {
            VworkspaceSettings settings = Load(uid, name);

            if (settings != null)
            {
                QuestConfigForm config = new QuestConfigForm(this, uid, settings);

                if (DialogResult.OK == config.ShowDialog(console))
                {
                    if (config.ValuesChanged)
                    {
                        // The old name is deleted rather than the form's name, so a renamed
                        // connection loses its previous key before Save writes one under the new
                        // name.
                        base.Delete(uid, name);
                        Save(uid, config.Settings);

                        // Reached only after a change, so confirming an unchanged form leaves both
                        // the registry and the config UUID as they were.
                        RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
                    }
                }
            }
        }

        /// <summary>
        /// Starts from a new instance named name, so any value that is absent keeps its field
        /// default. It returns that instance even when nothing could be read.
        /// </summary>
        private VworkspaceSettings Load(int uid, string name)
        {
            int conkey = -1;
            int appkey = -1;
            RegistryValueInfoAttribute attr = null;
            RegistryValue value = null;
            VworkspaceSettings settings = new VworkspaceSettings(name);

            // A connection handle of zero or below skips every read, giving back default settings
            // with only ConnectionName set.
            if (0 < (conkey = base.OpenConnectionKey(uid, name, false)))
            {
                foreach (PropertyDescriptor desc in TypeDescriptor.GetProperties(settings))
                {
                    // Read-only properties cannot be set, so they are skipped.
                    if (!desc.IsReadOnly)
                    {
                        if ((attr = desc.Attributes[typeof(RegistryValueInfoAttribute)] as RegistryValueInfoAttribute) != null)
                        {
                            // A property with its own KeyPath is read from that key. If that key
                            // cannot be opened, the value is looked up under the connection key
                            // instead.
                            if (!attr.KeyPath.IsEmpty())
                            {
                                if (0 < (appkey = base.OpenRegKey(uid, attr.KeyPath, false)))
                                {
                                    value = base.GetRegValue(appkey, attr.ValueName);
                                }
                                else
                                {
                                    value = base.GetRegValue(conkey, attr.ValueName);
                                }
                            }
                            else
                            {
                                value = base.GetRegValue(conkey, attr.ValueName);
                            }

                            if (value != null)
                            {
                                // The property's declared type picks the RegistryValue accessor.
                                // Properties of any type other than bool, int, enum, string and
                                // List<string> are left unchanged.
                                if (desc.PropertyType == typeof(bool))
                                {
                                    desc.SetValue(settings, value.Boolean);
                                }
                                else if (desc.PropertyType == typeof(int))
                                {
                                    desc.SetValue(settings, value.DWord);
                                }
                                else if (desc.PropertyType.BaseType == typeof(System.Enum))
                                {
                                    // Enum.Parse ignores case and accepts either a member name or
                                    // numeric text, so both forms Save can write load back. Text
                                    // matching neither throws ArgumentException.
                                    desc.SetValue(settings, System.Enum.Parse(desc.PropertyType, value.String, true));
                                }
                                else if (desc.PropertyType == typeof(string))
                                {
                                    // Encrypted text is trimmed before NxcCrypto.Decrypt; plain
                                    // strings are used exactly as read.
                                    desc.SetValue(settings, attr.Encrypted ? NxcCrypto.Decrypt(value.String.Trim()) : value.String);
                                }
                                else if (desc.PropertyType == typeof(List<string>))
                                {
                                    desc.SetValue(settings, value.MultiString.ToList());
                                }
                            }
                        }
                    }
                }
            }

            return settings;
        }

        /// <summary>
        /// Writes the launch commands for the connection, then one registry value for each tagged
        /// property whose value is not null. It writes nothing if the connection key cannot be
        /// opened.
        /// </summary>
        private void Save(int uid, VworkspaceSettings settings)
        {
            int conkey = -1;
            int appkey = -1;
            RegistryValueInfoAttribute attr = null;
            object value = null;

            // DeleteCmdLineArgs takes -d, PropertiesCmdLineArgs -e and StartCmdLineArgs -s, each
            // followed by the quoted connection name, and all three commands run PNRDP_EXE_PATH.
            if (0 < (conkey = base.OpenConnectionKey(uid, settings.ConnectionName, true)))
            {
                // add shared information
                base.SetRegValue(conkey, RegistryValueKind.String, "DeleteCmdLineArgs", "-d " + QuoteArg(settings.ConnectionName));
                // The name goes into the command line in single quotes, with any quote inside it
                // escaped so it stays one argument.
                base.SetRegValue(conkey, RegistryValueKind.String, "DeleteExe", PNRDP_EXE_PATH);
                base.SetRegValue(conkey, RegistryValueKind.String, "PropertiesCmdLineArgs", "-e " + QuoteArg(settings.ConnectionName));
                base.SetRegValue(conkey, RegistryValueKind.String, "PropertiesExe", PNRDP_EXE_PATH);
                base.SetRegValue(conkey, RegistryValueKind.String, "StartCmdLineArgs", "-s " + QuoteArg(settings.ConnectionName));
                base.SetRegValue(conkey, RegistryValueKind.String, "StartExe", PNRDP_EXE_PATH);

                foreach (PropertyDescriptor desc in TypeDescriptor.GetProperties(settings))
                {
                    if ((attr = desc.Attributes[typeof(RegistryValueInfoAttribute)] as RegistryValueInfoAttribute) != null)
                    {
                        // A null property value is skipped, so no registry value is written for
                        // it.
                        if ((value = desc.GetValue(settings)) != null)
                        {
                            if (!attr.KeyPath.IsEmpty())
                            {
                                // A property with a KeyPath goes to that separately opened key. If
                                // it cannot be opened, the property is skipped rather than written
                                // under the connection key, unlike the fallback in Load.
                                appkey = base.OpenRegKey(uid, attr.KeyPath, true);
                            }
                            else
                            {
                                appkey = conkey;
                            }

                            if (0 < appkey)
                            {
                                if (desc.PropertyType == typeof(bool))
                                {
                                    // Only an attribute asking for a DWord kind, as
                                    // AutoReconnect's does, gets ConfigBool's integer string
                                    // stored as a DWord; other bools get ConfigBool's NXC string
                                    // as a String value.
                                    if (attr.ValueKind == RegistryValueKind.DWord)
                                    {
                                        base.SetRegValue(appkey, RegistryValueKind.DWord, attr.ValueName, ConfigBool.ToIntString((bool)value));
                                    }
                                    else
                                    {
                                        base.SetRegValue(appkey, RegistryValueKind.String, attr.ValueName, ConfigBool.ToNxcString((bool)value));
                                    }
                                }
                                else if (desc.PropertyType == typeof(int))
                                {
                                    // Ints are stored as decimal text with a String kind; for
                                    // example, Port 80 becomes "80". Load reads them back through
                                    // RegistryValue.DWord.
                                    base.SetRegValue(appkey, RegistryValueKind.String, attr.ValueName, ((int)value).ToString());
                                }
                                else if (desc.PropertyType.BaseType == typeof(System.Enum))
                                {
                                    // EnumAsInt32 or a DWord kind stores the member's numeric
                                    // value as text, as ColorDepth does. Otherwise the member name
                                    // is stored, so Protocol.http is written as "http".
                                    if (attr.EnumAsInt32 || (attr.ValueKind == RegistryValueKind.DWord))
                                    {
                                        base.SetRegValue(appkey, RegistryValueKind.String, attr.ValueName, ((int)value).ToString());
                                    }
                                    else
                                    {
                                        base.SetRegValue(appkey, RegistryValueKind.String, attr.ValueName, value.ToString());
                                    }
                                }
                                else if (desc.PropertyType == typeof(string))
                                {
                                    // Encrypted strings pass through NxcCrypto.Encrypt, the
                                    // counterpart of the Decrypt call in Load.
                                    base.SetRegValue(appkey, RegistryValueKind.String, attr.ValueName, attr.Encrypted ? NxcCrypto.Encrypt(value as string) : (value as string));
                                }
                                else if (desc.PropertyType == typeof(List<string>))
                                {
                                    // The list is copied into a RegistryValue's MultiString, and
                                    // that object's Value is what gets written.
                                    RegistryValue sqlval = new RegistryValue();
                                    sqlval.MultiString = (value as List<string>).ToArray();
                                    base.SetRegValue(appkey, RegistryValueKind.MultiString, attr.ValueName, sqlval.Value);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a value in single quotes for the device command line.
        /// </summary>
        private static string QuoteArg(string s)
        {
            // Example: a name a'b gives 'a'\''b', and a null name gives ''.
            return "'" + (s ?? "").Replace("'", "'\\''") + "'";
        }

        public string GetPlatformName()
        {
            return "PKOS";
        }

        #region NxcLinuxConsolePlugin -> IMgrConsolePlugin Explicit overrides

        /// <summary>
        /// Each explicit IMgrConsolePlugin member passes its arguments unchanged to the base method
        /// of the same name and returns its result.
        /// </summary>
        List<ClientConnection> IMgrConsolePlugin.EnumerateConnections(int uid)
        {
            return base.EnumerateConnections(uid);
        }

        void IMgrConsolePlugin.Delete(int uid, string name)
        {
            base.Delete(uid, name);
        }

        void IMgrConsolePlugin.Copy(int srcid, string name, int dstid)
        {
            base.Copy(srcid, name, dstid);
        }

        bool IMgrConsolePlugin.Exists(int uid, string name)
        {
            return base.Exists(uid, name);
        }

        bool IMgrConsolePlugin.HasClient(int uid)
        {
            return base.HasClient(uid);
        }

        bool IMgrConsolePlugin.CanDo(int uid, MgrConsolePluginOperation op)
        {
            return base.CanDo(uid, op);
        }

        #endregion NxcLinuxConsolePlugin -> IMgrConsolePlugin Explicit overrides

        #endregion ObderenQuestConfig Members Related To IMgrConsolePlugin
    }
}
