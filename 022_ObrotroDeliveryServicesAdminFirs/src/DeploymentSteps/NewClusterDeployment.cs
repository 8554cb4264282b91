/*
 * A deployment step that sets up a new cluster environment on the local server with the given base
 * URL and IIS site id. If that setup throws, the base class's Deploy calls Rollback, which removes
 * the cluster environment.
 */
namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.DeploymentSteps
{
  using System;

  using Obrotro.DeliveryServices.Admin.Utils.Logging;
  using Obrotro.DeliveryServices.Framework.Utilities;

  public class NewClusterDeployment : DeploymentBase
  {
    #region Variables

    private readonly string hostBaseUrl;

    private readonly long iisSiteId;

    #endregion Variables

    #region Constructor

    public NewClusterDeployment(string baseUrl, long siteId)
    {
      // A null or empty base URL raises ArgumentOutOfRangeException, not ArgumentNullException.
      if (string.IsNullOrEmpty(baseUrl))
      {
        throw new ArgumentOutOfRangeException("baseUrl");
      }

      // Zero is accepted and only negative site ids are rejected.
      if (siteId < 0)
      {
        throw new ArgumentOutOfRangeException("siteId");
      }

      Logger.TraceInfo(string.Format("NewClusterDeployment [baseUrl: {0}] [siteId: {1}]", baseUrl, siteId));

      this.hostBaseUrl = baseUrl;
      this.iisSiteId = siteId;
    }

    #endregion Constructor

    #region Protected Members

    protected override void SetUp()
    {
      Logger.TraceInfo("NewClusterDeployment set up called");

      this.ClusterConfiguration.SetNewClusterEnvironment(this.hostBaseUrl, ServerInfo.LocalServer, this.iisSiteId);
    }

    protected override void Rollback()
    {
      Logger.TraceInfo("NewClusterDeployment rollback called");
      
      // This runs only from Deploy, after SetUp has thrown.
      this.ClusterConfiguration.RemoveClusterEnvironment();
    }

    #endregion Protected Members
  }
}
