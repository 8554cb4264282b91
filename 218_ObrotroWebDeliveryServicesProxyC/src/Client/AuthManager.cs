using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Configuration element
    /// </summary>
    public class AuthManager : ConfigurationElement
    {
        private const string LoginUrlAttribute = "loginURL";
        private const string GetUserNameUrlAttribute = "getUsernameURL";
        private const string LogoffUrlAttribute = "logoffURL";
        private const string ChangeCredentialsUrlAttribute = "changeCredentialsURL";
        private const string LoginFormTimeoutAttribute = "loginFormTimeout";

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(LoginUrlAttribute, IsRequired = true, DefaultValue = @"controller/action")]
        [RegexStringValidator(@".+/.+")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string LoginUrl
        {
            // The regex needs at least one character, a slash, and at least one more character, as
            // in the "controller/action" default. A value with no slash fails validation on load.
            get { return (string)base[LoginUrlAttribute]; }
            set { base[LoginUrlAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(GetUserNameUrlAttribute, IsRequired = true, DefaultValue = "")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string GetUserNameUrl
        {
            // Defaults to empty, so callers may receive "" rather than a URL.
            get { return (string)base[GetUserNameUrlAttribute]; }
            set { base[GetUserNameUrlAttribute] = value; }
        }
        /// <summary>
        /// Configuration element
        /// </summary>

        [ConfigurationProperty(LogoffUrlAttribute, IsRequired = true, DefaultValue = "")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string LogoffUrl
        {
            // Defaults to empty, like the other URLs here apart from the login URL.
            get { return (string)base[LogoffUrlAttribute]; }
            set { base[LogoffUrlAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(ChangeCredentialsUrlAttribute, IsRequired = true, DefaultValue = "")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string ChangeCredentialsUrl
        {
            // Defaults to empty.
            get { return (string)base[ChangeCredentialsUrlAttribute]; }
            set { base[ChangeCredentialsUrlAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(LoginFormTimeoutAttribute, IsRequired = true, DefaultValue = "5")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string LoginFormTimeout
        {
            // Kept as a string with a default of "5". Callers must parse it, because a non-numeric
            // value is not rejected here.
            get { return (string)base[LoginFormTimeoutAttribute]; }
            set { base[LoginFormTimeoutAttribute] = value; }
        }
    }
}
