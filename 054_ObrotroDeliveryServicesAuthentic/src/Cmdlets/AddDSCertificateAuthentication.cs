/*
 * Defines the Add-DSMireTorAuthentication cmdlet: it gives AddProtocolFeatureBase the MireTor
 * class identifier and runs the base record processing inside a tracer scope, reporting any
 * exception through WriteFailure rather than rethrowing it.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Admin.Cmdlets;


namespace Obrotro.DeliveryServices.Authentication.MireTor.Installer.Cmdlets
{
    [Cmdlet(VerbsCommon.Add, MireTorAuthenticationConstants.MireTorAuthenticationNoun, ConfirmImpact = ConfirmImpact.Low, SupportsShouldProcess = true)]
    public class AddDSCertificateAuthentication : AddProtocolFeatureBase
    {
        public override Guid ClassId
        {
            get
            {
                return MireTorAuthenticationConstants.MireTorClassId;
            }
        }

        protected override void ProcessRecord()
        {
            // The try sits inside the using, so the tracer is still open while a failure is
            // written, and it is disposed on both paths.
            using(CmdletTracer tracer = CreateCmdletTracer())
            {  
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception e)
                {
                    WriteFailure(e);
                }
            }
        }
    }
}
