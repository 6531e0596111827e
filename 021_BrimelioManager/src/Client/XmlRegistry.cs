/*
 * Imports an XML description of registry keys into the remote store. ImportFile opens a named
 * root, parses the file and hands each top-level key element to LoadTemplateKey. LoadTemplateKey
 * creates that key, sets its values and recurses into nested key elements, using the new key's id
 * as their parent.
 */
using System;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Microsoft.Win32;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Xml;
using System.Xml.XPath;

namespace Brimelio.Manager.Client
{
	public class XmlRegistry
	{
		private static void LoadTemplateKey(XmlNode xn, int pid)
		{
			int keyid = -1;
			RemotingClient remote = RemotingClient.Instance;
			if (0 < (keyid = remote.Reg_CreateKey(pid, xn.Attributes["name"].Value)))
			{
				foreach (XmlNode subn in xn.SelectNodes("value"))
				{
					if (subn.NodeType == XmlNodeType.Element)
					{
						string type = subn.Attributes["type"].Value;
						string name = subn.Attributes["name"].Value;
						string value = subn.InnerText;

						// Type names match case-insensitively, every value is passed as its
						// element text, and any other type is ignored. For example, a value
						// element with type dword, name X and text 5 sets X as DWord from the
						// string "5".
						if (type.Equals("sz", StringComparison.OrdinalIgnoreCase))
							remote.Reg_SetValue(keyid, RegistryValueKind.String, name, value);
						else if (type.Equals("dword", StringComparison.OrdinalIgnoreCase))
							remote.Reg_SetValue(keyid, RegistryValueKind.DWord, name, value);
						else if (type.Equals("binary", StringComparison.OrdinalIgnoreCase))
							remote.Reg_SetValue(keyid, RegistryValueKind.Binary, name, value);
					}
				}
				foreach (XmlNode subn in xn.SelectNodes("key"))
				{
					if (subn.NodeType == XmlNodeType.Element)
					{
						LoadTemplateKey(subn, keyid);
					}
				}
			}
		}
		public static  void ImportFile(string name, string path)
		{
			int keyid = -1;
			RemotingClient remote = RemotingClient.Instance;
			if (0 < (keyid = remote.Reg_OpenRootWithName(name, true)))
			{
				try
				{

					XmlDocument xdoc = new XmlDocument();
					// With no resolver set, external references in the document are not fetched
					// while it loads.
					xdoc.XmlResolver = null;
					xdoc.Load(path);
					foreach (XmlNode xn in xdoc.DocumentElement.SelectNodes("key"))
					{
						if (xn.NodeType == XmlNodeType.Element)
						{
							LoadTemplateKey(xn, keyid);
						}
					}
				}
				catch (Exception ex)
				{
					// A missing name or type attribute throws inside LoadTemplateKey and lands
					// here, which ends the import after any keys already created.
					Log.LogException(ex);
				}
			}
			else
				Log.LogWarning("Load - root id : -1");
		}
	}
}
