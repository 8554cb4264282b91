/*
 * Implements Compare-DSFeatureInstanceCertificateOwnership. It first confirms that a certificate
 * with the given thumbprint exists in the certificate store, then asks the framework controller to
 * check the given feature instance's ownership of it. The cmdlet writes no pipeline output. A
 * failed lookup, or any exception from the controller's check, is written as a non-terminating
 * error.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Properties;
    using Tenant.Exceptions;

    [Cmdlet(VerbsData.Compare, CertificateOwnershipNoun, SupportsShouldProcess = false) ]
    public class CompareDSFeatureInstanceCertificateOwnership : DSCmdletBase
    {
        protected const string CertificateOwnershipNoun = "DSFeatureInstanceCertificateOwnership";
        
        [Parameter(Mandatory = true)]
        [ValidateNotNull]
        public IFeatureInstance Instance { get; set; }

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true)]
        public string Thumbprint { get; set; }

        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer())
            {
                try
                {
                    IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;
                    ICertificateStore store = new CertificateStoreBase();
                    var cert = store.GetCertificate(Thumbprint);

                    // A null result and an empty collection both count as not found. Throwing
                    // sends this case into the catch below, where it becomes a non-terminating
                    // error.
                    if (cert == null || (cert.Count == 0))
                    {
                        TraceLine("Error: Certificate with thumbprint {0} not found", Thumbprint);
                        throw new CertificateNotFoundException(string.Format(Resources.CertificateNotFoundError, Thumbprint)); 
                    }

                    TraceLine("Comparing instance '{0}' ownership of certificate '{1}'", Instance.Id, Thumbprint);
                    // Only the instance ID and the thumbprint string are passed on, not the
                    // certificate found above.
                    frameworkController.CheckInstanceCertificateOwnership(Instance.Id, Thumbprint);
                }
                catch (System.Exception exc)
                {
                    // Unlike the other messages, the exception goes straight to Trace instead of
                    // through TraceLine.
                    System.Diagnostics.Trace.WriteLine(exc);
                    var error = new ErrorRecord(exc, exc.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(error);
                }
            }
        }
    }
}
