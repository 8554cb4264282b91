/*
 * Maps the cryptography configuration section onto a class whose only property is its optional
 * hmac collection of named keys, which CryptographicSettingsConfigurationParser reads.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration
{
    using System.Configuration;

    /// <summary>
    /// The cryptography settings section:
    /// &lt;cryptography&gt;&lt;hmac&gt;&lt;add name="logoffTicket" key="0A1B..." /&gt;&lt;/hmac&gt;&lt;/cryptography&gt;.
    /// </summary>
    public class CryptographySection : ConfigurationSection
    {
        private const string HmacsCollectionName = "hmac";

        [ConfigurationProperty(HmacsCollectionName, IsRequired = false)]
        public HmacsCollection Hmacs
        {
            get { return this[HmacsCollectionName] as HmacsCollection; }
        }
    }
}
