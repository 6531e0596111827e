/*
 * Wraps one XPropConfiguration as a plugin for both the desktop and web consoles. Its saved
 * entries are stored through the configuration under the "registry.ini" root for each user id. New
 * and Edit open a modal XmlConfigForm and save only when it returns OK, while the web members hand
 * out and accept the configuration's XmlConfigProperties directly. Two list classes fill
 * themselves at construction by starting the shared RemotingClient if needed and reading every
 * value under the "xprop" registry root, whose value names are signatures and whose data is XML
 * parsed by XPropDocument.Parse. Entries that fail to parse are deleted from that key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.XmlConfig;
using Brimelio.Manager.Plugins.XmlConfigPlugin.Console;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.XmlConfigPlugin
{
    /// <summary>
    /// Most desktop members check Configuration for null first and fall back to an empty string,
    /// null, false, an empty list or no action.
    /// </summary>
    [Serializable()]
    public class XmlConfig : IMgrWebConsolePlugin, IMgrConsolePlugin
    {
        /// <summary>
        /// Root name passed to every Configuration storage call (Exists, Load, Save, Enumerate,
        /// Delete, Copy), so all entries of this plugin share it.
        /// </summary>
        protected const string REGISTRY_ROOT = "registry.ini";

        public XPropConfiguration Configuration { get; set; }

        public XmlConfig(XPropConfiguration config)
        {
            Configuration = config;
        }

        /// <summary>
        /// Get the name of this plugin.
        /// </summary>
        public string GetPluginName()
        {
            // The configuration's signature serves as the plugin name; it is also the value name
            // HasClient looks for under "xprop".
            return ((null != Configuration) ? Configuration.Signature : "");
        }

        /// <summary>
        /// Get the platform name that this plugin is registered for.
        /// </summary>
        public string GetPlatformName()
        {
            return "NOS";
        }

        /// <summary>
        /// Get the description (or text) to display for this plugin
        /// </summary>
        public string GetDescription()
        {
            return ((null != Configuration) ? Configuration.Description : "");
        }

        /// <summary>
        /// Get the icon to display for this plugin
        /// </summary>
        public System.Drawing.Image GetIcon(MgrConsolePluginIconType type)
        {
            System.Drawing.Image retVal = null;

            if (null != Configuration)
            {
                // An icon from the configuration is used for every icon type; the defaults below
                // apply only when it returns null.
                retVal = Configuration.GetIconImage();
                // With no icon in the configuration, LARGE and ALT_LARGE both get the 32-pixel
                // default and SMALL the 16-pixel one; other types return null.
                if (null == retVal)
                {
                    switch (type)
                    {
                        case MgrConsolePluginIconType.ALT_LARGE:
                        case MgrConsolePluginIconType.LARGE:
                            retVal = global::Brimelio.Manager.Plugins.XmlConfigPlugin.Properties.Resources.default_plg_32;
                            break;
                        case MgrConsolePluginIconType.SMALL:
                            retVal = global::Brimelio.Manager.Plugins.XmlConfigPlugin.Properties.Resources.default_plg_16;
                            break;
                        default:
                            break;
                    }
                }
            }

            return retVal;
        }

        public void New(IMgrConsole console, int uid)
        {
            if (null != Configuration)
            {
                XmlConfigForm frm = null;
                // A non-connection configuration that already has a saved entry for this user is
                // reopened from storage, so New edits that entry instead of starting from the
                // template; connection configurations always start from Configuration.
                if (!Configuration.IsConnection && Configuration.Exists(uid, REGISTRY_ROOT))
                    frm = new XmlConfigForm(Configuration.Load(uid, REGISTRY_ROOT));
                else
                    frm = new XmlConfigForm(Configuration);

                // The form is modal over the console; any result other than OK discards the edits
                // without saving.
                if (DialogResult.OK == frm.ShowDialog(console))
                {
                    frm.Configuration.Save(uid, REGISTRY_ROOT);
                }
            }
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            if (null != Configuration)
            {
                // Loads the entry by name, and on OK saves the form's configuration under the same
                // root without passing the name.
                XmlConfigForm frm = new XmlConfigForm(Configuration.Load(uid, REGISTRY_ROOT, name));
                if (DialogResult.OK == frm.ShowDialog(console))
                {
                    frm.Configuration.Save(uid, REGISTRY_ROOT);
                }
            }
        }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            if (null != Configuration)
            {
                return Configuration.Enumerate(uid, REGISTRY_ROOT);
            }

            // With no configuration the caller still gets an empty, non-null list.
            return new List<ClientConnection>();
        }

        public void Delete(int uid, string name)
        {
            if (null != Configuration)
            {
                Configuration.Delete(uid, REGISTRY_ROOT, name);
            }
        }

        public void Copy(int srcid, string name, int dstid)
        {
            if (null != Configuration)
            {
                // Copies the named entry from user srcid to user dstid under the same root.
                Configuration.Copy(srcid, REGISTRY_ROOT, name, dstid);
            }
        }

        public bool Exists(int uid, string name)
        {
            return (null != Configuration && Configuration.Exists(uid, REGISTRY_ROOT, name));
        }

        public bool HasClient(int uid)
        {
            var regRoot = -1;
            var keyXProp = -1;

            var remClient = RemotingClient.Instance;
            // Reg_OpenRoot and Reg_OpenKey return handles; only a positive handle counts as
            // opened, so a zero or negative result at either step yields false.
            if (0 < (regRoot = remClient.Reg_OpenRoot(uid, false)))
            {
                if (0 < (keyXProp = remClient.Reg_OpenKey(regRoot, "xprop", false)))
                {
                    // True when the document's signature appears among the value names of the
                    // user's "xprop" key.
                    return remClient.Reg_EnumerateValues(keyXProp).Contains(Configuration.Document.Signature);
                }
            }

            return false;
        }

        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            // The user id and operation are not consulted, so every operation is allowed whenever
            // a configuration is present.
            return (null != Configuration);
        }

        #region IMgrWebConsolePlugin Members

        public string Name { get { return GetPluginName(); } }
        public string PlatformName { get { return GetPlatformName(); } }
        public string Description { get { return GetDescription(); } }
        public string GetXmlDefinition()
        {
            // Returns the document as formatted XML text for the web console.
            return Configuration.Document.ToFormattedString();
        }
        public object GetNewSettings(int uid)
        {
            var config = Configuration;
            // Chooses the same starting point as New: the saved entry for a non-connection
            // configuration that exists, otherwise the template configuration.
            if (!Configuration.IsConnection && Configuration.Exists(uid, REGISTRY_ROOT))
            {
                config = Configuration.Load(uid, REGISTRY_ROOT);
            }

            return config.XmlConfigProperties;
        }
        public object GetSettings(int uid, string name)
        {
            return Configuration.Load(uid, REGISTRY_ROOT, name).XmlConfigProperties;
        }
        public void SaveSettings(int uid, object settings)
        {
            XPropConfiguration config = null;

            if (!Configuration.IsConnection && Configuration.Exists(uid, REGISTRY_ROOT))
            {
                config = Configuration.Load(uid, REGISTRY_ROOT);
            }
            else
            {
                // Without a saved entry the settings are applied to Configuration.Clone() rather
                // than to Configuration itself.
                config = Configuration.Clone();
            }

            // The as-cast yields null when settings is not an XmlConfigPropertyCollection, and
            // that null is assigned and saved as is.
            config.XmlConfigProperties = settings as XmlConfigPropertyCollection;
            config.Save(uid, REGISTRY_ROOT, true);
        }

        #endregion
    }

    [Serializable()]
    public class XmlConfigCollection : List<IMgrConsolePlugin>
    {
        /// <summary>
        /// Reads every registered XML configuration at construction; any failure other than
        /// XmlException propagates out of the constructor.
        /// </summary>
        public XmlConfigCollection()
        {
            var keyXProp = -1;

            var remClient = RemotingClient.Instance;
            // Starts the shared client when it is not running, because the registry calls below go
            // through it.
            if (!remClient.Running)  // Start the remoting client
                remClient.Start(true);

            if (0 < (keyXProp = remClient.Reg_OpenRootWithName("xprop")))
            {
                foreach (var signature in remClient.Reg_EnumerateValues(keyXProp))
                {
                    try
                    {
                        // Each value name under "xprop" is a signature, and its string data is the
                        // XML parsed into the document whose Configuration becomes one XmlConfig.
                        Add(new XmlConfig(XPropDocument.Parse(signature, remClient.Reg_GetValue(keyXProp, signature).String).Configuration));
                    }
                    catch (XmlException)
                    {
                        // A value whose XML fails to parse is deleted from the key, and
                        // enumeration continues with the next signature.
                        remClient.Reg_DeleteValue(keyXProp, signature);
                    }
                }
            }
        }

        /// <summary>
        /// The capacity and collection constructors skip the registry read and start empty or from
        /// the given items.
        /// </summary>
        public XmlConfigCollection(int capacity) : base(capacity) { }
        public XmlConfigCollection(IEnumerable<IMgrConsolePlugin> collection) : base(collection) { }
    }

    [Serializable()]
    public class XmlConfigCollectionWeb : List<IMgrWebConsolePlugin>
    {
        /// <summary>
        /// Same loading as XmlConfigCollection, but typed for the web console interface, so this
        /// list creates its own XmlConfig instances.
        /// </summary>
        public XmlConfigCollectionWeb()
        {
            var keyXProp = -1;

            var remClient = RemotingClient.Instance;
            if (!remClient.Running)  // Start the remoting client
                remClient.Start(true);

            if (0 < (keyXProp = remClient.Reg_OpenRootWithName("xprop")))
            {
                foreach (var signature in remClient.Reg_EnumerateValues(keyXProp))
                {
                    try
                    {
                        Add(new XmlConfig(XPropDocument.Parse(signature, remClient.Reg_GetValue(keyXProp, signature).String).Configuration));
                    }
                    catch (XmlException)
                    {
                        remClient.Reg_DeleteValue(keyXProp, signature);
                    }
                }
            }
        }

        public XmlConfigCollectionWeb(int capacity) : base(capacity) { }
        public XmlConfigCollectionWeb(IEnumerable<IMgrWebConsolePlugin> collection) : base(collection) { }
    }

}
