/*
 * Holds an IP address with its subnet mask; both start as IPAddress.Any and are then replaced by
 * the constructor's arguments.
 */
using System.Net;
using System.Net.Sockets;

namespace Brimelio.Manager.Server.BootServer
{
	public sealed class IpAddressInfo
	{
		#region Members
		private IPAddress address = IPAddress.Any;
		private IPAddress netMask = IPAddress.Any;
		#endregion

		public IPAddress Address { get { return address; } set { address = value; } }
		public IPAddress NetMask { get { return netMask; } set { netMask = value; } }

		public IpAddressInfo(IPAddress address, IPAddress netMask)
		{
			Address = address;
			NetMask = netMask;
		}
	}
}
