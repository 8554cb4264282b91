/*
 * Registers one subscriptions synchroniser feature instance through the deployment framework and
 * returns it to the pipeline. ProcessRecord finds the feature class by a fixed id on the
 * registry's framework controller and gets the service host from Deployer. It then builds one
 * property set from the cmdlet parameters and one with a fixed windows service name, and passes
 * both to the base class's CreateInstance. Any failure along the way becomes a warning plus a
 * non-terminating error.
 */
namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Installer.Cmdlets
{
    using System;
    using System.Globalization;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;

    using SubscriptionsSynchroniser.FeatureInstance;

    /// <summary>
    /// Add DSSubscriptionsSynchroniser Cmdlet
    /// </summary>
    [Cmdlet(VerbsCommon.Add, CmdletConstants.SubscriptionsSynchroniserNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSSubscriptionsSynchroniser : AddFeatureBase
    {
        #region Parameters

        /// <summary>
        /// Gets or sets the event source name at initialization
        /// </summary>
        [Parameter(Mandatory = false, HelpMessageBaseName = "Obrotro.DeliveryServices.SubscriptionsStoreService.Installer.Properties.Resources", HelpMessageResourceId = "EventSourceParameter")]
        [ValidateNotNullOrEmpty]
        public string EventSource { get; set; }

        /// <summary>
        /// Gets or sets if the windows service should be started
        /// </summary>
        [Parameter(Mandatory = false, HelpMessageBaseName = "Obrotro.DeliveryServices.SubscriptionsStoreService.Installer.Properties.Resources", HelpMessageResourceId = "StartServiceParameter")]
        public SwitchParameter StartService { get; set; }

        #endregion

        /// <summary>
        /// Create a Feature Instance, which is the generic process outlined in <see cref="AddFeatureBase"/>
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer is disposed when the using block ends, whether the addition succeeds or
            // fails.
            using (var tracer = this.CreateCmdletTracer())
            {
                try
                {
                    IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;
                    // This id must be the same one the remove cmdlet searches for, or instances
                    // added here cannot be found for removal.
                    Guid classId = new Guid("{216AEC1F-1E06-4A20-96CF-B16BAD5F6A1D}");
                    var featureClass = frameworkController.GetClass(classId);
                    // A null class means the framework does not know the feature, so it stops
                    // before anything is created.
                    if (featureClass == null)
                    {
                        throw new FeatureClassNotFoundException(classId);
                    }

                    // Without a service host there is nothing to attach the instance to, so the
                    // missing host is reported with the same exception type as a missing class.
                    var serviceHost = Deployer.GetServiceHostInstance();
                    if (serviceHost == null)
                    {
                        throw new FeatureClassNotFoundException("43102B74-C9D6-428C-AF31-9A0AF4C14073");
                    }

                    // PowerShell validation only runs on bound parameters, so EventSource is
                    // stored as null when it is omitted. The switch is written with the invariant
                    // culture, so an absent switch gives "False" and a present one gives "True",
                    // whatever the machine culture.
                    var privateProperties = new System.Collections.Generic.Dictionary<string, string>
                    {
                        {
                            "EventSource", this.EventSource
                        },
                        {
                            "StartService", this.StartService.ToBool().ToString(CultureInfo.InvariantCulture)
                        }
                    };

                    var runtimeProperties = new System.Collections.Generic.Dictionary<string, string>
                    {
                        {
                            "WindowsServiceName", "ObrotroSubscriptionsStore"
                        }
                    };

                    // The cast assumes the feature class produces this instance type; any other
                    // type throws InvalidCastException, which the catch below reports.
                    var featureInstance = (SubscriptionsSynchroniserFeatureInstance)this.CreateInstance(featureClass, serviceHost, privateProperties, runtimeProperties);
                    this.WriteVerbose(FrameworkStepsResources.AdditionSuccess);
                    this.WriteObject(featureInstance);
                }
                catch (Exception e)
                {
                    // Catching every exception keeps the cmdlet from terminating the pipeline. The
                    // error id is the exception's full type name, so callers can tell failure
                    // kinds apart.
                    this.WriteWarning(FrameworkStepsResources.AdditionFailure);
                    var record = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(record);
                }
            }
        }
    }
}
