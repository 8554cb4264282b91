using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Configuration element
    /// </summary>
    public class PrePopulatedCredentials : ConfigurationElement
    {
        private const string UsernameAttribute = "username";
        private const string PasswordAttribute = "password";
        private const string DomainAttribute = "domain";

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(UsernameAttribute, IsRequired = false, DefaultValue = "")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string UserName
        {
            // All three credentials are optional and default to empty strings.
            get { return (string) base[UsernameAttribute]; }
            set { base[UsernameAttribute] = value; }
        }


        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(PasswordAttribute, IsRequired = false, DefaultValue = "")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string Password
        {
            // Optional, defaulting to empty.
            get { return (string) base[PasswordAttribute]; }
            set { base[PasswordAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(DomainAttribute, IsRequired = false, DefaultValue = "")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string Domain
        {
            // Optional, defaulting to empty.
            get { return (string) base[DomainAttribute]; }
            set { base[DomainAttribute] = value; }
        }
    }
}
