/*
 * Defines the PowerShell Add-DSWing cmdlet, which runs its base class's web-feature install logic
 * for the feature identified by the fixed class id from WingCoreCmdletConstants.
 */
using System;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.WING.Installer.Cmdlets
{
    [Cmdlet(VerbsCommon.Add, WingCoreCmdletConstants.WING_CORE_NOUN, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSWing : AddWebFeatureBase
    {
        public override Guid ClassId
        {
            get { return WingCoreCmdletConstants.WING_CLASS_ID; }
        }

        protected override void ProcessRecord()
        {
            // The tracer is disposed when processing ends, whether or not the base logic throws.
            using (CmdletTracer tracer = CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception ex)
                {
                    // Any exception from the base processing is passed to WriteFailure rather than
                    // rethrown here.
                    WriteFailure(ex);
                }
            }
        }
    }
}
