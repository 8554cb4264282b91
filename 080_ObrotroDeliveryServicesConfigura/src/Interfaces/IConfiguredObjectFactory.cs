using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Interfaces
{
    /// <summary>
    /// Creates an object from its configuration; named by type in the configuration files and
    /// created through <see cref="Helpers.ObjectFactory"/>.
    /// </summary>
    public interface IConfiguredObjectFactory
    {
        object CreateObject(ConfigurationElement configuration);
    }
}
