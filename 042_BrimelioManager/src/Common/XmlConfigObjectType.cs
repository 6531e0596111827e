/*
 * Kinds of config objects, each with an EnumDisplay label. None is 0 and the default, and it is
 * labelled "Other" rather than "None".
 */
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	[System.Serializable]
	public enum XmlConfigObjectType
	{
		[EnumDisplay("Other")]
		None,
		[EnumDisplay("XmlConfig Client")]
		Client,
		[EnumDisplay("XmlConfig Group")]
		Group,
		[EnumDisplay("XmlConfig Template")]
		Template,
		[EnumDisplay("XmlConfig Template Defaults")]
		Default_Template,
	};
}
