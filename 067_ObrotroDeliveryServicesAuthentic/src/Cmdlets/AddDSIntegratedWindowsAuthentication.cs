namespace Obrotro.DeliveryServices.Authentication.IntegratedWindows.Installer.Cmdlets
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Authentication.Services.Framework.Admin;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.Admin.Cmdlets;
    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.Framework.Diagnostics;

    using Properties = Obrotro.DeliveryServices.Authentication.IntegratedWindows.Installer.Properties;

    /// <summary>
    /// SupportsShouldProcess lets -WhatIf and -Confirm work; with a Low impact, PowerShell asks for
    /// confirmation only when $ConfirmPreference is Low.
    /// </summary>
    [Cmdlet(
        VerbsCommon.Add,
        IntegratedWindowsAuthenticationConstants.IntegratedWindowsNoun,
        SupportsShouldProcess = true,
        ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSIntegratedWindowsAuthentication : AddProtocolFeatureBase
    {
        /// <summary>
        /// Gets the Integrated Windows authentication guid.
        /// </summary>
        public override Guid ClassId
        {
            // The base class receives this value as the method's identity, so it must equal
            // IntegratedWindowsClassId and must not change.
            get { return IntegratedWindowsAuthenticationConstants.IntegratedWindowsClassId; }
        }

        #region Public Methods

        /// <summary>
        /// Processes the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer is disposed even when the base throws, because the catch sits inside the
            // using block.
            using (CmdletTracer tracer = this.CreateCmdletTracer())
            {
                // Every exception goes to WriteFailure, so the console gets a written failure
                // instead of a terminating error.
                try
                {
                    // Call the base - this will validate the parameters and then 
                    // call AddProtocol.
                    base.ProcessRecord();
                }
                catch (Exception exception)
                {
                    // Catch all unhandled exceptions and write them to the client.
                    this.WriteFailure(exception);
                }
            }
        }

        #endregion
    }
}
