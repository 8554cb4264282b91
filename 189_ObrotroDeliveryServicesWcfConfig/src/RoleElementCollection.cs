/*
 * Holds the roles of a configuration, with RoleElement named as the type each added item is read
 * as.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    [ConfigurationCollection(typeof(RoleElement))]
    public class RoleElementCollection : ConfigurationElementCollection<string, RoleElement>
    {
    }
}
