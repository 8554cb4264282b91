/*
 * Implements each site operation by wrapping it in a command object, running that command through
 * a runner made by the injected factory, and reading any result back from the same command
 * instance. Listing receiver sites also runs a store query, so that each receiver can be tagged
 * with the friendly name of the store whose URL it points at. Summaries returned by the list and
 * lookup methods have their status messages rebuilt from defaults before callers see them. Apart
 * from the module name and file set at construction, no state is kept between calls.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
    using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands;
    using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Properties;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// Marks the string literals in this class, such as log text and the status message id, as not
    /// meant for localization.
    /// </summary>
    [Localizable(false)]
    public class WebReceiversBL : PowerShellModule, IWebReceiversBL
    {
        /// <summary>
        /// Sets the module name and the relative .psm1 path on the base class; every method below
        /// then runs its commands through the factory handed to the base constructor.
        /// </summary>
        public WebReceiversBL(ICommandRunnerFactory commandRunnerFactory) : base(commandRunnerFactory)
        {
            this.Name = "WebReceiverModule";
            this.ModuleFile = "Cmdlets\\WebReceiverModule.psm1";
        }

        #region Sites
        /// <summary>
        /// Gets all the sites.
        /// </summary>
        /// <returns>
        /// Site summary list
        /// </returns>
        public List<SiteSummary> GetSites()
        {
            Logger.TraceInfo("Getting sites list");

            GetSitesSummaryCommand getSitesSummaryCommand = new GetSitesSummaryCommand();
            // Each call asks the factory for a new runner. The command object carries the output
            // back, so SiteSummaries is read from this same instance after RunCommand returns.
            this.CommandRunnerFactory.Create().RunCommand(getSitesSummaryCommand);
            List<SiteSummary> receiverSummaries = getSitesSummaryCommand.SiteSummaries;

            // A null or empty result is returned as it is, which skips both the status reset and
            // the extra store query.
            if (receiverSummaries != null && receiverSummaries.Count > 0)
            {
                foreach (SiteSummary receiverSummary in receiverSummaries)
                {
                    this.ResetSummaryStatus(receiverSummary);
                }

                // This calls GetStores, so listing sites costs two command runs whenever at least
                // one site comes back.
                this.SetStoreServiceFriendlyNamesOnReceiverSites(receiverSummaries);
            }

            return receiverSummaries;
        }

        /// <summary>
        /// Gets all the stores.
        /// </summary>
        /// <returns>Store summary list</returns>
        public List<SiteSummary> GetStores()
        {
            Logger.TraceInfo("Getting stores list");

            GetStoresCommand getStoresCommand = new GetStoresCommand();
            this.CommandRunnerFactory.Create().RunCommand(getStoresCommand);
            List<SiteSummary> storeSummaries = getStoresCommand.SiteSummaries;

            if (storeSummaries != null && storeSummaries.Count > 0)
            {
                foreach (SiteSummary storeSummary in storeSummaries)
                {
                    this.ResetSummaryStatus(storeSummary);
                }
            }
            
            return storeSummaries;
        }

        /// <summary>
        /// Gets the Receiver site summary for a store
        /// </summary>
        /// <returns>Web receiver site summary</returns>
        public SiteSummary GetSummary(CreateSiteInfo createSiteInfo)
        {
            Logger.TraceInfo("Getting site summary");

            GetSitesSummaryCommand getSitesSummaryCommand = new GetSitesSummaryCommand();
            this.CommandRunnerFactory.Create().RunCommand(getSitesSummaryCommand);

            // A site is matched by IISSiteDetails equality with the requested details. If no site
            // matches, summary is null, which ResetSummaryStatus ignores, and the caller receives
            // null.
            SiteSummary summary = getSitesSummaryCommand.SiteSummaries.FirstOrDefault(receiverSiteSummary => receiverSiteSummary.IISSiteDetails.Equals(createSiteInfo.IISSiteDetails));
            this.ResetSummaryStatus(summary);

            return summary;
        }

        /// <summary>
        /// Creates a web receiver site from scratch on IIS.
        /// </summary>
        /// <param name="createSiteInfo">Create site info</param>
        public void CreateSite(CreateSiteInfo createSiteInfo)
        {
            Logger.Info(string.Format(Resources.WebReceiversBL_Creating_Web_site, createSiteInfo.IISSiteDetails.FriendlyName));

            CreateSiteCommand createSiteCommand = new CreateSiteCommand(createSiteInfo);
            this.CommandRunnerFactory.Create().RunCommand(createSiteCommand);
        }

        /// <summary>
        /// Updates the authentication protocols.
        /// </summary>
        /// <param name="receiverSummary">
        /// Web receiver site summary.
        /// </param>
        /// <param name="logonMethod">The logon method.</param>
        public void UpdateAuthProtocols(SiteSummary receiverSummary, LogonMethod logonMethod)
        {
            Logger.Info(string.Format(Resources.WebReceiversBL_Updating_Auth_protocols, receiverSummary.IISSiteDetails.FriendlyName));
            
            // Only DomainPass maps to true; every other LogonMethod value sends false to the
            // command.
            bool invokeWithKerbAndPass = (logonMethod == LogonMethod.DomainPass);
            UpdateAuthProtocolsCommand updateAuthProtocolsCommand = new UpdateAuthProtocolsCommand(receiverSummary.IISSiteDetails, invokeWithKerbAndPass);
            this.CommandRunnerFactory.Create().RunCommand(updateAuthProtocolsCommand);
        }

        /// <summary>
        /// Updates the store url.
        /// </summary>
        /// <param name="receiverSummary">Web receiver site summary.</param>
        /// <param name="storeUrl">The store url.</param>
        public void UpdateStoreUrl(SiteSummary receiverSummary, string storeUrl)
        {
            Logger.Info(string.Format(Resources.WebReceiversBL_Updating_Store_url, receiverSummary.IISSiteDetails.FriendlyName));

            UpdateStoreUrlCommand updateReceiverStoreUrlCommand = new UpdateStoreUrlCommand(receiverSummary.IISSiteDetails, storeUrl);
            this.CommandRunnerFactory.Create().RunCommand(updateReceiverStoreUrlCommand);
        }

        public void UpdateHTML5Config(IISSiteDetails receiverIISDetails, HTML5Settings newHTML5Config, string previousHTML5Config)
        {
            // The new settings are handed to the command as their ToString text;
            // previousHTML5Config is not passed along.
            UpdateHTML5ConfigCommand updateReceiverHTML5Config = new UpdateHTML5ConfigCommand(receiverIISDetails, newHTML5Config.ToString());
            this.CommandRunnerFactory.Create().RunCommand(updateReceiverHTML5Config);
        }

        /// <summary>
        /// Removes the site record from IIS.
        /// </summary>
        /// <param name="iisSiteDetails">
        /// The iis site details.
        /// </param>
        public void RemoveSite(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(string.Format(Resources.WebReceiversBL_Removing_Web_site, iisSiteDetails.FriendlyName));

            RemoveSiteCommand removeSiteCommand = new RemoveSiteCommand(iisSiteDetails);
            this.CommandRunnerFactory.Create().RunCommand(removeSiteCommand);
        }

        /// <summary>
        /// Removes the site record from IIS.
        /// </summary>
        /// <param name="siteSummary">
        /// Store Summary
        /// </param>
        public void RemoveAssociatedSites(SiteSummary siteSummary)
        {
            Logger.Info(string.Format(Resources.WebReceiversBL_Removing_Receiver_for_web_ForStore, siteSummary.IISSiteDetails.FriendlyName));

            RemoveSiteForStoreCommand removeSiteForStoreCommand = new RemoveSiteForStoreCommand(siteSummary);
            this.CommandRunnerFactory.Create().RunCommand(removeSiteForStoreCommand);
        }

        /// <summary>
        /// Sets the urls trusted for app shortcuts.
        /// </summary>
        /// <param name="iisSiteDetails">
        /// The iis site details.
        /// </param>
        /// <param name="trustedUrls">Urls to be trusted.</param>
        /// <param name="toAppend">Value indicating whether to append.</param>
        public void SetAppShortcutsTrustedUrls(IISSiteDetails iisSiteDetails, List<string> trustedUrls, bool toAppend)
        {
            // toAppend only picks which of the two messages is logged here; the flag is also
            // forwarded to the command unchanged.
            Logger.Info(toAppend ? string.Format(Resources.WebReceiversBL_Appending_AppShortcuts, iisSiteDetails.FriendlyName) : string.Format(Resources.WebReceiversBL_Adding_AppShortcuts_TrustedUrls, iisSiteDetails.FriendlyName));

            SetAppShortcutsTrustedUrlsCommand setAppShortcutsTrustedUrlsCommand = new SetAppShortcutsTrustedUrlsCommand(iisSiteDetails, trustedUrls, toAppend);
            this.CommandRunnerFactory.Create().RunCommand(setAppShortcutsTrustedUrlsCommand);
        }


        /// <summary>
        /// Updates the gateway urls in app shortcut scripts from store configurations
        /// </summary>
        /// <param name="siteSummary">Receiver site summary</param>
        public void UpdateAppShortcutsGatewayUrls(SiteSummary siteSummary)
        {
            Logger.Info(Resources.WebReceiversBL_Updating_AppShortcuts_GatewayUrls, siteSummary.IISSiteDetails.FriendlyName);

            UpdateAppShortcutsGatewayUrlsCommand updateAppShortcutsGatewayUrlsCommand = new UpdateAppShortcutsGatewayUrlsCommand(siteSummary);
            this.CommandRunnerFactory.Create().RunCommand(updateAppShortcutsGatewayUrlsCommand);
        }
        
        /// <summary>
        /// Get urls trusted for launch
        /// </summary>
        /// <param name="iisSiteDetails">receiver site details.</param>
        /// <returns>fully qualified urls.</returns>
        public List<string> GetAppShortcutsTrustedUrls(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(Resources.WebReceiversBL_Get_AppShortcuts, iisSiteDetails.FriendlyName);

            GetAppShortcutsTrustedUrlsCommand getAppShortcutsTrustedUrlsCommand = new GetAppShortcutsTrustedUrlsCommand(iisSiteDetails);
            this.CommandRunnerFactory.Create().RunCommand(getAppShortcutsTrustedUrlsCommand);

            // The caller gets back the list that the command filled in while it ran.
            return getAppShortcutsTrustedUrlsCommand.TrustedUrls;
        }

        /// <summary>
        /// Remove trusted urls that mentioned in the list
        /// </summary>
        /// <param name="iisSiteDetails">the iis site details.</param>
        /// <param name="trustedUrls">Urls to be removed, all of the trusted urls will be cleared if this list is empty.</param>
        public void RemoveAppShortcutsTrustedUrls(IISSiteDetails iisSiteDetails, List<string> trustedUrls)
        {
            // A null list and an empty list take the same remove-all logging branch.
            if (trustedUrls == null || trustedUrls.Count <= 0)
            {
                Logger.Info(string.Format(Resources.WebReceiversBL_RemoveAll_AppShortcuts, iisSiteDetails.FriendlyName));
            }
            else
            {
                Logger.Info(string.Format(Resources.WebReceiversBL_Remove_AppShortcuts, iisSiteDetails.FriendlyName));
            }

            RemoveAppShortcutsTrustedUrlsCommand removeAppShortcutsTrustedUrlsCommand = new RemoveAppShortcutsTrustedUrlsCommand(iisSiteDetails, trustedUrls);
            this.CommandRunnerFactory.Create().RunCommand(removeAppShortcutsTrustedUrlsCommand);
        }

        public string GetAppShortcutsViewUrl(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(string.Format(Resources.WebReceiversBL_GetAppShortcutsViewUrl, iisSiteDetails.FriendlyName));

            GetAppShortcutsViewUrlCommand getAppShortcutsViewUrlCommand = new GetAppShortcutsViewUrlCommand(iisSiteDetails);
            this.CommandRunnerFactory.Create().RunCommand(getAppShortcutsViewUrlCommand);

            return getAppShortcutsViewUrlCommand.AppShortcutsViewUrl;
        }

        #endregion



        /// <summary>
        /// Resets the status.
        /// </summary>
        /// <param name="summary">The summary.</param>
        private void ResetSummaryStatus(SiteSummary summary)
        {
            // Null is tolerated so that GetSummary can pass a failed lookup straight through.
            if (summary != null)
            {
                Logger.TraceInfo("ResetSummaryStatus:");

                // Clearing first means messages left over from an earlier state never mix with the
                // rebuilt defaults.
                summary.StatusMessages.Clear();

                summary.StatusMessages.AddRange(summary.GetDefaultStatusMessages());
                // The removal runs after the defaults are added, so a default message with this id
                // never survives. For example, if the defaults are A, SecurtyKeysMissing and B,
                // the list ends up as A and B.
                summary.StatusMessages.RemoveAll(x => x.Id == "SecurtyKeysMissing");
            }
        }

        /// <summary>
        /// Updates the Store services friend names in the receiver symmaries
        /// </summary>
        /// <param name="receiverSites">Receiver sites</param>
        private void SetStoreServiceFriendlyNamesOnReceiverSites(IEnumerable<SiteSummary> receiverSites)
        {
            List<SiteSummary> storeSiteSummaries = this.GetStores();

            // Keys are compared without regard to case. If two stores share a StoreUrl, the one
            // enumerated last overwrites the earlier one in the map.
            Dictionary<string, SiteSummary> storeServiceUrlToSummaryMap = new Dictionary<string, SiteSummary>(StringComparer.OrdinalIgnoreCase);
            foreach (var summary in storeSiteSummaries)
            {
                storeServiceUrlToSummaryMap[summary.StoreUrl] = summary;
            }

            SiteSummary storeSitesSummary;
            foreach (var summary in receiverSites)
            {
                // On a miss, TryGetValue sets storeSitesSummary to null. Because the variable is
                // set on every iteration, a stale match from an earlier receiver can never leak
                // into the next one.
                storeServiceUrlToSummaryMap.TryGetValue(summary.StoreUrl, out storeSitesSummary);
                // A receiver whose StoreUrl differs from a store's only in letter case still gets
                // that store's friendly name; a receiver with no matching store gets null.
                summary.StoreFriendlyName = storeSitesSummary == null ? null : storeSitesSummary.StoreFriendlyName;
            }
        }
    }
}
