/*
 * Wraps any failure while listing endpoints, keeping the original as the inner exception.
 */
using System;

namespace Obrotro.DesktopAppliance.ConfigLoader
{
    public class EndpointsServiceException : Exception
    {
        public EndpointsServiceException(Exception ex) : base("An error occured while contacting the Endpoints service", ex)
        {
        }
    }
}
