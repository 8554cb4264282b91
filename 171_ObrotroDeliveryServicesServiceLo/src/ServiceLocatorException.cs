using System;

namespace Obrotro.DeliveryServices.ServiceLocator
{
    /// <summary>
    /// A service, or the service locator itself, could not be found.
    /// </summary>
    [Serializable]
    public class ServiceLocatorException : Exception
    {
        public ServiceLocatorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
