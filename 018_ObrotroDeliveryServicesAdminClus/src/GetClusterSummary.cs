/*
 * Runs Get-DSClusterSummary and turns its Members value into a ClusterNodeSummary. The first
 * result's Members value is an object array of hashtables, and each hashtable gives Servername,
 * Hostname and CertificateThumbprint for one member. Each hashtable becomes a ClusterMember, added
 * to Summary.Members in array order, with one trace line per member.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Obrotro.DeliveryServices.Admin.Cluster.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class GetClusterSummary : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Stays null when the script returns nothing, because it is only created once results
        /// exist.
        /// </summary>
        public ClusterNodeSummary Summary { get; private set; }

        #region IPowerShellCommand Members

        public string CommandText
        {
            get { return "Get-DSClusterSummary"; }
        }

        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results)) 
                return;

            this.Summary = new ClusterNodeSummary();

            // The cast requires an object array, and the foreach below throws on any element that
            // is not a Hashtable.
            var hostTable = (object[])PowerShellObjectUtils.GetMemberValue(results[0], "Members");

            foreach (Hashtable host in hostTable)
            {
                Trace.WriteLine(string.Format("MEMBER: machine: {0} host: {1}", host["Servername"], host["Hostname"]));
                // A Hashtable returns null for a missing key, so a member with missing entries
                // gets null names or thumbprint rather than an error.
                this.Summary.Members.Add(
                    new ClusterMember
                        {
                            ServerInfo =
                                new ServerInfo((string) host["Servername"], (string) host["Hostname"]),
                            CertificateThumbprint = (string) host["CertificateThumbprint"]
                        });
            }
        }

        #endregion
    }
}
