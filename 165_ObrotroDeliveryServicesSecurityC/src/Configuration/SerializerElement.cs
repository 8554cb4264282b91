using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration
{
    /// <summary>
    /// Serializer element for use in SerializerCollection
    /// </summary>
    public class SerializerElement : System.Configuration.ConfigurationElement
    {
        private const string AttributePropertyName = "attribute";
        private const string SerializerPropertyName = "serializer";

        /// <summary>
        /// Gets or sets AD class name for which this serializer applies (required, key and default configuration property)
        /// </summary>
        [ConfigurationProperty(AttributePropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public string AttributeName
        {
            get
            {
                return (string)this[AttributePropertyName];
            } 
            set
            {
                this[AttributePropertyName] = value;
            }
        }

        /// <summary>
        /// Gets or sets serializer type the name of the type of serializer to deploy for thuis directory property
        /// </summary>
        [ConfigurationProperty(SerializerPropertyName, IsRequired = false)]
        public string SerializerType
        {
            get
            {
                return (string)this[SerializerPropertyName];
            }
            set
            {
                this[SerializerPropertyName] = value;
            }
        }
    }
}
