/*
 * Declares two callback delegate types: one parameterless, one taking operations and returning
 * bool.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console.Remoting
{
	public delegate void GenericDelegate();
	public delegate bool UpdateJobsDelegate(List<ThinClientOperation> opList);
}
