/*
 * Starts this server joining a cluster by running Start-DSClusterMemberJoin with the authorizing
 * server's host name and passcode. It then exposes the ClusterResponse found in the Response
 * member of the first result.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class InitiateClusterJoinCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Neither argument is checked; the values are passed to the script as given.
        /// </summary>
        public InitiateClusterJoinCommand(string authorizerHostname, string authorizerPasscode)
        {
            Parameters.Add("authorizerHostName", authorizerHostname);
            Parameters.Add("authorizerPasscode", authorizerPasscode);
        }

        /// <summary>
        /// Null until SetResult finds a result, so it stays null when the script returns nothing.
        /// </summary>
        public ClusterResponse Response { get; private set; }

        #region IPowerShellCommand Members

        public string CommandText
        {
            get { return "Start-DSClusterMemberJoin"; }
        }

        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // The Response member holds a PSObject wrapper whose BaseObject is cast to
            // ClusterResponse. A null member or an object of another type throws here.
            object responseObj = PowerShellObjectUtils.GetMemberValue(results[0], "Response");
            object baseObject = ((System.Management.Automation.PSObject) responseObj).BaseObject;
            Response = (ClusterResponse) baseObject;
        }

        #endregion
    }
}
