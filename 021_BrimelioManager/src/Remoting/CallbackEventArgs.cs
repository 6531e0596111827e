/*
 * Carries a callback's sender name, ticket id and any state object, and is marked serializable so
 * it can be serialized along with that data.
 */
using System;

namespace Brimelio.Manager.Remoting
{
	[Serializable]
	public class CallbackEventArgs : EventArgs
	{
		private string _sender;
		public string Sender
		{
			get { return _sender; }
			set { _sender = value; }
		}

		private string _ticketId;
		public string TicketId
		{
			get { return _ticketId; }
			set { _ticketId = value; }
		}

		private object _state;
		public object State
		{
			get { return _state; }
			set { _state = value; }
		}
	}
}
