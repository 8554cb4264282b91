/*
 * Installs the assembly at a given path through CodeLibraryUtilities.InstallAssembly and
 * uninstalls it on rollback. The path is checked for being non-empty at construction and for the
 * file existing when Execute runs; CheckPrerequisites does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    /// <summary>
    /// Deployment Step to install the supplied assemly into the GAC
    /// </summary>
    public class InstallAssemblyStep : DeploymentStep
    {
        /// <summary>
        /// The assembly to install into the GAC
        /// </summary>
        protected string FullAssemblyPath { get; set; }

        public InstallAssemblyStep(string fullAssemblyPath)
        {
            if (String.IsNullOrEmpty(fullAssemblyPath))
            {
                throw new ArgumentNullException("fullAssemblyPath");
            }
            this.FullAssemblyPath = fullAssemblyPath;
        }

        public override void CheckPrerequisites()
        {
            // no prerequisites
        }

        public override void Execute(System.Collections.Generic.IDictionary<string, object> notUsed)
        {
            System.Diagnostics.Trace.WriteLine("InstallAssemblyStep:Install starts");

            // The check happens here rather than in CheckPrerequisites, so a missing file fails
            // the step during Execute with FileNotFoundException.
            if (File.Exists(this.FullAssemblyPath) == false)
            {
                throw new FileNotFoundException(this.FullAssemblyPath, this.FullAssemblyPath);
            }

            CodeLibraryUtilities.InstallAssembly(FullAssemblyPath);
            
            System.Diagnostics.Trace.WriteLine("InstallAssemblyStep:Install ends");
        }

        public override void RollBack()
        {
            System.Diagnostics.Trace.WriteLine("InstallAssemblyStep:RollBack starts");

            // RollBack keeps no flag of whether Execute succeeded, so it attempts the uninstall
            // even when the install never ran or failed.
            try
            {
                CodeLibraryUtilities.UninstallAssembly(this.FullAssemblyPath);
            }
            catch (Exception exc)
            {
                // Failures are traced and swallowed, so RollBack does not throw.
                System.Diagnostics.Trace.WriteLine("Rollback of assembly install failed: " + exc);
            }

            System.Diagnostics.Trace.WriteLine("InstallAssemblyStep:RollBack ends");
        }
    }
}
