/*
 * Enumerates four import outcomes: nothing, certificate only, key only, or both.
 */
using System.Security.Cryptography.X509Certificates;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.Licensing
{
	public enum ImportStatus {
		None,
		CertOnly,
		KeyOnly,
		BothCertAndKey
	}
}
