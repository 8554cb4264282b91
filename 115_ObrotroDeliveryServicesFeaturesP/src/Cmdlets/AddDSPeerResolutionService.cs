/*
 * Implements the Add verb for the peer resolution feature as a PowerShell cmdlet. It checks that
 * exactly one event source option was given, looks up the feature class in the framework
 * controller by a fixed class ID, and asks the base class to create an instance from a map of
 * string properties. The created instance is written to the pipeline. Any failure, including a bad
 * mix of parameters, is caught and reported as a non-terminating error rather than thrown to the
 * caller.
 */
namespace Obrotro.DeliveryServices.Features.PeerResolutionService.Installer.Cmdlets
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.PeerResolutionService.FeatureInstance;

    [Cmdlet(VerbsCommon.Add, PeerResolutionServiceCmdletConstants.PeerResolutionServiceNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSPeerResolutionService : AddFeatureBase
    {
        /// <summary>
        /// The deployment folder is passed to the feature as DeployFolder and is also the target
        /// shown by ShouldProcess.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Folder { get; set; }

        /// <summary>
        /// Stays null when omitted, and ValidateNotNullOrEmpty rejects an empty value, so null can
        /// only mean the option was not supplied; the checks in ProcessRecord rely on this.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string EventSource { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter UseDeliveryServicesEventSource { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter StartService { get; set; }

        protected override void ProcessRecord()
        {
            // This runs before tracing and validation, so -WhatIf or a declined confirmation exits
            // with no output and skips the parameter checks.
            if (!ShouldProcess(this.Folder))
            {
                return;
            }

            using (var tracer = CreateCmdletTracer())
            {
                try
                {
                    // Only one event source option is allowed. The thrown exception is caught
                    // below, so the caller sees this warning, then the generic addition failure
                    // warning, then an error record.
                    if (this.EventSource != null && this.UseDeliveryServicesEventSource)
                    {
                        this.WriteWarning(Properties.Resources.BothEventSourceOptions);
                        throw new InvalidCmdletParametersException(Properties.Resources.BothEventSourceOptions, 
                            new[] { "EventSource", "UseDeliveryServicesEventSource" });
                    }

                    if (this.EventSource == null && !this.UseDeliveryServicesEventSource)
                    {
                        this.WriteWarning(Properties.Resources.MissingEventSourceOptions);
                        throw new InvalidCmdletParametersException(Properties.Resources.MissingEventSourceOptions, 
                            new[] { "EventSource", "UseDeliveryServicesEventSource" });
                    }

                    var controller = DSRegistry.GetRegistry().FrameworkController;

                    var classId = new Guid("030DE786-4C97-4DD1-A03A-DCEF2BB58E8C");
                    var peerResolutionClass = controller.GetClass(classId);

                    if (peerResolutionClass == null)
                    {
                        throw new FeatureClassNotFoundException(classId);
                    }
                
                    // Switches are stored as their bool text, "True" or "False". EventSource stays
                    // null here when the default event source switch is used instead.
                    var properties = new Dictionary<string, string>
                    {
                         { "DeployFolder", this.Folder },
                         { "CreateDefaultEventSource", this.UseDeliveryServicesEventSource.ToBool().ToString() },
                         { "EventSource", this.EventSource },
                         { "StartService", this.StartService.ToBool().ToString()}
                    };

                    var userprops = new Dictionary<string, string> { { "WindowsServiceName", "Obrotro Peer Resolution Service" } };
                    
                    var instance = this.CreateInstance(peerResolutionClass, null, properties, userprops);

                    this.WriteVerbose(FrameworkStepsResources.AdditionSuccess);
                    this.WriteObject(instance);

                }
                catch (Exception ex) 
                {
                    this.WriteWarning(FrameworkStepsResources.AdditionFailure);
                    
                    // Every exception becomes a non-terminating error whose ID is the exception
                    // type's full name, so the pipeline keeps running.
                    var errorRecord = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(errorRecord);
                }
            }   
        }
    }
}
