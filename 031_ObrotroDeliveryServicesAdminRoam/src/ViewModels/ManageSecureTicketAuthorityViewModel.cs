using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Roaming.Common.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels
{
    /// <summary>
    /// The manage-ticket-authorities dialog: an existing gateway's secure ticket authority URLs and options.
    /// </summary>
    public class ManageSecureTicketAuthorityViewModel : RoamingViewModelBase
    {
        private ExtendedGatewayDTO gatewayDTO;

        public ManageSecureTicketAuthorityViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
        }

        /// <summary>
        /// The gateway to edit; setting it starts the page's lists from the gateway's.
        /// </summary>
        public ExtendedGatewayDTO GatewayDTO
        {
            get { return gatewayDTO; }
            set
            {
                gatewayDTO = value;
                SecureTicketAuthorityViewModel = value == null ? null : new SecureTicketAuthorityViewModel(value);
            }
        }

        public SecureTicketAuthorityViewModel SecureTicketAuthorityViewModel { get; private set; }

        protected override void ValidateInternal()
        {
            base.ValidateInternal();

        }

        /// <summary>
        /// Writes the edited settings to the gateway and the gateway to the roaming configuration.
        /// </summary>
        protected override void SaveChangesInternal()
        {
            if (GatewayDTO == null)
            {
                throw new InvalidOperationException(Resources.ManageSilentAuthenticationViewModel_GatewayDTO_must_be_set);
            }
            GatewayDTO.SecureTicketAuthorityURLs = SecureTicketAuthorityViewModel.SecureTicketAuthorityUrls.ToList();
            GatewayDTO.SessionReliability = SecureTicketAuthorityViewModel.SessionReliability;
            GatewayDTO.RequestTicketTwoSTA = SecureTicketAuthorityViewModel.RequestTicketTwoSTA;
            IoC.Resolve<IRoamingBL>().UpdateGateway(GatewayDTO);
        }
    }
}
