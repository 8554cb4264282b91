using System.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents the server addresses of a gateway's cluster nodes, each a location element.
    /// </summary>
    [ConfigurationCollection(typeof(LocationElement), AddItemName = "location")]
    public class ServerAddressElementCollection : LocationElementCollection
    {
    }
}
