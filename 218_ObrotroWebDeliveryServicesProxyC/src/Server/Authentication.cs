using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    /// <summary>
    /// Configuration element
    /// </summary>
    public class Authentication : System.Configuration.ConfigurationElement
    {
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string LifeTimeAttibute = "tokenLifeTime";
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string AuthenticationModeAttibute = "method";

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(LifeTimeAttibute, IsRequired = true, DefaultValue = "0.8:0:0.0")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        [PositiveTimeSpanValidator]
        public TimeSpan TokenLifeTime
        {
          // The default "0.8:0:0.0" parses as d.hh:mm:ss.ff, which is zero days and eight hours.
          // The validator rejects zero and negative spans.
          get { return (TimeSpan) base[LifeTimeAttibute]; }
          set { base[LifeTimeAttibute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(AuthenticationModeAttibute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public String AuthenticationModeString
        {
          // Required raw text for the mode. It is only converted to the enum when
          // AuthenticationMode is read.
          get { return (string) base[AuthenticationModeAttibute]; }
          set { base[AuthenticationModeAttibute] = value; }
        }

        /// <summary>
        /// Gets authentication mode
        /// </summary>
        public AuthenticationMode AuthenticationMode
        {
            get
            {
                string authMode = AuthenticationModeString;
                // The match ignores case. Unknown names throw ArgumentException, and numeric text
                // parses even when no member has that value.
                return (AuthenticationMode)System.Enum.Parse(typeof(AuthenticationMode), authMode, true);
            }
        }

    }
}
