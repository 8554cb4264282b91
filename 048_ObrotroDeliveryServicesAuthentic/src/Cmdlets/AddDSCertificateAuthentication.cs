/*
 * Defines the PowerShell Add command for the certificate protocol. It plugs the certificate class
 * ID into the shared add-protocol base cmdlet and runs the base processing inside a tracer scope
 * that catches errors.
 */
namespace Obrotro.DeliveryServices.Authentication.Certificate.Installer.Cmdlets
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.Admin.Cmdlets;
    using Obrotro.DeliveryServices.Framework;


    [Cmdlet(VerbsCommon.Add, CertificateAuthenticationConstants.CertificateAuthenticationNoun,
        SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSCertificateAuthentication : AddProtocolFeatureBase
    {
        /// <summary>
        /// The base class reads this to know which protocol class the Add command targets.
        /// </summary>
        public override Guid ClassId
        {
            get
            {
                return CertificateAuthenticationConstants.CertificateClassId;
            }
        }

        protected override void ProcessRecord()
        {
            // The using block disposes the tracer even when the base call throws.
            using (CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception ex)
                {
                    // Any exception is passed to WriteFailure instead of escaping ProcessRecord.
                    WriteFailure(ex);
                }
            }
        }
    }
}
