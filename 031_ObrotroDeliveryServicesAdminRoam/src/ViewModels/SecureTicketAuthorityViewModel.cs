/*
 * Gives the ticket authority page its own copy of the gateway's ticket authority URLs and its two
 * flags, taken when the page is constructed. Edits stay on the page until the owner writes them
 * back, as ManageSecureTicketAuthorityViewModel.SaveChangesInternal does. The page reports itself
 * valid whatever it holds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels
{
    /// <summary>
    /// The add-gateway wizard's ticket authority page: the gateway's secure ticket authority URLs, session reliability and whether tickets come from two authorities.
    /// </summary>
    public class SecureTicketAuthorityViewModel : WizardPageViewModelBase
    {
        private string selectedSecureTicketAuthorityUrl;

        public SecureTicketAuthorityViewModel(ExtendedGatewayDTO gatewayDTO)
        {
            if (gatewayDTO == null)
            {
                throw new ArgumentNullException("gatewayDTO");
            }
            // A null URL list becomes an empty collection, so bindings and the later ToList never
            // see null.
            SecureTicketAuthorityUrls = new ObservableCollection<string>(gatewayDTO.SecureTicketAuthorityURLs ?? new List<string>());
            SessionReliability = gatewayDTO.SessionReliability;
            RequestTicketTwoSTA = gatewayDTO.RequestTicketTwoSTA;
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageSecureTicketAuthority_DisplayName; }
        }

        public ObservableCollection<string> SecureTicketAuthorityUrls { get; private set; }

        public string SelectedSecureTicketAuthorityUrl
        {
            get { return selectedSecureTicketAuthorityUrl; }
            set
            {
                // Only a real change raises PropertyChanged.
                if (selectedSecureTicketAuthorityUrl != value)
                {
                    selectedSecureTicketAuthorityUrl = value;
                    OnPropertyChanged("SelectedSecureTicketAuthorityUrl");
                }
            }
        }

        /// <summary>
        /// These are plain auto-properties and raise no change notification, so the view sees only
        /// their values at binding time.
        /// </summary>
        public bool SessionReliability { get; set; }

        public bool RequestTicketTwoSTA { get; set; }

        public override void OnShow()
        {
        }

        public override void UpdateIsValidFlags()
        {
            // Always valid, even with no ticket authority URLs.
            IsValid = true;
        }
    }
}
