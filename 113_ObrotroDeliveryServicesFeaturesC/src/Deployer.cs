using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Features.ClusterManagementFeature.Installer.Properties;

namespace Obrotro.DeliveryServices.Features.ClusterManagementFeature.Installer
{
	/// <summary>
	/// Defines the actions that the Installer will take during the MSI installation on the target computer.
	/// </summary>
    public class Deployer : BasicFeatureDeployer
    {
        #region Private Constants

        /// <summary>
        /// The same name is used to create the group on deployment and to delete it on retraction,
        /// so changing it leaves groups made under the old name behind.
        /// </summary>
        private const string Group = "ObrotroClusterMembers";

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the local installation/deployment steps.
        /// </summary>
        /// <returns>
        /// A list of steps to perform the deployment.
        /// </returns>
        public override List<DeploymentStep> GetDeploymentSteps()
        {
            var steps = base.GetDeploymentSteps();

            Trace.WriteLine(string.Format("Adding step to create Local Group: {0} [{1}]", Group, Resources.ClusterMemberGroupDescription));
            // The group step is appended after the base steps, so it runs after whatever the base
            // deployer does.
            steps.Add(new CreateLocalGroupStep(Group, Resources.ClusterMemberGroupDescription));
            return steps;
        }

        /// <summary>
        /// Gets the local retraction steps.
        /// </summary>
        /// <returns>
        /// A list of steps to perform the retraction.
        /// </returns>
        public override List<DeploymentStep> GetRetractSteps()
        {
            var steps = base.GetRetractSteps();

            Trace.WriteLine(string.Format("Adding step to delete the Local Group: {0}", Group));
            // Appended after the base retraction steps, so the group is removed last.
            steps.Add(new RemoveLocalGroupStep(Group));

            return steps;
        }

        #endregion
    }
}
