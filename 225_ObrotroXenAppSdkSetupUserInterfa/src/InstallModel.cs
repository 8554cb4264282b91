/*
 * Fills the package list and runs the install through the context, turning context events into two
 * events of its own. SelectPackages should run before InstallAsync, because CheckResults judges
 * success only by the packages in Packages. The Installing flag is set by InstallAsync and cleared
 * by Cancel or by either outcome event.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.Velbelia.Common;
using Microsoft.Practices.Unity;

namespace Obrotro.XenApp.SdkSetup.UserInterface
{
    public class InstallModel
    {
        IVelbeliaContext _context;
        IPackageProvider _packageProvider;

        public InstallModel(IUnityContainer container)
        {
            Packages = new System.Collections.ObjectModel.ObservableCollection<IPackage>();

            _context = container.Resolve<IVelbeliaContext>();
            _packageProvider = container.Resolve<IPackageProvider>();
        }

        public void SelectPackages()
        {
            this.Packages.Clear();

            // A package is kept only when its condition evaluates true and it is enabled.
            Predicate<IPackage> predicate = p => 
                   Expression.EvaluateCondition(p.Condition) 
                && p.IsEnabled;

            foreach(var p in _packageProvider.GetPackagesWhere(predicate))
            {
                this.Packages.Add(p);
            }
        }

        public void InstallAsync()
        {
            // Each call adds another set of handlers and none are removed. A pending reboot counts
            // as completion without any package check.
            _context.OnError += (sender, args) => OnInstallFailed();
            _context.OnShutdown += (sender, args) => CheckResults();
            _context.OnRebootPending += (sender, args) => OnInstallCompleted();

            this.Installing = true;

            _context.BeginInstall();
        }

        public void Cancel()
        {
            _context.Cancel();
            this.Installing = false;
        }

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event EventHandler InstallCompleted = delegate { };

        public event EventHandler InstallFailed = delegate { };

        public ObservableCollection<IPackage> Packages { get; set; }

        public bool Installing { get; set; }

        private void CheckResults()
        {
            // For example, three packages with one not Installed give badCount 1, so InstallFailed
            // is raised. An empty Packages list gives 0, which counts as completed.
            int badCount = Packages.Where(package => package.InstallState != PackageState.Installed).Count();
            if (badCount == 0)
            {
                OnInstallCompleted();
            }
            else
            {
                OnInstallFailed();
            }
        }

        private void OnInstallCompleted()
        {
            this.Installing = false;
            this.InstallCompleted(this, new EventArgs());
        }

        private void OnInstallFailed()
        {
            this.Installing = false;
            this.InstallFailed(this, new EventArgs());
        }
    }
}
