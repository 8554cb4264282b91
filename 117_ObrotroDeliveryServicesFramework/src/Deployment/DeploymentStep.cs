using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Framework.Deployment
{
    /// <summary>
    /// One step of a feature deployment or retraction, run by <see cref="FeatureDeployment.Execute"/>.
    /// </summary>
    public abstract class DeploymentStep
    {
        /// <summary>
        /// Checked for every step before the first step runs; throws when the step cannot run.
        /// </summary>
        public virtual void CheckPrerequisites()
        {
        }

        /// <summary>
        /// Does the step. The property bag is shared by all the steps of one deployment.
        /// </summary>
        public abstract void Execute(IDictionary<string, object> propertyBag);

        /// <summary>
        /// Undoes what Execute did, also after Execute failed part way.
        /// </summary>
        public virtual void RollBack()
        {
        }
    }
}
