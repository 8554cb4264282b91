/*
 * Runs Get-DSInstalledWebApplications and turns each returned PSObject into a
 * DeliveryServicesWebApplication. Each one takes its site id, virtual path, friendly name and
 * deploy folder from the object. The results are kept in one private list and exposed in two ways:
 * as the live list itself, or as a fresh copy typed as IISSiteDetails.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    [Localizable(false)]
    public class GetInstalledWebApplicationsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Created once per instance. SetResult only appends, so calling it twice on the same
        /// instance lists each application twice.
        /// </summary>
        private readonly IList<DeliveryServicesWebApplication> deployedWebApplications = new List<DeliveryServicesWebApplication>();

        public string CommandText { get { return "Get-DSInstalledWebApplications"; } }

        /// <summary>
        /// Builds a new list on every get, so changes to that list do not reach the stored
        /// applications.
        /// </summary>
        public IList<IISSiteDetails> WebApplications { get { return deployedWebApplications.Cast<IISSiteDetails>().ToList(); } }

        /// <summary>
        /// Returns the stored list itself, so changes made through it are seen by WebApplications
        /// as well.
        /// </summary>
        public IList<DeliveryServicesWebApplication> DeployedWebApplications { get { return deployedWebApplications; } }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
                return;

            foreach (var psObject in results)
                deployedWebApplications.Add(CreateWebApplication(psObject));
        }

        private DeliveryServicesWebApplication CreateWebApplication(PSObject psObject)
        {
            var webApplication = new DeliveryServicesWebApplication
                                     {
                                         Id = Convert.ToInt64(psObject.GetMemberValue("SiteID")),
                                         VirtualPath = psObject.GetStringMemberValue("VirtualPath"),
                                         FriendlyName = psObject.GetStringMemberValue("FriendlyName"),
                                         DeployFolder = psObject.GetStringMemberValue("DeployFolder")
                                     };

            return webApplication;
        }
    }
}
