using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// Represents the configuration of a generic application.
    /// </summary>
    public class GenericApplicationElement : ConfigurationElement
    {
        #region Constants
        private const string NameAttributeName = "name";
        private const string ClientTypeAttributeName = "clientType";
        private const string SourceElementName = "source";
        private const string TransformElementName = "transform";
        #endregion

        /// <summary>
        /// Gets or sets the application Name.
        /// </summary>
        [PathNameProperty]
        [ConfigurationProperty(NameAttributeName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        public string Name
        {
            // Key of the application collection; it must be present on each application element.
            get { return this[NameAttributeName] as string; }
            set { this[NameAttributeName] = value; }
        }

        /// <summary>
        /// ClientType is the type of resource
        /// </summary>
        [ConfigurationProperty(ClientTypeAttributeName, IsRequired = true, DefaultValue = "_")]
        public string ClientType
        {
            // Required, with no validator, so any value is accepted.
            get { return this[ClientTypeAttributeName] as string; }
            set { this[ClientTypeAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets the source metadata of the application.
        /// </summary>
        [ConfigurationProperty(SourceElementName, IsRequired = false)]
        public GenericApplicationSourceElement Source
        {
            // Optional; when it is missing or disabled, the application is left out of the
            // resourceId check.
            get { return this[SourceElementName] as GenericApplicationSourceElement; }
            set { this[SourceElementName] = value; }
        }

        /// <summary>
        /// Gets or sets the transform settings of the application.
        /// </summary>
        [ConfigurationProperty(TransformElementName, IsRequired = false)]
        public GenericApplicationTransformElement Transform
        {
            // Optional; when it is missing or disabled, the application is left out of the
            // markerKeyword check.
            get { return this[TransformElementName] as GenericApplicationTransformElement; }
            set { this[TransformElementName] = value; }
        }

    }
}
