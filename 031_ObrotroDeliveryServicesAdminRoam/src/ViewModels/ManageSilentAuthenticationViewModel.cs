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
    /// The manage-silent-authentication dialog: the silent authentication servers of an existing classic appliance.
    /// </summary>
    public class ManageSilentAuthenticationViewModel : RoamingViewModelBase
    {
        private ExtendedGatewayDTO gatewayDTO;

        public ManageSilentAuthenticationViewModel(IMessageBoxProvider messageBoxProvider)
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
                SilentAuthenticationViewModel = value == null ? null : new SilentAuthenticationViewModel(value);
            }
        }

        public SilentAuthenticationViewModel SilentAuthenticationViewModel { get; private set; }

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
            if (SilentAuthenticationViewModel == null)
            {
                throw new InvalidOperationException(Resources.ManageSilentAuthenticationViewModel_SilentAuthenticationViewModel_must_be_set);
            }
            GatewayDTO.SilentAuthenticationURLs = SilentAuthenticationViewModel.SilentAuthenticationUrls.ToList();
            IoC.Resolve<IRoamingBL>().UpdateGateway(GatewayDTO);
        }
    }
}
