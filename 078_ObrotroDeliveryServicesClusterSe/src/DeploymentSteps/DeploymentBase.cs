namespace Obrotro.DeliveryServices.ClusterService.PowerShell.DeploymentSteps
{
    using System;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.ClusterService.PowerShell.Interfaces;

    /// <summary>
    /// Base class containing common and abstract methods for all the deployment classes
    /// </summary>
    public abstract class DeploymentBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentBase"/> class.
        /// </summary>
        protected DeploymentBase()
        {
            // Both dependencies are resolved when the step is built, so resolution errors surface
            // at construction, not at Deploy.
            this.ClusterConfiguration = IoC.Resolve<IClusterConfigurationBL>();
            this.CertificateBL = IoC.Resolve<ICertificateBL>();
        }

        /// <summary>
        /// Gets the cluster configuration.
        /// </summary>
        /// <value>
        /// The cluster configuration.
        /// </value>
        protected IClusterConfigurationBL ClusterConfiguration { get; private set; }

        /// <summary>
        /// Gets the certificate BL.
        /// </summary>
        /// <value>
        /// The certificate BL.
        /// </value>
        protected ICertificateBL CertificateBL { get; private set; }

        /// <summary>
        /// Deploys this instance.
        /// </summary>
        /// <exception cref="System.Exception">Rethrows from SetUp
        /// or
        /// Rethrows from Deploy</exception>
        public void Deploy()
        {
            // Only SetUp failures trigger Rollback; a successful SetUp returns without any
            // cleanup.
            try
            {
                this.SetUp();
            }
            catch (Exception setupException)
            {
                Logger.TraceError("[DeploymentBase::Deploy] Deployment exception: {0}", setupException);
                Logger.LogDeployException(setupException);

                try
                {
                    // Rollback runs after any partial SetUp, so every override must cope with
                    // steps that never ran.
                    this.Rollback();
                }
                catch (Exception rollbackException)
                {
                    // A rollback failure is logged and swallowed so it cannot hide the setup
                    // failure.
                    Logger.TraceError("[DeploymentBase::Deploy] Deployment rollback exception: {0}", rollbackException);
                    Logger.LogDeployRollbackException(rollbackException);
                }

                // Setup errors are more important than rollback errors, so we will rethrow the setup exception
                throw;
            }
        }

        /// <summary>
        /// Setups this instance.
        /// </summary>
        protected abstract void SetUp();

        /// <summary>
        /// Performs any additional steps required to clean up incomplete deployments
        /// </summary>
        /// <exception cref="System.Exception">Rethrows from Deploy</exception>
        protected virtual void Rollback()
        {
        }
    }
}
