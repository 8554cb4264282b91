/*
 * Holds one HMAC key string; HmacSettingsCollectionBase stores these by name.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions
{
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;

    public class HmacSettingsBase : IHmacSettings
    {
        public string Key { get; set; }
    }
}
