using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// A list of strings (host names, STA URLs, farm names) in configuration order.
    /// </summary>
    [ConfigurationCollection(typeof(ValueElement))]
    public class ValueElementCollection : ConfigurationElementCollection<string, ValueElement>
    {
        public List<string> Values
        {
            get { return Entries().Select(element => element.Value).ToList(); }
        }

        /// <summary>
        /// The farm names, when the list names farms.
        /// </summary>
        public List<string> FarmNames
        {
            get { return Values; }
        }
    }
}
