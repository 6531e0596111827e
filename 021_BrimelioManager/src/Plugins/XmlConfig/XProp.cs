/*
 * Wraps the elements of an XProp XML configuration document in typed objects that read attributes
 * with fallbacks, and moves property values between that XML and registry keys through a shared
 * remoting client. Each XPropElement holds its XElement, its owning document and a
 * case-insensitive Fields map of child elements keyed by name. Load and Save walk that map
 * recursively, opening or creating a subkey wherever an element has a Key. XPropProperty objects
 * are the leaves: each reads or writes one named registry value and registers itself with its
 * configuration's property collection when it is constructed. XPropCondition links a target
 * attribute to a source property for rules that are evaluated elsewhere.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

using System.Collections.Generic;

namespace Brimelio.Manager.Plugins.XmlConfig
{
	#region XProp
	/// <summary>
	/// Static holder for shared constants, the remoting client used by every Load and Save, and two
	/// path helpers.
	/// </summary>
	[Serializable()]
	public static class XProp
	{
		public const string BASE64_CHARSET = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwx yz0123456789+/=";

		/// <summary>
		/// Shared names for the document type and the file extensions.
		/// </summary>
		public const string DOC_TYPE = "<!DOCTYPE XProp>";
		public const string DOC_TYPE_NAME = "XProp";

		public const string KEY_NAME = "xprop";

		public const string CFG_EXT = ".cfg";
		public const string XML_EXT = ".xml";

		#region Public Variables
		#region Remoting
		public static RemotingClient Remoting;
		#endregion
		#endregion

		/// <summary>
		/// Runs once, before the first use of Remoting or of either extension method. Reading a
		/// const does not trigger it, because constants are compiled into the caller. If the client
		/// instance exists but is not running, it is started here so that later registry calls find
		/// it ready.
		/// </summary>
		static XProp()
		{
			Remoting = RemotingClient.Instance;

			if ((Remoting != null)
                && (!Remoting.Running))
            {
				Remoting.Start(true);
			}
		}

		#region Extension Methods
		/// <summary>
		/// Compares only the final extension, ignoring case, so "a\b.CFG" is true and "a\b.cfg.bak"
		/// is false.
		/// </summary>
		public static bool HasCfgExtension(this string path)
		{
			return Path.GetExtension(path).EqualsIgnoreCase(CFG_EXT);
		}

		/// <summary>
		/// Rebuilds the path from its directory and its file name without the last extension, for
		/// example "C:\cfg\app.cfg" becomes "C:\cfg\app"; only the last extension is removed.
		/// </summary>
		public static string RemoveExtension(this string path)
		{
			return Path.Combine(Path.GetDirectoryName(path),
				Path.GetFileNameWithoutExtension(path));
		}
		#endregion
	}
	#endregion

	#region Types
	// Element attributes for XProp elements.
	[Serializable()]
	public sealed class XPropAttribute
	{
		public const string Version = "version";

		public const string Connection = "connection";
		public const string Name = "name";
		public const string DisplayName = "display_name";
		public const string Id = "id";
		public const string RootKey = "rootkey";
		public const string Key = "key";
		public const string Type = "type";
		public const string Value = "value";
		public const string AuxValue = "aux_value";

		public const string BannerImage = "fg_image";
		public const string BannerBackgroundImage = "bg_image";
		public const string Icon = "icon";

		public const string Focused = "focused";
		public const string Enabled = "enabled";
		public const string Visible = "visible";
		public const string Required = "required";
	}

	// Element types for XProp Document nodes.
	[Serializable()]
	public sealed class XPropElementType
	{
		public const string Xprop = "xprop";
		public const string Description = "description";
		public const string DefaultValue = "default_value";
		public const string Enum = "enum";
		public const string EnumValue = "enum_value";
		public const string AuxValue = "aux_value";
		public const string Configuration = "configuration";
		public const string Script = "script";
		public const string Category = "category";
		public const string Group = "group";
		public const string Property = "property";
		public const string PropertyValue = "property_value";
		public const string Image = "image";
	}

	// Property data types.
	[Serializable()]
	public sealed class XPropDataType
	{
		public const string ConnectionName = "connection_name";
		public const string String = "string";
		public const string EncrpytedString = "encrypted_string";
		public const string Boolean = "bool";
		public const string Enum = "enum";
		public const string Int = "int";
	}
	#endregion

	#region XPropElement
	/// <summary>
	/// Base wrapper around one XElement; every attribute getter returns "" rather than null when
	/// the element or attribute is absent.
	/// </summary>
	[Serializable()]
	public class XPropElement : IEquatable<XPropElement>, ICloneable
	{
		#region Protected Variables
		/// <summary>
		/// Document may be null, for example when the element was built with the single-argument
		/// constructor; Equals then treats the element as unequal to everything.
		/// </summary>
		protected XPropDocument document;
		protected XElement xElement;
		#endregion

		#region Public Variables
		public XPropDocument Document
		{
			get
			{
				return document;
			}
			set
			{
				document = value;
			}
		}

		public XElement Element
		{
			get
			{
				return xElement;
			}
			set
			{
				xElement = value;
			}
		}

		// Element tag name.
		public string ElementType
		{
			get
			{
				// Local name only, so any namespace on the tag is ignored.
				return (null != xElement) ? xElement.Name.LocalName : "";
			}
		}

		// Attribute.
		public string Name
		{
			get
			{
				if (null != xElement)
				{
					// name
					XAttribute xAttr = xElement.Attribute(XPropAttribute.Name);
					if (null != xAttr)
					{
						return xAttr.Value;
					}
				}

				return "";
			}
		}

		// Attribute.
		public string DisplayName
		{
			// Falls back to the name attribute when display_name is missing or empty, and to ""
			// only when there is no element.
			get
			{
				if (null != xElement)
				{
					// display_name attribute or name attribute.
					XAttribute xAttr = xElement.Attribute(XPropAttribute.DisplayName);
					if (null != xAttr)
					{
						if (!xAttr.Value.IsEmpty())
						{
							return xAttr.Value;
						}
					}

					return Name;
				}

				return "";
			}
		}

		// Attribute.
		public string Id
		{
			get
			{
				if (null != xElement)
				{
					// id attribute.
					XAttribute xAttr = xElement.Attribute(XPropAttribute.Id);
					if (null != xAttr)
					{
						return xAttr.Value;
					}
				}

				return "";
			}
		}

		// Attribute.
		public string Key
		{
			get
			{
				if (null != xElement)
				{
					// key attribute.
					XAttribute xAttr = xElement.Attribute(XPropAttribute.Key);
					if (null != xAttr)
					{
						// Normalises separators for registry paths: "/Soft/App/" becomes
						// "Soft\App", with leading and trailing slashes of either kind removed.
						return xAttr.Value.Replace('/', '\\').Trim('/', '\\');
					}
				}

				return "";
			}
		}

		// Element.
		public string Description
		{
			get
			{
				// Uses the description child when it has text, otherwise DisplayName, which in
				// turn falls back to Name.
				if (null != xElement)
				{
					// description.
					XElement description = xElement.Element(XPropElementType.Description);
					if (null != description)
					{
						if (!description.Value.IsEmpty())
						{
							return description.Value;
						}
					}
				}
				else
				{
					return "";
				}

				return DisplayName;
			}
		}

		// Attribute.
		public string Value
		{
			get
			{
				if (null != xElement)
				{
					// value attribute.
					XAttribute xAttr = xElement.Attribute(XPropAttribute.Value);
					if (null != xAttr)
					{
						return xAttr.Value;
					}
				}

				return "";
			}

			set
			{
				if (null != xElement)
				{
					// value attribute.
					xElement.SetAttributeValue(XPropAttribute.Value, (value.IsEmpty() == false) ? value : "");
				}
			}
		}

		public Dictionary<string, XPropElement> Fields
		{
			get
			{
				return fields;
			}
			set
			{
				fields = value;
			}
		}
		/// <summary>
		/// Child elements keyed by name, compared case-insensitively, so "Port" and "port" are one
		/// key. Subclass constructors fill it, and Load, Save and FindChild walk it.
		/// </summary>
		public Dictionary<string, XPropElement> fields = new Dictionary<string, XPropElement>(
				StringComparer.OrdinalIgnoreCase);

		#endregion

		#region Constructors/Destructor
		public XPropElement()
		{ }

		public XPropElement(XNode node)
			: this(node, null)
		{ }

		/// <summary>
		/// A node that is not an XElement leaves Element null, which every getter tolerates.
		/// </summary>
		public XPropElement(XNode node, XPropDocument document)
		{
			this.document = document;

			// create element from attribute.
			xElement = node as XElement;
		}
		#endregion

		#region Query
		/// <summary>
		/// Checks direct children first, then searches depth-first through each child in dictionary
		/// order, and returns the first match or null.
		/// </summary>
		public XPropElement FindChild(string name)
		{
			XPropElement targetElement = null;
			if (Fields.ContainsKey(name))
			{
				return Fields[name];
			}

			foreach (XPropElement element in Fields.Values)
			{
				if (null != (targetElement = element.FindChild(name)))
				{
					break;
				}
			}

			return targetElement;
		}

		/// <summary>
		/// Same search, but a direct hit must also have exactly this tag name, compared
		/// case-sensitively. A name hit with the wrong type still lets the search go on into deeper
		/// children.
		/// </summary>
		public XPropElement FindChild(string name, string type)
		{
			XPropElement targetElement = null;
			if (Fields.ContainsKey(name)
				&& Fields[name].ElementType.Equals(type))
			{
				return Fields[name];
			}

			foreach (XPropElement element in Fields.Values)
			{
				if (null != (targetElement = element.FindChild(name, type)))
				{
					break;
				}
			}

			return targetElement;
		}

		public XPropElement SelectSingleElement(string xElementType)
		{
			try
			{
				// XElement.Element returns null when no child matches, so the result is then a
				// wrapper whose Element is null; null is returned only when this element has no
				// XElement or an exception is logged.
				if (null != xElement)
				{
					return new XPropElement(
						xElement.Element(xElementType), Document);
				}
			}
			catch (Exception ex) { Log.LogException(ex, true); }
			return null;
		}

		/// <summary>
		/// Returns an empty list, never null, when there are no matches or no element.
		/// </summary>
		public List<XPropElement> SelectElements(string xElementType)
		{
			List<XPropElement> xElements = new List<XPropElement>();
			try
			{
				if (null != xElement)
				{
					foreach (XElement e in xElement.Elements(xElementType))
					{
						xElements.Add(new XPropElement(e, Document));
					}
				}
			}
			catch (Exception ex) { Log.LogException(ex, true); }

			return xElements;
		}
		#endregion

		#region Equality
		public override bool Equals(object obj)
		{
			return (obj is XPropElement) && Equals(obj as XPropElement);
		}

		public bool Equals(XPropElement other)
		{
			if (other == null)
            {
				return false;
            }

			// A null Document makes the element unequal even to itself. The final check compares
			// the Fields entries pairwise in enumeration order.
			return (Document != null)
				&& Document.Equals(other.Document)
				&& Element.Equals(other.Element)
				&& ElementType.Equals(other.ElementType)
				&& Name.Equals(other.Name)
				&& DisplayName.Equals(other.DisplayName)
				&& Id.Equals(other.Id)
				&& Key.Equals(other.Key)
				&& Description.Equals(other.Description)
				&& Value.Equals(other.Value)
				&& fields.SequenceEqual(other.fields);
		}

		public static bool operator ==(XPropElement a, XPropElement b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}

			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			return a.Equals(b);
		}

		public static bool operator !=(XPropElement a, XPropElement b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		#endregion

		#region ICloneable
		/// <summary>
		/// Deep-copies the XML subtree but shares the document reference; the clone starts with an
		/// empty Fields map.
		/// </summary>
		public object Clone()
		{
			if (null != xElement)
			{
				return new XPropElement(new XElement(xElement), document);
			}

			return null;
		}
		#endregion

		#region Methods
		/// <summary>
		/// pid is an open registry key handle from the remoting client, where values of zero or
		/// less mean none. With a Key, the subkey is opened relative to pid without creating it.
		/// Each child then loads from the resulting key, and &amp;= makes every child load even
		/// after one fails. The method returns false for a bad pid, a key that cannot be opened, or
		/// any logged exception.
		/// </summary>
		public virtual bool Load(int pid)
		{
			bool loaded = true;

			try
			{
				if (pid > 0)
				{
					int keyId = pid;
					if (!Key.IsEmpty())
					{
						keyId = XProp.Remoting.Reg_OpenKey(pid, Key, false);
					}

					if (keyId > 0)
					{
						foreach (XPropElement xe in fields.Values)
						{
							loaded &= xe.Load(keyId);
						}

						return loaded;
					}
				}
			}
			catch (Exception ex) { Log.LogException(ex, true); }

			return false;
		}

		public virtual bool Save(int pid)
		{
			bool saved = true;
			int keyId = -1;

			try
			{
				// Unlike Load, Save creates any missing subkey. With no Key, children write
				// directly under pid, and a pid of zero or less fails the check that follows.
				keyId = Key.IsEmpty() ? pid : XProp.Remoting.Reg_CreateKey(pid, Key);
				if (keyId <= 0)
				{
					return false;
				}

				foreach (XPropElement xe in fields.Values)
				{
					saved &= xe.Save(keyId);
				}

				return saved;
			}
			catch (Exception ex) { Log.LogException(ex, true); }

			return false;
		}
		#endregion

		#region To String
		/// <summary>
		/// Requires Element to be set. It writes a DOCTYPE line and then the indented element, with
		/// no XML declaration.
		/// </summary>
		public string ToFormattedString()
		{
			StringBuilder sb = new StringBuilder();
			using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings()
			{
				CloseOutput = true,
				Encoding = Encoding.ASCII,
				Indent = true,
				OmitXmlDeclaration = true,
			}))
			{
				w.WriteDocType(XProp.DOC_TYPE_NAME, null, null, null);
				xElement.WriteTo(w);
			}

			return sb.ToString();
		}
		#endregion
	}
	#endregion

	#region XPropEnumValue
	/// <summary>
	/// One enum_value entry, or one legacy aux_value child. Its value may come from an attribute or
	/// from the element's text.
	/// </summary>
	[Serializable()]
	public class XPropEnumValue : XPropElement
	{
		#region Public Variables
		public string DisplayName
		{
			get
			{
				// base.DisplayName already falls back to Name, so Value is used only when both are
				// empty; for example, <enum_value>Red</enum_value> with no attributes displays
				// "Red".
				return base.DisplayName.IsEmpty()
						? (Name.IsEmpty() ? Value : Name)
						: base.DisplayName;
			}
		}

		public string Value
		{
			get
			{
				if (base.Value.IsEmpty() == false)
				{
					return base.Value;
				}

				// Without a value attribute, the element's own text is used. The sort orders by
				// node type, where CDATA (4) ranks above Text (3), so a CDATA section wins over
				// plain text.
				if (null != xElement)
				{
					XText xt = xElement.Nodes()
						.Where(n => n.NodeType == XmlNodeType.Text ||
									n.NodeType == XmlNodeType.CDATA)
						.OrderByDescending(n => n.NodeType)
						.FirstOrDefault() as XText;

					if (null != xt)
					{
						return xt.Value;
					}
				}

				return "";
			}
		}

		public string AuxValue
		{
			get
			{
				if (null == xElement)
				{
					return "";
				}

				// A non-empty aux_value attribute takes priority over an aux_value child element.
				XAttribute xa = xElement.Attribute(XPropAttribute.AuxValue);
				if ((null != xa)
					&& !xa.Value.IsEmpty())
				{
					return xa.Value;
				}

				// When no aux_value child exists, the returned wrapper has a null Element, so the
				// code below yields "".
				XPropElement auxElement = SelectSingleElement(XPropElementType.AuxValue);
				if (null != auxElement)
				{
					XPropEnumValue xpEnum = new XPropEnumValue(auxElement.Element, Document);
					if (null != xpEnum)
					{
						return xpEnum.Value;
					}
				}

				return "";
			}
		}
		#endregion

		public XPropEnumValue()
			: base(null)
		{ }

		public XPropEnumValue(XNode node, XPropDocument root)
			: base(node, root)
		{
			//=================================================================
			// NOTE: This is an old version of XProp configuration items.
			//       Check for auxilary value elements that are not new.
			//=================================================================
			if ((xElement != null)
				&& xElement.HasElements)
			{
				// Only children whose tag matches aux_value ignoring case and that have a name
				// attribute are kept. A repeated name, compared ignoring case, makes
				// Dictionary.Add throw and aborts construction.
				foreach (XElement ex in xElement.Elements())
				{
					if (ex.Name.LocalName.EqualsIgnoreCase(XPropElementType.AuxValue))
					{
						XAttribute xaName = ex.Attribute(XPropAttribute.Name);
						if (null != xaName)
						{
							// Stored as name/element.
							fields.Add(xaName.Value, new XPropEnumValue(ex, root));
						}
					}
				}
			}
		}

		#region Query
		/// <summary>
		/// Searches recursively through Fields, so a match nested under another aux value can also
		/// be returned.
		/// </summary>
		public XPropEnumValue GetAuxilaryValue(string name)
		{
			return (XPropEnumValue)FindChild(name);
		}
		#endregion Query

		#region Convert Methods
		public static implicit operator XmlConfigEnumValue(XPropEnumValue xEnumValue)
		{
			return new XmlConfigEnumValue(xEnumValue);
		}
		#endregion Convert Methods
	}
	#endregion

	#region XPropEnum
	/// <summary>
	/// An enum definition whose named enum_value children fill Fields.
	/// </summary>
	[Serializable()]
	public class XPropEnum : XPropElement
	{
		public XPropEnum(XNode node, XPropDocument root)
			: base(node, root)
		{
			if (null != xElement)
			{
				// The tag must match exactly. Entries without a name attribute are skipped, and a
				// duplicate name throws from Add.
				foreach (XElement ex in xElement.Elements(XPropElementType.EnumValue))
				{
					XAttribute xaName = ex.Attribute(XPropAttribute.Name);
					if (null != xaName)
					{
						// Stored as name/element.
						fields.Add(xaName.Value, new XPropEnumValue(ex, root));
					}
				}
			}
		}

		/// <summary>
		/// Copies the entries into a dictionary keyed by Name that uses the default comparer, so
		/// lookups in the result are case-sensitive even though Fields is not.
		/// </summary>
		public Dictionary<string, XmlConfigEnumValue> GetDictionary()
		{
			return new Dictionary<string, XmlConfigEnumValue>(
				fields.Values.Cast<XPropEnumValue>()
				.ToDictionary(
					e => e.Name,
					v => new XmlConfigEnumValue(v))
			);
		}
	}
	#endregion

	#region XPropConfigElement
	/// <summary>
	/// Element that belongs to an XPropConfiguration and carries UI-style flags. Its Document is
	/// taken from that configuration.
	/// </summary>
	[Serializable()]
	public class XPropConfigElement : XPropElement, IEquatable<XPropConfigElement>, ICloneable
	{
		#region Protected Variables
		protected XPropConfiguration config;
		#endregion

		#region Public Variables
		public XPropConfiguration Configuration
		{
			get
			{
				return config;
			}
			set
			{
				config = value;
			}
		}

		/// <summary>
		/// Each flag getter requires Element to be non-null. A missing or unparsable attribute
		/// yields the default: false for Focused and Required, true for Enabled and Visible.
		/// Boolean.TryParse accepts "true" or "False" in any case but not "1".
		/// </summary>
		public bool Focused
		{
			get
			{
				XAttribute xa = xElement.Attribute(XPropAttribute.Focused);
				if (null != xa)
				{
					bool result = false;
					if (Boolean.TryParse(xa.Value, out result))
					{
						return result;
					}
				}

				return false;
			}
		}

		public bool Enabled
		{
			get
			{
				XAttribute xa = xElement.Attribute(XPropAttribute.Enabled);
				if (null != xa)
				{
					bool result = true;
					if (Boolean.TryParse(xa.Value, out result))
					{
						return result;
					}
				}

				return true;
			}
		}

		public bool Visible
		{
			get
			{
				XAttribute xa = xElement.Attribute(XPropAttribute.Visible);
				if (null != xa)
				{
					bool result = true;
					if (Boolean.TryParse(xa.Value, out result))
					{
						return result;
					}
				}

				return true;
			}
		}

		public bool Required
		{
			get
			{
				XAttribute xa = xElement.Attribute(XPropAttribute.Required);
				if (null != xa)
				{
					bool result = false;
					if (Boolean.TryParse(xa.Value, out result))
					{
						return result;
					}
				}

				return false;
			}
		}
		#endregion

		public XPropConfigElement()
			: base(null)
		{ }

		public XPropConfigElement(XNode node)
			: this(node, null)
		{ }

		/// <summary>
		/// Document is copied from the configuration at construction, so a configuration whose
		/// Document changes later is not reflected here.
		/// </summary>
		public XPropConfigElement(XNode node, XPropConfiguration config)
		{
			this.config = config;
			if (this.config != null)
			{
				this.document = this.config.Document;
			}

			// element from attribute.
			if (node is XElement)
			{
				xElement = node as XElement;
			}
		}

		#region Equality
		public override bool Equals(object obj)
		{
			return (obj is XPropConfigElement) && Equals(obj as XPropConfigElement);
		}

		public bool Equals(XPropConfigElement other)
		{
			return (other != null)
				&& base.Equals(other)
				&& this.Configuration.Equals(other.Configuration)
				&& this.Enabled.Equals(other.Enabled)
				&& this.Visible.Equals(other.Visible)
				&& this.Required.Equals(other.Required);
		}

		public static bool operator ==(XPropConfigElement a, XPropConfigElement b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}

			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			return a.Equals(b);
		}

		public static bool operator !=(XPropConfigElement a, XPropConfigElement b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		#endregion

		#region ICloneable
		/// <summary>
		/// Hides the base Clone. Because this class lists ICloneable again, calls made through the
		/// interface also reach this version, which shares the configuration and deep-copies the
		/// XML.
		/// </summary>
		public new object Clone()
		{
			if (null != xElement)
			{
				return new XPropConfigElement(new XElement(xElement), config);
			}

			return null;
		}
		#endregion
	}
	#endregion

	#region XPropImage
	[Serializable()]
	public class XPropImage : XPropConfigElement
	{
		#region Public Variables
		/// <summary>
		/// Returns null unless the tag is image and its text decodes. Characters outside
		/// BASE64_CHARSET, such as line breaks, are dropped before decoding, and any decode or
		/// image-format error is swallowed.
		/// </summary>
		public System.Drawing.Image Image
		{
			get
			{
				try
				{
					if (null != xElement
						&& ElementType.Equals(XPropElementType.Image))
					{
						if (!xElement.Value.IsEmpty())
						{
							var chars = xElement.Value.Where(c => XProp.BASE64_CHARSET.Contains(c)).ToArray();
							return System.Drawing.Image.FromStream(new MemoryStream(
								Convert.FromBase64CharArray(chars, 0, chars.Length)));
						}
					}
				}
				catch
				{ }

				return null;
			}
		}
		#endregion

		public XPropImage(XNode node, XPropConfiguration config)
			: base(node, config)
		{ }
	}
	#endregion

	#region XPropProperty
	#region XPropEventArgs
	[Serializable()]
	public class XPropValueChangedEventArgs : EventArgs
	{
		private XPropProperty property;

		public XPropProperty Property
		{
			get
			{
				return property;
			}
			set
			{
				property = value;
			}
		}

		public XPropValueChangedEventArgs(XPropProperty property)
		{
			this.Property = property;
		}
	}
	#endregion

	/// <summary>
	/// One configurable value. It is stored in a property_value child element and persisted as a
	/// named registry value.
	/// </summary>
	[Serializable()]
	public class XPropProperty : XPropConfigElement
	{
		private const string CryptoKey = "<crypto-key>";

		#region Protected Variables
		/// <summary>
		/// Raw type attribute, possibly holding "type:subdata".
		/// </summary>
		protected string dataType = "";
		#endregion

		#region Public Events
		public event EventHandler<XPropValueChangedEventArgs> XPropertyValueChanged;
		#endregion

		#region Public Variables
		/// <summary>
		/// Splits at the first colon: "enum:Colors" gives DataType "enum" and TypeSubData "Colors",
		/// while "enum:A:B" gives "enum" and "A:B". Without a colon, both return the whole string.
		/// </summary>
		public string DataType
		{
			get
			{
				if ((null != xElement)
					&& (false == dataType.IsEmpty())
					&& dataType.Contains(":"))
				{
					return dataType.Substring(0, dataType.IndexOf(':'));
				}

				return dataType;
			}
		}

		public string TypeSubData
		{
			get
			{
				if ((null != xElement)
					&& (false == dataType.IsEmpty())
					&& dataType.Contains(":"))
				{
					return dataType.Substring(dataType.IndexOf(':') + 1);
				}

				return dataType;
			}
		}

		public XPropEnum EnumType { get; set; }

		public string DefaultValue
		{
			get
			{
				if (null != xElement)
				{
					XElement defaultValue = xElement.Element(XPropElementType.DefaultValue);
					if (null != defaultValue)
					{
						return defaultValue.Value;
					}
				}

				return "";
			}
		}

		public string Value
		{
			get
			{
				if (null != xElement)
				{
					XElement xe = xElement.Element(XPropElementType.PropertyValue);
					if (null != xe)
					{
						return xe.Value;
					}
				}

				return "";
			}

			// An existing property_value element is always overwritten and the event fires, even
			// when the value is unchanged. A missing element is created only for a non-empty
			// value, and nothing happens when there is no XElement.
			set
			{
				if (null != xElement)
				{
					XElement xe = xElement.Element(XPropElementType.PropertyValue);
					if (null != xe)
					{
						xe.Value = value.IsEmpty() == false ? value : "";
						OnXPropertyValueChangedEvent(new XPropValueChangedEventArgs(this));
					}
					else
					{
						if (false == value.IsEmpty())
						{
							xElement.Add(new XElement(XPropElementType.PropertyValue, value));
							OnXPropertyValueChangedEvent(new XPropValueChangedEventArgs(this));
						}
					}
				}
			}
		}

		public bool BooleanValue
		{
			get
			{
				return ConfigBool.IsTrue(Value);
			}
			set
			{
				Value = ConfigBool.ToLowerString(value);
			}
		}

		/// <summary>
		/// Looks up the current Value among the enum's entries, ignoring case; returns null when
		/// there is no enum type or no entry matches.
		/// </summary>
		public XPropEnumValue EnumValue
		{
			get
			{
				if ((EnumType != null)
					&& EnumType.Fields.ContainsKey(Value))
                {
					return (XPropEnumValue)EnumType.Fields[Value];
				}

				return null;
			}
		}

		public int IntegerValue
		{
			get
			{
				int number = 0;
				// Unparsable or out-of-range text reads as 0.
				if (int.TryParse(Value, out number))
				{
					return number;
				}

				return 0;
			}

			set
			{
				Value = value.ToString("D");
			}
		}

		public decimal DecimalValue
		{
			get
			{
				decimal number = decimal.Zero;
				if (decimal.TryParse(Value, out number))
				{
					return number;
				}

				return 0;
			}

			set
			{
				// "F0" writes no fractional digits, so 12 is stored as "12".
				Value = value.ToString("F0");
			}
		}
		#endregion

		#region Constructors/Destructor
		/// <summary>
		/// Requires an XElement node and a non-null configuration; both are dereferenced below.
		/// </summary>
		public XPropProperty(XNode node, XPropConfiguration config)
			: base(node, config)
		{
			// data type.
			XAttribute dataTypeAttr = xElement.Attribute(XPropAttribute.Type);
			if (null != dataTypeAttr)
            {
                dataType = ((false == dataTypeAttr.Value.IsEmpty())
							? dataTypeAttr.Value : "");
			}

			// enum reference.
			if (DataType.EqualsIgnoreCase(XPropDataType.Enum)
				&& document != null
				&& document.Enums.ContainsKey(TypeSubData))
			{
				EnumType = document.Enums[TypeSubData];

				// Make sure this is in the configuration enum set.
				if (!this.config.XmlConfigProperties.Enums.ContainsKey(TypeSubData))
				{
					this.config.XmlConfigProperties.Enums.Add(
						TypeSubData, EnumType.GetDictionary());
				}
			}

			// No handler can be attached yet, so the change event raised by this default
			// assignment reaches no subscriber.
			if (Value.IsEmpty())
            {
				Value = DefaultValue;
			}

			// Create property in Manager configuration.
			this.config.XmlConfigProperties.Add(new XmlConfigProperty(this));
		}
		#endregion
		#region Methods
		/// <summary>
		/// Unlike the base Load, this override does not recurse into Fields. It reads the registry
		/// value named by Name, falls back to DefaultValue when that value is empty, decrypts
		/// encrypted strings, and adds this property to the configuration's collection on every
		/// successful load.
		/// </summary>
		public override bool Load(int parentKeyId)
		{
			int targetID = parentKeyId;

			try
			{
				if (parentKeyId > 0)
				{
					if (!Key.IsEmpty())
					{
						targetID = XProp.Remoting.Reg_OpenKey(parentKeyId, Key, false);
					}

					if (targetID > 0)
					{
						RegistryValue value = XProp.Remoting.Reg_GetValue(targetID, Name);
						if (value.Value.IsEmpty())
						{
							Value = DefaultValue;
						}
						else if (DataType.EqualsIgnoreCase(XPropDataType.EncrpytedString))
						{
							// Uses the same class-level key that Save uses to encode, so the two
							// must stay paired.
							Value = ObderenCrypto.Decode(CryptoKey, value.Value);
						}
						else
						{
							Value = value.Value;
						}

						// Add *this* to the settings collection.
						config.XmlConfigProperties.Add(this);
						return true;
					}
				}
			}
			catch (Exception ex) { Log.LogException(ex, true); }
			return false;
		}

		public override bool Save(int parentKeyId)
		{
			//-----------------------------------------------------------------
			// NOTE: Collection XmlConfigProperties may be inserted throug the
			//       API with a value that has not yet been synchronized with
			//       the data in the XProp XElement.
			//-----------------------------------------------------------------
			if (parentKeyId <= 0)
			{
				return false;
			}

			int targetID = -1;

			try
			{
				if (!Key.IsEmpty())
				{
					// Open/Create every key.
					targetID = XProp.Remoting.Reg_CreateKey(parentKeyId, Key);
					if (targetID <= 0)
					{
						return false;
					}
				}
				else
				{
					targetID = parentKeyId;
				}

				// When the configuration says so, the collection's copy replaces the XML value
				// before writing, which picks up values set through the API as the note above
				// describes. Settings must contain this Name or the lookup throws and Save returns
				// false.
				if (Configuration.UseValuesFromColleciton)
				{
					Value = Configuration.XmlConfigProperties.Settings[this.Name].Value;
				}

				if (DataType.EqualsIgnoreCase(XPropDataType.Boolean))
				{
					// Every type is written as a string value; an empty boolean is written as
					// "false".
					XProp.Remoting.Reg_SetValue(targetID, Microsoft.Win32.RegistryValueKind.String, Name,
							(false == Value.IsEmpty()) ? Value : bool.FalseString.ToLower());
				}
				else if (DataType.EqualsIgnoreCase(XPropDataType.EncrpytedString))
				{
					XProp.Remoting.Reg_SetValue(targetID, Microsoft.Win32.RegistryValueKind.String,
										Name, ObderenCrypto.Encode(CryptoKey, Value));
				}
				else
				{
					XProp.Remoting.Reg_SetValue(targetID, Microsoft.Win32.RegistryValueKind.String, Name, Value);
				}
				return true;
			}
			catch (Exception ex) { Log.LogException(ex, true); }

			return false;
		}
		#endregion

		#region Protected Methods
		protected virtual void OnXPropertyValueChangedEvent(XPropValueChangedEventArgs e)
		{
			// Copies the delegate first, so a handler removed between the null check and the call
			// cannot cause a null invocation.
			EventHandler<XPropValueChangedEventArgs> handler = XPropertyValueChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion
		#region Convert Methods
		public static implicit operator XmlConfigProperty(XPropProperty xProperty)
		{
			return new XmlConfigProperty(xProperty);
		}
		#endregion
	}
	#endregion

	#region XPropCondition
	/// <summary>
	/// Rule that ties a target's attribute to a source property's attribute or condition. Setters
	/// turn empty input into "".
	/// </summary>
	[Serializable()]
	public class XPropCondition : IEquatable<XPropCondition>, ICloneable
	{
		#region Enum Condition Comparison
		public enum Type
		{
			None = 0,
			IsTrue,
			Value,
			AuxValue
		}
		#endregion

		#region Protected Variables
		protected string target = "";
		protected string targetAttr = "";
		protected XPropProperty source;
		protected string sourceAttr = "";
		protected string condition = "";
		#endregion

		#region Public Variables
		public string Target
		{
			get
			{
				return this.target;
			}
			set
			{
				this.target = value.IsEmpty() == false ? value : "";
			}
		}

		public string TargetAttribute
		{
			get
			{
				return this.targetAttr;
			}
			set
			{
				this.targetAttr = value.IsEmpty() == false ? value : "";
			}
		}

		public XPropProperty Source
		{
			get
			{
				return this.source;
			}
			set
			{
				this.source = value;
			}
		}

		public string SourceAttribute
		{
			get
			{
				return this.sourceAttr;
			}
			set
			{
				this.sourceAttr = value.IsEmpty() == false ? value : "";
			}
		}

		public string Condition
		{
			get
			{
				return this.condition;
			}
			set
			{
				this.condition = value.IsEmpty() == false ? value : "";
			}
		}

		public Type ConditionType
		{
			// When Condition is set, it is parsed as a Type name. If it is not a Type name and
			// Source has an enum type, the result is AuxValue, so "Color" with an enum source
			// gives AuxValue; this branch needs Source to be non-null. When Condition is empty,
			// SourceAttribute is parsed instead, so "IsTrue" gives IsTrue. Anything else gives
			// None.
			get
			{
				Type type = Type.None;
				if (Condition.IsEmpty() == false)
				{
					if (EnumHelper.TryParse<Type>(Condition, out type, false))
					{
						return type;
					}

					// Assumed AuxValue if Source uses an enum.
					if (Source.EnumType != null)
                    {
						return Type.AuxValue;
					}
				}
				else
				{
					if (EnumHelper.TryParse<Type>(SourceAttribute, out type, false))
					{
						return type;
					}
				}

				return Type.None;
			}
		}
		#endregion

		#region Constructors/Destructor
		public XPropCondition()
		{ }

		public XPropCondition(string target, string targetAttr,
			XPropProperty source, string sourceAttr, string condition)
		{
			this.Target = target;
			this.TargetAttribute = targetAttr;
			this.Source = source;
			this.SourceAttribute = sourceAttr;
			this.Condition = condition;
		}
		#endregion

		#region Equality
		public override bool Equals(object obj)
		{
			return (obj is XPropCondition) && Equals(obj as XPropCondition);
		}

		public bool Equals(XPropCondition other)
		{
			if (other == null)
            {
				return false;
            }

			// Source is compared with XPropElement equality, so a null Source throws here.
			return this.Target.Equals(other.Target)
				&& this.TargetAttribute.Equals(other.TargetAttribute)
				&& this.Source.Equals(other.Source)
				&& this.SourceAttribute.Equals(other.SourceAttribute)
				&& this.Condition.Equals(other.Condition);
		}

		public static bool operator ==(XPropCondition a, XPropCondition b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}

			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			return a.Equals(b);
		}

		public static bool operator !=(XPropCondition a, XPropCondition b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		#endregion

		#region ICloneable
		/// <summary>
		/// Shallow copy: the clone shares the same Source property object.
		/// </summary>
		public object Clone()
		{
			return new XPropCondition(
				this.Target, this.TargetAttribute,
				this.Source,
				this.SourceAttribute, this.Condition);
		}
		#endregion

		#region To String
		/// <summary>
		/// Each part is appended only when every earlier part is present. For example, target
		/// "grp", attribute "Enabled", source "UseProxy" and source attribute "IsTrue" give
		/// "grp.Enabled = UseProxy.IsTrue". Adding condition "X" gives "grp.Enabled =
		/// UseProxy.IsTrue.X;", with the semicolon appearing only when there is a condition.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			if (false == Target.IsEmpty())
			{
				sb.Append(Target);
				if (false == TargetAttribute.IsEmpty())
				{
					sb.AppendFormat(".{0}", TargetAttribute);
					if (null != Source)
					{
						sb.AppendFormat(" = {0}", Source.Name);
						if (false == SourceAttribute.IsEmpty())
						{
							sb.AppendFormat(".{0}", SourceAttribute);
							if (false == Condition.IsEmpty())
							{
								sb.AppendFormat(".{0};", Condition);
							}
						}
					}
				}
			}

			return sb.ToString();
		}
		#endregion
	}
	#endregion
}
