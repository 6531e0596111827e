/*
 * Holds a static, process-wide table of string settings: Set adds or overwrites a name, and Get
 * reads it back.
 */
using System;
using System.Collections.Generic;

namespace Brimelio.Manager.Server
{
	public class MgrProperties
	{
		private static Dictionary<string, string> _prop = new Dictionary<string, string>();

		public static string Get(string name)
		{
			try
			{
				// A missing name returns an empty string.
				return _prop[name];
			}
			catch (Exception)
			{
			}
			return "";
		}

		public static void Set(string name, string value)
		{
			if (_prop.ContainsKey(name))
			{
				_prop[name] = value;
			}
			else
			{
				_prop.Add(name, value);
			}
		}
	}
}
