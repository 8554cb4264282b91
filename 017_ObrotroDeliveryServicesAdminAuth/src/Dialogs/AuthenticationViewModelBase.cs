/*
 * Base for authentication dialog view models, holding the authentication service and the site
 * being edited. UpdateProtocolsFormViewModel calls the base SetAuthenticationService first, so
 * SiteSummary is set before it reads IISSiteDetails.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

namespace Obrotro.DeliveryServices.Admin.Authentication.Dialogs
{
    public abstract class AuthenticationViewModelBase : DialogViewModelBase
    {
        protected IAuthenticationBL AuthenticationBL { get; set; }
        protected internal AuthenticationSiteSummary SiteSummary { get; set; }

        protected AuthenticationViewModelBase(IAuthenticationBL authenticationBL, IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            this.AuthenticationBL = authenticationBL;
        }

        public virtual void SetAuthenticationService(AuthenticationSiteSummary service)
        {
            this.SiteSummary = service;
        }
    }
}
