using System;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace StoreWing.Tests
{
    /// <summary>
    /// The components that the store and the subscription services register at their start: the
    /// logger and the subscriptions id generator.
    /// </summary>
    internal static class Locator
    {
        static Locator()
        {
            WindsorServiceLocatorInitializer.Locator.Container.Register(
                Component.For<ILogger>().Instance(new LoggerImpl(new ILogConsumer[0], TimeSpan.FromMinutes(1), 10)),
                Component.For<IIdGenerator>().ImplementedBy<CryptoServiceProviderRandomIdGenerator>());
            WindsorServiceLocatorInitializer.Initialize();
        }

        public static void Ensure()
        {
        }
    }
}
