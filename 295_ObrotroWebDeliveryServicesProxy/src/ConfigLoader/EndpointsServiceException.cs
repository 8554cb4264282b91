/*
 * Wraps a failure while listing store endpoints, carrying the cause as the inner exception.
 */
using System;

namespace Obrotro.Web.DeliveryServicesProxy.ConfigLoader
{
    public class EndpointsServiceException : Exception
    {
        public EndpointsServiceException(Exception ex)
            : base("An error occured while contacting the Endpoints service", ex)
        {
        }
    }
}
