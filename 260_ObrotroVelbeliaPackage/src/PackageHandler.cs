/*
 * Base for package handlers. The constructor gives each handler a new ProgressCounter and the
 * IPackageEventing service, and subclasses set Package, Progress and Total and implement Install,
 * Skip, Uninstall and Validate.
 */
namespace Obrotro.Velbelia.Package
{
    using System;
    using Obrotro.Velbelia.Common;
    using Obrotro.Velbelia.Package.WindowsInstaller;

    public abstract class PackageHandler : IPackageHandler
    {
        protected IPackageEventing Events;

        protected PackageHandler()
        {
            Counter = new ProgressCounter();
            Events = ServiceLocator.GetService<IPackageEventing>();
        }

        public ProgressCallback OnProgressUpdate { get; set; }
        public InformationCallback OnStatusTextUpdate { get; set; }

        public IPackage Package { get; protected set; }


        public int Progress { get; protected set; }

        public int Total { get; protected set; }

        public int ExitCode { get; protected set; }

        public bool RebootRequired { get; protected set; }

        public ProgressCounter Counter { get; set; }

        public abstract InstallResult Install();

        public abstract void Skip();

        public abstract InstallResult Uninstall();

        public abstract bool Validate();
    }
}
