namespace Obrotro.DeliveryServices.ClusterService.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// This class implements interface members ICommand and IPowerShellCommand
    /// and exposes a method to execute an existing PowerShell command.
    /// The command Get-DSClusterMembersCount is exposed as a .NET method.
    /// </summary>
    public class GetClusterMembersCountCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>Gets or sets the number of cluster members.</summary>
        /// <value> The number of cluster members. </value>
        public int MembersCount { get; set; }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value> The command text. </value>
        public string CommandText
        {
            get
            {
                return "Get-DSClusterMembersCount";
            }
        }

        /// <summary>
        /// Sets the PowerShell command results.
        /// </summary>
        /// <param name="results"> Results obtained from the PowerShell invocation. </param>
        public void SetResult(Collection<PSObject> results)
        {
            // On empty output MembersCount keeps its default of zero.
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // Only the first result object is read for the count.
            this.MembersCount = PowerShellObjectUtils.GetIntMemberValue(results[0], "MembersCount");
        }
    }
}
