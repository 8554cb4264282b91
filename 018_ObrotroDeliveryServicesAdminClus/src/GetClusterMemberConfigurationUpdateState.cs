using System;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    /// <summary>
    /// Retrives the state of configuration update on a cluster member i.e is the configuration on that
    /// cluster member up to date. We know the state on the initiating server and can compare to the results from this command
    /// </summary>
    public class GetClusterMemberConfigurationUpdateState : PowerShellCommandBase, IPowerShellCommand
    {
        #region CONSTRUCTORS

        public GetClusterMemberConfigurationUpdateState(string clusterMemberHostname)
        {
            // Both null and empty hostnames are rejected before the script is ever called.
            if (string.IsNullOrEmpty(clusterMemberHostname))
            {
                throw new ArgumentOutOfRangeException("clusterMemberHostname");
            }

            Parameters.Add("clusterMemberHostname", clusterMemberHostname);
        }
        #endregion CONSTRUCTORS

        #region PROPERTIES

        public SynchronisationState State { get; private set; }

        #endregion PROPERTIES

        #region METHODS

        #region IPowerShellCommand Members
        public string CommandText
        {
            get { return "Get-DSClusterConfigurationUpdateState"; }
        }

        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }
            // Only the first result's UpdateState is read; the cast throws if it is missing or not
            // a SynchronisationState.
            var cnrUpdateStateObj = (System.Management.Automation.PSObject)PowerShellObjectUtils.GetMemberValue(results[0], "UpdateState");
            this.State = (SynchronisationState)cnrUpdateStateObj.BaseObject;
        }
        #endregion

        #endregion METHODS
    }
}
