/*
 * Lists the three ways to answer a certificate error, each with a display label.
 */
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.CloudAgent
{
	public enum CertErrorAction
	{
		[EnumDisplay("Warn")]
		warn = 0,
		[EnumDisplay("Reject")]
		reject = 1,
		[EnumDisplay("Accept")]
		accept = 2
	}
}
