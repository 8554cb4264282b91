using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Admin.Cmdlets;
using Obrotro.DeliveryServices.Framework.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Installer.Cmdlets
{
    /// <summary>
    /// Add explicit authentication feature to delivery service cmdlet.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, ExplicitFeatureConstants.ExplicitFeatureNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSExplicitAuthentication : AddProtocolFeatureBase
    {
        /// <summary>
        /// Class identifier of this explicit authentication feature
        /// </summary>
        public override Guid ClassId
        {
            // The feature is identified by this fixed class id from ExplicitFeatureConstants, so
            // changing it there changes which feature every call adds.
            get { return ExplicitFeatureConstants.ExplicitFeatureClassId; }
        }

        /// <summary>
        /// Adds explicit authentication feature.
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer is disposed when processing ends, whether the base call returns or
            // throws.
            using (CmdletTracer tracer = CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception ex)
                {
                    // Any exception from the base processing is passed to WriteFailure instead of
                    // propagating out of ProcessRecord.
                    WriteFailure(ex);
                }
            }
        }
    }
}
