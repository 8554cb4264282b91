/*
 * Holds a route table's routes, with RouteElement named as the type each added item is read as.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    [ConfigurationCollection(typeof(RouteElement))]
    public class RouteElementCollection : ConfigurationElementCollection<String, RouteElement>
    {
    }
}
