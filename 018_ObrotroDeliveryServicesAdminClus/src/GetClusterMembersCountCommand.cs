/*
 * Wraps the Get-DSClusterMembersCount cmdlet. SetResult reads the integer MembersCount member from
 * the first returned object into MembersCount. When HasResult reports no result, the property
 * keeps its prior value.
 */
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class GetClusterMembersCountCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public int MembersCount { get; set; }

        public string CommandText {
            get { return "Get-DSClusterMembersCount"; }
        }

        public void SetResult(System.Collections.ObjectModel.Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results)) return;
            MembersCount = PowerShellObjectUtils.GetIntMemberValue(results[0], "MembersCount");
        }
    }
}
