/*
 * Wraps any failure while querying the discovery service, keeping the original as the inner
 * exception.
 */
using System;

namespace Obrotro.DesktopAppliance.ConfigLoader
{
    public class DiscoveryServiceException : Exception
    {
        public DiscoveryServiceException(Exception ex) : base("An error occured while contacting the Discovery Service", ex)
        {
        }
    }
}
