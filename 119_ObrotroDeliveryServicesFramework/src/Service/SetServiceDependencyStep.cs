using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    /// <summary>
    /// Makes a Windows service depend on other services, so it starts after them.
    /// </summary>
    public class SetServiceDependencyStep : DeploymentStep
    {
        private readonly string serviceName;
        private readonly List<string> dependencies;

        public SetServiceDependencyStep(string serviceName, List<string> dependencies)
        {
            this.serviceName = serviceName;
            this.dependencies = dependencies;
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            ServiceControlManager.Run("config", serviceName, "depend=", string.Join("/", dependencies));
        }
    }
}
