/*
 * Extends the stores scope node with roaming features: an "Advertised" grid column, an action that
 * exports a provisioning file for every store, and handlers that keep roaming accounts in step
 * with store, gateway, beacon and certificate events. InitializeExtension must run first, because
 * it sets ScopeNode, Controller and StoresNode, which every other instance member uses. It
 * registers view models and a single container-owned controller in IoC, then subscribes handlers
 * to the controller's event aggregator. Gateway and beacon events only cache their payloads, while
 * store-changed, store-removed and certificate events call into Controller.RoamingBL. The static
 * ConvertToStoreFormat overloads turn gateway DTOs into Gateway objects.
 */
namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Model;
    using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Controller;
    using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Dialogs.EnableRemoteAccess;
    using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Model;
    using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Properties;
    using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.ViewModels;
    using Obrotro.DeliveryServices.Admin.RoamingModel;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
    using Obrotro.DeliveryServices.Admin.Stores;
    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.Stores.Model.Events;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Microsoft.ManagementConsole;
    using Microsoft.Practices.Composite.Presentation.Events;

    [PluggableScopeNodeExtension]
    public class StoresNodeExtension : IPluggableScopeNodeExtension
    { 
        #region Public Fields

        /// <summary>
        /// Id of the export action built in GetExtensionActions.
        /// </summary>
        public const string ExportAllProvisioningFileId = "ExportAllProvisioningFile";

        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// Id of the column built in GetExtensionColumns.
        /// </summary>
        internal const string AdvertisedColumnID = "AdvertisedColumn";

        #endregion Private Fields    
    
        #region Private Properties

        /// <summary>
        /// Gets or sets the scope node.
        /// </summary>
        /// <value>The scope node.</value>
        private IPluggableScopeNode ScopeNode { get; set; }

        /// <summary>
        /// Gets or sets the controller.
        /// </summary>
        /// <value>The controller.</value>
        private StoreConfigRemoteAccessController Controller { get; set; }

        /// <summary>
        /// Set by an `as` cast in InitializeExtension, so it is null when the scope node passed in
        /// is not a StoresNode.
        /// </summary>
        private StoresNode StoresNode { get; set; }

        /// <summary>
        /// Replaced wholesale by each gateway service-changed event; null until the first such
        /// event arrives.
        /// </summary>
        internal  List<ExtendedGatewayDTO> Gateways { get; set; }

        /// <summary>
        /// Replaced by each BeaconsChangedEvent; null until the first one arrives.
        /// </summary>
        internal BeaconsSummary Beacons { get; set; }

        #endregion

        #region IAdminNodeExtension Members

        /// <summary>
        /// Extended properties Authentication Url
        /// </summary>
        public SiteSummaryBase AuthContext { get; set; }

        /// <summary>
        /// Initializes the extension.
        /// </summary>
        /// <param name="pluggableScopeNode">The pluggable scope node.</param>
        public void InitializeExtension(IPluggableScopeNode pluggableScopeNode)
        {
            Logger.TraceInfo("Roaming: Initialize store extension mode: {0}",
                             pluggableScopeNode.Mode);
            ScopeNode = pluggableScopeNode;

            IoC.RegisterType<EnableRemoteAccessDialogViewModel>();
            IoC.RegisterType<StoreCfgExportProvFileViewModel>();
            // The container-controlled lifetime makes the controller one instance per container,
            // so every later Resolve gets this same object, along with the SnapIn assigned to it
            // here.
            IoC.RegisterType<StoreConfigRemoteAccessController>(new Unity.Lifetime.ContainerControlledLifetimeManager());
            Controller = IoC.Resolve<StoreConfigRemoteAccessController>();
            Controller.SnapIn = ScopeNode.ScopeNode.SnapIn;

            // The filter lets only gateway service-change events reach OnGatewaysChanged. Handlers
            // run on the publishing thread, and passing false means the aggregator does not keep a
            // strong reference to this subscriber.
            Controller.EventAggregator.GetEvent<ServiceChangedNotificationEvent>().Subscribe(OnGatewaysChanged, ThreadOption.PublisherThread, false, args => args.IsForGateways());

            Controller.EventAggregator.GetEvent<BeaconsChangedEvent>().Subscribe(OnBeaconsChanged);

            // The same event type is subscribed a second time with a stores filter, so a single
            // published event reaches at most the handler whose filter matches it.
            Controller.EventAggregator.GetEvent<ServiceChangedNotificationEvent>().Subscribe(OnStoresServiceChanged, ThreadOption.PublisherThread, false, args => args.IsForStores());

            // Subscribe to store removed events
            Controller.EventAggregator.GetEvent<StoreRemovedEvent>().Subscribe(OnStoreRemoved);

            // Subscribe to certificate changed service events
            Controller.EventAggregator.GetEvent<ServiceCertificateCreatedEvent>().Subscribe(
                                                                                            OnAuthCertificateCreated,
                                                                                            ThreadOption.PublisherThread,
                                                                                            false,
                                                                                            args =>
                                                                                            args.IsForAuthentication());
            // Both certificate events are filtered to the authentication service, so certificates
            // for other services do not reach RoamingBL.
            Controller.EventAggregator.GetEvent<ServiceCertificateChangedEvent>().Subscribe(OnAuthCertificateChanged,
                                                                                            ThreadOption.PublisherThread,
                                                                                            false,
                                                                                            args =>
                                                                                            args.IsForAuthentication());
            // keep a reference to the stores node
            StoresNode = pluggableScopeNode as StoresNode;
        }

        private void OnGatewaysChanged(ServiceChangedEventArgs args)
        {
            // A direct cast, so a payload that is not a List<ExtendedGatewayDTO> throws
            // InvalidCastException inside the publish call.
            Gateways = (List<ExtendedGatewayDTO>)args.Payload;
        }

        private void OnBeaconsChanged(BeaconsSummary beaconsSummary)
        {
            Beacons = beaconsSummary;
        }

        /// <summary>
        /// Callback for when a Store is removed.
        /// </summary>
        /// <param name="removedStore">The removed store.</param>
        private void OnStoreRemoved(StoreSiteSummary removedStore)
        {
            var site = removedStore.IISSiteDetails;
            Logger.TraceInfo("Roaming: Removed store: '{0}' '{1}'", site.FriendlyName,
                             removedStore.ServiceUrlName);
            // Roaming services and accounts are cleaned up using the store's IIS site details, the
            // same object whose name was logged above.
            Controller.RoamingBL.RemoveStoreFromServicesAndAccounts(removedStore.IISSiteDetails);
        }

        /// <summary>
        /// Pre-loads any data needed by the extension to prevent delays in the UI thread.
        /// </summary>
        public void InitializeExtensionData()
        {
        }

        /// <summary>
        /// Gets the extension columns.
        /// </summary>
        /// <param name="identityColumnViewModel">The identity column.</param>
        /// <returns></returns>
        public List<GridColumnViewModel> GetExtensionColumns(
            GridColumnViewModel identityColumnViewModel)
        {
            // Placed immediately after the store name column, because InsertBefore is false.
            GridColumnViewModel extensionColumn = new GridColumnViewModel(AdvertisedColumnID)
            {
                Name = Resources.StoreViewModel_Grid_Advertised,
                InsertRelativeToId = "StoreNameColumn",
                InsertBefore = false,
            };

            // With no stores, the column is returned with no values, so the grid shows it empty.
            if (StoresNode.Stores == null || StoresNode.Stores.Count <= 0)
            {
                return new List<GridColumnViewModel> { extensionColumn };
            }

            if (identityColumnViewModel == null)
            {
                Logger.TraceInfo("Identity columnViewModel not defined. Cant add extension columns.");
                return new List<GridColumnViewModel> { extensionColumn };
            }

            // One value is added per identity value, in the same order, so each value lines up
            // with its grid row.
            List<string> identityColumnValues = identityColumnViewModel.GetValues();
            Logger.TraceInfo("identityColumnValues :{0}", identityColumnValues.Count);

            foreach (var storeName in identityColumnValues)
            {
                Logger.TraceInfo("Store Name as in grid:{0}", storeName);

                // Matches on friendly name using case-sensitive ordinal string equality, and takes
                // the first store that matches.
                var summary = StoresNode.Stores.Find(st => st.IISSiteDetails.FriendlyName.Equals(storeName));

                if (summary == null)
                {
                    Logger.TraceInfo("Unable to retrieve StoreSiteSummary for store '{0}'. Defaulting the extension value to empty string.",
                                     storeName);
                    // An empty value is still added so that later rows stay aligned with their
                    // stores.
                    extensionColumn.AddValue(string.Empty);
                }
                else
                {
                    // Shows Yes or No depending on whether the controller reports the store's
                    // account as published.
                    extensionColumn.AddValue(Controller.IsAccountPublished(summary)
                                             ? Resources.StoreViewModel_Grid_Advertised_Yes
                                             : Resources.StoreViewModel_Grid_Advertised_No);
                }
            }

            // The count logged equals the number of values added, because each identity value adds
            // exactly one.
            Logger.TraceInfo("extensionColumn :{0}", identityColumnValues.Count);
            return new List<GridColumnViewModel> { extensionColumn };
        }

        /// <summary>
        /// Refreshes the extension.
        /// </summary>
        /// <param name="status">The status.</param>
        public void RefreshExtension(AsyncStatus status)
        {
        }


        #endregion

        #region Abstract Methods

        /// <summary>
        /// Gets the extension actions to be displayed on the "Actions pane".
        /// </summary>
        /// <returns>List of action items.</returns>
        public IList<ActionsPaneItemWrapper> GetExtensionActions()
        {
            // Returns null, not an empty list, when there is no stores node or it has no stores,
            // so the action appears only when at least one store exists.
            if (StoresNode != null && StoresNode.Stores.Count > 0)
            {
                return new List<ActionsPaneItemWrapper>
                    {
                        ScopeNodeActionHelper.CreateAction(
                                                           ExportAllProvisioningFileId,
                                                           Resources.StoresNodeExtension_ExportAllProvisioningFile_ActionName,
                                                           Resources.StoresNodeExtension_ExportAllProvisioningFile_ActionDescription,
                                                           null,
                                                           ExportAllProvsioningFile),
                    };
            }

            return null;
        }

        /// <summary>
        /// Handler for the "ExportAllProvsioningFile" action. Opens the export file dialog.
        /// </summary>
        private void ExportAllProvsioningFile(object sender, SyncActionEventArgs args)
        {
            // Casts the underlying scope node to StoresNode and passes its current store list. A
            // node of any other type throws InvalidCastException.
            Controller.OpenExportAllProvsioningFile(
                                                    ScopeNode.ScopeNode.SnapIn,
                                                    ((StoresNode)ScopeNode.ScopeNode).Stores);
        }

        /// <summary>
        /// Handles the case where another service changes while a store is added or
        /// removed.
        /// </summary>
        /// <param name="eventArgs"></param>
        private void OnStoresServiceChanged(ServiceChangedEventArgs eventArgs)
        {
            Logger.TraceInfo(
                             "Roaming: Other service changed: {0}", 
                             eventArgs.ServiceName);

            // Payloads that are not a StoreSiteSummary are ignored after the log line.
            StoreSiteSummary store = eventArgs.Payload as StoreSiteSummary;

            if (store != null)
            {
                Logger.TraceInfo(
                                 "[Roaming.StoresNodeExtension] Store '{0}' has changed", 
                                 store.IISSiteDetails.FriendlyName);

                //Find the account for this store
                string serviceRef = store.IISSiteDetails.GetServiceRef();
                // The account is looked up by the store's service reference, and the account
                // fields are read without a null check.
                AccountDto accountDto = Controller.RoamingBL.GetAccountFromService(serviceRef);

                //Is it Obrotro only metadata?
                if (accountDto.UpdaterType == UpdaterTypeDto.Obrotro)
                {
                    Logger.TraceInfo("[Roaming.StoresNodeExtension] Set for Obrotro Updates");

                    // The flag ensures the account is written and a refresh is published only when
                    // the plugin list actually changed, so repeated events for an already-updated
                    // account do nothing more.
                    bool needsUpdating = false;

                    Logger.TraceInfo("[Roaming.StoresNodeExtension] Checking for online plugin");
                    // The check and the add use the same Guid.ToString() form, so a plugin added
                    // here is found by later checks and is not added twice.
                    if (!accountDto.MetaData.Plugins.Contains(ObrotroUpdaterPlugin.OnlinePluginGuid.ToString()))
                    {
                        accountDto.MetaData.Plugins.Add(
                                                        ObrotroUpdaterPlugin.OnlinePluginGuid.ToString());
                        needsUpdating = true;
                    }

                    if (needsUpdating)
                    {
                        Logger.TraceInfo("[Roaming.StoresNodeExtension] Added plugin(s), updating account");

                        // The account is saved before the "Stores" refresh request is published,
                        // so anything reloading in response reads the updated plugin list.
                        Controller.RoamingBL.UpdateAccount(accountDto);
                        Controller.EventAggregator
                                  .GetEvent<RequestRefreshEvent>()
                                  .Publish(new ServiceEventArgs("Stores"));
                    }
                }
            }
        }

        /// <summary>
        /// Throws on a null array. Each element goes through the single-item overload, so a null
        /// element also throws, and the result keeps the input order.
        /// </summary>
        public static Gateway[] ConvertToStoreFormat(GatewayDTO[] gatewaysDetails)
        {
            if (gatewaysDetails == null)
            {
                throw new ArgumentNullException("gatewaysDetails");
            }

            return gatewaysDetails.Select(ConvertToStoreFormat).ToArray();
        }

        /// <summary>
        /// Copies the scalar gateway fields. Hostnames and STA URLs are filled below because they
        /// come from optional lists.
        /// </summary>
        public static Gateway ConvertToStoreFormat(GatewayDTO gatewayDetails)
        {
            if (gatewayDetails == null)
            {
                throw new ArgumentNullException("gatewayDetails");
            }

            Gateway fromWizard = new Gateway
            {
                Address = gatewayDetails.Address,
                EnableSessionReliability = gatewayDetails.SessionReliability,
                Key = gatewayDetails.ID,
                Name = gatewayDetails.Name,
                UseTwoTickets = gatewayDetails.RequestTicketTwoSTA
            };

            if (gatewayDetails.ClusterNodes != null)
            {
                // Cluster nodes, when present, become the gateway's hostnames.
                fromWizard.Hostnames.AddRange(gatewayDetails.ClusterNodes);
            }
            // Falls back to the address authority only when no hostname was added, which covers
            // both a null and an empty cluster-node list. For example, an https address with host
            // h and port 8443 yields "h:8443", and an address on the default port yields just "h".
            if (fromWizard.Hostnames.Count == 0)
            {
                var authority = ExtractAuthority(gatewayDetails.Address);
                if (!string.IsNullOrEmpty(authority))
                {
                    fromWizard.Hostnames.Add(authority);
                }
            }

            // STA URLs are copied only when present; otherwise the list is left as the Gateway
            // object created it.
            if (gatewayDetails.SecureTicketAuthorityURLs != null)
            {
                fromWizard.StaUrls.AddRange(gatewayDetails.SecureTicketAuthorityURLs);
            }
            return fromWizard;
        }

        private void OnAuthCertificateChanged(ServiceCertificateChangedEventArgs eventArgs)
        {
            Logger.TraceInfo("Roaming: OnAuthCertificateChanged: {0}", eventArgs);
            // Forwards the certificate id and new certificate from the event to RoamingBL.
            Controller.RoamingBL.UpdateAuthenticationCertificate(eventArgs.ServiceCertificateId, eventArgs.Certificate);
        }

        private void OnAuthCertificateCreated(ServiceCertificateCreatedEventArgs eventArgs)
        {
            // Reads AuthContext.ServiceTokenIssuerUrl, so AuthContext must be assigned before a
            // created-certificate event arrives, or this line throws NullReferenceException.
            Controller.RoamingBL.AddAuthenticationCertificate(
                                                              eventArgs.ServiceId, AuthContext.ServiceTokenIssuerUrl,
                                                              eventArgs.ServiceCertificateId,
                                                              eventArgs.Certificate);
        }

        /// <summary>
        /// Returns the URL's authority (host plus any non-default port) when it parses as a host
        /// and port, or null otherwise. Any exception is logged and also produces null.
        /// </summary>
        private static string ExtractAuthority(string urlString)
        {
            try
            {
#pragma warning disable CC0011 // Create a new local variable instead of assigning to a method parameter.
                // A null string throws ArgumentNullException, and a relative or malformed URL
                // throws UriFormatException. Both are caught below.
                Uri uri = new Uri(urlString);
#pragma warning restore CC0011 // Create a new local variable instead of assigning to a method parameter.
                var authority = uri.Authority;

                string _;
                int? port;
                // The parsed host and port are discarded; only whether the parse succeeded decides
                // between returning the authority and returning null.
                if (CoreUtilities.HostnameUtilities.TryParseHostAndPort(authority, out _, out port))
                {
                    // Must be a valid host name (with optional port) since TryParseHostAndPort has never thrown and therefore validated it.
                    return authority;
                }
            }
            catch (Exception e)
            {
                Logger.TraceInfo("Failed to extract hostname from gw url: '{0}': {1}", urlString, e);
            }
            return null;
        }

        #endregion
    }
}
