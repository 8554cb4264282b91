using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    /// <summary>
    /// Stops a Windows service and waits for it to stop; rolling back starts it again.
    /// </summary>
    public class StopServiceStep : DeploymentStep
    {
        private readonly string serviceName;
        private readonly TimeSpan timeout;

        public StopServiceStep(string serviceName, TimeSpan timeout)
        {
            this.serviceName = serviceName;
            this.timeout = timeout;
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            serviceName.ShutDownService(timeout);
        }

        public override void RollBack()
        {
            serviceName.StartService(timeout);
        }
    }
}
