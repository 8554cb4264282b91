using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    /// <summary>
    /// Stops a Windows service if it runs and removes it; a service that is not installed is left
    /// alone.
    /// </summary>
    public class RemoveServiceStep : DeploymentStep
    {
        private static readonly TimeSpan StopTimeout = TimeSpan.FromSeconds(30);

        private readonly string serviceName;

        public RemoveServiceStep(string serviceName)
        {
            this.serviceName = serviceName;
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            if (!ServiceControlManager.IsInstalled(serviceName))
            {
                return;
            }

            serviceName.ShutDownService(StopTimeout);
            ServiceControlManager.Run("delete", serviceName);
        }
    }
}
