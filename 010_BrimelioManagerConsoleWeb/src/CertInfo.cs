/*
 * Plain data holder that pairs a certificate name with its PEM text.
 */
namespace Brimelio.Manager.Console.Web
{
	public class CertInfo
	{
		public string Name { get; set; }
		public string Pem { get; set; }
	}
}
