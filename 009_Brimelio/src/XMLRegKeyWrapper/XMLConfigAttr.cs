/*
 * Attribute that tags a settings class with its XML name, display name and version; each setter
 * turns null into "", so reads never return null.
 */
namespace XMLRegKeyWrapper
{
	using System;

	public class XMLConfigAttr : Attribute
	{
		private string xmlName = "";
		private string displayName = "";
		private string version = "1.0.0.0";

		public string XMLName
		{
			get { return xmlName; }
			set { xmlName = value != null ? value : ""; }
		}

		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value != null ? value : ""; }
		}

		public string Version
		{
			get { return version; }
			set { version = value != null ? value : ""; }
		}

		public XMLConfigAttr(string xmlName, string displayName, string version)
		{
			XMLName = xmlName;
			DisplayName = displayName;
			Version = version;
		}

		public XMLConfigAttr(string xmlName, string displayName)
		{
			XMLName = xmlName;
			DisplayName = displayName;
		}
	}
}
