using System;
using System.Collections.Generic;
using System.Threading;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    /// <summary>
    /// Makes sure no service of this name is installed before one is installed: an existing one is
    /// removed, retried a few times when asked, since a service being deleted can linger.
    /// </summary>
    public class EnsureServiceNotInstalledStep : DeploymentStep
    {
        private const int Attempts = 5;

        private readonly string serviceName;
        private readonly bool retryIfFailed;

        public EnsureServiceNotInstalledStep(string serviceName, bool retryIfFailed)
        {
            this.serviceName = serviceName;
            this.retryIfFailed = retryIfFailed;
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            for (var attempt = 1; ServiceControlManager.IsInstalled(serviceName); attempt++)
            {
                try
                {
                    new RemoveServiceStep(serviceName).Execute(propertyBag);
                }
                catch (Exception)
                {
                    if (!retryIfFailed || attempt >= Attempts)
                    {
                        throw;
                    }
                }

                if (attempt >= Attempts)
                {
                    throw new InvalidOperationException(string.Format("The service {0} is still installed.", serviceName));
                }

                Thread.Sleep(TimeSpan.FromSeconds(1));
            }
        }
    }
}
