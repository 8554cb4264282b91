/*
 * Implements Add-DSSubscriptionsStoreService, which registers a Subscriptions Store Service
 * feature instance with the framework controller taken from DSRegistry. After a ShouldProcess
 * check, it looks up the feature class by a fixed id. It then builds string-keyed constructor
 * arguments from the parameters, plus an extra init property naming the Windows service, and hands
 * both to the inherited CreateInstance. On success the new instance is written to the pipeline.
 * Any exception becomes a warning plus a non-terminating error record.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStoreService.Installer.Cmdlets
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.SubscriptionsStoreService.FeatureInstance;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
    using Obrotro.DeliveryServices.SubscriptionsStoreService.Installer.Properties;

    [Cmdlet(VerbsCommon.Add, CmdletConstants.SubscriptionsStoreServiceNoun, ConfirmImpact = ConfirmImpact.Low, SupportsShouldProcess = true)]
    public class AddDSSubscriptionsStoreService : AddFeatureBase
    {
        /// <summary>
        /// Mandatory positional folder, passed to the feature as DeployFolder; null or empty values
        /// are rejected before ProcessRecord runs.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, 
            HelpMessageBaseName = "Obrotro.DeliveryServices.SubscriptionsStoreService.Installer.Properties.Resources", 
            HelpMessageResourceId = "FolderParameter")]
        [ValidateNotNullOrEmpty]
        public string Folder
        {
            get;
            set;
        }

        /// <summary>
        /// Optional; when omitted it stays null and the EventSource entry in the constructor
        /// arguments holds null, because the validation attribute only checks values that are
        /// actually supplied.
        /// </summary>
        [Parameter(Mandatory = false, HelpMessageBaseName = "Obrotro.DeliveryServices.SubscriptionsStoreService.Installer.Properties.Resources", 
            HelpMessageResourceId = "EventSourceParameter")]
        [ValidateNotNullOrEmpty]
        public string EventSource
        {
            get;
            set;
        }

        [Parameter(Mandatory = false, HelpMessageBaseName = "Obrotro.DeliveryServices.SubscriptionsStoreService.Installer.Properties.Resources", 
            HelpMessageResourceId = "StartServiceParameter")]
        public SwitchParameter StartService
        {
            get;
            set;
        }

        protected override void ProcessRecord()
        {
            // Returning here under -WhatIf or a declined confirmation means no tracer is created
            // and the registry is never touched.
            if (!this.ShouldProcess(this.Folder))
            {
                return;
            }

            using (CmdletTracer cmdletTracer = CreateCmdletTracer())
            {
                try
                {
                    DSRegistry registry = DSRegistry.GetRegistry();
                    var frameworkController = registry.FrameworkController;

                    // Same class id that Remove-DSSubscriptionsStoreService filters on, so both
                    // cmdlets act on the same kind of feature instance.
                    Guid classId = new Guid("43102B74-C9D6-428C-AF31-9A0AF4C14073");
                    FeatureClass theFeatureClass = frameworkController.GetClass(classId);

                    // A missing class is reported through the catch below like any other failure,
                    // not as a terminating error.
                    if (theFeatureClass == null)
                    {
                        var exception =
                            new Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureClassNotFoundException(
                                classId);
                        throw exception;
                    }

                    var constructorArgs = new Dictionary<string, string>
                                              {
                                                  { "DeployFolder", this.Folder },
                                                  { "EventSource", this.EventSource },
                                                  { "StartService", StartService.ToBool().ToString(CultureInfo.InvariantCulture) }
                                              };

                    var additionalInitProperties = new Dictionary<string, string>
                                                       {
                                                           {
                                                               "WindowsServiceName",
                                                               "ObrotroSubscriptionsStore"
                                                               }
                                                       };

                    // The cast throws if CreateInstance returns a different type, and the catch
                    // turns that into an error record as well.
                    var sssFeatureInstance =
                        (SubscriptionsStoreServiceFeatureInstance)this.CreateInstance(theFeatureClass, null, constructorArgs, additionalInitProperties);

                    this.WriteVerbose(FrameworkStepsResources.AdditionSuccess);
                    this.WriteObject(sssFeatureInstance);
                }
                catch (Exception e)
                {
                    this.WriteWarning(FrameworkStepsResources.AdditionFailure);
                    // The exception's full type name serves as the error id; the record carries no
                    // target object.
                    ErrorRecord error = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(error);
                }                
            }
        }
    }
}
