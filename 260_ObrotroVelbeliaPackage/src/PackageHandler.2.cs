using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Represents a sequence item containing a package.
    /// </summary>
    public abstract class PackageHandler : IPackageHandler
    {
        #region Access Methods

        /// <summary>
        /// Gets the package which is handled.
        /// </summary>
        public IPackage Package { get; protected set; }

        /// <summary>
        /// Gets or sets the <see cref="ProgressCounter" />.
        /// </summary>
        public ProgressCounter Counter { get; set; }
        
        /// <summary>
        /// Gets the overall process exit code which can be set in the task.
        /// </summary>
        public int ExitCode { get; set; }

        /// <summary>
        /// Gets the method to call when progress updates are received.
        /// </summary>
        public ProgressCallback OnProgressUpdate { get; set; }

        /// <summary>
        /// Gets the method to call when information updates are received.
        /// </summary>
        public InformationCallback OnStatusTextUpdate { get; set; }

        /// <summary>
        /// Gets the current progress value.
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// Gets the total progress value.
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// Gets a value indicating whether a reboot is required.
        /// </summary>
        public bool RebootRequired { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Uninstalls a package.
        /// </summary>
        public abstract InstallResult Uninstall();
        
        /// <summary>
        /// Installs a package.
        /// </summary>
        public abstract InstallResult Install();

        /// <summary>
        /// Skips the task
        /// </summary>
        public abstract void Skip();

        /// <summary>
        /// Validates the package.
        /// </summary>
        public abstract bool Validate();
        #endregion
    }
}
