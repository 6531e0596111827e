namespace XMLRegKeyWrapper
{
    using Brimelio.Manager.Logging;
    using Brimelio.Manager.Toolkit;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Schema;

    [Serializable]
    public class XMLRegKey
    {
        private string attrName = "";
        private string attrLocation = "";
        private string attrDescription = "";
        private string attrConfigKey = "";
        private string attrConfigType = "";
        private string attrConfigName = "";
        private string attrGuiVersion = "";
        private string attrXmlVersion = "";
        private string attrConnName = "";
        private bool attrIsConn = false;
        private string displayName = "";
        private string categoryName = "";

        private const string DEFAULT_FILE_NAME = "config.xml";
        private const string FILE_EXTENSION = ".xml";
        private const string OBDEREN_CRYPTO_KEY = "<OBDEREN_CRYPTO_KEY>";
        private const string DEFAULT_CONNECTIONS_FOLDER = "/connections";
        /// <summary>
        /// Built once, when the type initialises, from assemblies whose name starts with "MgrWeb".
        /// Assemblies loaded after that point are not scanned.
        /// </summary>
        private static List<Type> xmlValueClasses = GetXMLValueClasses();
        private const string XMLVALUES_NAMESPACE = "XMLRegKeyWrapper";
        private const string XMLVALUES_CLASS_NAME = "XMLValues_";
        private const string NODE_NAME = "name";
        private const string NODE_LOCATION = "location";
        private const string NODE_DESCRIPTION = "desc";
        private const string NODE_CONFIG_KEY = "configKey";
        private const string NODE_CONFIG_TYPE = "configType";
        private const string NODE_CONFIG_NAME = "configName";
        private const string NODE_GUI_VERSION = "guiVersion";
        private const string NODE_XML_VERSION = "xmlVersion";
        private const string NODE_ISCONN = "isConn";
        private const string NODE_CONN_NAME = "connName";

        private string lastErrorMsg { get; set; }

        private string configXmlString { get; set; }

        public string Name { get { return attrName; } }

        public string Location { get { return attrLocation; } }

        public string Description { get { return attrDescription; } }

        public string ConfigKey { get { return attrConfigKey; } }

        public string ConfigType { get { return attrConfigType; } }

        public string ConfigName { get { return attrConfigName; } }

        public string GuiVersion { get { return attrGuiVersion; } }

        public string XmlVersion { get { return attrXmlVersion; } }

        public bool IsConn { get { return attrIsConn; } }

        public string ConnName { get { return attrConnName; } }

        /// <summary>
        /// Returns "" when ConnName is empty or is not valid base64 UTF-8, because Base64Decode
        /// swallows errors.
        /// </summary>
        public string ConnName_Base64 { get { return Base64Decode(ConnName); } }

        public string RegKeyLocation
        {
            get
            {
                // Connection keys live in the connections subfolder of Location.
                if (IsConn)
                    return Location + DEFAULT_CONNECTIONS_FOLDER;
                else
                    return Location;
            }
        }

        public string RegKeyName
        {
            get
            {
                // Connection keys are named after ConfigName, e.g. "db1" gives "db1.xml". All
                // other keys share "config.xml".
                if (IsConn)
                    return ConfigName + FILE_EXTENSION;
                else
                    return DEFAULT_FILE_NAME;
            }
        }

        public string RegKeyPath { get { return RegKeyLocation + "/" + RegKeyName; } }

        public string LastErrorMsg
        {
            get { return this.lastErrorMsg; }
            // Null is stored as "" so readers never see null after a set.
            set { this.lastErrorMsg = value != null ? value : ""; }
        }

        public string ConfigXmlString
        {
            get { return configXmlString; }
            set
            {
                // A null assignment is ignored and the previous XML is kept.
                if (value != null)
                {
                    this.configXmlString = value;
                }
            }
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        public string CategoryName
        {
            get { return categoryName; }
        }

        /// <summary>
        /// XMLRegKey Constructor
        /// </summary>
        public XMLRegKey(string xmlConfig)
        {
            // parse the base config.xml and set the attributes for our object
            ConfigXmlString = xmlConfig;
            attrName = GetAttributeTypeInfo(NODE_NAME);
            attrLocation = GetAttributeTypeInfo(NODE_LOCATION);
            attrDescription = GetAttributeTypeInfo(NODE_DESCRIPTION);
            attrConfigKey = GetAttributeTypeInfo(NODE_CONFIG_KEY);
            attrConfigType = GetAttributeTypeInfo(NODE_CONFIG_TYPE);
            attrConfigName = GetAttributeTypeInfo(NODE_CONFIG_NAME);
            attrGuiVersion = GetAttributeTypeInfo(NODE_GUI_VERSION);
            attrXmlVersion = GetAttributeTypeInfo(NODE_XML_VERSION);
            // TryParse writes into the field itself. The ternary then keeps that value, or false
            // when the text is missing or is not "true" or "false".
            attrIsConn = Boolean.TryParse(GetAttributeTypeInfo(NODE_ISCONN), out attrIsConn) ? attrIsConn : false;
            attrConnName = GetAttributeTypeInfo(NODE_CONN_NAME);
            // Display and category names depend on xmlValueClasses, which must already be
            // populated; the static initializer guarantees this.
            displayName = GetDisplayName(attrConfigName);
            categoryName = GetCategoryName(attrConfigName);
        }

        /// <summary>
        /// Gets all classes that match the requirements to be an XML value DTO.
        /// </summary>
        static List<Type> GetXMLValueClasses()
        {
            // type to return
            List<Type> types = new List<Type>();

            // iterate through all assemblies loaded in the app domain
            foreach (var assy in AppDomain.CurrentDomain.GetAssemblies())
            {
                // only load use the assemblies that are loaded with Mgr Web
                if (assy.GetName().ToString().StartsWith("MgrWeb"))
                {
                    // iterator through all types found in the current assembly
                    foreach (var classType in assy.GetTypes())
                    {
                        // set the criteria to find and save the desired types
                        if (classType.IsClass && classType.Namespace == XMLVALUES_NAMESPACE && classType.Name.StartsWith(XMLVALUES_CLASS_NAME))
                        {
                            types.Add(classType);
                        }
                    }
                }
            }

            return types;
        }

        /// <summary>
        /// Grabs all of the XML values and types in a JSON format. 
        /// </summary>
        public string GetAllValuesJson()
        {
            // declare objects
            XmlDocument doc = new XmlDocument();
            List<JsonValueClass> jsonValueList = new List<JsonValueClass>();

            // load the configuration file into an XML doc
            doc.LoadXml(ConfigXmlString);

            // iterate through each of the available <values>
            foreach (XmlNode node in doc.GetElementsByTagName("value"))
            {
                // A value with valueType children is emitted with its nested list. A value without
                // them gets only name and selectedValue.
                List<JsonNestedValueClass> valueList = new List<JsonNestedValueClass>();

                // check to see if there are multiple value types, add them to a new list
                if ((node["valueType"] != null) && (node["valueType"].ChildNodes.Count > 0))
                {
                    foreach (XmlNode cNode in node["valueType"].ChildNodes)
                    {
                        // Every child must carry a "value" attribute, and every value needs <name>
                        // and <selectedValue>, or a NullReferenceException escapes.
                        valueList.Add(new JsonNestedValueClass() { name = cNode.Attributes["value"].Value, selectedValue = cNode.InnerText });
                    }

                    jsonValueList.Add(new JsonValueClass() { name = node[NODE_NAME].InnerText, selectedValue = node["selectedValue"].InnerText, valueTypes = valueList });
                }
                else
                {
                    jsonValueList.Add(new JsonValueClass() { name = node[NODE_NAME].InnerText, selectedValue = node["selectedValue"].InnerText });
                }
            }

            return JsonConvert.SerializeObject(jsonValueList);
        }

        public string GetAllValuesJsonNameValue()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                JObject jObj = new JObject();
                JArray jObjArr = new JArray();
                var dataAttr = new XMLDataAttributes();
                var tempConfigName = ConfigName;
                int i = 0;

                // The data attributes decide the output shape: a flat object, values nested per
                // parent name, or an array under IndexBaseName.
                dataAttr = GetDataAttributes(ConfigName);

                // load the configuration file into an XML doc
                doc.LoadXml(ConfigXmlString);

                // iterate through each of the available <values>
                foreach (XmlNode node in doc.GetElementsByTagName("value"))
                {
                    string valueName = (node[NODE_NAME] != null) ? node[NODE_NAME].InnerText : "";
                    string selectedValue = (node["selectedValue"] != null) ? node["selectedValue"].InnerText : "";
                    string nodeType = (node["type"] != null) ? node["type"].InnerText : "";
                    // Defined names take encoding and type from the XMLValues_ class; other names
                    // use the "type" markers stored in the XML.
                    bool isValidNode = IsValidDefinedXMLNode(tempConfigName, valueName);

                    XMLEncryptionType xmlValueEncrypType = new XMLEncryptionType();

                    // reset the name if the data attribute is indexed named
                    if (dataAttr.HasIndexedName)
                    {
                        if (!string.IsNullOrWhiteSpace(dataAttr.IndexBaseName))
                        {
                            valueName = i.ToString();
                        }
                        else
                        {
                            valueName = i.ToString();
                        }
                    }

                    // check to see if there are multiple value types, add them to a new list
                    if ((node["valueType"] != null) && (node["valueType"].ChildNodes.Count > 0))
                    {
                        JObject jNestObj = new JObject();

                        // iterate through each child node
                        foreach (XmlNode cNode in node["valueType"].ChildNodes)
                        {
                            // add to JSON type because there was a value
                            if (cNode.Attributes["value"] != null)
                            {
                                string cValueName = cNode.Attributes["value"].Value;
                                string cSelectedValue = (cNode.InnerText != null) ? cNode.InnerText : "";
                                string cNodeType = (cNode.Attributes["type"] != null) ? cNode.Attributes["type"].Value : "";
                                bool cIsValidNode = IsValidDefinedXMLNode(tempConfigName, cValueName);
                                XMLEncryptionType cXMLValueEncrypType = new XMLEncryptionType();

                                // decrypt and possibly clean the string
                                // set the value as a string in the jobject to avoid deviation from string format into something else by Toolkit.ObderenStringBlur.Decode
                                if (cIsValidNode)
                                {
                                    if (!string.IsNullOrWhiteSpace(cSelectedValue))
                                    {
                                        cXMLValueEncrypType = GetEncryptionType(tempConfigName, cValueName);
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrWhiteSpace(cNodeType))
                                    {
                                        switch (cNodeType)
                                        {
                                            case "base64":
                                                cXMLValueEncrypType.IsBase64 = true;
                                                break;
                                            case "encryption1":
                                                cXMLValueEncrypType.IsEncoded = true;
                                                break;
                                            case "encryption2":
                                                cXMLValueEncrypType.IsBlured = true;
                                                break;
                                        }
                                    }
                                }

                                // Base64 values are returned still encoded. Only blurred or
                                // encrypted values are decoded for the client.
                                if (cXMLValueEncrypType.IsBase64 == false)
                                {
                                    if (cXMLValueEncrypType.IsBlured == true)
                                    {
                                        // Decoded text is trimmed of NUL characters left over from
                                        // decoding.
                                        cSelectedValue = CleanString(ObderenStringBlur.Decode(cSelectedValue));
                                    }
                                    else if (cXMLValueEncrypType.IsEncoded == true)
                                    {
                                        cSelectedValue = CleanString(NxcCrypto.Decrypt(cSelectedValue));
                                    }
                                }

                                // bool values need to be converted to boolean string
                                if (cIsValidNode)
                                {
                                    var cXmlValueType = GetXMLValueType(tempConfigName, cValueName);

                                    // Booleans are normalised to "true" or "false". Unparsable
                                    // text becomes "false".
                                    if ((cXmlValueType == "bool") || (cXmlValueType == "boolean"))
                                    {
                                        cSelectedValue = SafeConvertBooleanString(cSelectedValue);
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrWhiteSpace(cNodeType))
                                    {
                                        switch (cNodeType)
                                        {
                                            case "bool":
                                            case "boolean":
                                                cSelectedValue = SafeConvertBooleanString(cSelectedValue);
                                                break;
                                        }
                                    }
                                }

                                // add data to the appropriate JSON object
                                if (!dataAttr.HasNestedValues)
                                {
                                    // JObject.Add throws on a repeated key. The outer catch then
                                    // turns the whole result into "".
                                    jObj.Add(cValueName, cSelectedValue);
                                }
                                else
                                {
                                    jNestObj.Add(cValueName, cSelectedValue);
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }

                        if (dataAttr.HasNestedValues)
                        {
                            if (dataAttr.GetValuesAsObjectArray)
                            {
                                // In array mode each parent value becomes one object in the array,
                                // and the parent name is not kept.
                                jObjArr.Add(jNestObj);
                            }
                            else
                            {
                                jObj.Add(valueName, jNestObj);
                            }
                        }
                        else
                        {
                            if (isValidNode)
                            {
                                if (!string.IsNullOrWhiteSpace(valueName))
                                {
                                    xmlValueEncrypType = GetEncryptionType(tempConfigName, valueName);
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(nodeType))
                                {
                                    switch (nodeType)
                                    {
                                        case "base64":
                                            xmlValueEncrypType.IsBase64 = true;
                                            break;
                                        case "encryption1":
                                            xmlValueEncrypType.IsEncoded = true;
                                            break;
                                        case "encryption2":
                                            xmlValueEncrypType.IsBlured = true;
                                            break;
                                    }
                                }
                            }

                            if (xmlValueEncrypType.IsBase64 == false)
                            {
                                if (xmlValueEncrypType.IsBlured == true)
                                {
                                    selectedValue = CleanString(ObderenStringBlur.Decode(selectedValue));
                                }
                                else if (xmlValueEncrypType.IsEncoded == true)
                                {
                                    selectedValue = CleanString(NxcCrypto.Decrypt(selectedValue));
                                }
                            }

                            // bool values need to be converted to boolean string
                            if (isValidNode)
                            {
                                var xmlValueType = GetXMLValueType(tempConfigName, valueName);

                                if ((xmlValueType == "bool") || (xmlValueType == "boolean"))
                                {
                                    selectedValue = SafeConvertBooleanString(selectedValue);
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(nodeType))
                                {
                                    switch (nodeType)
                                    {
                                        case "bool":
                                        case "boolean":
                                            selectedValue = SafeConvertBooleanString(selectedValue);
                                            break;
                                    }
                                }
                            }

                            // add to the correct method JOject
                            if (dataAttr.GetValuesAsObjectArray)
                            {
                                JObject tmpJobj = new JObject();
                                tmpJobj.Add(valueName, selectedValue);
                                jObjArr.Add(tmpJobj);
                            }
                            else
                            {
                                // check to see if the key is already in the object
                                if (jObj[valueName] == null)
                                {
                                    jObj.Add(valueName, selectedValue);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (isValidNode)
                        {
                            if (!string.IsNullOrWhiteSpace(valueName))
                            {
                                xmlValueEncrypType = GetEncryptionType(tempConfigName, valueName);
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(nodeType))
                            {
                                switch (nodeType)
                                {
                                    case "base64":
                                        xmlValueEncrypType.IsBase64 = true;
                                        break;
                                    case "encryption1":
                                        xmlValueEncrypType.IsEncoded = true;
                                        break;
                                    case "encryption2":
                                        xmlValueEncrypType.IsBlured = true;
                                        break;
                                }
                            }
                        }

                        if (xmlValueEncrypType.IsBase64 == false)
                        {
                            if (xmlValueEncrypType.IsBlured == true)
                            {
                                selectedValue = CleanString(ObderenStringBlur.Decode(selectedValue));
                            }
                            else if (xmlValueEncrypType.IsEncoded == true)
                            {
                                selectedValue = CleanString(NxcCrypto.Decrypt(selectedValue));
                            }
                        }

                        // bool values need to be converted to boolean string
                        if (isValidNode)
                        {
                            var xmlValueType = GetXMLValueType(tempConfigName, valueName);

                            if ((xmlValueType == "bool") || (xmlValueType == "boolean"))
                            {
                                selectedValue = SafeConvertBooleanString(selectedValue);
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(nodeType))
                            {
                                switch (nodeType)
                                {
                                    case "bool":
                                    case "boolean":
                                        selectedValue = SafeConvertBooleanString(selectedValue);
                                        break;
                                }
                            }
                        }

                        // Scalar values are NUL-trimmed even when they were not decoded.
                        selectedValue = CleanString(selectedValue);

                        // add to the correct method JObject
                        if (dataAttr.HasNestedValues)
                        {
                            if (dataAttr.GetValuesAsObjectArray)
                            {
                                JObject tmpJObj = new JObject();
                                tmpJObj.Add(valueName, selectedValue);

                                jObjArr.Add(tmpJObj);
                            }
                            else
                            {
                                // No duplicate check on this path. A repeated name throws, and the
                                // catch returns "".
                                jObj.Add(valueName, selectedValue);
                            }
                        }
                        else
                        {
                            jObj.Add(valueName, selectedValue);
                        }
                    }

                    // Counts every value node, including skipped or empty ones, so indexed names
                    // follow document order.
                    i = (i + 1);
                }

                if (dataAttr.GetValuesAsObjectArray)
                {
                    // Array output is wrapped as { IndexBaseName: [ ... ] }.
                    return JsonConvert.SerializeObject(new JObject() { { dataAttr.IndexBaseName, jObjArr } });
                }
                else
                {
                    return JsonConvert.SerializeObject(jObj);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as "", not as partial JSON.
                Log.LogException(ex, Log.DebugLogging);
                return "";
            }
        }

        /// <summary>
        /// Retrieves all of the value type data from a specified node or type.
        /// </summary>
        /// <param name="keyName">The name of the node type to return the value type from.</param>
        public Dictionary<string, string> GetAllValueTypeData(string keyName)
        {
            // declare objects
            Dictionary<string, string> valueTypes = new Dictionary<string, string>();

            // load the configuration file into an XML doc
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ConfigXmlString);

            // iterate through each of the available <values>
            foreach (XmlNode node in doc.GetElementsByTagName("value"))
            {
                // find the entry in the configuration file
                if (node[NODE_NAME].InnerText == keyName)
                {
                    // iterate through each child node
                    foreach (XmlNode cNode in node["valueType"].ChildNodes)
                    {
                        // Dictionary.Add throws on a repeated value attribute. Every matching
                        // value node must have a valueType element.
                        valueTypes.Add(cNode.Attributes["value"].Value, cNode.InnerText);
                    }
                }
            }

            return valueTypes;
        }

        public string GetCategoryName(string xmlConfigName)
        {
            var value = "";

            foreach (var classType in xmlValueClasses)
            {
                var attrValues = classType.GetCustomAttributes(typeof(XMLConfigAttr), false);

                if ((attrValues == null) || (attrValues.Length <= 0)) continue;

                // A return inside the lambda only ends the current attribute. Scanning continues
                // over later classes, so the last class with a matching category wins.
                attrValues.ToList().ForEach(a =>
                {
                    XMLConfigAttr attr = (XMLConfigAttr)a;

                    if ((attr == null) || (attr.XMLName != xmlConfigName)) return;

                    // create an instance of the class to get fields from
                    object obj = Activator.CreateInstance(classType);

                    // search for the XMLCategoryAttribute type
                    foreach (var fieldInfo in classType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
                    {
                        // get the tempValue for the current field
                        XMLCategoryAttribute tempVal = fieldInfo.FieldType == typeof(XMLCategoryAttribute) ? (XMLCategoryAttribute)fieldInfo.GetValue(obj) : null;
                        if (tempVal != null)
                        {
                            value = tempVal.CategoryName;

                            // break after the first instance of the category name is found
                            return;
                        }
                    }
                });
            }

            return value;
        }

        /// <summary>
        /// Get's the property name in the XML value class that correlates to the XML configuration value.
        /// </summary>
        public string GetDisplayName(string xmlConfigName)
        {
            // Defaults to the config name itself when no class declares a display name. If several
            // classes match, the last one wins.
            var value = xmlConfigName;

            foreach (var classType in xmlValueClasses)
            {
                var attrValues = classType.GetCustomAttributes(typeof(XMLConfigAttr), false);

                if ((attrValues != null) && (attrValues.Length > 0))
                {
                    attrValues.ToList().ForEach(a =>
                    {
                        XMLConfigAttr attr = (XMLConfigAttr)a;

                        if ((attr != null) && (attr.XMLName == xmlConfigName))
                        {
                            value = attr.DisplayName;
                        }
                    });
                }
            }

            return value;
        }

        public XMLDataAttributes GetDataAttributes(string xmlConfigName)
        {
            // Returns default data attributes when no class matches, so callers never get null.
            var dataAttr = new XMLDataAttributes();

            foreach (var classType in xmlValueClasses)
            {
                var attrValues = classType.GetCustomAttributes(typeof(XMLConfigAttr), false);

                if ((attrValues == null) || (attrValues.Length <= 0)) continue;

                attrValues.ToList().ForEach(a =>
                {
                    XMLConfigAttr attr = (XMLConfigAttr)a;

                    if ((attr == null) || (attr.XMLName != xmlConfigName)) return;

                    // create an instance of the class to get fields from
                    object obj = Activator.CreateInstance(classType);

                    // search for the XMLDataAttributes type
                    foreach (var fieldInfo in classType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
                    {
                        // get the tempValue for the current field
                        XMLDataAttributes tempVal = fieldInfo.FieldType == typeof(XMLDataAttributes) ? (XMLDataAttributes)fieldInfo.GetValue(obj) : null;
                        if (tempVal != null)
                        {
                            dataAttr = tempVal;

                            // break after the first instance of the data attributes is found
                            return;
                        }
                    }
                });
            }

            return dataAttr;
        }

        public XMLEncryptionType GetEncryptionType(string xmlConfigName, string xmlValueName)
        {
            var encryptType = new XMLEncryptionType();

            // find all of the XMLValue classes registered in the XMLRegKeyWrapper Namespace
            var xmlValueClasses = Assembly.GetExecutingAssembly().GetTypes().Where(t => (t.IsClass && (t.Namespace == XMLVALUES_NAMESPACE) && t.Name.Contains(XMLVALUES_CLASS_NAME)));

            foreach (var classType in xmlValueClasses)
            {
                // get all of the registered types in each class library
                var attrValues = classType.GetCustomAttributes(typeof(XMLConfigAttr), false);

                if ((attrValues == null) || (attrValues.Length <= 0)) continue;

                attrValues.ToList().ForEach(a =>
                {
                    XMLConfigAttr attr = (XMLConfigAttr)a;

                    if ((attr == null) || (attr.XMLName != xmlConfigName)) return;

                    // create an instance of the class to get fields from
                    object obj = Activator.CreateInstance(classType);

                    // search for the XMLValueAttribute or XMLvalueTypeAttribute types
                    foreach (var fieldInfo in classType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
                    {
                        XMLValueAttribute tempVal = fieldInfo.FieldType == typeof(XMLValueAttribute) ? (XMLValueAttribute)fieldInfo.GetValue(obj) : null;
                        XMLValueTypeAttribute tempValType = fieldInfo.FieldType == typeof(XMLValueTypeAttribute) ? (XMLValueTypeAttribute)fieldInfo.GetValue(obj) : null;

                        // The first field whose name matches, either as a value or as a valueType,
                        // decides the result.
                        if ((tempVal != null) && (tempVal.Name == xmlValueName))
                        {
                            encryptType = tempVal.EncryptionType;
                            // return after the first instance of the Type name is found
                            return;
                        }
                        else if ((tempValType != null) && (tempValType.ValueName == xmlValueName))
                        {
                            encryptType = tempValType.EncryptionType;
                            // return after the first instance of the Type name is found
                            return;
                        }
                    }
                });
            }
            // Returns a fresh, all-false encryption type when nothing matches.
            return encryptType;
        }

        public string GetMD5Hash()
        {
            var md5 = MD5.Create();
            // Line endings are normalised first, so the same config hashes the same whether it was
            // saved with CRLF or LF.
            var configXmlString = this.ConfigXmlString.Replace("\r\n", "\n");
            var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(configXmlString));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            var sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" gives two lowercase hex digits per byte, so the 16-byte MD5 becomes a
                // 32-character string.
                sBuilder.Append(hash[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        public List<string> GetMultipleValueTypeData(XMLValueAttribute keyValue, XMLValueTypeAttribute keyValueType)
        {
            List<string> values = new List<string>();

            // load the configuration file into an XML doc
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ConfigXmlString);

            // iterate through each of the available <values>
            foreach (XmlNode node in doc.GetElementsByTagName("value"))
            {
                // find the entry in the configuration file
                if (node[NODE_NAME].InnerText == keyValue.Name)
                {
                    // iterate through each child node
                    foreach (XmlNode cNode in node["valueType"].ChildNodes)
                    {
                        string attrValue = cNode.Attributes["value"].Value;

                        // Collects all children with this value attribute, so repeated entries are
                        // all returned.
                        if (attrValue == keyValueType.ValueName)
                        {
                            values.Add(cNode.InnerText);
                        }
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// Grabs the selected value from a specified node.
        /// </summary>
        /// <param name="keyName">The name of the node to return the value from.</param>
        public string GetSelectedValueData(string keyName)
        {
            XmlDocument doc = new XmlDocument();
            string value = null;

            // load the configuration file into an XML doc
            doc.LoadXml(ConfigXmlString);

            // iterate through the node
            foreach (XmlNode node in doc.GetElementsByTagName("value"))
            {
                // find the entry in the configuration file
                if (node[NODE_NAME].InnerText == keyName)
                {
                    // The first matching value wins. Null is returned when the name is absent.
                    value = node["selectedValue"].InnerText;
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// Grabs the attribute value from a specified field.
        /// </summary>
        public string GetAttributeTypeInfo(string attrName)
        {
            string value = null;
            if (!String.IsNullOrWhiteSpace(attrName))
            {
                // load the configuration file into an XML doc (no namespace)
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(ConfigXmlString);

                // iterate through the node finding the desire node type
                foreach (XmlNode node in doc.GetElementsByTagName("attr"))
                {
                    // Returns the first <attr> element that has this child; null when none has it
                    // or the name is blank.
                    if (node[attrName] != null)
                    {
                        value = node[attrName].InnerText;
                        break;
                    }
                }
            }

            return value;
        }

        public XMLValueAttribute GetXMLValueAttribute(string xmlConfigName, string xmlValueName)
        {
            XMLValueAttribute value = new XMLValueAttribute();
            bool wasFound = false;

            // find all of the XMLValue classes registered in the XMLRegKeyWrapper Namespace
            var xmlValueClasses = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.IsClass && t.Namespace == XMLVALUES_NAMESPACE && t.Name.Contains(XMLVALUES_CLASS_NAME));

            foreach (var classType in xmlValueClasses)
            {
                // get all of the registered types in each class library
                var attrValues = classType.GetCustomAttributes(typeof(XMLConfigAttr), false);

                if ((attrValues == null) || (attrValues.Length <= 0)) continue;

                attrValues.ToList().ForEach(a =>
                {
                    XMLConfigAttr attr = (XMLConfigAttr)a;

                    if ((attr == null) || (attr.XMLName != xmlConfigName)) return;

                    // create an instance of the class to get fields from
                    object obj = Activator.CreateInstance(classType);

                    // search for the XMLValueAttribute type
                    foreach (var fieldInfo in classType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
                    {
                        // get the tempValue for the current field
                        XMLValueAttribute tempVal = fieldInfo.FieldType == typeof(XMLValueAttribute) ? (XMLValueAttribute)fieldInfo.GetValue(obj) : null;
                        if (tempVal != null)
                        {
                            // Only plain value definitions are matched here; valueType definitions
                            // have their own lookup.
                            if (tempVal.Name == xmlValueName)
                            {
                                value = tempVal;
                                wasFound = true;
                                // break after the first instance of the Type name is found
                                return;
                            }
                        }
                    }
                });
            }

            // return null if nothing is found
            if (!wasFound)
                value = null;

            return value;
        }

        public XMLValueAttribute GetXMLValueAttribute(XmlDocument doc, string xmlValueName)
        {
            var value = new XMLValueAttribute();
            var wasFound = false;

            try
            {
                // iterate through each of the available <values>
                foreach (XmlNode node in doc.GetElementsByTagName("value"))
                {
                    string valueName = (node[NODE_NAME] != null) ? node[NODE_NAME].InnerText : "";
                    string valueType = (node["type"] != null) ? node["type"].InnerText : "";

                    // A match with no <type> still counts as found and returns a default
                    // attribute.
                    if (valueName == xmlValueName)
                    {
                        wasFound = true;

                        if (string.IsNullOrWhiteSpace(valueType))
                            break;

                        // The three encoding markers set encryption flags. Any other text is taken
                        // as the value's .NET type name.
                        switch (valueType)
                        {
                            case "base64":
                                value.EncryptionType.IsBase64 = true;
                                break;
                            case "encryption1":
                                value.EncryptionType.IsEncoded = true;
                                break;
                            case "encryption2":
                                value.EncryptionType.IsBlured = true;
                                break;
                            default:
                                value.Type = valueType;
                                break;
                        }

                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                // A failure while scanning reports not found rather than a partial result.
                wasFound = false;
            }

            // return null if nothing is found
            if (!wasFound)
                value = null;

            return value;
        }

        public XMLValueTypeAttribute GetXMLValueTypeAttribute(string xmlConfigName, string xmlValueName)
        {
            XMLValueTypeAttribute value = new XMLValueTypeAttribute();
            bool wasFound = false;

            // find all of the XMLValue classes registered in the XMLRegKeyWrapper Namespace
            var xmlValueClasses = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.IsClass && t.Namespace == XMLVALUES_NAMESPACE && t.Name.Contains(XMLVALUES_CLASS_NAME));

            foreach (var classType in xmlValueClasses)
            {
                // get all of the registered types in each class library
                var attrValues = classType.GetCustomAttributes(typeof(XMLConfigAttr), false);

                if ((attrValues == null) || (attrValues.Length <= 0)) continue;

                attrValues.ToList().ForEach(a =>
                {
                    XMLConfigAttr attr = (XMLConfigAttr)a;

                    if ((attr == null) || (attr.XMLName != xmlConfigName)) return;

                    // create an instance of the class to get fields from
                    object obj = Activator.CreateInstance(classType);

                    // search for the XMLValueTypeAttribute type
                    foreach (var fieldInfo in classType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
                    {
                        // get the tempValue for the current field
                        XMLValueTypeAttribute tempVal = fieldInfo.FieldType == typeof(XMLValueTypeAttribute) ? (XMLValueTypeAttribute)fieldInfo.GetValue(obj) : null;
                        if (tempVal != null)
                        {
                            if (tempVal.ValueName == xmlValueName)
                            {
                                value = tempVal;
                                wasFound = true;

                                // break after the first instance of the Type name is found
                                return;
                            }
                        }
                    }
                });
            }

            // return null if nothing is found
            if (!wasFound)
                value = null;

            return value;
        }

        public XMLValueTypeAttribute GetXMLValueTypeAttribute(XmlDocument doc, string xmlValueName)
        {
            var valueTypeAttr = new XMLValueTypeAttribute();
            bool wasFound = false;

            try
            {
                // iterate through each of the available <values>
                foreach (XmlNode node in doc.GetElementsByTagName("value"))
                {
                    // iterate through each child node
                    if ((node["valueType"] != null) && (node["valueType"].ChildNodes.Count > 0))
                    {
                        foreach (XmlNode cNode in node["valueType"].ChildNodes)
                        {
                            string attrValueName = (cNode.Attributes["value"] != null) ? cNode.Attributes["value"].Value : "";
                            string attrValueType = (cNode.Attributes["type"] != null) ? cNode.Attributes["type"].Value : "";

                            if (attrValueName == xmlValueName)
                            {
                                wasFound = true;

                                // A matching child without a type attribute still counts as found,
                                // with default settings.
                                if (string.IsNullOrWhiteSpace(attrValueType))
                                    break;

                                switch (attrValueType)
                                {
                                    case "base64":
                                        valueTypeAttr.EncryptionType.IsBase64 = true;
                                        break;
                                    case "encryption1":
                                        valueTypeAttr.EncryptionType.IsEncoded = true;
                                        break;
                                    case "encryption2":
                                        valueTypeAttr.EncryptionType.IsBlured = true;
                                        break;
                                    default:
                                        valueTypeAttr.Type = attrValueType;
                                        break;
                                }

                                break;
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }

                    // Stops the outer scan as soon as the inner loop found the name.
                    if (wasFound)
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
            }

            // return null if nothing is found
            if (!wasFound)
                valueTypeAttr = null;

            return valueTypeAttr;
        }

        /// <summary>
        /// Grabs the value type data from a specified node.
        /// </summary>
        /// <param name="keyName">The name of the node type to return the value type from.</param>
        /// <param name="valueTypeName">The name of the value type to return the data from.</param>
        public string GetValueTypeData(string keyName, string valueTypeName)
        {
            XmlDocument doc = new XmlDocument();
            string value = null;

            // load the configuration file into an XML doc
            doc.LoadXml(ConfigXmlString);

            // iterate through each of the available <values>
            foreach (XmlNode node in doc.GetElementsByTagName("value"))
            {
                bool valueFound = false;

                // find the entry in the configuration file
                if (node[NODE_NAME].InnerText == keyName)
                {
                    // iterate through each child node
                    foreach (XmlNode cNode in node["valueType"].ChildNodes)
                    {
                        // The first child with this value attribute wins. Null is returned when
                        // the pair is absent.
                        if (cNode.Attributes["value"].Value == valueTypeName)
                        {
                            value = cNode.InnerText;
                            valueFound = true;
                            break;
                        }
                    }

                    if (valueFound)
                        break;
                }
            }

            return value;
        }

        /// <summary>
        /// Pulls the xml config data from the node
        /// </summary>
        public string GetXmlValue(XMLValueAttribute keyValue, XMLValueTypeAttribute keyValueType)
        {
            string value = null;

            // With a valueType the nested child is read; otherwise the value's selectedValue is
            // read.
            if (keyValueType != null)
            {
                value = GetValueTypeData(keyValue.Name, keyValueType.ValueName);
            }
            else
            {
                value = GetSelectedValueData(keyValue.Name);
            }

            return value;
        }

        /// <summary>
        /// Used to check if the XML value if of a correct type or not. The types are the .NET types i.e. string, int, bool, etc.
        /// </summary>
        public string GetXMLValueType(string xmlConfigName, string xmlValueName)
        {
            // Starts from the default Type of XMLValueAttribute, returned when no definition
            // matches.
            var xmlValueType = (new XMLValueAttribute()).Type;

            // find all of the XMLValue classes registered in the XMLRegKeyWrapper Namespace
            var xmlValueClasses = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.IsClass && t.Namespace == XMLVALUES_NAMESPACE && t.Name.Contains(XMLVALUES_CLASS_NAME));

            foreach (var classType in xmlValueClasses)
            {
                // get all of the registered types in each class library
                var attrValues = classType.GetCustomAttributes(typeof(XMLConfigAttr), false);

                if ((attrValues == null) || (attrValues.Length <= 0)) continue;

                attrValues.ToList().ForEach(a =>
                {
                    XMLConfigAttr attr = (XMLConfigAttr)a;

                    if ((attr == null) || (attr.XMLName != xmlConfigName)) return;

                    // create an instance of the class to get fields from
                    object obj = Activator.CreateInstance(classType);

                    // search for the XMLValueAttribute or XMLvalueTypeAttribute types
                    foreach (var fieldInfo in classType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
                    {
                        // get the tempValue for the current field
                        XMLValueAttribute tempVal = fieldInfo.FieldType == typeof(XMLValueAttribute) ? (XMLValueAttribute)fieldInfo.GetValue(obj) : null;
                        XMLValueTypeAttribute tempValType = fieldInfo.FieldType == typeof(XMLValueTypeAttribute) ? (XMLValueTypeAttribute)fieldInfo.GetValue(obj) : null;

                        if ((tempVal != null) && (tempVal.Name == xmlValueName))
                        {
                            xmlValueType = tempVal.Type;
                            // return after the first instance of the Type name is found
                            return;
                        }
                        else if ((tempValType != null) && (tempValType.ValueName == xmlValueName))
                        {
                            xmlValueType = tempValType.Type;
                            // return after the first instance of the Type name is found
                            return;
                        }
                    }
                });
            }
            return xmlValueType;
        }

        /// <summary>
        /// Returns the full path of the XML configuration file for the respective object. The path is relative to the running
        /// directory of the application that is using this class.
        /// </summary>
        public string GetFullPath()
        {
            string path = "";

            if (IsConn)
            {
                // This path is built from the connName attribute, while RegKeyName is built from
                // ConfigName.
                path = GetAttributeTypeInfo(NODE_LOCATION) + "/connections/" + GetAttributeTypeInfo(NODE_CONN_NAME) + FILE_EXTENSION;
            }
            else
            {
                path = GetAttributeTypeInfo(NODE_LOCATION) + "/config.xml";
            }

            return path;
        }

        public bool RemoveAllValueNodes()
        {
            // declare objects
            XmlDocument doc = new XmlDocument();
            bool hasError = false;

            try
            {
                // load the config string as an xml doc for manipulation
                doc.LoadXml(ConfigXmlString);

                // remove all nodes inside the root values node
                foreach (XmlNode node in doc.GetElementsByTagName("values"))
                {
                    // RemoveAll clears the children and also any attributes of each <values>
                    // element.
                    node.RemoveAll();
                }

                // save the xml changes
                ConfigXmlString = doc.InnerXml;
            }
            catch (Exception)
            {
                // Returns true on failure. The naming is inverted relative to a success flag.
                hasError = true;
            }

            return hasError;
        }

        /// <summary>
        /// Removes a node from the config string.
        /// </summary>
        public bool RemoveValueNode(string valueName)
        {
            // declare objects
            XmlDocument doc = new XmlDocument();
            bool hasError = false;

            try
            {
                // load the config string as an xml doc for manipulation
                doc.LoadXml(ConfigXmlString);

                // iterate through the config doc to find the target node
                foreach (XmlNode node in doc.GetElementsByTagName("value"))
                {
                    // remove the found node
                    if (node[NODE_NAME].InnerText == valueName)
                    {
                        // Removal changes the live node list, so the loop must stop right after
                        // it. Only the first matching value is removed.
                        node.ParentNode.RemoveChild(node);
                        break;
                    }
                }

                // save the xml changes
                ConfigXmlString = doc.InnerXml;
            }
            catch (Exception)
            {
                hasError = true;
            }

            return hasError;
        }

        /// <summary>
        /// Removes the data in a valueType node instead of the selectedValue node.
        /// </summary>
        /// <param name="valueName">The name of the node that holds the value type node.</param>
        /// <param name="valueTypeName">The name of the value type node to remove.</param>
        public bool RemoveValueTypeNode(string valueName, string valueTypeName)
        {
            // declare objects
            XmlDocument doc = new XmlDocument();
            bool hasError = false;

            try
            {
                // load the config string as an xml doc for manipulation
                doc.LoadXml(ConfigXmlString);

                // iterate through the config doc to find the target node
                foreach (XmlNode node in doc.GetElementsByTagName("value"))
                {
                    bool valueFound = false;

                    // remove the value type from the found node
                    if (node[NODE_NAME].InnerText == valueName)
                    {
                        foreach (XmlNode cNode in node["valueType"].ChildNodes)
                        {
                            if (cNode.Attributes["value"].Value == valueTypeName)
                            {
                                valueFound = true;

                                // Stops after the first removal for the same reason: the child
                                // list changes while it is being enumerated.
                                node["valueType"].RemoveChild(cNode);
                                break;
                            }
                        }

                        if (valueFound)
                            break;
                    }
                }

                // save the xml changes
                ConfigXmlString = doc.InnerXml;
            }
            catch (Exception)
            {
                hasError = true;
            }

            return hasError;
        }

        /// <summary>
        /// Sets all of the value nodes in the xml string, but not the all of the attr values. The values nodes are dynamic and 
        /// </summary>
        public string SetAllValuesJson(string jsonString, bool isNested = false, bool icConn = false, bool formatXml = true)
        {
            string returnXmlString = "";
            string orgXmlString = "";
            var tempConfigName = ConfigName;

            try
            {
                // load the config string as an xml doc for manipulation
                var doc = new XmlDocument();
                var dataAttr = new XMLDataAttributes();

                doc.LoadXml(ConfigXmlString);
                // Snapshot of the config before any edits. The outer catch returns it, so a hard
                // failure leaves the caller with the starting XML.
                orgXmlString = (formatXml ? ConfigXmlString : doc.InnerXml);

                dataAttr = GetDataAttributes(ConfigName);

                // clear all of the existing value nodes if specified
                if (dataAttr.RemoveAllExistingValues)
                {
                    // This rewrites ConfigXmlString, but 'doc' was already loaded from the earlier
                    // text. Lookups through 'doc' below still see the value nodes as they were
                    // before removal.
                    RemoveAllValueNodes();
                }

                // parse the json string
                JObject jsonValueObj = JObject.Parse(jsonString);

                // clean non required properties
                jsonValueObj.Remove("set_values");
                jsonValueObj.Remove("updatevalues");

                // iterate through each json key/value 'value' node
                foreach (var jsonKeyVal in jsonValueObj)
                {
                    // cache the current name and value for error handling
                    string propertyName = jsonKeyVal.Key.ToString();
                    string propertyValue = jsonKeyVal.Value.ToString();

                    // Each property is handled in its own try, so one bad value is logged and
                    // skipped without losing the others.
                    try // inner try/catch for non-critical failure so other properties can be update
                    {
                        if ((jsonKeyVal.Value.Type == JTokenType.Array) || (jsonKeyVal.Value.Type == JTokenType.Object))
                        {
                            // Arrays are split into one indexed value node per element only when
                            // the data attributes declare nested values. Otherwise the token is
                            // parsed as an object below.
                            if ((jsonKeyVal.Value.Type == JTokenType.Array) && (dataAttr.HasNestedValues))
                            {
                                JArray tmpJsonValueObj = JArray.Parse(propertyValue);

                                int i = 0;

                                foreach (JObject cJObj in tmpJsonValueObj)
                                {
                                    // Index names come out as IndexBaseName plus position, e.g.
                                    // "item0", "item1", or bare "0", "1" when no base name is set.
                                    if (!string.IsNullOrWhiteSpace(dataAttr.IndexBaseName))
                                    {
                                        propertyName = dataAttr.IndexBaseName + i.ToString();
                                    }
                                    else
                                    {
                                        propertyName = i.ToString();
                                    }

                                    foreach (var cJKeyVal in cJObj)
                                    {
                                        string cPropName = cJKeyVal.Key.ToString();
                                        string cPropVal = CleanString(cJKeyVal.Value.ToString());

                                        // Empty values skip typing and encoding and are written
                                        // through unchanged.
                                        if (!string.IsNullOrWhiteSpace(cPropVal))
                                        {
                                            string tempValue = cPropVal;

                                            bool tempIndicateBase64 = false;
                                            bool tempIndicateIsString = false;
                                            var isValidNode = IsValidDefinedXMLNode(tempConfigName, cPropName);
                                            string expectedValType = "";
                                            XMLEncryptionType xmlValueEncrypType = new XMLEncryptionType();
                                            var xmlAttribValue = new XMLValueAttribute();
                                            var xmlAttribValueType = new XMLValueTypeAttribute();


                                            // load defined types or attributes from file if it found them in the default brimelio schema.xml file
                                            if (isValidNode)
                                            {
                                                xmlAttribValue = GetXMLValueAttribute(tempConfigName, cPropName);
                                                xmlAttribValueType = GetXMLValueTypeAttribute(tempConfigName, cPropName);
                                            }
                                            else
                                            {
                                                xmlAttribValue = GetXMLValueAttribute(doc, cPropName);
                                                xmlAttribValueType = GetXMLValueTypeAttribute(doc, cPropName);
                                            }

                                            // A valueType definition takes precedence over a plain
                                            // value definition when both resolve.
                                            if (xmlAttribValueType != null)
                                            {
                                                xmlValueEncrypType = xmlAttribValueType.EncryptionType;
                                                tempIndicateBase64 = xmlAttribValueType.ValuePassedAsBase64;
                                                tempIndicateIsString = xmlAttribValueType.Type == "string" ? true : false;
                                                expectedValType = xmlAttribValueType.Type;
                                            }
                                            else if (xmlAttribValue != null)
                                            {
                                                xmlValueEncrypType = xmlAttribValue.EncryptionType;
                                                tempIndicateBase64 = xmlAttribValue.ValuePassedAsBase64;
                                                tempIndicateIsString = xmlAttribValue.Type == "string" ? true : false;
                                                expectedValType = xmlAttribValue.Type;
                                            }

                                            // check if the expected value is of a bool type
                                            if ((expectedValType == "bool") || (expectedValType == "boolean"))
                                            {
                                                tempValue = SafeConvertBooleanString(tempValue);
                                            }

                                            // check if a string of type 'string' is actually base 64 encoded
                                            if (IsBase64String(tempValue) && tempIndicateBase64 && tempIndicateIsString)
                                            {
                                                string decodedBase64String = Base64Decode(tempValue);

                                                // is correctly base64 encoded, so decode and re-encode it
                                                if (!HasNonASCIIChars(decodedBase64String))
                                                {
                                                    tempValue = decodedBase64String;
                                                }
                                                tempValue = Base64Encode(tempValue);
                                            }

                                            // encrypt the value if it is not base 64 encoded
                                            if (xmlValueEncrypType != null)
                                            {
                                                if (xmlValueEncrypType.IsBase64)
                                                {
                                                    // encode it to base 64
                                                    tempValue = Base64Encode(tempValue);
                                                }
                                                else if (xmlValueEncrypType.IsBlured == true)
                                                {
                                                    tempValue = ObderenStringBlur.Encode(tempValue);
                                                }
                                                else if (xmlValueEncrypType.IsEncoded == true)
                                                {
                                                    tempValue = NxcCrypto.Encrypt(tempValue);
                                                }
                                            }

                                            if (dataAttr.HasNestedValues)
                                            {
                                                // Every Set* call reloads ConfigXmlString and writes
                                                // it back, so the edits made across loop iterations
                                                // accumulate in that property.
                                                SetValueTypeData(propertyName, cPropName, tempValue, IsConn, dataAttr.CreateValuesIfDoesntExist, true);
                                            }
                                            else
                                            {
                                                SetAnyDataNode(cPropName, tempValue, IsConn, false, false, true);
                                            }
                                        }
                                        else
                                        {
                                            if (dataAttr.HasNestedValues)
                                            {
                                                SetValueTypeData(propertyName, cPropName, cPropVal, IsConn, dataAttr.CreateValuesIfDoesntExist, true);
                                            }
                                            else
                                            {
                                                SetAnyDataNode(cPropName, cPropVal, IsConn, false, false, true);
                                            }
                                        }
                                    }

                                    i = (i + 1);
                                }
                            }
                            else
                            {
                                JObject tmpJsonValueObj = JObject.Parse(jsonKeyVal.Value.ToString());

                                foreach (var cJKeyVal in tmpJsonValueObj)
                                {
                                    string cPropName = cJKeyVal.Key.ToString();
                                    string cPropVal = CleanString(cJKeyVal.Value.ToString());

                                    if (!string.IsNullOrWhiteSpace(cPropVal))
                                    {
                                        string tempValue = cPropVal;

                                        bool tempIndicateBase64 = false;
                                        bool tempIndicateIsString = false;
                                        var isValidNode = IsValidDefinedXMLNode(tempConfigName, cPropName);
                                        string expectedValType = "";
                                        XMLEncryptionType xmlValueEncrypType = new XMLEncryptionType();
                                        var xmlAttribValue = new XMLValueAttribute();
                                        var xmlAttribValueType = new XMLValueTypeAttribute();

                                        // load defined types or attributes from file if it found them in the default brimelio schema.xml file
                                        if (isValidNode)
                                        {
                                            xmlAttribValue = GetXMLValueAttribute(tempConfigName, cPropName);
                                            xmlAttribValueType = GetXMLValueTypeAttribute(tempConfigName, cPropName);
                                        }
                                        else
                                        {
                                            xmlAttribValue = GetXMLValueAttribute(doc, cPropName);
                                            xmlAttribValueType = GetXMLValueTypeAttribute(doc, cPropName);
                                        }

                                        if (xmlAttribValueType != null)
                                        {
                                            xmlValueEncrypType = xmlAttribValueType.EncryptionType;
                                            tempIndicateBase64 = xmlAttribValueType.ValuePassedAsBase64;
                                            tempIndicateIsString = xmlAttribValueType.Type == "string" ? true : false;
                                            expectedValType = xmlAttribValueType.Type;
                                        }
                                        else if (xmlAttribValue != null)
                                        {
                                            xmlValueEncrypType = xmlAttribValue.EncryptionType;
                                            tempIndicateBase64 = xmlAttribValue.ValuePassedAsBase64;
                                            tempIndicateIsString = xmlAttribValue.Type == "string" ? true : false;
                                            expectedValType = xmlAttribValue.Type;
                                        }

                                        // check if the expected value is of a bool type
                                        if ((expectedValType == "bool") || (expectedValType == "boolean"))
                                        {
                                            tempValue = SafeConvertBooleanString(tempValue);
                                        }

                                        // check if a string of type 'string' is actually base 64 encoded
                                        if (IsBase64String(tempValue) && tempIndicateBase64 && tempIndicateIsString)
                                        {
                                            string decodedBase64String = Base64Decode(tempValue);

                                            // is correctly base64 encoded, so decode and re-encode it
                                            if (!HasNonASCIIChars(decodedBase64String))
                                            {
                                                tempValue = decodedBase64String;
                                            }
                                            tempValue = Base64Encode(tempValue);
                                        }

                                        // encrypt the value if it is not base 64 encoded
                                        if (xmlValueEncrypType != null)
                                        {
                                            if (xmlValueEncrypType.IsBase64)
                                            {
                                                tempValue = Base64Encode(tempValue);
                                            }
                                            else if (xmlValueEncrypType.IsBlured == true)
                                            {
                                                tempValue = ObderenStringBlur.Encode(tempValue);
                                            }
                                            else if (xmlValueEncrypType.IsEncoded == true)
                                            {
                                                tempValue = NxcCrypto.Encrypt(tempValue);
                                            }
                                        }

                                        if (dataAttr.HasNestedValues)
                                        {
                                            SetValueTypeData(propertyName, cPropName, tempValue, IsConn, dataAttr.CreateValuesIfDoesntExist, true);
                                        }
                                        else
                                        {
                                            SetAnyDataNode(cPropName, tempValue, IsConn, false, false, true);
                                        }
                                    }
                                    else
                                    {
                                        if (dataAttr.HasNestedValues)
                                        {
                                            SetValueTypeData(propertyName, cPropName, cPropVal, IsConn, dataAttr.CreateValuesIfDoesntExist, true);
                                        }
                                        else
                                        {
                                            SetAnyDataNode(cPropName, cPropVal, IsConn, false, false, true);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(propertyValue))
                            {
                                string tempValue = propertyValue;

                                bool tempIndicateBase64 = false;
                                bool tempIndicateIsString = false;
                                var isValidNode = IsValidDefinedXMLNode(tempConfigName, propertyName);
                                string expectedValType = "";
                                XMLEncryptionType xmlValueEncrypType = new XMLEncryptionType();
                                var xmlAttribValue = new XMLValueAttribute();
                                var xmlAttribValueType = new XMLValueTypeAttribute();

                                // load defined types or attributes from file if it found them in the default brimelio schema.xml file
                                if (isValidNode)
                                {
                                    xmlAttribValue = GetXMLValueAttribute(tempConfigName, propertyName);
                                    xmlAttribValueType = GetXMLValueTypeAttribute(tempConfigName, propertyName);
                                }
                                else
                                {
                                    xmlAttribValue = GetXMLValueAttribute(doc, propertyName);
                                    xmlAttribValueType = GetXMLValueTypeAttribute(doc, propertyName);
                                }

                                if (xmlAttribValueType != null)
                                {
                                    xmlValueEncrypType = xmlAttribValueType.EncryptionType;
                                    tempIndicateBase64 = xmlAttribValueType.ValuePassedAsBase64;
                                    tempIndicateIsString = xmlAttribValueType.Type == "string" ? true : false;
                                    expectedValType = xmlAttribValueType.Type;
                                }
                                else if (xmlAttribValue != null)
                                {
                                    xmlValueEncrypType = xmlAttribValue.EncryptionType;
                                    tempIndicateBase64 = xmlAttribValue.ValuePassedAsBase64;
                                    tempIndicateIsString = xmlAttribValue.Type == "string" ? true : false;
                                    expectedValType = xmlAttribValue.Type;
                                }

                                // check if the expected value is of a bool type
                                if ((expectedValType == "bool") || (expectedValType == "boolean"))
                                {
                                    tempValue = SafeConvertBooleanString(tempValue);
                                }

                                // check if a string of type 'string' is actually base 64 encoded
                                if (IsBase64String(tempValue) && tempIndicateBase64 && tempIndicateIsString)
                                {
                                    string decodedBase64String = Base64Decode(tempValue);

                                    // is correctly base64 encoded, so decode and re-encode it
                                    if (!HasNonASCIIChars(decodedBase64String))
                                    {
                                        tempValue = decodedBase64String;
                                    }
                                    tempValue = Base64Encode(tempValue);
                                }

                                // encrypt the value if it is not base 64 encoded
                                if (xmlValueEncrypType != null)
                                {
                                    if (xmlValueEncrypType.IsBase64)
                                    {
                                        tempValue = Base64Encode(tempValue);
                                    }
                                    else if (xmlValueEncrypType.IsBlured == true)
                                    {
                                        tempValue = ObderenStringBlur.Encode(tempValue);
                                    }
                                    else if (xmlValueEncrypType.IsEncoded == true)
                                    {
                                        tempValue = NxcCrypto.Encrypt(tempValue);
                                    }
                                }

                                // Only top-level scalars pass CreateValuesIfDoesntExist through.
                                // The nested paths above call SetAnyDataNode with creation off.
                                SetAnyDataNode(propertyName, tempValue, IsConn, dataAttr.CreateValuesIfDoesntExist, false, true);
                            }
                            else
                            {
                                SetAnyDataNode(propertyName, propertyValue, IsConn, false, false, true);
                            }
                        }
                    }
                    catch (Exception ex_) // log the exception only, and continue on to the next property
                    {
                        Log.LogException(ex_, true, $"Failed to update the XML registry key:\n\rName:{propertyName}{Environment.NewLine}");
                    }
                }

                // With formatXml, the result is the text accumulated by the Set* calls. Otherwise
                // it is that same text reloaded into 'doc' and returned unformatted.
                doc.LoadXml(ConfigXmlString);
                returnXmlString = (formatXml ? ConfigXmlString : doc.InnerXml);
            }
            catch (Exception ex)
            {
                // treat a failure at the XML config level as 'fail hard'
                Log.LogError("Failed to save the values to the XML configuration file. Please enable debug logging for more information");
                Log.LogException(ex, Log.DebugLogging);
                // Falls back to the snapshot taken before any edits.
                returnXmlString = orgXmlString;
            }

            return returnXmlString;
        }

        /// <summary>
        /// Sets all of the value types inside of a specific value node with the keyName as the target. The target node is
        /// first removed of all the existing value types and then sets all values given in a dictionary.
        /// </summary>
        /// <param name="keyName">The target value node</param>
        /// <param name="values">A dictionary of the values to be added</param>
        /// <param name="nodeType">The xml node tag type for the new xml nodes. Commonly, this is _string i.e. "&lt;_string value="type.bratezo.no2.field.name" &gt;Value&lt;/_string&gt;</param>
        public string SetAllValueTypeData(string keyName, Dictionary<string, string> values, string nodeType = "_string", bool formatXml = true)
        {
            // declare objects
            XmlDocument doc = new XmlDocument();

            // load the config string as an xml doc for manipulation
            doc.LoadXml(ConfigXmlString);

            // iterate through the config doc to find the target node
            foreach (XmlNode node in doc.GetElementsByTagName("value"))
            {
                // set the value of the found node
                if (node[NODE_NAME].InnerText == keyName)
                {
                    // remove all of the existing valueType entries in the selected node
                    foreach (XmlNode cNode in node["valueType"].ChildNodes.Cast<XmlNode>().ToList())
                    {
                        // A copied list is iterated because removing children changes ChildNodes.
                        cNode.ParentNode.RemoveChild(cNode);
                    }

                    values.ToList().ForEach(pair =>
                    {
                        // convert string to lower if it is a boolean value
                        bool isBool = false;
                        string newValue = pair.Value;

                        // Boolean text is stored lowercase, e.g. "True" becomes "false"/"true"
                        // style "true".
                        if (Boolean.TryParse(newValue, out isBool))
                        {
                            newValue = newValue.ToLower();
                        }

                        // add the node back into the appropriate type
                        XmlAttribute xmlAttr = doc.CreateAttribute("value");
                        xmlAttr.Value = pair.Key;

                        // Each entry becomes <nodeType value="key">text</nodeType>, appended in
                        // dictionary order.
                        XmlElement xmlParent = doc.CreateElement(nodeType);
                        xmlParent.Attributes.Append(xmlAttr);
                        xmlParent.InnerText = newValue;
                        node["valueType"].AppendChild(xmlParent);
                    });
                }
            }

            // set the global XML configuration object string to equal the new XML doc string
            ConfigXmlString = XDocument.Parse(doc.InnerXml).ToString();  // automatically formats the xml when given an unformatted xml string

            if (!formatXml)
                return doc.InnerXml;
            else
                return ConfigXmlString;
        }

        /// <summary>
        /// Sets the value of the valueType node in the xml string specified by the value name &lt;value&gt;&lt;name&gt;keyName&lt;/name&gt; &lt;valueType&gt;valueTypeName&lt;/valueType&gt;&lt;/value&gt;.
        /// </summary>
        /// <param name="valueName">The name of the node to set the new value to.</param>
        /// <param name="valueTypeName">The name of the value type node to set the new value to.</param>
        /// <param name="newValue">The new value to set in the node.</param>
        /// <param name="includeAttr">Set to true if there is an attribute section that relates to the value type node.</param>
        public string SetValueTypeData(string valueName, string valueTypeName, string newValue, bool includeAttr = false, bool createIfDoesntExist = false, bool formatXml = true)
        {
            // declare objects
            XmlDocument doc = new XmlDocument();

            // load the config string as an xml doc for manipulation
            doc.LoadXml(ConfigXmlString);

            // declare objects
            bool isSet = false;
            XmlNode parentElem = null;
            XmlNode valTypeElem = null;

            // Attr children whose element name equals valueName are updated as well as the value
            // node.
            if (includeAttr)
            {
                // iterate through each of the available <attr>
                foreach (XmlNode node in doc.GetElementsByTagName("attr"))
                {
                    foreach (XmlNode cNode in node.ChildNodes)
                    {
                        if (cNode.Name == valueName)
                        {
                            // convert string to lower if it is a boolean value
                            bool isBool = false;
                            if (Boolean.TryParse(newValue, out isBool))
                            {
                                newValue = newValue.ToLower();
                            }

                            cNode.InnerText = newValue;
                            break;
                        }
                    }
                }
            }

            // iterate through each of the available <values>
            foreach (XmlNode node in doc.GetElementsByTagName("value"))
            {
                bool nodeFound = false;

                // set the value of the found node
                if (node[NODE_NAME].InnerText == valueName)
                {
                    // record references to the parent element and child types for later use if we need to create new nodes
                    parentElem = node;
                    // Remembered so that the create step below can reuse an existing value or
                    // valueType element.
                    valTypeElem = node["valueType"];

                    // iterate through the node to find the desire value type node
                    if (valTypeElem != null)
                    foreach (XmlNode cNode in node["valueType"].ChildNodes)
                    {
                        if (cNode.Attributes["value"].Value == valueTypeName)
                        {
                            // convert string to lower if it is a boolean value
                            bool isBool = false;
                            if (Boolean.TryParse(newValue, out isBool))
                            {
                                newValue = newValue.ToLower();
                            }

                            cNode.InnerText = newValue;
                            nodeFound = true;
                            break;
                        }
                    }

                    if (nodeFound)
                    {
                        isSet = true;
                        break;
                    }
                }
            }

            // if we weren't able to find the node we were looking for, we need to create it since it doesn't exist
            if (createIfDoesntExist && !isSet)
            {
                // get a reference to the values node
                var valueNodes = doc.GetElementsByTagName("values");
                var valueNodeParent = (valueNodes != null) ? valueNodes.Item(0) : null;

                // if we didn't find a parent element and there is a valueNode, this means we need to create the entire value node with all its children
                if ((parentElem == null) && (valueNodeParent != null))
                {
                    // create the name node for the 'value' node and set its value
                    var nameElem = doc.CreateElement(NODE_NAME);
                    nameElem.InnerText = valueName;

                    // create the ***new*** parent node that will act as our <value> node element
                    parentElem = doc.CreateElement("value");
                    parentElem.AppendChild(nameElem);

                    // create the selected value element as a child of the new <value> node and append it to the parent
                    parentElem.AppendChild(doc.CreateElement("selectedValue"));

                    // append the new parent node to the proper values node
                    valueNodeParent.AppendChild(parentElem);
                }

                // if we found the parent element but didn't find the valueType element, we need to create it as a new child and append it to the parent
                if ((valTypeElem == null) && (valueNodeParent != null) && (parentElem != null))
                {
                    // create the value type element node
                    valTypeElem = doc.CreateElement("valueType");

                    // add the element node to the parent node
                    parentElem.AppendChild(valTypeElem);
                }

                // Created children are always <_string>, whatever their declared type.
                var valTypeChildElem = doc.CreateElement("_string");

                // set the valuetype 'value' attribute value
                valTypeChildElem.SetAttribute("value", valueTypeName);  // could use xmlAttr rather than doc.CreateElement::SetAttribute()

                valTypeChildElem.InnerText = newValue;        // set the value of the 'value', such as <_string value="whatever_text_is_here">this_is_value</_string>

                // add the <type> element node to the valueType element
                valTypeElem.AppendChild(valTypeChildElem);
            }

            // set the global XML configuration object string to equal the new XML doc string
            ConfigXmlString = XDocument.Parse(doc.InnerXml).ToString();  // automatically formats the xml when given an unformatted xml string

            if (!formatXml)
                return doc.InnerXml;
            else
                return ConfigXmlString;
        }

        /// <summary>
        /// Sets the new value of the value node in the xml string
        /// </summary>
        public string SetSelectedValueData(string keyName, string newValue, bool createIfDoesntExist = false, bool formatXml = true)
        {
            // declare objects
            XmlDocument doc = new XmlDocument();

            // load the config string as an xml doc for manipulation
            doc.LoadXml(ConfigXmlString);

            // convert string to lower if it is a boolean value
            bool isBool = false;
            bool isFound = false;
            // Boolean text is lowercased once, before the search.
            if (Boolean.TryParse(newValue, out isBool))
            {
                newValue = newValue.ToLower();
            }

            // iterate through each of the available <values>
            foreach (XmlNode node in doc.GetElementsByTagName("value"))
            {
                // set the value of the found node
                if (node[NODE_NAME].InnerText == keyName)
                {
                    // Only the first matching value is updated. With no match a new value is
                    // created when createIfDoesntExist is set.
                    node["selectedValue"].InnerText = newValue;
                    isFound = true;
                    break;
                }
            }

            // create the node if specified and the node doesn't exist
            if (createIfDoesntExist && !isFound)
            {
                var valueNodeParent = doc.GetElementsByTagName("values").Item(0);

                if (valueNodeParent != null)
                {
                    XmlElement newValueNode = doc.CreateElement("value");
                    XmlElement newNameNode = doc.CreateElement(NODE_NAME);
                    newNameNode.InnerText = keyName;
                    XmlElement newSelValNode = doc.CreateElement("selectedValue");
                    newSelValNode.InnerText = newValue;
                    newValueNode.AppendChild(newNameNode);
                    newValueNode.AppendChild(newSelValNode);
                    valueNodeParent.AppendChild(newValueNode);
                }
            }

            // set the global XML configuration object string to equal the new XML doc string
            ConfigXmlString = XDocument.Parse(doc.InnerXml).ToString();  // automatically formats the xml when given an unformatted xml string

            if (!formatXml)
                return doc.InnerXml;
            else
                return ConfigXmlString;
        }

        /// <summary>
        /// Sets the value in a node that is nested in the xml configuration. For example, this method can set the attr value of either the
        /// "value_node" or "valueType_node" below:
        /// <code>
        /// &lt;values&gt; 
        ///    &lt;value&gt;
        ///        &lt;name&gt;value_node&lt;/name&gt;
        ///        &lt;selectedValue&gt;node_value&lt;/selectedValue&gt; 
        ///        &lt;valueType&gt;
        ///            &lt;_string value="valueType_node"&gt;node_value&lt;/_string&gt; 
        ///        &lt;/valueType&gt; 
        ///    &lt;/value&gt;
        ///&lt;/values&gt;
        /// </code>
        /// </summary>
        public string SetAnyDataNode(string keyName, string newValue, bool includeAttr = false, bool createIfDoesntExist = false, bool isValueType = false, bool formatXml = true)
        {
            // declare objects
            XmlDocument doc = new XmlDocument();

            // load the config string as an xml doc for manipulation
            doc.LoadXml(ConfigXmlString);

            // declare objects
            bool isSet = false;
            bool isFound = false;
            XmlNodeList valueNodes;

            // Matching attr children are updated too, so one call can set both an attr and a value
            // of the same name.
            if (includeAttr)
            {
                // iterate through each of the available <attr>
                foreach (XmlNode node in doc.GetElementsByTagName("attr"))
                {
                    foreach (XmlNode cNode in node.ChildNodes)
                    {
                        if (cNode.Name == keyName)
                        {
                            // convert string to lower if it is a boolean value
                            bool isBool = false;
                            if (Boolean.TryParse(newValue, out isBool))
                            {
                                newValue = newValue.ToLower();
                            }

                            cNode.InnerText = newValue;
                            break;
                        }
                    }
                }
            }

            // iterate through each of the available <values>
            valueNodes = doc.GetElementsByTagName("value");

            foreach (XmlNode node in valueNodes)
            {
                // set the value of the found node
                if (node[NODE_NAME].InnerText == keyName)
                {
                    // convert string to lower if it is a boolean value
                    bool isBool = false;
                    isFound = true;

                    if (Boolean.TryParse(newValue, out isBool))
                    {
                        newValue = newValue.ToLower();
                    }

                    // The selectedValue of the first value named keyName is set. The valueType
                    // scan below can still match a child with the same key.
                    node["selectedValue"].InnerText = newValue;
                    isSet = true;
                    break;
                }
                else if (isSet)
                {
                    break;
                }
            }

            // Reset so the second pass stops only on its own match.
            isSet = false;

            // iterate through each of the available value nodes
            foreach (XmlNode node in valueNodes)
            {
                if ((node["valueType"] != null) && (node["valueType"].ChildNodes.Count > 0))
                {
                    // iterate through each child node
                    foreach (XmlNode cNode in node["valueType"].ChildNodes)
                    {
                        // Children without a "value" attribute are skipped here instead of
                        // throwing.
                        if ((cNode.Attributes["value"] != null) && (cNode.Attributes["value"].Value == keyName))
                        {
                            // convert string to lower if it is a boolean value
                            bool isBool = false;

                            isFound = true;

                            if (Boolean.TryParse(newValue, out isBool))
                            {
                                newValue = newValue.ToLower();
                            }

                            cNode.InnerText = newValue;
                            isSet = true;
                            break;
                        }
                    }
                }

                if (isSet)
                {
                    break;
                }
            }

            // create the node if specified and the node doesn't exist
            if (createIfDoesntExist && !isFound)
            {
                XmlNode newValueNode = null;
                XmlElement newNameNode = null;
                XmlElement newSelValNode = null;

                // New values go into the first <values> element. Without one, nothing is created.
                var valueNodeParent = doc.GetElementsByTagName("values").Item(0);

                if (valueNodeParent != null)
                {
                    // create a new XML node
                    newValueNode = doc.CreateElement("value");

                    // create the name node and set its value
                    newNameNode = doc.CreateElement(NODE_NAME);
                    newNameNode.InnerText = keyName;

                    // create the new selected value node and set its value
                    newSelValNode = doc.CreateElement("selectedValue");
                    newSelValNode.InnerText = newValue;

                    // add name node to the new value node
                    newValueNode.AppendChild(newNameNode);

                    // add selected value node to the new value node
                    newValueNode.AppendChild(newSelValNode);

                    // add the new node to the root value node
                    valueNodeParent.AppendChild(newValueNode);
                }
            }

            // set the global XML configuration object string to equal the new XML doc string
            ConfigXmlString = XDocument.Parse(doc.InnerXml).ToString();  // automatically formats the xml when given an unformatted xml string

            if (!formatXml)
                return doc.InnerXml;
            else
                return ConfigXmlString;
        }

        public bool ValidateXmlConfig(string xmlSchemaString)
        {
            var isValid = true;

            // add a namespace and validate the XML string
            var schemas = new XmlSchemaSet();
            // The schema is registered for the empty target namespace, so it applies to
            // unqualified elements.
            schemas.Add("", System.Xml.XmlReader.Create(new StringReader(xmlSchemaString)));
            // Validation problems arrive through the callback, not as exceptions. Only the last
            // message is kept in LastErrorMsg.
            XDocument.Parse(ConfigXmlString).Validate(schemas, (o, e) =>
            {
                isValid = false;
                LastErrorMsg = e.Message;
            });

            return isValid;
        }

        public string Base64Decode(string base64EncodedData)
        {
            var returnVal = "";

            try
            {
                if (!string.IsNullOrWhiteSpace(base64EncodedData))
                {
                    // Invalid input is swallowed and returns "", the same as empty input.
                    var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
                    returnVal = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
                }
            }
            catch (Exception) { }

            return returnVal;
        }

        public string Base64Encode(string plainText)
        {
            var returnVal = "";

            try
            {
                // Whitespace-only input encodes to "", not to its base64 form.
                if (!string.IsNullOrWhiteSpace(plainText))
                {
                    byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
                    returnVal = System.Convert.ToBase64String(plainTextBytes);
                }
            }
            catch (Exception) { }

            return returnVal;
        }

        public string CleanString(string str)
        {
            // NUL padding can surround decrypted or decoded text, so it is trimmed from both ends.
            char[] charsToTrim = { '\0' };
            string returnVal = str;

            foreach (char chr in charsToTrim)
                returnVal = returnVal.Trim(chr);

            return returnVal;
        }

        public bool ConvertStringToBool(string str)
        {
            bool returnVal = false;
            try
            {
                // Anything other than "true" or "false", in any case, including null, yields
                // false.
                returnVal = Boolean.Parse(str);
            }
            catch (Exception) { }

            return returnVal;
        }

        public string ConvertURLToJSON(string urlString)
        {
            string returnString = urlString;

            // first find and replace all the html coded values
            returnString = returnString.Replace("%7B", "{");
            returnString = returnString.Replace("%7D", "}");
            returnString = returnString.Replace("%5B", "[");
            returnString = returnString.Replace("%5D", "]");
            returnString = returnString.Replace("%2C", ",");

            // next add the required JSON tokens
            returnString = returnString.Replace("&", ",");
            // "a=1&b=2" becomes "{a:1,b:2}", which Json.NET accepts despite the unquoted names.
            returnString = returnString.Replace("=", ":");

            // finally, add the outer json object braces
            returnString = String.Format("{0}{1}{2}", "{", returnString, "}");

            // The parse only validates the JSON and throws on bad input. The removal below does
            // not affect the returned string.
            JObject jsonValueObj = JObject.Parse(returnString);

            // clean non required properties
            jsonValueObj.Remove("set_values");

            return returnString;
        }

        public bool IsBase64String(string base64String)
        {
            // string must be greater than 0 and dividable by four with no white space
            if (String.IsNullOrEmpty(base64String) || (base64String.Length % 4 != 0)
               || base64String.Contains(" ") || base64String.Contains("\t") || base64String.Contains("\r") || base64String.Contains("\n"))
                return false;

            try
            {
                Convert.FromBase64String(base64String);

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// This Method checks whether or not the data provided is a STRICTLY valid Base64 string input. Returns True/False accordingly.
        /// </summary>
        /// <param name="data">The input to be verified as Base64.</param>
        /// <returns>A boolean value representing the validity of the given input.</returns>
        public bool IsBase64DataStrict(string data)
        {
            // A null value or whitespace values are invalid Base64 strings.
            if (string.IsNullOrWhiteSpace(data))
            {
                return false;
            }
            // Any non legal Character included in the Base64 specification will raise false.
            else if ((new Regex("[^A-Z0-9+\\/=]", RegexOptions.IgnoreCase)).IsMatch(data))
            {
                return false;
            }
            // A numerically invalid number of characters will raise false.
            // Strict Encoding will always have % 4 mod values of 0, otherwise it may be Forgiving
            else if ((data.Length % 4) != 0)
            {
                return false;
            }
            else
            {
                // Getting the index of the first padding character.
                int fqmInstance = data.IndexOf('=');

                int fqmIndex = data.Length;

                // Padding must start at the first fqmInstance index. If any instance exists (besides Index: data.Length - 1) , the string is malformed and raises false.
                if ((fqmInstance != -1) && (fqmInstance != (fqmIndex - 1)))
                {
                    // There are two instances of Strict and Forgiving hybrid encoding, which may raise a false value otherwise.
                    // "VGhps=" Valid Base64
                    // "VGhps==" Valid Base64
                    // "VGhps=jd" Invalid Base64
                    if (fqmInstance != (fqmIndex - 2) || data[fqmIndex - 1] != '=')
                        return false;
                }

                string dataToBase64Dec = string.Empty;
                char c;

                try
                {
                    byte[] base64EncodedBytes = Convert.FromBase64String(data);
                    dataToBase64Dec = Encoding.UTF8.GetString(base64EncodedBytes);
                }
                catch (Exception)
                {
                    return false;
                }

                for (int i = 0; i < dataToBase64Dec.Length; ++i)
                {
                    c = dataToBase64Dec[i];

                    // A replacement character after decoding means the bytes were not valid UTF-8,
                    // so the string is treated as binary rather than encoded text.
                    if (c == 0xFFFD) { return false; }

                    // 0x09 is '\t'
                    // 0x0a is '\n'
                    // 0x0d is '\r'
                    if (c != 0x09 && c != 0x0a && c != 0x0d)
                    {
                        // Only the character ranges accepted by the XML specification are valid.
                        if (c < 0x20 || c > 0xD7FF)
                        {
                            if (c < 0xE000 || c > 0xFFFD)
                                return false;
                        }
                    }
                }

                // If symbols fail to decode into unicode, data is almost certainly to be malformed character encoding.
                return true;
            }
        }

        /// <summary>
        /// This Method checks whether or not the data provided is a STRICTLY/FORGIVING valid Base64 string input. Returns True/False accordingly.
        /// </summary>
        /// <param name="data">The input to be verified as Base64.</param>
        /// <returns>A boolean value representing the validity of the given input.</returns>
        public bool IsBase64DataForgiving(string data)
        {
            // A null value or whitespace values are invalid Base64 strings.
            if (string.IsNullOrWhiteSpace(data))
            {
                return false;
            }
            // Any non legal Character included in the Base64 specification will raise false.
            else if ((new Regex("[^A-Z0-9+\\/=]", RegexOptions.IgnoreCase)).IsMatch(data))
            {
                return false;
            }
            // This is a forgiving encoding, so we will always ensure that data.Length % 4 == 0
            if (data.Length % 4 > 0)
            {
                // Pads a short input up to the next multiple of four with '='. For example, length
                // 6 becomes (6 + 4) - 2 = 8, adding "==", and length 7 becomes 8, adding one '='.
                // Length 5 also becomes 8 with "===", which the padding check below then rejects.
                data = data.PadRight(((data.Length + 4) - (data.Length % 4)), '=');
            }

            int fqMarker = data.IndexOf('=');
            int qlMaximum = data.Length;

            // The first '=' may only sit in the last or second-to-last position, and in the second
            // case the last character must also be '='. "VGhps=jd" fails here before it reaches
            // the decoder.
            if (fqMarker != -1 && fqMarker != (qlMaximum - 1))
            {
                // There are two instances of Strict and Forgiving hybrid encoding, which may raise a false value otherwise.
                // "VGhps=" Valid Base64
                // "VGhps==" Valid Base64
                // "VGhps=jd" Invalid Base64
                if ((fqMarker != (qlMaximum - 2)) || (data[qlMaximum - 1] != '='))
                    return false;
            }

            string dataToBase64Dec = string.Empty;
            char c;

            try
            {
                byte[] base64EncodedBytes = Convert.FromBase64String(data);
                dataToBase64Dec = Encoding.UTF8.GetString(base64EncodedBytes);
            }
            catch (Exception)
            {
                return false;
            }

            for (int i = 0; i < dataToBase64Dec.Length; ++i)
            {
                c = dataToBase64Dec[i];

                // U+FFFD is what UTF8.GetString puts in place of invalid byte sequences, so its
                // presence means the decoded bytes were not valid UTF-8 text.
                if (c == 0xFFFD) { return false; }

                if (c != 0x09 && c != 0x0a && c != 0x0d)
                {
                    // Only the character ranges accepted by the XML specification are valid.
                    if (c < 0x20 || c > 0xD7FF)
                    {
                        if (c < 0xE000 || c > 0xFFFD)
                            return false;
                    }
                }

            }

            // If symbols fail to decode into unicode, data is almost certainly to be malformed character encoding.
            return true;
        }

        /// <summary>
        /// Checks whether the node is defined in one of the XMLValues_ classes for the given configuration,
        /// so that its encryption type can be read and updated accordingly.
        /// </summary>
        public bool IsValidDefinedXMLNode(string xmlConfigName, string xmlValueName)
        {
            // find all of the XMLValue classes registered in the XMLRegKeyWrapper Namespace
            var xmlValueClasses = Assembly.GetExecutingAssembly().GetTypes().Where(t => (t.IsClass && (t.Namespace == XMLVALUES_NAMESPACE) && t.Name.Contains(XMLVALUES_CLASS_NAME)));

            bool wasFound = false;

            try
            {
                foreach (var classType in xmlValueClasses)
                {
                    // get all of the registered types in each class library
                    var attrValues = classType.GetCustomAttributes(typeof(XMLConfigAttr), false);

                    if ((attrValues == null) || (attrValues.Length <= 0)) continue;

                    attrValues.ToList().ForEach(a =>
                    {
                        XMLConfigAttr attr = (XMLConfigAttr)a;

                        if ((attr == null) || (attr.XMLName != xmlConfigName)) return;

                        // create an instance of the class to get fields from
                        object obj = Activator.CreateInstance(classType);

                        // search for the XMLValueAttribute or XMLValueTypeAttribute
                        foreach (var fieldInfo in classType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
                        {
                            // get the tempValue for the current field
                            XMLValueAttribute tempVal = fieldInfo.FieldType == typeof(XMLValueAttribute) ? (XMLValueAttribute)fieldInfo.GetValue(obj) : null;
                            XMLValueTypeAttribute tempValType = fieldInfo.FieldType == typeof(XMLValueTypeAttribute) ? (XMLValueTypeAttribute)fieldInfo.GetValue(obj) : null;

                            if ((tempVal != null) && (tempVal.Name == xmlValueName))
                            {
                                wasFound = true;
                                return;
                            }
                            else if ((tempValType != null) && (tempValType.ValueName == xmlValueName))
                            {
                                wasFound = true;
                                return;
                            }
                        }
                    });
                }
            }
            catch (Exception exception)
            {
                Log.LogException(exception, true, $"Failed to verify the node class type:\n\rName:{xmlConfigName}\n\rValue:{xmlValueName}{Environment.NewLine}");
                wasFound = false;
            }

            return wasFound;
        }

        public bool DeepEquals(string xmlConfigStringToCompare)
        {
            // Create an XDocument object from the current XML value
            XDocument currentXml = XDocument.Parse(ConfigXmlString);

            // Create an XDocument object from the XML value that we are going to compare
            XDocument xmlToCompare = XDocument.Parse(xmlConfigStringToCompare);

            // XNode.DeepEquals compares names, values and attribute order. Whitespace-only
            // differences vanish because Parse drops insignificant whitespace.
            return XNode.DeepEquals(currentXml, xmlToCompare);
        }

        private bool HasNonASCIIChars(string stringToCheck)
        {
            // UTF-8 byte count equals the char count only when every char is below 0x80; "é" gives
            // 2 bytes for 1 char. A null or empty string also counts as non-ASCII here.
            if (String.IsNullOrEmpty(stringToCheck) || (Encoding.UTF8.GetByteCount(stringToCheck) != stringToCheck.Length))
            {
                return true;
            }

            return false;
        }

        public bool IsVersionOrLater(string versionString, string minVersionString)
        {
            Version tmpVersionNum = null;
            Version tmpMinVersionNum = null;

            // Numeric component comparison, so "1.10" counts as later than "1.9". Empty or
            // unparsable input on either side gives false.
            return ((!StringExtensions.IsEmpty(versionString)) && (Version.TryParse(versionString, out tmpVersionNum)) && (tmpVersionNum != null)
                && (!StringExtensions.IsEmpty(minVersionString)) && (Version.TryParse(minVersionString, out tmpMinVersionNum)) && (tmpMinVersionNum != null)
                && (tmpVersionNum >= tmpMinVersionNum)
                );
        }

        public string SafeConvertBooleanString(string str)
        {
            string returnVal = "false";

            try
            {
                // Normalises "True" to "true". Any unparsable input, including null, becomes
                // "false".
                returnVal = Boolean.Parse(str).ToString().ToLower();
            }
            catch (Exception) { }

            return returnVal;
        }
    }
}
