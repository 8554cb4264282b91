/*
 * A PowerShell cmdlet, Add with the noun from the constants class, adds the web feature whose
 * class id is fixed below. The base class's ProcessRecord does the work; this override wraps that
 * call in a tracer scope and reports any exception through WriteFailure.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Redirect.Installer.Cmdlets
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;

    /// <summary>
    /// Cmdlet to add the PNA redirect web feature.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, PnaRedirectInstallerConstants.PnaRedirectNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSPnaRedirect : AddWebFeatureBase
    {
        /// <summary>
        /// Gets the Web feature class ID.
        /// </summary>
        public override Guid ClassId
        {
            get { return PnaRedirectInstallerConstants.PnaRedirectClassId; }
        }

        protected override void ProcessRecord()
        {
            // The using block disposes the tracer when processing ends, including after a caught
            // failure.
            using (CmdletTracer tracer = this.CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception e)
                {
                    // The exception is reported and not rethrown, so it does not propagate out of
                    // ProcessRecord.
                    this.WriteFailure(e);
                }
            }
        }
    }
}
