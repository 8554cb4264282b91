/*
 * Holds one process-wide WindsorServiceLocator built from the default configuration. Initialize
 * registers it as the global Common Service Locator.
 */
using Microsoft.Practices.ServiceLocation;

namespace Obrotro.DeliveryServices.WindsorServiceLocator
{
    public static class WindsorServiceLocatorInitializer
    {
        private static readonly WindsorServiceLocator locator = new WindsorServiceLocator();

        static WindsorServiceLocatorInitializer()
        {
        }

        public static WindsorServiceLocator Locator { get { return locator; } }

        public static void Initialize()
        {
            var provider = GetProvider();
            ServiceLocator.SetLocatorProvider(provider);
        }

        private static ServiceLocatorProvider GetProvider()
        {
            // The provider returns this same instance on every call.
            return () => locator;
        }
    }
}
