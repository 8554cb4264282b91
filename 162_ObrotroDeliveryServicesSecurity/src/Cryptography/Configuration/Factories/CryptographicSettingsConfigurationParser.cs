/*
 * Turns the configured cryptography section into an ICryptographicSettings object. It looks the
 * section up by path, checks that every HMAC key is non-empty hexadecimal and copies each key into
 * a collection under its name. When the section is absent or has no hmac collection, the result
 * still carries an empty HMAC collection rather than null. The XML signature algorithms always
 * come from a new XmlSignaturesBase, not from configuration.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories
{
    using System.Configuration;
    using System.Linq;

    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Security.Properties;

    /// <summary>
    /// Reads the cryptographic settings: the XML signature algorithms every certificate kind
    /// uses, and the named HMAC keys (hex) of the cryptography section, if there is one.
    /// </summary>
    public class CryptographicSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/cryptography";

        private readonly string sectionPath;

        public CryptographicSettingsConfigurationParser(string sectionPath)
        {
            // A null or empty path falls back to the default, so passing null and calling the
            // parameterless constructor read the same section.
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public CryptographicSettingsConfigurationParser() : this(DefaultSectionPath)
        {
        }

        public ICryptographicSettings CreateCryptographicSettings()
        {
            var hmacs = new HmacSettingsCollectionBase();
            // The as-cast yields null when the section is missing or of another type, and the next
            // check treats that like an empty section.
            var section = ConfigurationUtil.GetSection(this.sectionPath) as CryptographySection;
            if (section != null && section.Hmacs != null)
            {
                foreach (HmacElement element in section.Hmacs)
                {
                    // Each character must be 0-9, a-f or A-F: "0A1b" passes and "0x1A" fails at
                    // 'x'. The first bad key stops the whole read.
                    if (string.IsNullOrEmpty(element.Key) || !element.Key.All(Hexadecimal))
                    {
                        throw new ConfigurationErrorsException(string.Format(Resources.InvalidHmacKeyFormat, element.Key));
                    }

                    hmacs.Add(element.Name, new HmacSettingsBase { Key = element.Key });
                }
            }

            return new CryptographicSettingsBase { XmlSignatureAlgorithms = new XmlSignaturesBase(), HmacSettings = hmacs };
        }

        private static bool Hexadecimal(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
        }
    }
}
