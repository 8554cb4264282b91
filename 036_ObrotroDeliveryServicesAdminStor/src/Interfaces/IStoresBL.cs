/*
 * Declares the store administration operations: listing and summarising store sites, creating one
 * from a CreateStoreInfo, and changing or removing an existing store's settings. Apart from
 * GetStores, CreateStore and UpdateAuthenticationCertificate, each member picks its store by the
 * IISSiteDetails of the IIS site. Most members return nothing; the Get members return summaries,
 * the store's authentication web application, or whether user mappings exist.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces
{
    /// <summary>
    /// Business logic for managing the store services: listing and creating them, their farm sets,
    /// gateways, meeting applications, secure access, endpoints and certificates.
    /// </summary>
    public interface IStoresBL
    {
        List<StoreSiteSummary> GetStores();

        StoreSiteSummary GetSummary(IISSiteDetails storeSiteDetails);

        void CreateStore(CreateStoreInfo createStoreInfo);

        void AddAuthenticationCertificate(IISSiteDetails storeLocation, string authServiceId, string authServiceTokenIssuerUrl, string authServiceTokenCertificateId, ICertificate authServiceTokenCertificate);

        /// <summary>
        /// Unlike AddAuthenticationCertificate, this takes no site details, only the certificate id
        /// and the new certificate.
        /// </summary>
        void UpdateAuthenticationCertificate(string authServiceTokenCertificateId, ICertificate authServiceTokenCertificate);

        /// <summary>
        /// Paired with EnableSubscriptions; both act only on the one store given.
        /// </summary>
        void DisableSubscriptions(IISSiteDetails storeSiteDetails);

        void EnableSubscriptions(IISSiteDetails storeSiteDetails);

        void UpdateGenericApplications(IISSiteDetails iisSiteDetails, GenericApplicationsOptions genericApplicationsOptions);

        void UpdateSecureAccess(IISSiteDetails iisSiteDetails, SecureAccessOptions secureAccessOptions);

        void UpdateGateways(IISSiteDetails iisSiteDetails, IEnumerable<Gateway> gateways);

        void RemoveService(IISSiteDetails iisSiteDetails);

        void UpdateFarmSet(IISSiteDetails iisSiteDetails, Farmset farmset);

        /// <summary>
        /// Paired with RemoveDSCGEEndpoints, which takes no server URL.
        /// </summary>
        void SetDSCGEEndpoints(IISSiteDetails iisSiteDetails, string serverUrl);

        void RemoveDSCGEEndpoints(IISSiteDetails iisSiteDetails);

        void UpdateServiceTokenCertificate(IISSiteDetails iisSiteDetails, ICertificate certificate);

        WebApplicationInstance GetStoreAuthentication(IISSiteDetails iisSiteDetails);

        bool GetHasUserMappings(IISSiteDetails iisSiteDetails);
    }
}
