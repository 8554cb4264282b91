/*
 * Configuration element for one add entry of the hmac collection. The name and key attributes are
 * both required, and name is the collection key that identifies entries.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration
{
    using System.Configuration;

    /// <summary>
    /// A named HMAC key: &lt;add name="logoffTicket" key="0A1B..." /&gt;.
    /// </summary>
    public class HmacElement : ConfigurationElement
    {
        private const string NamePropertyName = "name";

        private const string KeyPropertyName = "key";

        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return this[NamePropertyName] as string; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(KeyPropertyName, IsRequired = true)]
        public string Key
        {
            // The key is stored as written; the hexadecimal check happens in
            // CryptographicSettingsConfigurationParser.
            get { return this[KeyPropertyName] as string; }
            set { this[KeyPropertyName] = value; }
        }
    }
}
