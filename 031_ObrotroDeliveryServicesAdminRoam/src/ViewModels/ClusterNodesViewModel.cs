/*
 * Gives a wizard page its own copy of a gateway's appliance list. The constructor copies the
 * gateway's ClusterNodes into an observable collection, and the view binds to that collection and
 * to the selected entry. Validity depends only on how many entries the collection holds. Edits
 * stay in the collection until the owner copies them back, as
 * ManageClusterNodesViewModel.SaveChangesInternal does.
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
    /// The add-gateway wizard's appliances page: the appliances of a classic gateway's cluster.
    /// </summary>
    public class ClusterNodesViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// Starts null, so no appliance is selected when the page opens.
        /// </summary>
        private string selectedClusterNode;

        public ClusterNodesViewModel(ExtendedGatewayDTO gatewayDTO)
        {
            if (gatewayDTO == null)
            {
                throw new ArgumentNullException("gatewayDTO");
            }
            // A gateway with no list gets an empty collection, so the page starts out invalid.
            ClusterNodes = new ObservableCollection<string>(gatewayDTO.ClusterNodes ?? new List<string>());
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageClusterNodes_DisplayName; }
        }

        public ObservableCollection<string> ClusterNodes { get; private set; }

        public string SelectedClusterNode
        {
            get { return selectedClusterNode; }
            set
            {
                // Only a real change raises PropertyChanged, so re-selecting the same entry
                // notifies nothing.
                if (selectedClusterNode != value)
                {
                    selectedClusterNode = value;
                    OnPropertyChanged("SelectedClusterNode");
                }
            }
        }

        public override void OnShow()
        {
        }

        /// <summary>
        /// An appliance deployment needs at least one appliance.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            // With no appliances, IsValid is false and the reason is the required-appliances
            // message; with one or more, the reason is null.
            IsValid = ClusterNodes.Count > 0;
            InvalidReason = IsValid ? null : Resources.ManageClusterNodesVModel_ClusterNodesRequired;
        }

    }
}
