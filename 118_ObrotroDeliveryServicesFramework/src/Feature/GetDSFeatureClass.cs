/*
 * Get-DSFeatureClass looks up one feature class by Guid through the framework controller held in
 * the registry and writes the class object to the pipeline. A lookup that returns null is turned
 * into a FeatureClassNotFoundException. That exception goes through the same catch as any other
 * failure, which writes warnings and a non-terminating error record.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Install;

    using Properties = Obrotro.DeliveryServices.Framework.Administration.Properties;

    /// <summary>
    /// PowerShell command to Data Stations Framework.
    /// </summary>
    /// <remarks>
    /// Get-DSFeatureClass
    /// </remarks>
    [Cmdlet(VerbsCommon.Get, FEATURE_NOUN, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class GetDSFeatureClass : DSFeatureClassCmdletBase
    {
        /// <summary>
        /// Backing field for Type; the setter never stores Guid.Empty, so once set it holds a
        /// non-empty Guid.
        /// </summary>
        private Guid featureType;

        /// <summary>
        /// Gets or sets the guid of the feature type to query.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0)]
        [ValidateNotNullOrEmpty]
        public Guid Type
        {
            get
            {
                return featureType;
            }

            set
            {
                if (value == Guid.Empty)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                featureType = value;
            }
        }

        /// <summary>
        ///     ProcessRecord set up for the Get-DSFeatureClass command
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // verify if the class already exists
                var fwController = DSRegistry.GetRegistry().FrameworkController;
                
                // If the setter never ran, the field keeps its default Guid.Empty, and this
                // reports it as ArgumentOutOfRangeException before any lookup.
                if (this.Type == Guid.Empty)
                {
                    throw new ArgumentOutOfRangeException("Type");
                }

                var featureClass = fwController.GetClass(this.Type);
                // A null result from GetClass means no class with this Guid is installed; throwing
                // sends it to the catch, where the helper maps it to the FeatureNotInstalled
                // message.
                if (featureClass == null)
                {
                    throw new FeatureClassNotFoundException(this.Type);
                }

                WriteObject(featureClass);
            }
            catch (Exception ex)
            {
                WriteWarning(Properties.Resources.UninstallFailure);
                GiveExtraErrorMessageDetails(ex);
                // The error id is the exception's full type name, for example
                // System.ArgumentOutOfRangeException, and no target object is attached.
                var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                // WriteError is non-terminating, so later pipeline input is still processed.
                WriteError(error);
            }
        }
    }
}
