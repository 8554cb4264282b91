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
    /// Get-DSFeatureInstanceProperty
    /// </remarks>
    [Cmdlet(VerbsCommon.Get, "DSFeatureInstanceProperty", SupportsShouldProcess = false)]
    public class GetDSFeatureInstanceProperty : DSFeatureInstancePropertyBase
    {
        /// <summary>
        ///     Gets or sets the key of the Feature property.
        /// </summary>
        [Parameter(Mandatory = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public string Key { get; set; }

        /// <summary>
        ///     ProcessRecord set up for the Get-DSFeatureInstanceProperty command
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                IFrameworkController fwController = DSRegistry.GetRegistry().FrameworkController;
                // The base class resolves and checks the instance; a failure there drops straight
                // into the catch.
                IFeatureInstance instance = this.GetVerifiedFeatureInstance(fwController);

                // Retrieve the property we are looking for
                string value = instance.Data.ContainsKey(this.Key) ? instance.Data[this.Key] : null;

                // A missing key writes null to the pipeline instead of raising an error, so
                // callers cannot tell a missing key from a stored null.
                this.WriteObject(value);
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
