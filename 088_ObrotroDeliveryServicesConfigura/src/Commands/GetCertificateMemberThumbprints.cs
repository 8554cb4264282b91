/*
 * Runs Get-DSCertificateMemberThumbprints and turns its output into ClusterMembers, a map from
 * lowercased host name to thumbprint. ConfigurationReaderBL reads and caches that map after
 * running the command.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands
{
    public class GetCertificateMemberThumbprints : PowerShellCommandBase, IPowerShellCommand
    {
        public Dictionary<string, string> ClusterMembers { get; private set; }

        public string CommandText
        {
            get { return "Get-DSCertificateMemberThumbprints"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // With no results, ClusterMembers stays null; only the CertificateThumbprints
            // hashtable of the first result is read.
            if (results.Count > 0)
            {
                this.ClusterMembers = new Dictionary<string, string>();
                PSMemberInfo hash = results[0].Members["CertificateThumbprints"];

                Hashtable thumbprints = (Hashtable)hash.Value;
                foreach (DictionaryEntry item in thumbprints)
                {
                    // Keys are lowercased to match lookups that lowercase the host name, so
                    // "HOST1" and "host1" collide and make Add throw.
                    ClusterMembers.Add(item.Key.ToString().ToLower(), item.Value.ToString());
                }
            }
        }
    }
}
