/*
 * Checks at install time whether the package named by a role prerequisite is installed, and
 * reports success or failure through Events without deploying anything. The constructor sets up a
 * one-step progress counter, and Install, Skip and Uninstall each end by moving it to its total,
 * so the step always shows as finished.
 */
using System;
using System.Linq;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Checks a role prerequisite against the state of the package it names; nothing is deployed.
    /// </summary>
    internal class RolePrerequisiteHandler : PackageHandler
    {
        private readonly IPackageProvider _provider;

        public RolePrerequisiteHandler(RolePrerequisite package, IPackageProvider provider)
        {
            Package = package;
            _provider = provider;
            Total = 1;
            Counter.ProgressItem = package;
            Counter.SetProgress(0, 1);
        }

        public new RolePrerequisite Package { get; private set; }

        public override InstallResult Install()
        {
            // A disabled prerequisite is skipped rather than checked, so a missing role cannot
            // fail the install.
            if (!Package.IsEnabled)
            {
                Skip();
                return InstallResult.Skipped;
            }
            // The Role id is matched case-insensitively and the first hit is taken; with no match,
            // role is null and the failure branch runs.
            IPackage role = _provider.GetPackagesWhere(p => p.Id.Equals(Package.Role, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            InstallResult result;
            if (role != null && role.InstallState == PackageState.Installed)
            {
                Events.OnPackageInstalled(Package, string.Empty);
                result = InstallResult.Success;
            }
            else
            {
                Events.OnPackageFailed(Package, "{0} needs {1} to be installed.", Package.Id, Package.Role);
                result = InstallResult.Failed;
            }
            Progress = Total;
            Counter.SetProgress(Counter.Total, Counter.Total);
            return result;
        }

        public override void Skip()
        {
            Counter.SetProgress(Counter.Total, Counter.Total);
            Events.OnPackageSkipped(Package, string.Empty);
        }

        public override InstallResult Uninstall()
        {
            Counter.SetProgress(Counter.Total, Counter.Total);
            return InstallResult.Success;
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
