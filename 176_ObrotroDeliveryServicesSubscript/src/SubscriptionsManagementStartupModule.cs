/*
 * Registers the subscriptions management WCF service in the shared Windsor container under the
 * name "subscriptionsManagementService". Its settings are the control settings entry with that
 * same name. The pre- and post-registration hooks do nothing.
 */
namespace Obrotro.DeliveryServices.SubscriptionsManagement
{
    using System.Linq;

    using Castle.MicroKernel.Registration;
    using Castle.Windsor;

    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    /// <summary>
    /// The startup module implementation
    /// </summary>
    public class SubscriptionsManagementStartupModule : IStartupModule
    {
        /// <summary>
        /// Method to register components
        /// </summary>
        public void RegisterComponents()
        {
            var container = GetWindsorContainer();
            // The match is ordinal and case-sensitive; with no match the settings are null, which
            // gives a service whose Enabled is false.
            var serviceControlSettings =
                ServiceLocation.GetInstance<ServiceControlsSettings>()
                .FirstOrDefault(s => string.Equals(s.Name, "subscriptionsManagementService", System.StringComparison.Ordinal));

            // The factory captures the settings found at registration time, and the container
            // creates the service only when the component is resolved.
            container.Register(
                Component
                .For<IWcfServiceControl>()
                .Named("subscriptionsManagementService")
                .UsingFactoryMethod(() => new SubscriptionManagementService(serviceControlSettings)));
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Gets the windsor container.
        /// </summary>
        /// <returns>Windsor Container</returns>
        private static WindsorContainer GetWindsorContainer()
        {
            // Depends on the Windsor service locator having been initialized before
            // RegisterComponents runs.
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
