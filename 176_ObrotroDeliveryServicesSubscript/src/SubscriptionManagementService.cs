/*
 * Exposes subscription store management as a WCF service with a single shared instance that takes
 * concurrent calls. The host lifecycle callbacks come first: OnCreated may replace the settings,
 * and OnServiceHostCreated adds the endpoint, applies throttling and, only when settings are
 * enabled, builds the access role. Each contract operation then follows the same path. It checks
 * authorization first, resolves the target subscription store service by its component id through
 * the service locator, and passes the call to that store's ReplicatedSubscriptionManager.
 */
namespace Obrotro.DeliveryServices.SubscriptionsManagement
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.ServiceModel.Description;

    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.SubscriptionsManagement.Contract;
    using Obrotro.DeliveryServices.SubscriptionsStore;
    using Obrotro.DeliveryServices.SubscriptionsStore.Replication;
    using Obrotro.DeliveryServices.Wcf.Configuration;
    using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

    /// <summary>
    /// Subscriptions management service.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple)]
    [ServiceKnownType(typeof(SubscriptionInfoWithUserName))]
    public class SubscriptionManagementService : ISubscriptionsManagement, IWcfServiceControl, IDisposable
    {
        /// <summary>
        /// The settings can be null here, because the startup module passes the result of a
        /// FirstOrDefault lookup; Enabled and OnCreated both handle that case.
        /// </summary>
        public SubscriptionManagementService(ServiceControlSettings serviceControlSettings)
        {
            this.Settings = serviceControlSettings;
        }

        /// <summary>
        /// Authorization role that can access the service.
        /// </summary>
        private Authorizer AccessRole { get; set; }


        /// <summary>
        /// Returns false when no settings were found as well as when they are disabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this.Settings != null && this.Settings.Enabled;
            }
        }

        public ServiceControlSettings Settings { get; private set; }

        public void OnStopping()
        {
            SubscriptionsManagementTracer.Tracer.WriteVerbose("SubscriptionManagementService.OnStopping");
        }

        /// <summary>
        /// Dereferences Settings without a null check, so settings must be present by the time the
        /// host is created. The endpoint is added whether or not the service is enabled, but the
        /// access role is created only when it is enabled.
        /// </summary>
        public void OnServiceHostCreated(ServiceHost host)
        {
            SubscriptionsManagementTracer.Tracer.WriteVerbose(
                "SubscriptionManagementService.OnServiceHostCreated: WCF service is {0} enabled", Settings.Enabled ? "" : " not");

            host.AddServiceEndpoint(typeof(ISubscriptionsManagement), this.Settings.Endpoint.GetBinding(),
                this.Settings.Endpoint.Uri);

            // Keeps server exception details out of the faults returned to clients.
            host.IncludeExceptionDetailInFaults(false);
            host.ApplyThrottling(this.Settings.Endpoint.ThrottlingSettings);

            if (this.Settings.Enabled)
            {
                SubscriptionsManagementTracer.Tracer.WriteVerbose(
                    "SubscriptionManagementService.OnServiceHostCreated: Creating Access Role");
                // Authorize demands this role on every contract call, so this assignment must
                // happen before any operation is served.
                this.AccessRole = new Authorizer(
                    Settings.Endpoint,
                    "serverAdministrators");
            }
        }

        public void OnCreated(ServiceControlSettings serviceControlSettings)
        {
            SubscriptionsManagementTracer.Tracer.WriteVerbose("SubscriptionManagementService.OnCreated");
            // A null argument leaves the settings given to the constructor in place instead of
            // clearing them.
            if (serviceControlSettings == null)
            {
                return;
            }
            Settings = serviceControlSettings;
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// Gets the subscriptions manager for the passed subscriptions store
        /// </summary>
        public ReplicatedSubscriptionManager GetSubscriptionsManager(string storeServiceId)
        {
            // The id is the name of a component registered as IWcfServiceControl; the cast below
            // yields null when that component is not a subscription store service.
            var service = ServiceLocation.GetInstance<IWcfServiceControl>(storeServiceId);
            var storeService = service as SubscriptionStoreServiceService;
            
            if(storeService == null)
            {
                SubscriptionsManagementTracer.Tracer.WriteError("SubscriptionManagementService.GetSubscriptionsManager: Service with id '{0}' does not exist.", storeServiceId);
                throw new InvalidOperationException("The requested service does not exist.");
            }

            // The store service can exist while its manager is not yet created, so this case fails
            // separately.
            if(storeService.SubscriptionsManager == null)
            {
                SubscriptionsManagementTracer.Tracer.WriteError("SubscriptionManagementService.Authorize: The subscriptions manager has not been created");
                throw new InvalidOperationException("The subscriptions manager has not been created");
            }

            return storeService.SubscriptionsManager;
        }

        /// <summary>
        /// Runs before any store lookup in every contract operation, so an unauthorized caller
        /// never reaches a subscription manager.
        /// </summary>
        private void Authorize()
        {
            AuthorizationManagerBase.DemandAuthorizationObject(AccessRole);
            AccessRole.Demand();
        }

        #region Implementation of ISubscriptionsManagement

        /// <summary>
        /// Each operation passes storeServiceRef as the component id for GetSubscriptionsManager,
        /// so an unknown id surfaces as an InvalidOperationException after authorization passes.
        /// </summary>
        public int GetSubscriptionsCount(string storeServiceRef)
        {
            Authorize();
            return GetSubscriptionsManager(storeServiceRef).GetSubscriptionsCount();
        }

        public System.IO.Stream GetAllSubscriptionsKeys(string storeServiceRef)
        {
            Authorize();
            return GetSubscriptionsManager(storeServiceRef).GetAllSubscriptionsKeys();
        }

        public IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(string storeServiceRef, IList<string> subscriptionsKeys)
        {
            Authorize();
            return GetSubscriptionsManager(storeServiceRef).GetSubscriptionsByKeys(subscriptionsKeys);
        }

        /// <summary>
        /// Both adding and updating go through the manager's AddSubscriptions.
        /// </summary>
        public void AddOrUpdateSubscriptions(string storeServiceRef, IList<SubscriptionInfoWithUserName> subscriptions)
        {
            Authorize();
            GetSubscriptionsManager(storeServiceRef).AddSubscriptions(subscriptions);
        }

        /// <summary>
        /// Subscriptions are marked as deleted through the manager rather than removed by this
        /// service.
        /// </summary>
        public void MarkSubscriptionsDeleted(string storeServiceRef, IList<string> subscriptionsKeys)
        {
            Authorize();
            GetSubscriptionsManager(storeServiceRef).MarkSubscriptionsDeleted(subscriptionsKeys);
        }
        #endregion
    }
}
