namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Utilities;

    using Properties = Obrotro.DeliveryServices.Framework.Administration.Properties;

    /// <summary>
    /// PowerShell command for uninstalling the given DS Feature Class from Data Station Framework.
    /// </summary>
    /// <remarks>
    /// Uninstall-DSFeatureClass -Type 0e6afe31-5159-4302-ac54-638096169aca
    /// </remarks>
    [Cmdlet(VerbsLifecycle.Uninstall, FEATURE_NOUN, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class UninstallDSFeatureClass : DSFeatureClassCmdletBase
    {
        /// <summary>
        /// The name of the parameter set for a single feature class uninstall.
        /// </summary>
        private const string UNINSTALL_SINGLE_FEATURE_PARAM_SET = "SingleFeatureClassUninstall";

        /// <summary>
        /// The name of the parameter set for a all feature classes uninstall.
        /// </summary>
        private const string UNINSTALL_ALL_FEATURES_PARAM_SET = "AllFeatureClassesUninstall";

        /// <summary>
        /// The guid of the type to uninstall.
        /// </summary>
        private Guid featureType;

        /// <summary>
        /// Gets the list of services required on a feature class uninstall
        /// </summary>
        private static readonly string[] possibleDependantServices = new string[] { "ObrotroPrivilegedService" };

        /// <summary>
        /// Gets or sets the Guid of the DS Feature Type that we are to Uninstall
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = UNINSTALL_SINGLE_FEATURE_PARAM_SET)]
        public Guid Type
        {
            get
            {
                return this.featureType;
            }

            set
            {
                // An all-zero Guid is rejected when the parameter is bound.
                if (value == Guid.Empty)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.featureType = value;
            }
        }

        /// <summary>
        /// Gets or sets a flag to specify if all feature classes are to be deleted.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = UNINSTALL_ALL_FEATURES_PARAM_SET)]
        public SwitchParameter All { get; set; }

        #region Cmdlet Overrides

        /// <summary>
        ///     ProcessRecord set up for the Uninstall-DSFeatureClass command
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer is named "All" for a bulk run and after the type Guid otherwise.
            string commandName = (this.All) ? "All" : this.Type.ToString();
            using (CreateCmdletTracer(commandName))
            {
                try
                {
                    if (this.All)
                    {
                        this.UninstallAllFeatureClasses();
                    }
                    else
                    {
                        this.UninstallSingleFeatureClass();
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex);
                    this.WriteWarning(Properties.Resources.UninstallFailure);
                    GiveExtraErrorMessageDetails(ex);
                    var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(error);
                }
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Uninstall a single feature class
        /// </summary>
        private void UninstallSingleFeatureClass()
        {
            var fwController = DSRegistry.GetRegistry().FrameworkController;
            if (this.ShouldProcess(this.Type.ToString()))
            {
                // It starts as false so that the finally block does not start services that were
                // never stopped if GetClass throws.
                bool stopAndStartServices = false;
                try
                {
                    // stop the dependant services only if the class is installed
                    stopAndStartServices = fwController.GetClass(this.Type) != null;

                    if (stopAndStartServices)
                    {
                        UninstallDSFeatureClass.StopFeatureDependantServices(possibleDependantServices);
                    }

                    // uninstall the feature class
                    fwController.UninstallFeatureClass(this.Type);

                    this.WriteVerbose(Properties.Resources.UninstallSuccess);
                }
                finally
                {
                    // bring things on line again if we took them off
                    if (stopAndStartServices)
                    {
                        UninstallDSFeatureClass.StartFeatureDependantServices(possibleDependantServices);
                    }
                }
            }
        }

        /// <summary>
        /// Uninstall all feature classes (and shut off any services we need to)
        /// </summary>
        private void UninstallAllFeatureClasses()
        {
            // It stays false until after the confirmation and the instance check, so a declined or
            // rejected run never restarts services it did not stop.
            bool restartServices = false;
            try
            {
                // need how many features are installed
                var fwController = DSRegistry.GetRegistry().FrameworkController; 
                // The count is only for the confirmation text and is read before anything is
                // removed.
                int featureClassCount = fwController.FeatureClasses.Count;

                // display a confirmation message
                var confirmMessage = string
                    .Format(Properties.Resources.UninstallAllFeatureClassesTarget, featureClassCount);

                // Confirm before starting the all uninstall
                if (!this.ShouldProcess(confirmMessage))
                {
                    return;
                }

                // fail fast if ANY instances were found rather than try to work in the lazy uninstall
                if (fwController.FeatureInstances.Count > 0)
                {
                    DSCmdletBase.TraceLine("Feature instances exist. UninstallDSFeatureClass cannot continue");
                    WriteWarning(Properties.Resources.UninstallAllFeatureClassesInstancesExist);
                    // The exception names the class of the first instance found as an example; it
                    // is not a full list.
                    throw new InstancesOfClassExistException() { FeatureId = fwController.FeatureInstances[0].ClassType };
                }

                // Build the list of guids to uninstall in reverse order
                var orderedClassGuids = fwController.BuildFeatureClassUninstallList();

                // see if there were any classes
                restartServices = fwController.FeatureClasses.Count > 0;

                // only stop services if there are classes to remove
                if (restartServices)
                {
                    UninstallDSFeatureClass.StopFeatureDependantServices(possibleDependantServices);
                }

                // now spin through and list all of the feature class names
                // and uninstall everything
                DSCmdletBase.TraceLine("Class removal order is as follows:");

                // This loop only writes the planned order to the trace; GetClass must not return
                // null for any listed Guid, or the trace throws before anything is removed.
                foreach (var classType in orderedClassGuids)
                {
                    var featureClass = fwController.GetClass(classType);
                    DSCmdletBase.TraceLine(string.Format("{0} ({1})", featureClass.Name, classType));
                }

                DSCmdletBase.TraceLine("Class removal order ends:");

                // Classes are removed in the order the controller gives; if one fails the rest are
                // skipped, and the classes already removed stay removed.
                foreach (var guid in orderedClassGuids)
                {
                    fwController.UninstallFeatureClass(guid);
                }

                DSCmdletBase.TraceLine("UninstallDSFeatureClass::UninstallAllFeatureClasses completed");
            }
            finally
            {
                // bring back required services if they were taken off line
                if (restartServices)
                {
                    UninstallDSFeatureClass.StartFeatureDependantServices(possibleDependantServices);
                }
            }
        }

        /// <summary>
        /// Ensure that all feature dependant services have been stopped
        /// </summary>
        private static void StopFeatureDependantServices(IEnumerable<string> services)
        {
            DSCmdletBase.TraceLine("UninstallDSFeatureClass::StopFeatureDependantServices");
            // Services are stopped one at a time in list order; if one fails, the ones after it
            // are not attempted.
            foreach (var serviceName in services)
            {
                DSCmdletBase.TraceLine(
                    "UninstallDSFeatureClass::StopFeatureDependantServices: Stopping service {0}",
                    serviceName);

                ServiceUtilities.StopService(serviceName);
            }
        }

        /// <summary>
        /// Ensure that all feature dependant services have been started
        /// </summary>
        private static void StartFeatureDependantServices(IEnumerable<string> services)
        {
            DSCmdletBase.TraceLine("UninstallDSFeatureClass::StartFeatureDependantServices");
            // Services are started in list order; a failure here escapes the finally block and
            // replaces any earlier exception.
            foreach (var serviceName in services)
            {
                DSCmdletBase.TraceLine(
                    "UninstallDSFeatureClass::StartFeatureDependantServices: Starting service {0}",
                    serviceName);

                ServiceUtilities.StartService(serviceName);
            }
        }

        #endregion
    }
}
