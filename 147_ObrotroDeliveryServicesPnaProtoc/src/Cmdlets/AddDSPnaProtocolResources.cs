/*
 * Defines the Add-DSPnaProtocolResources PowerShell cmdlet, which lets the base class's record
 * processing do the work for the feature identified by the GUID in Constants, all inside a tracer
 * scope.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Installer.Cmdlets
{
    [Cmdlet(VerbsCommon.Add, Constants.FeatureNoun, SupportsShouldProcess = true,
        ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSPnaProtocolResources : AddWebFeatureBase
    {
        /// <summary>
        /// The feature's fixed GUID, shared through Constants.
        /// </summary>
        public override Guid ClassId
        {
            get { return Constants.FeatureClassId; }
        }

        protected override void ProcessRecord()
        {
            using (var trace = CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception exc)
                {
                    // Exceptions are reported through WriteFailure rather than rethrown.
                    WriteFailure(exc);
                }
            }
        }
    }
}
