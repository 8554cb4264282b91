/*
 * A deployment step that removes the named member server from the cluster configuration. It does
 * not override Rollback, so when the removal fails Deploy logs the error and rethrows it with
 * nothing undone.
 */
namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.DeploymentSteps
{
  using System;

  using Obrotro.DeliveryServices.Admin.Utils.Logging;

  public class RemoveMemberServer : DeploymentBase
  {
    #region Variables

    private readonly string ServerHostname;

    #endregion Variables

    #region Constructor

    public RemoveMemberServer(string serverHostname)
    {
      // An empty string also raises ArgumentNullException.
      if (string.IsNullOrEmpty(serverHostname))
      {
        throw new ArgumentNullException("serverHostname");
      }
      this.ServerHostname = serverHostname;
      Logger.TraceInfo(string.Format("RemoveMemberServer [HostName: {0}]", serverHostname));
    }

    #endregion Constructor
    
    #region Protected Members

    protected override void SetUp()
    {
      Logger.TraceInfo("RemoveMemberServer called");
      this.ClusterConfiguration.RemoveClusterMember(this.ServerHostname);
    }

    #endregion Protected Members
  }
}
