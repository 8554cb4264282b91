/*
 * Cmdlet Remove-DSLocalGroupMember takes an account out of a local group through
 * LocalGroupManager.RemoveMember, then calls ConfigurationLevel.SetModified. The flag is set only
 * when the removal returns normally. An exception skips it and is traced and written as a
 * non-terminating error.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Settings;
using Obrotro.DeliveryServices.Framework.Utilities;


namespace Obrotro.DeliveryServices.Framework.Administration.Commands.LocalGroup
{
    [Cmdlet(VerbsCommon.Remove, "DSLocalGroupMember", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveDSLocalGroupMember : DSCmdletBase
    {
        public const string Noun = "DSLocalGroupMember";

        #region Parameters
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        [ValidateNotNullOrEmpty]
        public string GroupName
        {
            get;
            set;
        }

        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public string AccountName
        {
            get;
            set;
        }
        #endregion

        protected override void ProcessRecord()
        {
            const string MethodName = RemoveDSLocalGroupMember.Noun;
            const string ActivityName = "Remove" + "_" + MethodName;

            using (CmdletTracer cmdletTracer = this.CreateCmdletTracer(ActivityName))
            {
                try
                {
                    // The account goes first and the group second, the reverse of the parameter
                    // positions.
                    LocalGroupManager.RemoveMember(this.AccountName, this.GroupName, true);

                    // Runs only after a successful removal, matching the order in
                    // Add-DSLocalGroupMember.
                    ConfigurationLevel.SetModified();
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
