/*
 * Lists the write filter states a client can report, with N/A at -1 so that Enabled is 0.
 */
using System;
using System.Windows.Forms;


namespace Brimelio.Manager.Common
{
	[Serializable()]
	public enum EWFState
	{
		[Toolkit.EnumDisplay("N/A")]
		NotAvailable = -1,
		[Toolkit.EnumDisplay("Enabled")]
		Enabled = 0,
		[Toolkit.EnumDisplay("Disabled")]
		Disabled,
	}
}
