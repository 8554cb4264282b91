/*
 * Creates an IIS application pool under the given account and optional password, using the IIS
 * manager from IisManagerFactory. If the new pool runs under the application pool identity, the
 * cmdlet then restarts the Application Host Helper Service. For any other identity it stops after
 * creating the pool. Any exception is traced and written as a non-terminating PowerShell error, so
 * the pipeline keeps running.
 */
namespace Obrotro.DeliveryServices.Web.Commands
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Web.Deployment;
    using Obrotro.DeliveryServices.Web.IISInterfaces;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
    
    [Cmdlet(VerbsCommon.Add, ApplicationPoolNoun)]
    public class AddDSApplicationPool : DSCmdletBase
    {
        public const string ApplicationPoolNoun = "DSApplicationPool";

        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        [Parameter(Position = 2, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Account { get; set; }
 
        /// <summary>
        /// Optional, so when it is omitted CreateAppPool receives null.
        /// </summary>
        [Parameter(Position = 3, Mandatory = false)]
        public string Password { get; set; }

        protected override void ProcessRecord()
        {
            using (CmdletTracer tracer = CreateCmdletTracer(Account))
            {
                try
                {
                    var appPool = IisManagerFactory.Create().CreateAppPool(Name, Account, Password);
                    // Only pools that run under the application pool identity need the helper
                    // service restarted, so any other identity ends the cmdlet here.
                    if (!appPool.IsAppPoolIdentity())
                    {
                        return;
                    }

                    Trace.WriteLine("The Application Pool is using the App Pool Identity, restart the Application Host Helper Service...");
                    WebDeploymentExtensions.RestartApplicationHostHelperService();
                    Trace.WriteLine("The Application Host Helper Service has been restarted.");
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("The following error occurred: {0}", ex));
                    WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null)); 
                }
            }
        }
    }
}
