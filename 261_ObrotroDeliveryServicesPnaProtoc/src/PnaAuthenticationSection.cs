using System.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication.Configuration
{
    /// <summary>Provides programmatic access to the PNA protocol authentication section
    /// from the configuration file.
    ///</summary>
    public class PnaAuthenticationSection : RouteSection
    {
        /// <summary>
        /// Constant for the  "changePasswordEnabled"  attribute in the configuration file.
        /// </summary>
        public const string ChangePasswordAllowedAttribute = "changePasswordEnabled";

        /// <summary>
        /// Gets or sets a value indicating whether or not the user is allowed to change their password
        /// through PNA.
        /// </summary>
        [ConfigurationProperty(ChangePasswordAllowedAttribute, IsRequired = true, DefaultValue = false)]
        public bool ChangePasswordEnabled
        {
            // The declared bool type makes this cast safe. IsRequired makes a missing attribute
            // fail at load, so the false default only covers sections built in code.
            get { return (bool) this[ChangePasswordAllowedAttribute]; }
            // Setting throws on read-only sections, such as those loaded through the configuration
            // manager.
            set { this[ChangePasswordAllowedAttribute] = value; }
        }
    }
}
