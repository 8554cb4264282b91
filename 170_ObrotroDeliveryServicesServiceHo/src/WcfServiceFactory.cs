using System;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi.Properties;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi
{
    /// <summary>
    /// Factory pattern for creating WCF service control instances.
    /// </summary>
    /// <typeparam name="T">The service control type.</typeparam>
    public class WcfServiceFactory<T> where T : class, IWcfServiceControl, new()
    {
        /// <summary>
        /// Creates a new WcfServiceControl object instance.
        /// </summary>
        /// <returns>The new service control.</returns>
        public virtual IWcfServiceControl Create()
        {
            return new T();
        }

        /// <summary>
        /// Creates the specified service name.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns>The new service control, initialized with its settings.</returns>
        /// <exception cref="System.ArgumentException">The serviceName argument is null or empty.</exception>
        /// <exception cref="System.Configuration.ConfigurationErrorsException">No settings exist for the service name.</exception>
        public virtual IWcfServiceControl Create(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentException("serviceName");
            }

            var userRoleServicesSettings = ServiceLocation.GetInstance<ServiceControlsSettings>();

            // Names match without regard to case, and only the first match is used when several
            // settings share a name.
            var settings = userRoleServicesSettings.FirstOrDefault(ByName(serviceName));

            // A name absent from configuration is treated as a configuration fault, not a missing
            // control.
            if (settings == null)
            {
                throw new ConfigurationErrorsException(string.Format(Resources.MissingServiceControlConfigurationErrorFormat, serviceName));
            }

            // The control is built only after its settings are found, so a failed lookup creates
            // no instance.
            var wcfServiceControl = new T();

            // OnCreated runs before the control is returned, so callers always receive a control
            // already given its settings.
            wcfServiceControl.OnCreated(settings);

            return wcfServiceControl;
        }

        private static Func<ServiceControlSettings, bool> ByName(string serviceName)
        {
            // A settings entry with a null Name throws here rather than being skipped.
            return sc => sc.Name.Equals(serviceName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
