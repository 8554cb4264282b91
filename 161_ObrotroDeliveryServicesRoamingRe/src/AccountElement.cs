using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents the configuration for a ConfigurationElement.
    /// </summary>
    public class AccountElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the id attribute.
        /// </summary>
        private const string IdAttributeName = "id";

        /// <summary>
        /// Name of the name element.
        /// </summary>
        private const string NameElementName = "name";

        /// <summary>
        /// Name of the published element.
        /// </summary>
        private const string PublishedElementName = "published";

        /// <summary>
        /// Name of the description element.
        /// </summary>
        private const string DescriptionElementName = "description";

        /// <summary>
        /// Name of the updater type element.
        /// </summary>
        private const string UpdaterTypeElementName = "updaterType";

        /// <summary>
        /// Name of the remote access type element.
        /// </summary>
        private const string RemoteAccessTypeElementName = "remoteAccessType";

        /// <summary>
        /// Name of the annotated services element.
        /// </summary>
        private const string AnnotatedServicesElementName = "annotatedServices";

        /// <summary>
        /// Name of the metadata element.
        /// </summary>
        private const string MetadataElementName = "metadata";

        /// <summary>
        /// Get or set id.
        /// </summary>
        [ConfigurationProperty(IdAttributeName, IsKey = true,  IsRequired = true, DefaultValue = "1")]
        [PathNameProperty]
        public string Id
        {
            // The id is required, so an account read from a file without one fails to load. The
            // "1" default only shows on accounts built in code, and each new one has it until an
            // id is set.
            get { return (string)base[IdAttributeName]; }
            set { base[IdAttributeName] = value; }
        }

        /// <summary>
        /// Get or set name.
        /// </summary>
        [PathNameProperty]
        [ConfigurationProperty(NameElementName, IsKey = false, IsRequired = true, DefaultValue = "_")]
        public string Name
        {
            // Also required, so the "_" default only shows on accounts created in code, never on
            // ones read from a file.
            get { return (string) base[NameElementName]; }
            set { base[NameElementName] = value; }
        }

        /// <summary>
        /// Get or sets description.
        /// </summary>
        [ConfigurationProperty(DescriptionElementName, IsRequired = false, DefaultValue = "")]
        public string Description
        {
            // An account with no description reads as an empty string, not null.
            get { return (string)base[DescriptionElementName]; }
            set { base[DescriptionElementName] = value; }
        }

        /// <summary>
        /// Get or sets the app's published state.
        /// </summary>
        [ConfigurationProperty(PublishedElementName, IsRequired = false, DefaultValue = "true")]
        public bool Published
        {
            // The "true" default is a string converted to bool, so an account with no published
            // attribute reads as published.
            get { return (bool) base[PublishedElementName]; }
            set { base[PublishedElementName] = value; }
        }

        /// <summary>
        /// Get or set the updater type, such as Entitlements which auto populates the annotated services
        /// and enumerations for this account, group etc.
        /// </summary>
        [ConfigurationProperty(UpdaterTypeElementName, IsRequired = false, DefaultValue = "None")]
        [EnumValidator(typeof(UpdaterType))]
        public UpdaterType UpdaterType
        {
            // The "None" default is parsed as an UpdaterType name, so that member has to keep this
            // exact name for the default to resolve.
            get { return (UpdaterType)base[UpdaterTypeElementName]; }
            set { base[UpdaterTypeElementName] = value; }
        }

        /// <summary>
        /// Get or set the remote access type for this account.
        /// </summary>
        [ConfigurationProperty(RemoteAccessTypeElementName, IsRequired = false, DefaultValue = "None")]
        [EnumValidator(typeof(RemoteAccessType))]
        public RemoteAccessType RemoteAccessType
        {
            // Same rule as the updater type: "None" has to stay a RemoteAccessType member name.
            get { return (RemoteAccessType)base[RemoteAccessTypeElementName]; }
            set { base[RemoteAccessTypeElementName] = value; }
        }


        /// <summary>
        /// Get or sets the annotated services associated with this account.
        /// </summary>
        [ConfigurationProperty(AnnotatedServicesElementName, IsDefaultCollection = false, IsRequired = false)]
        public AnnotatedServiceRecordElementCollection AnnotatedServices
        {
            // This is not the default collection, so its entries sit inside their own
            // annotatedServices element under the account, not directly beneath it.
            get { return (AnnotatedServiceRecordElementCollection)base[AnnotatedServicesElementName]; }
            set { base[AnnotatedServicesElementName] = value; }
        }

        /// <summary>
        /// Get or sets the Metadata for this account.
        /// </summary>
        [ConfigurationProperty(MetadataElementName, IsKey = false, IsRequired = false)]
        public MetadataElement Metadata
        {
            // Nested elements are created empty when absent, so this gives an element even when
            // the file has no metadata. The as-cast gives null only if the stored value is some
            // other type.
            get { return base[MetadataElementName] as MetadataElement; }
            set { base[MetadataElementName] = value; }

        }

    }
}
