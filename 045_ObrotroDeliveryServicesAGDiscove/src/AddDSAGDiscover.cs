using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;

namespace Obrotro.DeliveryServices.AGDiscover.Installer
{
    /// <summary>
    ///     Perform server-side deployment of the AG Discovery
    /// </summary>
    [Cmdlet(VerbsCommon.Add,
        AGDiscoverConstants.AGDiscoverNoun,
        SupportsShouldProcess = true,
        ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSAGDiscover : AddWebFeatureBase
    {
        /// <summary>
        /// Gets the class id of the feature this cmdlet is deploying.
        /// </summary>
        public override Guid ClassId
        {
            get { return AGDiscoverConstants.AGDiscoverClassId; }
        }

        /// <summary>
        ///     Execute the command and return the fully populated feature instance object
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer is disposed only after any failure has been written, so the failure is
            // recorded while tracing is still active.
            using (CreateCmdletTracer())
            {
                try
                {
                    // The base class performs the actual deployment using ClassId to identify the
                    // feature.
                    base.ProcessRecord();
                }
                catch (Exception e)
                {
                    // Every exception is reported as a failure instead of being rethrown, so the
                    // command does not stop the pipeline.
                    WriteFailure(e);
                }
            }
        }
    }
}
