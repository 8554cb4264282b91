/*
 * Collection of the hmac section's add elements, keyed by string, with all behaviour in the
 * generic base.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration
{
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Abstractions;

    [ConfigurationCollection(typeof(HmacElement))]
    public class HmacsCollection : ConfigurationElementCollection<string, HmacElement>
    {
    }
}
