/*
 * Reads the roaming records configuration section and turns it into a plain object model of
 * accounts. Create finds the section and hands it to ParseSection. ParseSection first builds a
 * lookup of gateways by ID and a lookup of service records by service ref, then maps each account
 * through those lookups. Annotated services resolve their service record by ref, and each service
 * record resolves its gateways by ID. Metadata, trust settings and properties are copied into
 * simple classes, which together with the account classes form the result model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.RoamingRecords.Configuration;
using Obrotro.DeliveryServices.ServiceRecords.Configuration;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.AccountsService
{
    public class AccountsServiceConfigurationParser
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;
        /// <summary>
        /// Used whenever SectionPath is left null, so a parser created with no settings still reads
        /// this section.
        /// </summary>
        public static readonly string DefaultSectionPath = "obrotro.deliveryservices/roamingRecords";

        /// <summary>
        /// Set this before calling Create; it is read only there.
        /// </summary>
        public string SectionPath { get; set; }

        /// <summary>
        /// Creates the Accounts Service configuration from the configuration stored in the file.   Returns null
        /// if no configuration was found.
        /// </summary>
        /// <returns></returns>
        public AccountsServiceConfiguration Create()
        {
            // GetSection yields null both when nothing exists at the path and when the section
            // there is not a RoamingRecordsSection, so both cases end up on the null branch below.
            RoamingRecordsSection roamingRecordsSection = GetSection<RoamingRecordsSection>(SectionPath ?? DefaultSectionPath);
            tracer.WriteVerbose("roamingrecords section: {0}", roamingRecordsSection);

            if (roamingRecordsSection == null)
            {
                tracer.WriteError("Failed to find roaming configuration");
                // A missing section is reported by returning null rather than throwing, so callers
                // must check for null.
                return null;
            }

            try
            {
                return ParseSection(roamingRecordsSection);
            }
            catch (Exception e)
            {
                tracer.WriteError("Failed to parse roaming section: {0}", e);
                // The bare throw rethrows the same exception with its stack intact after logging,
                // so parse errors still reach the caller.
                throw;
            }
        }

        /// <summary>
        /// Parses the roaming section in the configuration file to produce a strongly typed object model.
        /// 
        /// This code relies heavily on LINQ and various dictionaries.
        /// 
        /// First, the gateway and service record configuration are parsed and indexed by ID in Dictionaries.
        /// Then each account is mapped to an AccountConfiguration instance.
        /// </summary>
        /// <param name="roamingSection"></param>
        /// <returns></returns>
        private static AccountsServiceConfiguration ParseSection(RoamingRecordsSection roamingSection)
        {
            // Index the gateway by their ID
            var gatewaysById = roamingSection.Gateways
                .OfType<GatewayElement>()
                .ToDictionary(gw => gw.ID);

            // Create the service record configurations and index by their ref
            Dictionary<string, serviceListType> servicesByRef = roamingSection
                .ServiceRecords
                .Cast<ServiceRecordElement>()
                .Select(sr => new
                {
                    ServiceRef = sr.ServiceRef,
                    ServiceRecord = ParseServiceRecord(sr, gatewaysById)
                })
                .ToDictionary(x => x.ServiceRef, x => x.ServiceRecord);


            // Both lookups are complete before any account is mapped, so an account can refer to
            // any service record wherever it appears in the file. The ToDictionary calls above
            // throw on a duplicate gateway ID or service ref, and Cast throws on an element of the
            // wrong type, while OfType skips it; either exception passes through Create's
            // log-and-rethrow.
            var accountService = new AccountsServiceConfiguration
            {
                Accounts = roamingSection.Accounts
                    .Cast<AccountElement>()
                    .Select(accountElement => ParseAccountElement(accountElement, servicesByRef))
                    .ToList()
            };
            return accountService;
        }

        /// <summary>
        /// Parses the account element from the configuration file to produce a strongly typed object model.  This
        /// conversion also resolves references to service records.
        /// </summary>
        /// <param name="accountElement"></param>
        /// <param name="servicesByRef"></param>
        /// <returns></returns>
        private static AccountConfiguration ParseAccountElement(AccountElement accountElement, Dictionary<string, serviceListType> servicesByRef)
        {
            // Scalar fields are copied as they are. Only AnnotatedServiceDescriptions needs
            // servicesByRef, because that is where service refs are turned into service records.
            var account = new AccountConfiguration
            {
                Id = accountElement.Id,
                Name = accountElement.Name,
                Description = accountElement.Description,
                Published = accountElement.Published,
                UpdaterType = accountElement.UpdaterType,
                RemoteAccessType = accountElement.RemoteAccessType,
                AnnotatedServiceDescriptions = ParseAnnotatedServiceDesciptionElements(accountElement.AnnotatedServices, servicesByRef),
                Metadata = ParseMetadata(accountElement.Metadata)
            };
            return account;
        }

        /// <summary>
        /// Produces one description per element. An element whose ref matches no service record is
        /// still kept, not dropped.
        /// </summary>
        private static List<AnnotatedServiceDescription> ParseAnnotatedServiceDesciptionElements(AnnotatedServiceRecordElementCollection annotatedServiceRecordelements, Dictionary<string, serviceListType> servicesByRef)
        {
            return annotatedServiceRecordelements
                .Cast<AnnotatedServiceRecordElement>()
                .Select(asre => ParseAnnotatedServiceRecordElement(asre, servicesByRef))
                .ToList();
        }

        private static AnnotatedServiceDescription ParseAnnotatedServiceRecordElement(AnnotatedServiceRecordElement element, Dictionary<string, serviceListType> servicesByRef)
        {
            // Unlike ToGateways, no null filter is applied here, so whatever GetOrDefault gives
            // for an unknown ref is stored as the ServiceRecord.
            var annotatedServiceDescription = new AnnotatedServiceDescription
            {
                ServiceRecord = servicesByRef.GetOrDefault(element.ServiceRef),
                Metadata = ParseMetadata(element.Metadata)
            };

            return annotatedServiceDescription;
        }

        private static Metadata ParseMetadata(MetadataElement metadataElement)
        {
            // A missing metadata element gives null Metadata, not an object with empty lists, so
            // consumers must check for null before reading Plugins, TrustSettings or Properties.
            Metadata metadata = null;
            if (metadataElement != null)
            {
                // Plugins are reduced to their names only. Trust settings and simple properties
                // become Name/Value pairs through the two helpers below.
                metadata = new Metadata
                {
                    Plugins = metadataElement.Plugins
                        .Entries()
                        .Select(p => p.Name)
                        .ToList(),

                    TrustSettings = metadataElement.TrustSettings
                        .Entries()
                        .Select(ParseTrustSetting)
                        .ToList(),
                    
                    Properties = metadataElement.SimpleProperties
                        .Entries()
                        .Select(ParseSDProperty)
                        .ToList()
                };
            }
            return metadata;
        }

        private static SDProperty ParseSDProperty(SimplePropertyElement propertyElement)
        {
            // Name and Value are both kept as strings, with no parsing or checks.
            var p = new SDProperty
            {
                Name = propertyElement.Name,
                Value = propertyElement.Value
            };
            return p;
        }

        private static TrustSetting ParseTrustSetting(TrustSettingElement trustSettingElement)
        {
            // Value is carried over as a TrustValue, so any typing of the trust value comes from
            // the configuration element.
            var ts = new TrustSetting
            {
                Name = trustSettingElement.Name,
                Value = trustSettingElement.Value
            };
            return ts;
        }

        private static serviceListType ParseServiceRecord(ServiceRecordElement serviceRecord, Dictionary<string, GatewayElement> gatewaysById)
        {
            // Builds the discovery DTO for one service record. The description becomes a single
            // localised string tagged "en". SRID comes from ID, and type is the enum's ToString
            // name. Beacon lists come from ToBeaconAddresses and the gateway array from
            // ToGateways, and either can be null.
            var srd = new serviceListType
            {
                Address = new addressType { Value = serviceRecord.Address },
                Name = serviceRecord.Name,
                Beacons = new beaconListType
                {
                    Internal = ToBeaconAddresses(serviceRecord.Beacons.Internal),
                    External = ToBeaconAddresses(serviceRecord.Beacons.External)
                },
                Gateways = ToGateways(serviceRecord.GatewayRefs.OfType<GatewayRefElement>().ToList(), gatewaysById),
                LocalisedServiceDescriptions = new[] { new localisedStringType { lang = "en", Value = serviceRecord.Description } },
                SRID = serviceRecord.ID,
                type = serviceRecord.ServiceType.ToString()
            };
            return srd;
        }


        #region GatewayType

        private static gatewayType[] ToGateways(List<GatewayRefElement> gatewayRefs, Dictionary<string, GatewayElement> gatewaysById)
        {
            // Returns null rather than an empty array when the record has no gateway refs or the
            // section defines no gateways.
            if(CollectionUtils.IsNullOrEmpty(gatewayRefs) || CollectionUtils.IsNullOrEmpty(gatewaysById))
            {
                return null;
            }

            // Refs that name no known gateway are dropped without notice. For example, refs A, B
            // and C where only A and C are defined give two gateways in the order A, C. Each one
            // takes its Default flag from its own ref, not from the gateway definition.
            return gatewayRefs
                .Select(gatewayRef => new { Ref = gatewayRef, Details = gatewaysById.GetOrDefault(gatewayRef.RefId) })
                .Where(x => x.Details != null)
                .Select(x => ToGateway(x.Details, x.Ref.Default))
                .ToArray();
        }

        private static gatewayType ToGateway(GatewayElement gateway, bool isDefault)
        {
            // Auth is worked out from both the Auth and the SmartCardFallback strings once each
            // has been parsed into authType. Edition and RewriteMode are parsed from strings the
            // same way, and Location keeps only the path.
            var g = new gatewayType
                        {
                            Auth = DiscoveryDtoUtilities.GetGatewayAuthType(EnumParser<authType>.Parse(gateway.Auth), EnumParser<authType>.Parse(gateway.SmartCardFallback)),
                            Default = isDefault,
                            Edition = EnumParser<editionType>.Parse(gateway.Edition),
                            Location = gateway.Location.Path,
                            Name = gateway.Name,
                            RewriteMode = EnumParser<rewriteModeType>.Parse(gateway.RWMode)
                        };
            return g;
        }

        #endregion


        private static string[] ToBeaconAddresses(BeaconElementCollection beacons)
        {
            // A null collection gives null, and an empty one gives an empty array. Each beacon is
            // reduced to its location path.
            var addresses = beacons == null ? null : beacons.Cast<BeaconElement>().Select(beacon => beacon.Location.Path).ToArray();
            return addresses;
        }

        private static T GetSection<T>(string sectionName) where T : class
        {
            var section = ConfigurationUtil.GetSection(sectionName);
            tracer.WriteVerbose("Section at path '{0}' : {1}", sectionName, section);

            // The as cast yields null on a type mismatch instead of throwing, which is why Create
            // cannot tell a wrong section type from a missing one.
            var s = (section as T);
            tracer.WriteVerbose("Cast to desired type({1}): {0}", s, typeof(T).Name);
            return s;
        }
    }

    public class AccountsServiceConfiguration
    {
        public AccountsServiceConfiguration()
        {
            // Starting with an empty list means a default instance never has null Accounts.
            // ParseSection replaces it with the parsed list.
            this.Accounts = new List<AccountConfiguration>();
        }

        public List<AccountConfiguration> Accounts { get; set; }
    }

    /// <summary>
    /// One account as parsed from configuration. Its service descriptions already hold the resolved
    /// service records instead of refs.
    /// </summary>
    public class AccountConfiguration
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Published { get; set; }

        public UpdaterType UpdaterType { get; set; }
        public RemoteAccessType RemoteAccessType { get; set; }

        public List<AnnotatedServiceDescription> AnnotatedServiceDescriptions { get; set; }

        public Metadata Metadata { get; set; }
    }

    /// <summary>
    /// Built only by ParseMetadata, which fills all three lists or leaves the whole object null.
    /// </summary>
    public class Metadata
    {
        public List<string> Plugins { get; set; }
        public List<TrustSetting> TrustSettings { get; set; }
        public List<SDProperty> Properties { get; set; }
    }

    /// <summary>
    /// Pairs a resolved service record with the metadata set on the account's reference to it. The
    /// same service record can appear under several accounts with different metadata.
    /// </summary>
    public class AnnotatedServiceDescription
    {
        public serviceListType ServiceRecord { get; set; }
        public Metadata Metadata { get; set; }
    }

    public class TrustSetting
    {
        public string Name { get; set; }
        public TrustValue Value { get; set; }
    }

    public class SDProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Wraps the caller's claims principal.
    /// </summary>
    public class AccountRequest
    {
        public IClaimsPrincipal ClaimsPrincipal { get; set; }
    }
}
