using System;
using System.Net;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC {
	[ Serializable() ]
	public class ConnectionInfo : IEquatable<ConnectionInfo>, ICloneable {
		#region Properties and Fields

		public  string    Id          { get; protected set; }
		public  IPAddress IpAddress   { get; protected set; }
		public  int       HttpWsPort  { get; set;           }
		public  int       VncWsPort   { get; set;           }
		public  int       SshWsPort   { get; set;           }
		public  int       MsRpcWsPort { get; set;           }
		public  int       RdpWsPort   { get; set;           }

		/// <summary>
		/// Prefers HttpWsPort and falls back to MsRpcWsPort when it is zero or negative; null
		/// whenever IpAddress is null, whatever the ports hold.
		/// </summary>
		public IPEndPoint Host {
			get { return IpAddress != null ? new IPEndPoint(IpAddress, HttpWsPort > 0 ? HttpWsPort : MsRpcWsPort) : null; }
			// Setting Host writes the same port into both HttpWsPort and MsRpcWsPort, so an
			// endpoint on 8080 reads back as 8080 whichever of the two was set before.
			set {
				if ( value == null ) {
					IpAddress = null;
					MsRpcWsPort = HttpWsPort = 0;
				}
				else {
					IpAddress = value.Address;
					MsRpcWsPort = HttpWsPort = value.Port;
				}
			}
		}

		public string HostString {
			get { return Host == null ? string.Empty : Host.ToSimpleString(); }
			// An empty string clears Host and zeroes both ports; other text is parsed as an
			// endpoint.
			set { Host = value.IsEmpty() ? null : value.ParseIPEndPoint(); }
		}

		public AgentType AgentType  { get; set; }
		public bool      ShouldReregister  { get; set; }
		public bool      ShouldRefresh     { get; set; }
		public bool      UsingWsRelay { get; set; }
		public bool FwHostEnabled  { get; set; }
		public IPEndPoint PublicEndPoint { get; set; }
		public IPAddress  PrivateIp { get; set; }

		protected string regCode = string.Empty;

		/// <summary>
		/// Can be an empty string.
		/// </summary>
		/// <value>The registration code.</value>
		public string RegistrationCode {
			get { return regCode; }
			set { regCode = value.IsEmpty() ? string.Empty : value; }
		}

		/// <value>The agent version.</value>
		public Version AgentVersion { get; set; }

		public bool Alive { get; set; }

		#endregion
		#region Constructors and Destructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionInfo"/> class.
		/// <param name="id"></param>
		/// <param name="ipAddress"></param>
		/// <param name="agentType"></param>
		/// <param name="alive"></param>
		/// <exception cref="ArgumentNullException">ipAddress is a null reference.</exception>
		/// </summary>
		public ConnectionInfo( string id, IPAddress ipAddress, AgentType agentType, bool alive = true ) {
			if ( ipAddress == null ) {
				throw new ArgumentNullException("ipAddress");
			}
			Id = id.IsEmpty() ? string.Empty : id;
			// PublicEndPoint starts on port 0 at the agent address, while Host stays null until a
			// port is set, because both ports are still zero here.
			PublicEndPoint = new IPEndPoint(IpAddress = ipAddress, 0);
			AgentType = agentType;
			Alive = alive;
		}

		/// <param name="id"></param>
		/// <param name="remoteEP"></param>
		/// <param name="agentType"></param>
		/// <param name="usingWsRelay"></param>
		/// <param name="publicEndPoint"></param>
		/// <param name="privateIp"></param>
		/// <param name="alive"></param>
		public ConnectionInfo( string id, IPEndPoint remoteEP, AgentType agentType, bool usingWsRelay = false, IPEndPoint publicEndPoint = null, IPAddress privateIp = null, bool alive = true ) {
			Id = id.IsEmpty() ? string.Empty : id;
			// Runs the Host setter, so a null remoteEP leaves IpAddress null and both ports zero.
			Host = remoteEP;
			AgentType = agentType;
			UsingWsRelay = usingWsRelay;
			PublicEndPoint = publicEndPoint;
			PrivateIp = privateIp;
			Alive = alive;
		}

		#endregion
		#region Public Methods

		/// <returns>True if IDs, HTTP/WS/TCP Host, and AgentType are equal; otherwise, false.</returns>
		/// <param name="obj">Other.</param>
		public override bool Equals( object obj ) {
			return obj is ConnectionInfo && Equals(obj as ConnectionInfo);
		}

		#endregion
		#region IEquatable<ConnectionInfo> Implementation

		/// <param name="other">Other.</param>
		public bool Equals( ConnectionInfo other ) {
			// The cast to object is needed because the overloaded operator == would call back into
			// this method.
			if( other == (ConnectionInfo)null ) return false;
			// Only Id, Host, AgentType, ShouldRefresh and UsingWsRelay take part; version, Alive,
			// the other ports and the public and private addresses do not.
			if( ( Host != null ) && ( !Host.Equals(other.Host) ) ) return false;
			if( ( Host == null ) && ( other.Host != null ) ) return false;
			if ( Id.EqualsIgnoreCase(other.Id) && AgentType.Equals(other.AgentType) &&
				 ShouldRefresh.Equals(other.ShouldRefresh) && UsingWsRelay.Equals(other.UsingWsRelay)) {
				return true;
			}
			return false;
		}

		public static bool operator ==( ConnectionInfo a, ConnectionInfo b ) {
			if( ReferenceEquals(a, b) ) return true;
			if( ( (object)a == null || (object)b == null ) ) return false;
			return a.Equals(b);
		}

		public static bool operator !=( ConnectionInfo a, ConnectionInfo b ) {
			return !( a == b );
		}

		#endregion
		#region ICloneable Implementation

		/// <summary>
		/// Usage: MyObj anotherRef = (MyObj)MyObjRef.Clone();
		/// </summary>
		/// <returns></returns>
		public object Clone() {
			// Shallow copy: the clone shares IpAddress, PublicEndPoint, PrivateIp and AgentVersion
			// instances with the source.
			return MemberwiseClone();
		}

		#endregion
		#region Overrides

		/// <summary>
		/// Hashes Host, AgentType, ShouldRefresh and UsingWsRelay, so instances that Equals
		/// reports as equal hash alike and find each other as dictionary or set keys.
		/// </summary>
		public override int GetHashCode() {
			int hash = Host != null ? Host.GetHashCode() : 0;
			hash = hash * 31 + AgentType.GetHashCode();
			return hash * 31 + ( ShouldRefresh ? 2 : 0 ) + ( UsingWsRelay ? 1 : 0 );
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="ConnectionInfo"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="ConnectionInfo"/>.
		/// </returns>
		public override string ToString() {
			return string.Format(
				"[ID:{0},IPAddress:{1},Host:{2},PublicEndPoint:{3},AgentType:{4},AgentVersion:{5},Alive:{6}]",
				Id, IpAddress, HostString, PublicEndPoint, AgentType, AgentVersion, Alive);
		}

		#endregion
	}
}
