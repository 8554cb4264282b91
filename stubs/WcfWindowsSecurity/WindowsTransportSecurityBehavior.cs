// Stand-in for the Windows transport security of WCF (net.tcp) under Mono, which accepts the
// binding's security settings and then neither authenticates the caller nor gives the operation a
// security context. This service behavior does that for the endpoints whose net.tcp binding asks
// for Windows client credentials: each call gets the Windows claims of the local account at the
// other end of its connection (see CallerAccount). Every net.tcp endpoint of the service gets its
// sessions taken off Mono's list of accepted channels (see AcceptedChannelList).
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace WcfWindowsSecurity
{
    public class WindowsTransportSecurityBehavior : IServiceBehavior
    {
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcherBase channelDispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                var channelDispatcher = channelDispatcherBase as ChannelDispatcher;
                if (channelDispatcher == null)
                {
                    continue;
                }

                foreach (EndpointDispatcher endpointDispatcher in channelDispatcher.Endpoints)
                {
                    var endpoint = serviceDescription.Endpoints.Find(endpointDispatcher.EndpointAddress.Uri);
                    var binding = endpoint == null ? null : endpoint.Binding as NetTcpBinding;
                    if (binding == null)
                    {
                        continue;
                    }

                    if (binding.Security.Mode == SecurityMode.Transport
                        && binding.Security.Transport.ClientCredentialType == TcpClientCredentialType.Windows)
                    {
                        endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new CallerIdentityInspector());
                    }

                    endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new AcceptedChannelInspector());
                }
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }
}
