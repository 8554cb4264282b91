/*
 * Applies service-record settings to the store whose IIS site carries a given service reference.
 * Each request becomes a PowerShell command from the Commands namespace, run through the base
 * module. SetServiceRecord, SetStoreEndpoint and SetAuthEndpoint first call FindStoreSite. It asks
 * the IoC-resolved stores component for its stores and picks the first site whose service
 * reference matches; when none matches, these methods log and do nothing. InstallSRFeature takes
 * the site id and path directly, with no lookup.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.ServiceRecords.Admin.Model.Interfaces;
using Obrotro.DeliveryServices.ServiceRecords.Admin.Model.PowerShell.Commands;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ServiceRecords.Admin.Model.PowerShell
{
    
    public class StoreServiceRecordBL : PowerShellModule, IStoreServiceRecordBL
    {
        #region Constructor

        public StoreServiceRecordBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed StoresBL");
            // Name and ModuleFile are assigned on the base PowerShellModule here, so they are in
            // place before any RunCommand call on this instance.
            base.Name = "ServiceRecordStoresModule";
            base.ModuleFile = @"Cmdlets\ServiceRecordsModule.psm1";
        }

        #endregion

        #region public methods

        public void InstallSRFeature(long id, string siteVirtualPath)
        {
            Logger.TraceInfo("Install SRFeature");
            var command = new InstallSRFeatureInstanceCommand(id, siteVirtualPath);
            base.RunCommand(command);
        }

        public void SetServiceRecord(string serviceRef, serviceListType serviceDto)
        {
            Logger.TraceInfo("ServiceRecords: SetServiceRecord for service {0}", serviceRef);

            var store = FindStoreSite(serviceRef);
            if (store != null)
            {
                // A null DTO is sent as an empty string rather than skipping the command, so the
                // cmdlet still runs; otherwise the DTO is serialised to XML text.
                var serviceRecord = serviceDto != null
                                            ? XmlFormatter<serviceListType>.Format(serviceDto)
                                            : string.Empty;

                Logger.TraceInfo("Set store '{0}' service record to {1}", serviceRef, serviceRecord);
                var command = new SetServiceRecordCommand(store.Id, store.VirtualPath, serviceRecord);
                base.RunCommand(command);
            }
            else
            {
                Logger.TraceInfo("ServiceRecords: Failed to SetServiceRecord for service {0} no store found",
                                 serviceRef);
            }
        }


        public void SetStoreEndpoint(string serviceRef, string storeEndpoint)
        {
            // When no store is found the endpoint is not written and no exception reaches the
            // caller; FindStoreSite has already logged the miss.
            var store = FindStoreSite(serviceRef);
            if (store != null)
            {
                Logger.TraceInfo("For service ref: {0} set store endpoint: {1}", serviceRef, storeEndpoint);
                var command = new SetStoreEndpointCommand(store.Id, store.VirtualPath, storeEndpoint);
                base.RunCommand(command);
            }
        }

        public void SetAuthEndpoint(string serviceRef, string authEndpoint)
        {
            var store = FindStoreSite(serviceRef);
            if (store != null)
            {
                Logger.TraceInfo("For service ref: {0} set auth endpoint: {1}", serviceRef, authEndpoint);
                var command = new SetAuthEndpointCommand(store.Id, store.VirtualPath , authEndpoint);
                base.RunCommand(command);
            }
        }

        #endregion

        #region private methods

        private static IISSiteDetails FindStoreSite(string serviceRef)
        {
            IISSiteDetails result = null;

            // A null or empty reference returns null without resolving IStoresBL or listing any
            // stores.
            if (!String.IsNullOrEmpty(serviceRef))
            {
                var stores = IoC.Resolve<IStoresBL>();
                // The match uses string.Equals, so it is exact and case-sensitive. If two sites
                // share a reference, the first in GetStores order wins. Example: stores 1, 2 and 3
                // with refs A, B and B, looked up with serviceRef B, give store 2.
                result = stores.GetStores().Select(st => st.IISSiteDetails)
                    .FirstOrDefault(siteDetails => serviceRef.Equals(siteDetails.GetServiceRef()));
            }
            if (result != null)
            {
                Logger.TraceInfo("For service ref: {0} for store: {1}", serviceRef, result);
            }
            else
            {
                Logger.TraceInfo("Failed to find store for service ref: {0}", serviceRef);
            }
            return result;
        }

        #endregion
    }
}
