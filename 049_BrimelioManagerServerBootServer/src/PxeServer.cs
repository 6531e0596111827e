/*
 * Runs a single-instance PXE boot responder that answers PXE DHCP discover and request packets
 * with offers and acknowledgements pointing clients at this host and a boot file. Init stores the
 * host address, mask and boot file names, and pre-builds the vendor option bytes that every offer
 * reuses. Start binds a UDP socket and launches AsyncServerProcess, which keeps one receive
 * pending while AsyncSocketCallback parses each packet, filters it by MAC and magic, and
 * dispatches to BroadcastOffer, SendDirectedOffer, SendAck or SendUbootAck. Stop clears the shared
 * _bRun flag, closes the sockets and joins or aborts the worker threads.
 */
using System;
using System.Text;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Net.NetworkInformation;

using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.BootServer
{
	/// <summary>
	/// Holds all server state in one lazily created instance reached through Instance;
	/// configuration set through the accessors only reaches the pre-built option buffers when Init
	/// is called.
	/// </summary>
	public class PxeServer
	{
		#region Constants

		public const String PXE_CLASS = "PXEClient";
		public const ushort DEFAULT_PXE_SERVER_TYPE = 0x8020;
		private const String SERVER_NAME = "telveNia PXE Server";
		private const String PROMPT_STRING = "TELVENIA_PXE:";

		/// <summary>
		/// Milliseconds Stop waits for each worker thread to join before aborting it.
		/// </summary>
		private const int THREAD_TIMEOUT = 30000;

		/// <summary>
		/// Fixed limited-broadcast target that BroadcastOffer always sends to, in addition to the
		/// directed broadcast held in _broadcastEP.
		/// </summary>
		private static readonly IPEndPoint DEFAULT_BROADCAST_ENDPOINT = new IPEndPoint(IPAddress.Broadcast, DHCP.BOOTPC_PORT);

		#endregion

		#region Members

		// singleton pattern
		private static PxeServer _instance = null;
		private PxeServer() { }

		/// <summary>
		/// Local endpoint the server socket was bound to; assigned only when Start creates a new
		/// socket.
		/// </summary>
		private IPEndPoint _serverEP = null;
		private UdpClient _serverSocket = null;

		private IPEndPoint _proxyEP = null;
		private UdpClient _proxySocket = null;

		private int _menuDelay = 0;
		/// <summary>
		/// Shared run flag read by every receive loop; Start sets it and Stop clears it before
		/// closing sockets, so a loop woken by the close sees false and exits.
		/// </summary>
		private bool _bRun = false;
		private Thread _serverThread = null;
		private Thread _proxyThread = null;
		private bool _bInit = false;

		private ushort _serverType = DEFAULT_PXE_SERVER_TYPE;
		private int _serverPort = DHCP.BOOTPS_PORT;
		private IPAddress _hostIpAddress = IPAddress.Any;
		private IPAddress _hostNetMask = IPAddress.Any;

		private String _bootfile = "";
		private String _efiBootfile = "";

		/// <summary>
		/// Directed broadcast target for offers; its address starts as the limited broadcast and is
		/// replaced in BroadcastOffer whenever both host address and mask are known.
		/// </summary>
		private IPEndPoint _broadcastEP = new IPEndPoint(IPAddress.Broadcast, DHCP.BOOTPC_PORT);

		/// <summary>
		/// MAC filter consulted for every incoming request and for IsPxeAllowed; Start clears it
		/// each time it opens a new socket.
		/// </summary>
		MacFilter _filter = new MacFilter();

		/// <summary>
		/// Boot server list option: two server-type bytes, a count of 1 and the four address bytes,
		/// seven bytes for an IPv4 host.
		/// </summary>
		private ByteBuffer _bootServers = new ByteBuffer(7);
		/// <summary>
		/// Boot menu option: server-type bytes, a one-byte name length and the ASCII server name.
		/// </summary>
		private ByteBuffer _bootMenu = new ByteBuffer(15);
		/// <summary>
		/// Menu prompt option: one delay byte followed by the ASCII prompt text.
		/// </summary>
		private ByteBuffer _menuPrompt = new ByteBuffer(9);

		/// <summary>
		/// Stop signal for the asynchronous loops; when it is signalled, WaitAny returns index 0
		/// and the loop breaks.
		/// </summary>
		private ManualResetEvent _stopEvent = new ManualResetEvent(false);

		#endregion

		#region Accessors

		/// <summary>
		/// Changing the type after Init has no effect on offers until Init runs again, since the
		/// boot server and menu buffers already hold the old value.
		/// </summary>
		public ushort ServerType
		{
			get { return _serverType; }
			set { _serverType = value;}
		}
		/// <summary>
		/// Used as server identifier and boot server address in replies and as the bind address in
		/// Start; setting it alone does not rebuild the boot server option.
		/// </summary>
		public IPAddress HostIPAddress
		{
			get { return _hostIpAddress; }
			set { _hostIpAddress = value; }
		}
		public IPAddress HostNetMask
		{
			get { return _hostNetMask; }
			set { _hostNetMask = value; }
		}
		public int Port
		{
			get { return _serverPort; }
			set { _serverPort = value; }
		}
		public UdpClient Socket
		{
			get { return _serverSocket; }
		}
		/// <summary>
		/// Writes straight into _broadcastEP, so a value set here is overwritten by BroadcastOffer
		/// whenever host address and mask are both set.
		/// </summary>
		public IPAddress BroadcastAddress
		{
			get { return _broadcastEP.Address; }
			set { _broadcastEP.Address = value; }
		}
		public String Bootfile
		{
			get { return _bootfile; }
			set { _bootfile = value; }
		}

		public String EfiBootfile {
			get { return _efiBootfile; }
			set { _efiBootfile = value; }
		}

		/// <summary>
		/// Only the low byte is sent in the prompt option, so Init turns 300 into 44.
		/// </summary>
		public int PxeMenuDelay
		{
			get { return _menuDelay; }
			set { _menuDelay = value; }
		}
		public MacFilter MACFilter
		{
			get { return _filter; }
		}
		/// <summary>
		/// Set by either Init overload; Start does not check it.
		/// </summary>
		public Boolean Initialized { get { return _bInit; } }
		/// <summary>
		/// True only while the server thread exists and is alive, so it turns false once the
		/// receive loop exits on its own.
		/// </summary>
		public Boolean Running { get { return ((_serverThread != null) && (_serverThread.IsAlive)); } }

		/// <summary>
		/// Created on first access; the null check and creation are not locked.
		/// </summary>
		public static PxeServer Instance
		{
			get
			{
				if(null == _instance)
				{
					_instance = new PxeServer();
				}
				return _instance;
			}
		}
		#endregion

		#region Public Implementation

		/// <summary>
		/// Leaves _efiBootfile unchanged, so EFI clients keep whatever EFI file was set before.
		/// </summary>
		public Boolean Init(IPAddress hostIpAddress, IPAddress hostNetMask, String bootfile, int pxeMenuDelay)
		{
			_hostIpAddress = hostIpAddress;
			_hostNetMask = hostNetMask;
			_bootfile = bootfile;
			_menuDelay = pxeMenuDelay;

			// setup PXE server discovery response
			_bootServers.Clear();
			// The count byte that follows announces exactly one boot server address.
			_bootServers.AddBytes(_serverType);
			_bootServers.Add(1);
			_bootServers.AddBytes(_hostIpAddress.GetAddressBytes());

			// setup PXE server menu
			_bootMenu.Clear();
			_bootMenu.AddBytes(_serverType);
			// The length byte is taken from the string, so a name over 255 characters would wrap
			// the stored length.
			_bootMenu.Add((byte)SERVER_NAME.Length);
			_bootMenu.AddBytes(Encoding.ASCII.GetBytes(SERVER_NAME));

			// setup PXE Menu prompt
			_menuPrompt.Clear();
			_menuPrompt.Add((byte)_menuDelay);
			_menuPrompt.AddBytes(Encoding.ASCII.GetBytes(PROMPT_STRING));

			return _bInit = true;
		}

		/// <summary>
		/// Same as the other overload but also sets the EFI boot file that BuildAck hands to EFI
		/// architecture clients.
		/// </summary>
		public Boolean Init(IPAddress hostIpAddress, IPAddress hostNetMask, String bootfile, String efiBootfile, int pxeMenuDelay = 0)
		{
			_hostIpAddress = hostIpAddress;
			_hostNetMask = hostNetMask;
			_bootfile = bootfile;
			_efiBootfile = efiBootfile;
			_menuDelay = pxeMenuDelay;

			// setup PXE server discovery response
			_bootServers.Clear();
			_bootServers.AddBytes(_serverType);
			_bootServers.Add(1);
			_bootServers.AddBytes(_hostIpAddress.GetAddressBytes());

			// setup PXE server menu
			_bootMenu.Clear();
			_bootMenu.AddBytes(_serverType);
			_bootMenu.Add((byte)SERVER_NAME.Length);
			_bootMenu.AddBytes(Encoding.ASCII.GetBytes(SERVER_NAME));

			// setup PXE Menu prompt
			_menuPrompt.Clear();
			_menuPrompt.Add((byte)_menuDelay);
			_menuPrompt.AddBytes(Encoding.ASCII.GetBytes(PROMPT_STRING));

			return _bInit = true;
		}

		/// <summary>
		/// Copies the discover header, turns it into a BOOTREPLY carrying this host's address and
		/// the given magic, then adds the DHCP and PXE vendor options built in Init; callers pass
		/// DHCP_MAGIC for direct clients and RELAY_MAGIC for relayed ones.
		/// </summary>
		public DhcpPacket BuildOffer(DhcpPacket discover, uint magic)
		{
			DhcpPacket offer = new DhcpPacket { Header = discover.Header };
			offer.SetHeader(DHCP.OpType.BOOTREPLY, IPAddress.Any, discover.Header.ciaddr, _hostIpAddress, magic);

			// setup options
			offer.Options.AddOption(DhcpOptions.Type.MESSAGE_TYPE, (byte)DHCP.MessageType.DHCPOFFER);
			offer.Options.AddOption(DhcpOptions.Type.SERVER_ID, _hostIpAddress.GetAddressBytes());
			// Echoes the client UUID so the PXE client can match the offer to itself.
			offer.Options.AddOption(DhcpOptions.Type.CLIENT_UUID, discover.Options.client_uuid);
			offer.Options.AddOption(DhcpOptions.Type.CLASS_IDENTIFIER, Encoding.ASCII.GetBytes(PxeServer.PXE_CLASS));
			offer.Options.AddVendorOption(DhcpOptions.Type.PXE_DISCOVERY_CONTROL, (byte)6);
			offer.Options.AddVendorOption(DhcpOptions.Type.PXE_BOOT_SERVERS, _bootServers.ToArray(false));
			offer.Options.AddVendorOption(DhcpOptions.Type.PXE_BOOT_MENU, _bootMenu.ToArray(false));
			offer.Options.AddVendorOption(DhcpOptions.Type.PXE_MENU_PROMPT, _menuPrompt.ToArray(false));

			return offer;
		}

		/// <summary>
		/// Builds the offer, works out the subnet broadcast, and sends the same bytes twice: once
		/// to the directed broadcast and once to the limited broadcast. Any failure is logged and
		/// swallowed, so callers never see an exception.
		/// </summary>
		public void BroadcastOffer(DhcpPacket discover, UdpClient socket)
		{
			byte[] response = null;
			byte[] baIpAddress = null;
			byte[] baNetMask = null;

			try
			{
				BootServerLog.LogMessage("Building DHCPOFFER...");
				response = BuildOffer(discover, DHCP.DHCP_MAGIC).GetBytes();

				// calculate broadcast
				if((IPAddress.Any != _hostIpAddress) && (IPAddress.Any != _hostNetMask))
				{
					baIpAddress = _hostIpAddress.GetAddressBytes();
					baNetMask = _hostNetMask.GetAddressBytes();

					// perform calculation
					for(int i = 0; i < baIpAddress.Length; i++)
					{
						baIpAddress[i] = (Byte)(baIpAddress[i] | ~baNetMask[i]);
					}

					_broadcastEP.Address = new IPAddress(baIpAddress);
				}

				// With a null socket the offer is built but nothing is sent.
				if(null != socket)
				{
					// send broadcast
					socket.EnableBroadcast = true;
					socket.Send(response, response.Length, _broadcastEP);
					BootServerLog.LogMessage("Sent broadcasted DHCPOFFER to {0}", _broadcastEP);
					
					// Also send to default broadcast address for servers that don't honor a directed broadcast.
					socket.Send(response, response.Length, DEFAULT_BROADCAST_ENDPOINT);
					BootServerLog.LogMessage("Sent broadcasted DHCPOFFER to {0}", DEFAULT_BROADCAST_ENDPOINT);
					
					// Broadcast is switched back off so later unicast sends on the same socket go
					// out without it.
					socket.EnableBroadcast = false;
				}
			}
			catch(Exception e)
			{
				BootServerLog.LogException(e, false);
			}
		}

		/// <summary>
		/// Answers a relay agent: the offer is sent to the relay's address on the BOOTP server port
		/// through _serverSocket, whatever socket is passed in.
		/// </summary>
		public void SendDirectedOffer(DhcpPacket discover, UdpClient socket, IPAddress remoteAddress)
		{
			IPEndPoint remoteEP = new IPEndPoint(remoteAddress, DHCP.BOOTPS_PORT);
			byte[] response = null;

			try
			{
				BootServerLog.LogMessage("Building Directed BOOTP_REPLY...");

				response = BuildOffer(discover, DHCP.RELAY_MAGIC).GetBytes();

				// After Stop sets _serverSocket to null, the offer is built but not sent.
				if(null != _serverSocket)
				{
					_serverSocket.Send(response, response.Length, remoteEP);
					BootServerLog.LogMessage("Sent directed DHCPOFFER to {0}", remoteEP);
				}
			}
			catch(Exception e)
			{
				BootServerLog.LogException(e, false);
			}
		}

		/// <summary>
		/// Builds the DHCPACK for a PXE request, choosing the boot file from the client
		/// architecture option.
		/// </summary>
		public DhcpPacket BuildAck(DhcpPacket request)
		{
			DhcpPacket ack = new DhcpPacket();

			ack.Header = request.Header;
			ack.SetHeader(DHCP.OpType.BOOTREPLY, IPAddress.Any, request.Header.ciaddr, _hostIpAddress, DHCP.DHCP_MAGIC);

			// Set the boot file based on the bios arch type.
			if (request.Options.client_arch == 2 || (request.Options.client_arch >= 6 && request.Options.client_arch <= 9)) {
				ack.Header.bootfile = _efiBootfile;
			} else {
				ack.Header.bootfile = _bootfile;
			}

			// setup options
			ack.Options.AddOption(DhcpOptions.Type.MESSAGE_TYPE, (byte)DHCP.MessageType.DHCPACK);
			ack.Options.AddOption(DhcpOptions.Type.SERVER_ID, _hostIpAddress.GetAddressBytes());
			ack.Options.AddOption(DhcpOptions.Type.CLIENT_UUID, request.Options.client_uuid);
			ack.Options.AddOption(DhcpOptions.Type.CLASS_IDENTIFIER, Encoding.ASCII.GetBytes(PxeServer.PXE_CLASS));
			// Returns the boot server type the client asked for as the boot item, in the host's
			// byte order as BitConverter produces it.
			ack.Options.AddVendorOption(DhcpOptions.Type.PXE_BOOT_ITEM, BitConverter.GetBytes(request.Options.server_type));

			return ack;
		}

		/// <summary>
		/// Unicasts the ACK to the client port of the given address through _serverSocket; the
		/// socket argument is not used for sending.
		/// </summary>
		public void SendAck(DhcpPacket request, UdpClient socket, IPAddress clientAddress)
		{
			byte[] response = null;
			IPEndPoint clientEP = null;

			try
			{
				BootServerLog.LogMessage("Building DHCPACK...");

				response = this.BuildAck(request).GetBytes();

				if(null != clientAddress && clientAddress != IPAddress.Any)
				{
					clientEP = new IPEndPoint(clientAddress, DHCP.BOOTPC_PORT);
					if(null != _serverSocket)
					{
						_serverSocket.Send(response, response.Length, clientEP);
						BootServerLog.LogMessage("Sent DHCPACK to {0}", clientEP);
					}
				}
				else
				{
					BootServerLog.LogError("Could not send DHCPACK to {0}", clientAddress);
				}
			}
			catch(Exception e)
			{
				BootServerLog.LogException(e, false);
			}
		}

		/// <summary>
		/// Replies to a UBOOT_MAGIC request by echoing its header as a BOOTREPLY with no options
		/// and broadcasting it to _broadcastEP on the given socket.
		/// </summary>
		public void SendUbootAck(DhcpPacket request, UdpClient socket, IPAddress clientAddress)
		{
			DhcpPacket ack = new DhcpPacket();
			byte[] response = null;

			try {
				BootServerLog.LogMessage("Building DHCPACK...");

				ack.Header = request.Header;
				ack.SetHeader(DHCP.OpType.BOOTREPLY, IPAddress.Any, request.Header.ciaddr, _hostIpAddress, DHCP.UBOOT_MAGIC);
				// Prints the outgoing header before it is serialised.
				ack.Header.ShowHeader();

				response = ack.GetBytes();

				// send broadcast
				socket.EnableBroadcast = true;
				socket.Send(response, response.Length, _broadcastEP);
				BootServerLog.LogMessage("Broadcasted DHCPACK to {0}", _broadcastEP);
				socket.EnableBroadcast = false;
			}
			catch(Exception e)
			{
				BootServerLog.LogException(e, false);
			}
		}

		public bool IsPxeAllowed(PhysicalAddress mac)
		{
			return _filter.IsAllowed(mac);
		}

		public bool IsPxeAllowed(String mac)
		{
			// The string is normalised before parsing; PhysicalAddress.Parse throws
			// FormatException for text it cannot read, and that exception reaches the caller.
			return _filter.IsAllowed(PhysicalAddress.Parse(NetUtils.CleanUpMAC(mac)));
		}

		/// <summary>
		/// Does nothing if the server thread is already alive. It returns true whenever no
		/// exception occurs, including when the port is found busy and no thread is started.
		/// </summary>
		public Boolean Start()
		{
			IPEndPoint[] endpoints = null;
			bool bNewSocket = true;

			_bRun = true;
			try
			{
				if((null == _serverThread) || (!_serverThread.IsAlive))
				{
					BootServerLog.LogMessage("Starting...");

					// start server thread
					_serverThread = new Thread(AsyncServerProcess);

					// setup server socket
					if(null != _serverSocket) _serverSocket.Close();
					// Looks for an existing UDP listener on the BOOTP server port at the host
					// address; if one exists, binding is skipped.
					if((endpoints = IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners()) != null)
					{
						for(int i = 0; i < endpoints.Length; i++)
						{
							// The check uses BOOTPS_PORT, while the bind below uses _serverPort,
							// so the two only agree when Port is left at its default.
							if((endpoints[i].Port == DHCP.BOOTPS_PORT) && (endpoints[i].Address.Equals(_hostIpAddress)))
							{
								bNewSocket = false;
								break;
							}
						}
					}

					if(bNewSocket)
					{
						// Binding to the host address rather than Any limits the server to that
						// interface.
						_serverSocket = new UdpClient(_serverEP = new IPEndPoint(_hostIpAddress, _serverPort));

						BootServerLog.LogMessage("Host Address: '{0}', Local EndPoint: '{1}', Broadcast EndPoint: '{2}', Boot File: '{3}', EFI Boot File: '{4}'", _hostIpAddress, _serverSocket.Client.LocalEndPoint, _broadcastEP, _bootfile, _efiBootfile);
						// Each fresh start begins with an empty MAC filter.
						_filter.Clear();

						// start server thread
						_serverThread.Start();
					}
					else
					{
						BootServerLog.LogError("Unable to start BOOTP server, port '{0}' is already in use.", _serverPort);
					}
				}
				return true;
			}
			catch(Exception e)
			{
				BootServerLog.LogException(e, false);
			}
			return false;
		}

		/// <summary>
		/// Order matters: _bRun is cleared first, then the socket is closed to wake any receive,
		/// then the thread gets THREAD_TIMEOUT to finish before Abort.
		/// </summary>
		public Boolean Stop()
		{
			_bRun = false;

			try
			{
				// handle server stopping
				if(null != _serverThread && _serverThread.IsAlive)
				{
					BootServerLog.LogMessage("Stopping...");
					if(null != _serverSocket)
					{
						_serverSocket.Close();
						_serverSocket = null;
					}
					// Abort followed by an unbounded Join is the fallback when the thread does not
					// finish within the timeout.
					if((null != _serverThread) && (ThreadState.Stopped != _serverThread.ThreadState) && (!_serverThread.Join(THREAD_TIMEOUT)))
					{
						_serverThread.Abort();
						_serverThread.Join();
					}
				}

				// handle proxy stopping
				if(null != _proxyThread && _proxyThread.IsAlive)
				{
					BootServerLog.LogMessage("Stopping DHCP Proxy...");
					if(null != _proxySocket)
					{
						_proxySocket.Close();
						_proxySocket = null;
					}
					if((null != _proxyThread) && (ThreadState.Stopped != _proxyThread.ThreadState) && (!_proxyThread.Join(THREAD_TIMEOUT)))
					{
						_proxyThread.Abort();
						_proxyThread.Join();
					}
				}

				return true;
			}
			catch(Exception e)
			{
				BootServerLog.LogException(e, false);
			}
			return false;
		}

		/// <summary>
		/// Blocking receive loop for the server socket; it uses the same dispatch rules as
		/// AsyncSocketCallback except that it has no UBOOT branch and ignores unknown magic
		/// silently.
		/// </summary>
		private void ServerProcess()
		{
			IPEndPoint ep = null;
			DhcpPacket request = null;

			BootServerLog.LogMessage("Started.");
			while(_bRun)
			{
				try
				{
					request = DhcpPacket.Parse(_serverSocket.Receive(ref ep));

					// Only BOOTREQUEST packets from MACs the filter allows go further; everything
					// else is dropped without logging.
					if(DHCP.OpType.BOOTREQUEST == request.Header.op && _filter.IsAllowed(request.Header.chaddr))
					{
						if((DHCP.DHCP_MAGIC == request.Header.magic))
						{
							// Non-PXE clients, whose class identifier does not begin with the PXE
							// class string, get no reply here.
							if(!request.Options.class_id.IsEmpty() && (request.Options.class_id.StartsWith(PxeServer.PXE_CLASS, StringComparison.OrdinalIgnoreCase)))
							{
								if(DHCP.MessageType.DHCPDISCOVER == request.Options.message_type)
								{
									BootServerLog.LogMessage("BOOTP request: DHCP_DISCOVER, Client MAC: {0}, UUID: {1}, Source: {2}, CLIENT_ARCH: {3}", request.Header.chaddr.ToString(), request.Options.GetClientUuidString(), ep, request.Options.client_arch);
									BroadcastOffer(request, this._serverSocket);
								}
								else if(DHCP.MessageType.DHCPREQUEST == request.Options.message_type)
								{
									if(ep.Address.Equals(IPAddress.Any)) continue;
									BootServerLog.LogMessage("BOOTP request: DHCP_REQUEST, Client MAC: {0}, UUID: {1}, Source: {2}, CLIENT_ARCH: {3}", request.Header.chaddr.ToString(), request.Options.GetClientUuidString(), ep, request.Options.client_arch);
									this.SendAck(request, this._serverSocket, ep.Address);
								}
								else
								{
									BootServerLog.LogMessage("DHCP message: {0}", request.Options.message_type);
								}
							}
						}
						else if(DHCP.RELAY_MAGIC == request.Header.magic)
						{
							BootServerLog.LogMessage("Received BOOTP request from {0} relayed through {1}.", request.Header.chaddr, ep);

							if(!request.Options.class_id.IsEmpty() && (request.Options.class_id.StartsWith(PxeServer.PXE_CLASS, StringComparison.OrdinalIgnoreCase)))
							{
								if(DHCP.MessageType.DHCPDISCOVER == request.Options.message_type)
								{
									BootServerLog.LogMessage("Relayed BOOTP request: DHCP_DISCOVER, Client MAC: {0}, UUID: {1}, Source: {2}, CLIENT_ARCH: {3}", request.Header.chaddr.ToString(), request.Options.GetClientUuidString(), ep, request.Options.client_arch);
									this.SendDirectedOffer(request, this._serverSocket, ep.Address);
								}
								else if(DHCP.MessageType.DHCPREQUEST == request.Options.message_type)
								{
									BootServerLog.LogMessage("Relayed BOOTP request: DHCP_REQUEST, Client MAC: {0}, UUID: {1}, Source: {2}, CLIENT_ARCH: {3}", request.Header.chaddr.ToString(), request.Options.GetClientUuidString(), ep, request.Options.client_arch);
									// For relayed requests the ACK goes to the client address in
									// the header rather than to the relay.
									this.SendAck(request, this._serverSocket, request.Header.ciaddr);
								}
							}
						}
					}
				}
				catch(SocketException se)
				{
					// Error code 10004 is treated as the socket being closed by Stop and ends the
					// loop; other socket errors are logged and receiving continues.
					if(10004 == se.ErrorCode)
					{
						break; // stopping
					}
					else BootServerLog.LogException(se, false);
				}
				catch (ThreadAbortException)
				{
					break;
				}
				catch(Exception e)
				{
					BootServerLog.LogException(e, false);
				}
			}
			BootServerLog.LogMessage("Stopped.");
		}

		/// <summary>
		/// Completion callback for BeginReceive on either socket; the socket arrives as the async
		/// state. It parses one packet, applies the MAC filter and sends at most one reply, chosen
		/// by magic value and message type.
		/// </summary>
		void AsyncSocketCallback(IAsyncResult ar)
		{
			UdpClient client = (UdpClient)ar.AsyncState;
			IPEndPoint remoteEP = null;
			Byte[] buffer = null;
			DhcpPacket request = null;

			try
			{
				// process request
				if((buffer = client.EndReceive(ar, ref remoteEP)) != null && (remoteEP != null))
				{
					request = DhcpPacket.Parse(buffer);

					if((DHCP.OpType.BOOTREQUEST == request.Header.op) && (_filter.IsAllowed(request.Header.chaddr)))
					{
						if(request.Header.magic == DHCP.DHCP_MAGIC) // pxe
						{
							if(!request.Options.class_id.IsEmpty() && (request.Options.class_id.StartsWith(PxeServer.PXE_CLASS, StringComparison.OrdinalIgnoreCase)))
							{
								if(DHCP.MessageType.DHCPDISCOVER == request.Options.message_type)
								{
									BootServerLog.LogMessage("BOOTP request: DHCP_DISCOVER, Client MAC: {0}, UUID: {1}, Source: {2}, CLIENT_ARCH: {3}", request.Header.chaddr.ToString(), request.Options.GetClientUuidString(), remoteEP, request.Options.client_arch);
									BroadcastOffer(request, client);
								}
								else if(DHCP.MessageType.DHCPREQUEST == request.Options.message_type)
								{
									if(!remoteEP.Address.Equals(IPAddress.Any))
									{
										BootServerLog.LogMessage("BOOTP request: DHCP_REQUEST, Client MAC: {0}, UUID: {1}, Source: {2}, CLIENT_ARCH: {3}", request.Header.chaddr.ToString(), request.Options.GetClientUuidString(), remoteEP, request.Options.client_arch);
										this.SendAck(request, client, remoteEP.Address);
									}
								}
								else
								{
									BootServerLog.LogMessage("DHCP message: {0}", request.Options.message_type);
								}
							}
						}
						else if(request.Header.magic == DHCP.UBOOT_MAGIC) // uboot
						{
							BootServerLog.LogMessage("UBOOT request: DHCP_DISCOVER, Client MAC: {0}, Source: {1}", request.Header.chaddr.ToString(), remoteEP);
							// UBOOT requests bypass the class identifier and message type checks;
							// every allowed one gets a broadcast ACK.
							SendUbootAck(request, client, remoteEP.Address);
						}
						else if(request.Header.magic == DHCP.RELAY_MAGIC) // relay
						{
							BootServerLog.LogMessage("Received BOOTP request from {0} relayed through {1}.", request.Header.chaddr, remoteEP);

							if(!request.Options.class_id.IsEmpty() && (request.Options.class_id.StartsWith(PxeServer.PXE_CLASS, StringComparison.OrdinalIgnoreCase)))
							{
								if(DHCP.MessageType.DHCPDISCOVER == request.Options.message_type)
								{
									BootServerLog.LogMessage("Relayed BOOTP request: DHCP_DISCOVER, Client MAC: {0}, UUID: {1}, Source: {2}, CLIENT_ARCH: {3}", request.Header.chaddr.ToString(), request.Options.GetClientUuidString(), remoteEP, request.Options.client_arch);
									SendDirectedOffer(request, client, remoteEP.Address);
								}
								else if(DHCP.MessageType.DHCPREQUEST == request.Options.message_type)
								{
									BootServerLog.LogMessage("Relayed BOOTP request: DHCP_REQUEST, Client MAC: {0}, UUID: {1}, Source: {2}, CLIENT_ARCH: {3}", request.Header.chaddr.ToString(), request.Options.GetClientUuidString(), remoteEP, request.Options.client_arch);
									SendAck(request, client, request.Header.ciaddr);
								}
							}
						}
						else
						{
							BootServerLog.LogWarning("Unrecognized Magic.");
						}
					}
				}
			}
			catch (SocketException se)
			{
				if (se.ErrorCode != 10004)
				{
					BootServerLog.LogException(se, true);
				}
			}
			catch (ObjectDisposedException)
			{
				// do nothing
			}
			catch (ThreadAbortException)
			{
				// do nothing
			}
			catch (Exception e)
			{
				BootServerLog.LogException(e, true);
			}
		}

		/// <summary>
		/// Keeps one asynchronous receive outstanding at a time: it posts BeginReceive, waits for
		/// either the stop event or completion, and then posts the next one. The callback runs
		/// separately, so a new receive can be posted while the previous packet is still being
		/// answered.
		/// </summary>
		private void AsyncServerProcess()
		{
			IAsyncResult ar = null;

			BootServerLog.LogMessage("Started.");
			while(_bRun)
			{
				try
				{
					ar = _serverSocket.BeginReceive(AsyncSocketCallback, _serverSocket);
					// Index 0 is _stopEvent; any other result means the receive completed and the
					// loop goes round again.
					if(0 == WaitHandle.WaitAny(new WaitHandle[] { _stopEvent, ar.AsyncWaitHandle }))
					{
						break;
					}
				}
				catch(SocketException se)
				{
					// A connection reset only retries; any other socket error ends the loop, so
					// Running turns false without Stop being called.
					if(SocketError.ConnectionReset == se.SocketErrorCode)
					{
						continue; // nothing serious
					}
					else
					{
						BootServerLog.LogException(se, true);
						break;
					}
				}
				catch(ThreadAbortException)
				{
					break;
				}
				catch(Exception e)
				{
					BootServerLog.LogException(e, true);
					break;
				}
			}
			BootServerLog.LogMessage("Stopped.");
		}

		/// <summary>
		/// Blocking receive loop for the proxy socket with the same dispatch as ServerProcess,
		/// except that replies are passed _proxySocket, which BroadcastOffer uses for sending.
		/// </summary>
		private void ProxyProcess()
		{
			IPEndPoint ep = null;
			DhcpPacket request = null;

			BootServerLog.LogMessage("Started.");
			while(_bRun)
			{
				try
				{
					request = DhcpPacket.Parse(_proxySocket.Receive(ref ep));

					if(DHCP.OpType.BOOTREQUEST == request.Header.op && _filter.IsAllowed(request.Header.chaddr))
					{
						if(DHCP.DHCP_MAGIC == request.Header.magic)
						{
							if(!request.Options.class_id.IsEmpty() && (request.Options.class_id.StartsWith(PxeServer.PXE_CLASS, StringComparison.OrdinalIgnoreCase)))
							{
								if(DHCP.MessageType.DHCPDISCOVER == request.Options.message_type)
								{
									BootServerLog.LogMessage("BOOTP request: DHCP_DISCOVER, Client MAC: {0}, UUID: {1}", request.Header.chaddr.ToString(), request.Options.GetClientUuidString());
									BroadcastOffer(request, this._proxySocket);
								}
								else if(DHCP.MessageType.DHCPREQUEST == request.Options.message_type)
								{
									if(ep.Address.Equals(IPAddress.Any)) continue;
									BootServerLog.LogMessage("BOOTP request: DHCP_REQUEST, Client MAC: {0}, UUID: {1}, Source: {2}", request.Header.chaddr.ToString(), request.Options.GetClientUuidString(), ep);
									this.SendAck(request, this._proxySocket, ep.Address);
								}
								else
								{
									BootServerLog.LogMessage("DHCP message: {0}", request.Options.message_type);
								}
							}
						}
						else if(DHCP.RELAY_MAGIC == request.Header.magic)
						{
							BootServerLog.LogMessage("Received BOOTP request from {0} relayed through {1}.", request.Header.chaddr, ep);

							if(!request.Options.class_id.IsEmpty() && (request.Options.class_id.StartsWith(PxeServer.PXE_CLASS, StringComparison.OrdinalIgnoreCase)))
							{
								if(DHCP.MessageType.DHCPDISCOVER == request.Options.message_type)
								{
									BootServerLog.LogMessage("Relayed BOOTP request: DHCP_DISCOVER, Client MAC: {0}, Source: {1}", request.Header.chaddr, ep);
									this.SendDirectedOffer(request, this._proxySocket, ep.Address);
								}
								else if(DHCP.MessageType.DHCPREQUEST == request.Options.message_type)
								{
									BootServerLog.LogMessage("Relayed BOOTP request: DHCP_REQUEST, Client MAC: {0}, Source: {1}", request.Header.chaddr, ep);
									this.SendAck(request, this._proxySocket, request.Header.ciaddr);
								}
							}
						}
					}
				}
				catch(SocketException se)
				{
					if(10004 == se.ErrorCode)
					{
						break; // stopping
					}
					else BootServerLog.LogException(se, false);
				}
				catch (ThreadAbortException)
				{
					break;
				}
				catch(Exception e)
				{
					BootServerLog.LogException(e, false);
				}
			}
			BootServerLog.LogMessage("Stopped.");
		}

		/// <summary>
		/// Proxy counterpart of AsyncServerProcess, posting receives on _proxySocket that complete
		/// in the shared AsyncSocketCallback.
		/// </summary>
		private void AsyncProxyProcess()
		{
			IAsyncResult ar = null;

			BootServerLog.LogMessage("Started.");
			while(_bRun)
			{
				try
				{
					ar = _proxySocket.BeginReceive(AsyncSocketCallback, _proxySocket);
					if(0 == WaitHandle.WaitAny(new WaitHandle[] { _stopEvent, ar.AsyncWaitHandle }))
					{
						break;
					}
				}
				catch(SocketException se)
				{
					if(SocketError.ConnectionReset == se.SocketErrorCode)
					{
						continue; // nothing serious
					}
					else
					{
						BootServerLog.LogException(se, true);
						break;
					}
				}
				catch(ThreadAbortException)
				{
					break;
				}
				catch(Exception e)
				{
					BootServerLog.LogException(e, true);
					break;
				}
			}
			BootServerLog.LogMessage("Stopped.");
		}

		#endregion
	}
}
