/*
 * Reads the configuration part of an XProp document and stores it through registry calls on
 * XProp.Remoting, which return positive key handles on success. XPropGroup and XPropCategory
 * recursively index named groups and properties into fields. XPropScript parses one-line rules of
 * the form target.attr = source.attr[.condition]; into XPropCondition objects, and GetDataBindings
 * turns those into Windows Forms bindings. The registry methods pick a key path from Key, RootKey
 * and IsConnection. A plain configuration lives at Key, while connection configurations are
 * subkeys under RootKey or Key. Load fills a clone, so reading stored values leaves the template
 * object unchanged, while Save writes this object's own values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using Brimelio.Manager.Common;
using Brimelio.Manager.Plugins.XmlConfig;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;
using System.Windows.Forms;

namespace Brimelio.Manager.Plugins.XmlConfig
{
    #region Script
    [Serializable]
    public class XPropScript: XPropConfigElement
    {
        const string TargetName = "target";
        const string TargetAttributeName = "target_attr";
        const string SourceName = "source";
        const string SourceAttributeName = "source_attr";
        const string ConditionName = "condition";
        public const string ValueAttribName = "Value";

        /// <summary>
        /// Each rule must sit on its own line and end with a semicolon; leading non-word characters
        /// such as indentation are skipped. For "  btnOk.Enabled = chkAgree.Value.is_true;" the
        /// groups are target btnOk, target_attr Enabled, source chkAgree, source_attr Value and
        /// condition is_true. Without a third source part, condition is empty.
        /// </summary>
        private static string rxPattern =
            String.Format(@"^\W*(?'{0}'\w+)\.(?'{1}'\w+)\s*=\s*(?'{2}'\w+)\.(?'{3}'\w+)\.*(?'{4}'\w*).*;$",
                TargetName, TargetAttributeName, SourceName, SourceAttributeName, ConditionName);

        private static string[] delimiters = { "\n", "\r\n" };

        private static Regex rxEntry = new Regex(rxPattern, RegexOptions.Compiled);

        public List<XPropCondition> Conditions
        {
            get { return conditions; }
            set { conditions = value; }
        }

        protected List<XPropCondition> conditions = new List<XPropCondition>();

        public XPropScript(XNode node, XPropConfiguration config)
            : base(node, config)
        {
            if (xElement != null)
            {
                // Multiline lets ^ and $ match at each line of the element text, so every matching
                // line yields one condition, and lines that do not match are passed over without
                // error.
                MatchCollection matches = Regex.Matches(xElement.Value, rxPattern, RegexOptions.Multiline | RegexOptions.Compiled);
                foreach (Match match in matches)
                {
                    // The source is looked up among the configuration's children by the source
                    // name with kind "property". The as cast leaves Source null when the child
                    // found is not an XPropProperty.
                    conditions.Add(new XPropCondition(
                        match.Groups[TargetName].Value,
                        match.Groups[TargetAttributeName].Value,
                        Configuration.FindChild(match.Groups[SourceName].Value, "property") as XPropProperty,
                        match.Groups[SourceAttributeName].Value,
                        match.Groups[ConditionName].Value));
                }
            }
        }

        /// <summary>
        /// Targets are matched case-insensitively. The result is null when the script has no
        /// conditions at all, but an empty list when conditions exist and none matches.
        /// </summary>
        public List<XPropCondition> FindConditions(string targetName)
        {
            if (Conditions.Count > 0)
            {
                return Conditions.FindAll(x => x.Target.EqualsIgnoreCase(targetName));
            }
            return null;
        }
    }
    #endregion

    #region Category/Group
    [Serializable]
    public class XPropGroup : XPropConfigElement
    {
        /// <summary>
        /// Only direct children with a non-empty name attribute are taken. Nested group elements
        /// recurse through this constructor, so a tree of groups becomes nested field maps that all
        /// share the same configuration. Other element kinds are ignored, and a name repeated among
        /// siblings makes Add throw.
        /// </summary>
        public XPropGroup(XNode node, XPropConfiguration config)
            : base(node, config)
        {
            if (xElement != null)
            {
                foreach (XElement subElement in xElement.Elements())
                {
                    XAttribute subElementNameAttribute = subElement.Attribute("name");
                    if (subElementNameAttribute != null && !subElementNameAttribute.Value.IsEmpty())
                    {
                        if (subElement.Name.LocalName.EqualsIgnoreCase("group"))
                        {
                            fields.Add(subElementNameAttribute.Value, new XPropGroup(subElement, config));
                        }
                        else if (subElement.Name.LocalName.EqualsIgnoreCase("property"))
                        {
                            fields.Add(subElementNameAttribute.Value, new XPropProperty(subElement, config));
                        }
                    }
                }
            }
        }
	}

    [Serializable]
    public class XPropCategory : XPropGroup
    {
        /// <summary>
        /// Behaves exactly like a group. The configuration constructor puts categories into fields,
        /// and Load and Save iterate those field entries as this type.
        /// </summary>
        public XPropCategory(XNode node, XPropConfiguration config)
            : base(node, config)
        {
        }
    }
    #endregion

    #region Configuration
    [Serializable]
    public class XPropConfiguration : XPropElement
    {
        public string Signature
        {
            get
            {
                // With no owning document the signature reads as empty.
                if (Document == null)
                {
                    return "";
                }
                return Document.Signature;
            }
        }

        static readonly Regex rxRootKeyPattern = new Regex(@"(?<rootkey>(?:\w+[/\\])*)\w+\.cfg");

        public string RootKey
        {
            get
            {
                try
                {
                    if (xElement != null)
                    {
                        XAttribute rootKeyAttribute = xElement.Attribute("rootkey"); //v3.2 compatibility
                        if (rootKeyAttribute != null)
                        {
                            // Slashes become backslashes and outer separators are trimmed. For
                            // example, "/Conn/Items/" becomes "\Conn\Items\" and then
                            // "Conn\Items".
                            return rootKeyAttribute.Value.Replace('/', '\\').Trim(new char[] { '/', '\\' });
                        }
                    }
                }
                catch { }
                // Any error while reading the attribute is swallowed and treated as having no root
                // key.
                return "";
            }
        }

        public bool IsConnection
        {
            get
            {
                if (xElement != null)
                {
                    if (xElement.Attribute("connection") is XAttribute connectionAttribute)
                    {
                        if (bool.TryParse(connectionAttribute.Value, out bool connectionFlag))
                        {
                            // True only when the attribute parses as a boolean true (bool.TryParse
                            // ignores case) and a connection_name property can be selected. An
                            // unparsable value such as "yes" counts as false.
                            return (connectionFlag && null != SelectSingleElement("connection_name") as XPropProperty);
                        }
                    }
                }
                return false;
            }
        }

        public string BannerBackgroundImage
        {
            get
            {
                if (xElement != null)
                {
                    if (xElement.Attribute("bg_image") is XAttribute bannerBackgroundImageAttribute)
                    {
                        return bannerBackgroundImageAttribute.Value;
                    }
                }
                return "";
            }
        }

        public string BannerImage
        {
            get
            {
                if (xElement != null)
                {
                    if (xElement.Attribute("fg_image") is XAttribute bannerImageAttribute)
                    {
                        return bannerImageAttribute.Value;
                    }
                }
                return "";
            }
        }

        public string ConnectionName
        {
            get
            {
                // Three sources are tried in order. First come the connection_name property's
                // value and then its default, for connection configurations. Next come the
                // Description property's value and then its default, when a root key exists. Last
                // is DisplayName. For example, a connection whose connection_name is empty with no
                // default, under a root key with Description "Office", returns "Office".
                if (IsConnection)
                {
                    if (SelectSingleElement("connection_name") is XPropProperty connectionNameProperty)
                    {
                        if (!connectionNameProperty.Value.IsEmpty())
                        {
                            return connectionNameProperty.Value; 
                        }
                        if (!connectionNameProperty.DefaultValue.IsEmpty())
                        {
                            return connectionNameProperty.DefaultValue;
                        }
                    }
                }
                if (!RootKey.IsEmpty())
                {
                    if (FindChild("Description") is XPropProperty descriptionProperty)
                    {
                        if (!descriptionProperty.Value.IsEmpty())
                        {
                            return descriptionProperty.Value;
                        }
                        if (!descriptionProperty.DefaultValue.IsEmpty())
                        {
                            return descriptionProperty.DefaultValue;
                        }
                    }
                }
                return DisplayName;
            }
            set
            {
                // The same name goes to Description when a root key exists and to connection_name
                // when IsConnection holds. When neither applies, the value is dropped.
                if (!RootKey.IsEmpty())
                {
                    if (FindChild("Description") is XPropProperty descriptionProperty)
                    {
                        //String.Empty, if value is null Or empty; otherwise, value
                        descriptionProperty.Value = !(value.IsEmpty()) ? value : "";
                    }
                }
                if (IsConnection)
                {
                    if (SelectSingleElement("connection_name") is XPropProperty connectionNameProperty)
                    {
                        //String.Empty, if value is null Or empty; otherwise, value
                        connectionNameProperty.Value = !(value.IsEmpty()) ? value : "";
                    }
                }
            }
        }

        public string Icon
        {
            get
            {
                if (xElement != null)
                {
                    if (xElement.Attribute("icon") is XAttribute iconAttribute)
                    {
                        return iconAttribute.Value;
                    }
                }
                return "";
            }
        }

        public XPropScript Script
        {
            get { return script; }
            set { script = value; }
        }

        public Dictionary<string, XPropImage> Images
        {
            get { return images; }
            set { images = value; }
        }

        public XmlConfigPropertyCollection XmlConfigProperties
        {
            get { return xmlConfigProperties; }
            set { xmlConfigProperties = value; }
        }

        /// <summary>
        /// Save sets this from its argument before any category is saved, and the value stays set
        /// after Save returns.
        /// </summary>
        public bool UseValuesFromColleciton { get; protected set;}

        /// <summary>
        /// Matches a line that opens a configuration element with a key attribute. For
        /// `&lt;configuration name="x" key="Old/a.cfg"&gt;` the groups are element_begin
        /// `&lt;configuration name="x" key="`, key_path `Old/a.cfg` and element_end `"&gt;`. Some
        /// text, such as another attribute, must sit between the element name and key for the
        /// pattern to match.
        /// </summary>
        static Regex rxConfigElement = new Regex(@"^(?<element_begin>\s*\<configuration\s*.+\skey=\"")(?<key_path>[^\""]+)(?<element_end>[^\>]+\>)");
       
        protected Dictionary<string, XPropImage> images = new Dictionary<string, XPropImage>();

        protected XPropScript script = null;
        
        protected XmlConfigPropertyCollection xmlConfigProperties = new XmlConfigPropertyCollection();

        /// <summary>
        /// Only direct children with a non-empty name attribute are taken. A category or image
        /// whose name is already used is added under its display_name instead, and is dropped when
        /// it has none. A display_name that also collides makes Add throw. The signature is copied
        /// to the property collection before the children are built.
        /// </summary>
        public XPropConfiguration(XElement xElement, XPropDocument root)
            : base(xElement, root)
        {
            XNode script = null;
            if (this.xElement != null)
            {
                xmlConfigProperties.Signature = root.Signature;

                foreach (XElement configElement in this.xElement.Elements())
                {
                    XAttribute subElementNameAttribute = configElement.Attribute("name");
                    if (subElementNameAttribute != null && !subElementNameAttribute.Value.IsEmpty())
                    {
                        if (configElement.Name.LocalName.EqualsIgnoreCase("category"))
                        {
                            if (!fields.ContainsKey(subElementNameAttribute.Value))
                            {
                                fields.Add(subElementNameAttribute.Value, new XPropCategory(configElement, this));
                            }
                            else
                            {
                                XAttribute displayNameAttribute = configElement.Attribute("display_name");
                                if (displayNameAttribute != null && !displayNameAttribute.Value.IsEmpty())
                                {
                                    fields.Add(displayNameAttribute.Value, new XPropCategory(configElement, this));
                                }
                            }
                        }
                        else if (configElement.Name.LocalName.EqualsIgnoreCase("image"))
                        {
                            if (!images.ContainsKey(subElementNameAttribute.Value))
                            {
                                images.Add(subElementNameAttribute.Value, new XPropImage(configElement, this));
                            }
                            else
                            {
                                XAttribute displayNameAttribute = configElement.Attribute("display_name");
                                if (displayNameAttribute != null && !displayNameAttribute.Value.IsEmpty())
                                {
                                    images.Add(displayNameAttribute.Value, new XPropImage(configElement, this));
                                }
                            }
                        }
                    }
                }
                // The first child named exactly "script" is parsed after the loop, once all
                // categories are in fields.
                script = this.xElement.Element("script");
                if (script != null)
                {
                    this.script = new XPropScript((XNode)script, this);
                }
            }
        }

        #region API

        /// <summary>
        /// Copies the whole owning document and returns the new document's configuration, so the
        /// copy has its own categories and properties. Without a document the result is null.
        /// </summary>
        public XPropConfiguration Clone()
        {
            if (Document != null)
            {
                return Document.Clone().Configuration;
            }
            return null;
        }

        /// <summary>
        /// Lists the configurations stored for a uid under registryRoot. A plain configuration
        /// yields one entry when its Key opens. A connection configuration first scans RootKey for
        /// .cfg subkeys, skips its own Key, and loads each one. If none loads, it loads itself by
        /// its name relative to RootKey, and any hit is returned at once. Otherwise, or when
        /// RootKey is empty, it falls back to loading every subkey under Key. Errors are logged,
        /// and whatever was collected so far is returned.
        /// </summary>
        public List<ClientConnection> Enumerate(int uid, string registryRoot)
        {
            List<ClientConnection> connectionList = new List<ClientConnection>();

            int rootkeyId = -1;
            int connectionsRootKeyId = -1;
            int rootConfigurationKeyId = -1;
            try
            {
                // A handle of zero or below means the open failed, and the whole branch is
                // skipped.
                if ((rootkeyId = XProp.Remoting.Reg_OpenRoot(uid, false)) > 0)
                {
                    if (!IsConnection)
                    {
                        if (!Key.IsEmpty())
                        {
                            if ((rootConfigurationKeyId = XProp.Remoting.Reg_OpenKey(rootkeyId, Path.Combine(registryRoot, Key), false)) > 0)
                            {
                                connectionList.Add(new ClientConnection(Signature, DisplayName, uid));
                            }
                        }
                    }
                    else
                    {
                        if (!RootKey.IsEmpty())
                        {
                            if ((connectionsRootKeyId = XProp.Remoting.Reg_OpenKey(rootkeyId, Path.Combine(registryRoot, RootKey), false)) > 0)
                            {
                                foreach (string cfgKeyName in XProp.Remoting.Reg_EnumerateSubKeys(connectionsRootKeyId).Where(n => XProp.HasCfgExtension(n)))
                                {
                                    // Keeps the template's own subkey out of the list.
                                    if (!Path.Combine(RootKey, cfgKeyName).EqualsIgnoreCase(Key))
                                    {
                                        XPropConfiguration config = Load(uid, registryRoot, cfgKeyName);
                                        if (config != null)
                                        {
                                            connectionList.Add(new ClientConnection(config.Signature, cfgKeyName, config.ConnectionName, uid));
                                        }
                                    }
                                }
                                if (!connectionList.Any() && !Key.IsEmpty())
                                {
                                    string templateKey = Key.Replace('/', '\\');
                                    // For example, Key "Conns/Default.cfg" with RootKey "Conns"
                                    // becomes "Conns\Default.cfg", which starts with "Conns\", so
                                    // templateName is "Default.cfg". A Key outside RootKey is
                                    // passed on unchanged.
                                    string templateName = templateKey.StartsWith(RootKey + "\\", StringComparison.OrdinalIgnoreCase) ? templateKey.Substring(RootKey.Length + 1) : Key;
                                    XPropConfiguration config = Load(uid, registryRoot, templateName);
                                    if (config != null)
                                    {
                                        // This entry records the template's full Key as its name,
                                        // not templateName.
                                        connectionList.Add(new ClientConnection(config.Signature, Key, config.ConnectionName, uid));
                                    }
                                }
                                if (connectionList.Count > 0)
                                {
                                    return connectionList;
                                }
                            }
                        }
                        // fallback #1 (v3.2 compatibility)
                        if (!Key.IsEmpty())
                        {
                            if ((rootConfigurationKeyId = XProp.Remoting.Reg_OpenKey(rootkeyId, Path.Combine(registryRoot, Key), false)) > 0)
                            {
                                // Every subkey is loaded here as a connection name, with no .cfg
                                // filter.
                                foreach (string cfgKeyName in XProp.Remoting.Reg_EnumerateSubKeys(rootConfigurationKeyId))
                                {
                                    XPropConfiguration config = Load(uid, registryRoot, cfgKeyName);
                                    if (config != null)
                                    {
                                        connectionList.Add(new ClientConnection(config.Signature, cfgKeyName, config.ConnectionName, uid));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }
            return connectionList;
        }

        /// <summary>
        /// Copies one configuration's stored subkeys from srcid's registry root to the same path
        /// under dstid's root. The parent path and base name come from Key for a plain
        /// configuration, which overwrites name. For a connection they come from RootKey or Key
        /// plus the given name. Returns true once the source parent key opens, even when no subkey
        /// matched.
        /// </summary>
        public bool Copy(int srcid, string registryRoot, string name, int dstid)
        {
            int rootkeyId = -1;
            int rootkeyId2 = -1;
            int cfgKeyId = -1;
            int configSubkeyId = -1;
            int configSubkeyId2 = -1;

            String path = "";
            String nameWithoutExt = "";
            String cfgSubkeyPath = "";
            try
            {
                if (!Key.IsEmpty())
                {
                    if ((rootkeyId = XProp.Remoting.Reg_OpenRoot(srcid, false)) > 0)
                    {
                        if((rootkeyId2 = XProp.Remoting.Reg_OpenRoot(dstid, true)) > 0)
                        {
                            if(!IsConnection)
                            {
                                // For example, Key "Conns\Default.cfg" gives path
                                // registryRoot\Conns and name "Default.cfg".
                                path = Path.Combine(registryRoot, Path.GetDirectoryName(Key));
                                name = Path.GetFileName(Key);
                            }
                            else if(!RootKey.IsEmpty())
                            {
                                path = Path.Combine(registryRoot, RootKey);
                            }
                            else
                            {
                                path = Path.Combine(registryRoot, Key);
                            }
                            if (!path.IsEmpty())
                            {
                                if ((cfgKeyId = XProp.Remoting.Reg_OpenKey(rootkeyId, path, false)) > 0)
                                {
                                    nameWithoutExt = XProp.RemoveExtension(name);

                                    // With nameWithoutExt "Default", subkeys "Default",
                                    // "Default.cfg" and "default.xml" match, but "Default2" does
                                    // not.
                                    foreach (String cfgSubkeyName in XProp.Remoting.Reg_EnumerateSubKeys(cfgKeyId)
                                        .Where(n => n.EqualsIgnoreCase(nameWithoutExt)
                                            || n.StartsWith(nameWithoutExt + ".", StringComparison.OrdinalIgnoreCase)))
                                    {
                                        if ((configSubkeyId = XProp.Remoting.Reg_OpenKey(cfgKeyId, cfgSubkeyName, false)) > 0)
                                        {
                                            cfgSubkeyPath = Path.Combine(path, cfgSubkeyName);

                                            // Any existing destination key is deleted first, so
                                            // the copy replaces it rather than merging with it.
                                            if ((configSubkeyId2 = XProp.Remoting.Reg_OpenKey(rootkeyId2, cfgSubkeyPath, false)) > 0)
                                            {
                                                XProp.Remoting.Reg_DeleteKey(configSubkeyId2);
                                            }
                                            if ((configSubkeyId2 = XProp.Remoting.Reg_CreateKey(rootkeyId2, cfgSubkeyPath)) > 0)
                                            {
                                                // The recreated key is filled from the source
                                                // subkey.
                                                XProp.Remoting.Reg_DuplicateSubKeys(configSubkeyId, configSubkeyId2, true);
                                            }
                                        }
                                    }
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }
            return false;
        }

        /// <summary>
        /// Finds the parent key the same way Copy does and deletes every matching subkey. Then it
        /// walks upward, removing keys left empty. Returns true once the parent key opened; errors
        /// are logged and give false.
        /// </summary>
        public bool Delete(int uid, string registryRoot, string name)
        {
            int rootkeyId = -1;
            int cfgKeyId = -1;
            String path = "";
            String nameWithoutExt = "";


            try
            {
                if (!Key.IsEmpty())
                {
                    if ((rootkeyId = XProp.Remoting.Reg_OpenRoot(uid, false)) > 0)
                    {
                        if (!IsConnection)
                        {
                            path = Path.Combine(registryRoot, Path.GetDirectoryName(Key));
                            name = Path.GetFileName(Key);
                        }
                        else if (!RootKey.IsEmpty())
                        {
                            path = Path.Combine(registryRoot, RootKey);
                        }
                        else
                        {
                            path = Path.Combine(registryRoot, Key);
                        }

                        if ((cfgKeyId = XProp.Remoting.Reg_OpenKey(rootkeyId, path, false)) > 0)
                        {
                            nameWithoutExt = XProp.RemoveExtension(name);

                            // remove subkeys with either the bare name or the name with an extension.
                            foreach (String cfgSubkeyName in XProp.Remoting.Reg_EnumerateSubKeys(cfgKeyId)
                                .Where(n => n.EqualsIgnoreCase(nameWithoutExt) 
                                    || n.StartsWith(nameWithoutExt + ".", StringComparison.OrdinalIgnoreCase)))
                            {
                                XProp.Remoting.Reg_DeleteSubKey(cfgKeyId, cfgSubkeyName);
                            }

                            // delete the emptied key and its parents as long as they have no subkeys.
                            while (!XProp.Remoting.Reg_EnumerateSubKeys(cfgKeyId).Any())
                            {
                                XProp.Remoting.Reg_DeleteKey(cfgKeyId);
                                // Example: once "Root\Conns" is emptied it is deleted and path
                                // becomes "Root". That key is deleted too if it has no subkeys,
                                // and then GetDirectoryName("Root") is empty, so the loop stops. A
                                // parent that fails to open also stops the walk.
                                if (string.IsNullOrWhiteSpace(path = Path.GetDirectoryName(path)) || (cfgKeyId = XProp.Remoting.Reg_OpenKey(rootkeyId, path, false)) <= 0)
                                {
                                    break;
                                }
                            }

                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }

            return false;
        }

        /// <summary>
        /// Opens the same key Load would read from and reports whether it opened. name is ignored
        /// for a plain configuration. The result is false when Key is empty, the root fails to
        /// open, or an exception is logged.
        /// </summary>
        public bool Exists(int uid, string registryRoot, string name = "")
        {
            int rootkeyId = -1;
            int cfgKeyId = -1;
            try
            {
                if (!Key.IsEmpty())
                {
                    if ((rootkeyId = XProp.Remoting.Reg_OpenRoot(uid, false)) > 0)
                    {
                        if (!IsConnection)
                        {
            cfgKeyId = XProp.Remoting.Reg_OpenKey(rootkeyId, Path.Combine(registryRoot, Key), false);
                        }
                        else if (!RootKey.IsEmpty())
                        {
                            cfgKeyId = XProp.Remoting.Reg_OpenKey(rootkeyId, Path.Combine(registryRoot, RootKey, name), false);
                        }
                        else
                        {
                            cfgKeyId = XProp.Remoting.Reg_OpenKey(rootkeyId, Path.Combine(registryRoot, Key, name), false);
                        }
                        return cfgKeyId > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }
            return false;
        }


        /// <summary>
        /// Reads stored values into a clone, not into this object. The key is chosen as in Exists,
        /// and each category of the clone loads from it. When the key does not open, the clone is
        /// returned with its template values. The result is null when Key is empty, the root does
        /// not open, or an exception is logged.
        /// </summary>
        public XPropConfiguration Load(int uid, string registryRoot, string name = "")
        {
            int rootkeyId = -1;
            int cfgKeyId = -1;
            XPropConfiguration config = Clone();
            try
            {
                if (!Key.IsEmpty())
                {
                    if ((rootkeyId = XProp.Remoting.Reg_OpenRoot(uid, false)) > 0)
                    {
                        if (!IsConnection)
                        {
                            cfgKeyId = XProp.Remoting.Reg_OpenKey(rootkeyId, Path.Combine(registryRoot, Key), false);
                        }
                        else if (!RootKey.IsEmpty())
                        {
                            cfgKeyId = XProp.Remoting.Reg_OpenKey(rootkeyId, Path.Combine(registryRoot, RootKey, name), false);
                        }
                        else
                        {
                            cfgKeyId = XProp.Remoting.Reg_OpenKey(rootkeyId, Path.Combine(registryRoot, Key, name), false);
                        }
                        if (cfgKeyId > 0)
                        {
                            foreach (XPropCategory cat in config.Fields.Values)
                            {
                                cat.Load(cfgKeyId);
                            }
                        }
                        return config;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
            return null;
        }

        /// <summary>
        /// Writes this object's own values under a key it creates. A plain configuration uses Key.
        /// A connection uses RootKey, or Key, plus ConnectionName with spaces turned into
        /// underscores, and ".cfg" is appended when HasCfgExtension accepts Key. For example, "Main
        /// Office" under RootKey "Conns" gives "Conns\Main_Office" plus any suffix.
        /// </summary>
        public bool Save(int uid, string registryRoot, bool useValuesFromCollection = false)
        {
            int rootkeyId = -1;
            int configKeyId = -1;

            string cfgSubkeyPath = "";

            try
            {
                UseValuesFromColleciton = useValuesFromCollection;
                if (!Key.IsEmpty())
                {
                    if ((rootkeyId = XProp.Remoting.Reg_OpenRoot(uid, true)) > 0)
                    {
                        if (!IsConnection)
                        {
                            cfgSubkeyPath = Key;
                        }
                        else if (!RootKey.IsEmpty())
                        {
                            cfgSubkeyPath = Path.Combine(RootKey, ConnectionName.Replace(' ', '_') + (XProp.HasCfgExtension(Key) ? ".cfg" : ""));
                        }
                        else
                        {
                            cfgSubkeyPath = Path.Combine(Key, ConnectionName.Replace(' ', '_') + (XProp.HasCfgExtension(Key) ? ".cfg" : ""));
                        }

                        if ((configKeyId = XProp.Remoting.Reg_CreateKey(rootkeyId, Path.Combine(registryRoot, cfgSubkeyPath))) > 0)
                        {
                            foreach (XPropCategory cat in this.Fields.Values)
                            {
                                cat.Save(configKeyId);
                            }
                            // After every category has saved, a path with a .cfg extension also
                            // gets an XML copy, and that step's result becomes Save's result.
                            if (XProp.HasCfgExtension(cfgSubkeyPath))
                            {
                                return StoreXmlKey(rootkeyId, registryRoot, cfgSubkeyPath);
                            }
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
            return false;
        }

        /// <summary>
        /// Reads the XML text stored under this configuration's Signature in the root opened by the
        /// name "xprop". It copies that text line by line, replacing the configuration element's
        /// key path with cfgSubkeyPath in forward-slash form. The result is written to a key whose
        /// path has every ".cfg" replaced by ".xml". For example, "Conns\Main_Office.cfg" stores
        /// the element key "Conns/Main_Office.cfg" under "Conns\Main_Office.xml".
        /// </summary>
        bool StoreXmlKey(int rootKeyId, string registryRoot, string cfgSubkeyPath)
        {
            int remoteKeyId = -1;
            int xmlKeyId = -1;
            try
            {
                if ((remoteKeyId = XProp.Remoting.Reg_OpenRootWithName("xprop", true)) > 0)
                {
                    if ((xmlKeyId = XProp.Remoting.Reg_CreateKey(rootKeyId, Path.Combine(registryRoot, cfgSubkeyPath.Replace(".cfg", ".xml")))) > 0)
                    {
                        using (StringReader reader = new StringReader(XProp.Remoting.Reg_GetValue(remoteKeyId, Signature).Value))
                        {
                            StringBuilder sb = new StringBuilder();
                            String line = reader.ReadLine();
                            while (line != null)
                            {
                                Match rxm = rxConfigElement.Match(line);
                                if (rxm.Success)
                                {
                                    sb.Append(rxm.Groups["element_begin"].Value);
                                    sb.Append(cfgSubkeyPath.Replace('\\', '/'));
                                    sb.AppendLine(rxm.Groups["element_end"].Value);
                                }
                                else
                                {
                                    sb.AppendLine(line);
                                }

                                line = reader.ReadLine();
                            }

                            // Empty source text writes nothing and returns false. Otherwise the
                            // value name is the doctype line and the data is the rewritten
                            // document.
                            if (sb.Length > 0)
                            {
                                XProp.Remoting.Reg_SetValue(xmlKeyId, Microsoft.Win32.RegistryValueKind.String, "<!DOCTYPE XProp>", sb.ToString());
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
            return false;
        }

        #endregion

        #region DataBindings
        /// <summary>
        /// Builds one Binding for each script rule that matches targetName case-insensitively, has
        /// a resolved source property, and names Value as its source attribute. Each binding ties
        /// the rule's target attribute to the source property's Value object, with formatting on
        /// and DataSourceUpdateMode.Never, so edits in the control never flow back. Errors are
        /// logged, and the bindings built so far are returned.
        /// </summary>
        public List<Binding> GetDataBindings(String targetName)
        {
            List<XPropCondition> conditions = null;
            List<Binding> bindings = new List<Binding>();
            try
            {
                if (this.Script != null)
                {
                    if (
                    (conditions = Script.Conditions.FindAll(x => x.Target.EqualsIgnoreCase(targetName))) != null)
                    {
                        foreach (XPropCondition condition in conditions)
                        {
                            // The data member depends on the condition. An IsTrue condition uses
                            // the condition text itself, any other non-empty condition uses
                            // EnumValue.AuxilaryValue, and no condition uses Value.
                            if (condition.Source != null && condition.SourceAttribute.EqualsIgnoreCase(XPropScript.ValueAttribName))
                            {
                                // [is_true] very first, so the attribute below isn’t a problem
                                if (condition.ConditionType == XPropCondition.Type.IsTrue)
                                {
                                bindings.Add(new Binding(condition.TargetAttribute, condition.Source.Value, condition.Condition, true, DataSourceUpdateMode.Never));
                            }
                                else if (! condition.Condition.IsEmpty())
                            {
                                    bindings.Add(new Binding(condition.TargetAttribute, condition.Source.Value, "EnumValue.AuxilaryValue", true, DataSourceUpdateMode.Never));
                                }
                                else
                                {
                                    bindings.Add(new Binding(condition.TargetAttribute, condition.Source.Value, condition.SourceAttribute, true, DataSourceUpdateMode.Never));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }
            return bindings;
        }
        #endregion

        #region Image Support
        /// <summary>
        /// Looks up the image named by the icon attribute among this configuration's images. An
        /// unknown name throws KeyNotFoundException, which is logged and yields null. An empty
        /// icon, or an image that is not a Bitmap, also yields null.
        /// </summary>
        public System.Drawing.Bitmap GetIconImage()
        {
            try
            {
                if (!Icon.IsEmpty())
                {
                    return Images[Icon].Image as System.Drawing.Bitmap;
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, false);
            }
            return null;
        }
        /// <summary>
        /// Returns null when no bitmap is found or the conversion fails, with the error logged.
        /// </summary>
        public System.Drawing.Icon GetIcon()
        {
            System.Drawing.Bitmap bmp = GetIconImage();
            try
            {
                if (bmp != null)
                {
                    return System.Drawing.Icon.FromHandle(bmp.GetHicon());
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, false);
            }
            return null;
        }
        #endregion
    }
    #endregion
}
