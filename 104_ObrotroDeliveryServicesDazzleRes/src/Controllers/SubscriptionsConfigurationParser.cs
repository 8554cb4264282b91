/*
 * Reads the subscriptions configuration section and turns its factory name into a subscriptions
 * manager factory. The factory name selects a named factory-of-factories from the service locator,
 * whose Create gives the factory that is returned. When no name is configured, a factory producing
 * disabled managers is returned instead, so subscription features turn off rather than fail.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Configuration;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Manager;
    using Obrotro.DeliveryServices.ServiceLocator;

    public class SubscriptionsConfigurationParser : AbstractBaseConfigurationParser<SubscriptionsConfiguration>
    {
        /// <summary>
        /// The section path used by the parameterless constructor.
        /// </summary>
        public static readonly string DefaultSectionName = "obrotro.deliveryservices/dazzleSubscriptions";

        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public SubscriptionsConfigurationParser()
            : this(DefaultSectionName)
        {
        }

        public SubscriptionsConfigurationParser(string sectionName)
            : base(sectionName)
        {
        }

        /// <summary>
        /// A fresh factory is built on each call; the configuration section is read again each
        /// time.
        /// </summary>
        public ISubscriptionsManagerFactory CreateSubscriptionsManagerFactory()
        {
            SubscriptionsConfiguration subscriptionsConfiguration = GetConfigurationSection();

            string factoryName = subscriptionsConfiguration.FactoryName;

            // Both a null and an empty name lead here, so the traced name is blank, and the result
            // hands out DisabledSubscriptionsManager instances.
            if (string.IsNullOrEmpty(factoryName))
            {
                Tracer.WriteWarning(string.Format("[SubscriptionsConfigurationParser] Subscriptions manager factory named: {0} was not found. Subscriptions will be DISABLED.", factoryName));
                return new DisabledSubscriptionsManagerFactory();
            }

            // The configured name is used as a named service key, so it must match a registered
            // ISubscriptionsManagerFactoryFactory.
            var subscriptionsManagerFactoryFactory = ServiceLocation.GetInstance<ISubscriptionsManagerFactoryFactory>(factoryName);
            var subscriptionsManagerFactory = subscriptionsManagerFactoryFactory.Create();

            return subscriptionsManagerFactory;
        }

        /// <summary>
        /// Used only when no factory name is configured; each Create returns a new
        /// DisabledSubscriptionsManager.
        /// </summary>
        private class DisabledSubscriptionsManagerFactory : ISubscriptionsManagerFactory
        {
            public ISubscriptionsManager Create()
            {
                return new DisabledSubscriptionsManager();
            }
        }
    }
}
