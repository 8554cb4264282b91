using System;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains
{
    /// <summary>
    /// Edits a single domain name for the add and edit commands. It only validates; the calling
    /// command writes the result into the parent lists.
    /// </summary>
    public class AddEditDomainViewModel : DialogViewModelBase
    {
        private string domainName;
        private string initialValue;


        public AddEditDomainViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            DomainName = string.Empty;
        }

        public string InitialValue
        {
            get { return initialValue; }
            set
            {
                if (initialValue != value)
                {
                    initialValue = value;
                    DomainName = initialValue;
                }
            }
        }

        public string DomainName
        {
            get { return domainName; }
            set
            {
                // Surrounding whitespace is always dropped, so "  a.com " is stored as "a.com". A
                // null value would throw here.
                string trimmed = value.Trim();
                if (domainName == trimmed)
                {
                    return; //Suppresses clearing of DomainName when the screen is loaded thus ensuring that the error message disappears only when the user modifies the text
                }
                
                domainName = trimmed;
                InvokePropertyChanged("DomainName");
            }
        }

        protected override void ValidateInternal()
        {
            var validator = new UrlValidator {ForceEmptyPath = true};
            
            if (string.IsNullOrEmpty(DomainName) || validator.Validate("http://" + DomainName) != UrlValidatorResultCode.Valid)
            {
                IsValid = false;
                InvalidReason = Properties.Resources.DomainForm_ValidateInternal_Enter_a_valid_domain;
                return;
            }

            // Duplicates are matched ignoring case. A name equal to InitialValue is allowed, so an
            // edit can keep the name or change only its case.
            if (string.Compare(InitialValue, DomainName, StringComparison.OrdinalIgnoreCase) != 0 && DomainsViewModel.Items.Any(d => string.Compare(d, DomainName, StringComparison.OrdinalIgnoreCase) == 0)){
                IsValid = false;
                InvalidReason = Properties.Resources.DomainForm_ValidateInternal_The_domain_you_have_specified_is_already_in_the_servers_list;
                return;
            }

            IsValid = true;
            InvalidReason = null;
        }

        protected override void SaveChangesInternal()
        {
            //// Do Nothing
            //// Since we have previous behaviour where pressing Ok then Cancel, the changes where sitll persisted anyway
            //// we are not going to add a confirm / no to persist the changes.
            //// They are already added to the parrent
        }

        public virtual DomainsFormViewModel DomainsViewModel { get; set; }

        public string DomainCaption
        {
            get
            {
                // An empty InitialValue means add mode, which selects the caption.
                return string.IsNullOrEmpty(InitialValue) ? Properties.Resources.AddDomainForm_Domain_Name : Properties.Resources.EditDomainForm_Domain_Name;
            }
        }
    }
}
