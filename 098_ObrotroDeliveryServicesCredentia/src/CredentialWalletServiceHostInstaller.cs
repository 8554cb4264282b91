using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Obrotro.DeliveryServices.CredentialWallet.Configuration.Factories;
using Obrotro.DeliveryServices.CredentialWallet.Configuration.Interfaces;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Interfaces;

namespace Obrotro.DeliveryServices.CredentialWallet.ServiceHost
{
    /// <summary>
    /// Registers what the service host resolves through the service locator: the logger and the
    /// wallet's settings, each read from the configuration file when first resolved. Named in the
    /// container section of the host's configuration file.
    /// </summary>
    public class CredentialWalletServiceHostInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(
                Component.For<ILogger>().Named("logger").UsingFactoryMethod(() => new LoggerConfigurationParser().CreateLogger()),
                Component.For<ICredentialWalletSettings>().Named("credentialWalletSettings").UsingFactoryMethod(() => new CredentialWalletSettingsConfigParser().CreateCredentialWalletSettings()));
        }
    }
}
