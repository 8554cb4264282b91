/*
 * Exception type for cluster configuration errors, built from a message alone or from a message
 * wrapping the exception that caused it.
 */
using System;

namespace Obrotro.DeliveryServices.Features.ClusterManagement.Configuration
{
    public class ClusterConfigurationException : Exception
    {
        public ClusterConfigurationException(string message)
            : base(message)
        {
        }

        public ClusterConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
