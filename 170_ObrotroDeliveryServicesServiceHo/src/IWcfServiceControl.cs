using System.ServiceModel;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi
{
    /// <summary>
    /// Interface for a WCF service control.
    /// </summary>
    public interface IWcfServiceControl
    {
        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        ServiceControlSettings Settings { get; }

        /// <summary>
        /// Called when this object is created.
        /// </summary>
        /// <param name="serviceControlSettings">The service control settings.</param>
        void OnCreated(ServiceControlSettings serviceControlSettings);

        /// <summary>
        /// Called when service is stopping.
        /// </summary>
        void OnStopping();

        /// <summary>
        /// Called when the service host has been created, to perform any other needed initialization.
        /// </summary>
        /// <param name="host">The host.</param>
        void OnServiceHostCreated(ServiceHost host);
    }
}
