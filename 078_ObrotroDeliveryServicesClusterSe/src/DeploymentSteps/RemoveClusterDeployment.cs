namespace Obrotro.DeliveryServices.ClusterService.PowerShell.DeploymentSteps
{
    /// <summary>
    /// Deployment step to remove cluster environment
    /// </summary>
    public class RemoveClusterDeployment : DeploymentBase
    {
        /// <summary>
        /// Performs deployment steps to remove cluster environment
        /// </summary>
        protected override void SetUp()
        {
            Logger.TraceVerbose("[RemoveClusterDeployment::Setup] Removing cluster environment");
            // Removal has no rollback, so a partial removal stays as it is after a failure.
            this.ClusterConfiguration.RemoveClusterEnvironment();
        }

        /// <summary>
        /// Performs any additional steps required to clean up incomplete deployments
        /// </summary>
        /// <exception cref="System.Exception">Rethrows from Deploy</exception>
        protected override void Rollback()
        {
        }
    }
}
