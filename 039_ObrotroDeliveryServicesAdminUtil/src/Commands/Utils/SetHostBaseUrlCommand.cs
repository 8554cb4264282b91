using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    /// <summary>
    /// Represents a set-DSHostBaseUrl command <see cref="IPowerShellCommand"/>.
    /// </summary>
    [Localizable(false)]
    public class SetHostBaseUrlCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Ctor. 
        /// </summary>
        /// <param name="baseUrl">The host base URL to be set.</param>
        /// <param name="siteId">SiteId.</param>
        public SetHostBaseUrlCommand(string baseUrl, long siteId)
        {
            Parameters.Add("baseUri", baseUrl);
            Parameters.Add("siteId", siteId);
        }

        /// <summary>
        /// Gets the command text <see cref="IPowerShellCommand"/>.
        /// </summary>
        public string CommandText
        {
            get { return "Set-DSHostBaseUrl"; }
        }

        /// <summary>
        /// Sets the result from the set host base URL command <see cref="IPowerShellCommand"/>
        /// This method does not do anything.
        /// </summary>
        /// <param name="results"><see cref="Collection{PSObject}"/> containing the results to parse.</param>
        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
        }
    }
}
