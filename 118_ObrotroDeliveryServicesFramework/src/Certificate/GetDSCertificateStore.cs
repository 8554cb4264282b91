/*
 * Implements Get-DSCertificateStore, which builds a certificate store object and writes its Store
 * property to the pipeline. Exceptions are traced and reported as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Certificate
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;

    //<summary >
    // This class is used to fetch the certificates store
    //</summary >
    [Cmdlet(VerbsCommon.Get, Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class GetDsCertificateStore : DSCmdletBase
    {
        #region Public Constants

        public const string Noun = "DSCertificateStore";

        #endregion

        #region Overrides

        protected override void ProcessRecord()
        {
            try
            {
                ICertificateStore store = new CertificateStoreBase();
                // Only the Store property is written, not the ICertificateStore wrapper, so the
                // wrapper's own methods are not part of the output.
                WriteObject(store.Store);
            }
            catch (Exception exception)
            {
                TraceLine("Get-DSCertificateStore: {0}", exception);
                var error = new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(error);
            }
        }

        #endregion
    }
}
