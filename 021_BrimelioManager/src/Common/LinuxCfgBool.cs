using System;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// The LinuxCfgBool represent "Y" of bool in c# and "0", "N" of bool in c#.
    /// </summary>
    public class LinuxCfgBool
	{
		/// <summary>
		/// The bool value.
		/// </summary>
		private bool _value = false;

		/// <summary>
		/// The string value.
		/// </summary>
		private string _strValue = "N";

		/// <summary>
		/// The bool value.
		/// </summary>
		public bool Value
		{
			get
			{
				return _value;
			}

			set
			{
				_value = value;
				_strValue = ((value == true) ? "Y" : "N");
			}
		}

		/// <summary>
		/// The string value.
		/// </summary>
		public string StringValue
		{
			get
			{
				return _strValue;
			}

			set
			{
				_strValue = value;
				// Any text other than "Y" (ignoring case) is false, yet StringValue keeps the text
				// exactly as given, so "n" or "0" is not rewritten to "N".
				_value = ((value.Equals("Y", StringComparison.CurrentCultureIgnoreCase) == true) ? true : false);
			}
		}

		/// <summary>
		/// The constructor.
		/// </summary>
		public LinuxCfgBool()
		{
		}

		/// <summary>
		/// The constructor with bool variable.
		/// </summary>
		/// <param name="bValue">The bool variable.</param>
		public LinuxCfgBool(bool bValue)
		{
			Value = bValue;
		}

		/// <summary>
		/// The constructor with string variable.
		/// </summary>
		/// <param name="strValue">The string variable.</param>
		public LinuxCfgBool(string strValue)
		{
			StringValue = strValue;
		}

		/// <summary>
		/// Get bool from string.
		/// </summary>
		/// <param name="strValue">Input string value.</param>
		/// <returns>Return bool value.</returns>
		public static bool GetBool(string strValue)
		{
			// Null or empty input is read as false rather than raising an error.
			if (string.IsNullOrEmpty(strValue))
			{
				return false;
			}
			try
			{
				return (strValue.Equals("Y", StringComparison.CurrentCultureIgnoreCase) == true);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Get string from bool.
		/// </summary>
		/// <param name="bValue">Input bool value.</param>
		/// <returns>Return string value.</returns>
		public static string GetString(bool bValue)
		{
			if (bValue) return "Y";
			return "N";
		}
	}
}
