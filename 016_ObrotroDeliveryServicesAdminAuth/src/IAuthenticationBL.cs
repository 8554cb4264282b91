/*
 * Declares the authentication administration operations for IIS sites: site summaries, site
 * creation and removal, relying party certificates, token issuer URL, and protocol and package
 * deployment. The helpers here resolve it through IoC and use only the protocol members. They read
 * a site's protocols with GetProtocols, then call GetUpdatedPackages followed by
 * UpdateDeployedProtocols to redeploy a package list after changing a selection.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces
{
    public interface IAuthenticationBL
    {
        AuthenticationSiteSummary GetSummary(long siteId, string virtualPath);
        IList<AuthenticationSiteSummary> GetSummaries();
        void CreateSite(CreateAuthenticationSiteInfo createAuthenticationSiteInfo);
        void RemoveService(IISSiteDetails iisSiteDetails);
        void AddRelyingPartyCertificate(IISSiteDetails iisSiteDetails, string relyingPartyId, string certificateId, ICertificate certificate);
        void RemoveRelyingPartyCertificate(IISSiteDetails iisSiteDetails, string relyingPartyId, string certificateId);
        void UpdateRelyingPartyCertificate(IISSiteDetails iisSiteDetails, string certificateId, ICertificate certificate);
        string GetTokenIssuerUrl(IISSiteDetails iisSiteDetails);

        IList<Package> GetPackages();
        /// <summary>
        /// Takes a protocol's ProtocolChoice value rather than its feature class id.
        /// EnsureIsDeployedAndEnabled passes it from the matched protocol.
        /// </summary>
        void UpdateProtocolEnabled(IISSiteDetails iisSiteDetails, string protocolChoice, bool enabled);
        void UpdateDeployedProtocols(IISSiteDetails iisSiteDetails, IList<Package> updatedPackages);
        IList<AuthenticationProtocol> GetProtocols(IISSiteDetails iisSiteDetails);
        IList<Package> GetUpdatedPackages(IISSiteDetails iisSiteDetails);
        void UpdateTokenValidationServicesForAppController(IISSiteDetails iisSiteDetails, IList<Farmset> farmsets);
    }
}
