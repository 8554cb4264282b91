// Stand-in for the Windows transport security of WCF (net.tcp) under Mono: the configuration
// element of the behavior, for <system.serviceModel><extensions><behaviorExtensions>.
using System;
using System.ServiceModel.Configuration;

namespace WcfWindowsSecurity
{
    public class WindowsTransportSecurityElement : BehaviorExtensionElement
    {
        public override Type BehaviorType
        {
            get { return typeof(WindowsTransportSecurityBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new WindowsTransportSecurityBehavior();
        }
    }
}
