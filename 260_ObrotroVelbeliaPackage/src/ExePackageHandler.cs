/*
 * Runs an executable package's install or uninstall as a VelbeliaProcess and turns the outcome
 * into an InstallResult. Install and Uninstall return early for disabled packages or for packages
 * already in the target state. Otherwise they build a process whose success, failure and
 * unresponsive callbacks set ExitCode and then call one of the pass, fail or skip helpers. Those
 * helpers are where _result is written, progress is pinned to 100 and the matching package event
 * is raised, so Install and Uninstall return _result after RunProcess returns. Start-up exceptions
 * of three kinds are logged and routed to the same failure path.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// The class that handles install work for an exe package.
    /// </summary>
    public class ExePackageHandler : PackageHandler
    {
        #region Private Members

        private const int ERROR_SUCCESS = 0x0;
        private const int ERROR_SUCCESS_REBOOT_REQUIRED = 0xBC2; // 3010
        private const int ERROR_FILE_NOT_FOUND = 2;
        private const int ERROR_ACCESS_DENIED = 5;

        // percent increment updates
        private const int PROGRESS_INCREMENT = 1;
        /// <summary>
        /// The int pair drives the int Total and Progress of the handler, while the double pair
        /// feeds the counter; both describe the same 100-step scale.
        /// </summary>
        private const int TOTAL_WORK_STEPS = 100;
        private const double ProgressIncrement = 1.0;
        private const double TotalWorkSteps = 100.0;

        private const int UPDATE_INTERVAL = 500;
        /// <summary>
        /// Registry value name that HideArp writes under the package's uninstall key.
        /// </summary>
        private const string SystemComponentValue = "SystemComponent";

        /// <summary>
        /// Written only by PassInstall, PassUninstall, FailInstall and SkipInstall; the process
        /// paths of Install and Uninstall return it as their result.
        /// </summary>
        private InstallResult _result;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ExePackageHandler"/> class.
        /// </summary>
        /// <param name="package">The basic package.</param>
        public ExePackageHandler(IBasicPackage package)
        {
            Package = package;

            // init workflow
            Total = TOTAL_WORK_STEPS;
            Progress = 0;

            // init progress counter
            Counter.ProgressItem = package;
            // The counter starts at 0 of 100; OnPollInstallProcess advances it one step per poll,
            // and FinalizeProgress fills it.
            Counter.SetProgress(0, TotalWorkSteps);

            // Each result helper raises a package event through Events, so this service has to
            // resolve here.
            Events = ServiceLocator.GetService<IPackageEventing>();
        }

        #region XcmePackageHandler Members

        public IBasicPackage Package { get; private set; }
        #endregion

        #region WorkflowItem Members

        /// <summary>
        /// The checks run in order: a disabled package is skipped even if it is installed, and an
        /// installed package passes without running anything and returns Success directly.
        /// </summary>
        public override InstallResult Install()
        {
            // Package was disabled - skip install
            if (!this.Package.IsEnabled)
            {
                SkipInstall();
                return InstallResult.Skipped;
            }

            // Already installed - pass it
            if (this.Package.InstallState == PackageState.Installed)
            {
                PassInstall();
                return InstallResult.Success;
            }

            VelbeliaProcess installProcess = CreateInstallProcess();

            LogInstallStart();
            Events.OnPackageInstalling(this.Package, string.Empty);

            // IOException, VelbeliaException and Win32Exception from starting the process are
            // handled inside RunProcess and become a Failed result.
            RunProcess(installProcess);

            // HideArp checks InstallState again, so it acts only when the package reports
            // Installed after the run.
            if (this.Package.HideInARP)
            {
                HideArp();
            }
            return _result;
        }

        /// <summary>
        /// Writes SystemComponent = 1 under the package's uninstall key, which Windows uses to hide
        /// an entry from Add/Remove Programs. It returns without effect unless the package is
        /// installed, is an ExePackage with a non-empty UninstallKey, and that key exists in the
        /// registry.
        /// </summary>
        private void HideArp()
        {
            if (this.Package.InstallState != PackageState.Installed)
            {
                return;
            }
            IRegistry reg = ServiceLocator.GetService<IRegistry>();

            var pkg = Package as ExePackage;
            if(pkg == null || string.IsNullOrEmpty(pkg.UninstallKey) ||
                !reg.KeyExists(pkg.UninstallKey))
            {
                return;
            }
            reg.SetValue<int>(pkg.UninstallKey, SystemComponentValue, 1);
        }

        public override void Skip()
        {
            SkipInstall();
        }

        /// <summary>
        /// Follows the same shape as Install: a disabled package is skipped and raises the skipped
        /// event, and a package already NotInstalled passes. Otherwise the uninstall command runs;
        /// no ARP step follows it.
        /// </summary>
        public override InstallResult Uninstall()
        {
            // Package was disabled - skip uninstall
            if (!this.Package.IsEnabled)
            {
                SkipInstall();
                return InstallResult.Skipped;
            }

            // Already uninstalled - pass it
            if (this.Package.InstallState == PackageState.NotInstalled)
            {
                PassUninstall();
                return InstallResult.Success;
            }

            VelbeliaProcess uninstallProcess = CreateUninstallProcess();

            LogUninstallStart();
            Events.OnPackageUninstalling(this.Package, string.Empty);

            RunProcess(uninstallProcess);
            return _result;
        }

        /// <summary>
        /// The package Path is the executable and CommandLine supplies its arguments. Exit code
        /// 3010 is registered as acceptable, so it reaches the success callback, where PassInstall
        /// maps it to SuccessRebootRequired.
        /// </summary>
        private VelbeliaProcess CreateInstallProcess()
        {
            // Fill in process properties
            var proc = new VelbeliaProcess
            {
                FileName = this.Package.Path,
                Arguments = this.Package.CommandLine,
                DoWhenPolling = OnPollInstallProcess
            };
            // The lambdas capture proc, so ExitCode is read when a callback is invoked, not when
            // it is created.
            proc.DoWhenSucceeds = () => OnSuccess(proc.ExitCode);
            proc.DoWhenUnresponsive = () => OnFailed(proc.ExitCode);
            proc.DoWhenFails = () => OnFailed(proc.ExitCode);

            // Accept return codes
            proc.AddGoodReturnCode(ERROR_SUCCESS_REBOOT_REQUIRED);

            return proc;
        }

        /// <summary>
        /// Builds the command from the package's UninstallString, so the package must be an
        /// ExePackage or the cast throws. FileName stays empty and the whole command goes into
        /// Arguments. For example, "MsiExec.exe /x pkg" becomes "MsiExec.exe /x pkg /qn /l*v
        /// "&lt;log path&gt;"", followed by a space and the package CommandLine when it has one.
        /// </summary>
        private VelbeliaProcess CreateUninstallProcess()
        {
            // get uninstall string
            string uninstall = ((ExePackage)this.Package).UninstallString;

            // msi package? then we force logging to go in the product log directory
            if (uninstall.StartsWith("MsiExec.exe", StringComparison.InvariantCultureIgnoreCase))
            {
                uninstall += " /qn /l*v \"" + GetLogFilePath() + "\"";
            }

            string commandLine = this.Package.CommandLine;
            // A null or empty CommandLine adds nothing; otherwise it follows the MSI switches
            // after one space.
            if (!string.IsNullOrEmpty(commandLine))
            {
                uninstall += " " + commandLine;
            }

            // Fill in process properties
            var proc = new VelbeliaProcess
            {
                FileName = string.Empty,
                Arguments = uninstall,
                DoWhenPolling = OnPollInstallProcess
            };
            proc.DoWhenSucceeds = () => OnUninstallSuccess(proc.ExitCode);
            proc.DoWhenUnresponsive = () => OnFailed(proc.ExitCode);
            proc.DoWhenFails = () => OnFailed(proc.ExitCode);

            // Accept return codes
            proc.AddGoodReturnCode(ERROR_SUCCESS_REBOOT_REQUIRED);

            return proc;
        }

        /// <summary>
        /// Called by the process on each poll, where it moves the counter up by one step from its
        /// current value.
        /// </summary>
        private void OnPollInstallProcess()
        {
            // Indicate this task is in progress
            Counter.SetProgress(this.Counter.Progress+1, this.Counter.Total);
        }

        private void OnSuccess(int exitCode)
        {
            ExitCode = exitCode;

            PassInstall();
        }

        private void OnUninstallSuccess(int exitCode)
        {
            ExitCode = exitCode;

            PassUninstall();
        }

        /// <summary>
        /// Shared by the unresponsive and failed callbacks and by RunProcess. RunProcess passes -1,
        /// or the Win32 error code, when the process could not be started.
        /// </summary>
        private void OnFailed(int exitCode)
        {
            ExitCode = exitCode;

            FailInstall();
        }

        /// <summary>
        /// The name combines the executable's file name without extension and the local time to the
        /// second. For example, a Path ending in setup.exe gives
        /// ObrotroExe-setup-yyyy-MM-dd-HH-mm-ss.log with the current time filled in; VelbeliaLog
        /// supplies the final path.
        /// </summary>
        private string GetLogFilePath()
        {
            string logName = string.Format("ObrotroExe-{0}-{1}.log",
                Path.GetFileNameWithoutExtension(this.Package.Path),
                DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));

            return VelbeliaLog.Instance.ProvisionLogFile(logName);
        }

        /// <summary>
        /// Only three exception types are caught; each is logged and turned into a failure that
        /// sets Failed and raises the failed event. Any other exception propagates to the caller of
        /// Install or Uninstall.
        /// </summary>
        private void RunProcess(VelbeliaProcess proc)
        {
            try
            {
                proc.Start();
            }
            catch (System.IO.IOException ioe)
            {
                VelbeliaLog.Instance.Write(LogCategory.Error, ioe.ToString());
                OnFailed(-1);
            }
            catch (VelbeliaException me)
            {
                VelbeliaLog.Instance.Write(LogCategory.Error, me.ToString());
                OnFailed(-1);
            }
            catch (Win32Exception we)
            {
                // The Win32 error code first gets a readable hint in the log and is then reported
                // as the exit code.
                LogReturnCode(we.NativeErrorCode);
                VelbeliaLog.Instance.Write(LogCategory.Error, we.ToString());
                OnFailed(we.NativeErrorCode);
            }
        }

        /// <summary>
        /// Codes 2 and 5 produce messages naming the package path; any other code is logged with
        /// its numeric value.
        /// </summary>
        private void LogReturnCode(int exitCode)
        {
            var sbCode = new StringBuilder("Error in ExePackageHandler:");
            sbCode.AppendLine();

            switch (exitCode)
            {
                case ERROR_FILE_NOT_FOUND:
                    sbCode.Append("Check file path to package ");
                    sbCode.Append(this.Package.Path);
                    break;
                case ERROR_ACCESS_DENIED:
                    sbCode.Append("You do not have permission to execute the file ");
                    sbCode.Append(this.Package.Path);
                    break;
                default:
                    sbCode.Append("Unclassified Error Code with value ");
                    sbCode.Append(exitCode);
                    break;
            }

            VelbeliaLog.Instance.Write(LogCategory.Error, sbCode.ToString());
        }

        /// <summary>
        /// An exit code of 3010 turns success into SuccessRebootRequired, which InstallPackageTask
        /// answers by broadcasting a reboot event.
        /// </summary>
        private void PassInstall()
        {
            _result = (ExitCode == ERROR_SUCCESS_REBOOT_REQUIRED)
                ? InstallResult.SuccessRebootRequired
                : InstallResult.Success;

            FinalizeProgress();
            Events.OnPackageInstalled(this.Package, string.Empty);
        }

        private void PassUninstall()
        {
            _result = (ExitCode == ERROR_SUCCESS_REBOOT_REQUIRED)
                ? InstallResult.SuccessRebootRequired
                : InstallResult.Success;

            FinalizeProgress();
            Events.OnPackageUninstalled(this.Package, string.Empty);
        }

        private void FailInstall()
        {
            _result = InstallResult.Failed;

            FinalizeProgress();
            Events.OnPackageFailed(this.Package, string.Empty);
        }

        /// <summary>
        /// Used for disabled packages by both Install and Uninstall, and also by Skip, so all three
        /// raise the same skipped event.
        /// </summary>
        private void SkipInstall()
        {
            _result = InstallResult.Skipped;

            FinalizeProgress();
            Events.OnPackageSkipped(this.Package, string.Empty);
        }

        /// <summary>
        /// No matter what exit code, an exe task will always end at 100%.
        /// </summary>
        private void FinalizeProgress()
        {
            // Sets Progress to Total through UpdateProgress, which notifies OnProgressUpdate
            // subscribers, and separately fills the counter to 100 of 100.
            UpdateProgress(this.Total);
            Counter.SetProgress(TotalWorkSteps, TotalWorkSteps);
        }

        /// <summary>
        /// Clamps to Total; for example, 150 with Total 100 is stored as 100. Subscribers are
        /// notified only if a handler is attached.
        /// </summary>
        private void UpdateProgress(int newProgress)
        {
            Progress = newProgress;
            if (Progress > Total)
            {
                Progress = Total;
            }

            if (this.OnProgressUpdate != null)
            {
                OnProgressUpdate(this.Package.Id, Progress, Total);
            }
        }

        private void LogInstallStart()
        {
            string infoText = string.Format(CultureInfo.InvariantCulture,
                "=== Installing {0} ===\r\nPackage: {1} \r\nCommand line arguments: {2}\r\n",
                Package.Id,
                Package.Path,
                Package.CommandLine);

            VelbeliaLog.Instance.Write(LogCategory.Installer, infoText);
        }

        /// <summary>
        /// Casts to ExePackage, so it throws for any other package type.
        /// </summary>
        private void LogUninstallStart()
        {
            string infoText = string.Format(CultureInfo.InvariantCulture,
                "=== Uninstalling {0} ===\r\nUninstallString: {1} \r\n",
                Package.Id,
                ((ExePackage)Package).UninstallString);

            VelbeliaLog.Instance.Write(LogCategory.Installer, infoText);
        }
        #endregion

        #region IPackageHandler Members
        /// <summary>
        /// Reports every exe package as valid.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }
        #endregion
    }
}
