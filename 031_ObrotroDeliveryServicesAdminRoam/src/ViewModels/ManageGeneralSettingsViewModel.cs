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
    /// The change-settings dialog: an existing gateway's display name, URL, version, deployment mode, logon types, IP address and callback URL, edited on a copy of the gateway.
    /// </summary>
    public class ManageGeneralSettingsViewModel : RoamingViewModelBase
    {
        private ExtendedGatewayDTO gatewayDTO;

        public ManageGeneralSettingsViewModel(IMessageBoxProvider messageBoxProvider)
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
                GeneralSettingsViewModel = value == null ? null : new GeneralSettingsViewModel(value);
            }
        }

        public GeneralSettingsViewModel GeneralSettingsViewModel { get; private set; }

        /// <summary>
        /// The names of the other gateways, which this one may not take.
        /// </summary>
        public List<string> GatewayNamesInUse { get; set; }

        protected override void ValidateInternal()
        {
            base.ValidateInternal();
            if (GatewayDTO != null)
            {
                string invalidReason = GeneralSettingsViewModel.GetInvalidReason(GatewayDTO, GatewayNamesInUse);
                IsValid = invalidReason == null;
                InvalidReason = invalidReason;
            }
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

            IoC.Resolve<IRoamingBL>().UpdateGateway(GatewayDTO);
        }
    }
}
