/*
 * Static mappers that copy named properties of PowerShell result objects into DTOs for gateways,
 * beacons, services and accounts. ExtractGateway and ExtractBeacon serve as Select delegates in
 * the command classes. Nested collections are mapped by private helpers through Select, and ToList
 * runs each mapping immediately, so a failure in a nested item surfaces while the parent DTO is
 * being built. Service and account metadata share one ExtractMetadata helper, and no state is kept
 * between calls.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    using System.ComponentModel;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [System.ComponentModel.Localizable(false)]
    public static class Utilities
    {
        public static GatewayDTO ExtractGateway(PSObject psGateway)
        {
            // A null input gives a null DTO rather than an exception, so a mapped collection can
            // contain null items.
            if (psGateway == null)
            {
                return null;
            }

            // Each property is read by its PowerShell property name. Logon and SmartCardFallback
            // are both read as LogonType, and the three string lists are copied into new List
            // instances by ToList.
            var gatewayDto = new GatewayDTO
                                 {
                                     AccessGatewayVersion = psGateway.GetEnumValue<AccessGatewayVersion>("AccessGatewayVersion"),
                                     Name = psGateway.GetStringValue("Name"),
                                     ID = psGateway.GetStringValue("ID"),
                                     Logon = psGateway.GetEnumValue<LogonType>("Logon"),
                                     SmartCardFallback = psGateway.GetEnumValue<LogonType>("SmartCardFallback"),
                                     Address = psGateway.GetStringValue("Address"),
                                     Default = psGateway.GetBoolValue("Default"),
                                     DeploymentType = psGateway.GetEnumValue<DeploymentMode>("DeploymentType"),
                                     CallbackURL = psGateway.GetStringValue("CallbackURL"),
                                     SessionReliability = psGateway.GetBoolValue("SessionReliability"),
                                     RequestTicketTwoSTA = psGateway.GetBoolValue("RequestTicketTwoSTA"),
                                     IPAddress = psGateway.GetStringValue("IPAddress"),
                                     SilentAuthenticationURLs = psGateway.GetValues<string>("SilentAuthenticationURLs").ToList(),
                                     SecureTicketAuthorityURLs = psGateway.GetValues<string>("SecureTicketAuthorityURLs").ToList(),
                                     ClusterNodes = psGateway.GetValues<string>("ClusterNodes").ToList(),
                                 };

            return gatewayDto;
        }

        public static BeaconDTO ExtractBeacon(PSObject psBeacon)
        {
            // Only ID and Address are copied from the beacon object.
            var beaconDTO = new BeaconDTO
                                {
                                    ID = psBeacon.GetStringValue("ID"),
                                    Address = psBeacon.GetStringValue("Address")
                                };

            return beaconDTO;
        }

        public static ServiceDTO ExtractService(PSObject psService)
        {
            if (psService == null)
            {
                return null;
            }

            // ServiceType goes through ExtractServiceType, which can throw. Both beacon lists use
            // ExtractBeacon and GatewayRefs uses ExtractGatewayRef, all evaluated by ToList inside
            // this initializer.
            var serviceDTO = new ServiceDTO
                                 {
                                     ServiceRef = psService.GetStringValue("ServiceRef"),
                                     ID = psService.GetStringValue("ID"),
                                     Name = psService.GetStringValue("Name"),
                                     Description = psService.GetStringValue("Description"),
                                     ServiceType = ExtractServiceType(psService),
                                     Address = psService.GetStringValue("Address"),
                                     InternalBeacons = psService.GetValues<PSObject>("InternalBeacons").Select(ExtractBeacon).ToList(),
                                     ExternalBeacons = psService.GetValues<PSObject>("ExternalBeacons").Select(ExtractBeacon).ToList(),
                                     GatewayRefs = psService.GetValues<PSObject>("GatewayRefs").Select(ExtractGatewayRef).ToList()
                                 };

            return serviceDTO;
        }

        private static ServiceType ExtractServiceType(PSObject psService)
        {
            // The value is read as the configuration-layer ServiceType enum and then translated to
            // the DTO enum of the same name, because the two are distinct types.
            var configServiceType = psService.GetEnumValue<Obrotro.DeliveryServices.RoamingRecords.Configuration.ServiceType>("ServiceType");

            // Example: a configuration value of VPN returns ServiceType.VPN. Any member other than
            // Store, VPN or MerchandisingServer falls out of the switch to the error path.
            switch (configServiceType)
            {
                case Obrotro.DeliveryServices.RoamingRecords.Configuration.ServiceType.Store:
                    return ServiceType.Store;

                case Obrotro.DeliveryServices.RoamingRecords.Configuration.ServiceType.VPN:
                    return ServiceType.VPN;

                case Obrotro.DeliveryServices.RoamingRecords.Configuration.ServiceType.MerchandisingServer:
                    return ServiceType.MerchandisingServer;
            }

            // The unconvertible value is traced before the throw, so it appears in the log even if
            // a caller catches the exception.
            Logger.TraceError("[ExtractServiceType] Unable to convert config service type {0} to DTO", configServiceType);

            // The exception carries the configuration enum's numeric value and names the DTO
            // ServiceType as the target type.
            throw new InvalidEnumArgumentException("ServiceType", (int)configServiceType, typeof(ServiceType));
        }

        private static GatewayRefDto ExtractGatewayRef(PSObject gatewayRefPsObject)
        {
            // A gateway reference holds just its RefId and its Default flag.
            var gatewayRefDto = new GatewayRefDto
                                    {
                                        RefId = gatewayRefPsObject.GetStringValue("RefId"),
                                        Default = gatewayRefPsObject.GetBoolValue("Default")
                                    };

            return gatewayRefDto;
        }

        public static AccountDto ExtractAccount(PSObject psAccount)
        {
            if (psAccount == null)
            {
                return null;
            }

            // MetaData always passes through ExtractMetadata, so it is a ServiceMetaDataDto
            // instance even when the Metadata property gives null. Each annotated service gets its
            // own metadata the same way.
            var accountDto = new AccountDto
                                {
                                    Id = psAccount.GetStringValue("Id"),
                                    Name = psAccount.GetStringValue("Name"),
                                    Description = psAccount.GetStringValue("Description"),
                                    Published = psAccount.GetBoolValue("Published"),
                                    UpdaterType = psAccount.GetEnumValue<UpdaterTypeDto>("UpdaterType"),
                                    RemoteAccessType = psAccount.GetEnumValue<RemoteAccessTypeDto>("RemoteAccessType"),
                                    MetaData = ExtractMetadata(psAccount.GetValue<PSObject>("Metadata")),
                                    AnnotatedServices = psAccount.GetValues<PSObject>("AnnotatedServices").Select(ExtractAnnotatedService).ToList(),
                                };

            return accountDto;
        }

        private static ServiceMetaDataDto ExtractMetadata(PSObject psMetadata)
        {
            var serviceMetaData = new ServiceMetaDataDto();

            // With null input, the returned object keeps whatever defaults ServiceMetaDataDto
            // gives Plugins, TrustSettings and SimpleProperties, instead of the method returning
            // null.
            if (psMetadata != null)
            {
                serviceMetaData.Plugins = psMetadata.GetValues<string>("Plugins").ToList();

                serviceMetaData.TrustSettings =
                    psMetadata.GetValues<PSObject>("TrustSettings").Select(ExtractTrustSetting).ToList();

                serviceMetaData.SimpleProperties =
                    psMetadata.GetValues<PSObject>("SimpleProperties").Select(ExtractSimpleProperty).ToList();
            }

            return serviceMetaData;
        }

        private static TrustSettingDto ExtractTrustSetting(PSObject psTrustSetting)
        {
            // Value is parsed into the TrustValueDto enum by GetEnumValue, while Name stays a
            // string.
            var trustSettingDto = new TrustSettingDto
                                      {
                                          Name = psTrustSetting.GetStringValue("Name"),
                                          Value = psTrustSetting.GetEnumValue<TrustValueDto>("Value")
                                      };

            return trustSettingDto;
        }

        private static SimplePropertyDto ExtractSimpleProperty(PSObject psSimpleProperty)
        {
            // Name and Value are both kept as strings, with no type conversion.
            var simplePropertyDto = new SimplePropertyDto
                                        {
                                            Name = psSimpleProperty.GetStringValue("Name"),
                                            Value = psSimpleProperty.GetStringValue("Value"),
                                        };

            return simplePropertyDto;
        }

        private static AnnotatedServiceDto ExtractAnnotatedService(PSObject psAnnotatedService)
        {
            // Reuses ExtractMetadata, so annotated services and accounts build their metadata
            // identically, including the non-null result for missing metadata.
            var annotatedServiceDto = new AnnotatedServiceDto
                                          {
                                              ServiceRef = psAnnotatedService.GetStringValue("ServiceRef"),
                                              MetaData =
                                                  ExtractMetadata(
                                                      psAnnotatedService.GetValue<PSObject>("Metadata"))
                                          };

            return annotatedServiceDto;
        }
    }
}
