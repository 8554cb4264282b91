/*
 * Runs the install of a single Windows Feature prerequisite as a package handler. Install skips a
 * disabled prerequisite and reports an already-installed one as success without calling the
 * installer. Otherwise it hands the prerequisite to the installer as a one-item batch, logs the
 * outcome and maps it to an InstallResult. SetPackageState is where the prerequisite's
 * InstallState is written, progress jumps to complete on terminal states, and package events are
 * raised. The installer comes from Create or the constructor, and the eventing service from
 * ServiceLocator; Validate and Uninstall do no work.
 */
using System;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Package.WindowsFeatureManagement.Installers;

namespace Obrotro.Velbelia.Package.WindowsFeatureManagement
{
    public class WindowsFeatureHandler : IPackageHandler
    {
        private readonly WindowsFeaturePrerequisite _prerequisite;
        private readonly IWindowsFeatureInstaller _installer;
        private readonly IPackageEventing _packageEventing;
        /// <summary>
        /// Null arguments throw. The eventing service is resolved here, so it must be registered in
        /// ServiceLocator before any handler is built. Progress starts at 0 of 100.
        /// </summary>
        public WindowsFeatureHandler(WindowsFeaturePrerequisite prerequisite, IWindowsFeatureInstaller installer)
        {
            if (prerequisite == null)
            {
                throw new ArgumentNullException("prerequisite");
            }

            if (installer == null)
            {
                throw new ArgumentNullException("installer");
            }

            _prerequisite = prerequisite;
            _installer = installer;
            _packageEventing = ServiceLocator.GetService<IPackageEventing>();

            ExitCode = 0;

            Progress = 0;
            Total = 100;

            Counter = new ProgressCounter();
            Counter.SetProgress(Progress, Total);

            RebootRequired = false;
        }

        public IPackage Package
        {
            get { return _prerequisite; }
        }

        public ProgressCallback OnProgressUpdate
        { get; set; }

        public InformationCallback OnStatusTextUpdate
        { get; set; }

        public ProgressCounter Counter
        { get; set; }

        public int Progress
        { get; private set; }

        public int Total
        { get; private set; }

        public int ExitCode
        { get; private set; }

        public bool RebootRequired
        { get; private set; }

        public bool Validate()
        {
            // We don't support active validation of any Windows Feature prerequisites.
            return true;
        }



        public InstallResult Install()
        {
            // The enabled check comes first, so a disabled prerequisite is reported skipped even
            // if it is already installed.
            if (!_prerequisite.IsEnabled)
            {
                SetPackageState(PackageState.NotNeeded);
                return InstallResult.Skipped;
            }

            // Already-installed counts as success without calling the installer, but
            // SetPackageState still fills progress and raises the installed event.
            if (_prerequisite.InstallState == PackageState.AlreadyInstalled)
            {
                SetPackageState(PackageState.AlreadyInstalled);
                return InstallResult.Success;
            }

            LogStart();

            SetPackageState(PackageState.Installing);
            // The installer takes a batch, so the single prerequisite is wrapped in a one-element
            // array.
            var result = _installer.Install(new[] { _prerequisite, });

            LogResult(result);
            return ProcessResult(result);
        }

        public void Skip()
        {
            SetPackageState(PackageState.NotNeeded);
        }

        /// <summary>
        /// Nothing is removed, and the call always reports success.
        /// </summary>
        public InstallResult Uninstall()
        {
            return InstallResult.Success;
        }



        /// <summary>
        /// Logs the prerequisite id, then one line for each feature name in list order.
        /// </summary>
        private void LogStart()
        {
            VelbeliaLog.Instance.Write(LogCategory.Information, "WindowsFeatureHandler: Installing '{0}', which consists of the following:", _prerequisite.Id);
            foreach (var feature in _prerequisite.Features)
            {
                VelbeliaLog.Instance.Write(LogCategory.Information, "WindowsFeatureHandler: -> {0}", feature);
            }
        }

        private void LogResult(WindowsFeatureResult result)
        {
            VelbeliaLog.Instance.Write(LogCategory.Debug, "WindowsFeatureHandler: Installation of '{0}' returned.", _prerequisite.Id);
            VelbeliaLog.Instance.Write(LogCategory.Debug, "WindowsFeatureHandler: -> Success? {0}", result.Success);
            VelbeliaLog.Instance.Write(LogCategory.Debug, "WindowsFeatureHandler: -> RestartNeeded? {0}", result.RestartNeeded);
        }

        /// <summary>
        /// Success picks the result; on success RestartNeeded sets RebootRequired and gives
        /// SuccessRebootRequired.
        /// </summary>
        private InstallResult ProcessResult(WindowsFeatureResult innerResult)
        {
            InstallResult hr;
            if (innerResult.Success)
            {
                RebootRequired = innerResult.RestartNeeded;
                SetPackageState(PackageState.AlreadyInstalled);
                // Example: Success true with RestartNeeded true sets RebootRequired true and
                // returns SuccessRebootRequired. On failure RebootRequired keeps its previous
                // value.
                hr = innerResult.RestartNeeded ? InstallResult.SuccessRebootRequired : InstallResult.Success;
            }
            else
            {
                SetPackageState(PackageState.Failed);
                hr = InstallResult.Failed;
            }

            return hr;
        }

        /// <summary>
        /// The prerequisite's InstallState is written before any event, so property-changed
        /// listeners see the new state first. AlreadyInstalled and Failed set Progress to Total
        /// (100 of 100). Installing raises an event without moving progress. States not listed here
        /// change only InstallState and raise no event.
        /// </summary>
        private void SetPackageState(PackageState state)
        {
            _prerequisite.InstallState = state;
            switch (state)
            {
                case PackageState.AlreadyInstalled:
                    Progress = Total;
                    Counter.SetProgress(Total, Total);
                    _packageEventing.OnPackageInstalled(_prerequisite, _prerequisite.Id + " installed.");
                    break;
                case PackageState.Failed:
                    Progress = Total;
                    Counter.SetProgress(Total, Total);
                    _packageEventing.OnPackageFailed(_prerequisite, _prerequisite.Id + " failed.");
                    break;
                case PackageState.Installing:
                    _packageEventing.OnPackageInstalling(_prerequisite, _prerequisite.Id + " installing.");
                    break;
                case PackageState.NotNeeded:
                case PackageState.Ineligible:
                case PackageState.Excluded:
                    _packageEventing.OnPackageSkipped(_prerequisite, _prerequisite.Id + " skipped.");
                    break;
            }
        }

        /// <summary>
        /// Resolves the installer from ServiceLocator, so an IWindowsFeatureInstaller must be
        /// registered before this is called.
        /// </summary>
        public static WindowsFeatureHandler Create(WindowsFeaturePrerequisite prerequisite)
        {
            return new WindowsFeatureHandler(prerequisite, ServiceLocator.GetService<IWindowsFeatureInstaller>());
        }
    }
}
