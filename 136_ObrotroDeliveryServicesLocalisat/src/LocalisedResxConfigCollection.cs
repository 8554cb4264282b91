using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// A collection of <see cref="LocalisedResxConfig"/> for parsing the delivery services sections
    /// </summary>
    [ConfigurationCollection(typeof(LocalisedResxConfig))]
    public class LocalisedResxConfigCollection : ConfigurationElementCollection<string, LocalisedResxConfig>
    {
    }
}
