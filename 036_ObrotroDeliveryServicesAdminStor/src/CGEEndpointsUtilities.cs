using System;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell
{
    public class CGEEndpointsUtilities
    {        
        /// <summary>
        /// Brings the store's CGE endpoints in line with its farmset. The farmset is looked up by
        /// the site's FriendlyName, and both outcomes go through the supplied IStoresBL.
        /// </summary>
        public static void UpdateCGEEndpoints(IISSiteDetails storeSiteDetails, IStoresBL storesBL, Farmset farmset)
        {
            var baseUrl = GetCGEServerBaseUrl(storeSiteDetails.FriendlyName, farmset);

            // A null result means there is no AppController farm, or that farm has no usable
            // server; either way the endpoints are removed.
            if (!string.IsNullOrEmpty(baseUrl))
            {
                Logger.TraceInfo("CGEEndpointsUtilities: Ensuring Cloud Gateway Enterprise endpoints are present");

                storesBL.SetDSCGEEndpoints(storeSiteDetails, baseUrl);
            }
            else
            {
                Logger.TraceInfo("CGEEndpointsUtilities: Ensuring Cloud Gateway Enterprise endpoints are present");

                storesBL.RemoveDSCGEEndpoints(storeSiteDetails);
            }
        }

        /// <summary>
        /// Get Cloud Gateway Enterprise (CGE) Endpoint URL. Null if the store is not using Device Enrolment.
        /// </summary>
        /// <param name="storeName"></param>
        /// <param name="farmset"></param>
        /// <returns>If the store is using Device Enrolment, the URL of a server in an AppController farm. Otherwise, null.</returns>
        public static string GetCGEServerBaseUrl(string storeName, Farmset farmset)
        {
            var appControllerFarm = GetAppControllerFarm(storeName, farmset);
            if (appControllerFarm == null)
            {
                return null;
            }

            string server = GetServerUrl(appControllerFarm);
            Logger.TraceInfo("CGEEndpointsUtilities: AppController server URL: {0}", server);
            return server;
        }

        /// <summary>
        /// Builds the base URL from one server of the farm, or returns null when the farm lists
        /// none.
        /// </summary>
        private static string GetServerUrl(FarmSettings appcFarm)
        {
            // Null and empty server entries are skipped. If a farm's Servers are ["", "appc01"],
            // "appc01" is chosen, and if every entry is empty the result is null.
            string server = appcFarm.Servers.FirstOrDefault(s => !string.IsNullOrEmpty(s));
            if (server == null)
            {
                Logger.TraceInfo("CGEEndpointsUtilities: AppController farm {0} has no servers, ignoring Device Enrolment", appcFarm.FarmName);
                return null;
            }

            // The transport enum member's name, in lower case, becomes the URL scheme.
            string protocol = appcFarm.TransportType.ToString().ToLowerInvariant();

            string result = String.Format("{0}{1}{2}:{3}", protocol, Uri.SchemeDelimiter, server, appcFarm.Port);
            Logger.TraceInfo("CGEEndpointsUtilities: AppController server base url: '{0}'", result);

            return result;
        }

        /// <summary>
        /// Returns the first AppController farm in the farmset's order, or null when there is none.
        /// </summary>
        private static FarmSettings GetAppControllerFarm(string storeName, Farmset farmset)
        {
            var appControllerFarms = farmset.Farms.Where(farm => farm.FarmType == FarmType.AppController).ToList();
            // With several AppController farms only the first is used, and a warning names the
            // chosen farm and lists all of them.
            if (appControllerFarms.Count > 1)
            {
                var farmNames = appControllerFarms.Select(f => f.FarmName);
                var chosenFunctionalFarm = farmNames.First();
                Logger.TraceWarning(Properties.Resources.CGEEndpoints_MultipleAppControllersForStore, storeName, chosenFunctionalFarm, farmNames.ToArrayString());
            }

            return appControllerFarms.FirstOrDefault();
        }
    }
}
