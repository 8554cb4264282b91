/*
 * Cmdlet Add-DSLocalGroup creates a local group by passing its name and description to
 * LocalGroupManager.CreateGroup, inside a tracer for activity "Add_DSLocalGroup". Nothing is
 * written on success. Failures are traced and reported as non-terminating errors.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.LocalGroup
{
    [Cmdlet(VerbsCommon.Add, "DSLocalGroup", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSLocalGroup : DSCmdletBase
    {
        public const string Noun = "DSLocalGroup";

        #region Parameters
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        [ValidateNotNullOrEmpty]
        public string GroupName
        {
            get;
            set;
        }

        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 1)]
        [ValidateNotNull]
        public string Description
        {
            get;
            set;
        }

        #endregion

        protected override void ProcessRecord()
        {
            const string MethodName = AddDSLocalGroup.Noun;
            const string ActivityName = "Add" + "_" + MethodName;

            using (CmdletTracer cmdletTracer = this.CreateCmdletTracer(ActivityName))
            {
                try
                {
                    // The same literal true is passed on every call; callers cannot change it.
                    LocalGroupManager.CreateGroup(this.GroupName, this.Description, true);
                }
                catch (Exception e)
                {
                    DSCmdletBase.TraceLine("{0}-{1}: {2}", VerbsCommon.Add, MethodName, e);
                    var exceptionMessage = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(exceptionMessage);
                }
            }



        }
    }
}
