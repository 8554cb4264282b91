using System;
using System.IO;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace WebApplication.Tests
{
    /// <summary>
    /// Writes a configuration file beside the test assembly, with the routing section declared, and
    /// makes it the one that the configuration helpers read; registers a logger as the web
    /// application's module does.
    /// </summary>
    internal static class TestConfiguration
    {
        public const string RoutingSectionType = "Obrotro.DeliveryServices.Web.Route.Configuration.RoutingSection, Obrotro.DeliveryServices.Web.Route";

        public static System.Configuration.Configuration Load(string name, string sections, string content)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".config");
            File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><configSections>" + sections + "</configSections>" + content + "</configuration>");
            WindsorServiceLocatorInitializer.Locator.Container.Register(
                Component.For<ILogger>().Instance(new LoggerImpl(new ILogConsumer[0], TimeSpan.FromMinutes(1), 10)).OnlyNewServices());
            WindsorServiceLocatorInitializer.Initialize();
            return ConfigurationUtil.ReadConfigurationFromFile(path);
        }
    }
}
