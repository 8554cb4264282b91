using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.CredentialWallet.FeatureInstance;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.CredentialWallet.Installer.Properties;
using System.Collections.Generic;
namespace Obrotro.DeliveryServices.CredentialWallet.Installer.Cmdlets
{
    /// <summary>
    /// Adds a Credential Wallet instance.
    /// </summary>
    /// <example>
    /// <code>PS C:\PSScripts&gt; Add-DSCredentialWallet -Folder Obrotro\CredentialWallet</code>
    /// <para>This command creates an instance of the Credential Wallet, using the specified configuration class, in the specified folder.</para>
    /// </example>
    [Cmdlet(VerbsCommon.Add, CredentialWalletCmdletConstants.CREDENTIAL_WALLET_NOUN
        , ConfirmImpact = ConfirmImpact.Low, SupportsShouldProcess = true)]
     public class AddDSCredentialWallet : AddFeatureBase
    {
        /// <summary>
        /// Gets or sets Folder.
        /// </summary>
        [Parameter(Position=0, Mandatory = true, HelpMessageBaseName = "Obrotro.DeliveryServices.CredentialWallet.Installer.Properties.Resources", HelpMessageResourceId = "FolderParameter")]
        [ValidateNotNullOrEmpty]
        public string Folder { get; set; }

        /// <summary>
        /// Required even though it is a bool, so the caller must state clustering explicitly; it is
        /// stored as "True" or "False" in the instance properties.
        /// </summary>
        [Parameter(Mandatory = true, HelpMessageBaseName = "Obrotro.DeliveryServices.CredentialWallet.Installer.Properties.Resources", HelpMessageResourceId = "ClusterParameter")]
        public bool Cluster { get; set; }
        
        /// <summary>
        /// When supplied it must be non-empty, but omitting it leaves null, and that null is passed
        /// through as the EventSource property value.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false, HelpMessageBaseName = "Obrotro.DeliveryServices.CredentialWallet.Installer.Properties.Resources", HelpMessageResourceId = "EventSourceParameter")]
        public string EventSource { get; set; }

        /// <summary>
        /// A switch, so it is off unless given; it is converted to "True" or "False" for the
        /// StartService property.
        /// </summary>
        [Parameter(Mandatory = false, HelpMessageBaseName = "Obrotro.DeliveryServices.CredentialWallet.Installer.Properties.Resources", HelpMessageResourceId = "StartServiceParameter")]
        public SwitchParameter StartService { get; set; }

        /// <summary>
        /// Processes the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            // Checked before any tracing or registry access, so -WhatIf and a declined -Confirm
            // return without touching the framework.
            if (!ShouldProcess(Folder))
            {
                return;
            }

            using (CmdletTracer tracer = CreateCmdletTracer())
            {
                try
                {
                    // First, we get a reference to the framework controller.
                    IFrameworkController frameworkController =
                        Obrotro.DeliveryServices.Framework.Install.DSRegistry.GetRegistry().FrameworkController;

                    // This class id must match the one Remove-DSCredentialWallet searches for, or
                    // removal will not find instances created here.
                    Guid guidCredentailWalletClassId = new Guid("dc573003-ee17-4775-a175-39b894536d35");

                    // Next, we find the feature class that we are going to create an
                    // instance of.
                    FeatureClass credentialWalletClass = frameworkController.GetClass(guidCredentailWalletClassId);

                    // Fail with a specific exception rather than passing a null class to
                    // CreateInstance; the catch below reports it as an error record.
                    if (credentialWalletClass == null)
                    {
                        throw new FeatureClassNotFoundException(guidCredentailWalletClassId);
                    }

                    // Next, we set up the properties that we want for our feature instance.
                    // The list of properties and what they mean can be found in the schema.xml
                    // configuration file for the feature class being used here.
                    Dictionary<string, string> instanceProperties = new Dictionary<string, string>
                        {
                            {"DeployFolder", Folder},
                            {"EventSource", EventSource},
                            {"StartService", StartService.ToBool().ToString()},
                            {"Cluster", Cluster.ToString()}
                        };

                    // Then we define the instance configuration providers that we want to use
                    // for our instance.
                    Dictionary<string, string> instanceConfigurationProviders = new Dictionary<string, string> { { "WindowsServiceName", "ObrotroCredentialWallet" } };

                    // Finally, we create the new instance using 
                    // the specified configuration.
                    CredentialWalletFeatureInstance newInstance =
                        (CredentialWalletFeatureInstance)(CreateInstance(credentialWalletClass, null, instanceProperties, instanceConfigurationProviders));

                    // Display infomation about the new instance.
                   
                    WriteVerbose(FrameworkStepsResources.AdditionSuccess);
                    // The created instance is written to the pipeline only on success, so callers
                    // can capture it.
                    WriteObject(newInstance);
                }
                catch (Exception exception)
                {
                    // Every failure, including a missing feature class, is reported as a
                    // non-terminating error instead of being rethrown, so the pipeline continues.
                    WriteWarning(FrameworkStepsResources.AdditionFailure);
                    // The exception's full type name is used as the error id so callers can filter
                    // on the failure type.
                    ErrorRecord errorRecord = new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(errorRecord);
                }
            }
        }
    }
}
