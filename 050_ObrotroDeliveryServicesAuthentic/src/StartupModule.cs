/*
 * Registers this module's authentication services in the Windsor container owned by the service
 * locator; only RegisterComponents does any work. Settings come from a parser. The gateway mapper,
 * provider and request filters are built by factory lambdas that fetch their dependencies through
 * ServiceLocation when Windsor first resolves them, not while registering. The client factory is
 * mapped by type instead.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Component = Castle.MicroKernel.Registration.Component;
using Obrotro.DeliveryServices.Authentication.GallaVik.Client;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Parsers;
using Obrotro.DeliveryServices.Authentication.GallaVik.ProtocolChoices;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.Web.Route;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.DefaultStartupModule
{
    public class StartupModule : IStartupModule
    {
        #region IStartupModule Members

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
                         Justification = "<Pending>")]
        public void Initialize()
        {
            // Nothing is needed here
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
                         Justification = "<Pending>")]
        [Localizable(false)]
        public void RegisterComponents()
        {
            WindsorContainer container = GetWindsorContainer();

            // The parser runs only when IGallaVikSettings is first resolved, so any parsing
            // failure surfaces then rather than here. Under Windsor's default singleton lifestyle
            // it runs once per container.
            container.Register(
                Component.For<IGallaVikSettings>().Named("agBasicSettings").UsingFactoryMethod(() =>
                        new GallaVikSettingsParser().CreateGallaVikSettings())
            );

            // The mapper pulls IGallaVikSettings from the service locator inside the factory, so
            // it is built only when first resolved, after every registration here has run.
            container.Register(
                 Component.For<IGatewayMapper>().Named("agBasicGatewayMapper").UsingFactoryMethod(() =>
                     new GatewayMapperBase(ServiceLocation.GetInstance<IGallaVikSettings>(), RoutingHelper.GetServiceName()))
             );

            // The provider receives the mapper through the service locator, so it shares whatever
            // IGatewayMapper instance that lookup returns.
            container.Register(
                Component.For<IGallaVikProvider>().Named("agBasicProvider").UsingFactoryMethod(() =>
                    new GallaVikProvider(ServiceLocation.GetInstance<IGatewayMapper>()))
            );

            // This is the one registration mapped by implementation type, so Windsor constructs
            // AGClientFactory itself and supplies its constructor dependencies.
            container.Register(
                    Component.For<IAGClientFactory>().Named("agClientFactory").ImplementedBy<AGClientFactory>()
            );

            // Two components share the IChoiceRequestFilter service and differ only in the final
            // flag, true here and false below. Callers pick one by its name; an unnamed resolve
            // gets the first one registered.
            container.Register(
                Component.For<IChoiceRequestFilter>().Named("GallaVikRequestFilterPasswordRequired").UsingFactoryMethod(() =>
                    new GallaVikRequestFilter(ServiceLocation.GetInstance<IGallaVikSettings>(), ServiceLocation.GetInstance<IGatewayMapper>(), true))
            );

            container.Register(
                Component.For<IChoiceRequestFilter>().Named("GallaVikRequestFilterPasswordNotRequired").UsingFactoryMethod(() =>
                    new GallaVikRequestFilter(ServiceLocation.GetInstance<IGallaVikSettings>(), ServiceLocation.GetInstance<IGatewayMapper>(), false))
            );
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
                         Justification = "<Pending>")]
        public void PreRegisterComponents()
        {
            // Nothing is needed here
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
                         Justification = "<Pending>")]
        public void PostRegisterComponents()
        {
            // Nothing is needed here
        }

        #endregion

        /// <summary>
        /// The container comes from the static WindsorServiceLocatorInitializer.Locator, so that
        /// locator must already be set up before RegisterComponents is called.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
