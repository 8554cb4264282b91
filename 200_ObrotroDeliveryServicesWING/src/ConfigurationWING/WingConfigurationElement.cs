/*
 * Describes one WING instance by pointing at three other sections. Each path and name pair selects
 * a section by its configuration path and then a named entry within that section. The farm set
 * name is required, while the authentication and resources names may be left out. Each path falls
 * back to its default section location when the attribute is absent. The name attribute is the key
 * that tells instances apart in their collection.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.WING
{
    /// <summary>
    /// One WING instance: the section path and the name of its farm set, of its authentication
    /// settings group and (optionally) of its resources settings group.
    /// </summary>
    public class WingConfigurationElement : ConfigurationElement
    {
        private const string NamePropertyName = "name";
        private const string FarmsetPathPropertyName = "farmsetPath";
        private const string FarmsetNamePropertyName = "farmsetName";
        private const string AuthenticationPathPropertyName = "authenticationPath";
        private const string AuthenticationNamePropertyName = "authenticationName";
        private const string ResourcesPathPropertyName = "resourcesPath";
        private const string ResourcesNamePropertyName = "resourcesName";

        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        /// <summary>
        /// The default matches the section path of the farm sets section; set this attribute only
        /// when the farm sets live under another section path.
        /// </summary>
        [ConfigurationProperty(FarmsetPathPropertyName, IsRequired = false, DefaultValue = "obrotro.deliveryservices/wing/farmsets")]
        public string FarmsetPath
        {
            get { return (string)this[FarmsetPathPropertyName]; }
            set { this[FarmsetPathPropertyName] = value; }
        }

        /// <summary>
        /// The only required name of the three, so the configuration fails to load when an instance
        /// has no farmsetName attribute.
        /// </summary>
        [ConfigurationProperty(FarmsetNamePropertyName, IsRequired = true)]
        public string FarmsetName
        {
            get { return (string)this[FarmsetNamePropertyName]; }
            set { this[FarmsetNamePropertyName] = value; }
        }

        [ConfigurationProperty(AuthenticationPathPropertyName, IsRequired = false, DefaultValue = "obrotro.deliveryservices/wing/authentication")]
        public string AuthenticationPath
        {
            get { return (string)this[AuthenticationPathPropertyName]; }
            set { this[AuthenticationPathPropertyName] = value; }
        }

        /// <summary>
        /// Optional and without a default value, so code that reads it must handle an instance that
        /// names no authentication group.
        /// </summary>
        [ConfigurationProperty(AuthenticationNamePropertyName, IsRequired = false)]
        public string AuthenticationName
        {
            get { return (string)this[AuthenticationNamePropertyName]; }
            set { this[AuthenticationNamePropertyName] = value; }
        }

        [ConfigurationProperty(ResourcesPathPropertyName, IsRequired = false, DefaultValue = "obrotro.deliveryservices/wing/resources")]
        public string ResourcesPath
        {
            get { return (string)this[ResourcesPathPropertyName]; }
            set { this[ResourcesPathPropertyName] = value; }
        }

        /// <summary>
        /// Optional as well; ResourcesPath keeps its default even when no resources group is named,
        /// so a set path alone does not mean a group is chosen.
        /// </summary>
        [ConfigurationProperty(ResourcesNamePropertyName, IsRequired = false)]
        public string ResourcesName
        {
            get { return (string)this[ResourcesNamePropertyName]; }
            set { this[ResourcesNamePropertyName] = value; }
        }
    }
}
