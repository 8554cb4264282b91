/*
 * Implements the Remove verb for the peer resolution feature. It traces to the registry's log path
 * and finds installed feature instances whose class ID matches the one the Add cmdlet uses. It
 * then deletes the first match through the framework controller. A missing instance, a service
 * timeout or any other failure is caught and reported as warnings plus a non-terminating error
 * instead of being thrown.
 */
namespace Obrotro.DeliveryServices.Features.PeerResolutionService.Installer.Cmdlets
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.PeerResolutionService.FeatureInstance;

    [Cmdlet(VerbsCommon.Remove, PeerResolutionServiceCmdletConstants.PeerResolutionServiceNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveDSPeerResolutionService : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            // The tracer is built before the try block, so an exception raised while creating it
            // is outside the handlers below.
            var tracer = new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this);

            using (tracer)
            {
                Trace.WriteLine(string.Format("{0}-{1} called", VerbsCommon.Remove, PeerResolutionServiceCmdletConstants.PeerResolutionServiceNoun));
                
                try
                {
                    Trace.WriteLine("Getting framework controller...");
                   
                    var controller = DSRegistry.GetRegistry().FrameworkController;
                    
                    Trace.WriteLine("Got framework controller.");

                    var classId = new Guid("030DE786-4C97-4DD1-A03A-DCEF2BB58E8C");

                    // Find the instance that matches 030DE786-4C97-4DD1-A03A-DCEF2BB58E8C
                    Trace.WriteLine("Searching for peer resolution instance");

                    // The matches are copied into a list so they can be counted for the trace and
                    // the empty check, and so the first one can be indexed.
                    var instances = new List<IFeatureInstance>(controller.FeatureInstances.Where(testInstance => testInstance.ClassType == classId));

                    Trace.WriteLine(string.Format("Finished searching for peer resolution instances found: {0}", instances.Count));

                    if (instances.Count == 0)
                    {
                        Trace.WriteLine(string.Format("{0}-{1} could not find instance", VerbsCommon.Remove, PeerResolutionServiceCmdletConstants.PeerResolutionServiceNoun));

                        // The generic handler below catches this, so a missing instance produces a
                        // removal failure warning and an error record.
                        throw new FeatureInstanceNotFoundException();
                    }

                    // Only the first match is removed. The cast requires it to be a
                    // PeerResolutionFeatureInstance, and an InvalidCastException would reach the
                    // generic handler.
                    var instance = (PeerResolutionFeatureInstance)instances[0];

                    // This is checked after the lookup so the confirmation can name the instance's
                    // path. With -WhatIf the lookup still runs, and it fails the same way when
                    // nothing is installed.
                    if (!this.ShouldProcess(instance.Path))
                    {
                        return;
                    }

                    Trace.WriteLine(string.Format("{0}-{1} Deleting Instance...", VerbsCommon.Remove, PeerResolutionServiceCmdletConstants.PeerResolutionServiceNoun));

                    controller.DeleteInstance(instance.Id, true);

                    this.WriteVerbose(FrameworkStepsResources.RemovalSuccess);
                }
                catch (ServiceOperationTimeOutException ex)
                {
                    // This handler must stay ahead of the general Exception handler, which would
                    // otherwise also match timeouts.
                    Trace.WriteLine(ex.ToString());

                    // The timeout's total seconds are formatted into the localized message, for
                    // example 30 for a 30-second TimeSpan. That message is written after the
                    // generic removal failure warning.
                    var warning = string.Format(Properties.Resources.CouldNotShutDownServiceInTimePeriod, ex.Timeout.TotalSeconds);
                    this.WriteWarning(FrameworkStepsResources.RemovalFailure);
                    this.WriteWarning(warning);

                    var errorRecord = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(errorRecord);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                    this.WriteWarning(FrameworkStepsResources.RemovalFailure);

                    var errorRecord = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(errorRecord);
                }
            }
        }
    }
}
