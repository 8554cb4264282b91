/*
 * Looks up an IIS site by its numeric ID and writes the certificate of the first binding that has
 * one, or null when no binding carries a certificate. A missing site throws
 * WebSiteNotFoundException. That exception, like any other failure, is caught and written as a
 * non-terminating error.
 */
namespace Obrotro.DeliveryServices.Web.Commands
{
    using System;
    using System.Linq;
    using System.Management.Automation;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

    [Cmdlet(VerbsCommon.Get, Noun)]
    public class DSWebSiteCertificate : DSCmdletBase
    {
        protected const string Noun = "DSWebSiteCertificate";
        
        [Parameter(Position = 0, Mandatory = true)]
        public uint SiteId { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var iisManager = IisManagerFactory.Create();
                var site = iisManager.FindSite(SiteId);
                if (site == null) throw new WebSiteNotFoundException();

                // Bindings are checked in order, so a site with a plain binding listed before a
                // secured one still yields the secured binding's certificate.
                var binding = site.Bindings.FirstOrDefault(b => b.Certificate != null);
                WriteObject(binding == null ? null : binding.Certificate);
            }
            catch (Exception ex)
            {
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
