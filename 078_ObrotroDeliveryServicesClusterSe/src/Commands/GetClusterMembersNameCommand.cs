namespace Obrotro.DeliveryServices.ClusterService.PowerShell.Commands
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// This class implements interface members ICommand and IPowerShellCommand
    /// and exposes a method to execute an existing PowerShell command.
    /// The command Get-DSClusterMembersName is exposed as a .NET method.
    /// </summary>
    public class GetClusterMembersNameCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>Gets or sets the list of cluster members.</summary>
        /// <value> The list of cluster members. </value>
        public List<string> HostNames { get; set; }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value> The command text. </value>
        public string CommandText
        {
            get
            {
                return "Get-DSClusterMembersName";
            }
        }

        /// <summary>
        /// Sets the PowerShell command results.
        /// </summary>
        /// <param name="results"> Results obtained from the PowerShell invocation. </param>
        public void SetResult(Collection<PSObject> results)
        {
            // On empty output HostNames is not created, so it stays null for a new command.
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // The list is created lazily and appended to, so running the same command twice
            // accumulates names rather than replacing them.
            if (this.HostNames == null)
            {
                this.HostNames = new List<string>();
            }

            // The cast assumes the Hostnames member holds an object array; any other type throws
            // InvalidCastException.
            IEnumerable<string> clusterMembers =
                GetMembersHostnames((object[])PowerShellObjectUtils.GetMemberValue(results[0], "Hostnames"));

            // AddRange throws ArgumentNullException when the Hostnames member is null, because the
            // helper returns null for it.
            this.HostNames.AddRange(clusterMembers);
        }

        /// <summary>
        /// Gets the cluster members hostnames.
        /// </summary>
        /// <param name="membersHostname">The members hostname.</param>
        /// <returns>
        /// List of member hostnames
        /// </returns>
        private static IEnumerable<string> GetMembersHostnames(IEnumerable<object> membersHostname)
        {
            // Each name is materialised now with ToString, so a null entry in the array throws
            // NullReferenceException.
            return membersHostname == null ? null : membersHostname.Select(memberHostname => memberHostname.ToString()).ToList();
        }
    }
}
