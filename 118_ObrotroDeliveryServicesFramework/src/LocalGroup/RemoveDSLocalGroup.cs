/*
 * Cmdlet Remove-DSLocalGroup deletes the named local group through LocalGroupManager.DeleteGroup,
 * inside a tracer for activity "Remove_DSLocalGroup". Unlike the member cmdlets, it does not call
 * ConfigurationLevel.SetModified. Exceptions are traced and reported as non-terminating errors.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Utilities;


namespace Obrotro.DeliveryServices.Framework.Administration.Commands.LocalGroup
{
    [Cmdlet(VerbsCommon.Remove, "DSLocalGroup", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveDSLocalGroup : DSCmdletBase
    {
        public const string Noun = "DSLocalGroup";

        #region Parameters
        /// <summary>
        /// The only parameter. It is mandatory, non-empty and may come from the pipeline.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        [ValidateNotNullOrEmpty]
        public string GroupName
        {
            get;
            set;
        }
        #endregion

        protected override void ProcessRecord()
        {
            const string MethodName = RemoveDSLocalGroup.Noun;
            const string ActivityName = "Remove" + "_" + MethodName;

            using (CmdletTracer cmdletTracer = this.CreateCmdletTracer(ActivityName))
            {
                try
                {
                    // The literal true is fixed here, as with CreateGroup in Add-DSLocalGroup.
                    LocalGroupManager.DeleteGroup(this.GroupName, true);
                }
                catch (Exception e)
                {
                    DSCmdletBase.TraceLine("{0}-{1}: {2}", VerbsCommon.Remove, MethodName, e);
                    var exceptionMessage = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(exceptionMessage);
                }
            }



        }
    }
}
