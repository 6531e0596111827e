using System;
using System.Globalization;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Provides extension methods for working with <see cref="System.String"/>.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// Determines whether <paramref name="instance"/> is <c>null</c>, <see cref="String.Empty"/> or consists only of white-space characters.
		/// </summary>
		/// <param name="instance">The string instance.</param>
		/// <returns>true if <paramref name="instance"/> is <c>null</c>, <see cref="String.Empty"/> or white-space, otherwise, false.</returns>
		public static bool IsEmpty(this string instance)
		{
			// Whitespace-only strings count as empty for every method below that calls this.
			return string.IsNullOrWhiteSpace(instance);
		}

		public static bool IsNotEmpty(this string instance)
		{
			return !instance.IsEmpty();
		}

		/// <summary>
		/// Determines whether this instance and a specified <see cref="System.String"/> object have the same value -- ignoring case.
		/// </summary>
		/// <param name="instance">The string instance.</param>
		/// <param name="other">The other.</param>
		/// <returns>true if the value of this instance is the same as <paramref name="other"/> ignoring case; otherwise, false.</returns>
		public static bool EqualsIgnoreCase(this string instance, string other)
		{
			// Ordinal, culture-independent comparison; two nulls compare equal.
			return string.Equals(instance, other, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Removes all the leading occurrences from the string.
		/// </summary>
		/// <param name="instance">The string instance</param>
		/// <param name="count">The number of characters to remove.</param>
		/// <returns>System.String representing the remaining characters in the string.</returns>
		public static string TrimStart(this string instance, int count)
		{
			// count is a number of characters, not occurrences: "abcdef".TrimStart(2) gives
			// "cdef". A whitespace-only string gives "" whatever count is.
			if (instance.IsEmpty() || count >= instance.Length)
			{
				return String.Empty;
			}
			return instance.Remove(0, count);
		}

		/// <summary>
		/// Removes all the trailing occurrences from the string.
		/// </summary>
		/// <param name="instance">The string instance</param>
		/// <param name="count">The number of characters to remove.</param>
		/// <returns>System.String representing the remaining characters in the string.</returns>
		public static string TrimEnd(this string instance, int count)
		{
			if (instance.IsEmpty() || count >= instance.Length)
			{
				return String.Empty;
			}
			// Remove drops from that index to the end: "abcdef".TrimEnd(2) gives "abcd".
			return instance.Remove(instance.Length - count);
		}

		/// <summary>
		/// Formats the value of the current string instance using the specified array of objects to provide another format.
		/// </summary>
		/// <param name="format">A composite format string.</param>
		/// <param name="args">An array of objects to write using the <paramref name="format" />.</param>
		/// <returns></returns>
		public static string Format(this string format, params object[] args)
		{
			// With no args the format is returned untouched, so escaped braces such as "{{" stay
			// doubled.
			if (format.IsEmpty() || args == null || args.Length <= 0)
			{
				return format;
			}
			return String.Format(format, args);
		}

		/// <summary>
		/// Formats the value of the current string instance using the specified array of objects to provide another format.
		/// </summary>
		/// <param name="format">A composite format string.</param>
		/// <param name="provider">An <see cref="System.IFormatProvider" /> that supplies culture-specific formatting information.</param>
		/// <param name="args">An array of objects to write using the <paramref name="format" />.</param>
		/// <returns></returns>
		public static string Format(this string format, IFormatProvider provider, params object[] args)
		{
			// Same early return as the overload above; provider is used only when args are given.
			if (format.IsEmpty() || args == null || args.Length <= 0)
			{
				return format;
			}
			return String.Format(provider, format, args);
		}

		/// <summary>
		/// Encases the string in double quotes.
		/// </summary>
		/// <param name="instance">The string instance</param>
		/// <returns>The string with double quotes appended to it.</returns>
		public static string Quote(this string instance)
		{
			return instance.Enclose('"'); // Not ascii 147 or 148, but standard double quote
		}

		/// <summary>
		/// Encases the string in the specified characters.
		/// </summary>
		/// <param name="instance">The string instance.</param>
		/// <param name="args">The prefix and suffix characters. If the length is greater than one, the fist character will be used as the prefix and the second character will be used as the suffix.</param>
		/// <returns>The string with the specified characters appended to it.</returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		public static string Enclose(this string instance, params char[] args)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("stringObj");
			}
			if (args == null || args.Length == 0)
			{
				return instance;
			}

			// A single char is used on both sides; args beyond the second are ignored. '[' and ']'
			// give "[x]", '|' alone gives "|x|".
			return args[0] + instance + (args.Length > 1 ? args[1] : args[0]);
		}

		/// <summary>
		/// Encases the string in the specified characters.
		/// </summary>
		/// <param name="instance">The string instance.</param>
		/// <param name="args">The prefix and suffix characters. If the length is greater than one, the fist character will be used as the prefix and the second character will be used as the suffix.</param>
		/// <returns>The string with the specified characters appended to it.</returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		public static string Enclose(this string instance, params string[] args)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("stringObj");
			}
			if (args == null || args.Length == 0)
			{
				return instance;
			}

			// Same rule as the char overload, with strings as prefix and suffix.
			return args[0] + instance + (args.Length > 1 ? args[1] : args[0]);
		}

		/// <summary>
		/// Using <see cref="System.Double.TryParse(string, out double)" /> &amp; <see cref="System.Globalization.NumberStyles.Any" />, returns whether <paramref name="instance"/> is a numeric value when parsed.
		/// </summary>
		/// <param name="instance">The string instance.</param>
		/// <returns>true if <paramref name="instance"/> is a numeric value, otherwise, false.</returns>
		public static bool IsNumeric(this string instance)
		{
			return instance.IsNumeric(NumberStyles.Any);
		}

		/// <summary>
		/// Using <see cref="System.Double.TryParse(string, NumberStyles, IFormatProvider, out double)"/> &amp; <see cref="System.Globalization.NumberFormatInfo.InvariantInfo" />, returns whether <paramref name="instance"/> is a numeric value when parsed.
		/// </summary>
		/// <param name="instance">The string instance.</param>
		/// <param name="numberStyles">The number styles.</param>
		/// <returns>true if <paramref name="instance"/> is a numeric value, otherwise, false.</returns>
		public static bool IsNumeric(this string instance, NumberStyles numberStyles)
		{
			double result;
			// Invariant culture makes "1.5" numeric on any machine. NumberStyles.Any also accepts
			// thousands separators, parentheses and exponents, so "(1,000)" and "1e3" pass. Null
			// returns false.
			return double.TryParse(instance, numberStyles, NumberFormatInfo.InvariantInfo, out result);
		}

		/// <summary>
		/// Returns a value indicating whether the specified <see cref="System.String"/> object occurs within the string.
		/// </summary>
		/// <remarks>
		/// <para>The comparison type is used to determine the kind of comparison to perform during the test.</para>
		/// <para>Also taking a parameter in the form of <see cref="System.StringComparison"/> allows the user to determine what comparison type is performed and whether the comparison is culture-sensitive and/or case-sensitive during the test.</para>
		/// </remarks>
		/// <param name="instance">The string instance.</param>
		/// <param name="value">The value.</param>
		/// <param name="comparisonType">Type of the comparison that will be used.</param>
		/// <returns></returns>
		public static bool Contains(this string instance, string value, StringComparison comparisonType)
		{
			if (instance.IsEmpty())
			{
				return false;
			}
			// A null or whitespace instance returns false before IndexOf runs. An empty value
			// matches at index 0, and a null value throws.
			return instance.IndexOf(value, comparisonType) >= 0;
		}

		/// <summary>
		/// Converts the string representation of a GUID to its <see cref="System.Guid"/> equivilance.
		/// </summary>
		/// <param name="guidString">The string instance.</param>
		/// <returns><see cref="System.Guid?"/> equivilant of the string passed in if it is formatted correctly and not <c>null</c>.</returns>
		public static Guid? ToGuid(this string guidString)
		{
			try
			{
				Guid guid;
				// Guid.TryParse accepts the standard formats with or without braces, hyphens or
				// parentheses; blank input returns null.
				if (!guidString.IsEmpty() && Guid.TryParse(guidString, out guid))
				{
					return guid;
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Determines whether the specified guidString is formatted correctly and not <c>null</c> or empty.
		/// </summary>
		/// <param name="guidString">The GUID string.</param>
		/// <returns>
		/// 	<c>true</c> if the specified guidString is formatted correctly and not <c>null</c> or empty; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsGuidFormat(this string guidString)
		{
			Guid guid;
			// Same acceptance rule as ToGuid, without producing the value.
			return !guidString.IsEmpty() && Guid.TryParse(guidString, out guid);
		}
	}
}
