/*
 * Wraps the Get-DSGallaVikDataModel cmdlet. The constructor sets the site ID and virtual path
 * parameters, and once the command has run, SetResult turns the first returned object into the
 * DataModel property. When there is no output, DataModel is left null.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Powershell.Commands
{
    [Localizable(false)]
    public class GetGallaVikDataModelCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetGallaVikDataModelCommand(IISSiteDetails iisSiteDetails)
        {
            // A null iisSiteDetails throws NullReferenceException here, because its members are
            // read directly.
            Parameters.Add("SiteID", iisSiteDetails.Id);
            Parameters.Add("VirtualPath",iisSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get { return "Get-DSGallaVikDataModel"; }
        }

        public DataModel DataModel { get; set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                // Callers must check DataModel for null before using it, since an empty result
                // clears it.
                DataModel = null;
                return;
            }

            // Only the first returned object is read, and any further results are ignored.
            PSObject psObject = results[0];

            DataModel = new DataModel
            {
                IisSiteDetails = IISUtils.GetIISSiteDetails(psObject),
                PasswordRequired = GetPasswordRequired(psObject)
            };
        }

        private static bool GetPasswordRequired(PSObject psObject)
        {
            // The value comes from the returned object's PasswordRequired member.
            return PowerShellObjectUtils.GetBoolMemberValue(psObject, "PasswordRequired");
        }
    }
}
