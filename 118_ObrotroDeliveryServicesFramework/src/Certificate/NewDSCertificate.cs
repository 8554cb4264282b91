/*
 * Implements New-DSCertificate. It creates a self-signed certificate from a subject, an expiry
 * date and key settings, then sets its friendly name. If the certificate has a private key, it
 * grants the local Administrators group read access to that key. It optionally adds the
 * certificate to the certificate store and writes it to the pipeline. Key length, signing
 * algorithm and provider type start from SelfSignedCertificate defaults and Exportable starts as
 * true, so only the three mandatory parameters are required.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Certificate
{
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Security.Certificates;
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;

    using Obrotro.DeliveryServices.Framework.Deployment.Utilities;

    using System;
    using System.Management.Automation;
    using System.Security.Cryptography.X509Certificates;

    [Cmdlet(VerbsCommon.New, "DSCertificate", SupportsShouldProcess = true)]
    public class NewDsCertificate : DSCmdletBase
    {
        /// <summary>
        /// Defaults are set in the constructor, which runs before parameter binding, so any value
        /// the caller passes overwrites them.
        /// </summary>
        public NewDsCertificate()
        {
            SigningAlgorithm = SelfSignedCertificate.DefaultSigningAlgorithm;
            KeyLength = SelfSignedCertificate.DefaultKeyLength;
            CSPType = SelfSignedCertificate.DefaultProviderType;
            Exportable = true;
        }

        [Parameter(Position = 0, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        [Alias("Subject")]
        public string X500 { get; set; }

        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string FriendlyName { get; set; }

        [Parameter(Position = 2, Mandatory = true)]
        public DateTime Expires { get; set; }

        [Parameter(Position = 3, Mandatory = false)]
        public uint KeyLength { get; set; }

        [Parameter(Position = 4, Mandatory = false)]
        public string SigningAlgorithm { get; set; }

        [Parameter(Position = 5, Mandatory = false)]
        public uint CSPType { get; set; }

        [Parameter(Position = 6, Mandatory = false)]
        public bool Exportable { get; set; }

        [Parameter(Position = 7, Mandatory = false)]
        public SwitchParameter Store { get; set; }

        protected override void ProcessRecord()
        {
            using (var tracer = CreateCmdletTracer(FriendlyName))
            {
                try
                {
                    // Returning here skips creation entirely under -WhatIf or a declined -Confirm,
                    // and the subject string is shown as the target.
                    if (!ShouldProcess(X500, "New-DSCertificate"))
                    {
                        return;
                    }

                    var cert = SelfSignedCertificate.Create(X500, Expires, KeyLength, SigningAlgorithm, CSPType, Exportable);

                    // A null result is passed over silently: nothing is stored, written or
                    // reported.
                    if (cert != null)
                    {
                        cert.FriendlyName = FriendlyName;
                        
                        if (cert.HasPrivateKey)
                        {
                            // The grant runs before the optional store add and before output. If
                            // it throws, the certificate is neither stored nor written, and the
                            // catch reports the error.
                            PrivateKey.AddReadAccessToPrivateKey(cert, NTAccountExtensions.LocalAdministratorsGroup.Value); 
                        }

                        if (Store.ToBool())
                        {
                            var store = new CertificateStoreBase();
                            store.AddCertificate(cert);
                        }

                        WriteObject(cert);
                    }
                }
                catch (Exception exception)
                {
                    TraceLine("New-DSSelfSignedCertificate: {0}", exception);
                    var error = new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(error);
                }
            }
        }
    }
}
