/*
 * Cmdlet Add-DSLocalGroupMember adds an account to a local group through
 * LocalGroupManager.AddMember, then marks the configuration as modified with
 * ConfigurationLevel.SetModified. The flag is set only when AddMember returns without throwing.
 * Any exception skips it and is traced and written as a non-terminating error.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Settings;
using Obrotro.DeliveryServices.Framework.Utilities;


namespace Obrotro.DeliveryServices.Framework.Administration.Commands.LocalGroup
{
    [Cmdlet(VerbsCommon.Add, "DSLocalGroupMember", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSLocalGroupMember : DSCmdletBase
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
            const string MethodName = AddDSLocalGroupMember.Noun;
            const string ActivityName = "Add" + "_" + MethodName;

            using (CmdletTracer cmdletTracer = this.CreateCmdletTracer(ActivityName))
            {
                try
                {
                    // The account goes first and the group second, the reverse of the parameter
                    // positions.
                    LocalGroupManager.AddMember(this.AccountName, this.GroupName, true);

                    // Placed after AddMember so a failed add never sets the modified flag.
                    ConfigurationLevel.SetModified();                   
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
