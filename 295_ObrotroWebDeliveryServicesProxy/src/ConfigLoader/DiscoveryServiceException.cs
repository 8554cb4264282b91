/*
 * Wraps a failure while reading the discovery document, carrying the cause as the inner exception.
 */
using System;

namespace Obrotro.Web.DeliveryServicesProxy.ConfigLoader
{
    public class DiscoveryServiceException : Exception
    {
        public DiscoveryServiceException(Exception ex)
            : base("An error occured while contacting the Discovery Service", ex)
        {
        }
    }
}
