/*
 * Cmdlet Remove-DSUrlPrefixAccess passes a URL prefix and an account name to
 * HttpUtils.RemoveAccessToUrlPrefix and writes nothing to the pipeline. The call runs inside a
 * tracer for activity "Remove_DSUrlPrefixAccess". Exceptions are traced with the verb and noun and
 * reported as non-terminating errors.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Http;


namespace Obrotro.DeliveryServices.Framework.Administration.Commands.HttpServiceConfiguration
{
    [Cmdlet(VerbsCommon.Remove, "DSUrlPrefixAccess", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveDSUrlPrefixAcccess : DSCmdletBase
    {
        public const string Noun = "DSUrlPrefixAccess";

        #region Parameters
        /// <summary>
        /// Both parameters are mandatory and checked for null or empty before ProcessRecord runs.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        [ValidateNotNullOrEmpty]
        public string UrlPrefix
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
            const string MethodName = RemoveDSUrlPrefixAcccess.Noun;
            const string ActivityName = "Remove" + "_" + MethodName;

            using (CmdletTracer cmdletTracer = this.CreateCmdletTracer(ActivityName))
            {
                try
                {
                    // No output is written, so success shows only as the absence of an error
                    // record.
                    HttpUtils.RemoveAccessToUrlPrefix(this.UrlPrefix, this.AccountName);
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
