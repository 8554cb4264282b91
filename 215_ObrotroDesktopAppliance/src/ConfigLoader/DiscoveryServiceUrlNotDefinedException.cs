/*
 * Thrown when neither a discovery URL nor a resources endpoints URL is configured.
 */
using System;

namespace Obrotro.DesktopAppliance.ConfigLoader
{
    public class DiscoveryServiceUrlNotDefinedException : Exception
    {
        public DiscoveryServiceUrlNotDefinedException() : base("There was no Discovery Service defined in Web.config")
        {
        }
    }
}
