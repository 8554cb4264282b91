using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer
{
    /// <summary>
    /// PowerShell cmdlet that will add an instance of type ObrotroRoaming to the specified IIS site.
    /// </summary>
    /// <example>
    ///     <code>Add-DSRoaming -SiteId 'siteId' -VirtualPath 'virtualPath'</code>
    ///     <para>Adds an instance of ObrotroRoaming to the specified IIS site.</para>
    /// </example>
    [Cmdlet("Add", RoamingConstants.RoamingNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSRoaming : AddWebFeatureBase
    {
        #region Protected Overrides

        public override Guid ClassId
        {
            get { return RoamingConstants.RoamingClassId; }
        }

        /// <summary>
        /// Failures are reported through WriteFailure rather than thrown, so the pipeline keeps
        /// running after an error.
        /// </summary>
        protected override void ProcessRecord()
        {
            using (CmdletTracer tracer = CreateCmdletTracer())
            {
                try
                {
                    //The base logic is certified for RoamingService, so we call that
                    base.ProcessRecord();
                }
                catch(Exception ex)
                {
                    WriteFailure(ex);
                }
            }
        }

        #endregion
    }
}
