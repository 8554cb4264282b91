/*
 * Runs a deployment step in a fixed order. Deploy calls the subclass's SetUp, and if SetUp throws
 * it logs the error, runs Rollback, logs any rollback failure, then rethrows. The constructor
 * resolves the cluster configuration, configuration replication and certificate services from the
 * IoC container once per instance, so subclasses reach them through the protected properties.
 */
namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.DeploymentSteps
{
  using System;

  using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
  using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.Properties;
  using Obrotro.DeliveryServices.Admin.Utils;
  using Obrotro.DeliveryServices.Admin.Utils.Logging;
  using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;

  public abstract class DeploymentBase
  {
    #region Constructor

    protected DeploymentBase()
    {
      this.ClusterConfiguration = IoC.Resolve<IClusterConfigurationBL>();
      this.ConfigurationReplication = IoC.Resolve<IConfigurationReplicationBL>();
      this.CertificateBl = IoC.Resolve<ICertificateBL>();
    }

    #endregion Constructor

    #region Protected members
    
    protected IClusterConfigurationBL ClusterConfiguration { get; private set; }

    protected IConfigurationReplicationBL ConfigurationReplication { get; private set; }

    protected ICertificateBL CertificateBl { get; private set; }

    #endregion Protected members

    #region Public methods

    public void Deploy()
    {
      try
      {
        this.SetUp();
      }
      catch (Exception ex)
      {
        Logger.LogException(ex, Resources.Deployment_Exception_Log_message);
        try
        {
          this.Rollback();
        }
        catch (Exception ex1)
        {
          Logger.LogException(ex1, Resources.Rollback_Exception_Log_message);
        }

        // A bare throw keeps the original SetUp exception and its stack trace, and a rollback
        // failure is only logged, so it never replaces that exception.
        throw;
      }
    }

    protected abstract void SetUp();

    /// <summary>
    /// The default does nothing, so steps with no undo work need not override it.
    /// </summary>
    protected virtual void Rollback()
    {
    }

    #endregion Public methods
  }
}
