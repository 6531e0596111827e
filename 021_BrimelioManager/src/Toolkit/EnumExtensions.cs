using System;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Provides extension methods for working with <see cref="System.Enum"/> types.
	/// </summary>
	public static class EnumExtensions
	{
		/// <summary>
		/// Determines whether the specified enum value contains the given flag.
		/// </summary>
		/// <param name="value">The enum value to check.</param>
		/// <param name="flagValue">The flag to check for.</param>
		/// <returns>
		/// <c>true</c> if the specified enum value has the specified flag; otherwise, <c>false</c>.
		/// </returns>
		public static bool HasFlag(this Enum value, Enum flagValue)
		{
			try
			{
				// A match needs every bit of flagValue set in value, so a zero flag always
				// matches. Convert.ToInt32 throws for values outside the int range, and that case
				// returns false.
				return Convert.ToInt32(flagValue) == (Convert.ToInt32(value) & Convert.ToInt32(flagValue));
			}
			catch
			{
				// Do nothing harsh here, just return false below
			}
			return false;
		}

		/// <summary>
		/// Removes the specified flag from the given enum value.
		/// </summary>
		/// <typeparam name="T">The enum type.</typeparam>
		/// <param name="value">
		/// Type: <typeparamref name="T"/>
		/// The target enum.
		/// </param>
		/// <param name="flagValue">
		/// Type: <see cref="System.Enum"/>
		/// Flag(s) to remove.
		/// </param>
		/// <returns>The enum value with specified flag purged from value, returning value in original enum type.</returns>
		public static T RemoveFlag<T>(this Enum value, Enum flagValue) where T : IComparable, IFormattable, IConvertible
		{
			int iEnum = Convert.ToInt32(value);
			int iFlag = Convert.ToInt32(flagValue);
			// Clears every bit of iFlag and leaves the rest, e.g. 0b0111 with flag 0b0010 gives
			// 0b0101. Bits that were already clear stay clear.
			iEnum &= ~iFlag;

			// Enum.ToObject needs T to be an enum type. The generic constraint alone also admits
			// int and other primitives.
			return (T)Enum.ToObject(typeof(T), iEnum);
		}
	}
}
