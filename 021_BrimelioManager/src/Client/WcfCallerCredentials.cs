using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Brimelio.Manager.Client
{
    /// <summary>
    /// Used only when WcfSecurityMode is None (hosts whose WCF lacks TransportWithMessageCredential):
    /// puts the caller's user name and password into a header of every request, where the server's
    /// WcfCallerCheck reads and checks them. Loopback only: the header is not encrypted.
    /// </summary>
    public class WcfCallerCredentials : IEndpointBehavior, IClientMessageInspector
    {
        public const string HEADER_NAME = "Caller";
        public const string HEADER_NAMESPACE = "http://telvenia.com/Brimelio.Manager.Remoting/caller";

        private readonly string username;
        private readonly string password;

        public WcfCallerCredentials(string username, string password)
        {
            this.username = username;
            this.password = password;
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            request.Headers.Add(MessageHeader.CreateHeader(HEADER_NAME, HEADER_NAMESPACE, new[] { username ?? "", password ?? "" }));
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState) { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(this);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }
}
