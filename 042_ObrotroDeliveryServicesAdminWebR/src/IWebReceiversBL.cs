/*
 * Declares the operations the PowerShell layer offers for receiver and store sites on IIS:
 * listing, creating, updating and removing them, and managing app shortcut trusted URLs, gateway
 * URLs and HTML5 settings. A site is identified either by a SiteSummary or by its IISSiteDetails.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell
{
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

    public interface IWebReceiversBL
    {
        List<SiteSummary> GetSites();

        List<SiteSummary> GetStores();

        SiteSummary GetSummary(CreateSiteInfo createSiteInfo);

        void CreateSite(CreateSiteInfo createSiteInfo);

        void UpdateStoreUrl(SiteSummary receiverSummary, string storeUrl);

        void UpdateAuthProtocols(SiteSummary receiverSummary, LogonMethod logonMethod);

        void RemoveSite(IISSiteDetails iisSiteDetails);

        void RemoveAssociatedSites(SiteSummary siteSummary);

        void SetAppShortcutsTrustedUrls(IISSiteDetails iisSiteDetails, List<string> trustedUrls, bool toAppend);

        void UpdateAppShortcutsGatewayUrls(SiteSummary siteSummary);

        List<string> GetAppShortcutsTrustedUrls(IISSiteDetails iisSiteDetails);

        /// <summary>
        /// In the implementation, a null or empty list only changes which message is logged (a
        /// remove-all message); the list itself is passed to the command unchanged.
        /// </summary>
        void RemoveAppShortcutsTrustedUrls(IISSiteDetails iisSiteDetails, List<string> trustedUrls);

        string GetAppShortcutsViewUrl(IISSiteDetails iisSiteDetails);

        void UpdateHTML5Config(IISSiteDetails receiverIISDetails, HTML5Settings newHTML5Config, string previousHTML5Config);
    }
}
