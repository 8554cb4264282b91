/*
 * Wraps a gateway DTO as a checkable item for a remote-access view model, copying the DTO's fields
 * over defaults for version and logon type. When a checked change arrives through the property
 * event, the item forwards itself to its parent view model, if one is set, and then raises an
 * IsChecked notification.
 */
using System;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.ViewModels
{
    public class GatewayConfigData : ExtendedGatewayDTO
    {
        public GatewayConfigData() 
            : base()
        {
            // The DTO constructor runs this first, so AccessGatewayVersion is overwritten by the
            // DTO's value while GatewayKnowsLogonType keeps this default.
            this.AccessGatewayVersion = AccessGatewayVersion.Version5x;
            this.GatewayKnowsLogonType = LogonType.UserNameAndPassword;

            // Every instance subscribes here, including DTO-built ones, because both constructors
            // pass through this one.
            this.IsCheckedChangedViaProperty += new EventHandler(GatewayConfigData_IsCheckedChangedViaProperty);
        }

        private void GatewayConfigData_IsCheckedChangedViaProperty(object sender, EventArgs e)
        {
            // With no parent, only the IsChecked notification below is raised.
            if (ParentViewModel != null)
            {
                Logger.TraceInfo("Checked changed notification being published for item: {0}", Name);
                ParentViewModel.OnItemCheckedChanged(this);
            }

            RaisePropertyChanged("IsChecked");
        }

        public GatewayConfigData(GatewayDTO gatewayDTO)
            : this()
        {
            this.ID = gatewayDTO.ID;
            this.Name = gatewayDTO.Name;
            this.Address = gatewayDTO.Address;
            this.AccessGatewayVersion = gatewayDTO.AccessGatewayVersion;
            this.Logon = gatewayDTO.Logon;
            this.SmartCardFallback = gatewayDTO.SmartCardFallback;
            this.Default = gatewayDTO.Default;
            this.ClusterNodes = gatewayDTO.ClusterNodes;
            this.DeploymentType = gatewayDTO.DeploymentType;
            this.RequestTicketTwoSTA = gatewayDTO.RequestTicketTwoSTA;
            this.SecureTicketAuthorityURLs = gatewayDTO.SecureTicketAuthorityURLs;
            this.SessionReliability = gatewayDTO.SessionReliability;
            this.CallbackURL = gatewayDTO.CallbackURL;
            this.SilentAuthenticationURLs = gatewayDTO.SilentAuthenticationURLs;
            this.IPAddress = gatewayDTO.IPAddress;
        }

        /// <summary>
        /// No constructor assigns this, so it stays null until the owner sets it.
        /// </summary>
        public RemoteAccessViewModel ParentViewModel
        {
            get;
            set;
        }
    }
}
