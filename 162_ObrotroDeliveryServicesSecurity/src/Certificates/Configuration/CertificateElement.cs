using System.Configuration;

using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Security.Certificates.Configuration
{
    /// <summary>
    /// Represents a certificate in the Certificate Manager configuration section.
    /// </summary>
    public class CertificateElement : ConfigurationElement
    {
        /// <summary>
        /// These attribute names are the XML keys in configuration; renaming them breaks existing
        /// files.
        /// </summary>
        private const string IdPropertyName = "id";
        private const string ThumbprintPropertyName = "thumb";

        /// <summary>
        /// The regular expression used to validate thumbprints.
        /// </summary>
        public const string ThumbprintRegEx = "^[0-9a-zA-Z\\+/=]+$";
    
        /// <summary>
        /// Gets or sets the unique name of the certificate that identifies this certificate passed in by the caller.
        /// </summary>
        [ConfigurationProperty(IdPropertyName, IsRequired = true, IsKey = true, DefaultValue = "_"), PathNameProperty]
        public string Id
        {
            // Id is the collection key, so two elements with the same id cannot both load.
            get { return this[IdPropertyName] as string; }
            set { this[IdPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the thumbprint of a certificate in the LocalMachine's certificates.
        /// </summary>
        [RegexStringValidator(ThumbprintRegEx), ConfigurationProperty(ThumbprintPropertyName, IsRequired = true, DefaultValue = "0")]
        public string Thumbprint
        {
            get { return this[ThumbprintPropertyName] as string; }
            set { this[ThumbprintPropertyName] = value; }
        }
    }
}
