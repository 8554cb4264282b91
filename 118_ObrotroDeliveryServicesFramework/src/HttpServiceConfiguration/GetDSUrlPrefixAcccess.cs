/*
 * Cmdlet Get-DSUrlPrefixAccess takes no parameters and writes the result of
 * HttpUtils.EnumerateAccessToUrlPrexfix to the pipeline, inside a tracer for activity
 * "Get_DSUrlPrefixAccess". Any exception is traced and reported as a non-terminating error.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Http;


namespace Obrotro.DeliveryServices.Framework.Administration.Commands.HttpServiceConfiguration
{
    [Cmdlet(VerbsCommon.Get, "DSUrlPrefixAccess", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class GetDSUrlPrefixAcccess : DSCmdletBase
    {
        public const string Noun = "DSUrlPrefixAccess";

        protected override void ProcessRecord()
        {
            const string MethodName = GetDSUrlPrefixAcccess.Noun;
            const string ActivityName = "Get" + "_" + MethodName;

            using (CmdletTracer cmdletTracer = this.CreateCmdletTracer(ActivityName))
            {
                try
                {
                    // WriteObject is called without the enumerate flag, so a collection result
                    // goes out as one object rather than item by item.
                    WriteObject(HttpUtils.EnumerateAccessToUrlPrexfix());
                }
                catch (Exception e)
                {
                    DSCmdletBase.TraceLine("{0}-{1}: {2}", VerbsCommon.Get, MethodName, e);
                    var exceptionMessage = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(exceptionMessage);
                }
            }



        }
    }
}
