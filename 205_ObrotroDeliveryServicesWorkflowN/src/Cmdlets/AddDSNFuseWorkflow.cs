/*
 * Defines the Add-DSNFuseWorkflow cmdlet, which supplies its feature's class id to
 * AddWebFeatureBase and runs the base record processing inside a tracer scope.
 */
namespace Obrotro.DeliveryServices.Workflow.NFuse.Installer.Cmdlets
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;

    /// <summary>
    /// The cmdlet name is Add-DSNFuseWorkflow; ShouldProcess support adds -WhatIf and -Confirm, and
    /// Low impact skips confirmation under default preferences.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, Constants.FeatureNoun, SupportsShouldProcess = true,
        ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSNFuseWorkflow : AddWebFeatureBase
    {
        public override Guid ClassId
        {
            get
            {
                return Constants.FeatureClassId;
            }
        }


        #region Protected Methods

        /// <summary>
        /// Processes the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            using (CmdletTracer tracer = CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception exception)
                {
                    // Every exception from the base processing is caught here and handed to
                    // WriteFailure.
                    WriteFailure(exception);
                }
            }
        }

        #endregion
    }

}
