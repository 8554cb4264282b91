// Stand-in for the Windows transport security of WCF (net.tcp) under Mono: puts the caller's
// Windows claims into each incoming message's security property, where the operation context
// reads its service security context. A caller that cannot be identified gets no claims.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IdentityModel.Policy;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;

namespace WcfWindowsSecurity
{
    public class CallerIdentityInspector : IDispatchMessageInspector
    {
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            var policies = new List<IAuthorizationPolicy>();
            var caller = CallerAccount.Find(OperationContext.Current);
            if (caller != null)
            {
                policies.Add(new WindowsClaimsPolicy(caller));
            }

            request.Properties.Security = new SecurityMessageProperty
            {
                ServiceSecurityContext = new ServiceSecurityContext(new ReadOnlyCollection<IAuthorizationPolicy>(policies))
            };
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }
    }
}
