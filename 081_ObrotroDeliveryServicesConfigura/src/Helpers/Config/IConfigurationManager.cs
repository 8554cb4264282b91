/*
 * Opens the configuration that belongs to a given feature instance, returning it as
 * IConfiguration.
 */
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config
{
    public interface IConfigurationManager
    {
        IConfiguration Open(IFeatureInstance instance);
    }
}
