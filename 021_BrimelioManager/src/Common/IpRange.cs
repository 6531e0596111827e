/*
 * Holds an IPv4 address range with an optional subnet mask and an enabled flag. The Start and End
 * setters parse text, swap bounds that arrive out of order, and drop the cached byte arrays that
 * Contains and ContainsAny compare against byte by byte. Ranges are written as text by ToString or
 * ToCsvString and read back by Parse or ParseCsvString. Static helpers compute broadcast addresses
 * and expand a pair of bounds into every address between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	[Serializable]
	public class IpRange
	{
		public const string DEFAULT_MASK = "255.255.255.0";
		private readonly AddressFamily addressFamily = AddressFamily.InterNetwork;
		private IPAddress startIp;
		private byte[] startIpBytes;
		private IPAddress endIp;
		private byte[] endIpBytes;
		private IPAddress subnetMask;
		private bool enabled;

		public string Start
		{
			// With no start, the end stands in, so a range whose only address sits in either field
			// still shows it here.
			get => (startIp == null) ? ((endIp == null) ? "" : endIp.ToString()) : startIp.ToString();
			set
			{
				// Either bound may change (a swap moves both), so the cached bytes of both are dropped.
				startIpBytes = endIpBytes = null;
				if (!StringExtensions.IsEmpty(value) && IPAddress.TryParse(value, out IPAddress temp))
				{
					if (endIp != null && NetUtils.CompareTo(endIp, temp) < 0)
					{
						startIp = endIp;
						endIp = temp;
					}
					else
					{
						startIp = temp;
					}
				}
				else
				{
					// Empty or unparsable text clears the start but leaves the end in place.
					startIp = null;
				}
			}
		}

		public byte[] StartIpBytes
		{
			get
			{
				// The bytes are computed on first read while a start is set, and dropped whenever
				// Start or End is set.
				if (startIpBytes == null && startIp != null)
				{
					startIpBytes = startIp.GetAddressBytes();
				}
				else if (startIp == null)
				{
					startIpBytes = null;
				}

				return startIpBytes;
			}
		}

		public string End
		{
			get =>
				endIp == null
					? ""
					: endIp.ToString();
			set
			{
				startIpBytes = endIpBytes = null;
				if (!StringExtensions.IsEmpty(value) && IPAddress.TryParse(value, out IPAddress temp))
				{
					if (startIp == null || NetUtils.CompareTo(startIp, temp) > 0)
					{
						endIp = startIp;
						startIp = temp;
					}
					else
					{
						endIp = temp;
					}
				}
				else
				{
					endIp = null;
				}
			}
		}

		public byte[] EndIpBytes
		{
			get
			{
				// A range with no end holds its start address alone.
				IPAddress end = endIp ?? startIp;
				if (endIpBytes == null && end != null)
				{
					endIpBytes = end.GetAddressBytes();
				}
				else if (end == null)
				{
					endIpBytes = null;
				}

				return endIpBytes;
			}
		}

		public string SubnetMask
		{
			get => subnetMask == null
				? ""
				: subnetMask.ToString();
			set
			{
				IPAddress temp = null;
				// Empty or unparsable text leaves no mask.
				if (!StringExtensions.IsEmpty(value) && IPAddress.TryParse(value, out temp))
				{
					subnetMask = temp;
				}
				else
				{
					subnetMask = null;
				}
			}
		}

		public bool Enabled
		{
			get => enabled;
			set => enabled = value;
		}

		public string BroadcastAddress
		{
			get
			{
				IPAddress broadcast = null;
				if (startIp != null)
				{
					broadcast = GetBroadcastAddress(startIp, subnetMask);
				}
				else if (endIp != null)
				{
					broadcast = GetBroadcastAddress(endIp, subnetMask);
				}

				return broadcast == null
					? ""
					: broadcast.ToString();
			}

		}

		public string AddressRange
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				if (startIp != null)
				{
					sb.Append(startIp.ToString());
					if (endIp != null)
					{
						sb.AppendFormat("-{0}", endIp.ToString());
					}
				}
				else if (endIp != null)
				{
					sb.Append(endIp.ToString());
				}

				return sb.ToString();
			}
		}

		public string RangeString => AddressRange + (subnetMask != null
			? "-" + SubnetMask
			: "");

		public IpRange()
		{

		}

		public IpRange(IPAddress start, IPAddress end, IPAddress mask, bool enabled = true)
			: this(start.ToString(), end.ToString(), mask.ToString(), enabled)
		{

		}

		public IpRange(string start, string end, string mask, bool enabled = true)
		{
			if (NetUtils.IPv4StringToUint(start) <= NetUtils.IPv4StringToUint(end))
			{
				Start = start;
				End = end;
			}
			else
			{
				Start = start;
				End = end;
			}

			SubnetMask = mask;

			this.enabled = enabled;
		}

		public IpRange(IpRange range)
			: this(range.Start, range.End, range.SubnetMask, range.Enabled)
		{

		}

		public static IpRange Parse(string text)
		{
			IpRange range = null;
			IPAddress temp = null;
			if (!StringExtensions.IsEmpty(text))
			{
				string[] parts = text.Split(new char[] { '-', ';' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length >= 2)
				{
					range = new IpRange();
					for (int i = 0; i < parts.Length; i++)
					{
						if (i == 0)
						{
							if (IPAddress.TryParse(parts[i].Trim(), out temp))
							{
								range.Start = temp.ToString();
							}
							else
							{
								return null;
							}
						}
						else if (i == 1)
						{
							if (IPAddress.TryParse(parts[i].Trim(), out temp))
							{
								range.End = temp.ToString();
							}
							else
							{
								return null;
							}
						}
						else if (i == 2 && (parts.Length > 3 || IPAddress.TryParse(parts[i].Trim(), out temp)))
						{
							// The third field is read as the mask when a fourth field follows or
							// when it parses as an address; in the first case, unparsable text
							// clears the mask.
							range.SubnetMask = IPAddress.TryParse(parts[i].Trim(), out temp) ? temp.ToString() : "";
						}
						else if (i == 2 || i == 3)
						{
							// The flag is the third field when ToString wrote no mask.
							range.Enabled = parts[i].Trim().Equals("enabled", StringComparison.OrdinalIgnoreCase);
						}
					}
				}
			}

			return range;
		}

		public override string ToString()
		{
			return RangeString + "; " + (enabled ? "enabled" : "disabled");
		}

		/// <summary>
		/// Reads the ToCsvString layout of comma-separated fields, keeping empty ones so that
		/// position decides meaning. An empty end repeats the start, an empty or unparsable mask
		/// leaves none, and the flag counts only as the fourth field. Fewer than two fields, or a
		/// bad start or end, gives null.
		/// </summary>
		public static IpRange ParseCsvString(string text)
		{
			IpRange range = null;
			IPAddress temp = null;

			if (!StringExtensions.IsEmpty(text))
			{
				string[] parts = text.Split(new char[] { ',' });
				if (parts.Length >= 2)
				{
					range = new IpRange();
					for (int i = 0; i < parts.Length; i++)
					{
						if (i == 0)
						{
							if (IPAddress.TryParse(parts[i].Trim(), out temp))
							{
								range.Start = temp.ToString();
							}
							else
							{
								return null;
							}
						}
						else if (i == 1)
						{
							if (IPAddress.TryParse(parts[i].Trim(), out temp))
							{
								range.End = temp.ToString();
							}
							else if (StringExtensions.IsEmpty(parts[i]))
							{
								// ToCsvString leaves the end empty for a range of one address.
								range.End = range.Start;
							}
							else
							{
								return null;
							}
						}
						else if (i == 2)
						{
							range.SubnetMask = IPAddress.TryParse(parts[i].Trim(), out temp) ? temp.ToString() : "";
						}
						else if (i == 3)
						{
							range.Enabled = parts[3].Trim().Equals("enabled", StringComparison.OrdinalIgnoreCase);
						}
					}
				}
			}

			return range;
		}

		public string ToCsvString()
		{
			return Start + "," + End + "," + (subnetMask != null
				? SubnetMask
				: "") + "," + (enabled ? "enabled" : "disabled");
		}

		public static IPAddress GetBroadcastAddress(IPAddress address, IPAddress subnetMask)
		{
			byte[] ipAdressBytes = null;
			byte[] subnetMaskBytes = null;
			byte[] broadcastAddress = null;

			try
			{
				ipAdressBytes = address.GetAddressBytes();
				subnetMaskBytes = subnetMask.GetAddressBytes();
				broadcastAddress = new byte[ipAdressBytes.Length];
				for (int i = 0; i < ipAdressBytes.Length; i++)
				{
					broadcastAddress[i] = (byte) (ipAdressBytes[i] | (subnetMaskBytes[i] ^ 255));
				}

				return new IPAddress(broadcastAddress);
			}
			catch
			{
			}

			return IPAddress.Broadcast;
		}

		public static string GetBroadcastAddress(string addressString, string subnetMaskString)
		{
			IPAddress address = null;
			IPAddress subnetMask = null;

			// An empty mask string falls back to DEFAULT_MASK; if either string fails to parse,
			// the result is 255.255.255.255.
			if (IPAddress.TryParse(addressString, out address) &&
			    IPAddress.TryParse(
				    !StringExtensions.IsEmpty(subnetMaskString) ? subnetMaskString : DEFAULT_MASK, out subnetMask))
			{
				IPAddress temp = GetBroadcastAddress(address, subnetMask);
				if (temp != null)
				{
					return temp.ToString();
				}
			}

			return IPAddress.Broadcast.ToString();
		}

		public static List<String> GetIpList(String startIp, String endIp)
		{
			List<String> ipList = new List<string>();
			IPAddress ipAddress;
			if (!StringExtensions.IsEmpty(startIp) && IPAddress.TryParse(startIp, out ipAddress) &&
				!StringExtensions.IsEmpty(endIp) && IPAddress.TryParse(endIp, out ipAddress))
			{
				uint ip1 = NetUtils.IPv4StringToUint(startIp);
				uint ip2 = NetUtils.IPv4StringToUint(endIp);

				if (ip2 < ip1) //swap to ascending order...
				{
					uint temp = ip1;
					ip1 = ip2;
					ip2 = temp;
				}

				// A ulong counter, as a uint one wraps to zero after 255.255.255.255.
				for (ulong i = ip1; i <= ip2; i++)
				{
					ipList.Add(NetUtils.UintToIPv4String((uint) i));
				}
			}

			return ipList;
		}

		public static List<IPAddress> GetIpList(IPAddress start, IPAddress end)
		{
			List<IPAddress> ipList = new List<IPAddress>();

			// A null bound gives an empty list; any exception during conversion ends the walk and
			// returns what was gathered so far.
			try
			{
				if (start != null && end != null)
				{
					uint ip1 = NetUtils.IPv4ToUint(start);
					uint ip2 = NetUtils.IPv4ToUint(end);

					if (ip2 < ip1) //swap to ascending order...
					{
						uint temp = ip1;
						ip1 = ip2;
						ip2 = temp;
					}

					for (ulong i = ip1; i <= ip2; i++)
					{
						ipList.Add(NetUtils.UintToIPv4((uint) i));
					}
				}
			}
			catch { }

			return ipList;
		}

		public List<string> GetIpList()
		{
			// With no end, Start is passed as both bounds, giving one address; with neither bound
			// set, both strings are empty and so is the list.
			return GetIpList(Start, endIp == null ? Start : End);
		}

		/// <summary>
		/// True only when every given address is IPv4 (the fixed address family) and lies between
		/// the bounds. A null or empty array, or any null or non-IPv4 entry, gives false.
		/// </summary>
		public bool Contains(params IPAddress[] ipAddresses)
		{
			bool contains = false;

			if (ipAddresses != null && ipAddresses.Length > 0)
			{
				foreach (IPAddress ipAddress in ipAddresses)
				{
					if (ipAddress == null ||
					    addressFamily != ipAddress.AddressFamily)
					{
						return false;
					}

					try
					{
						byte[] ipAddressBytes = ipAddress.GetAddressBytes();

						bool lowerBoundary = true,
							upperBoundary = true;

						for (int i = 0;
							i < StartIpBytes.Length &&
							(lowerBoundary || upperBoundary);
							i++)
						{
							if ((lowerBoundary && ipAddressBytes[i] < StartIpBytes[i]) ||
							    (upperBoundary && ipAddressBytes[i] > EndIpBytes[i]))
							{
								return false;
							}

							lowerBoundary &= (ipAddressBytes[i] == StartIpBytes[i]);
							upperBoundary &= (ipAddressBytes[i] == EndIpBytes[i]);
						}

						contains = true;
					}
					catch
					{

					}
				}
			}

			return contains;
		}

		public bool Contains(params string[] ipStrings)
		{
			if (ipStrings != null && ipStrings.Length > 0)
			{
				// Blank strings are dropped before parsing, so they neither count as inside nor
				// make the result false.
				return Contains(ipStrings.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => IPAddressExtensions.ParseIPAddress(s)).ToArray());
			}

			return false;
		}

		/// <summary>
		/// True when at least one address is inside the range; null and non-IPv4 entries are
		/// skipped rather than failing the call.
		/// </summary>
		public bool ContainsAny(params IPAddress[] ipAddresses)
		{
			bool contains = false;

			if (ipAddresses != null && ipAddresses.Length > 0)
			{
				foreach (IPAddress ipAddress in ipAddresses)
				{
					if (ipAddress == null ||
					    addressFamily != ipAddress.AddressFamily)
					{
						continue;
					}

					try
					{
						byte[] ipAddressBytes = ipAddress.GetAddressBytes();

						bool lowerBoundary = true,
							upperBoundary = true,
							inRange = true;

						for (int i = 0;
							i < StartIpBytes.Length &&
							(lowerBoundary || upperBoundary);
							i++)
						{
							if ((lowerBoundary && ipAddressBytes[i] < StartIpBytes[i]) ||
							    (upperBoundary && ipAddressBytes[i] > EndIpBytes[i]))
							{
								inRange = false;
								break;
							}

							lowerBoundary &= (ipAddressBytes[i] == StartIpBytes[i]);
							upperBoundary &= (ipAddressBytes[i] == EndIpBytes[i]);
						}

						if (inRange)
						{
							contains = true;
						}
					}
					catch
					{

					}
				}
			}

			return contains;
		}

		public bool ContainsAny(params string[] ipStrings)
		{
			if (ipStrings != null && ipStrings.Length > 0)
			{
				return ContainsAny(ipStrings.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.ParseIPAddress()).ToArray());
			}

			return false;
		}
	}
}
