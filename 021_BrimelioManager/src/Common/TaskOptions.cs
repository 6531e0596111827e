/*
 * Stores task options as a case-insensitive name-to-value dictionary that reads and writes text as
 * name=value lines separated by newlines. ParseString replaces the contents from such text,
 * AddValueString merges more lines in, and ToString writes them back out. The indexer returns null
 * for a missing or empty name instead of throwing, and Equals compares counts, names and values
 * ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	[Serializable]
	public class TaskOptions : Dictionary<string, string>, IEquatable<TaskOptions>
	{
		/// <summary>
		/// The name is everything before the first equals sign and the value is the rest, which
		/// must be non-empty: "a=b=c" gives a and "b=c", while "a=" matches nothing.
		/// </summary>
		protected static readonly Regex IniValueRegEx = new Regex(@"^(?<value_name>[^=]+)=(?<value_data>.+)$");

		public IEqualityComparer<string> Comparer => StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Writing with an empty name is ignored, and reading an absent name returns null rather
		/// than throwing.
		/// </summary>
		public string this[string valueName]
		{
			get
			{
				try
				{
					if (!StringExtensions.IsEmpty(valueName) && ContainsKey(valueName))
                    {
                        return base[valueName];
                    }
				}
				catch
				{

				}
				return null;
			}
			set
			{
				try
				{
					if (!StringExtensions.IsEmpty(valueName))
					{
						base[valueName] = value;
					}
				}
				catch
				{
				}
			}
		}

		protected TaskOptions(SerializationInfo information, StreamingContext context)
			: base(information, context)
		{

		}

		public TaskOptions()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public TaskOptions(string stringValue)
			: this()
		{
			ParseString(stringValue);
		}

		/// <summary>
		/// Clears first, so the result holds only lines from this text; lines that don't match the
		/// pattern are dropped, and a repeated name keeps its last value.
		/// </summary>
		public void ParseString(string stringValue)
		{
			Clear();

			if (!stringValue.IsEmpty())
			{
				string[] lines = stringValue.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

				for (int i = 0; i < lines.Length; i++)
				{
					Match match = IniValueRegEx.Match(lines[i]);
					if (match.Success)
					{
						this[match.Groups["value_name"].Value] = match.Groups["value_data"].Value;
					}
				}
			}
		}

		public override bool Equals(object obj)
		{
			return obj is TaskOptions && Equals(obj as TaskOptions);
		}

		public bool Equals(TaskOptions other)
		{
			if (other == null)
			{
				return false;
			}

			if (this.Count != other.Count)
			{
				return false;
			}

			foreach (KeyValuePair<string, string> obj in this)
			{
				if (!other.ContainsKey(obj.Key) ||
				    !obj.Value.Equals(other[obj.Key], StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
			}

			return true;
		}

		public static bool operator ==(TaskOptions a, TaskOptions b)
		{
			if (ReferenceEquals(a, b))
				return true;

			if (((object)a == null) || ((object)b == null))
				return false;

			return a.Equals(b);
		}

		public static bool operator !=(TaskOptions a, TaskOptions b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			try
			{
				foreach (KeyValuePair<string, string> obj in this)
				{
					if (sb.Length > 0)
					{
						sb.Append("\n");
					}

					sb.AppendFormat("{0}={1}", obj.Key, obj.Value);
				}
			}
			catch
			{
			}

			return sb.ToString();
		}

		/// <summary>
		/// Unlike ParseString, keeps existing entries and overwrites only names present in the
		/// text; text without an equals sign changes nothing.
		/// </summary>
		public void AddValueString(string valueString)
		{
			try
			{
				if (valueString.Contains("="))
				{
					string[] lines =
						valueString.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

					for (int i = 0; i < lines.Length; i++)
					{
						Match match = IniValueRegEx.Match(lines[i]);
						if (match.Success)
						{
							this[match.Groups["value_name"].Value] = match.Groups["value_data"].Value;
						}
					}
				}
			}
			catch
			{
			}
		}
	}
}
