using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Framework.Deployment
{
    /// <summary>
    /// Runs a list of deployment steps as one unit: when a step fails, it and the steps before it
    /// are rolled back in reverse order and the failure is thrown on.
    /// </summary>
    public class FeatureDeployment
    {
        public FeatureDeployment()
        {
            Steps = new List<DeploymentStep>();
            PropertyBag = new Dictionary<string, object>();
        }

        public List<DeploymentStep> Steps { get; set; }

        /// <summary>
        /// The values that the steps hand on to each other.
        /// </summary>
        public IDictionary<string, object> PropertyBag { get; private set; }

        public void Execute()
        {
            foreach (DeploymentStep step in Steps)
            {
                step.CheckPrerequisites();
            }

            var started = new Stack<DeploymentStep>();
            try
            {
                foreach (DeploymentStep step in Steps)
                {
                    Trace.WriteLine("FeatureDeployment: executing " + step.GetType().Name);
                    started.Push(step);
                    step.Execute(PropertyBag);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("FeatureDeployment: rolling back after " + ex);
                while (started.Count > 0)
                {
                    DeploymentStep step = started.Pop();
                    try
                    {
                        step.RollBack();
                    }
                    catch (Exception rollBackException)
                    {
                        Trace.WriteLine("FeatureDeployment: roll back of " + step.GetType().Name + " failed: " + rollBackException);
                    }
                }
                throw;
            }
        }
    }
}
