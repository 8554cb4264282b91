/*
 * Cmdlet Add-DSTenantCertificateOwnership records a tenant, given as a GUID string, as the owner
 * of the certificate with the given thumbprint. It first parses the tenant id, then checks through
 * a new CertificateStoreBase that the certificate exists. Only then does it add the ownership
 * through the framework controller and save. A failure at any step skips the steps after it and is
 * traced and reported as a non-terminating error.
 */
using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant.Exceptions;
using Obrotro.DeliveryServices.Framework.Administration.Properties;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant
{
    [Cmdlet(VerbsCommon.Add, TenantCertificateOwnershipNoun, SupportsShouldProcess = false)]
    public class AddDSTenantCertificateOwnership : DSTenantBase
    {
        #region Parameters
        [Parameter(Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string TenantId { get; set; }

        [Parameter(Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Thumbprint { get; set; }
        #endregion

        protected override void ProcessRecord()
        {
            using (var cmdletTracer = CreateCmdletTracer())
            {
                try
                {
                    var frameworkController = DSRegistry.GetRegistry().FrameworkController;
                    // Parsed before the certificate lookup, so a malformed id fails with
                    // FormatException without the store being queried.
                    var tenantId = new Guid(TenantId);

                    var certificateStore = new CertificateStoreBase();
                    var certificates = certificateStore.GetCertificate(Thumbprint);

                    // A null result and an empty collection are both treated as not found.
                    if (certificates == null || certificates.Count == 0)
                    {
                        TraceLine("Certificate with thumbprint {0} not found", Thumbprint);
                        // Caught by the handler below, which turns it into an error record; the
                        // message is the resource text with the thumbprint filled in.
                        throw new CertificateNotFoundException(String.Format(Resources.CertificateNotFoundError, Thumbprint));
                    }

                    TraceLine("Adding tenant '{0}' as owner of certificate with thumbprint '{1}'", TenantId, Thumbprint);
                    // The add and Save are reached only when the certificate was found, and Save
                    // runs only if the add succeeds.
                    frameworkController.AddTenantCertificateOwnership(tenantId, Thumbprint);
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
