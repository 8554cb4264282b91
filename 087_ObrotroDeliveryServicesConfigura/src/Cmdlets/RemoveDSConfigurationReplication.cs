/*
 * Removes the installed configuration replication feature instance through the framework
 * controller. ProcessRecord opens a tracer on the registry's log path. It scans the controller's
 * feature instances for the first one whose class matches a fixed GUID, confirms against that
 * instance's path and then deletes it. A missing instance is raised as an exception and, like
 * other failures, reported as a warning plus a non-terminating error. A service shutdown timeout
 * adds a warning giving the timeout in seconds. Progress lines go to System.Diagnostics.Trace
 * through TraceLine.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Installer.Cmdlets
{
    [Cmdlet(VerbsCommon.Remove, "DSConfigurationReplication", SupportsShouldProcess = true,
        ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveDSConfigurationReplication : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            // Derives from PSCmdlet directly, so the tracer is built here from the registry's log
            // path instead of coming from a base class.
            using (CmdletTracer cmdletTracer = new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this))
            {
                TraceLine("Remove-DSConfigurationReplication called");

                try
                {
                    TraceLine("Getting feature controller.");
                    var frameworkController = DSRegistry.GetRegistry().FrameworkController;
                    TraceLine("Got feature controller.");
                    var featureClassId = new Guid("E6BB3590-D9BD-4e76-8D4D-A340A8635413");

                    TraceLine("Searching for Configuration Replication instance");
                    ConfigurationReplicationFeatureInstance instanceToRemove = null;
                    foreach (IFeatureInstance feature in frameworkController.FeatureInstances)
                    {
                        if (feature.ClassType.Equals(featureClassId))
                        {
                            TraceLine("RemoveDSConfigurationReplication found Configuration Replication instance.");
                            // The as cast yields null if the matching instance is of another type.
                            // The loop stops at this first match regardless, so that case ends in
                            // the not-found exception below.
                            instanceToRemove = feature as ConfigurationReplicationFeatureInstance;
                            break;
                        }
                    }

                    // The path is concatenated into the format string. TraceLine writes it
                    // unformatted because no args are given, so braces in a path cannot break
                    // formatting.
                    TraceLine("Finished searching for Configuration Replication instance found " + (instanceToRemove==null ? "null": instanceToRemove.Path));
                    
                    if (instanceToRemove == null)
                    {
                        TraceLine("RemoveDSConfigurationReplication could not find Configuration Replication instance.");
                        throw new FeatureInstanceNotFoundException();
                    }

                    // Confirmation comes after the search, so with -WhatIf a missing instance
                    // still produces the not-found error.
                    if (!ShouldProcess(instanceToRemove.Path))
                        return;

                    TraceLine("RemoveDSConfigurationReplication calling FrameworkController.DeleteInstance");
                    frameworkController.DeleteInstance(instanceToRemove.Id, true);
                    WriteVerbose(FrameworkStepsResources.RemovalSuccess);
                }

                catch (ServiceOperationTimeOutException soe)
                {
                    TraceLine(soe.ToString());
                    // Example: a 30-second timeout fills the resource string's placeholder with
                    // 30.
                    var warning = string.Format(Properties.Resources.CouldNotShutDownServiceInTimePeriod, soe.Timeout.TotalSeconds);
                    WriteWarning(FrameworkStepsResources.RemovalFailure);
                    WriteWarning(warning);

                    // The error ID here is only the exception's full type name, without the
                    // verb-noun prefix that the general catch adds.
                    ErrorRecord error = new ErrorRecord(soe, soe.GetType().FullName,
                        ErrorCategory.NotSpecified, null);
                    WriteError(error);
                }

                catch (Exception e)
                {
                    TraceLine(e.ToString());                    
                    WriteWarning(FrameworkStepsResources.RemovalFailure);
                    string errorId = String.Format("{0}-{1}", VerbsCommon.Remove, "DSConfigurationReplication");

                    ErrorRecord error = 
                        new ErrorRecord(e, String.Format("{0}, {1}", errorId, e.GetType().FullName), ErrorCategory.NotSpecified, null);

                    WriteError(error);
                }
            }
        }

        /// <summary>
        /// With no args the text is written as-is. Otherwise it goes through string.Format, which
        /// throws if the format does not match the args.
        /// </summary>
        protected static void TraceLine(String format, params object[] args) 
        {
			System.Diagnostics.Trace.WriteLine(args == null || args.Length == 0 ? format : string.Format(format, args));
        }

	}
}
