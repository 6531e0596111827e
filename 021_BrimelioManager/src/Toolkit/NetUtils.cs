using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// IPv4 address/number conversions and MAC address clean-up.
	/// </summary>
	public static class NetUtils
	{
		/// <summary>
		/// Compares two addresses byte by byte in network order; a shorter address (IPv4) sorts
		/// before a longer one (IPv6).
		/// </summary>
		public static int CompareTo(IPAddress a, IPAddress b)
		{
			byte[] x = a.GetAddressBytes();
			byte[] y = b.GetAddressBytes();

			if (x.Length != y.Length)
				return x.Length.CompareTo(y.Length);

			for (int i = 0; i < x.Length; i++)
			{
				if (x[i] != y[i])
					return x[i].CompareTo(y[i]);
			}
			return 0;
		}

		/// <summary>
		/// The IPv4 address as a number, first octet highest, so "10.0.0.2" > "10.0.0.1".
		/// </summary>
		public static uint IPv4ToUint(IPAddress address)
		{
			byte[] b = address.GetAddressBytes();
			return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
		}

		public static IPAddress UintToIPv4(uint value)
		{
			return new IPAddress(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
		}

		/// <summary>
		/// Text that is not an IPv4 address gives 0.
		/// </summary>
		public static uint IPv4StringToUint(string ipString)
		{
			IPAddress address;
			if (!string.IsNullOrWhiteSpace(ipString) && IPAddress.TryParse(ipString.Trim(), out address) &&
			    address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
			{
				return IPv4ToUint(address);
			}
			return 0;
		}

		public static string UintToIPv4String(uint value)
		{
			return UintToIPv4(value).ToString();
		}

		/// <summary>
		/// Drops separators (':', '-', '.', blanks) and upper-cases the hex digits, so
		/// "00:11:22:aa:bb:cc" gives "001122AABBCC". Null stays null.
		/// </summary>
		public static string CleanUpMAC(this string mac)
		{
			if (mac == null)
				return null;

			return new string(mac.Where(c => c != ':' && c != '-' && c != '.' && !char.IsWhiteSpace(c)).ToArray()).ToUpperInvariant();
		}

		/// <summary>
		/// PhysicalAddress.None when the text is not a 6-byte MAC address.
		/// </summary>
		public static PhysicalAddress ParseMAC(string mac)
		{
			string clean = CleanUpMAC(mac);
			if (clean == null || clean.Length != 12)
				return PhysicalAddress.None;

			try
			{
				return PhysicalAddress.Parse(clean);
			}
			catch (FormatException)
			{
				return PhysicalAddress.None;
			}
		}
	}
}
