/*
 * Exposes the replicated subscription store over WCF and passes every remote subscription
 * operation to a ReplicatedSubscriptionManager after an authorization check. The hosting layer
 * drives its lifecycle. OnCreated can replace the control settings. OnServiceHostCreated adds the
 * endpoint, builds the manager from the dictionary settings and, when the settings are enabled,
 * creates the access role. OnStopping stops the manager. Every operation goes through Authorize,
 * which rejects the call when the manager is absent, so operations can only succeed after a
 * manager exists and before Dispose clears it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.SubscriptionsStore.Contract;
using Obrotro.DeliveryServices.SubscriptionsStore.Helpers;
using Obrotro.DeliveryServices.SubscriptionsStore.Replication;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

namespace Obrotro.DeliveryServices.SubscriptionsStore
{
    /// <summary>
    /// One instance serves all callers and calls run concurrently, so the properties below are
    /// shared across threads; this class takes no locks around them.
    /// </summary>
    [ServiceBehavior(
        UseSynchronizationContext = false,
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple
        )]
    public class SubscriptionStoreServiceService : IRemoteSubscriptionsManager, ServiceHosting.WindowsServiceHostingApi.IWcfServiceControl, IDisposable
    {
        /// <summary>
        /// Takes an already built manager and reuses its dictionary settings, so a later
        /// OnServiceHostCreated builds a new manager from those same settings and replaces this
        /// one.
        /// </summary>
        public SubscriptionStoreServiceService(string storeName, ReplicatedSubscriptionManager replicatedSubscriptionsManager, ServiceControlSettings serviceControlSettings)
        {
            if (replicatedSubscriptionsManager == null)
            {
                throw new ArgumentNullException("replicatedSubscriptionsManager");
            }
            this.SubscriptionsManager = replicatedSubscriptionsManager;
            this.PersistentDictionarySettings = this.SubscriptionsManager.Settings;
            this.Settings = serviceControlSettings;
            this.StoreName = storeName;
        }
        /// <summary>
        /// Stores only the settings; the manager stays null until OnServiceHostCreated creates it,
        /// and until then Authorize refuses every operation.
        /// </summary>
        public SubscriptionStoreServiceService(string storeName, PersistentDictionarySettings persistentDictionarySettings, ServiceControlSettings serviceControlSettings)
        {
            if (persistentDictionarySettings == null)
            {
                throw new ArgumentNullException("persistentDictionarySettings");
            }

            this.PersistentDictionarySettings = persistentDictionarySettings;
            this.Settings = serviceControlSettings;
            this.StoreName = storeName;
        }
        /// <summary>
        /// Name handed to ReplicatedSubscriptionManager when OnServiceHostCreated builds it.
        /// </summary>
        private string StoreName { get; set; }
        /// <summary>
        /// Set only in OnServiceHostCreated, and only when the settings are enabled; otherwise it
        /// stays null.
        /// </summary>
        private Authorizer AccessRole { get; set; }
        private PersistentDictionarySettings PersistentDictionarySettings { get; set; }
        /// <summary>
        /// Replaced in OnServiceHostCreated and set to null by Dispose; OnStopping and Authorize
        /// both check it for null.
        /// </summary>
        public ReplicatedSubscriptionManager SubscriptionsManager { get; private set; }
        /// <summary>
        /// Guard at the top of every remote operation. The access role demand runs first, then the
        /// null-manager check. A caller who passes authorization before OnServiceHostCreated or
        /// after Dispose gets InvalidOperationException instead of a NullReferenceException from
        /// the delegated call.
        /// </summary>
        private void Authorize()
        {
            AuthorizationManagerBase.DemandAuthorizationObject(AccessRole);
            AccessRole.Demand();
            if (this.SubscriptionsManager == null)
            {
                SubscriptionsStoreTracer.Tracer.WriteError("SubscriptionStoreServiceService.Authorize: The subscriptions manager has not been created");
                throw new InvalidOperationException("The subscriptions manager has not been created");
            }
        }

        #region IDisposable Members

        /// <summary>
        /// The finalizer path passes false, so Dispose(bool) releases nothing; only an explicit
        /// Dispose releases the manager.
        /// </summary>
        ~SubscriptionStoreServiceService()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Once the manager has been released explicitly, no finalizer run is needed.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing == true && this.SubscriptionsManager != null)
            {
                this.SubscriptionsManager.Dispose();
                // Clearing the reference makes a repeated Dispose a no-op, makes later operations
                // fail in Authorize, and makes OnStopping return early.
                this.SubscriptionsManager = null;
            }
        }

        #endregion

        #region IRemoteSubscriptionsManager Members

        /// <summary>
        /// Saves changes into the data store.
        /// </summary>
        public void SaveChanges()
        {
            // Only the authorization check runs, so the call succeeds or fails purely on access
            // and on whether a manager exists.
            this.Authorize();
        }

        /// <summary>
        /// Gets all user subscriptions.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <returns>A list of user subscriptions.</returns>
        public IList<SubscriptionInfo> GetSubscriptions(string userName)
        {
            this.Authorize();
            return this.SubscriptionsManager.GetSubscriptions(userName);
        }

        public int GetSubscriptionsCount()
        {
            Authorize();
            // Like the other operations, it authorizes and then returns the manager's count
            // unchanged.
            return SubscriptionsManager.GetSubscriptionsCount();
        }

        /// <summary>
        /// Gets list of all subscriptions Keys from the DB.
        /// </summary>
        /// <returns>List of all subscriptions.</returns>
        public Stream GetAllSubscriptionsKeys()
        {
            this.Authorize();
            // Returns the manager's stream as is; this class neither reads nor disposes it.
            return this.SubscriptionsManager.GetAllSubscriptionsKeys();
        }

        /// <summary>
        /// Gets list of all subscriptions that updated after some time.
        /// </summary>
        /// <returns>List of all subscriptions.</returns>
        public Stream GetAllSubscriptionsKeysUpdatedSince(DateTime lastUpdated)
        {
            this.Authorize();
            // The cutoff time is passed through unchanged to the manager.
            return this.SubscriptionsManager.GetAllSubscriptionsKeysUpdatedSince(lastUpdated);
        }

        /// <summary>
        /// Gets subscriptions by their keys
        /// </summary>
        /// <param name="subscriptionKeys">Subscription keys</param>
        /// <returns>List of Subscription Info which includes subscription id, resource id</returns>
        public IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(IList<string> subscriptionKeys)
        {
            this.Authorize();
            return this.SubscriptionsManager.GetSubscriptionsByKeys(subscriptionKeys);
        }

        /// <summary>
        /// Get subscription by id
        /// </summary>
        /// <param name="subscriptionIds">subscription identifier</param>
        /// <returns>subscriptions</returns>
        public IList<SubscriptionInfo> GetSubscriptionsById(IEnumerable<string> subscriptionIds)
        {
            this.Authorize();
            // Resolves by subscription id through the manager's GetSubscriptions overload that
            // takes a sequence, not the one that takes a user name.
            return this.SubscriptionsManager.GetSubscriptions(subscriptionIds);
        }

        /// <summary>
        /// Gets user's subscription.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="resourceId">Resource id.</param>
        /// <returns>A subscription.</returns>
        public SubscriptionInfo GetSubscription(string userName, string resourceId)
        {
            this.Authorize();
            return this.SubscriptionsManager.GetSubscription(userName, resourceId);
        }

        /// <summary>
        /// Add a user subscription.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="resourceId">Resource id.</param>
        /// <param name="status">Status.</param>
        /// <param name="properties">List of properties.</param>
        /// <returns>The subscription that has been added.</returns>
        public SubscriptionInfo AddSubscription(string userName, string resourceId, string status, SubscriptionProperties properties)
        {
            this.Authorize();
            return this.SubscriptionsManager.AddSubscription(userName, resourceId, status, properties);
        }

        /// <summary>
        /// Adds or Updates multiple subscriptions
        /// </summary>
        /// <param name="subscriptions">List of subscriptions</param>
        public void AddOrUpdateSubscriptions(IList<SubscriptionInfoWithUserName> subscriptions)
        {
            this.Authorize();
            // The add-or-update contract maps onto the manager's AddSubscriptions, and the list is
            // passed unchanged.
            this.SubscriptionsManager.AddSubscriptions(subscriptions);
        }

        /// <summary>
        /// Marks the Subscriptions as deleted
        /// </summary>
        /// <param name="subscriptionsKeys">Keys of the subscription to be marked deleted</param>
        public void MarkSubscriptionsDeleted(IList<string> subscriptionsKeys)
        {
            this.Authorize();
            this.SubscriptionsManager.MarkSubscriptionsDeleted(subscriptionsKeys);
        }

        /// <summary>
        /// Remove a user subscription.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="resourceId">Resource id.</param>
        /// <returns></returns>
        public OperationResult RemoveSubscription(string userName, string resourceId)
        {
            this.Authorize();
            return this.SubscriptionsManager.RemoveSubscription(userName, resourceId);
        }

        /// <summary>
        /// Update a user subscription.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="resourceId">Resource id.</param>
        /// <param name="updateData">Subscription update data.</param>
        public OperationResult UpdateSubscription(string userName, string resourceId, SubscriptionUpdateData updateData)
        {
            this.Authorize();
            return this.SubscriptionsManager.UpdateSubscription(userName, resourceId, updateData);
        }

        /// <summary>
        /// Update subscription using the subscription id
        /// </summary>
        /// <param name="subscriptionId"></param>
        /// <param name="updateData"></param>
        /// <returns></returns>
        public OperationResult UpdateSubscriptionById(string subscriptionId, SubscriptionUpdateData updateData)
        {
            this.Authorize();
            // Uses the manager's UpdateSubscription overload that takes a subscription id instead
            // of a user name and resource id.
            return this.SubscriptionsManager.UpdateSubscription(subscriptionId, updateData);
        }

        #endregion

        #region IWcfServiceControl Members

        public bool Enabled
        {
            get
            {
                // Returns false when no settings have been supplied, so a null Settings never
                // throws here.
                return (Settings != null) && Settings.Enabled;
            }
        }

        public ServiceControlSettings Settings { get; private set; }

        public void OnStopping()
        {
            // Does nothing if the manager was never created or has already been disposed.
            if (SubscriptionsManager == null)
                return;
            SubscriptionsStoreTracer.Tracer.WriteVerbose("SubscriptionStoreServiceService.OnStopping");
            SubscriptionsManager.Stop();
        }

        /// <summary>
        /// Order matters here. The endpoint, fault and throttling setup reads Settings.Endpoint.
        /// The manager is then rebuilt from StoreName and PersistentDictionarySettings, replacing
        /// any manager passed to the constructor. The access role is created last, and only for
        /// enabled settings.
        /// </summary>
        public void OnServiceHostCreated(ServiceHost host)
        {
            SubscriptionsStoreTracer.Tracer.WriteVerbose("SubscriptionStoreServiceService.OnServiceHostCreated: WCF service is{0} enabled", Settings.Enabled ? string.Empty : " not");
            host.AddServiceEndpoint(typeof(IRemoteSubscriptionsManager), this.Settings.Endpoint.GetBinding(), this.Settings.Endpoint.Uri);
            // Exception details are kept out of the faults returned to clients.
            host.IncludeExceptionDetailInFaults(false);
            host.ApplyThrottling(this.Settings.Endpoint.ThrottlingSettings);
            SubscriptionsManager = new ReplicatedSubscriptionManager(this.StoreName, this.PersistentDictionarySettings);
            // When the settings are disabled, AccessRole is left unset, and Authorize passes that
            // unset value to DemandAuthorizationObject.
            if (this.Settings.Enabled)
            {
                // Create the authorization role, based on the current endpoint configuration
                SubscriptionsStoreTracer.Tracer.WriteVerbose("SubscriptionStoreServiceService.OnServiceHostCreated: Creating Access Role");
                this.AccessRole = new Authorizer(this.Settings.Endpoint, @"accessSubscriptionStore");
            }
        }

        public void OnCreated(ServiceControlSettings serviceControlSettings)
        {
            SubscriptionsStoreTracer.Tracer.WriteVerbose("SubscriptionStoreServiceService.OnCreated");
            // A null argument is ignored, which keeps the settings passed to the constructor.
            if (serviceControlSettings == null)
                return;
            this.Settings = serviceControlSettings;
        }

        #endregion
    }
}
