/*
 * Defines a PowerShell cmdlet that adds the workflow integration feature by running the base web
 * feature processing inside a tracer scope and passing any exception to WriteFailure.
 */
using System;
using System.Management.Automation;
using System.Security.Principal;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;

namespace Obrotro.DeliveryServices.Workflow.Installer.Cmdlets
{
    [Cmdlet(VerbsCommon.Add, Constants.FeatureNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSWorkflowIntegration : AddWebFeatureBase
    {
        /// <summary>
        /// The base class uses this id to pick the feature class.
        /// </summary>
        public override Guid ClassId
        {
            get { return Constants.FeatureClassId; }
        }

        protected override void ProcessRecord()
        {
            // The tracer is disposed even when processing fails.
            using (CmdletTracer t = base.CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();

                }
                catch (Exception ex)
                {
                    base.WriteFailure(ex);
                }
            }
        }
    }
}
