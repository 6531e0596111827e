namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Provides extension methods for working with <see cref="System.Int32"/> and <see cref="System.UInt32"/>.
	/// </summary>
	public static class IntegerExtensions
	{
		/// <summary>
		/// Makes a long out of two ints, x.MakeLong(y) = 0x{xy}
		/// </summary>
		/// <param name="high">The high-order portion of the long.</param>
		/// <param name="low">The low-order portion of the long.</param>
		/// <returns></returns>
		public static long MakeLong(this int high, int low)
		{
			// Casting through uint avoids sign extension: 1.MakeLong(-1) gives 0x1FFFFFFFF.
			return (long)MakeLong((uint)high, (uint)low);
		}

		/// <summary>
		/// Makes a long out of two uints, x.MakeLong(y) = 0x{xy}
		/// </summary>
		/// <param name="high">The high-order portion of the long.</param>
		/// <param name="low">The low-order portion of the long.</param>
		/// <returns></returns>
		public static ulong MakeLong(this uint high, uint low)
		{
			// high fills the upper 32 bits and low the lower 32.
			return (ulong)high << 32 | low;
		}

		/// <summary>
		/// Converts a numeric value to a boolean value.
		/// </summary>
		/// <param name="iValue">The numeric value.</param>
		/// <returns>boolean value of <paramref name="iValue"/></returns>
		public static bool ToBoolean(this int iValue)
		{
			return iValue != 0;
		}
	}
}
