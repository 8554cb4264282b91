using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model
{
    /// <summary>
    /// The settings of every service control that the hosting service knows.
    /// </summary>
    public class ServiceControlsSettings : List<ServiceControlSettings>
    {
        public ServiceControlsSettings(IEnumerable<ServiceControlSettings> settings) : base(settings)
        {
        }
    }
}
