using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Configuration
{
    /// <summary>
    /// The objects named in a configuration section, keyed by name.
    /// </summary>
    [ConfigurationCollection(typeof(ObjectElement))]
    public class ObjectCollection : ConfigurationElementCollection<String, ObjectElement>
    {
    }
}
