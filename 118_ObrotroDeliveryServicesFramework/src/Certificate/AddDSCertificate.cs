/*
 * Implements the Add-DSCertificate cmdlet. It takes one X509Certificate2 per pipeline record and
 * adds it to a certificate store object created fresh for that record. Any exception is traced and
 * then reported as a non-terminating error, so later pipeline items are still processed.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Certificate
{
    using System;
    using System.Management.Automation;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;

    //<summary >
    // This class is used to add a pfx/cer certificate to the certificates store
    //</summary >
    [Cmdlet(VerbsCommon.Add, "DSCertificate", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDsCertificate : DSCmdletBase
    {
        #region Parameters

        //<summary >
        // Gets or sets a .pfx or .cer certificate
        //</summary >
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNull]
        public X509Certificate2 Certificate { get; set; }

        #endregion

        #region Overrides

        protected override void ProcessRecord()
        {
            try
            {
                // A new store object is built for each record, so nothing is held between pipeline
                // items.
                ICertificateStore store = new CertificateStoreBase();
                store.AddCertificate(Certificate);
            }
            catch (Exception exception)
            {
                TraceLine("Get-DSCertificate: {0}", exception);
                // The exception's full type name becomes the error ID, and no target object is
                // attached to the record.
                var error = new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(error);
            }
        }

        #endregion
    }
}
