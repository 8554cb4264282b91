/*
 * Wraps the Get-DSClusterMembersName cmdlet. SetResult takes the Hostnames member of the first
 * result object, turns each element into a string and appends them to HostNames, creating the list
 * on first use.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class GetClusterMembersNameCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public List<string> HostNames { get; set; }

        public string CommandText
        {
            get { return "Get-DSClusterMembersName"; }
        }

        public void SetResult(System.Collections.ObjectModel.Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results)) return;
            // Names are appended rather than replaced, so repeated SetResult calls accumulate
            // names, duplicates included.
            if (HostNames == null)
            {
                HostNames = new List<string>();
            }
            // A null Hostnames member passes through GetMembersHostnames as null, and HostNames is
            // left as it was.
            var hostnames = GetMembersHostnames((object[])PowerShellObjectUtils.GetMemberValue(results[0], "Hostnames"));
            if (hostnames != null)
            {
                HostNames.AddRange(hostnames);
            }
        }

        private static IEnumerable<string> GetMembersHostnames(IEnumerable<object> membersHostname)
        {
            return membersHostname?.Select(memberHostname => memberHostname.ToString()).ToList();
        }
    }
}
