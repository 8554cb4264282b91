using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class GetClusterMemberVersionsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public Dictionary<string, Version> ClusterHosts { get; set; }

        #region IPowerShellCommand Members

        public string CommandText
        {
            get { return "Get-DSClusterMemberVersions"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // Without output ClusterHosts is left as it is, which can be null.
            if (!PowerShellObjectUtils.HasResult(results)) 
                return;

            // Creating the dictionary only when it is null lets repeated SetResult calls add to
            // the same dictionary.
            if (null == ClusterHosts)
            {
                ClusterHosts = new Dictionary<string, Version>();
            }

            foreach (PSObject result in results)
            {
                AddServerVersion(result,ClusterHosts);
            }
        }

        #endregion

        private static void AddServerVersion(PSObject psObject, Dictionary<string, Version> members)
        {
            string hostName = PowerShellObjectUtils.GetStringMemberValue(psObject, "Hostname");
            string vers = PowerShellObjectUtils.GetStringMemberValue(psObject, "Version");
            Version version;
            try
            {
                // Version throws when the string is null, empty or not in the form
                // major.minor[.build[.revision]].
                version = new Version(vers);
            }
            catch(Exception)
            {
                // In case hostname does not respond or there was a communication error
                // we will not block the Cluster Add Operation.
                // In this case we are making the host less prioritized to the other 
                // hosts in the cluster so that other sucessful responses are addressed 
                // before this one.
                version = new Version("0.0.0.0");
            }
            // Dictionary.Add throws if the same hostname appears twice, and this aborts the whole
            // result set.
            members.Add(hostName, version);
        }
    }
}
