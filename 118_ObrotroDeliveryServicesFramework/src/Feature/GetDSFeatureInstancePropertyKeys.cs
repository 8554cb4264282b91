namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;

    /// <summary>
    ///     PowerShell command to Data Stations Framework.
    /// </summary>
    /// <remarks>
    /// Get-DSFeatureInstancePropertyKeys
    /// </remarks>
    [Cmdlet(VerbsCommon.Get, FeatureInstancePropertyKeysNoun, SupportsShouldProcess = false)]
    public class GetDSFeatureInstancePropertyKeys : DSFeatureInstancePropertyBase
    {
        /// <summary>
        /// Noun given to cmdlets manipulating feature instance properties.
        /// </summary>
        private const string FeatureInstancePropertyKeysNoun = "DSFeatureInstancePropertyKeys";

        /// <summary>
        ///     ProcessRecord set up for the Get-DSFeatureInstancePropertyKeys command
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Obtain instance to display
                IFrameworkController fwController = DSRegistry.GetRegistry().FrameworkController;
                // If the instance cannot be verified, no keys are written and only the error
                // record comes out.
                IFeatureInstance instance = this.GetVerifiedFeatureInstance(fwController);

                // List of property keys
                this.WriteObject(instance.Data.Keys, true);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e);
                var error = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                this.WriteError(error);
            }
        }
    }
}
