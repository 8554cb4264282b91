namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions
{
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;

    /// <summary>
    /// The cryptographic settings: the XML signature algorithms and the named HMAC keys.
    /// </summary>
    public class CryptographicSettingsBase : ICryptographicSettings
    {
        public IXmlSignatures XmlSignatureAlgorithms { get; set; }

        public IHmacSettingsCollection HmacSettings { get; set; }
    }
}
