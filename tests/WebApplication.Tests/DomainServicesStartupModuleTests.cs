/*
 * Shows that running the hosting controller's startup modules runs the domain services module,
 * which registers authentication settings read from the configuration file.
 */
using Castle.MicroKernel.Registration;
using Obrotro.DeleiverServices.DomainServices.StartupModule;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace WebApplication.Tests
{
    public class DomainServicesStartupModuleTests
    {
        [Fact]
        public void ServiceHostRunsTheModuleWhichRegistersTheConfiguredAuthenticationSettings()
        {
            // Load must come first because it registers a logger and initializes the service
            // locator whose container the next statement uses.
            TestConfiguration.Load("authentication",
                "<sectionGroup name=\"obrotro.deliveryservices\"><section name=\"authentication\" type=\"Obrotro.DeliveryServices.Security.Authentication.Configuration.AuthenticationConfigSection, Obrotro.DeliveryServices.Security\"/></sectionGroup>",
                "<obrotro.deliveryservices><authentication hideAccountErrors=\"true\"/></obrotro.deliveryservices>");
            WindsorServiceLocatorInitializer.Locator.Container.Register(
                Component.For<IStartupModule>().ImplementedBy<DomainServicesStartupModule>());

            ServiceHostingController.CallStartUpModules();

            // This is true only if the module read hideAccountErrors from the loaded section.
            Assert.True(ServiceLocation.GetInstance<AuthenticationSettings>().HideAccountErrors);
        }
    }
}
