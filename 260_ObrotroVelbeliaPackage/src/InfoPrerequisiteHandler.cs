namespace Obrotro.Velbelia.Package
{
    using System;
    using Obrotro.Velbelia.Common;
    using Obrotro.Velbelia.Package.WindowsInstaller;

    /// <summary>
    /// Handles an informational prerequisite package.
    /// </summary>
    internal class InfoPrerequisiteHandler : PackageHandler
    {
        public InfoPrerequisiteHandler(InfoPrerequisite package)
        {
            Package = package;
            Progress = 0;
            // One fixed step of 1000; the counter runs from 0 to 1 and jumps straight to complete.
            Total = 1000;
            Counter.ProgressItem = package;
            Counter.SetProgress(0, 1);
        }

        /// <summary>
        /// Hides the base Package with the concrete type; the constructor sets both, so both refer
        /// to the same object.
        /// </summary>
        public new InfoPrerequisite Package { get; private set; }

        /// <summary>
        /// A package with a detection string is only checked, never installed. If the check passes,
        /// the installed event is raised and the result is Success.
        /// </summary>
        public override InstallResult Install()
        {
            if (!Package.IsEnabled)
            {
                Skip();
                return InstallResult.Skipped;
            }

            var result = InstallResult.NotSpecified;
            Progress = Total;

            if (PurelyInformational())
            {
                Events.OnPackageInstalled(Package, string.Empty);
                result = InstallResult.Success;
            }
            else
            {
                Package.RefreshState();

                if (Package.InstallState != PackageState.Installed)
                {
                    // Marks the package InstallFailed and returns Failed when a required
                    // prerequisite is missing.
                    Events.OnPackageFailed(Package, string.Empty);
                    result = InstallResult.Failed;
                }
                else
                {
                    Events.OnPackageInstalled(Package, string.Empty);
                    result = InstallResult.Success;
                }
            }

            // Progress is always finished, whatever the outcome, so overall progress never stalls
            // on this package.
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
            if (!Package.IsEnabled)
            {
                Skip();
                return InstallResult.Skipped;
            }

            Progress = Total;
            Counter.SetProgress(Counter.Total, Counter.Total);
            // no uninstall detection for info only package
            // so simply fire the uninstalled event
            Events.OnPackageUninstalled(Package, string.Empty);
            return InstallResult.Success;
        }

        /// <summary>
        /// Determines if a package is purely informational by testing
        /// the DetectionString. An informational package does not have
        /// a DetectionString.
        /// </summary>
        private bool PurelyInformational()
        {
            return string.IsNullOrEmpty(Package.DetectionString);
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
