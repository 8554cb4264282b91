/*
 * Installs the configuration replication feature through the framework controller and writes the
 * new feature instance to the pipeline. ProcessRecord first confirms against the deployment
 * folder. It then looks up the feature class by a fixed GUID and hands the cmdlet's parameters,
 * plus a fixed Windows service name, to the base class's CreateInstance. Every failure lands in
 * one catch: a missing feature class, an instance of another type, or an exception from creation.
 * That catch writes a warning and a non-terminating error, so the pipeline keeps running.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance;
using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Installer.Cmdlets
{
    [Cmdlet(VerbsCommon.Add, "DSConfigurationReplication", SupportsShouldProcess = true, 
        ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSConfigurationReplication : AddFeatureBase
    {
        /// <summary>
        /// Backing field for Folder. It is protected, so derived cmdlets can read or replace the
        /// folder without going through the parameter.
        /// </summary>
        protected string folder;

        /// <summary>
        /// Gets or sets Path where XML meta data and .dlls are deployed.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true,
           HelpMessageBaseName = "Obrotro.DeliveryServices.ConfigurationReplication.Installer.Properties.Resources",
           HelpMessageResourceId = "FolderParameter")]
        [ValidateNotNullOrEmpty]
        public string Folder
        {
            get { return this.folder; }
            set { this.folder = value; }
        }

        /// <summary>
        /// Gets or sets the Event Log source to write to
        /// </summary>
        [Parameter(Mandatory = false,
            HelpMessageBaseName = "Obrotro.DeliveryServices.ConfigurationReplication.Installer.Properties.Resources",
            HelpMessageResourceId = "EventSourceParameter")]
        [ValidateNotNullOrEmpty]
        public string EventSource
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether the service is started
        /// </summary>
        [Parameter(Mandatory = false,
            HelpMessageBaseName = "Obrotro.DeliveryServices.ConfigurationReplication.Installer.Properties.Resources",
            HelpMessageResourceId = "StartServiceParameter")]
        public SwitchParameter StartService
        {
            get;
            set;
        }

        /// <summary>
        /// The steps inside the try depend on each other in order. The class must be found before
        /// CreateInstance runs, and output is written only after creation returns.
        /// </summary>
        protected override void ProcessRecord()
        {
            // With -WhatIf or a declined prompt, nothing is created and no tracer is opened.
            if (!ShouldProcess(this.Folder))
                return;

            using (CmdletTracer cmdletTracer = CreateCmdletTracer())
            {
                try
                {
                    var fwctl = DSRegistry.GetRegistry().FrameworkController;
                    var featureClassId = new Guid("E6BB3590-D9BD-4e76-8D4D-A340A8635413");

                    var featureClass = fwctl.GetClass(featureClassId);
                    // The throw is caught by the handler below, so a missing class is reported as
                    // a non-terminating error, not a terminating one.
                    if (featureClass == null)
                        throw new FeatureClassNotFoundException(featureClassId);

                    // EventSource is null when it is not given, because ValidateNotNullOrEmpty
                    // checks only supplied values. StartService is passed as the string "True" or
                    // "False".
                    var parameters = new System.Collections.Generic.Dictionary<string, string>()
                    {
                        { "DeployFolder", this.Folder },
                        { "EventSource", this.EventSource },
                        { "StartService", this.StartService.ToBool().ToString() },
                    };

                    var settings = new System.Collections.Generic.Dictionary<string, string>()
                    {
                        { "WindowsServiceName", "ObrotroConfigurationReplication" },
                    };

                    // The explicit cast throws InvalidCastException if CreateInstance returns
                    // another kind of object, and the catch reports that too.
                    var feature = (ConfigurationReplicationFeatureInstance)(this.CreateInstance(featureClass,
                        null, parameters, settings));

                    // Blocks for a fixed 5000 ms after creation, before success is reported and
                    // the instance is written.
                    System.Threading.Thread.Sleep((int)TimeSpan.FromSeconds(5).TotalMilliseconds);
            
                    WriteVerbose(FrameworkStepsResources.AdditionSuccess);

                    WriteObject(feature);
                }
                catch (Exception e)
                {
                    WriteWarning(FrameworkStepsResources.AdditionFailure);
                    // Example: an InvalidCastException produces the error ID
                    // "Add-DSConfigurationReplication, System.InvalidCastException".
                    string errorId = String.Format("{0}-{1}", 
                        VerbsCommon.Add, "DSConfigurationReplication");

                    ErrorRecord error = 
                        new ErrorRecord(e, String.Format("{0}, {1}", errorId, e.GetType().FullName), 
                            ErrorCategory.NotSpecified, null);

                    WriteError(error);
                }
            }
        }
    }
}
