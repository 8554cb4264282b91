/*
 * Finds the registered subscriptions synchroniser feature instance and deletes it through the
 * framework controller, tracing each step. The search uses the same fixed class id as the add
 * cmdlet and stops at the first instance of that class. ShouldProcess is checked before the
 * delete, so -WhatIf or a declined confirmation leaves the instance in place. A shutdown timeout
 * is reported with its own message, and all other failures fall through to a generic warning and
 * error.
 */
namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Installer.Cmdlets
{
    using System;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Install;

    using SubscriptionsSynchroniser.FeatureInstance;

    /// <summary>
    /// Remove DSSubscriptionsSynchroniser Cmdlet
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, CmdletConstants.SubscriptionsSynchroniserNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveDSSubscriptionsSynchroniser : PSCmdlet
    {
        /// <summary>
        /// Removes the base feature
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer writes under the registry's log path and is disposed at the end of the
            // call, on both success and failure.
            using (var tracer = new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this))
            {
                TraceLine("Remove-DSSubscriptionsSynchroniser called");
                try
                {
                    TraceLine("Getting framework controller.");
                    var frameworkController = DSRegistry.GetRegistry().FrameworkController;
                    TraceLine("Got framework controller.");
                    var classId = new Guid("{216AEC1F-1E06-4A20-96CF-B16BAD5F6A1D}");
                    TraceLine("Searching for subscriptions synchroniser instance");
                    SubscriptionsSynchroniserFeatureInstance featureInstance = null;
                    // Only the first instance whose class matches is considered; the break makes
                    // later matches, if any, irrelevant.
                    foreach (var fi in frameworkController.FeatureInstances.Where(fi => fi.ClassType.Equals(classId)))
                    {
                        TraceLine("RemoveDSSubscriptionsSynchroniser found Subscriptions Synchroniser instance.");
                        // The "as" cast gives null when the matching instance is not of this type,
                        // which then falls into the not-found branch below.
                        featureInstance = fi as SubscriptionsSynchroniserFeatureInstance;
                        break;
                    }

                    if (featureInstance == null)
                    {
                        TraceLine("RemoveDSSubscriptionsSynchroniser could not find Subscriptions Synchroniser instance.");
                        throw new FeatureInstanceNotFoundException();
                    }

                    // The confirmation target is the instance id, and returning here skips the
                    // delete without writing any warning or error.
                    if (!this.ShouldProcess(featureInstance.Id.ToString()))
                    {
                        return;
                    }

                    TraceLine("RemoveDSSubscriptionsSynchroniser calling FrameworkController.DeleteInstance");
                    // DeleteInstance is called only after the instance was found and confirmed, so
                    // the id passed is always one that was just read from the controller.
                    frameworkController.DeleteInstance(featureInstance.Id, true);

                    this.WriteVerbose(FrameworkStepsResources.RemovalSuccess);
                }
                catch (ServiceOperationTimeOutException e)
                {
                    TraceLine(e.ToString());
                    // The timeout is shown in whole or fractional seconds; for example, a 30
                    // second timeout formats as 30.
                    string message = string.Format(Properties.Resources.CouldNotShutDownServiceInTimePeriod, e.Timeout.TotalSeconds);
                    this.WriteWarning(FrameworkStepsResources.RemovalFailure);
                    this.WriteWarning(message);
                    var record = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(record);
                }
                catch (Exception e)
                {
                    // The full exception text goes to the trace, while the user sees the generic
                    // removal warning and an error record whose id is the exception type name.
                    TraceLine(e.ToString());
                    this.WriteWarning(FrameworkStepsResources.RemovalFailure);
                    var record = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(record);
                }
            }
        }

        /// <summary>
        /// Trace a line
        /// </summary>
        /// <param name="format">The formatted string</param>
        /// <param name="args">The arguments</param>
        protected static void TraceLine(string format, params object[] args)
        {
            // The format string is passed through string.Format even when no arguments are given,
            // so literal braces in the text are read as format items.
            System.Diagnostics.Trace.WriteLine(string.Format(format, args));
        }
    }
}
