/*
 * Defines an event whose payload describes a certificate tied to a service: the service name, how
 * the certificate is used, its identifier and the ICertificate itself.
 */
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class ServiceCertificateChangedEvent : CompositePresentationEvent<ServiceCertificateChangedEventArgs>
    {
    }

    public class ServiceCertificateChangedEventArgs
    {
        /// <summary>
        /// The usage comes before the identifier here. The derived created-event args insert a
        /// service id between these two before passing both on.
        /// </summary>
        public ServiceCertificateChangedEventArgs(
            string serviceName,
            CertificateUsage certificateUsage,
            string certificateId,
            ICertificate certificate)
        {
            ServiceName = serviceName;
            ServiceCertificateId = certificateId;
            Certificate = certificate;
            CertificateUsage = certificateUsage;
        }

        public string ServiceName { get; private set; }
        public string ServiceCertificateId { get; private set; }
        public ICertificate Certificate { get; private set; }
        public CertificateUsage CertificateUsage { get; private set; }
    }
}
