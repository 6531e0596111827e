/*
 * Returns the first IPv4 address that DNS reports for this machine's host name; First throws
 * InvalidOperationException when there is none.
 */
using System.Linq;
using System.Net;

namespace Brimelio.Manager.Console.Web.Toolkit
{

    public static class Host
    {

        public static IPAddress GetIPAddress()
        {
            IPAddress address = null;

            var host = Dns.GetHostEntry(Dns.GetHostName());
            var addr = host.AddressList.First(f => f.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToString();

            if (!string.IsNullOrEmpty(addr))
            {
                address = IPAddress.Parse(addr);
            }

            return address;
        }

    }

}
