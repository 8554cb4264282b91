namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Certificate
{
    using System;
    using System.Management.Automation;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;

    //<summary >
    // This class is used to remove certificates from the certificates store
    //</summary >
    [Cmdlet(VerbsCommon.Remove, "DSCertificate", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.High)]
    public class RemoveDsCertificate : DSCmdletBase
    {
        #region Parameters

        //<summary >
        // Gets or sets a .pfx or .cer certificate
        //</summary >
        [Parameter(Position = 0, Mandatory = false, ValueFromPipeline = true)]
        public X509Certificate2 Certificate { get; set; }

        //<summary >
        // Gets or sets a parameter to delete all certificates
        //</summary >
        [Parameter(Position = 1, Mandatory = false)]
        public SwitchParameter All { get; set; }

        #endregion

        #region Overrides

        /// <summary>
        /// The All switch takes priority, so any certificate passed with it is ignored and the
        /// whole store is cleared.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                var store = new CertificateStoreBase();

                if (All.ToBool())
                {
                    // This removes every certificate in the store.
                    store.RemoveAllCertificates();
                }
                else
                {
                    // Certificate is optional, so without -All it may be null here; what the store
                    // does with a null value decides the outcome.
                    store.RemoveCertificate(Certificate);
                }
            }
            catch (Exception exception)
            {
                // Errors are written as non-terminating, so other piped certificates are still
                // processed.
                TraceLine("Get-DSCertificate: {0}", exception);
                var error = new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(error);
            }
        }

        #endregion
    }
}
