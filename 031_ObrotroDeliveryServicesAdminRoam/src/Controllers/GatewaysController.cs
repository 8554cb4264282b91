/*
 * Loads the gateway list from the roaming business layer, wraps each gateway in an
 * ExtendedGatewayDTO and publishes the result through the event aggregator. A refresh first
 * publishes a started event, then either a changed event carrying the list or, on any exception, a
 * failed event. The AG passthrough flag on the shared view model is re-read on every refresh and
 * after every enable request. That flag is true only when AuthSiteSummary has been set and the
 * passthrough is deployed and enabled for its IIS site.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.CoreUtilities;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Controllers
{
    #region Controllers

    /// <summary>
    /// Controls all interaction between the View and the Model.
    /// </summary>
    public class GatewaysController
    {
        #region Fields

        /// <summary>
        /// Stays null until RoamingBL is first read, and then caches the resolved instance.
        /// </summary>
        private IRoamingBL roamingBL;

        #endregion

        #region Constructors

        public GatewaysController()
        {
            GatewaysViewModel = IoC.Resolve<GatewaysViewModel>();
            EventAggregator = IoC.Resolve<IEventAggregator>();
        }

        #endregion

        internal bool AGPassthroughIsDeployedAndEnabled
        {
            get
            {
                // Reports false rather than throwing when no view model was resolved.
                Logger.TraceInfo("get AGPassthroughIsDeployedAndEnabled: {0}", GatewaysViewModel != null && GatewaysViewModel.IsAGPassthroughEnabled);
                return GatewaysViewModel != null && GatewaysViewModel.IsAGPassthroughEnabled;
            }
            set
            {
                Logger.TraceInfo("Set AGPassthroughIsDeployedAndEnabled: {0}", value);
                // Without a view model the value is only logged and then lost.
                if (GatewaysViewModel != null)
                {
                    GatewaysViewModel.IsAGPassthroughEnabled = value;
                }
                else
                {
                    Logger.TraceInfo("GatewaysViewModel is null");
                }
            }
        }

        internal void EnsureAGPassthroughDeployedAndEnabled()
        {
            // AuthSiteSummary is dereferenced here without a null check, so it must be set before
            // this call. The flag is then read back, so the view model shows the actual state
            // rather than the requested one.
            AGPassthrough.EnsureDeployedAndEnabled(AuthSiteSummary.IISSiteDetails);
            GetIsAGPassthroughEnabled();
        }

        GatewaysViewModel GatewaysViewModel { get; set; }

        internal IRoamingBL RoamingBL
        {
            // Resolved on first access, so later calls reuse the same business-layer instance.
            get { return roamingBL ?? (roamingBL = IoC.Resolve<IRoamingBL>()); }
        }

        IEventAggregator EventAggregator { get; set; }
        public AuthenticationSiteSummary AuthSiteSummary { get; set; }

        #region Service methods

        /// <summary>
        /// Wrapper method which tries to fetch and load Gateways.
        /// If any exception occurs while doing so, the error is trapped and the UI notified through event.
        /// </summary>
        public void RefreshGatewaysList()
        {
            Logger.TraceInfo("RefreshGatewaysListImpl called");
            // This separately resolved aggregator is used only on the error path below.
            IEventAggregator eventAgg = IoC.Resolve<IEventAggregator>();
            try
            {
                // raise the event that we've started refreshing Gateways. 
                EventAggregator.GetEvent<ServiceRefreshStartedEvent>().Publish(new ServiceRefreshEventArgs("Gateways"));

                // ToList materialises the gateways once, so the same list is both logged and
                // published. A null result from GetGateways makes Select throw, which is handled
                // by the catch block.
                List<ExtendedGatewayDTO> gateways = RoamingBL.GetGateways().Select(gw => new ExtendedGatewayDTO(gw)).ToList();

                if (!gateways.IsNullOrEmpty())
                {
                    gateways.ForEach(gw => Logger.TraceInfo("Gateway Found: [Name: {0}] [Address: {1}]", gw.Name, gw.Address));
                }
                else
                {
                    Logger.TraceInfo("No gateways Found.");
                }

                // The flag is updated before the changed event, so the view model is already
                // current when that event is published.
                GetIsAGPassthroughEnabled();

                // update any service interested parties 
                RaiseServiceChangedEvent(gateways);
            }
            catch (Exception e)
            {
                // A failure at any step, including after the started event was published, ends in
                // a failed event instead of a changed event.
                Logger.LogException(e, Resources.Error_GatewaysController_GatewaysRefresh);

                RaiseErrorEvent(eventAgg, e);
            }
        }



        void GetIsAGPassthroughEnabled()
        {
            // Short-circuits to false when AuthSiteSummary is null, without querying the IIS site.
            AGPassthroughIsDeployedAndEnabled = AuthSiteSummary != null && AGPassthrough.IsDeployedAndEnabled(AuthSiteSummary.IISSiteDetails);
        }

        /// <summary>
        /// Called to raise ServiceRefreshFailedEvent on UI Event Channel.
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="e"> </param>
        static void RaiseErrorEvent(IEventAggregator eventAggregator, Exception e)
        {
            // Uses the same "Gateways" key as the started and changed events.
            eventAggregator.GetEvent<ServiceRefreshFailedEvent>().Publish(new ServiceRefreshEventArgs("Gateways", e));
        }

        ///<summary>
        ///Called to raise Refreshevent on UI Event Channel.
        ///</summary>
        /// <param name = "gateways"></param>
        void RaiseServiceChangedEvent(List<ExtendedGatewayDTO> gateways)
        {
            EventAggregator.GetEvent<ServiceChangedNotificationEvent>().Publish(new ServiceChangedEventArgs("Gateways", gateways));
        }

        #endregion Service methods

    }

    #endregion
}
