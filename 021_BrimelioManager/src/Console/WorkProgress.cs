using System;

namespace Brimelio.Manager.Console
{
	/// <summary>
	/// The work done delegate.
	/// </summary>
	public delegate void WorkDoneDelegate();
}
