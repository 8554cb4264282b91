/*
 * Declares read-only access to one configured WING context: its farm sources, its provider engine,
 * its configuration objects for WING, app access methods and authentication, and its environment
 * adaptor.
 */
using com.obrotro.wing.core;
using com.obrotro.wing.config;
using com.obrotro.wing;
using com.obrotro.wi.config;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    public interface IStaticWrapper
    {
        ISource[] Farms { get; }
        IProvider Engine { get; }
        com.obrotro.wing.config.Configuration Configuration { get; }
        AppAccessMethodConfiguration AppAccessMethodConfiguration { get; }
        WingAuthenticationConfiguration AuthenticationConfiguration { get; }
        StaticEnvironmentAdaptor StaticEnvironmentAdaptor { get; }
    }
} //end namespace Obrotro.DeliveryServices.WING.Adaptors
