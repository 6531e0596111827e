/*
 * Describes a tree of XML configuration elements. Each element knows its document and parent,
 * exposes identity and a value, and keeps named child fields. Each can find or select elements by
 * name and type, fill itself from an XElement, and load or save by a numeric id. Setting elements
 * add a configuration link and UI state flags.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Brimelio.Manager.Plugins.XmlConfig
{
	public interface IXmlConfigElement: IEquatable<IXmlConfigElement>, ICloneable
	{
		IXmlConfigElement Document { get; set; }
		IXmlConfigElement Parent { get; set; }
		string Signature { get; }
		string ElementType { get; }
		string Name { get; }
		string DisplayName { get; }
		string Id { get; }
		string Key { get; }
		string Description { get; }
		string Value { get;  set;  }
		Dictionary<string, IXmlConfigElement> Fields { get;  set;  }

		IXmlConfigElement FindElement(string name);
		IXmlConfigElement FindElement(string name, string elementType);
		List<IXmlConfigElement> SelectElements(string elementType);
		/// <summary>
		/// The parent is passed in so a parsed element can take its place in the tree.
		/// </summary>
		bool ParseXElement(XElement xElement, IXmlConfigElement parent);

		bool Load(int pid);
		bool Save(int pid);
	}

	public interface IXmlConfigSettingElement: IXmlConfigElement, IEquatable<IXmlConfigSettingElement>
	{
		XmlConfigConfiguration Configuration { get; set; }
        bool Focused { get; }
        bool Enabled { get; }
        bool Visible { get; }
        bool Required { get; }
		Dictionary<string, IXmlConfigSettingElement> SettingsElements { get; set; }
	}
}
