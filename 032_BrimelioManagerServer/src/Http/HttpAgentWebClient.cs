using System;
using System.Net;

namespace Brimelio.Manager.Server.Http
{
    /// <summary>
    /// WebClient for the HTTP agent transfers, with a request timeout (100 s by default).
    /// </summary>
    public class HttpAgentWebClient : WebClient
    {
        public int Timeout { get; set; } = 100000;

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request != null)
                request.Timeout = Timeout;
            return request;
        }
    }
}
