/*
 * The WCF contract the console exposes: request-reply calls for its id and version, and one-way
 * calls that refresh clients and jobs or push job updates. One-way calls return no reply or fault
 * to the caller.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Remoting
{
	[ServiceContract()]
	public interface IRemoteConsole
	{
		Guid? Uuid
		{
			[OperationContract()]
			get;
		}

		[OperationContract()]
		int Remoting_GetVersion();

		[OperationContract(IsOneWay = true)]
		void Console_RefreshClientsView();

		[OperationContract(IsOneWay = true)]
		void Console_RefreshJobs();

		[OperationContract(IsOneWay = true)]
		void Console_UpdateJobs(List<ThinClientOperation> opList);
	}
}
