using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml.Linq;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Helpers
{
    /// <summary>
    /// Puts the endpoint address's headers on each outgoing message. Mono's WCF does not send an
    /// endpoint address's headers (the services read the caller's version and host name from
    /// them), so the client adds them itself there; other runtimes send them already.
    /// </summary>
    internal class AddressHeadersBehavior : IEndpointBehavior, IClientMessageInspector
    {
        private AddressHeaderCollection headers;

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            headers = endpoint.Address.Headers;
            clientRuntime.MessageInspectors.Add(this);
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            foreach (var header in headers)
            {
                // The project's address headers carry strings (Mono has no AddressHeader.ToMessageHeader).
                request.Headers.Add(MessageHeader.CreateHeader(header.Name, header.Namespace, XElement.Load(header.GetAddressHeaderReader()).Value));
            }

            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
