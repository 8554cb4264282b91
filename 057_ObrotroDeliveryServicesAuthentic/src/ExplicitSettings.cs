using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
    /// <summary>
    /// Internal settings read from configuration.
    /// </summary>
    public class ExplicitSettings
    {
        /// <summary>
        /// Gets or sets the authenticator name.
        /// </summary>
        /// <value>The name of the authenticator.</value>
        public string AuthenticatorName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether AccountSIDs should be populated during authentication.
        /// </summary>
        /// <value>
        /// <c>true</c> if account SIDs should be populated; otherwise, <c>false</c>.
        /// </value>
        public bool RequireAccountSIDs { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not to hide the domain selection.
        /// </summary>
        /// <value><c>true</c> if the domain selection field should be hidden; otherwise, <c>false</c>.</value>
        public bool HideDomainField { get; set; }

        /// <summary>
        /// Gets or sets the value to indicate when the user should be allowed to change his/her password.
        /// </summary>
        /// <value>The allow user password change.</value>
        public AllowPasswordChangeValue AllowUserPasswordChange { get; set; }

        /// <summary>
        /// Gets or sets the value indicating when to display the password expiry warning.
        /// </summary>
        /// <value>The show password expiry warning.</value>
        public PasswordExpiryWarningValue ShowPasswordExpiryWarning { get; set; }

        /// <summary>
        /// Gets or sets the password expiry warning period.
        /// </summary>
        /// <value>The password expiry warning period.</value>
        public int PasswordExpiryWarningPeriod { get; set; }

        /// <summary>
        /// Gets or sets the domains.
        /// </summary>
        /// <value>The domains.</value>
        public IList<string> Domains { get; set; }

        /// <summary>
        /// Gets or sets the default domain.
        /// </summary>
        /// <value>The default domain.</value>
        public string DefaultDomain { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not to allow zero-length passwords.
        /// </summary>
        /// <value><c>true</c> if zero-length passwords are allowed; otherwise, <c>false</c>.</value>
        public bool AllowZeroLengthPassword { get; set; }
    }
}
