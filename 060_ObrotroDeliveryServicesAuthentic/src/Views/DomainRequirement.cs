/*
 * Binds a forms view control to ExplicitFormsDomain, which carries the domain field's visibility,
 * current value and list of choices.
 */
using System;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views
{
    public class DomainRequirement : FormsViewControlBase<ExplicitFormsDomain>
    {
    }

    public class ExplicitFormsDomain
    {
        #region Data Members

        public bool Visible { get; set; }

        public bool IsComboBox
        {
            get
            {
                // True once at least one domain is listed; Domains must be set before this is
                // read, since a null array throws.
                return Domains.Length > 0;
            }
        }

        public string Value { get; set; }

        public String[] Domains { get; set; }
        #endregion Data Members
    }
}
