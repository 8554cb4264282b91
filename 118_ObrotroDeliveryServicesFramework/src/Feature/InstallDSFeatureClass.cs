/*
 * Install-DSFeatureClass takes a package file path and asks ShouldProcess for it. It then passes
 * the path to the framework controller's InstallFeatureClassFromFile inside a tracer named after
 * the file. Any failure is traced and reported as a generic install warning plus a specific
 * warning from the base helper. It then becomes a non-terminating error record, so the cmdlet
 * itself does not stop the pipeline.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Install;

    using Properties = Obrotro.DeliveryServices.Framework.Administration.Properties;

    /// <summary>
    /// PowerShell command for installing a DSFeatureClass into Data Stations Framework.
    /// </summary>
    /// <remarks>
    /// PS> Install-DSFeatureClass SharedFile.dll
    /// </remarks>
    [Cmdlet(VerbsLifecycle.Install, FEATURE_NOUN, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class InstallDSFeatureClass : DSFeatureClassCmdletBase
    {
        /// <summary>
        /// The path to the DS package file.
        /// </summary>
        private string packageFile;

        /// <summary>
        /// Gets or sets the DS package to install.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0)]
        public string File
        {
            get
            {
                return packageFile;
            }

            set
            {
                // Null and empty paths are rejected when the parameter is bound; a whitespace-only
                // path such as " " still passes this check.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.packageFile = value;
            }
        }

        /// <summary>
        ///     ProcessRecord set up for the Install-DSFeatureClass command
        /// </summary>
        protected override void ProcessRecord()
        {
            // Under -WhatIf or a declined confirmation, the method returns before any tracer is
            // created and nothing is installed.
            if (!this.ShouldProcess(this.File))
            {
                return;
            }

            // The tracer label drops the directory and extension, e.g. C:\pkgs\SharedFile.dll
            // gives SharedFile; the using block disposes the tracer even when installation throws.
            using (CreateCmdletTracer(System.IO.Path.GetFileNameWithoutExtension(this.File)))
            {
                try
                {
                    DSRegistry.GetRegistry().FrameworkController.InstallFeatureClassFromFile(this.File);
                    // Success is reported only when the install call returns without throwing.
                    WriteVerbose(Properties.Resources.InstallSuccess);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex);
                    WriteWarning(Properties.Resources.InstallFailure);
                    // The order is generic InstallFailure warning, then the specific detail
                    // warning, then the error record.
                    GiveExtraErrorMessageDetails(ex);
                    var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(error);
                }
            }
        }
    }
}
