/*
 * Implements Get-DSCertificate. With no thumbprint it writes the store's whole certificate
 * collection; with a thumbprint it writes the result of a lookup by that thumbprint. Failures are
 * traced and then written as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Certificate
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;

    //<summary >
    // This class is used to fetch certificates from the certificates store
    //</summary >
    [Cmdlet(VerbsCommon.Get, Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class GetDsCertificate : DSCmdletBase
    {
        #region Public Constants

        public const string Noun = "DSCertificate";

        #endregion

        #region Parameters

        //<summary >
        // Gets or sets the certificate thumbprint
        //</summary >
        [Parameter(Position = 0, Mandatory = false, ValueFromPipeline = true)]
        public string Thumbprint { get; set; }

        #endregion

        #region Overrides

        protected override void ProcessRecord()
        {
            try
            {
                ICertificateStore store = new CertificateStoreBase();
                // Null and empty thumbprints both take the all-certificates branch. WriteObject is
                // called without enumeration, so the collection, or the lookup result, reaches the
                // pipeline as one item and not as separate certificates.
                WriteObject(string.IsNullOrEmpty(Thumbprint) ? store.Certificates : store.GetCertificate(Thumbprint));
            }
            catch (Exception exception)
            {
                TraceLine("Get-DSCertificate: {0}", exception);
                var error = new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(error);
            }
        }

        #endregion
    }
}
