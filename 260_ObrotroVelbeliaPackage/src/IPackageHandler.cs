using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Defines a handler which performs operations on a package.
    /// </summary>
    public interface IPackageHandler
    {
        /// <summary>
        /// Gets the package which is handled.
        /// </summary>
        IPackage Package { get; }

        /// <summary>
        /// Gets or sets the method to call when progress updates are received.
        /// </summary>
        ProgressCallback OnProgressUpdate { get; set; }

        /// <summary>
        /// Gets or sets the method to call when information updates are received.
        /// </summary>
        InformationCallback OnStatusTextUpdate { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ProgressCounter" />.
        /// </summary>
        ProgressCounter Counter { get; set; }

        /// <summary>
        /// Gets the current progress value.
        /// </summary>
        int Progress { get; }

        /// <summary>
        /// Gets the total progress value.
        /// </summary>
        int Total { get; }

        /// <summary>
        /// Gets the exit code of the operation.
        /// </summary>
        int ExitCode { get; }

        /// <summary>
        /// Gets a value indicating whether a reboot is required.
        /// </summary>
        bool RebootRequired { get; }

        /// <summary>
        /// Validates the package.
        /// </summary>
        bool Validate();

        /// <summary>
        /// Installs a package.
        /// </summary>
        InstallResult Install();

        /// <summary>
        /// Skips the package.
        /// </summary>
        void Skip();

        /// <summary>
        /// Uninstalls a package.
        /// </summary>
        InstallResult Uninstall();
    }
}
