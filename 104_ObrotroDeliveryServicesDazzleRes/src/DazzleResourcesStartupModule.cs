/*
 * Registers the service's components in the dependency container at startup. RegisterComponents
 * takes the locator's Windsor container and adds an HMAC, named attribute groups, a random ID
 * generator, subscription manager factories and the user string provider, mostly through factory
 * lambdas. Those lambdas call ServiceLocation when a component is resolved, not when it is
 * registered, so their dependencies only need to exist by resolve time and the registration order
 * here does not matter. Initialize then adds the subscription XML component to
 * ResourcesSerialization.
 */
using System.ComponentModel;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Groups;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo;
using Obrotro.DeliveryServices.DazzleResources.SubscriptionStore;
using Obrotro.DeliveryServices.DazzleResources.Web.Controllers;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Castle.Windsor;
using Component = Castle.MicroKernel.Registration.Component;

namespace Obrotro.DeliveryServices.DazzleResources.Web
{
    /// <summary>
    /// Marks the class as holding no text for translation, so the many string literals below, such
    /// as component names and attribute names, are not treated as localizable.
    /// </summary>
    [Localizable(false)]
    public class DazzleResourcesStartupModule : IStartupModule
    {
        /// <summary>
        /// Initializes additional items after all components have been registered.
        /// </summary>
        public void Initialize()
        {
            // Adds one new BaseSubscriptionXmlComponent to the static ResourcesSerialization each
            // time Initialize runs.
            ResourcesSerialization.AddComponent(new BaseSubscriptionXmlComponent());
        }

