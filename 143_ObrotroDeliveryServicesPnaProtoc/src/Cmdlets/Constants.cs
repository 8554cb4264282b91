/*
 * Defines the Add-DSPnaProtocolAuthentication PowerShell cmdlet. It runs the inherited web-feature
 * add logic inside a tracer scope. The feature is identified by the fixed class GUID in Constants.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Authentication.Installer.Cmdlets
{
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;
    using System;
    using System.Management.Automation;

    /// <summary>
    /// SupportsShouldProcess enables -WhatIf and -Confirm. The noun here is a literal that equals
    /// Constants.FeatureNoun, so keep the two in step.
    /// </summary>
    [Cmdlet("Add", "DSPnaProtocolAuthentication", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSPnaProtocolAuthentication : AddWebFeatureBase
    {
        public override Guid ClassId
        {
            get
            {
                return Constants.FeatureClassId;
            }
        }

        protected override void ProcessRecord()
        {
            using (CmdletTracer tracer = CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception ex)
                {
                    // Failures from the base processing are reported through WriteFailure instead
                    // of being rethrown, and the tracer is still disposed on the way out.
                    this.WriteFailure(ex);
                    return;
                }
            }
        }
    }
}

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication.Installer
{
    using System;

    public static class Constants
    {
        public const string FeatureNoun = "DSPnaProtocolAuthentication";

        public static readonly Guid FeatureClassId = new Guid("F1F55E0E-D9D5-480d-AD12-076A6CAEC658");
    }
}
