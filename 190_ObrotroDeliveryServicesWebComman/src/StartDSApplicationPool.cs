/*
 * Starts the named IIS application pool through the IIS manager, tracing before and after the call
 * inside a tracer scope opened with the pool name. If starting throws, the exception is traced and
 * written as a non-terminating error. In that case the 'was started' message is never traced.
 */
namespace Obrotro.DeliveryServices.Web.Commands
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
    
    [Cmdlet(VerbsLifecycle.Start, "DSApplicationPool")]
    public class StartDSApplicationPool : DSCmdletBase
    {
        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer(Name))
            {
                try
                {
                    Trace.WriteLine(string.Format("Attempting to start the Application Pool: {0}", Name));
                    // A new IIS manager is obtained for each input record.
                    IisManagerFactory.Create().StartApplicationPool(Name);
                    Trace.WriteLine(string.Format(" Application Pool: {0} was started", Name));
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
