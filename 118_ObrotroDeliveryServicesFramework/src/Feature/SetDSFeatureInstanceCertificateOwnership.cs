/*
 * Cmdlet Set-DSFeatureInstanceCertificateOwnership records a feature instance as the owner of the
 * certificate with the given thumbprint. ProcessRecord first looks up the thumbprint through a new
 * CertificateStoreBase and stops if nothing is found. When the certificate is found, it asks the
 * framework controller from the DS registry to add the ownership, then saves the controller. Every
 * exception, including the not-found one it throws itself, is traced and reported as a
 * non-terminating error.
 */
using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant.Exceptions;
using Obrotro.DeliveryServices.Framework.Administration.Properties;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    [Cmdlet(VerbsCommon.Set, InstanceCertificateOwnershipNoun, SupportsShouldProcess = false)]
    public class SetDSFeatureInstanceCertificateOwnership : DSCmdletBase
    {
        /// <summary>
        /// The Cmdlet attribute reads this constant, so changing it changes the command name users
        /// type.
        /// </summary>
        protected const string InstanceCertificateOwnershipNoun = "DSFeatureInstanceCertificateOwnership";

        #region Parameters
        [Parameter(Mandatory = true)]
        [ValidateNotNull]
        public IFeatureInstance Instance { get; set; }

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

                    var certificateStore = new CertificateStoreBase();
                    var certificates = certificateStore.GetCertificate(Thumbprint);

                    // A null result and an empty collection both count as not found.
                    if (certificates == null || certificates.Count == 0)
                    {
                        TraceLine("Error: Certificate with thumbprint {0} not found", Thumbprint);
                        // Thrown inside the try, so the catch below reports it. The message is the
                        // resource text with the thumbprint filled in.
                        throw new CertificateNotFoundException(String.Format(Resources.CertificateNotFoundError, Thumbprint));
                    }

                    TraceLine("Setting instance '{0}' as owner of certificate '{1}'", Instance.Id, Thumbprint);
                    // The add and Save run only after the lookup has found the certificate. Save
                    // comes second, so nothing is saved if the add throws.
                    frameworkController.AddInstanceCertificateOwnership(Instance.Id, Thumbprint);
                    frameworkController.Save();
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                    // The error id is the exception's full type name, and no target object is
                    // attached.
                    var exceptionMessage = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(exceptionMessage);
                }
            }
        }
    }
}
