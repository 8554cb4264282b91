/*
 * Holds TimeoutElement entries keyed by their string name, each one read from a child element
 * named timeout.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.CredentialWallet.Configuration
{
    [ConfigurationCollection(typeof(TimeoutElement), AddItemName = "timeout")]
    public class TimeoutElementCollection : ConfigurationElementCollection<string, TimeoutElement>
    {
    }
}
