/*
 * Cmdlet Set-DSAllowedClockSkew assigns the supplied TimeSpan to ClockSkew.Allowed and writes
 * nothing. An exception from the assignment is traced and reported as a non-terminating error.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Settings;


namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Settings
{
    [Cmdlet(VerbsCommon.Set, "DSAllowedClockSkew", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class SetDSAllowedClockSkew : DSCmdletBase
    {
        public const string Noun = "DSAllowedClockSkew";
        
        #region Parameters
        /// <summary>
        /// Takes any value PowerShell can convert to a TimeSpan; for example, "00:05:00" gives five
        /// minutes.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        [ValidateNotNullOrEmpty]
        public TimeSpan Skew
        {
            get;
            set;
        }
        #endregion


        protected override void ProcessRecord()
        {
            try
            {
                ClockSkew.Allowed = this.Skew;
            }
            catch (Exception e)
            {
                DSCmdletBase.TraceLine("{0}-{1}: {2}", VerbsCommon.Set, Noun, e);
                this.WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
