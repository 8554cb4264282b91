using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Configuration.WING
{
    /// <summary>
    /// The WING configurations, keyed by name.
    /// </summary>
    [ConfigurationCollection(typeof(WingConfigurationElement))]
    public class WingConfigurationElementCollection : ConfigurationElementCollection<string, WingConfigurationElement>
    {
    }
}
