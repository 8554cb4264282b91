/*
 * Cmdlet Add-DSTenant registers a tenant with the framework controller, saves the controller and
 * writes the new FrameworkTenant to the pipeline. The tenant id is the supplied Id when one is
 * given, otherwise a new GUID. Failures are traced and reported as non-terminating errors.
 */
using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Tenant;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant
{
    [Cmdlet(VerbsCommon.Add, TenantNoun, SupportsShouldProcess = false)]
    public class AddDSTenant : DSTenantBase
    {
        [Parameter(Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        /// <summary>
        /// Optional. When given, it must parse as a GUID.
        /// </summary>
        [Parameter(Mandatory = false)]
        public string Id { get; set; }


        protected override void ProcessRecord()
        {
            using (var cmdletTracer = CreateCmdletTracer())
            {
                try
                {
                    var frameworkController = DSRegistry.GetRegistry().FrameworkController;

                    // A null or empty Id gives Guid.NewGuid(). A string that is not a GUID makes
                    // new Guid throw FormatException, which is caught below, so no tenant is
                    // added.
                    Guid tenantId = string.IsNullOrEmpty(Id) ? Guid.NewGuid() : new Guid(Id);

                    FrameworkTenant frameworkTenant = frameworkController.AddTenant(tenantId, this.Name);
                    frameworkController.Save();

                    // Written only after Save has returned.
                    WriteObject(frameworkTenant);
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
