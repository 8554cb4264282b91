using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Workflow.Installer.Properties;

namespace Obrotro.DeliveryServices.Workflow.Installer
{
    /// <summary>
    /// Implementation of the workflow integration feature class.
    /// </summary>
    public class WorkflowIntegrationFeatureInstance : WebFeatureInstance
    {
        /// <summary>
        /// Creates a new instance of the WorkflowIntegrationFeatureInstance class.
        /// </summary>
        /// <param name="id">The id of this feature instance.</param>
        /// <param name="classType">The class type of this feature instance.</param>
        /// <param name="parent">The parent of this feature instance.</param>
        /// <param name="data">The properties of this feature instance.</param>
        /// <param name="isDeployed">A boolean value indicating whether this feature instance is deployed or not.</param>
        /// <param name="additionalDependencies">The list of additional dependencies of this feature instance.</param>
        public WorkflowIntegrationFeatureInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }

        /// <summary>
        /// Creates the deployment steps necessary to deploy this feature instance.
        /// </summary>
        /// <param name="deployer">The deployer object in which to add the steps.</param>
        protected override void AddDeploymentSteps(WebFeatureDeployer deployer)
        {
			// A null deployer is ignored rather than thrown on, so no steps are added and nothing
			// is deployed by this override.
			if (deployer == null)
			{
				return;
			}
            
			// The default steps must come first so the group is created only after the standard
			// deployment; a null result becomes an empty list so the add below cannot fail.
			deployer.Steps = deployer.GetDefaultDeploymentSteps()  ?? new List<DeploymentStep>();
			Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Adding step to create Local Group: {0} [{1}]", Constants.SecurityGroupName, Resources.GroupDescriptionResource));
			// The group name comes from Constants and must match the name removed on retract, or
			// the group is left behind.
			deployer.Steps.Add(new CreateLocalGroupStep(Constants.SecurityGroupName, Resources.GroupDescriptionResource));
			
        }

        /// <summary>
        /// Creates the deployment steps necessary to retract this feature instance.
        /// </summary>
        protected override void AddRetractSteps(WebFeatureDeployer deployer)
        {
			// A null deployer is ignored, so retracting adds no steps and the group is not
			// deleted.
			if (deployer == null)
			{
				return;
			}
			
			// Default retract steps run before the group removal; a null result is replaced by an
			// empty list so the step can still be added.
			deployer.Steps = deployer.GetDefaultRetractSteps() ?? new List<DeploymentStep>();

			Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Adding step to delete Local Group: {0}", Constants.SecurityGroupName));
			// Uses the same SecurityGroupName constant as deployment so the group created there is
			// the one deleted here.
			deployer.Steps.Add(new RemoveLocalGroupStep(Constants.SecurityGroupName));			
			
        }
    }
}
