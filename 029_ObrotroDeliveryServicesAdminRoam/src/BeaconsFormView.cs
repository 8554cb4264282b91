namespace Obrotro.DeliveryServices.Admin.Roaming.Beacons
{
    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Microsoft.ManagementConsole;
    using System.Collections.Generic;

    /// <summary>
    /// Form view for beacons.
    /// </summary>
    class BeaconsFormView : PluggableScopeNodeViewBase
    {
        /// <summary>
        /// Setup event and subscribe for displaypane events.
        /// Must be implemented by all Forms that want to get the displaypane events.
        /// </summary>
        protected override void InitializeView()
        {
            // Subscribing comes before the refresh so the changed event it publishes reaches this
            // view and sets Context.
            EventAggregator.GetEvent<BeaconsChangedEvent>().Subscribe(OnBeaconsChanged);

            BeaconsController.RefreshBeacons();
        }

        /// <summary>
        /// Handles the BeaconsChanged event
        /// </summary>
        /// <param name="beaconsSummary">Beacons wrapper.</param>
        private void OnBeaconsChanged(BeaconsSummary beaconsSummary)
        {
            Context = beaconsSummary;
        }

        /// <summary>
        /// Derived classes need to implement this to supply the view actions for their ScopeNodeBase
        /// Tasks (like Add..., Remove..., Security..., Properties..., for example)
        /// </summary>
        /// <returns>IList of ActionsPaneItemWrapper</returns>
        protected override IList<ActionsPaneItemWrapper> GetViewActions()
        {
            // A null Context only means no changed event has arrived yet; the view offers no
            // actions either way.
            if (Context == null)
            {
                Logger.TraceInfo("Store changed to null");
            }

            var actions = new List<ActionsPaneItemWrapper>();

            return actions;
        }
    }
}
