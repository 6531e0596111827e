/*
 * Task states in declaration order. Pending is 0 and the default, and only InProgress carries an
 * EnumDisplay label.
 */
using System;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Common
{
	[Serializable]
	public enum TzTaskStatus
	{
		Pending,
        [EnumDisplay("In progress")]
		InProgress,
		Succeeded,
		Failed,
	}
}
