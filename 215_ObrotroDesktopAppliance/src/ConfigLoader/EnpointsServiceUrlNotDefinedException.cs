/*
 * Thrown when no resources endpoints URL is available once the discovery step has finished.
 */
using System;

namespace Obrotro.DesktopAppliance.ConfigLoader
{
    public class EnpointsServiceUrlNotDefinedException : Exception
    {
        public EnpointsServiceUrlNotDefinedException()
            : base("There was no endpoints service defined.")
        {
        }
    }
}
