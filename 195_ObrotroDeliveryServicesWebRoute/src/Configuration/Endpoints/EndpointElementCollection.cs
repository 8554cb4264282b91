/*
 * Holds the routing section's endpoint entries, with EndpointElement named as the type each added
 * item is read as.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints
{
    [ConfigurationCollection(typeof(EndpointElement))]
    public class EndpointElementCollection : ConfigurationElementCollection<String, EndpointElement>
    {
    }
}
