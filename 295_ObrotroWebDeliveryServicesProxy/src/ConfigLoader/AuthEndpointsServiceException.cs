/*
 * Wraps a failure while querying the authentication endpoints service, carrying the cause as the
 * inner exception.
 */
using System;

namespace Obrotro.Web.DeliveryServicesProxy.ConfigLoader
{
    public class AuthEndpointsServiceException : Exception
    {
        public AuthEndpointsServiceException(Exception ex) : base("An error occured while contacting the Auth Endpoints service", ex)
        {
        }
    }
}
