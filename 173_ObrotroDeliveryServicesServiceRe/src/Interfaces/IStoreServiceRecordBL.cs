/*
 * Declares operations that set a service record, store endpoint or auth endpoint on the store
 * matched by a service reference, and that install the feature on a site.
 */
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

namespace Obrotro.DeliveryServices.ServiceRecords.Admin.Model.Interfaces
{
    public interface IStoreServiceRecordBL
    {
        void SetServiceRecord(string serviceRef, serviceListType serviceDto);
        void SetStoreEndpoint(string serviceRef, string storeEndpoint);
        void SetAuthEndpoint(string serviceRef, string authEndpoint);
        void InstallSRFeature(long id, string siteVirtualPath);
    }
}
