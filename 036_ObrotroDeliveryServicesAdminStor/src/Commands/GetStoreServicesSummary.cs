/*
 * Wraps the Get-DSStoreServicesSummary command and turns its PowerShell output into
 * StoreSiteSummary objects. After the runner executes the command, SetResult maps each returned
 * PSObject through ToStoreSiteSummary. That mapping reads named members with PowerShellObjectUtils
 * and builds nested farmsets, farms, generic-application options, secure-access options and
 * gateway keys. Summaries build up in one list exposed by StoreSummaries, so calling SetResult
 * again appends to it rather than replacing it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class GetStoreServicesSummary : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText
        {
            get { return "Get-DSStoreServicesSummary"; }
        }

        /// <summary>
        /// Returns the live list held by the command, so callers see summaries added by any later
        /// SetResult call.
        /// </summary>
        public List<StoreSiteSummary> StoreSummaries
        {
            get { return storeSummaries; }
        }

        /// <summary>
        /// Sets the commands result - Making sure there is a result of course.
        /// </summary>
        /// <param name="results">The results</param>
        public void SetResult(Collection<PSObject> results)
        {
            // When HasResult reports no result, the list is left unchanged.
            if (!PowerShellObjectUtils.HasResult(results)) return;
            
            foreach (var psObject in results)
            {
                var storeSiteSummary = ToStoreSiteSummary(psObject);
                storeSummaries.Add(storeSiteSummary);
            }
        }

        private static StoreSiteSummary ToStoreSiteSummary(PSObject psObject)
        {
            // Either certificate member may be null. Each is wrapped in a Certificate only when
            // present, and otherwise stays null on the summary.
            var serviceTokenCertificate = PowerShellObjectUtils.GetCertificateMemberValue(psObject, "ServiceTokenCertificate");
            var iisCertificate = PowerShellObjectUtils.GetCertificateMemberValue(psObject, "IISCertificate");

            var storeSiteSummary = new StoreSiteSummary
            {
                Url = PowerShellObjectUtils.GetStringMemberValue(psObject, "Url"),
                IISSiteDetails = IISUtils.GetIISSiteDetails(psObject),
                IISCertificate = iisCertificate == null ? null : new Certificate(iisCertificate),
                ServiceId = PowerShellObjectUtils.GetStringMemberValue(psObject, "ServiceId"),
                ServiceTokenCertificate = serviceTokenCertificate == null ? null : new Certificate(serviceTokenCertificate),
                ServiceTokenCertificateId = PowerShellObjectUtils.GetStringMemberValue(psObject, "ServiceTokenCertificateId"),
                IsApplicationSyncEnabled = PowerShellObjectUtils.GetBoolMemberValue(psObject, "IsApplicationSyncEnabled"),
                GenericApplicationsOptions = GetGenericApplicationsOptions(psObject),
                SecureAccessOptions = GetSecureAccessOptions(psObject),
                UseHttps = PowerShellObjectUtils.GetBoolMemberValue(psObject, "UseHttps"),
                IsPnaSupportEnabled = PowerShellObjectUtils.GetBoolMemberValue(psObject, "IsPNASupportEnabled")
            };
            // Farmsets and gateway keys are appended to the collections of the newly built summary
            // rather than set through the initializer.
            storeSiteSummary.Farmsets.AddRange(GetFarmSets(psObject));
            storeSiteSummary.GatewayKeys.AddRange(GetGatewayKeys(psObject));
            return storeSiteSummary;
        }

        /// <summary>
        /// Reads the "GatewayKeys" member as strings and copies them into a new list.
        /// </summary>
        public static List<string> GetGatewayKeys(PSObject psObject)
        {
            return PowerShellObjectUtils.GetMemberValues<string>(psObject, "GatewayKeys").ToList();
        }

        public static List<Farmset> GetFarmSets(PSObject psObject)
        {
            // The "Farmsets" member is cast to an object array, and each element is treated as a
            // PSObject describing one farmset.
            var farmSetObjects = (object[])PowerShellObjectUtils.GetMemberValue(psObject, "Farmsets");
            return farmSetObjects.Select(farmset => GetFarmSet((PSObject) farmset)).ToList();
        }

        private static Farmset GetFarmSet(PSObject psObject)
        {
            // Each farmset keeps its name, and its farms are filled in from its own "Farms"
            // member.
            var result = new Farmset { Name = PowerShellObjectUtils.GetStringMemberValue(psObject, "Name") };
            result.Farms.AddRange(GetFarms(psObject));
            return result;
        }

        private static List<FarmSettings> GetFarms(PSObject psObject)
        {
            // Same pattern one level down: "Farms" is an object array, and every element must be a
            // PSObject, or Cast throws.
            var farmObjects = (object[])PowerShellObjectUtils.GetMemberValue(psObject, "Farms");
            return farmObjects.Cast<PSObject>()
                .Select(farm => GetFarm(farm))
                .ToList();
        }

        private static FarmSettings GetFarm(PSObject wingFarm)
        {
            var farmSettings = new FarmSettings();

            // A null "Servers" member leaves the farm's server list empty, which GetServerUrl in
            // CGEEndpointsUtilities treats as a farm with no servers.
            var serversObject = (object[]) PowerShellObjectUtils.GetMemberValue(wingFarm, "Servers");
            if (serversObject != null)
            {
                // Each server entry is stored as its ToString text.
                farmSettings.Servers.AddRange(serversObject.Select(server => server.ToString()).ToList());
            }

            farmSettings.FarmName = PowerShellObjectUtils.GetStringMemberValue(wingFarm, "FarmName");
            // The integer service port is stored as text, for example 443 becomes "443".
            // CGEEndpointsUtilities later puts that text straight into a URL.
            farmSettings.Port = PowerShellObjectUtils.GetIntMemberValue(wingFarm, "ServicePort").ToString();
            farmSettings.TransportType = PowerShellObjectUtils.GetEnumValue<XmlServiceTransport>(wingFarm, "TransportType");
            farmSettings.SSLRelayPort = PowerShellObjectUtils.GetIntMemberValue(wingFarm, "SslRelayPort").ToString();
            var farmType = PowerShellObjectUtils.GetEnumValue<FarmType>(wingFarm, "FarmType");
            // Platform is not read from the output. It is derived from the farm type.
            farmSettings.Platform = Platform.ForFarmType(farmType);
            farmSettings.LoadBalance = PowerShellObjectUtils.GetBoolMemberValue(wingFarm, "LoadBalance");

            return farmSettings;
        }

        private static GenericApplicationsOptions GetGenericApplicationsOptions(PSObject psObject)
        {
            return new GenericApplicationsOptions
            {
                GoToMeeting = GetGenericApplicationOptions(psObject, "IsGoToMeetingEnabled", "GoToMeetingDeliveryOption"),
                GoToTraining = GetGenericApplicationOptions(psObject, "IsGoToTrainingEnabled", "GoToTrainingDeliveryOption"),
                GoToWebinar = GetGenericApplicationOptions(psObject, "IsGoToWebinarEnabled", "GoToWebinarDeliveryOption"),
            };
        }

        /// <summary>
        /// Pairs one product's enabled flag with its delivery option. The two member names are
        /// supplied by the caller for each product.
        /// </summary>
        private static GenericApplicationOptions GetGenericApplicationOptions(PSObject psObject, string enabledMemberName, string deliveryOptionMemberName)
        {
            return new GenericApplicationOptions
            {
                Enabled = PowerShellObjectUtils.GetBoolMemberValue(psObject, enabledMemberName),
                DeliveryOption = GetDeliveryOption(psObject, deliveryOptionMemberName)
            };
        }

        /// <summary>
        /// The member's text is parsed by name into GoToMeetingOption, and that enum is used for
        /// all three products. Enum.Parse throws if the text matches no member name.
        /// </summary>
        private static GoToMeetingOption GetDeliveryOption(PSObject psObject, string name)
        {
            var deliveryOption = PowerShellObjectUtils.GetMemberValue(psObject, name);
            return (GoToMeetingOption) Enum.Parse(typeof (GoToMeetingOption), deliveryOption.ToString());
        }

        private static SecureAccessOptions GetSecureAccessOptions(PSObject psObject)
        {
            var secureAccessOptions = new SecureAccessOptions();

            secureAccessOptions.EnableSecureGateway = PowerShellObjectUtils.GetBoolMemberValue(psObject, "IsSecureAccessEnabled");
            secureAccessOptions.Address = PowerShellObjectUtils.GetStringMemberValue(psObject, "SecureAccessAddress");
            secureAccessOptions.Port = PowerShellObjectUtils.GetIntMemberValue(psObject, "SecureAccessPort");
            secureAccessOptions.STAUrls.AddRange(GetSTAUrls(psObject));
            return secureAccessOptions;
        }

        /// <summary>
        /// This is a lazy iterator: the string casts run only when AddRange enumerates it, and any
        /// element that is not a string fails at that point.
        /// </summary>
        private static IEnumerable<string> GetSTAUrls(PSObject psObject)
        {
            var staUrlObjects = (object[])PowerShellObjectUtils.GetMemberValue(psObject, "SecureAccessSTAUrls");
            foreach (var staUrlObject in staUrlObjects)
            {
                yield return (string) staUrlObject;
            }
        }

        /// <summary>
        /// Accumulates summaries across SetResult calls and is never cleared by this class.
        /// </summary>
        readonly List<StoreSiteSummary> storeSummaries = new List<StoreSiteSummary>();
    }
}
