using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    /// <summary>
    /// Starts a Windows service and waits for it to run; rolling back stops it.
    /// </summary>
    public class StartServiceStep : DeploymentStep
    {
        private readonly string serviceName;
        private readonly TimeSpan timeout;

        public StartServiceStep(string serviceName, TimeSpan timeout)
        {
            this.serviceName = serviceName;
            this.timeout = timeout;
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            serviceName.StartService(timeout);
        }

        public override void RollBack()
        {
            serviceName.ShutDownService(timeout);
        }
    }
}
