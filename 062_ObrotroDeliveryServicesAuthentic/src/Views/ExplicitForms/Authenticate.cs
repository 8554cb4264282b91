using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.ExplicitFeature.Views.ExplicitForms
{
    /// <summary>
    /// Forms view for EAuth Authenticate page.
    /// </summary>
    public class Authenticate : FormsViewBase
    {
        /// <summary>
        /// The bare constraint that is applied to the Password field in the HTML allowing all values.
        /// </summary>
        private const string EmptyConstraint = @".*";

        /// <summary>
        /// Constraint that is applied to the Password field in the HTML to indicate a non empty value is required.
        /// </summary>
        private const string NonEmptyConstraint = @".+";

        /// <summary>
        /// Gets PasswordConstraint.
        /// </summary>
        /// <value>The password constraint.</value>
        public string PasswordConstraint
        {
            get
            {
                // The controller always sets this flag before rendering, and the unboxing cast
                // throws if it is missing or not a bool.
                var allowEmptyPassword = (bool)ViewData[ExplicitFormsViewConstants.EmptyPasswordAllowedKey];
                // The view puts this pattern on the password field, so a value of ".+" rejects an
                // empty password when zero-length passwords are not allowed.
                return allowEmptyPassword ? EmptyConstraint : NonEmptyConstraint;
            }
        }

        /// <summary>
        /// Gets the username key.
        /// </summary>
        /// <value>The username key.</value>
        public string UsernameKey
        {
            get
            {
                return ExplicitFormsMessages.UsernameLabelKey;
            }
        }

        /// <summary>
        /// Gets the assistive text key.
        /// </summary>
        /// <value>The assistive text key.</value>
        public string AssistiveTextKey
        {
            get
            {
                // Assistive text appears only when the domain field is hidden and there is not
                // exactly one domain, so the user must type the domain into the username. With one
                // domain, or with the domain field shown, it returns null.
                return ((Domains.Length != 1) && !ShowDomainField) ? ExplicitFormsMessages.DomainUserAssistiveTextKey : null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the domain field should be displayed.
        /// </summary>
        /// <value><c>true</c> if [show domain field]; otherwise, <c>false</c>.</value>
        public bool ShowDomainField
        {
            get
            {
                // This is the inverse of the stored flag, and the cast throws if the controller
                // did not set it.
                return !((bool)ViewData[ExplicitFormsViewConstants.HideDomainFieldKey]);
            }
        }
        /// <summary>
        /// Gets a value indicating whether the domain field should be a combo box.
        /// </summary>
        /// <value><c>true</c> if [domain is combo box]; otherwise, <c>false</c>.</value>
        public bool DomainIsComboBox
        {
            get
            {
                // Any configured domain turns the field into a list; with none it stays free text.
                return Domains.Length > 0;
            }
        }

        /// <summary>
        /// Gets Domains.
        /// </summary>
        /// <value>The domains.</value>
        public string[] Domains
        {
            get
            {
                var domains = ViewData[ExplicitFormsViewConstants.DomainsKey] as string[];
                // Missing or wrongly typed view data gives an empty array rather than null, so
                // callers can use Length without checking.
                return domains ?? new string[0];
            }
        }

        /// <summary>
        /// Gets SelectedDomain.
        /// </summary>
        /// <value>The selected domain.</value>
        public string SelectedDomain
        {
            get
            {
                // Let the ASP.NET MVC renderer HTML encode this value - using IHtmlString seems to 
                // interfere with the display of validation errors.
                return (string)ViewData[ExplicitFormsViewConstants.DomainKey];
            }
        }

        /// <summary>
        /// Gets Username.
        /// </summary>
        /// <value>The username.</value>
        public string Username
        {
            get
            {
                // Let the ASP.NET MVC renderer HTML encode this value - using IHtmlString seems to 
                // interfere with the display of validation errors.
                return (string)ViewData[ExplicitFormsViewConstants.UserKey];
            }
        }

        /// <summary>
        /// Gets SaveCredentials.
        /// </summary>
        /// <value>The save credentials.</value>
        public string SaveCredentials
        {
            get
            {
                // Let the ASP.NET MVC renderer HTML encode this value - using IHtmlString seems to 
                // interfere with the display of validation errors.
                return (string)ViewData[ExplicitFormsViewConstants.SaveCredentialsKey];
            }
        }
    }
}
