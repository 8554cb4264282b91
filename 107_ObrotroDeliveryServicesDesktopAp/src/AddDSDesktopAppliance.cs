/*
 * Defines the Add-DSDesktopAppliance PowerShell cmdlet. It checks its IIS site, virtual path,
 * folder and application pool arguments, then looks up the Desktop Appliance feature class through
 * the registry's framework controller. The inherited CreateInstance then builds an instance from a
 * dictionary of configuration values. The created instance is written to the pipeline, while any
 * failure in the main block is traced and reported as a warning plus a non-terminating error.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;

using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;

using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Features.DesktopAppliance.Installer;

namespace Obrotro.DeliveryServices.DesktopAppliance.Cmdlets
{
    /// <summary>
    /// The verb and the noun from InstallerConstants make the command Add-DSDesktopAppliance;
    /// SupportsShouldProcess enables -WhatIf and -Confirm, which ProcessRecord honours through
    /// ShouldProcess.
    /// </summary>
    [Cmdlet(
        VerbsCommon.Add, InstallerConstants.DesktopApplianceNoun,
        ConfirmImpact = ConfirmImpact.Low, 
        SupportsShouldProcess = true
    )]
    public class AddDSDesktopAppliance : AddFeatureBase
    {
        /// <summary>
        /// The SiteID for the IIS site.
        /// </summary>
        [Parameter(
            Mandatory = true, Position = 0,
            HelpMessageBaseName = "Obrotro.DeliveryServices.DesktopAppliance.Installer.Properties.Resources",
            HelpMessageResourceId = "SiteIdParameter"
        )]
        public long SiteId
        {
            get;
            set;
        }

        /// <summary>
        /// The URL path for the web application (e.g. /admin).
        /// </summary>
        [Parameter(
            Mandatory = true, 
            Position = 1,
            HelpMessageBaseName = "Obrotro.DeliveryServices.DesktopAppliance.Installer.Properties.Resources",
            HelpMessageResourceId = "VirtualPathParameter"
        )]
        [ValidateNotNullOrEmpty]
        public string VirtualPath
        {
            get;
            set;
        }

        /// <summary>
        /// Path to the web application houses.
        /// </summary>
        [Parameter(
            Mandatory = false,
            Position = 2,
            HelpMessageBaseName = "Obrotro.DeliveryServices.DesktopAppliance.Installer.Properties.Resources",
            HelpMessageResourceId = "FolderParameter"
        )]
        [ValidateNotNullOrEmpty]
        public string Folder
        {
            // Optional: ValidateNotNullOrEmpty only checks a value that is supplied, so the
            // property stays null when -Folder is omitted, ProcessRecord then skips its local-path
            // check, and null is passed on as Directory.
            get;
            set;
        }

        /// <summary>
        /// Application pool.
        /// </summary>
        [Parameter(
            Mandatory = true,
            Position = 3,
            HelpMessageBaseName = "Obrotro.DeliveryServices.DesktopAppliance.Installer.Properties.Resources",
            HelpMessageResourceId = "AppPoolParameter"
        )]
        [ValidateNotNullOrEmpty]
        public string AppPool
        {
            get;
            set;
        }

        /// <summary>
        /// All work happens inside the tracer's using block, so the trace is disposed on every exit
        /// path, including the early return when ShouldProcess declines.
        /// </summary>
        protected override void ProcessRecord()
        {
            // Slashes become underscores so the trace name can serve as part of a log file name,
            // e.g. site 1 and "/Obrotro/DA" give "1 _Obrotro_DA".
            string processName = string.Format("{0} {1}", SiteId, VirtualPath).Replace("/", "_");
            using (CmdletTracer tracer = new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this, processName))
            {
                DSCmdletBase.TraceLine("AddDSDesktopAppliance::ProcessRecord");

                // With -WhatIf, or when the user declines -Confirm, ShouldProcess returns false
                // and the method returns before validating or creating anything, writing no
                // output.
                if (!ShouldProcess(string.Format(FrameworkStepsResources.ShouldProcessAddIISFeature, SiteId, VirtualPath)))
                {
                    return;
                }

                try
                {
                    // Validate parameters.
                    if (!VirtualPath.IsWellFormedVirtualPath())
                    {
                        // The message is empty, so only the parameter name and rejected value
                        // describe the problem; the exception is caught below and reported as an
                        // error record.
                        throw new PSArgumentOutOfRangeException("VirtualPath", VirtualPath, "");
                    }
                    if (Folder != null && !Folder.IsFullLocalPath())
                    {
                        throw new PSArgumentOutOfRangeException("Folder", Folder, "");
                    }

                    IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;
                    FeatureClass desktopApplianceClass = frameworkController.GetClass(
                        InstallerConstants.DesktopApplianceClassGuid
                    );
                    // A missing class is thrown rather than returned so it reaches the same catch
                    // block and is reported like every other failure.
                    if (desktopApplianceClass == null)
                    {
                        throw new FeatureClassNotFoundException(InstallerConstants.DesktopApplianceClassGuid);
                    }

                    // Values reach CreateInstance under fixed keys; SiteId becomes its decimal
                    // text, e.g. 1 gives "1", and Default.htm is always supplied as the default
                    // document.
                    Dictionary<string, string> configDataItems = new Dictionary<string, string>
                    {
                        { "SiteID", SiteId.ToString() },
                        { "VirtualPath", VirtualPath },
                        { "Directory", Folder },
                        { "ApplicationPool", AppPool },
                        { "DefaultDocuments", "Default.htm" }
                    };
                    

                    DSCmdletBase.TraceLine("AddDSDesktopAppliance::ProcessRecord calling CreateInstance");
                    // A returned object of another type would throw InvalidCastException at this
                    // cast, which the catch block reports like other errors.
                    DesktopApplianceInstance desktopAppliance = (DesktopApplianceInstance)CreateInstance(desktopApplianceClass, null, configDataItems);

                    // A null result is turned into an exception so it also ends in the warning and
                    // error record below.
                    if (desktopAppliance == null)
                    {
                        DSCmdletBase.TraceLine("WebApplicationInstance could not be created.");
                        throw new System.Exception("WebApplicationInstance could not be created.");
                    }

                    WriteVerbose(FrameworkStepsResources.AdditionSuccess);
                    WriteObject(desktopAppliance);
                    DSCmdletBase.TraceLine("AddDSDesktopAppliance::Completed okay");
                }
                catch (Exception ex)
                {
                    DSCmdletBase.TraceLine("AddDSDesktopAppliance::Caught exception: " + ex);
                    WriteWarning(FrameworkStepsResources.AdditionFailure);
                    // The exception type's full name becomes the error ID, with no target object;
                    // WriteError keeps the failure non-terminating, so later pipeline input is
                    // still processed.
                    ErrorRecord errorRecord = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(errorRecord);
                }
            }
        }
    }
}
