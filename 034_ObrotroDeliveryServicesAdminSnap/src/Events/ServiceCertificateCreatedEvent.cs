using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    /// <summary>
    /// Raised for newly created certificates. The args add ServiceId to the change data.
    /// </summary>
    public class ServiceCertificateCreatedEvent : CompositePresentationEvent<ServiceCertificateCreatedEventArgs>
    {
    }

    public class ServiceCertificateCreatedEventArgs : ServiceCertificateChangedEventArgs
    {
        /// <summary>
        /// ServiceId comes before certificateId here, so two adjacent strings are easy to swap.
        /// Check the argument order at call sites.
        /// </summary>
        public ServiceCertificateCreatedEventArgs(
            string serviceName,
            CertificateUsage certificateUsage,
            string serviceId,
            string certificateId,
            ICertificate certificate)
            : base(serviceName, certificateUsage, certificateId, certificate)
        {
            ServiceId = serviceId;
        }

        /// <summary>
        /// The service-domain specific identifier for the service, such as concurrent license server address or storefront base url.
        /// </summary>
        public string ServiceId { get; private set; }
    }
}
