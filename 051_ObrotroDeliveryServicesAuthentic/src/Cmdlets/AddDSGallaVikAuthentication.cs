using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Admin.Cmdlets;
using Obrotro.DeliveryServices.Framework.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Installer.Cmdlets
{
    /// <summary>
    /// Creates a Delivery Services GallaVik Authentication feature object.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, GallaVikFeatureConstants.GallaVikFeatureNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSGallaVikAuthentication : AddProtocolFeatureBase
    {
        /// <summary>
        /// Gets the class ID for the feature.
        /// </summary>
        public override Guid ClassId
        {
            get
            {
                // The base class registers the feature under this identifier, so changing it makes
                // an existing installation's feature unrecognised.
                return GallaVikFeatureConstants.GallaVikFeatureClassId;
            }
        }

        /// <summary>
        /// Creates the Delivery Services GallaVik Authentication feature.
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer is disposed when the method leaves, including after a failure has been
            // reported.
            using (CmdletTracer tracer = CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception ex)
                {
                    // Any exception from the base class is reported through WriteFailure rather
                    // than propagated.
                    WriteFailure(ex);
                }
            }
        }
    }
}
