using System.Net;
using Brimelio.Manager.Common;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Logger;

namespace Brimelio.Manager.Server.TC
{
	/// <summary>
	/// Stores information about ThinClient agents: id, host and agent type.
	/// </summary>
	public class AgentInfo
	{
		private string _id = "";
		/// <summary>
		/// Defaults to the any-address text, so an agent with no host set is still not null.
		/// </summary>
		private string _host = IPAddress.Any.ToString();
		/// <summary>
		/// HTTP is the agent type used by the parameterless constructor.
		/// </summary>
		private AgentType _agent = AgentType.HTTP;

		public AgentInfo() { }

		/// <summary>
		/// Constructor for AgentInfo.
		/// </summary>
		/// <param name="id">Platform unique Id.</param>
		/// <param name="host">Host name can be the host name or the IP.</param>
		/// <param name="agent">Agent type. AgentType.New is not valid.</param>
		public AgentInfo(string id, string host, AgentType agent)
		{
			_id = id;
			_host = host;
			_agent = agent;
		}

		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public string Host
		{
			get { return _host; }
			set { _host = value; }
		}

		public AgentType Agent
		{
			get { return _agent; }
			set { _agent = value; }
		}
	}
}
