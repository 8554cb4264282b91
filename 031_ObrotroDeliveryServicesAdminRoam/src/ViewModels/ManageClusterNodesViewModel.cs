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
    /// The manage-appliances dialog: the appliances of an existing classic gateway's cluster.
    /// </summary>
    public class ManageClusterNodesViewModel : RoamingViewModelBase
    {
        private ExtendedGatewayDTO gatewayDTO;

        public ManageClusterNodesViewModel(IMessageBoxProvider messageBoxProvider)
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
                ClusterNodesViewModel = value == null ? null : new ClusterNodesViewModel(value);
            }
        }

        public ClusterNodesViewModel ClusterNodesViewModel { get; private set; }

        protected override void ValidateInternal()
        {
            base.ValidateInternal();
            if (ClusterNodesViewModel != null)
            {
                ClusterNodesViewModel.UpdateIsValidFlags();
                IsValid = ClusterNodesViewModel.IsValid;
                InvalidReason = ClusterNodesViewModel.InvalidReason;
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
            GatewayDTO.ClusterNodes = ClusterNodesViewModel.ClusterNodes.ToList();
            IoC.Resolve<IRoamingBL>().UpdateGateway(GatewayDTO);
        }
    }
}
