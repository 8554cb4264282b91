/*
 * Uninstalls the cluster service feature: it finds the feature's instance among the framework
 * controller's feature instances and asks the controller to delete it. The instance is matched on
 * the same fixed class GUID that Add-DSClusterService uses, and only the first match counts.
 * TraceLine records progress at each stage. A service stop timeout gets its own warning with the
 * timeout in seconds. Every other failure is reported as a removal warning plus a non-terminating
 * error record.
 */
namespace Obrotro.DeliveryServices.ClusterService.Installer.Cmdlets
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.ClusterService.FeatureInstance;
    using Obrotro.DeliveryServices.ClusterService.Installer.Properties;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;

    /// <summary>
    /// The CmdRemove.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, ClusterService.ClusterServiceNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class RemoveDSClusterService : DSCmdletBase
    {
        /// <summary>
        /// Processes the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            using (CmdletTracer tracer = this.CreateCmdletTracer())
            {
                TraceLine("Remove-DSClusterService called");
                try
                {
                    IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;

                    Guid classGuid = new Guid("26195210-67DA-430A-AD9B-BFBE07BC1789");

                    ClusterServiceFeatureInstance instance = null;

                    // The loop stops at the first instance whose class matches, and any later
                    // matches are left in place.
                    foreach (IFeatureInstance featureInstance in frameworkController.FeatureInstances)
                    {
                        if (featureInstance.ClassType.Equals(classGuid))
                        {
                            TraceLine("RemoveDSClusterService found instance.");
                            // If the matching instance is not a ClusterServiceFeatureInstance, the
                            // as cast yields null and the not-found exception below is thrown.
                            instance = featureInstance as ClusterServiceFeatureInstance;
                            break;
                        }
                    }

                    TraceLine("Finished searching for instance, found {0}", instance == null ? "null" : instance.Path);

                    if (instance == null)
                    {
                        throw new FeatureInstanceNotFoundException();
                    }

                    // ShouldProcess comes after the search, so -WhatIf still performs the lookup
                    // and reports a missing instance as an error; the confirmation target is the
                    // instance path.
                    if (!this.ShouldProcess(instance.Path))
                    {
                        return;
                    }

                    TraceLine("RemoveDSClusterService calling FrameworkController.DeleteInstance");
                    // A ServiceOperationTimeOutException raised during this call goes to the first
                    // catch below, ahead of the general handler.
                    frameworkController.DeleteInstance(instance.Id, true);

                    this.WriteVerbose(FrameworkStepsResources.RemovalSuccess);
                }
                catch (ServiceOperationTimeOutException ex)
                {
                    TraceLine(ex.ToString());
                    // The resource message is filled with the timeout in seconds; a 30-second
                    // timeout gives 30.
                    string stopTimedOutMessage = string.Format(Resources.CouldNotShutDownServiceInTimePeriod, ex.Timeout.TotalSeconds);
                    this.WriteWarning(FrameworkStepsResources.RemovalFailure);
                    this.WriteWarning(stopTimedOutMessage);

                    // This error id holds only the exception type name, without the
                    // "Remove-DSClusterService" prefix used in the general catch.
                    var err = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);

                    this.WriteError(err);
                }
                catch (Exception ex)
                {
                    TraceLine(ex.ToString());
                    this.WriteWarning(FrameworkStepsResources.RemovalFailure);

                    string errorId = string.Format("{0}-{1}", VerbsCommon.Remove, ClusterService.ClusterServiceNoun);

                    var err = new ErrorRecord(ex, string.Format("{0}, {1}", errorId, ex.GetType().FullName), ErrorCategory.NotSpecified, null);

                    this.WriteError(err);
                }
            }
        }
    }
}
