/*
 * Defines the Add-DSResourcesCommon cmdlet, which reuses AddWebFeatureBase processing and supplies
 * the class ID from ResourcesCoreConstants; ProcessRecord wraps the base work in a tracer scope
 * and passes any exception to WriteFailure.
 */
using System;
using System.Management.Automation;
using System.Security.Principal;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;

namespace Obrotro.DeliveryServices.ResourcesCommon.Installer.cmdlets
{
    [Cmdlet(VerbsCommon.Add, ResourcesCoreConstants.RESOURCES_COMMON_NOUN, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class AddDSResourcesCommon : AddWebFeatureBase
    {
        /// <summary>
        /// The Class ID
        /// </summary>
        public override Guid ClassId
        {
            get
            {
                return ResourcesCoreConstants.RESOURCES_COMMON_CLASS_ID;
            }
        }

        /// <summary>
        /// Processes the cmdlet.
        /// </summary>
        protected override void ProcessRecord()
        {
            // The using block disposes the tracer when processing ends, including after a caught
            // exception.
            using (CmdletTracer tracer = base.CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception ex)
                {
                    // Catching Exception sends every failure from base processing through
                    // WriteFailure.
                    WriteFailure(ex);
                }
            }
        }
    }
}
