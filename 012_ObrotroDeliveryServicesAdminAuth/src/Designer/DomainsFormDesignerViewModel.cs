/*
 * Design-time view model for the domains form. It passes null for both the business logic and the
 * message box provider, and fills the restriction list with fixed sample entries so the form shows
 * data in a designer.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Designer
{
    using System.ComponentModel;

    [Localizable(false)]
    class DomainsFormDesignerViewModel: DomainsFormViewModel
    {
        public DomainsFormDesignerViewModel() : base(null, null)
        {
            DomainRestrictionValues.Add("This domain");
            DomainRestrictionValues.Add("That domain");
            DomainRestrictionValues.Add("The other domain");
        }
    }
}
