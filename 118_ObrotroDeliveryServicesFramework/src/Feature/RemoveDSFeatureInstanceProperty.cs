namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;

    /// <summary>
    ///     PowerShell command to Data Stations Framework.
    /// </summary>
    /// <remarks>
    /// Remove-DSFeatureInstanceProperty
    /// </remarks>
    [Cmdlet(VerbsCommon.Remove, "DSFeatureInstanceProperty", SupportsShouldProcess = false)]
    public class RemoveDSFeatureInstanceProperty : DSFeatureInstancePropertyBase
    {
        /// <summary>
        ///     Gets or sets the key to remove from the Feature Instance Properties.
        /// </summary>
        [Parameter(Mandatory = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public string Key { get; set; }

        /// <summary>
        ///     ProcessRecord set up for the Remove-DSFeatureInstanceProperty command
        /// </summary>
        protected override void ProcessRecord()
        {
            // The id is read before the try block so it can name the tracer scope.
            Guid id = this.FeatureInstanceGuid;
            using (CreateCmdletTracer(id.ToString()))
            {
                try
                {
                    IFrameworkController fwController = DSRegistry.GetRegistry().FrameworkController;
                    IFeatureInstance instance = this.GetVerifiedFeatureInstance(fwController);

                    // Only save if it actually existed
                    if (instance.Data.ContainsKey(this.Key))
                    {
                        instance.Data.Remove(this.Key);
                        // Save runs only after a removal, so a failed Save leaves the key removed
                        // in memory but not persisted.
                        fwController.Save();
                    }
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
}
