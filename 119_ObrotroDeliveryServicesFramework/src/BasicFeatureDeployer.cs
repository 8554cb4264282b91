using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    /// <summary>
    /// This class will deploy a skeleton set of files to the deployment directory.
    /// for any new feature. This wont include any overrides of the methods
    /// </summary>
    public class BasicFeatureDeployer : BasicFeatureDeployerBase
    {
        /// <summary>
        /// Contains 2 deployment steps - the first is create the
        /// target folder - and the second is to copy the skeleton set of content to it.
        /// </summary>
        public override List<DeploymentStep> GetDeploymentSteps()
        {
            // Order matters: the folder must exist before template files are copied into it.
            return new List<DeploymentStep>()
            {
                new CreateDirectoryStep(this.DeployFolder),
                new CopyTemplateFilesStep(this.FeatureClass.DirectoryPath, this.FeatureClass.TemplateFiles, DeployFolder)
            };
        }

        /// <summary>
        /// Contains just the one step that will simply remove all of the new files under the feature folder we created
        /// </summary>
        public override List<DeploymentStep> GetRetractSteps()
        {
            // Retract removes only the template files. It does not undo the folder creation.
            return new List<DeploymentStep>
            {
                new RemoveTemplateFilesStep(this.FeatureClass.TemplateFiles,
                                            this.DeployFolder)
            };
        }
    }
}
