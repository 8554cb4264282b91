/*
 * Defines the serializable exception CallStartUpModules throws to wrap a startup-module failure.
 * It carries the failing phase's resource message and the original error as its inner exception.
 */
using System;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Exceptions
{
    [Serializable]
    public class StartupModuleException : Exception
    {
        public StartupModuleException()
        {
        }

        public StartupModuleException(string message) : base(message)
        {
        }

        public StartupModuleException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
