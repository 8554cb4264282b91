/*
 * Implements Remove-DSSubscriptionsStoreService, which finds the registered Subscriptions Store
 * Service feature instance and asks the framework controller to delete it. Progress goes to
 * System.Diagnostics trace output while a CmdletTracer built from the registry log path is open.
 * The lookup runs before ShouldProcess so the confirmation can name the instance path. A service
 * shutdown timeout gets an extra warning with the timeout in seconds. All other failures share one
 * generic warning and error record.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStoreService.Installer.Cmdlets
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.SubscriptionsStoreService.FeatureInstance;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;
    using Obrotro.DeliveryServices.SubscriptionsStoreService.Installer.Properties;

    /// <summary>
    /// This cmdlet removes the Subscriptions Store Service feature instance.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, CmdletConstants.SubscriptionsStoreServiceNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveDSSubscriptionsStoreService : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            // The tracer is built before the try, so a failure getting the registry or its log
            // path escapes as a terminating error rather than taking the warning path.
            CmdletTracer cmdletTracer = new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this);

            using (cmdletTracer)
            {
                TraceLine("Remove-DSSubscriptionsStoreService called");

                try
                {
                    TraceLine("Getting framework controller.");
                    IFrameworkController frameworkController =
                        DSRegistry.GetRegistry().FrameworkController;
                    TraceLine("Got framework controller.");

                    Guid classId = new Guid("43102B74-C9D6-428C-AF31-9A0AF4C14073");

                    TraceLine("Searching for credential wallet instance");
                    SubscriptionsStoreServiceFeatureInstance sssFeatureInstance = null;
                    // Only the first instance whose class id matches is taken; if it is not a
                    // SubscriptionsStoreServiceFeatureInstance, the as-cast leaves null and the
                    // not-found path follows.
                    foreach (var fi in frameworkController.FeatureInstances.Where(fi => fi.ClassType.Equals(classId)))
                    {
                        TraceLine("RemoveDSSubscriptionsStoreService found Subscriptions Store Service instance.");
                        sssFeatureInstance = fi as SubscriptionsStoreServiceFeatureInstance;
                        break;
                    }

                    TraceLine("Finished searching for Subscriptions Store Service instance found " +
                              (sssFeatureInstance == null ? "null" : sssFeatureInstance.Path));
                    
                    if (sssFeatureInstance == null)
                    {
                        TraceLine("RemoveDSSubscriptionsStoreService could not find Subscriptions Store Service instance.");
                        // Thrown inside the try, so the caller sees a RemovalFailure warning and
                        // an error record rather than a terminating exception.
                        throw new FeatureInstanceNotFoundException();
                    }

                    // Check ShouldProcess.
                    if (!ShouldProcess(sssFeatureInstance.Path))
                    {
                        // Declining here leaves the instance in place and writes neither a success
                        // nor a failure message.
                        return;
                    }

                    TraceLine("RemoveDSSubscriptionsStoreService calling FrameworkController.DeleteInstance");

                    // Deletion is keyed by the instance Id, not by the path shown in the
                    // confirmation.
                    frameworkController.DeleteInstance(sssFeatureInstance.Id, true);
                    
                    this.WriteVerbose(FrameworkStepsResources.RemovalSuccess);
                }
                catch (ServiceOperationTimeOutException sootoe)
                {
                    TraceLine(sootoe.ToString());

                    // Timeout.TotalSeconds fills the resource format, so a 30-second timeout puts
                    // 30 into the message.
                    string errorString =
                        string.Format(Resources.CouldNotShutDownServiceInTimePeriod, sootoe.Timeout.TotalSeconds);

                    // Both warnings precede the error record, so the generic failure text appears
                    // before the timeout detail.
                    this.WriteWarning(FrameworkStepsResources.RemovalFailure);
                    this.WriteWarning(errorString);
                    ErrorRecord error = new ErrorRecord(
                        sootoe,
                        sootoe.GetType().FullName,
                        ErrorCategory.NotSpecified,
                        null);
                    this.WriteError(error);
                }
                catch (Exception e)
                {
                    TraceLine(e.ToString());
                    this.WriteWarning(FrameworkStepsResources.RemovalFailure);
                    ErrorRecord error = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(error);
                }  
            }
        }

        /// <summary>
        /// Formats with string.Format before writing to the Trace listeners; every call here passes
        /// only a message, so the message text itself acts as the format string.
        /// </summary>
        protected static void TraceLine(string format, params object[] args)
        {
            Trace.WriteLine(string.Format(format, args));
        }
    }
}
