/*
 * Registers the discovery settings in the Windsor container during startup, without building them
 * there. The settings are built by a factory that reads the routing configuration through the
 * service locator. Only RegisterComponents does any work; the other startup hooks are empty.
 */
using System;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.Web.Route;
using Obrotro.DeliveryServices.ServiceLocator;


namespace Obrotro.DeliveryServices.AGDiscover.Web
{
    public class AGDiscoverStartupModule : IStartupModule
    {
        public void Initialize()
        {
        }

        /// <summary>
        /// Windsor calls this factory when the component is resolved, not at registration, so
        /// RoutingConfiguration only needs to be resolvable by then.
        /// </summary>
        readonly static Func<AGDiscoverConfiguration> CreateFromRoutingConfiguration = () => new AGDiscoverConfigurationParser
        {
            RoutingConfiguration = ServiceLocation.GetInstance<RoutingConfiguration>()
        }.Create();

        public void RegisterComponents()
        {
            var container = GetWindsorContainer();
            // Registered under the name "discoveryConfiguration"; the controller resolves it by
            // type.
            container.Register(
                Component
                    .For<AGDiscoverConfiguration>()
                    .Named("discoveryConfiguration")
                    .UsingFactoryMethod(CreateFromRoutingConfiguration)
            );
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }

        static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
