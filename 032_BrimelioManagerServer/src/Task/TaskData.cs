/*
 * Pairs a client identifier with a scheduled task; both are fixed at construction and exposed only
 * through read-only properties.
 */
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Server.Task
{
	/// <summary>
	/// Task client identifier and task configuration.
	/// </summary>
    public class TaskData
	{
		private ScheduledTask _task;
		private string _clientId="";

		public TaskData(string clientId, ScheduledTask task)
		{
			_clientId = clientId;
			_task = task;
		}

		public string ClientId
		{
			get { return _clientId; }
		}

		public ScheduledTask Task
		{
			get { return _task; }
		}
	}
}
