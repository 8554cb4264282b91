/*
 * Keeps legacy PNA support settings in step with store lifecycle events in the admin console.
 * InitializeExtension registers and resolves one shared legacy support BL, then subscribes three
 * handlers on the event aggregator. Creating a store enables PNA support on it and may make it the
 * site's default. Removing the store that is the default clears the default. An authentication
 * service change pushes one password-change option to every PNA store. The default store is
 * recognised by comparing config URLs built by LegacySupportUtilities, and the grid, action and
 * refresh hooks are left empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.LegacySupport.PowerShell;
using Obrotro.DeliveryServices.Admin.LegacySupport.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Stores;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Model.Events;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.LegacySupportExtension.Properties;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;

namespace Obrotro.DeliveryServices.Admin.LegacySupportExtension
{
    [PluggableScopeNodeExtension]
    public class LegacySupportExtension : IPluggableScopeNodeExtension
    {
        /// <summary>
        /// Assigned in InitializeExtension before any subscription is made, so every handler finds
        /// it set.
        /// </summary>
        private ILegacySupportBL legacySupportBL;
        /// <summary>
        /// Cast from the node passed to InitializeExtension, which throws InvalidCastException if
        /// that node is not a StoresNode; OnAuthenticationSiteChanged reads its Stores list.
        /// </summary>
        private StoresNode storesNode;

        public void InitializeExtension(IPluggableScopeNode scopeNode)
        {
            Logger.TraceInfo("Initializing Legacy Support extension");
            storesNode = (StoresNode)scopeNode;

            // The container-controlled lifetime makes every resolve of ILegacySupportBL return
            // this same instance.
            IoC.RegisterType<ILegacySupportBL, LegacySupportBL>(new ContainerControlledLifetimeManager());
            legacySupportBL = IoC.Resolve<ILegacySupportBL>();

            var eventAggregator = IoC.Resolve<IEventAggregator>();

            // Only events that AdminConsoleServices.IsForAuthentication accepts reach the handler,
            // which runs on the publisher's thread; the false argument keeps only a weak reference
            // to the subscriber.
            eventAggregator.GetEvent<ServiceChangedNotificationEvent>().Subscribe(OnAuthenticationSiteChanged, ThreadOption.PublisherThread, false, args => AdminConsoleServices.IsForAuthentication(args));
            // The always-true filters let every store creation and removal through.
            eventAggregator.GetEvent<StoreCreatedEvent>().Subscribe(OnStoreCreated, ThreadOption.PublisherThread, false, args => true);
            eventAggregator.GetEvent<StoreRemovedEvent>().Subscribe(OnStoreRemoved, ThreadOption.PublisherThread, false, args => true);
        }

        /// <summary>
        /// Clears the site's default PNA store only when it points at the removed store. Only the
        /// clear step is guarded: a failure there is traced and swallowed, while an exception from
        /// reading the default URL reaches the publisher.
        /// </summary>
        private void OnStoreRemoved(StoreSiteSummary removedStoreSummary)
        {
            string removedStoreName = removedStoreSummary.IISSiteDetails.FriendlyName;
            long siteId = removedStoreSummary.IISSiteDetails.Id;

            Logger.TraceInfo("Legacy Support: Called OnStoreRemoved for store named: '{0}'", removedStoreName);

            string currentDefaultConfigUrl = legacySupportBL.GetDefaultPnaConfigUrl(siteId);

            // Ordinal string equality. Example: removed store Url "/Store" gives
            // "/Store/PNAgent/config.xml", and the default is cleared only if it equals that
            // exactly. A null default never matches, since concatenation never yields null.
            bool isRemovedStoreTheDefaultLegacySupportStore = currentDefaultConfigUrl == LegacySupportUtilities.GetPnaConfigUrlFromStore(removedStoreSummary);
            Logger.TraceInfo("Legacy Support: Is the removed store '{0}' the default legacy store? {1} (current default config url: {2})", removedStoreName, isRemovedStoreTheDefaultLegacySupportStore, currentDefaultConfigUrl);
            if (isRemovedStoreTheDefaultLegacySupportStore)
            {
                try
                {
                    legacySupportBL.ClearDefaultPnaStore(siteId);

                    Logger.TraceInfo("Legacy Support: The default store for legacy support ({0}) has been removed.", removedStoreName);
                }
                catch (Exception ex)
                {
                    Logger.TraceException(ex, "Legacy Support: Failed to remove the default store for legacy support {0}", removedStoreName);
                }
            }
        }

        /// <summary>
        /// Enables PNA support on the new store, then makes it the site's default only when it is
        /// the sole store and no listed store owns the current default URL.
        /// </summary>
        private void OnStoreCreated(StoreSiteSummary newStoreSummary)
        {
            string newStoreName = newStoreSummary.IISSiteDetails.FriendlyName;

            Logger.TraceInfo("Legacy Support: Called OnStoreCreated for store named: '{0}'", newStoreName);

            // enable pna support on the newly created store
            bool allowUserToChangeExpiredPassword = LegacySupportUtilities.GetAllowUserToChangeExpiredPassword(newStoreSummary.IISSiteDetails);
            // Not inside the try, so a failure here propagates and skips the default-store step.
            legacySupportBL.EnablePnaSupport(newStoreSummary.IISSiteDetails, allowUserToChangeExpiredPassword);

            // check if we should make this store to the default for legacy support
            long siteId = newStoreSummary.IISSiteDetails.Id;

            // The count check below treats a list of exactly one store as the new store being the
            // only one.
            var stores = IoC.Resolve<IStoresBL>().GetStores();
            
            string pnaRedirectConfigUrl = legacySupportBL.GetDefaultPnaConfigUrl(siteId);
            // A null or empty default URL, or one that matches no listed store's config URL, is
            // treated as having no default store.
            StoreSiteSummary defaultPnaStore = string.IsNullOrEmpty(pnaRedirectConfigUrl)
                                                   ? null
                                                   : stores.FirstOrDefault(store => pnaRedirectConfigUrl.Equals(LegacySupportUtilities.GetPnaConfigUrlFromStore(store)));

            // Example: with two stores the new one is never made default, even if no default
            // exists. With one store and an empty default URL it becomes the default.
            var shouldMakeTheStoreDefaultLegacyStore = stores.Count == 1 && defaultPnaStore == null;
            Logger.TraceInfo("Legacy Support: Make store '{0}' default legacy store? {1} (existing stores count: {2}, current default config url: {3})", newStoreName, shouldMakeTheStoreDefaultLegacyStore, stores.Count, pnaRedirectConfigUrl);

            if (shouldMakeTheStoreDefaultLegacyStore)
            {
                try
                {
                    string relativeConfigUrl = LegacySupportUtilities.GetPnaConfigUrlFromStore(newStoreSummary);
                    legacySupportBL.SetDefaultPnaStore(siteId, relativeConfigUrl);
                }
                catch (Exception ex)
                {
                    Logger.TraceException(ex, "Legacy Support: Failed to set store '{0}' as default store for legacy support.", newStoreName);
                }
            }
        }

        /// <summary>
        /// Reads the password-change option from the first store's site and applies it to all PNA
        /// stores. With no stores nothing is changed, and the event argument is not used.
        /// </summary>
        private void OnAuthenticationSiteChanged(ServiceChangedEventArgs obj)
        {
            Logger.TraceInfo("Legacy Support: Called OnAuthenticationSiteChanged");

            try
            {
                var stores = storesNode.Stores;
                if (stores.Count > 0)
                {
                    bool allowUserChange = LegacySupportUtilities.GetAllowUserToChangeExpiredPassword(stores[0].IISSiteDetails);
                    legacySupportBL.SetPasswordChangeOptionForAllPnaStore(allowUserChange);
                }
            }
            catch (Exception ex)
            {
                // The failure is both traced and logged with the same resource message and is not
                // rethrown.
                Logger.TraceException(ex, Resources.LegacySupport_SetPasswordChangeOptionForAllPnaStoreError);
                Logger.LogException(ex, Resources.LegacySupport_SetPasswordChangeOptionForAllPnaStoreError);
            }
        }

        public void InitializeExtensionData()
        {
        }

        /// <summary>
        /// Returns null rather than an empty list.
        /// </summary>
        public List<GridColumnViewModel> GetExtensionColumns(GridColumnViewModel identityColumnViewModel)
        {
            //No grid to process. Use this extension mechanism only to update the configurations
            return null;
        }
        
        public void RefreshExtension(AsyncStatus status)
        {
            //No need to refresh extension data
        }

        /// <summary>
        /// Returns null rather than an empty list.
        /// </summary>
        public IList<ActionsPaneItemWrapper> GetExtensionActions()
        {
            //No actions to add to task pane. Use this extension mechanism only to update the configurations
            return null;
        }
    }
}