        /// <summary>
        /// Register components before the application is initialized.
        /// </summary>
        public void RegisterComponents()
        {
            // All registrations go into the locator's existing container, so components become
            // resolvable through it without building a new container.
            var container = GetWindsorContainer();

            // HmacFactory builds the Hmac from ICryptographicSettings with the key name
            // "logoffTicket". The settings are resolved only when the Hmac is first requested.
            // Under Windsor's default singleton lifestyle the lambda runs once and the same Hmac
            // is reused.
            container.Register(
                Component.For<Hmac>().Named("logoffTicket").UsingFactoryMethod(() => new HmacFactory(ServiceLocation.GetInstance<ICryptographicSettings>(), "logoffTicket").CreateHmac())
                );

            // Each attribute group pairs a group Name with the attribute names it covers. The
            // component name differs from the group Name: for example, "coreGroup" holds Name
            // "core". Core is the largest group, with fifteen attributes.
            container.Register(
                Component.For<IAttributeGroup>().Named("coreGroup").UsingFactoryMethod(() => new AttributeGroup { Name = "core", Attributes = new[] { "title", "link", "summary", "path", "resourcetype", "clienttypes", "image", "enabled", "featured", "workflowenabled", "workflowwithoutclientinteraction", "imagehash", "aggregatedresource", "publisherresourceid", "publishername" } })
                );

            container.Register(
                Component.For<IAttributeGroup>().Named("desktopGroup").UsingFactoryMethod(() => new AttributeGroup { Name = "desktop", Attributes = new[] { "desktopinfo", "assigndesktop" } })
                );

            // Groups may overlap. "link" also appears in core, "subscriptionstatus" also appears
            // in sub, and "subscriptionresponsereason" also appears in workflow, so one attribute
            // can belong to several groups.
            container.Register(
                Component.For<IAttributeGroup>().Named("statusGroup").UsingFactoryMethod(() => new AttributeGroup { Name = "status", Attributes = new[] { "link", "subscriptionstatus", "subscriptionresponsereason" } })
                );

            container.Register(
                Component.For<IAttributeGroup>().Named("ftaGroup").UsingFactoryMethod(() => new AttributeGroup { Name = "fta", Attributes = new[] { "playsfiletypes" } })
                );

            container.Register(
                Component.For<IAttributeGroup>().Named("launchGroup").UsingFactoryMethod(() => new AttributeGroup { Name = "launch", Attributes = new[] { "contentlocation", "rade", "launchica", "launchrade", "accessonetimeticket" } })
                );

            container.Register(
                Component.For<IAttributeGroup>().Named("keywordsGroup").UsingFactoryMethod(() => new AttributeGroup { Name = "keywords", Attributes = new[] { "keywords", "properties", "subscriptiondata" } })
                );

            container.Register(
                Component.For<IAttributeGroup>().Named("imagesGroup").UsingFactoryMethod(() => new AttributeGroup { Name = "images", Attributes = new[] { "images" } })
                );

            container.Register(
                Component.For<IAttributeGroup>().Named("iconGroup").UsingFactoryMethod(() => new AttributeGroup { Name = "icon", Attributes = new[] { "icon" } })
                );

            container.Register(
                Component.For<IAttributeGroup>().Named("vmGroup").UsingFactoryMethod(() => new AttributeGroup { Name = "vm", Attributes = new[] { "machinepoweroff" } })
                );

            container.Register(
                Component.For<IAttributeGroup>().Named("subGroup").UsingFactoryMethod(() => new AttributeGroup { Name = "sub", Attributes = new[] { "subscriptionactions", "subscriptionstatus", "subscriptionid" } })
                );

            container.Register(
                Component.For<IAttributeGroup>().Named("workflowGroup").UsingFactoryMethod(() => new AttributeGroup { Name = "workflow", Attributes = new[] { "subscriptionquestionurl", "subscriptionreasontext", "subscriptionresponsereason" } })
                );

            container.Register(
                Component.For<IAttributeGroup>().Named("fmdGroup").UsingFactoryMethod(() => new AttributeGroup { Name = "fmd", Attributes = new[] { "followmedataaccess" } })
                );

            // Registered by implementation type, so Windsor constructs
            // CryptoServiceProviderRandomIdGenerator itself. The ADO factory below fetches it by
            // this exact name.
            container.Register(
                Component.For<IIdGenerator>().Named("subscriptionsIdGenerator").ImplementedBy<CryptoServiceProviderRandomIdGenerator>()
            );

            // The two ISubscriptionsManagerFactoryFactory registrations differ only by name and
            // implementation: AdoSubscriptionsFactoryFactory here and
            // SubscriptionsStoreFactoryFactory below. A specific one is obtained by asking for its
            // name.
            container.Register(
                Component.For<ISubscriptionsManagerFactoryFactory>()
                    .Named("adoSubscriptionsFactoryFactory")
                    .UsingFactoryMethod(() => new AdoSubscriptionsFactoryFactory
                    {
                        IdGenerator = ServiceLocation.GetInstance<IIdGenerator>("subscriptionsIdGenerator")
                    })
            );

            // Client settings come from SubscriptionsStoreClientSettingsParser when first
            // resolved, not at registration.
            container.Register(
                Component.For<ISubscriptionsStoreClientSettings>()
                    .Named("subscriptionStoreClientSettings")
                    .UsingFactoryMethod(() => new SubscriptionsStoreClientSettingsParser().CreateClientSettings())
            );

            // Resolves ISubscriptionsStoreClientSettings by type, which here matches the single
            // settings component registered just above.
            container.Register(
                Component.For<ISubscriptionsManagerFactoryFactory>()
                    .Named("subscriptionsStoreFactoryFactory")
                    .UsingFactoryMethod(() => new SubscriptionsStoreFactoryFactory(
                        ServiceLocation.GetInstance<ISubscriptionsStoreClientSettings>()))
            );

            // The manager factory is produced by SubscriptionsConfigurationParser at first
            // resolution rather than being constructed directly.
            container.Register(
                Component.For<ISubscriptionsManagerFactory>()
                    .Named("subscriptionsManagerFactory")
                    .UsingFactoryMethod(() => new SubscriptionsConfigurationParser().CreateSubscriptionsManagerFactory())
            );

            // SidUserStringProvider is the only IUserStringProvider registered here, so resolving
            // by type yields it.
            container.Register(
                Component.For<IUserStringProvider>()
                    .Named("userStringProvider")
                    .ImplementedBy<SidUserStringProvider>()
            );
        }

        /// <summary>
        /// Empty, so this module contributes nothing at the pre-registration stage.
        /// </summary>
        public void PreRegisterComponents()
        {
        }


        /// <summary>
        /// Register components after the application has been initialized.
        /// </summary>
        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Reads Locator.Container on each call rather than caching the container in a field.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }

}
