using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents a collection of PluginElement configuration elements.
    /// </summary>
    [ConfigurationCollection(typeof(PluginElement), AddItemName = PluginElementName)]
    public class PluginElementCollection : ConfigurationElementCollection<string, PluginElement>
    {
        /// <summary>
        /// Name of the element of each item.
        /// </summary>
        private const string PluginElementName = "plugin";
    }
}
