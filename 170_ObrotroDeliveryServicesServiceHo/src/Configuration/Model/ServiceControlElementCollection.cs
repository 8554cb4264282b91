/*
 * Configuration collection of service controls in which each entry is written as a serviceControl
 * element instead of add.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model
{
    [ConfigurationCollection(typeof(ServiceControlElement), AddItemName = "serviceControl")]
    public class ServiceControlElementCollection : ConfigurationElementCollection<string, ServiceControlElement>
    {
    }
}
