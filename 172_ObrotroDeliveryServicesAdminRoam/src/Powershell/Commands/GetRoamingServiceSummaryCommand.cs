/*
 * Names the Get-DSRoamingServiceSummary command and turns the object it returns into a
 * RoamingSiteSummary. Summary stays null until ExtractResult has run, so a read before extraction
 * sees null.
 */
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class GetRoamingServiceSummaryCommand : PowerShellCommandWithResultBase
    {
        public GetRoamingServiceSummaryCommand()
        {
            CommandText = "Get-DSRoamingServiceSummary";
            Summary = null;
        }

        public RoamingSiteSummary Summary { get; private set; }

        /// <summary>
        /// Reads named properties from the one result object. Each certificate is wrapped in a
        /// Certificate only when present, so a missing certificate leaves the matching summary
        /// property null instead of holding an empty wrapper.
        /// </summary>
        protected override void ExtractResult(PSObject psObject)
        {
            var serviceTokenCertificate = psObject.GetCertificateValue("ServiceTokenCertificate");
            var iisCertificate = psObject.GetCertificateValue("IISCertificate");

            var summary = new RoamingSiteSummary()
                               {
                                   Url = psObject.GetStringValue("Url"),
                                   IISSiteDetails = psObject.GetIISSiteDetails(),
                                   IISCertificate = (iisCertificate == null) ? null : new Certificate(iisCertificate),
                                   ServiceId = psObject.GetStringValue("ServiceId"),
                                   ServiceTokenCertificate = (serviceTokenCertificate == null) ? null : new Certificate(serviceTokenCertificate),
                                   ServiceTokenCertificateId = psObject.GetStringValue("ServiceTokenCertificateId"),
                                   UseHttps = psObject.GetBoolValue("UseHttps")
                               };

            // The summary is fully built before it is assigned, so Summary never holds a partly
            // filled object.
            Summary = summary;
        }
    }
}
