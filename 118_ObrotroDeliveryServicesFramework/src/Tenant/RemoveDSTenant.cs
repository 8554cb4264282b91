/*
 * Cmdlet Remove-DSTenant removes the tenant with the given GUID from the framework controller and
 * saves it, writing nothing on success. Because Id is typed as Guid, PowerShell converts the
 * argument before ProcessRecord runs. Errors from the remove or the save are traced and reported
 * as non-terminating errors.
 */
using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant
{
    [Cmdlet(VerbsCommon.Remove, TenantNoun, SupportsShouldProcess = false)]
    public class RemoveDSTenant : DSTenantBase
    {
        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public Guid Id { get; set; }

        protected override void ProcessRecord()
        {
            using (var cmdletTracer = CreateCmdletTracer())
            {
                try
                {
                    var frameworkController = DSRegistry.GetRegistry().FrameworkController;
                    frameworkController.RemoveTenant(Id);
                    // Reached only when RemoveTenant returns without throwing.
                    frameworkController.Save();
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                    var exceptionMessage = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(exceptionMessage);
                }
            }
        }
    }
}
