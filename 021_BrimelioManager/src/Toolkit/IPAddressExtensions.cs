using System;
using System.Net;
using System.Net.Sockets;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Parsing and formatting of IP addresses and "address:port" endpoints. Parse methods return
	/// null for text that holds no IP address; host names are not resolved.
	/// </summary>
	public static class IPAddressExtensions
	{
		/// <summary>
		/// Drops a trailing ":port" from "1.2.3.4:80" and the brackets and port from "[::1]:80".
		/// A bare IPv6 address (several colons) is left as it is.
		/// </summary>
		public static string TrimPortSpecification(this string address)
		{
			if (string.IsNullOrEmpty(address))
				return address;

			string s = address.Trim();
			if (s.StartsWith("["))
			{
				int close = s.IndexOf(']');
				return close > 0 ? s.Substring(1, close - 1) : s;
			}

			int colon = s.IndexOf(':');
			return (colon >= 0 && colon == s.LastIndexOf(':')) ? s.Substring(0, colon) : s;
		}

		public static IPAddress ParseIPAddress(this string address)
		{
			IPAddress result;
			if (!string.IsNullOrWhiteSpace(address) && IPAddress.TryParse(address.TrimPortSpecification(), out result))
				return result;
			return null;
		}

		/// <summary>
		/// Reads "ip", "ip:port", "[ipv6]:port" or a URI such as "tcp://ip:port/path". Without a
		/// port the endpoint gets port 0.
		/// </summary>
		public static IPEndPoint ParseIPEndPoint(this string endPoint)
		{
			if (string.IsNullOrWhiteSpace(endPoint))
				return null;

			string s = endPoint.Trim();
			Uri uri;
			if (s.Contains("://") && Uri.TryCreate(s, UriKind.Absolute, out uri))
				s = uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port;

			IPAddress address = s.ParseIPAddress();
			if (address == null)
				return null;

			int port = 0;
			int colon = s.LastIndexOf(':');
			if (colon >= 0 && (s.StartsWith("[") ? s.IndexOf(']') < colon : colon == s.IndexOf(':')))
			{
				if (!int.TryParse(s.Substring(colon + 1), out port) || port < IPEndPoint.MinPort || port > IPEndPoint.MaxPort)
					return null;
			}
			return new IPEndPoint(address, port);
		}

		/// <summary>
		/// "ip:port" ("[ipv6]:port"), or just the address when the port is 0; ParseIPEndPoint
		/// reads it back.
		/// </summary>
		public static string ToSimpleString(this IPEndPoint endPoint)
		{
			if (endPoint == null)
				return string.Empty;
			if (endPoint.Port == 0)
				return endPoint.Address.ToString();
			return endPoint.Address.AddressFamily == AddressFamily.InterNetworkV6
				? "[" + endPoint.Address + "]:" + endPoint.Port
				: endPoint.Address + ":" + endPoint.Port;
		}

		/// <summary>
		/// An IPv4 address as a Version whose four parts are the octets, so addresses compare in
		/// order; null for other addresses.
		/// </summary>
		public static Version ToVersion(this IPAddress address)
		{
			if (address == null || address.AddressFamily != AddressFamily.InterNetwork)
				return null;
			byte[] b = address.GetAddressBytes();
			return new Version(b[0], b[1], b[2], b[3]);
		}

		public static Version ParseIpStringToVersion(this string address)
		{
			return address.ParseIPAddress().ToVersion();
		}

		/// <summary>
		/// True when both addresses give the same network part under the mask.
		/// </summary>
		public static bool IsInSameSubnet(this IPAddress address, IPAddress other, IPAddress subnetMask)
		{
			if (address == null || other == null || subnetMask == null)
				return false;

			byte[] a = address.GetAddressBytes();
			byte[] b = other.GetAddressBytes();
			byte[] m = subnetMask.GetAddressBytes();
			if (a.Length != b.Length || a.Length != m.Length)
				return false;

			for (int i = 0; i < a.Length; i++)
			{
				if ((a[i] & m[i]) != (b[i] & m[i]))
					return false;
			}
			return true;
		}
	}
}
