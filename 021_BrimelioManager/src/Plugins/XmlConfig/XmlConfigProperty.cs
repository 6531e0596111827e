using System;
using System.Collections.Generic;

namespace Brimelio.Manager.Plugins.XmlConfig
{
	#region XmlConfigEnumValue
	/// <summary>
	/// Plain copy of an XPropEnumValue, so enum values can travel without their XML.
	/// </summary>
	[Serializable()]
	public class XmlConfigEnumValue
	{
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public string Value { get; set; }
		public string AuxValue { get; set; }

		public XmlConfigEnumValue(XPropEnumValue xEnumValue)
		{
			Name = xEnumValue.Name;
			DisplayName = xEnumValue.DisplayName;
			Value = xEnumValue.Value;
			AuxValue = xEnumValue.AuxValue;
		}
	}
	#endregion

	#region XmlConfigProperty
	/// <summary>
	/// Plain copy of an XPropProperty taken when it is made; later changes to the property do not
	/// reach it, and XPropProperty.Save reads Value back from it when the configuration is saved
	/// with values from the collection.
	/// </summary>
	[Serializable()]
	public class XmlConfigProperty
	{
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public string Description { get; set; }
		public string DataType { get; set; }
		// For an enum property, the key of its values in XmlConfigPropertyCollection.Enums.
		public string TypeSubData { get; set; }
		public string DefaultValue { get; set; }
		public string Value { get; set; }

		public XmlConfigProperty(XPropProperty xProperty)
		{
			Name = xProperty.Name;
			DisplayName = xProperty.DisplayName;
			Description = xProperty.Description;
			DataType = xProperty.DataType;
			TypeSubData = xProperty.TypeSubData;
			DefaultValue = xProperty.DefaultValue;
			Value = xProperty.Value;
		}
	}
	#endregion

	#region XmlConfigPropertyCollection
	/// <summary>
	/// The settings of one configuration keyed by property name (ignoring case, as XProp's Fields),
	/// with the values of the enums those properties use.
	/// </summary>
	[Serializable()]
	public class XmlConfigPropertyCollection
	{
		public string Signature { get; set; } = "";

		public Dictionary<string, XmlConfigProperty> Settings { get; set; } =
			new Dictionary<string, XmlConfigProperty>(StringComparer.OrdinalIgnoreCase);

		public Dictionary<string, Dictionary<string, XmlConfigEnumValue>> Enums { get; set; } =
			new Dictionary<string, Dictionary<string, XmlConfigEnumValue>>();

		/// <summary>
		/// Adds the property, replacing one of the same name, so a loaded value replaces the
		/// default added when the definition was read.
		/// </summary>
		public void Add(XmlConfigProperty property)
		{
			Settings[property.Name] = property;
		}
	}
	#endregion

	#region XmlConfigConfiguration
	/// <summary>
	/// The configuration of an IXmlConfigSettingElement. Nothing implements that interface yet, so
	/// no member is called on this type.
	/// </summary>
	[Serializable()]
	public class XmlConfigConfiguration
	{
	}
	#endregion
}
