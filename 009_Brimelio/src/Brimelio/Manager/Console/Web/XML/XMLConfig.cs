/*
 * Wraps one configuration record held as XML text. Loading parses the text, flattens the elements
 * under <attr> into the Attributes dictionary, and caches the config name used by the legacy
 * fallbacks and the type override. Properties read from Attributes, some trimmed and some not, and
 * fall back to LegacySchema when remoteSupport, isClientApp or connectionOnly is absent.
 * DecodeContent and EncodeContent rewrite encrypted values in the parsed tree and return it as
 * text. They change that tree but never Content, so GetMD5Hash always hashes the text as last
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Brimelio.Manager.Common;
using System.Xml.Linq;
using System.Xml.XPath;
using System.IO;
using Brimelio.Manager.Toolkit;
using System.Xml.Serialization;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Console.Web.XML
{
    [Serializable]
    public class XMLConfig
    {
        /// <summary>
        /// Parsed tree from the last successful load; RecodeContent edits it in place, so an encode
        /// after a decode works on the already decoded tree. It is null until a load parses, and a
        /// failed parse leaves the previous tree in place.
        /// </summary>
        private XElement xmlDoc;

        public Dictionary<string, string> Attributes { get; set; }

        // <value>: <configRecord> .... </configRecord>
        public string Content { get; private set; }

        /// <summary>
        /// Trimmed configName captured at load time. The legacy fallbacks and the type override use
        /// this copy, so later edits to Attributes do not change them.
        /// </summary>
        private string configName = "";

        /// <summary>
        /// Config names whose TypeName is forced whatever configType says; with this entry, cisco
        /// always reads as System.
        /// </summary>
        private Dictionary<string, string> configTypeOverrides = new Dictionary<string, string>
        {
            { "cisco", "System" }
        };

        // constructor
        public XMLConfig()
        {
            Attributes = new Dictionary<string, string>();
            Content = "";
        }

        public XMLConfig(string xmlContent) : this()
        {
            Content = xmlContent;
            LoadContent();
        }

        /// <summary>
        /// Populates object with new config file
        /// </summary>
        /// <param name="xmlContent"></param>
        public void Load(string xmlContent)
        {
            Content = xmlContent;
            LoadContent();
        }

        public string GetAttribute(string attrName)
        {
            if (!Attributes.ContainsKey(attrName))
            {
                return "";
            }
            return Attributes[attrName];
        }

        /// <summary>
        /// Rebuilds Attributes from Content. Every descendant of each &lt;attr&gt; element, nested
        /// ones included, is stored under its name, later duplicates overwrite earlier ones, and a
        /// parent's value is the joined text of its children. Parse errors are logged and leave
        /// Attributes empty, yet configName is still refreshed, to "" in that case.
        /// </summary>
        private void LoadContent()
        {
            Attributes.Clear();

            try
            {
                xmlDoc = XElement.Parse(Content);
                IEnumerable<XElement> attributes =
                        from attr in xmlDoc.Descendants("attr").Descendants()
                        select attr;

                foreach (XElement attr in attributes)
                {
                    this.Attributes[attr.Name.ToString()] = attr.Value;
                }
            }
            catch (Exception e)
            {
                Log.LogError("LoadContent: " + e.Message);
            }

            configName = ConfigName; //cache this, because it's used a lot internally
        }

        /// <summary>
        /// Applies the scheme named by type to the element's trimmed text: encryption1 goes through
        /// NxcCrypto and then loses surrounding NUL characters, encryption2 goes through
        /// ObderenStringBlur, and any other type leaves the element untouched and untrimmed.
        /// Assigning Value replaces the element's children with plain text.
        /// </summary>
        private void RecodeValue(XElement el, string type, bool encode)
        {
            var node_val = el.Value.Trim();

            if (type == "encryption1")
            {
                if(encode)
                {
                    el.Value = ValueEncoding.CleanString(NxcCrypto.Encrypt(node_val));
                }
                else
                {
                    el.Value = ValueEncoding.CleanString(NxcCrypto.Decrypt(node_val));
                }
            }
            else if (type == "encryption2")
            {
                if(encode)
                {
                    el.Value = ObderenStringBlur.Encode(node_val);
                }
                else
                {
                    el.Value = ObderenStringBlur.Decode(node_val);
                }
            }
        }

        /// <summary>
        /// Walks every &lt;value&gt; under &lt;values&gt; and, among all its descendants, takes the
        /// last &lt;type&gt; text and the last &lt;selectedValue&gt; element. &lt;_string&gt;
        /// elements under &lt;valueType&gt; that carry a type attribute are recoded with their own
        /// type. selectedValue is recoded after the loop, so a &lt;type&gt; that comes after it
        /// still applies. Errors are logged and rethrown, including the one raised when no tree has
        /// been parsed yet.
        /// </summary>
        private string RecodeContent(bool encode)
        {
            try
            {
                IEnumerable<XElement> values =
                    from value in xmlDoc.Descendants("values").Descendants("value")
                    select value;

                foreach (XElement value in values)
                {
                    IEnumerable<XElement> child_nodes =
                        from child in value.Descendants()
                        select child;

                    //Need the value type from XML
                    string type = "";
                    XElement selected_value = null;
                    foreach (XElement child in child_nodes)
                    {
                        string child_name = child.Name.ToString();
                        if (child_name == "type")
                        {
                            type = child.Value.Trim();
                        }
                        else if (child_name == "selectedValue")
                        {
                            selected_value = child;
                        }
                        else if (child_name == "valueType")
                        {
                            IEnumerable<XElement> valueTypeChildren = from valueTypeChild in child.Descendants()
                                                                        select valueTypeChild;

                            foreach (XElement valueTypeChild in valueTypeChildren)
                            {
                                if (valueTypeChild.Name.ToString() == "_string" && valueTypeChild.Attribute("type") != null)
                                {
                                    RecodeValue(valueTypeChild, valueTypeChild.Attribute("type").Value, encode);
                                }
                            }
                        }
                    }
                    if (selected_value != null)
                    {
                        RecodeValue(selected_value, type, encode);
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError("RecodeContent: " + e.Message);
                throw;
            }
            // SaveOptions.None indents the output, so the returned text can differ from Content in
            // whitespace even where nothing was recoded.
            return xmlDoc.ToString(SaveOptions.None);
        }

        public string DecodeContent()
        {
            return RecodeContent(false);
        }

        public string EncodeContent()
        {
            return RecodeContent(true);
        }

        /// <summary>
        /// The override table wins over configType. Otherwise the lowercase values software, system
        /// and hardware map to display labels, and anything else, untrimmed or differently cased
        /// input included, is returned unchanged: "software" gives Application, while "Software"
        /// stays Software.
        /// </summary>
        private string GetTypeLabel(string type)
        {
            if (configTypeOverrides.TryGetValue(configName, out string typeOverride))
            {
                return typeOverride;
            }

            switch (type)
            {
                case "software":
                    return "Application";
                case "system":
                    return "System";
                case "hardware":
                    return "Hardware";
            }
            return type;
        }

        /// <summary>
        /// Gets <name> value.
        /// </summary>
        public string Name
        {
            get
            {
                return GetAttribute("name");
            }
        }

        /// <summary>
        /// Gets <location> value.
        /// </summary>
        public string Location
        {
            get
            {
                return GetAttribute("location").Trim();
            }
        }

        /// <summary>
        /// Gets configKey value.
        /// </summary>
        public string ConfigKey
        {
            get
            {
                return GetAttribute("configKey").Trim();
            }
        }

        /// <summary>
        /// Gets <configType> value.
        /// </summary>
        public string ConfigType
        {
            get
            {
                return GetAttribute("configType").Trim();
            }
        }

        /// <summary>
        /// Gets <configName> value.
        /// </summary>
        public string ConfigName
        {
            get
            {
                return GetAttribute("configName").Trim();
            }
        }

        /// <summary>
        /// Gets <guiVersion> value.
        /// </summary>
        public string GuiVersion
        {
            get
            {
                return GetAttribute("guiVersion").Trim();
            }
        }

        /// <summary>
        /// Gets <xmlVersion> value.
        /// </summary>
        public string XmlVersion
        {
            get
            {
                return GetAttribute("xmlVersion").Trim();
            }
        }

        /// <summary>
        /// Gets <connName> value.
        /// </summary>
        public string ConnName
        {
            get
            {
                return GetAttribute("connName");
            }
        }

        /// <summary>
        /// Gets <desc> value if defined,<name> otherwise.
        /// </summary>
        public string Description
        {
            get
            {
                // Falls back to Name only when desc is absent; an empty desc element still returns
                // an empty string.
                if (!Attributes.ContainsKey("desc"))
                {
                    return Name;
                }
                return Attributes["desc"];
            }
        }

        /// <summary>
        /// Gets <isConn> value if defined, false otherwise.
        /// </summary>
        public bool IsConn
        {
            get
            {
                try
                {
                    // Convert.ToBoolean accepts true or false in any case, with surrounding
                    // whitespace; text such as "1" or "yes" throws FormatException, which is
                    // logged and reads as false.
                    return Attributes.ContainsKey("isConn") ? Convert.ToBoolean(Attributes["isConn"]) : false;
                }
                catch (Exception e)
                {
                    Log.LogError($"IsConn: {e.Message}");
                }
                return false;
            }
        }

        public string RemoteSupport
        {
            get
            {
                // Returns the attribute untrimmed when it is present, even if empty; only a
                // missing attribute falls back to the legacy table.
                if (!Attributes.ContainsKey("remoteSupport"))
                {
                    return LegacySchema.GetRemoteSupport(configName);
                }
                return Attributes["remoteSupport"];
            }
        }

        public bool IsClientApp
        {
            get
            {
                try
                {
                    // An explicit attribute overrides the legacy table, so "false" turns off a
                    // name that LegacySchema lists as a client app.
                    return Attributes.ContainsKey("isClientApp") ? Convert.ToBoolean(Attributes["isClientApp"]) : LegacySchema.IsClientApp(configName);
                }
                catch (Exception e)
                {
                    Log.LogError($"IsClientApp: {e.Message}");
                }
                return false;
            }
        }

        public bool ConnectionOnly
        {
            get
            {
                try
                {
                    return Attributes.ContainsKey("connectionOnly") ? Convert.ToBoolean(Attributes["connectionOnly"]) : LegacySchema.GetConnectionOnly(configName);
                }
                catch (Exception e)
                {
                    Log.LogError($"ConnectionOnly: {e.Message}");
                }
                return false;
            }
        }

        public List<XmlConfigPlatform> SupportedPlatform
        {
            get
            {
                // Same source as RemoteSupport, but trimmed before parsing; an empty attribute
                // parses to an empty list instead of falling back.
                if (Attributes.ContainsKey("remoteSupport"))
                {
                    return PlatformSupport.ParseSupportedPlatforms(Attributes["remoteSupport"].Trim());
                }
                return PlatformSupport.ParseSupportedPlatforms(LegacySchema.GetRemoteSupport(configName));
            }
        }

        public string TypeName
        {
            get
            {
                return GetTypeLabel(GetAttribute("configType"));
            }
        }

        public string DecodedConnName
        {
            get
            {
                // Treats ConnName as Base64-encoded UTF-8; invalid or blank input decodes to "".
                return ValueEncoding.Base64Decode(ConnName);
            }
        }

        /// <summary>
        /// Builds the file path from Location, using ConnName as stored, not decoded. With IsConn
        /// true, Location "apps/rdp" and ConnName "abc" give "apps/rdp/connections/abc.xml";
        /// otherwise the result is Location/config.xml.
        /// </summary>
        public string Path
        {
            get
            {
                string result = "";
                if (IsConn)
                {
                    result = $"{Location}/connections/{ConnName}.xml";
                }
                else
                {
                    result = $"{Location}/config.xml";
                }
                return result;
            }
        }

        public string GetNewConnectionPath(string connName)
        {
            return $"{Location}/connections/{connName}.xml";
        }

        /// <summary>
        /// Calculates and returns MD5 hash of current content.
        /// </summary>
        /// <returns></returns>
        public string GetMD5Hash()
        {
            // CRLF is folded to LF before hashing, so the same text with either line ending hashes
            // alike. The UTF-8 bytes are hashed and written as 32 lowercase hex digits.
            MD5 md5 = MD5.Create();

            string validContent = this.Content.Replace("\r\n", "\n");

            byte[] data = md5.ComputeHash(Encoding.UTF8.GetBytes(validContent));
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                builder.Append(data[i].ToString("x2"));
            }
            return builder.ToString();
        }

    };

}
