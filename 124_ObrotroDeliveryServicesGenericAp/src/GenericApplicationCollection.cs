/*
 * Configuration collection of generic application entries, keyed by string, which the section
 * checks for duplicate keywords and resource ids after loading.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// Represents a collection of GenericApplicationElement.
    /// </summary>
    [ConfigurationCollection(typeof(GenericApplicationElement), AddItemName = ApplicationElementName)]
    public class GenericApplicationCollection : ConfigurationElementCollection<string, GenericApplicationElement>
    {
        /// <summary>
        /// Each entry in the configuration is written as an element with this name.
        /// </summary>
        private const string ApplicationElementName = "application";
    }
}
