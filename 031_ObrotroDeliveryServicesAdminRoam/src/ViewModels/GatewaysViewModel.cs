/*
 * Holds the gateways node's list of gateways, the selected gateway and the pass-through flag.
 * SetGateways refills the list on the dispatcher's thread when a Dispatcher is set, and the
 * selection is then carried over to the new entries. Each change of selection is raised to
 * bindings and published on the event aggregator, so other views follow it. IsForMe hands the
 * choice of which service events concern this node to AdminConsoleServices.IsForGateways.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels
{
    /// <summary>
    /// The gateways node's view: the configured gateways, the selected one (whose actions the
    /// view offers) and whether pass-through from the gateway is enabled for authentication.
    /// </summary>
    public class GatewaysViewModel : PluggableScopeNodeViewModelBase
    {
        /// <summary>
        /// The collection is never replaced, only cleared and refilled, so anything bound to
        /// Gateways stays attached to the same instance.
        /// </summary>
        private readonly ObservableCollection<ExtendedGatewayDTO> gateways = new ObservableCollection<ExtendedGatewayDTO>();

        private ExtendedGatewayDTO selectedGateway;

        private bool isAGPassthroughEnabled;

        /// <summary>
        /// When null, SetGateways runs on the caller's thread. When set, Invoke blocks the caller
        /// until the update has run on the dispatcher's thread.
        /// </summary>
        internal Dispatcher Dispatcher { get; set; }

        public ObservableCollection<ExtendedGatewayDTO> Gateways
        {
            get { return gateways; }
        }

        /// <summary>
        /// Setting another gateway tells the views through GatewaySelectionChangedEvent.
        /// </summary>
        public ExtendedGatewayDTO SelectedGateway
        {
            get { return selectedGateway; }
            set
            {
                // Assigning the value already held raises no notification and publishes no event.
                // A null selection, as after an empty refresh, is published like any other.
                if (selectedGateway != value)
                {
                    selectedGateway = value;
                    RaisePropertyChanged("SelectedGateway");
                    EventAggregator.GetEvent<GatewaySelectionChangedEvent>().Publish(value);
                }
            }
        }

        public bool IsAGPassthroughEnabled
        {
            get { return isAGPassthroughEnabled; }
            set
            {
                if (isAGPassthroughEnabled != value)
                {
                    isAGPassthroughEnabled = value;
                    RaisePropertyChanged("IsAGPassthroughEnabled");
                }
            }
        }

        /// <summary>
        /// Replaces the list on the view's thread. The newly created gateway, if named, becomes
        /// the selection; otherwise the gateway selected before (by id) stays selected.
        /// </summary>
        public void SetGateways(List<ExtendedGatewayDTO> gatewaysList, string newlyCreatedGatewayName)
        {
            if (Dispatcher != null)
            {
                Dispatcher.Invoke(new Action(() => SetGatewaysImpl(gatewaysList, newlyCreatedGatewayName)));
            }
            else
            {
                SetGatewaysImpl(gatewaysList, newlyCreatedGatewayName);
            }
        }

        protected override bool IsForMe(ServiceEventArgs eventArgs)
        {
            return AdminConsoleServices.IsForGateways(eventArgs);
        }

        private void SetGatewaysImpl(List<ExtendedGatewayDTO> gatewaysList, string newlyCreatedGatewayName)
        {
            // The new list holds new objects, so the earlier selection is found again by its ID,
            // not by reference; the ID is taken before the list is cleared.
            string previousId = selectedGateway == null ? null : selectedGateway.ID;
            gateways.Clear();
            if (gatewaysList != null)
            {
                gatewaysList.ForEach(gateways.Add);
            }
            Logger.TraceInfo("GatewaysViewModel.SetGateways: {0} gateways", gateways.Count);

            // With newlyCreatedGatewayName "GW2", the gateway named GW2 is chosen. With a null or
            // empty name, the gateway whose ID matches the earlier selection is chosen. If nothing
            // matches, the first gateway is used, and with an empty list the selection becomes
            // null.
            ExtendedGatewayDTO selection = string.IsNullOrEmpty(newlyCreatedGatewayName)
                ? gateways.FirstOrDefault(gateway => gateway.ID == previousId)
                : gateways.FirstOrDefault(gateway => gateway.Name == newlyCreatedGatewayName);
            SelectedGateway = selection ?? gateways.FirstOrDefault();

            // A completed refresh ends the loading state and drops any earlier refresh error.
            IsLoading = false;
            RefreshErrorViewModel = null;
        }
    }
}
