/*
 * Implements Get-DSInstallPath, which reads the install directory through the registry wrapper and
 * writes it to the pipeline as a single object.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Certificate
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;

    //<summary >
    // This class is used to fetch the install path
    //</summary >
    [Cmdlet(VerbsCommon.Get, NOUN, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class DSInstallPath : DSCmdletBase
    {
        protected const string NOUN = "DSInstallPath";

        protected override void ProcessRecord()
        {
            try
            {
                // If reading the registry path fails, control goes to the catch. The cmdlet then
                // writes an error and no output instead of stopping the pipeline.
                WriteObject(DSRegistry.GetRegistry().Path.InstallDir);
            }
            catch (Exception exception)
            {
                TraceLine("Get-DSInstallPath: {0}", exception);
                var error = new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(error);
            }
        }
    }
}
