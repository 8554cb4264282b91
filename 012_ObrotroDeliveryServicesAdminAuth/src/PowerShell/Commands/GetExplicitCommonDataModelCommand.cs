/*
 * Runs the Get-DSExplicitCommonDataModel PowerShell command for one IIS site and turns its first
 * output object into an ExplicitCommonModel. The constructor passes the site ID and virtual path
 * as parameters. After execution, SetResult reads the site details, password-change option,
 * default domain and domain list from that object's members into DataModel.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.PowerShell.Commands
{
    [Localizable(false)]
    public class GetExplicitCommonDataModelCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetExplicitCommonDataModelCommand(IISSiteDetails iisSiteDetails)
        {
            Parameters.Add("SiteID", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }

        #region Implementation of IPowerShellCommand

        public string CommandText
        {
            get
            {
                return "Get-DSExplicitCommonDataModel";
            }
        }

        public ExplicitCommonModel DataModel { get; set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                // When there is no output, DataModel stays null, so callers must check it before
                // use.
                DataModel = null;
                return;
            }

            // Only the first result is read; any further objects are ignored.
            var dataModel = results[0];

            DataModel = new ExplicitCommonModel
            {
                IisSiteDetails = IISUtils.GetIISSiteDetails(dataModel),
                PasswordOptions = GetPasswordOptions(dataModel),
                DefaultDomain = GetDefaultDomain(dataModel)
            };

            // Domains is expected as an object array. Each element is turned into its string form
            // and appended to the list the constructor created.
            DataModel.Domains.AddRange(GetDomains((object[])
                PowerShellObjectUtils.GetMemberValue(dataModel, "Domains")));
        }

        private static string GetDefaultDomain(PSObject psObject)
        {
            // The DefaultDomain member is itself an object holding a DefaultDomain member, so two
            // lookups are needed. A missing or non-PSObject outer value gives null.
            var defaultDomainPsObject = PowerShellObjectUtils.GetMemberValue(psObject, "DefaultDomain") as PSObject;
            if(defaultDomainPsObject == null)
            {
                return null;
            }

            // as string yields null when the inner value is not a string.
            return PowerShellObjectUtils.GetMemberValue(defaultDomainPsObject, "DefaultDomain") as string;
        }

        private static PasswordOptions GetPasswordOptions(PSObject psObject)
        {
            return new PasswordOptions
            {
                AllowUserToChangePassword = PowerShellObjectUtils.GetEnumValue<PasswordChangeOption>(psObject, "AllowUserToChangePassword")
            };
        }

        private static IEnumerable<string> GetDomains(IEnumerable<object> domainsPsObject)
        {
            return domainsPsObject.Select(server => server.ToString()).ToList();
        }

        #endregion
    }
}
