/*
 * Registers this assembly's components in the shared Windsor container, then does setup work that
 * depends on them. RegisterComponents makes the group manager a named type registration and builds
 * every other component through a private factory method, most of which run a configuration
 * parser. The request wrapper factory, the rade service and the authentication configuration all
 * come from one Lazy holder around a single WebRequestWrapperFactory. Initialize resolves the ICA
 * file signer, so it needs RegisterComponents to have run first. The pre- and post-registration
 * hooks do nothing.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Web
{
    using System;

    using WingAdaptors = Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc;
    using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
    using Obrotro.DeliveryServices.ResourcesCommon.Models;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.Groups;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing;
    using Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Manager;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WING.Adaptors;
    using Obrotro.DeliveryServices.WING;

    using com.obrotro.wi.config;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Castle.Windsor;
    using Castle.MicroKernel.Registration;

    using com.obrotro.wing.rade;

    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;

    /// <summary>
    /// StartupModule is an extension point for this assembly. It is how we register our components and control ordering.
    /// </summary>
    public class ResourcesStartupModule : IStartupModule
    {
        /// <summary>
        /// Called after registration, because the signer must already be registered to be resolved.
        /// </summary>
        public void Initialize()
        {
            // Resolving the signer here makes its factory method parse the signing configuration
            // at startup instead of on first use; the returned instance is not kept.
            ServiceLocation.GetInstance<IIcaFileSigner>();

            // Add our custom object to the existing ResourcesSerialization component.
            ResourcesSerialization.AddComponent(new BaseResourcesXmlComponent());
        }

        /// <summary>
        /// Each component gets its own name. Windsor rejects a second registration under a name it
        /// already holds, so running this method twice against the same container would throw.
        /// </summary>
        public void RegisterComponents() 
        {
            // Registrations go straight onto the container behind the service locator rather than
            // through the locator's own API.
            WindsorContainer container = GetWindsorContainer();
            container.Register(Component.For<Obrotro.DeliveryServices.ResourcesCommon.Models.Groups.GroupManager>()
                .Named("groupManager")
                .ImplementedBy<Obrotro.DeliveryServices.ResourcesCommon.Models.Groups.GroupManager>());

            // Explicity declare the Configuration String used.
            Obrotro.DeliveryServices.CoreUtilities.Lazy<WebRequestWrapperFactory> lazyWebRequestWrapperFactory = new Obrotro.DeliveryServices.CoreUtilities.Lazy<WebRequestWrapperFactory>(() => NewWebRequestWrapperFactory());
            // The lambdas defer both the configuration parse and the Lazy Value access until the
            // container first resolves a component. Windsor's default singleton lifestyle then
            // reuses that instance.
            container.Register(Component.For<WingAdaptors.IRequestWrapperFactory>()
                .Named("defaultRequestWrapperFactory")
                .UsingFactoryMethod(() => lazyWebRequestWrapperFactory.Value));

            // The rade service is created by the same shared factory, so it follows the same
            // "Default" request wrapper configuration.
            container.Register(Component.For<com.obrotro.wing.rade.RadeService>()
                .Named("radeService")
                .UsingFactoryMethod(() => lazyWebRequestWrapperFactory.Value.CreateRadeService()));

            // The authentication configuration is taken from the shared factory, not parsed on its
            // own.
            container.Register(Component.For<Obrotro.DeliveryServices.WING.Adaptors.WingAuthenticationConfiguration>()
                .Named("authConfig")
                .UsingFactoryMethod(() => lazyWebRequestWrapperFactory.Value.WingAuthenticationConfiguration));

            // The signer's factory looks up ICertificateManager when it runs. That service must
            // therefore be registered before Initialize triggers the first resolve.
            container.Register(Component.For<Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning.IIcaFileSigner>()
                .Named("icaFileSignerFactory")
                .UsingFactoryMethod(() => NewIIcaFileSigner()));

            container.Register(Component.For<Obrotro.DeliveryServices.ResourcesCommon.Models.GatewaysConfiguration>()
                .Named("resourcesGatewaysConfiguration")
                .UsingFactoryMethod(() => NewResourcesGatewaysConfiguration()));

            // The handler is built from the GatewaysConfiguration registered just above, which is
            // resolved again through the locator inside the factory method.
            container.Register(Component.For<Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects.GatewayRequestHandler>()
                .Named("resourcesGatewayRequestHandler")
                .UsingFactoryMethod(() => NewGatewayRequestHandler()));

            container.Register(Component.For<Obrotro.DeliveryServices.ResourcesCommon.Configuration.ResourcesServiceSection>()
                .Named("resourcesServiceConfiguration")
                .UsingFactoryMethod(() => NewResourcesServiceSection()));

            container.Register(Component.For<com.obrotro.wi.config.OptimalGatewayForFarmsConfiguration>()
                .Named("optimalGatewayForFarmsConfiguration")
                .UsingFactoryMethod(() => NewOptimalGatewayForFarmsConfiguration()));

            container.Register(Component.For<Obrotro.DeliveryServices.ResourcesCommon.Models.IcaLaunchDefaultsConfiguration>()
                .Named("icaLaunchDefaultsConfiguration")
                .UsingFactoryMethod(() => NewIcaLaunchDefaultsConfiguration()));
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents() 
        {
        }

        /// <summary>
        /// The container belongs to WindsorServiceLocatorInitializer, so that initializer must have
        /// set up its Locator before RegisterComponents runs.
        /// </summary>
        static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }


        #region Component factory methods

        private static WebRequestWrapperFactory NewWebRequestWrapperFactory()
        {
            return new ResourcesConfigurationParser().CreateRequestWrapperFactory("Default");
        }

        private static IIcaFileSigner NewIIcaFileSigner()
        {
            // The certificate manager is resolved at call time rather than injected, which ties
            // this factory to whatever the locator holds at that moment.
            return new IcaFileSigningConfigurationParser(Obrotro.DeliveryServices.ServiceLocator.ServiceLocation.GetInstance<ICertificateManager>()).CreateIcaFileSigner();
        }

        private static GatewaysConfiguration NewResourcesGatewaysConfiguration()
        {
            return new GatewaysConfigurationParser().Create();
        }

        private static GatewayRequestHandler NewGatewayRequestHandler()
        {
            // GetInstanceOrDefault turns a missing gateways configuration into null instead of an
            // exception.
            GatewaysConfiguration gatewaysConfiguration = ServiceLocation.GetInstanceOrDefault<GatewaysConfiguration>();
            if (gatewaysConfiguration == null)
            {
                // With no gateways configuration there is nothing to build a handler from, so the
                // factory yields null instead of a handler.
                return null;
            }

            return new GatewayRequestHandler(gatewaysConfiguration);
        }

        private static ResourcesServiceSection NewResourcesServiceSection()
        {
            return new ResourceServiceConfigurationParser().Create();
        }

        private static OptimalGatewayForFarmsConfiguration NewOptimalGatewayForFarmsConfiguration()
        {
            return new OptimalGatewaysForFarmsConfigurationParser().Create();
        }

        private static IcaLaunchDefaultsConfiguration NewIcaLaunchDefaultsConfiguration()
        {
            return new IcaLaunchDefaultsConfigurationParser().Create();
        }

        #endregion
    }
}
