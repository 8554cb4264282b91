/*
 * Adds a web application feature instance for an IIS site and virtual path, as a PowerShell
 * cmdlet. ProcessRecord checks the inputs and gets the framework controller from the registry. It
 * looks up the web application feature class, packs the parameters into a string property
 * dictionary, and hands them to CreateInstance from AddFeatureBase. The created instance is
 * written to the pipeline. Each failure inside the try block becomes a warning plus a
 * non-terminating error record, and all of it runs inside a tracer keyed by site id and path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management.Automation;

using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.WebApplication.Installer.Cmdlets
{
    /// <summary>
    /// SupportsShouldProcess gives the cmdlet -WhatIf and -Confirm, which are honoured through the
    /// ShouldProcess call. With a Low impact, confirmation is not asked for under PowerShell's
    /// default ConfirmPreference.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, "DSWebApplication", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSWebApplication : AddFeatureBase
    {
        /// <summary>
        /// These are the two parameter sets. AppPool and UseDeliveryServicesAppPool are each
        /// mandatory only in their own set, so a call names one or the other but never both.
        /// </summary>
        protected const string ParameterSetAppPoolSpecified = "AppPoolSpecified";
        protected const string ParameterSetDefaultAppPoolSpecified = "CreateDefaultAppPool";

        /// <summary>
        /// The site id is turned into text with the invariant culture, so the SiteID property does
        /// not change with the current culture.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true)]
        public long SiteId { get; set; }

        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string VirtualPath { get; set; }

        /// <summary>
        /// Folder is optional. When given it must pass IsFullLocalPath, and when left out, null
        /// goes through as the Directory property.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string Folder { get; set; }

        /// <summary>
        /// A missing value is stored as an empty string rather than null.
        /// </summary>
        [Parameter(Position = 3, Mandatory = false)]
        public string DefaultDocuments { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = ParameterSetAppPoolSpecified)]
        [ValidateNotNullOrEmpty]
        public string AppPool { get; set; }

        /// <summary>
        /// Choosing this set leaves AppPool null, and that null is what goes into the
        /// ApplicationPool property.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ParameterSetDefaultAppPoolSpecified)]
        public SwitchParameter UseDeliveryServicesAppPool { get; set; }

        /// <summary>
        /// Null falls back to "WebApplication", but an explicit empty string is rejected.
        /// </summary>
        [Parameter(Mandatory = false)]
        public string EventSource { get; set; }

        protected override void ProcessRecord()
        {
            // The trace id is built from site and path with slashes replaced, e.g. SiteId 1 and
            // "/app/v1" give "1 _app_v1".
            string traceGuid = string.Format("{0} {1}", SiteId, VirtualPath).Replace("/", "_");
            using (CmdletTracer cmdletTracer = CreateCmdletTracer(traceGuid))
            {
                TraceLine("AddDSWebApplication::ProcessRecord");

                // Under -WhatIf or a declined confirmation this returns before any validation, so
                // nothing is checked, created or written.
                if (!ShouldProcess(String.Format(FrameworkStepsResources.ShouldProcessAddIISFeature, SiteId, VirtualPath)))
                    return;

                try
                {
                    // The argument checks throw inside the try, so bad input is reported as an
                    // error record instead of ending the pipeline.
                    if (!VirtualPath.IsWellFormedVirtualPath())
                        throw new PSArgumentOutOfRangeException("VirtualPath", VirtualPath, string.Empty);

                    if (Folder != null && !Folder.IsFullLocalPath())
                        throw new PSArgumentOutOfRangeException("Folder", Folder, string.Empty);

                    if (EventSource != null && string.Empty.Equals(EventSource))
                        throw new PSArgumentOutOfRangeException("EventSource");

                    string eventSource = EventSource ?? "WebApplication";
                    IFrameworkController fw = DSRegistry.GetRegistry().FrameworkController;
                    // The class is looked up by the web application class id, and a null result
                    // stops the run with FeatureClassNotFoundException.
                    var cls = fw.GetClass(WebApplicationConstants.WebApplicationClassID);

                    if (cls == null)
                    {
                        throw new FeatureClassNotFoundException(WebApplicationConstants.WebApplicationClassID);
                    }

                    // set up dictionary of properties we need for the webapp
                    var properties = new Dictionary<string, string>
                    {
                        {"EventSource", eventSource},
                        {"SiteID", SiteId.ToString(CultureInfo.InvariantCulture)},
                        {"VirtualPath", VirtualPath},
                        {"Directory", Folder},
                        {"ApplicationPool", AppPool},
                        {"DefaultDocuments", DefaultDocuments ?? string.Empty}
                    };

                    TraceLine("AddDSWebApplication::ProcessRecord calling CreateInstance");
                    // The explicit cast passes a null result through to the check below. A result
                    // of another type throws InvalidCastException, which the catch reports.
                    var webapp = (WebApplicationInstance)CreateInstance(cls, null, properties);

                    if (webapp == null)
                    {
                        TraceLine("WebApplicationInstance could not be created.");
                        throw new Exception("WebApplicationInstance could not be created.");
                    }

                    WriteVerbose(FrameworkStepsResources.AdditionSuccess);
                    // The instance reaches the pipeline only after creation has succeeded.
                    WriteObject(webapp);

                    TraceLine("AddDSWebApplication::Completed okay");
                }
                catch (Exception ex)
                {
                    TraceLine("AddDSWebApplication::Caught exception: " + ex);
                    WriteWarning(FrameworkStepsResources.AdditionFailure);
                    GiveExtraErrorMessageDetails(ex);
                    // The error id is the exception's full type name, e.g.
                    // "System.Management.Automation.PSArgumentOutOfRangeException", and the
                    // category is always NotSpecified.
                    var errorRecord = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(errorRecord);
                }
            }
        }

        protected void GiveExtraErrorMessageDetails(Exception ex)
        {
        }
    }
}
