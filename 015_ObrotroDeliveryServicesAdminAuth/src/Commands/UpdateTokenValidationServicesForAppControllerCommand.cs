/*
 * Builds the Update-DSTvsForAppController call for the service at a site id and virtual path. The
 * given host URIs are reduced to origin strings before being added as AppControllerHosts.
 * SetResult discards the output.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdateTokenValidationServicesForAppControllerCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateTokenValidationServicesForAppControllerCommand(IISSiteDetails authLocation, IEnumerable<Uri> appControllerHosts)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            Parameters.Add("AppControllerHosts", GetAudiences(appControllerHosts));
        }

        public string CommandText
        {
            get { return "Update-DSTvsForAppController"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }

        /// <summary>
        /// Keeps only the scheme, the "://" delimiter and the authority, dropping path, query and
        /// fragment. Authority omits a default port, so an https URI on port 443 yields just the
        /// scheme and host, while port 8443 stays. A relative URI throws when Scheme is read, and a
        /// null sequence throws in Select.
        /// </summary>
        private static IList<string> GetAudiences(IEnumerable<Uri> appControllerHosts)
        {
            return appControllerHosts.Select(host => String.Format(@"{0}{1}{2}", host.Scheme, Uri.SchemeDelimiter, host.Authority)).ToList();
        }
    }
}
