using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.ServiceHost
{
    /// <summary>
    /// Registers the logger that the service logs through, read from the configuration file when
    /// first resolved. Named in the container section of the host's configuration file.
    /// </summary>
    public class ConfigurationReplicationHostInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(Component.For<ILogger>().Named("logger").UsingFactoryMethod(() => new LoggerConfigurationParser().CreateLogger()));
        }
    }
}
