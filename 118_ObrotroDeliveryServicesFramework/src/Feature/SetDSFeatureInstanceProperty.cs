/*
 * Set-DSFeatureInstanceProperty stores a key and value in a feature instance's Data and then
 * persists through the framework controller's Save. The instance comes from the inherited
 * GetVerifiedFeatureInstance helper, and a tracer is labeled with the instance Guid. Value may be
 * null or empty, while Key must be non-empty. Any exception, from lookup, assignment, tracing or
 * saving, becomes a non-terminating error record.
 */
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
    /// PowerShell command to Data Stations Framework.
    /// </summary>
    /// <remarks>
    /// Set-DSFeatureInstanceProperty
    /// </remarks>
    [Cmdlet(VerbsCommon.Set, "DSFeatureInstanceProperty", SupportsShouldProcess = false)]
    public class SetDSFeatureInstanceProperty : DSFeatureInstancePropertyBase
    {
        /// <summary>
        /// Gets or sets the key of the Feature property.
        /// </summary>
        [Parameter(Mandatory = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the Feature property's value.
        /// </summary>
        [Parameter(Mandatory = true, Position = 2)]
        [AllowNull]
        [AllowEmptyString]
        public string Value { get; set; }

        /// <summary>
        ///     ProcessRecord set up for the Set-DSFeatureInstanceProperty command
        /// </summary>
        protected override void ProcessRecord()
        {
            // The inherited instance Guid is read here only to name the tracer; the instance
            // itself is resolved inside the try.
            Guid id = this.FeatureInstanceGuid;
            using (CreateCmdletTracer(id.ToString()))
            {
                try
                {
                    IFrameworkController fwController = DSRegistry.GetRegistry().FrameworkController;
                    // Lookup and any failure come from the inherited helper; an exception thrown
                    // by it lands in the catch below, so nothing is changed or saved.
                    IFeatureInstance instance = this.GetVerifiedFeatureInstance(fwController);

                    // Indexer assignment adds the key or overwrites it: with existing "Mode" = "A"
                    // and Value "B", Mode becomes "B". A null Value is stored as null.
                    instance.Data[this.Key] = this.Value;
                    // The trace dereferences instance.FeatureClass, so if that throws, Save is
                    // skipped and the change already made to Data is not persisted here.
                    DSCmdletBase.TraceLine(
                        "Setting property '{0}' to value '{1}' on instance of '{2}' with id '{3}'",
                        Key,
                        this.Value,
                        instance.FeatureClass.Name,
                        instance.Id);
                    // Save runs only after both the assignment and the trace have succeeded.
                    fwController.Save();
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e);
                    var error = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    // The error id is the exception's full type name, and no target object is
                    // attached.
                    this.WriteError(error);
                }
            }
        }
    }
}
