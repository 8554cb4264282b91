/*
 * Cmdlet Get-DSPackage lists the *.zip files in the registry's packages folder. For each file it
 * writes one PackageInfo, built by PackageInfo.BuildPackageInfo with the framework controller, and
 * the results go onto the pipeline one at a time. Any exception, such as a missing packages
 * folder, gives a resource warning followed by a non-terminating error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Administration.Properties;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Install.ZipPackage;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Package
{
    [Cmdlet(VerbsCommon.Get, CmdletNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class GetDsPackage : DSCmdletBase
    {
        private const string CmdletNoun = "DSPackage";

        protected override void ProcessRecord()
        {
            try
            {
                var dsRegistry = DSRegistry.GetRegistry();

                // The true flag enumerates the list, so each PackageInfo is a separate pipeline
                // object.
                this.WriteObject(BuildPackages(dsRegistry), true);
            }
            catch (Exception e)
            {
                // Unlike the other cmdlets here, this one uses no tracer and writes no trace line;
                // the warning is the only extra output.
                WriteWarning(Resources.GetPackageFile);

                var exceptionMessage = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(exceptionMessage);
            }
        }

        private static IList<PackageInfo> BuildPackages(DSRegistry dsRegistry)
        {
            var dsPath = dsRegistry.Path;
            var frameworkController = dsRegistry.FrameworkController;

            DirectoryInfo diPackages = new DirectoryInfo(dsPath.PackagesPath);

            // ToList builds every package before anything is written, so a failure on one file
            // means no packages are output.
            return (from zipFile in diPackages.GetFiles("*.zip")
                    select PackageInfo.BuildPackageInfo(zipFile, frameworkController)).ToList();
        }
    }
}
