/*
 * Upgrades a roaming feature's XML configuration from older store and authentication service
 * settings during deployment, and provides helpers that afterwards point store and auth
 * configurations back at the roaming one. The deployment step gathers the roaming, auth and store
 * instances and loads the current roaming document and the old configs for the original version.
 * It hands them to AccountsUpgrade and then saves the changed roaming document. The upgrade copies
 * old gateways and beacons first, then adds the auth signing certificate and trusted issuer, then
 * gives each store one service record and one account. The post-upgrade methods read values from
 * the finished roaming document, so they rely on that earlier run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Security;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;
using Obrotro.DeliveryServices.Framework.Web;
using Obrotro.DeliveryServices.Framework;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;


namespace Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade
{
    /// <summary>
    /// Deployment step that rewrites the roaming configuration file, using the old store and auth
    /// settings found for the original version.
    /// </summary>
    public class AccountsUpdateRoamingFromStoresDeploymentStep : DeploymentStep
    {
        private IFrameworkController FrameworkController { get; set; }
        private Version OriginalVersion { get; set; }
        /// <summary>
        /// The instance properties are set by the constructor or by Execute, so RoamingInstance,
        /// AuthInstance and StoreInstances stay null until Execute runs.
        /// </summary>
        private WebFeatureInstance RoamingInstance { get; set; }
        private WebFeatureInstance PreviousRoamingInstance { get; set; }
        private WebFeatureInstance AuthInstance { get; set; }
        private List<WebFeatureInstance> StoreInstances { get; set; }

        /// <summary>
        /// previousInstance may be null; Execute then reads the old roaming config from the current
        /// roaming instance.
        /// </summary>
        public AccountsUpdateRoamingFromStoresDeploymentStep(IFrameworkController frameworkController, Version originalVersion, RoamingFeatureInstance previousInstance)
        {
            FrameworkController = frameworkController;
            OriginalVersion = originalVersion;
            PreviousRoamingInstance = previousInstance;
        }
        /// <summary>
        /// The property bag is not read; all inputs come from the framework controller and the
        /// constructor arguments.
        /// </summary>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            RoamingInstance = AccountsUpgradeUtilities.GetRoamingInstance(FrameworkController);
            StoreInstances = AccountsUpgradeUtilities.GetStoreInstances(FrameworkController);
            AuthInstance = AccountsUpgradeUtilities.GetAuthInstance(FrameworkController);

            var newRoamingConfig = AccountsUpgradeUtilities.GetCurrentConfig(RoamingInstance);
            // Uses the previous instance when one was given and otherwise the current instance,
            // reading its feature.config as it was at OriginalVersion.
            var oldRoamingConfig = AccountsUpgradeUtilities.GetOriginalConfig(PreviousRoamingInstance ?? RoamingInstance, OriginalVersion, "feature.config");
            var auth = AccountsUpgradeUtilities.GetAuthDetails(AuthInstance, OriginalVersion);
            // One StoreDetails per store instance, kept in list order, so service records and
            // accounts are appended in that same order.
            var stores =
                StoreInstances.Select(x =>
                                      AccountsUpgradeUtilities.GetStoreDetails(x, OriginalVersion)).ToList();

            // Changes newRoamingConfig in memory only; nothing reaches disk until the Save below,
            // so an exception here leaves the file untouched.
            AccountsUpgrade.UpgradeRoamingDuringUpgrade(newRoamingConfig, oldRoamingConfig, auth, stores);

            // The result is always written to the current roaming instance's config location, even
            // when the old config came from the previous instance.
            var roamingFeatureConfig = RoamingInstance.FindConfigurableInstance();
            newRoamingConfig.Save(roamingFeatureConfig.ConfigLocation);
        }
    }
  
    /// <summary>
    /// Has only static members: one entry point for the roaming upgrade, two for the later store
    /// and auth updates, and private helpers that build the XML.
    /// </summary>
    public class AccountsUpgrade
    {
        /// <summary>
        /// Every account id is produced through this delegate, so each account gets a freshly
        /// generated GUID string.
        /// </summary>
        private static readonly Func<string> guidGenerator = NewGuid;
        
        private static string NewGuid()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Order matters: store service records look up beacons in newRoamingConfig by id, so the
        /// old beacons must be copied in first. Otherwise the store beacons resolve to empty
        /// strings and are dropped.
        /// </summary>
        public static void UpgradeRoamingDuringUpgrade(XmlDocument newRoamingConfig, XmlDocument oldRoamingConfig, AuthDetails auth, List<StoreDetails> stores)
        {
            UpgradeRoamingWithOldGatewaysAndBeacons(newRoamingConfig, oldRoamingConfig);
            UpgradeRoamingWithAuthDuringUpgrade(newRoamingConfig, auth); 
            
            foreach (var store in stores)
            {
                UpgradeRoamingWithStoreDuringUpgrade(newRoamingConfig, store);
            }
        }

        /// <summary>
        /// Trusts the old authentication service's token issuer: its signing certificate is
        /// registered and the issuer is added under trustedIssuers.
        /// </summary>
        private static void UpgradeRoamingWithAuthDuringUpgrade(XmlDocument newRoamingConfig, AuthDetails auth)
        {
            // Both the issuer id and the signing certificate id come from the old auth service
            // whose displayName is 'Authentication Token Producer'.
            string issuerId = auth.OldConfig.SelectText("/configuration/obrotro.deliveryservices/tokenManager/services/service[@displayName='Authentication Token Producer']/@id");
            string signingCertificateId = auth.OldConfig.SelectText("/configuration/obrotro.deliveryservices/tokenManager/services/service[@displayName='Authentication Token Producer']/relyingParties/@signingId");
            // The signing id read just above is placed into the XPath to find that certificate's
            // thumbprint.
            string certificateThumbPrint = auth.OldConfig.SelectText("/configuration/obrotro.deliveryservices/certificateManager/certificates/add[@id='{0}']/@thumb", signingCertificateId);
            
            //t roaming.certificates.add
            XmlElement certificates = newRoamingConfig.SelectElement("/configuration/obrotro.deliveryservices/certificateManager/certificates");
            // Skips adding the certificate when an entry with the same id already exists, so the
            // certificate list holds no duplicates.
            if (!certificates.HasElement("add[@id='{0}']", signingCertificateId))
            {
                XmlElement certificate = certificates.CreateChildElement("add");
                certificate.SetAttribute("id", signingCertificateId);
                certificate.SetAttribute("thumb", certificateThumbPrint);
            }

            // t roaming.tokenManger.service.trustedIssuers.add
            XmlElement trustedIssuers = newRoamingConfig.SelectElement("/configuration/obrotro.deliveryservices/tokenManager/services/service/trustedIssuers", issuerId);
            // Unlike the certificate, the issuer is added without any existence check, so each
            // call appends another entry.
            XmlElement addIssuer = trustedIssuers.CreateChildElement("add");
            addIssuer.SetAttribute("id", issuerId);
            // CombineUrlPaths keeps exactly one slash at the join; for example "a/b/" and
            // "/auth/v1/token" give "a/b/auth/v1/token".
            addIssuer.SetAttribute("location", CombineUrlPaths(auth.ServiceBaseUrl, "/auth/v1/token"));
            addIssuer.SetAttribute("verifyId", signingCertificateId);
        }

        /// <summary>
        /// The old gateways and old beacon configuration are independent of the old store/auth service records.
        /// The gateway/beacon are used directly in the roaming configuration for the installation of the roaming feature prior to account upgrade.
        /// </summary>
        private static void UpgradeRoamingWithOldGatewaysAndBeacons(XmlDocument newRoamingConfig, XmlDocument oldRoamingConfig)
        {
            // These nodes belong to oldRoamingConfig, a different XmlDocument. XmlNode.AppendChild
            // rejects nodes from another document, so they go through AppendForeignChildren.
            XmlElement gateways = newRoamingConfig.SelectElement("/configuration/obrotro.deliveryservices/roamingRecords/gateways");
            IEnumerable<XmlElement> gatewayElems = oldRoamingConfig.SelectElements("/configuration/obrotro.deliveryservices/roamingRecords/gateways/gateway");
            gateways.AppendForeignChildren(gatewayElems);

            // Internal and external beacons are copied under their matching parents, which keeps
            // the internal/external split from the old document.
            IEnumerable<XmlElement> internalBeaconElements = oldRoamingConfig.SelectElements("/configuration/obrotro.deliveryservices/roamingRecords/beacons/internal/beacon");
            XmlElement internalBeaconElement = newRoamingConfig.SelectElement("/configuration/obrotro.deliveryservices/roamingRecords/beacons/internal");
            internalBeaconElement.AppendForeignChildren(internalBeaconElements);

            IEnumerable<XmlElement> externalBeaconElements = oldRoamingConfig.SelectElements("/configuration/obrotro.deliveryservices/roamingRecords/beacons/external/beacon");
            XmlElement externalBeaconElement = newRoamingConfig.SelectElement("/configuration/obrotro.deliveryservices/roamingRecords/beacons/external");
            externalBeaconElement.AppendForeignChildren(externalBeaconElements);
        }

        /// <summary>
        /// Adds one service record and one account for a store, linked by the store's ServiceRef.
        /// </summary>
        private static void UpgradeRoamingWithStoreDuringUpgrade(XmlDocument newRoamingConfig, StoreDetails store)
        {
            var accountsElement = newRoamingConfig.SelectElement("/configuration/obrotro.deliveryservices/roamingRecords/accounts");
            var serviceElement = newRoamingConfig.SelectElement("/configuration/obrotro.deliveryservices/roamingRecords/serviceRecords");

            //t roaming.serviceRecords.serviceRecord
            AddServiceElement(serviceElement, store);

            //t roaming.accounts.account
            AddAccountElement(accountsElement, store.Name, store.ServiceRef);
        }

        /// <summary>
        /// Must run after the roaming upgrade, because it reads the service record with this
        /// store's ServiceRef from newRoamingDoc.
        /// </summary>
        public static void UpdateStoreForAccountsPostUpgrade(XmlDocument newStoreConfig, StoreDetails store, AuthDetails auth, XmlDocument newRoamingDoc)
        {
            // Both endpoints are built from service base URLs with CombineUrlPaths, so trailing
            // and leading slashes are normalised.
            string mStoreEndpoint = CombineUrlPaths(store.ServiceBaseUrl, "endpoints/v1");
            string mAuthEndpoint = CombineUrlPaths(auth.ServiceBaseUrl, "endpoints/v1");
            // Finds the record that AddServiceElement created for this store, matched on its
            // serviceRef attribute.
            var sr = newRoamingDoc.SelectElement("/configuration/obrotro.deliveryservices/roamingRecords/serviceRecords/serviceRecord[@serviceRef='{0}']", store.ServiceRef);
            var rsr = GenerateRuntimeServiceRecordXml(sr);

            var discoveryNode = newStoreConfig.SelectElement("/configuration/obrotro.deliveryservices/discovery");
            // The serialized runtime service record is stored as a string attribute on the store's
            // discovery element.
            discoveryNode.SetAttribute("serviceRecord", rsr);
            discoveryNode.SetAttribute("storeendpoint", mStoreEndpoint);
            discoveryNode.SetAttribute("authendpoint", mAuthEndpoint);
        }

        /// <summary>
        /// Registers the roaming token service with the auth service: its certificate goes into the
        /// certificate list and its issuer id is added as a relying party.
        /// </summary>
        public static void UpdateAuthForRoamingPostUpgrade(XmlDocument newAuthConfig, AuthDetails auth, XmlDocument newRoamingDoc)
        {
            // These XPaths have no predicates, so each one reads the first matching node in
            // document order.
            string issuerId = newRoamingDoc.SelectText("/configuration/obrotro.deliveryservices/tokenManager/services/service/@id");
            string certId = newRoamingDoc.SelectText("/configuration/obrotro.deliveryservices/certificateManager/certificates/add/@id");
            string certThumb = newRoamingDoc.SelectText("/configuration/obrotro.deliveryservices/certificateManager/certificates/add/@thumb");

            // /t auth.certificateManager.certificates.add 
            XmlElement certificate = newAuthConfig.CreateElement("add");
            certificate.SetAttribute("id", certId);
            certificate.SetAttribute("thumb", certThumb);

            XmlElement certificates = newAuthConfig.SelectElement("/configuration/obrotro.deliveryservices/certificateManager/certificates");
            if (!certificates.HasElement("add[@id='{0}']", certId))
            {
                // Inserted at child index 2 of the certificates element rather than appended.
                certificates.InsertChildAt(certificate, 2);
            }

            // The relying party is inserted with no duplicate check, so repeated calls add
            // repeated entries.
            XmlElement relyingParty = newAuthConfig.CreateElement("add");
            relyingParty.SetAttribute("id", issuerId);
            relyingParty.SetAttribute("encipherId", certId);

            XmlElement relyingParties = newAuthConfig.SelectElement("/configuration/obrotro.deliveryservices/tokenManager/services/service[@displayName='{0}']/relyingParties", "Authentication Token Producer");
            relyingParties.InsertChildAt(relyingParty, 2);
        }

        /// <summary>
        /// Builds a runtime service record DTO from a roaming serviceRecord element and its
        /// referenced gateways, then serializes it to a string.
        /// </summary>
        private static string GenerateRuntimeServiceRecordXml(XmlElement sourceElement)
        {
            // Indexes every roaming gateway by id. ToDictionary throws on a duplicate id, and a
            // gateway without an id is keyed by the empty string.
            var gatewayLookup = sourceElement.OwnerDocument.SelectElements("/configuration/obrotro.deliveryservices/roamingRecords/gateways/gateway").
                ToDictionary(gw => gw.GetAttribute("id"));

            // The single description becomes the only entry in LocalisedServiceDescriptions.
            var srDescription = sourceElement.GetAttribute("srDescription");
            var runtimeServiceRecord = new serviceListType
                {
                    SRID = sourceElement.GetAttribute("srID"),
                    Name = sourceElement.GetAttribute("srName"),
                    LocalisedServiceDescriptions = new[] { new localisedStringType { Value = srDescription } },
                    type = sourceElement.GetAttribute("srType"),
                    Address = new addressType {Value = sourceElement.GetAttribute("srAddress")},
                    Beacons = new beaconListType
                        {
                            Internal =
                                sourceElement.SelectAttributes("beacons/internal/beacon/location/@path").Select(a => a.Value).ToArray(),
                            External =
                                sourceElement.SelectAttributes("beacons/external/beacon/location/@path").Select(a => a.Value).ToArray(),
                        },
                    Gateways = sourceElement.SelectElements("gateways/gateway")
                                            .Select(gwRefElement => ToRuntimeGateway(gwRefElement, gatewayLookup))
                                            .Where(IsNotNull)
                                            .ToArray()
                };

            // XmlFormatter turns the populated DTO into the string that
            // UpdateStoreForAccountsPostUpgrade stores on the discovery element.
            return XmlFormatter<serviceListType>.Format(runtimeServiceRecord);
        }

        /// <summary>
        /// Resolves a gateway reference (refId plus default flag) against the roaming gateways to
        /// build a runtime gateway entry.
        /// </summary>
        private static gatewayType ToRuntimeGateway(XmlElement gatewayRefElement, Dictionary<string, XmlElement> gatewayLookup)
        {
            var refId = gatewayRefElement.GetAttribute("refId");
            // Convert.ToBoolean throws on any value other than true or false (case-insensitive);
            // a missing attribute, which GetAttribute returns as an empty string, is read as false.
            var defaultValue = gatewayRefElement.GetAttribute("default");
            var isDefault = !String.IsNullOrEmpty(defaultValue) && Convert.ToBoolean(defaultValue);
            var gatewayElement = gatewayLookup.GetOrDefault(refId);
            // A refId with no matching gateway returns null, and the caller's IsNotNull filter
            // then drops that entry.
            if (gatewayElement == null) return null;

            // The main auth value and the smartcard fallback are parsed separately, then combined
            // into one gateway auth type.
            var authTypeValue = EnumParser<authType>.Parse(gatewayElement.GetAttribute("auth"));
            var authTypeFallback = EnumParser<authType>.Parse(gatewayElement.GetAttribute("smartcardfallback"));
            var gatewayAuthType = DiscoveryDtoUtilities.GetGatewayAuthType(authTypeValue, authTypeFallback);

            var gatewayEntry = new gatewayType
            {
                Name = gatewayElement.GetAttribute("name"),
                Default = isDefault,
                Auth = gatewayAuthType,
                Edition = EnumParser<editionType>.Parse(gatewayElement.GetAttribute("edition")),
                Location = gatewayElement.SelectText("location/@path"),
                RewriteMode = EnumParser<rewriteModeType>.Parse(gatewayElement.GetAttribute("rwmode"))
            };
            return gatewayEntry;
        }

        /// <summary>
        /// Appends an account named after the store; its description repeats the name, and the
        /// account points at the store's service record.
        /// </summary>
        private static void AddAccountElement(XmlElement accountsElement, string name, string serviceRef)
        {
            var account = accountsElement.CreateChildElement("account");
            account.SetAttribute("id", guidGenerator());
            account.SetAttribute("name", name);
            account.SetAttribute("description", name);
            account.SetAttribute("published", "true");
            account.SetAttribute("updaterType", "None");
            account.SetAttribute("remoteAccessType", "None");
            // Setting InnerXml replaces all children with one annotated service record for
            // serviceRef, plus empty metadata sections.
            account.InnerXml =
                       "<annotatedServices><clear />" +
                        String.Format("<annotatedServiceRecord serviceRef=\"{0}\">", serviceRef) +
                               "<metadata><plugins><clear /></plugins><trustSettings><clear /></trustSettings><properties><clear /></properties></metadata>" +
                        "</annotatedServiceRecord></annotatedServices>" +
                        "<metadata><plugins><clear /></plugins><trustSettings><clear /></trustSettings><properties><clear /></properties></metadata>";
        }

        /// <summary>
        /// Builds a roaming serviceRecord from the old store config. Gateways become references by
        /// id, and beacons are copied from the roaming beacon set.
        /// </summary>
        private static void AddServiceElement(XmlElement serviceRecordsElement, StoreDetails storeDetails)
        {
            var document = serviceRecordsElement.OwnerDocument;
            var serviceElem = serviceRecordsElement.CreateChildElement("serviceRecord");
            serviceElem.SetAttribute("serviceRef", storeDetails.ServiceRef);

            // The old service record name also serves as the description.
            var srName = storeDetails.OldConfig.SelectText("/configuration/obrotro.deliveryservices/serviceRecord/@srName");
            serviceElem.SetAttribute("srName", srName);
            serviceElem.SetAttribute("srDescription", srName);

            var srId = storeDetails.OldConfig.SelectText("/configuration/obrotro.deliveryservices/serviceRecord/@srID");
            serviceElem.SetAttribute("srID", srId);

            serviceElem.SetAttribute("srType", "Store");
            // The address is the base URL with "/discovery" appended by plain concatenation.
            serviceElem.SetAttribute("srAddress", storeDetails.ServiceBaseUrl + "/discovery");


            // Old gateways become refId references, which ToRuntimeGateway later resolves against
            // the roaming gateway list.
            var gateways = storeDetails.OldConfig.SelectElements("/configuration/obrotro.deliveryservices/serviceRecord/gateways/gateway").Select(ToGatewayRefXml);
            var gtData = String.Join("", gateways.ToArray());
            
            // Maps beacon id to full beacon XML across both internal and external roaming beacons.
            // A duplicate id anywhere in those two sets makes ToDictionary throw.
            var beaconXmlById = document.SelectElements("/configuration/obrotro.deliveryservices/roamingRecords/beacons/internal/beacon")
                                      .Concat(document.SelectElements("/configuration/obrotro.deliveryservices/roamingRecords/beacons/external/beacon"))
                                      .ToDictionary(beaconElement => beaconElement.GetAttribute("id"),
                                                    beaconElement => beaconElement.OuterXml);
            
            // Each old beacon id is swapped for the matching roaming beacon's XML.
            var internalBeacons = storeDetails.OldConfig.SelectElements("/configuration/obrotro.deliveryservices/serviceRecord/beacons/internal/beacon").
                Select(x => ToBeaconXml(x ,beaconXmlById));
            var iBeaconData = String.Join("", internalBeacons.ToArray());

            var externalBeacons = storeDetails.OldConfig.SelectElements("/configuration/obrotro.deliveryservices/serviceRecord/beacons/external/beacon").
                Select(x => ToBeaconXml(x, beaconXmlById));
            var eBeaconData = String.Join("", externalBeacons.ToArray());

            // Each section starts with <clear />, followed by the joined fragments; if a list is
            // empty, only <clear /> remains.
            serviceElem.InnerXml = "<gateways><clear />" + gtData + "</gateways>" +
                        "<beacons><internal><clear />" + iBeaconData + "</internal><external><clear />" + eBeaconData + "</external></beacons>";
        }

        private static string ToBeaconXml(XmlElement beaconElement, Dictionary<string, string> beaconXmlById)
        {
            var id = beaconElement.GetAttribute("id");
            // Ids not present in the roaming beacons map to an empty string, so String.Join leaves
            // them out.
            var beaconNode = beaconXmlById.GetOrDefault(id) ?? "";
            return beaconNode;
        }

        /// <summary>
        /// Builds a reference string; for example, default="true" and id="g1" give &lt;gateway
        /// default="true" refId="g1" /&gt;, and a missing attribute becomes an empty value.
        /// </summary>
        private static string ToGatewayRefXml(XmlElement gatewayRefElement)
        {
            var isDefault = gatewayRefElement.GetAttribute("default");
            var gatewayId = gatewayRefElement.GetAttribute("id");
            return String.Format("<gateway default=\"{0}\" refId=\"{1}\" />", isDefault, gatewayId);
        }

        private static string CombineUrlPaths([System.ComponentModel.Localizable(false)] string baseUrl, [System.ComponentModel.Localizable(false)] string relativeUrl)
        {
            var trimChars = new[] { '/' };
            // Trims every trailing slash from the base and every leading slash from the relative
            // part, then joins them with one slash.
            return baseUrl.TrimEnd(trimChars) + "/" + relativeUrl.TrimStart(trimChars);
        }

        /// <summary>
        /// Loads the whole XML file from the file's full path into a new document.
        /// </summary>
        public static XmlDocument CreateXmlDocument(FileInfo file)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(file.FullName);
            return xmlDocument;
        }

        /// <summary>
        /// Generic predicate passed as a method group to Where, to drop unresolved gateways.
        /// </summary>
        private static bool IsNotNull<T>(T value) where T : class
        {
            return value != null;
        }
    }

    /// <summary>
    /// Details shared by store and auth services: the old configuration document, a name and the
    /// service base URL.
    /// </summary>
    public class ServiceDetails
    {
        public XmlDocument OldConfig { get; set; }
        public string Name { get; set; }
        public string ServiceBaseUrl { get; set; }
    }

    /// <summary>
    /// Adds the ServiceRef that links a store's service record to its account in the roaming
    /// configuration.
    /// </summary>
    public class StoreDetails : ServiceDetails
    {
        public string ServiceRef { get; set; }
    }

    /// <summary>
    /// Adds no members; the separate type keeps auth details distinct from store details in method
    /// signatures.
    /// </summary>
    public class AuthDetails : ServiceDetails
    {
    }
}
