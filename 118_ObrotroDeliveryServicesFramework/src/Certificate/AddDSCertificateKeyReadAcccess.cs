namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Certificate
{
    using System;
    using System.Management.Automation;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Security.Certificates;

    //<summary >
    // This class is used to add Private Key permission for certificates store
    //</summary >
    [Cmdlet(VerbsCommon.Add, NOUN, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSCertificateKeyReadAcccess : DSCmdletBase
    {
        public const string NOUN = "DSCertificateKeyReadAccess";

        //<summary >
        // Gets or sets a .pfx or .cer certificate
        //</summary >
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNull]
        public X509Certificate2 Certificate { get; set; }

        //<summary >
        // Gets or sets the account name to grant read access
        //</summary >
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string AccountName { get; set; }

        #region Overrides

        /// <summary>
        /// The trace activity pairs the account with the thumbprint, so each grant can be told
        /// apart in the log.
        /// </summary>
        protected override void ProcessRecord()
        {
            var activity = $"{AccountName} {Certificate.Thumbprint}";
            using (var tracer = CreateCmdletTracer(activity))
                try
                {
                    // Each call grants read access to the private key of one certificate for one
                    // account; both inputs are validated as present before this runs.
                    PrivateKey.AddReadAccessToPrivateKey(Certificate, AccountName);
                }
                catch (Exception exception)
                {
                    // Errors are reported as non-terminating, so the next pipeline record is still
                    // handled.
                    TraceLine("Add-DSCertificateReadAccess: {0}", exception);
                    var error = new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(error);
                }
        }

        #endregion
    }
}
