/*
 * Adds a web receiver feature instance to an IIS site as a PowerShell cmdlet. ProcessRecord opens
 * a tracer, honours ShouldProcess, and checks the virtual path and optional folder. It then looks
 * up the feature class by GUID through the registry's framework controller and passes a string
 * parameter dictionary to the base class's CreateInstance. The new instance goes to the pipeline.
 * Any failure is traced and reported as a warning plus a non-terminating error, so the pipeline
 * keeps running.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Features.WebReceiver.Installer;
using Obrotro.DeliveryServices.Web.IISInterfaces;


namespace Obrotro.DeliveryServices.WebReceiver.Cmdlets
{
    /// <summary>
    /// Verb Add plus the shared noun gives Add-DSWebReceiver; SupportsShouldProcess enables -WhatIf
    /// and -Confirm, which the ShouldProcess call below honours.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, InstallerConstants.WebReceiverNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSWebReceiver : AddFeatureBase
    {
        [Parameter(Position = 0, Mandatory = true, HelpMessageBaseName = "Obrotro.DeliveryServices.WebReceiver.Installer.Properties.Resources", HelpMessageResourceId = "SiteIdParameter")]
        public long SiteId
        {
            get;
            set;
        }

        [ValidateNotNullOrEmpty]
        [Parameter(Position = 1, Mandatory = true, HelpMessageBaseName = "Obrotro.DeliveryServices.WebReceiver.Installer.Properties.Resources", HelpMessageResourceId = "VirtualPathParameter")]
        public string VirtualPath
        {
            get;
            set;
        }

        /// <summary>
        /// Optional: when omitted it stays null, which ProcessRecord accepts, while
        /// ValidateNotNullOrEmpty still rejects an explicitly empty value.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Position = 2, Mandatory = false, HelpMessageBaseName = "Obrotro.DeliveryServices.WebReceiver.Installer.Properties.Resources", HelpMessageResourceId = "FolderParameter")]
        public string Folder
        {
            get;
            set;
        }

        [ValidateNotNullOrEmpty]
        [Parameter(Position = 3, Mandatory = true, HelpMessageBaseName = "Obrotro.DeliveryServices.WebReceiver.Installer.Properties.Resources", HelpMessageResourceId = "AppPoolParameter")]
        public string AppPool
        {
            get;
            set;
        }

        protected override void ProcessRecord()
        {
            // Slashes are replaced so the path cannot add directory levels to the log name, e.g.
            // SiteId 1 and "/recv/app" give "1 _recv_app".
            string logFileName = String.Format("{0} {1}", this.SiteId, this.VirtualPath).Replace("/", "_");
            // The tracer is disposed when the using block ends, so every trace line of this
            // record, including failures, is written inside it.
            using (Framework.Diagnostics.CmdletTracer tracer = new Framework.Diagnostics.CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this, logFileName))
            {
                DSCmdletBase.TraceLine("AddDSWebReceiver::ProcessRecord");
                // Returning before the try block means a declined confirmation or -WhatIf writes
                // neither output nor error.
                if (!ShouldProcess(String.Format(FrameworkStepsResources.ShouldProcessAddIISFeature, this.SiteId, this.VirtualPath)))
                {
                    return;
                }
                try
                {
                    if (!this.VirtualPath.IsWellFormedVirtualPath())
                    {
                        throw new PSArgumentOutOfRangeException("VirtualPath", this.VirtualPath, "");
                    }

                    // A null folder is allowed; only a supplied folder must be a full local path.
                    if ((this.Folder != null) && !this.Folder.IsFullLocalPath())
                    {
                        throw new PSArgumentOutOfRangeException("Folder", this.Folder, "");
                    }

                    Framework.Interfaces.IFrameworkController controller = DSRegistry.GetRegistry().FrameworkController;
                    FeatureClass classInstance = controller.GetClass(InstallerConstants.WebReceiverClassGuid);

                    if (classInstance == null)
                    {
                        throw new FeatureClassNotFoundException(InstallerConstants.WebReceiverClassGuid);
                    }

                    // Every value is passed as a string, so SiteId is converted here; Directory is
                    // null when Folder was omitted, and the default document is fixed.
                    Dictionary<string, string> parameters = new Dictionary<string, string>
                                             {
                                                     {"SiteID", this.SiteId.ToString()},
                                                     {"VirtualPath", this.VirtualPath},
                                                     {"Directory", this.Folder},                                                         
                                                     {"ApplicationPool", this.AppPool},
                                                     {"DefaultDocuments", "Default.htm"}
                                             };

                    DSCmdletBase.TraceLine("AddDSWebReceiver::ProcessRecord calling CreateInstance");

                    // The direct cast throws InvalidCastException if another type comes back,
                    // which the catch below reports like any other failure.
                    WebReceiverInstance instance  = (WebReceiverInstance) CreateInstance(classInstance, null, parameters);

                    if (instance == null)
                    {
                        DSCmdletBase.TraceLine("WebApplicationInstance could not be created.");
                        throw new Exception("WebApplicationInstance could not be created.");
                    }

                    WriteVerbose(FrameworkStepsResources.AdditionSuccess);
                    WriteObject(instance);
                    DSCmdletBase.TraceLine("AddDSWebReceiver::Completed okay");
                }
                catch (Exception ex)
                {
                    // This also catches the argument and class-lookup exceptions thrown above,
                    // turning them into non-terminating errors.
                    DSCmdletBase.TraceLine("AddDSWebReceiver::Caught exception: " + ex);
                    WriteWarning(FrameworkStepsResources.AdditionFailure);
                    // The error id is the exception's full type name, with no target object
                    // attached.
                    ErrorRecord errorRecord = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(errorRecord);

                }
            }
        }
    }
}
