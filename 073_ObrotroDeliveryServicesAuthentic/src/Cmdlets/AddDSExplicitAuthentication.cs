/*
 * Implements the Add cmdlet whose noun is the service noun plus "Protocol", adding a protocol
 * feature for the mandatory, pipeline-bound FeatureClassId. ClassId hands that id to the base
 * class. ProcessRecord runs the base processing inside a tracer scope and reports any exception
 * through WriteFailure, so the exception does not escape.
 */
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using System;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Admin.Cmdlets;


namespace Obrotro.DeliveryServices.Authentication.Services.Installer.Cmdlets
{
    /// <summary>
    /// Cmdlet to Add a Explicit Authentication Feature Instance
    /// </summary>
    [System.Management.Automation.Cmdlet("Add", AuthenticationCoreConstants.AuthenticationServiceNoun + "Protocol",
        SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSExplicitAuthentication : AddProtocolFeatureBase
    {
        const string NounName = AuthenticationCoreConstants.AuthenticationServiceNoun + "Protocol";

        [ValidateNotNull]
        [Parameter(Mandatory = true, ValueFromPipeline = true)]
        public Guid FeatureClassId
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the bound parameter, so the value follows each record piped in.
        /// </summary>
        public override Guid ClassId
        {
            get { return this.FeatureClassId; }
        }

        #region Overriden Members

        protected override void ProcessRecord()
        {
            using (CmdletTracer cmdletTracer = base.CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception e)
                {
                    // Catches every exception from the base processing and passes it to
                    // WriteFailure. The using block still disposes the tracer afterwards.
                    WriteFailure(e);
                }
            }
        }        

        #endregion
    }
}
