/*
 * Cmdlet Get-DSAllowedClockSkew writes the current ClockSkew.Allowed value to the pipeline.
 * Reading that value is its only work, and any exception is traced and returned as a
 * non-terminating error.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Settings;


namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Settings
{
    [Cmdlet(VerbsCommon.Get, "DSAllowedClockSkew", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class GetDSAllowedClockSkew : DSCmdletBase
    {
        public const string Noun = "DSAllowedClockSkew";
       

        protected override void ProcessRecord()
        {
            try
            {
                this.WriteObject(ClockSkew.Allowed);
            }
            catch (Exception e)
            {
                DSCmdletBase.TraceLine("{0}-{1}: {2}", VerbsCommon.Get, Noun, e);
                this.WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
