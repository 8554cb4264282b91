/*
 * Installs the cluster service feature on the local machine through the deployment framework.
 * ProcessRecord looks up a feature class by a fixed GUID in the framework controller from
 * DSRegistry. It packs the cmdlet parameters into two string dictionaries and hands them, with the
 * class, to CreateInstance from AddFeatureBase. The created instance is written to the pipeline.
 * Any failure, including a missing class, becomes a warning plus a non-terminating error record.
 */
namespace Obrotro.DeliveryServices.ClusterService.Installer.Cmdlets
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Threading;

    using Obrotro.DeliveryServices.ClusterService.FeatureInstance;
    using Obrotro.DeliveryServices.ClusterService.Installer.Properties;
    using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;

    /// <summary>
    /// Defines the CmdAdd class.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, ClusterService.ClusterServiceNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class AddDSClusterService : AddFeatureBase
    {
        #region Private Fields

        /// <summary>
        /// Path to the folder to deploy.
        /// </summary>
        protected string folder;

        #endregion

        #region Public Properties

        /// <summary>
        /// Path to the folder to deploy.
        /// </summary>
        [Parameter(
            Position = 0,
            Mandatory = true,
            HelpMessageBaseName = "Obrotro.DeliveryServices.ClusterService.Installer.Properties.Resources",
            HelpMessageResourceId = "FolderParameter")]
        [ValidateNotNullOrEmpty]
        public string Folder
        {
            get
            {
                return this.folder;
            }

            set
            {
                this.folder = value;
            }
        }

        /// <summary>
        /// Optional; when omitted, the dictionary below stores the value unchanged, so the feature
        /// receives null for EventSource.
        /// </summary>
        [Parameter(
            Mandatory = false,
            HelpMessageBaseName = "Obrotro.DeliveryServices.ClusterService.Installer.Properties.Resources",
            HelpMessageResourceId = "EventSourceParameter")]
        [ValidateNotNullOrEmpty]
        public string EventSource { get; set; }

        /// <summary>
        /// A switch, sent to the feature as the text "True" or "False".
        /// </summary>
        [Parameter(
            Mandatory = false,
            HelpMessageBaseName = "Obrotro.DeliveryServices.ClusterService.Installer.Properties.Resources",
            HelpMessageResourceId = "StartServiceParameter")]
        public SwitchParameter StartService { get; set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called for each input object.
        /// </summary>
        protected override void ProcessRecord()
        {
            // This check runs before the tracer and the try block, so -WhatIf or a declined
            // confirmation exits with no lookup, no trace and no output.
            if (!this.ShouldProcess(this.Folder))
            {
                return;
            }

            using (CmdletTracer tracer = this.CreateCmdletTracer())
            {
                try
                {
                    IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;

                    // This is the same class GUID that Remove-DSClusterService searches for, so
                    // the two must stay in step.
                    Guid classGuid = new Guid("26195210-67DA-430A-AD9B-BFBE07BC1789");

                    FeatureClass featureClass = frameworkController.GetClass(classGuid);

                    // The exception is caught below and reported like any other failure, so the
                    // pipeline is not terminated.
                    if (featureClass == null)
                    {
                        throw new FeatureClassNotFoundException(classGuid);
                    }

                    // StartService is converted to text with bool.ToString: passing -StartService
                    // gives "True", and omitting it gives "False".
                    var diArguments = new Dictionary<string, string>
                                      {
                                          { "DeployFolder", this.Folder },
                                          { "EventSource", this.EventSource },
                                          { "StartService", this.StartService.ToBool().ToString() }
                                      };

                    var raArguments = new Dictionary<string, string>
                                            {
                                                { "WindowsServiceName", "ObrotroClusterService" }
                                            };

                    // The second argument is passed as null. The direct cast throws
                    // InvalidCastException if the framework returns another instance type, and the
                    // catch below reports it.
                    var instance = (ClusterServiceFeatureInstance)this.CreateInstance(featureClass, null, diArguments, raArguments);

                    // A fixed five-second pause follows creation on every successful run, before
                    // success is reported.
                    Thread.Sleep(TimeSpan.FromSeconds(5));

                    this.WriteVerbose(FrameworkStepsResources.AdditionSuccess);

                    this.WriteObject(instance);
                }
                catch (Exception ex)
                {
                    this.WriteWarning(FrameworkStepsResources.AdditionFailure);

                    // Builds ids such as "Add-DSClusterService, System.IO.IOException" from the
                    // verb, the noun and the exception type.
                    string errorId = string.Format("{0}-{1}", VerbsCommon.Add, ClusterService.ClusterServiceNoun);

                    var err = new ErrorRecord(ex, string.Format("{0}, {1}", errorId, ex.GetType().FullName), ErrorCategory.NotSpecified, null);

                    this.WriteError(err);
                }
            }
        }

        #endregion
    }
}
