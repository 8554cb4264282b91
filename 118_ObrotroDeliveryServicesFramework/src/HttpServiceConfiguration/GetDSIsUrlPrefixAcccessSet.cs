/*
 * Cmdlet Get-DSIsUrlPrefixAccessSet passes a URL prefix and an account name to
 * HttpUtils.QueryAccessToUrlPrexfix and writes the returned value to the pipeline. The call runs
 * inside a tracer for this activity. If it fails, the exception is traced and returned as a
 * non-terminating error, and nothing is written for that record.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Http;


namespace Obrotro.DeliveryServices.Framework.Administration.Commands.HttpServiceConfiguration
{
    /// <summary>
    /// Verify whether the specified account has specified URL Prefix access to HTTP Stack.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DSIsUrlPrefixAccessSet", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class GetDSIsUrlPrefixAcccessSet : DSCmdletBase
    {
        public const string Noun = "DSIsUrlPrefixAccessSet";

        #region Parameters
        /// <summary>
        /// Both parameters also take pipeline input. By position, UrlPrefix comes first and
        /// AccountName second.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position =0)]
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
            const string MethodName = GetDSIsUrlPrefixAcccessSet.Noun;
            // For example, this evaluates to "Get_DSIsUrlPrefixAccessSet", the activity name
            // passed to the tracer.
            const string ActivityName = "Get" + "_" + MethodName;

            using (CmdletTracer cmdletTracer = this.CreateCmdletTracer(ActivityName))
            {
                try
                {
                    WriteObject(HttpUtils.QueryAccessToUrlPrexfix(this.UrlPrefix, this.AccountName));
                }
                catch (Exception e)
                {
                    // Produces a line such as "Get-DSIsUrlPrefixAccessSet: " followed by the
                    // exception text.
                    DSCmdletBase.TraceLine("{0}-{1}: {2}", VerbsCommon.Get, MethodName, e);
                    var exceptionMessage = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(exceptionMessage);
                }
            }



        }
    }
}
