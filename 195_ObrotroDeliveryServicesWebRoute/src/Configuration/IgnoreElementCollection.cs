/*
 * Holds the url patterns that routing passes by, with IgnoreElement named as the type each added
 * item is read as.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    [ConfigurationCollection(typeof(IgnoreElement))]
    public class IgnoreElementCollection : ConfigurationElementCollection<String, IgnoreElement>
    {
    }
}
