/*
 * Signals that no store endpoints service URL was configured or supplied by discovery.
 */
using System;

namespace Obrotro.Web.DeliveryServicesProxy.ConfigLoader
{
    public class EnpointsServiceUrlNotDefinedException : Exception
    {
        public EnpointsServiceUrlNotDefinedException()
            : base("There was no endpoints service defined.")
        {
        }
    }
}
