namespace Obrotro.DeliveryServices.Framework.Administration.Commands.HttpServiceConfiguration
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Http;

    /// <summary>
    /// PowerShell command for adding an access to an url prefix to the Data Station Framework
    /// </summary>
    [Cmdlet(VerbsCommon.Add, AddDSUrlPrefixAcccess.Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSUrlPrefixAcccess : DSCmdletBase
    {
        /// <summary>
        /// Actual noun to use in console invocations of the command
        /// </summary>
        public const string Noun = "DSUrlPrefixAccess";

        /// <summary>
        /// Gets or sets the url prefix to add acccess to
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        public string UrlPrefix { get; set; }

        /// <summary>
        /// Gets or sets the account name to add access to the url prefix to
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true), ValidateNotNullOrEmpty]
        public string AccountName { get; set; }

        /// <summary>
        /// ProcessRecord for the command
        /// </summary>
        protected override void ProcessRecord()
        {
            // For example this gives "Add_DSUrlPrefixAccess", used as the tracer scope name.
            string commandName = string.Format("{0}_{1}", VerbsCommon.Add, AddDSUrlPrefixAcccess.Noun);
            using (CreateCmdletTracer(commandName))
            {
                try
                {
                    // Both parameters accept pipeline input by value, so one piped string can bind
                    // to both.
                    HttpUtils.AddAccessToUrlPrefix(this.UrlPrefix, this.AccountName);              
                }
                catch (Exception ex)
                {
                    // The error goes to the trace with the command name and is reported as
                    // non-terminating, so the pipeline goes on.
                    DSCmdletBase.TraceLine("{0}-{1}: {2}", VerbsCommon.Add, AddDSUrlPrefixAcccess.Noun, ex);
                    var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(error);
                }
            }
        }
    }
}
