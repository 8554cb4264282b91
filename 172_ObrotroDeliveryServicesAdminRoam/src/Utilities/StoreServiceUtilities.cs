/*
 * Builds the DTOs and URLs that tie a store to the roaming configuration. For a store it builds a
 * service DTO, a new account that publishes it, a companion VPN service and the XML service record
 * holding the beacons. For the authentication service it builds the endpoints URL from the
 * authentication feature's virtual path. Service IDs are CRC32 hashes of lower-cased strings, so
 * the same input always yields the same ID. The host base URL is fetched through IoC once and then
 * held in a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Threading;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Utilities
{
    /// <summary>
    /// This class contain conversion methods with the goal of eliminating the technical debt by removing
    /// all existing attempts to access IIS objects from all layers of the code, except "Admim/Administartion"
    /// </summary>
    public static class StoreServiceUtilities
    {
        /// <summary>
        /// Appended to a store's virtual path to form its endpoints URL, e.g. "/Obrotro/Auth"
        /// becomes "/Obrotro/Auth/endpoints/v1".
        /// </summary>
        private const string endpointsUrlSuffix = "/endpoints/v1";
        /// <summary>
        /// FindAuthServiceEndpointsUrl matches this against each feature instance's ClassType to
        /// find the authentication service.
        /// </summary>
        private static readonly Guid AuthenticationServiceClassId = new Guid("f6187c57-9ed1-4169-9c81-bfd94c9b1123");
        /// <summary>
        /// GenerateVPNServiceRef puts this in front of a store's ref, and FindVPNServiceForStore
        /// picks out VPN services by it.
        /// </summary>
        private const string vpnServicePrefix = "VPN_";

        /// <summary>
        /// Filled on the first GetHostBaseUrl call. The field is static, so it is shared by all
        /// callers and nothing here resets it.
        /// </summary>
        private static string hostBaseUrl;

        public static string GetEndpointsUrlForVirtualPath(string virtualPath)
        {
            var endpointsPath = !string.IsNullOrEmpty(virtualPath) ? virtualPath + endpointsUrlSuffix : null;
            return PathCombine(GetHostBaseUrl(), endpointsPath);
        }

        public static string FindAuthServiceEndpointsUrl()
        {
            var dsRegistry = DSRegistry.GetRegistry();
            var frameworkController = dsRegistry.FrameworkController;
            frameworkController.Load();

            // If several instances share the class ID, only the first one is used.
            var authServiceFeatureInstance =
                frameworkController.FeatureInstances.FirstOrDefault(fi => fi.ClassType == AuthenticationServiceClassId);
            if (authServiceFeatureInstance != null)
            {
                // The virtual path is read from the root of the authentication instance's tree,
                // and only when that root is a web application.
                var rootFI = authServiceFeatureInstance.GetRoot();
                if (rootFI.IsWebApplication())
                {
                    var virtualPath = rootFI.Data.GetOrDefault("VirtualPath");
                    var endpointsUrl = GetEndpointsUrlForVirtualPath(virtualPath);
                    return endpointsUrl;
                }
            }

            // Reached when no instance has the authentication class ID or its root is not a web
            // application.
            return null;
        }

        public static AccountDto CreateStoreAccountDto(ServiceDTO service)
        {
            // A new GUID is made on each call, so two calls for one service give two accounts with
            // different Ids.
            var storeId = Guid.NewGuid().ToString(); // generate new serviceId for the SR's account
            var account = new AccountDto
                              {
                                  Id = storeId,
                                  Name = service.Name,
                                  Description = string.Empty,
                                  Published = true,

                                  MetaData = new ServiceMetaDataDto
                                                 {
                                                     // Empty ServiceMetadata
                                                 },

                                  UpdaterType = UpdaterTypeDto.None,

                                  // Set default RemoteAccessType to None
                                  RemoteAccessType = RemoteAccessTypeDto.None,

                                  // Initially add only store as an Annotated Service. VPN service will be generated later if necessary
                                  AnnotatedServices = new List<AnnotatedServiceDto>
                                                  {
                                                      new AnnotatedServiceDto
                                                          {
                                                              // This ref links the account to the store.
                                                              // FindVPNServiceForStore later searches these
                                                              // annotated services for a VPN one.
                                                              ServiceRef = service.ServiceRef,
                                                              MetaData = new ServiceMetaDataDto
                                                                             {
                                                                               // Empty Account Annotated Service Metadata
                                                                             }
                                                          }
                                                  }
                              };

            return account;
        }

        public static string GetServiceRecordForStore(ServiceDTO serviceDto, string[] internalBeacons, string[] externalBeacons)
        {
            if (serviceDto == null)
            {
                throw new ArgumentNullException("serviceDto");
            }

            // SRID comes from the service ID and type from the ServiceType's DTO string. The
            // record is then formatted as XML by XmlFormatter.
            var serviceListType = new serviceListType
                                      {
                                          SRID = serviceDto.ID,
                                          type = serviceDto.ServiceType.ToDTOString(),
                                          Name = serviceDto.Name,
                                          Address = new addressType()
                                      };

            serviceListType.Address.Value = serviceDto.Address;

            // Null beacon arrays become empty arrays, so both Internal and External are always
            // set.
            serviceListType.Beacons = new beaconListType
            {
                Internal = internalBeacons ?? new string[0],
                External = externalBeacons ?? new string[0]
            };

            var serviceRecord = XmlFormatter<serviceListType>.Format(serviceListType);

            return serviceRecord;
        }

        private static string GenerateVPNServiceRef(ServiceDTO storeService)
        {
            // For example, ref "Store1" becomes "VPN_Store1".
            var serviceRef = vpnServicePrefix + storeService.ServiceRef;
            return serviceRef;
        }

        public static ServiceDTO CreateVPNServiceDto(ServiceDTO storeService, SiteSummaryBase storeSummary)
        {
            var serviceName = "VPN - " + storeSummary.IISSiteDetails.FriendlyName;
            var serviceRef = GenerateVPNServiceRef(storeService);
            // The ID is hashed from the lower-cased VPN ref, so rebuilding the VPN service for the
            // same store gives the same ID whatever the ref's case. Address and Description are
            // left unset.
            var serviceId = CRC32Calculator.GetCRC32Hash(serviceRef.ToLower());

            // NOTE: Do not copy the ID or SR ID from the store, re-generate new ones for the VPN service
            var serviceDto = new ServiceDTO
            {
                ServiceRef = serviceRef,
                ID = serviceId,
                Name = serviceName,
                ServiceType = ServiceType.VPN,
                GatewayRefs = new List<GatewayRefDto>(storeService.GatewayRefs) // Copy GatewayRefs list from the store service
            };

            return serviceDto;
        }

        public static ServiceDTO FindVPNServiceForStore(AccountDto storeAccount, List<ServiceDTO> services)
        {
            // Returns null for a null account, an account with no annotated services, or a null or
            // empty services list.
            if (storeAccount == null || storeAccount.AnnotatedServices.IsNullOrEmpty() || services.IsNullOrEmpty())
            {
                return null;
            }

            // The first annotated ref beginning with "VPN_" is taken and then matched by exact
            // string equality against the services' refs.
            var vpnServiceRef = storeAccount.AnnotatedServices.Where(service => service.ServiceRef.StartsWith(vpnServicePrefix)).Select(service => service.ServiceRef).FirstOrDefault();
            var vpnService = services.FirstOrDefault(svc => svc.ServiceRef == vpnServiceRef);

            return vpnService;
        }

        public static ServiceDTO CreateStoreServiceDto(PSObject psStoreSummary)
        {
            if (psStoreSummary == null)
            {
                throw new ArgumentNullException("psStoreSummary");
            }

            // The IIS details and the "Url" property of the PowerShell object feed the overload
            // below.
            var iisSiteDetails = IISUtils.GetIISSiteDetails(psStoreSummary);
            var storeUrl = psStoreSummary.GetStringValue("Url"); // example "http://localhost/Obrotro/Store"
            return CreateStoreServiceDto(iisSiteDetails, storeUrl);
        }

        public static ServiceDTO CreateStoreServiceDto(IISSiteDetails iisSiteDetails, string storeUrl)
        {
            var serviceRef = iisSiteDetails.GetServiceRef();
            var discoveryUrl = GetDiscoveryUrlForStore(storeUrl);
            var serviceId = CRC32Calculator.GetCRC32Hash(discoveryUrl.ToLower());
            var serviceName = iisSiteDetails.FriendlyName;

            var serviceDto = new ServiceDTO
            {
                ServiceRef = serviceRef,
                ID = serviceId,
                Name = serviceName,
                ServiceType = ServiceType.Store,
                Address = discoveryUrl,
                Description = string.Empty
            };

            return serviceDto;
        }

        public static ServiceDTO CreateStoreServiceDto(StoreSiteSummary ssSummary)
        {
            // Reads IISSiteDetails and Url from the summary and goes through the same path as the
            // PowerShell overload.
            return CreateStoreServiceDto(ssSummary.IISSiteDetails, ssSummary.Url);
        }

        private static string GetDiscoveryUrlForStore(string storeBaseUrl)
        {
            // Construct discovery FQDN from the store's base FQDN
            // 'http://host/virtualPath -> http://host/virtualPath/discovery'
            var discoveryUrl = storeBaseUrl.TrimEnd(new[] { '/' }) + "/discovery";
            return discoveryUrl;
        }

        /// <summary>
        /// Concatenates two path fragments ensuring that they are separated by one (forward) slash.
        /// </summary>
        /// <param name="path1">The path1.</param>
        /// <param name="path2">The path2.</param>
        /// <returns></returns>
        private static string PathCombine(string path1, string path2)
        {
            var path1EndsWithSeparator = path1.EndsWith("/", StringComparison.Ordinal);
            var path2StartsWithSeparator = path2.StartsWith("/", StringComparison.Ordinal);
            if (path1EndsWithSeparator && path2StartsWithSeparator)
            {
                return path1 + path2.Substring(1);
            }
            else if ((!path1EndsWithSeparator) && (!path2StartsWithSeparator))
            {
                return path1 + '/' + path2;
            }
            else
            {
                // Exactly one side has the slash, so the two strings are joined as they are.
                return path1 + path2;
            }
        }

        private static string GetHostBaseUrl()
        {
            if (hostBaseUrl == null)
            {
                string baseHostURL;
                long ticks;
                var iUtilitiesBL = IoC.Resolve<IUtilitiesBL>();
                // Only the URL is used. The ticks output is discarded.
                iUtilitiesBL.GetBaseHostUri(out baseHostURL, out ticks);
                // Once the field is set, later calls return it without resolving IUtilitiesBL
                // again.
                Interlocked.Exchange(ref hostBaseUrl, baseHostURL);
            }
            return hostBaseUrl;
        }
    }
}
