namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Certificate
{
    using System;
    using System.Management.Automation;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Security.Certificates;

    //<summary >
    // This class is used to remove Private Key permission for certificates store
    //</summary >
    [Cmdlet(VerbsCommon.Remove, "DSCertificateKeyReadAccess", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveDSCertificateKeyReadAcccess : DSCmdletBase
    {
        //<summary >
        // Gets or sets a .pfx or .cer certificate
        //</summary >
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNull]
        public X509Certificate2 Certificate { get; set; }

        //<summary >
        // Gets or sets the account name to delete
        //</summary >
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string AccountName { get; set; }

        #region Overrides

        /// <summary>
        /// The trace activity is named after the account only, not the certificate.
        /// </summary>
        protected override void ProcessRecord()
        {
            using (var tracer = CreateCmdletTracer(AccountName))
                try
                {
                    // Removes only the read access of the named account from this certificate's
                    // private key.
                    PrivateKey.RemoveReadAccessFromPrivateKey(Certificate, AccountName);
                }
                catch (Exception exception)
                {
                    // Failures are reported without stopping the pipeline.
                    TraceLine("Remove-DSCertificateReadAccess: {0}", exception);
                    var error = new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(error);
                }
        }

        #endregion
    }
}
