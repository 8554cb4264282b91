namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    using System;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;

    using Properties = Obrotro.DeliveryServices.Framework.Administration.Properties;

    /// <summary>
    /// PowerShell command for removing the given DS Feature Instance from Data Station Framework.
    /// </summary>
    /// <remarks>
    /// Remove-DSFeatureInstance -FeatureInstanceId 0e6afe31-5159-4302-ac54-638096169aca
    /// </remarks>
    [Cmdlet(VerbsCommon.Remove, DS_FEATURE_NOUN, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class RemoveDSFeatureInstance : DSCmdletBase
    {
        /// <summary>
        /// The name of the parameter set for instance.
        /// </summary>
        protected const string ParameterSetInstance = "Instance";

        /// <summary>
        /// The name of the parameter set for guid.
        /// </summary>
        protected const string ParameterSetGuid = "Guid";

        /// <summary>
        /// The name of the parameter set for specifying ALL.
        /// </summary>
        protected const string ParameterSetAllInstances = "All";

        /// <summary>
        /// Parameters to the DSFeature Class commandlets.
        /// </summary>
        protected const string DS_FEATURE_NOUN = "DSFeatureInstance";

        /// <summary>
        /// Gets or sets the DSFeature instance id to remove.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ParameterSetGuid)]
        [ValidateNotNullOrEmpty]
        public Guid FeatureInstanceId { get; set; }

        /// <summary>
        /// Gets or sets a DSFeature instance to remove.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ParameterSetInstance, ValueFromPipeline = true)]
        [ValidateNotNull]
        public IFeatureInstance FeatureInstance { get; set; }

        /// <summary>
        /// Gets or sets the flag if we need to remove the children while removing the feature instance.
        /// </summary>
        [Parameter(Mandatory = false, Position = 1)]
        public SwitchParameter RemoveChildren { get; set; }

        /// <summary>
        /// Gets or sets a flag to specify that all instances are to be deleted.
        /// </summary>
        [Parameter(Mandatory = true, Position = 1, ParameterSetName = ParameterSetAllInstances)]
        public SwitchParameter All { get; set; }

        /// <summary>
        ///     ProcessRecord set up for the Remove-DSFeatureInstance command
        /// </summary>
        protected override void ProcessRecord()
        {
            // In the Guid set FeatureInstance is null, so the Id property is used; in the All set
            // neither is bound and this gives Guid.Empty, which the All branch never uses.
            var instanceIdentifier = (this.FeatureInstance != null) ? this.FeatureInstance.Id : this.FeatureInstanceId;
            // The tracer is named "All" for the bulk path and after the instance id otherwise.
            string archiveTestId = this.All ? ParameterSetAllInstances : instanceIdentifier.ToString();

            using (CreateCmdletTracer(archiveTestId))
            {
                System.Diagnostics.Trace.WriteLine("Remove-DSFeatureInstance:ProcessRecord starts using Parameter set " + this.ParameterSetName);

                // All is checked first; RemoveChildren is ignored on the bulk path.
                if (this.All)
                {
                    this.RemoveAllFeatureInstances();
                }
                else
                {
                    this.RemoveSingleFeatureInstance(instanceIdentifier);
                }
            }
        }

        /// <summary>
        /// Remove all the Roots
        /// </summary>
        private void RemoveAllFeatureInstances()
        {
            try
            {
                DSCmdletBase.TraceLine("Remove-DSFeatureInstance::RemoveAllFeatureInstances starts");

                // now get the counts of the root instances and of all the feature instances.
                var fwController = DSRegistry.GetRegistry().FrameworkController;
                // Both counts are taken before the confirmation so the prompt can show them; for
                // example 3 roots out of 12 instances.
                int rootCount = fwController.FindRootInstances().Count();
                int instanceCount = fwController.FeatureInstances.Count;

                // Build a confirm message
                string confirmMessage = string
                    .Format(Properties.Resources.RemoveAllFeaturesConfirmation, rootCount, instanceCount);

                // Confirm before starting all uninstalls
                if (!this.ShouldProcess(confirmMessage))
                {
                    // When declined, nothing is deleted and no success message is written.
                    return;
                }

                // now we can do all of the removals
                fwController.DeleteAllInstances();

                // The success text repeats the counts taken before deletion, not counts taken
                // afterwards.
                var succesMessage = string
                    .Format(Properties.Resources.RemoveAllFeaturesSuccess, rootCount, instanceCount);
                this.WriteVerbose(succesMessage);

                DSCmdletBase.TraceLine("Remove-DSFeatureInstance::RemoveAllFeatureInstances completed ok");
            }
            catch (Exception ex)
            {
                // Failures go through this class's own GiveExtraErrorMessageDetails, which only
                // special-cases a missing instance.
                DSCmdletBase.TraceLine("Remove-DSFeatureInstance::RemoveAllFeatureInstances caught exception " + ex);
                this.WriteWarning(Properties.Resources.RemoveAllFeaturesFailure);
                GiveExtraErrorMessageDetails(ex);
                var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                this.WriteError(error);
            }
        }

        /// <summary>
        /// Remove a single FI
        /// </summary>
        /// <param name="featureInstanceId">the feature instance id to use</param>
        private void RemoveSingleFeatureInstance(Guid featureInstanceId)
        {
            try
            {
                var fwController = DSRegistry.GetRegistry().FrameworkController;
                // Existence is checked before the prompt, so the user is never asked to confirm
                // removing an instance that is not there.
                var feature = fwController.GetInstance(featureInstanceId);
                if (feature == null)
                {
                    throw new FeatureInstanceNotFoundException(featureInstanceId);
                }

                // The confirmation target is the id alone; ConfirmImpact High means PowerShell
                // prompts by default.
                if (!this.ShouldProcess(featureInstanceId.ToString()))
                {
                    return;
                }

                DSCmdletBase.TraceLine("About to call DeleteInstance on feature instance: " + feature.Id);
                // Whether children are removed depends on the optional RemoveChildren switch; it
                // is false when the switch is not given.
                fwController.DeleteInstance(feature.Id, this.RemoveChildren.ToBool());

                DSCmdletBase.TraceLine("Feature retraction complete.");

                this.WriteVerbose(Properties.Resources.RemovalSuccess);
                DSCmdletBase.TraceLine("Remove-DSFeatureInstance:RemoveSingleFeatureInstance completed ok");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Remove-DSFeatureInstance:RemoveSingleFeatureInstancecaught exception " + ex);
                this.WriteWarning(Properties.Resources.RemovalFailure);
                GiveExtraErrorMessageDetails(ex);
                var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                this.WriteError(error);
            }
        }

        /// <summary>
        /// give extra details on certain exceptions
        /// </summary>
        /// <param name="ex">source exception to display details of</param>
        protected void GiveExtraErrorMessageDetails(Exception ex)
        {
            // This stands on its own because the class derives from DSCmdletBase, not
            // DSFeatureClassCmdletBase, and so it has a smaller case list.
            string message = null;
            if (ex is FeatureInstanceNotFoundException)
            {
                message = Properties.Resources.FeatureInstanceNotFoundExceptionOnInstanceRemoval;
            }

            message = string.IsNullOrEmpty(message) ? ex.Message : message;
            DSCmdletBase.TraceLine("Remove-DSFeatureInstance: Error {0}", message);
            this.WriteWarning(message);
        }
    }
}
