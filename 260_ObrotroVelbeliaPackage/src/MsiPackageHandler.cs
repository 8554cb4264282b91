/*
 * Runs one Windows Installer package through an installer provider and turns the provider's exit
 * code into an install result. The constructor wires the provider's events to this handler and
 * creates a progress filter that shares the handler's counter. Install and Uninstall first check
 * the package state, then enable logging and run the provider, and they turn logging off again in
 * a finally block. The pass, skip and fail helpers set the shared _result field, fill the progress
 * counter and raise the matching event, and both public methods return that field. While a run is
 * in progress, provider callbacks feed status text, progress and log lines.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Globalization;
using System.IO;

using Obrotro.Velbelia.Common;
using Obrotro.WindowsInstaller;

namespace Obrotro.Velbelia.Package
{
    public class MsiPackageHandler : PackageHandler
    {
        #region ExitCode Return Values
        /// <summary>
        /// These are compared against ExitCode. Codes 0 and 3010 are treated as success, and 3010
        /// maps to a reboot-required result.
        /// </summary>
        private const int ERROR_SUCCESS = 0;
        private const int ERROR_FILE_NOT_FOUND = 2;
        private const int ERROR_ACCESS_DENIED = 5;
        private const int ERROR_INSTALL_USEREXIT = 1602;
        private const int ERROR_INSTALL_FAILURE = 1603;
        private const int ERROR_SUCCESS_REBOOT_REQUIRED = 3010;
        #endregion

        /// <summary>
        /// Constructor requires a Obrotro.Velbelia.Common.IBasicPackage
        /// </summary>
        /// <param name="package">The msi data required to install the application.</param>
        public MsiPackageHandler(IBasicPackage package)
        {
            // Counter is inherited, and pointing it at the package ties its progress reports to
            // this package.
            Package = package;
            Counter.ProgressItem = package;
            // Assigning through the property rather than the field makes SetupMsiHandlers
            // subscribe this handler to the new provider's events.
            Installer = new MsiProvider();
            _progressFilter = new MsiProgressFilter();
            // The filter shares this handler's counter, so provider progress lands in the same
            // counter that the pass and fail helpers later fill to its total.
            _progressFilter.Counter = Counter;
        }

        /// <summary>
        /// gets the current package
        /// </summary>
        public IBasicPackage Package { get; private set; }

        /// <summary>
        /// Gets or sets the install service
        /// </summary>
        public IMsiProvider Installer
        {
            get
            {
                return _installer;
            }
            set
            {
                // Unsubscribing from the old provider first keeps it from calling into this
                // handler after it is replaced. Both helpers return early on null, so setting or
                // replacing a null provider is allowed.
                TearDownMsiHandlers();
                _installer = value;
                SetupMsiHandlers();
            }
        }

        #region private members
        private IMsiProvider _installer;
        private MsiProgressFilter _progressFilter;
        /// <summary>
        /// Holds the outcome set by the last pass, skip or fail helper. Install and Uninstall
        /// return it after the try block, so every path through the try must call one of those
        /// helpers.
        /// </summary>
        InstallResult _result;
        #endregion
        
        /// <summary>
        /// Installs the currently loaded MSI.
        /// </summary>
        public override InstallResult Install()
        {
            // A disabled package is reported as skipped, and nothing is run or logged.
            if (!Package.IsEnabled)
            {
                SkipInstall();
                return InstallResult.Skipped;
            }

            // An already installed package counts as success without running the installer.
            // PassInstall still reads ExitCode, so the result follows whatever ExitCode holds at
            // this point.
            if (Package.InstallState == PackageState.Installed)
            {
                PassInstall();
                return InstallResult.Success;
            }

            // A missing file is reported with exit code 2 before any log file is provisioned or
            // any installing event is raised.
            if (!PackagePathIsValid())
            {
                ExitCode = ERROR_FILE_NOT_FOUND;
                FailInstall();
                return InstallResult.Failed;
            }

            try
            {
                // resolve the path

                string packagePath = Path.GetFullPath(Package.Path);
                string commandLine = BuildCommandLine();
                // Logging is enabled before the installing event and the install call, so the
                // whole run goes into the per-package log. The finally block turns it off on every
                // exit from the try.
                Installer.EnableLog(GetLogFilePath(), GetInstallLogMode(), GetInstallLogAttributes());
                Events.OnPackageInstalling(Package, string.Empty);
                ExitCode = Installer.InstallProductEx(packagePath, commandLine);

                // Even a success code fails the package if the package reports itself as broken
                // afterwards. Example: exit code 0 together with a Broken state still goes to
                // FailInstall.
                if ((ExitCode != ERROR_SUCCESS && ExitCode != ERROR_SUCCESS_REBOOT_REQUIRED) || Package.InstallState == PackageState.Broken)
                {
                    // if installing didn't work, there's no point in continuing.
                    FailInstall();
                }
                else
                {
                    PassInstall();
                }
            }
            catch (Win32Exception e)
            {
                // A Win32Exception that carries 0 or 3010 is still treated as a pass. The result
                // therefore depends on the native code, not on the fact that an exception was
                // thrown.
                ExitCode = e.NativeErrorCode;
                if (ExitCode == ERROR_SUCCESS || ExitCode == ERROR_SUCCESS_REBOOT_REQUIRED)
                {
                    PassInstall();
                }
                else
                {
                    FailInstall("Installation of '{0}' failed with error code {1}. {2}", Package.Path, e.NativeErrorCode, e.Message);
                }
            }
            catch (Exception e)
            {
                // Any other exception is reported as a failure with exit code -1 and then
                // rethrown, so callers see the exception instead of a returned result. The finally
                // block still disables logging.
                ExitCode = -1;
                FailInstall("Unexpected {0} occured during installation of {1}. {2}", e.GetType().Name, Package.Path, e.Message);
                throw;
            }
            finally
            {
                Installer.DisableLog();
            }

            return _result;
        }

        private string BuildCommandLine()
        {
            // REBOOT=ReallySuppress is the Windows Installer property that stops the package from
            // restarting the machine itself, so a needed reboot shows up as exit code 3010
            // instead. Example: the command line "A=1" becomes "A=1 REBOOT=ReallySuppress".
            string commandLine = Package.CommandLine + " REBOOT=ReallySuppress";
            if (Package.HideInARP)
            {
                // ARPSYSTEMCOMPONENT=1 is the Windows Installer property that hides the product
                // from the Add/Remove Programs list.
                commandLine += " ARPSYSTEMCOMPONENT=1";
            }
            return commandLine;
        }

        private string BuildUninstallCommandLine()
        {
            // Uninstall gets the same reboot suppression but never the hiding property.
            return Package.CommandLine + " REBOOT=ReallySuppress";
        }

        public override InstallResult Uninstall()
        {
            if (!Package.IsEnabled)
            {
                SkipInstall();
                return InstallResult.Skipped;
            }

            // Nothing needs to be removed, so the uninstall passes at once.
            if (Package.InstallState == PackageState.NotInstalled)
            {
                PassUninstall();
                return InstallResult.Success;
            }

            try
            {
                // The cast requires the package behind this handler to be an MsiPackage. Any other
                // type throws InvalidCastException, which the general catch below reports and
                // rethrows.
                string productCode = ((MsiPackage)Package).ProductCode;

                string commandLine = BuildUninstallCommandLine();
                Installer.EnableLog(GetLogFilePath(), GetInstallLogMode(), GetInstallLogAttributes());
                Events.OnPackageUninstalling(Package, String.Empty);
                // Setting the product to the Absent state removes it. No return code is read here,
                // so only an exception can turn this into a failure, and a normal return records
                // exit code 0.
                Installer.ConfigureProduct(productCode, InstallLevel.Maximum, InstallState.Absent, commandLine);
                ExitCode = ERROR_SUCCESS;
                PassUninstall();
            }
            catch (Win32Exception exn)
            {
                ExitCode = exn.NativeErrorCode;
                if (ExitCode == ERROR_SUCCESS || ExitCode == ERROR_SUCCESS_REBOOT_REQUIRED)
                {
                    PassUninstall();
                }
                else
                {
                    // Uninstall failures go through the same fail helper as installs, so they set
                    // a Failed result and raise the package-failed event.
                    FailInstall("Uninstallation of {0} failed with error code {1}. {2}", Package.Id, ExitCode, exn.Message);
                }
            }
            catch (Exception e)
            {
                ExitCode = -1;
                FailInstall("Unexpected {0} occured during installation of {1}. {2}", e.GetType().Name, Package.Path, e.Message);
                throw;
            }
            finally
            {
                Installer.DisableLog();
            }

            return _result;
        }

        private string GetLogFilePath()
        {
            // The timestamp has one-second resolution, so two runs of the same package within one
            // second produce the same name; Append logging then adds to that file instead of
            // replacing it. Example: "ObrotroMsi-app-2024-01-31-09-05-07.log".
            string logFilename = string.Format("ObrotroMsi-{0}-{1}.log", Path.GetFileNameWithoutExtension(Package.Path), DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
            // The returned path is the file that EnableLog writes to for this run.
            return VelbeliaLog.Instance.ProvisionLogFile(logFilename);
        }

        private InstallLogMode GetInstallLogMode()
        {
            // Turns on nearly every message category, including verbose output and property dumps,
            // so each run's log holds full detail.
            const InstallLogMode LoggingMode = InstallLogMode.FatalExit |
                                               InstallLogMode.Error | 
                                               InstallLogMode.Warning | 
                                               InstallLogMode.User |
                                               InstallLogMode.ActionStart | 
                                               InstallLogMode.ActionData | 
                                               InstallLogMode.Info | 
                                               InstallLogMode.Verbose |
                                               InstallLogMode.OutOfDiskSpace | 
                                               InstallLogMode.Property;
            return LoggingMode;
        }

        private InstallLogAttributes GetInstallLogAttributes()
        {
            const InstallLogAttributes logflags = InstallLogAttributes.Append;
            return logflags;
        }

        public override void Skip()
        {
            SkipInstall();
        }
        public override bool Validate()
        {
            return true;
        }

        private void PassInstall()
        {
            // ExitCode must be set before this call. Example: 3010 gives SuccessRebootRequired and
            // 0 gives Success.
            _result = ExitCode == ERROR_SUCCESS_REBOOT_REQUIRED ? InstallResult.SuccessRebootRequired : InstallResult.Success;
            // Filling the counter to its total marks this package's progress as complete, however
            // the run ended.
            Counter.SetProgress(Counter.Total, Counter.Total);
            Events.OnPackageInstalled(Package, string.Empty);
        }

        private void PassUninstall()
        {
            _result = ExitCode == ERROR_SUCCESS_REBOOT_REQUIRED ? InstallResult.SuccessRebootRequired : InstallResult.Success;
            Counter.SetProgress(Counter.Total, Counter.Total);
            Events.OnPackageUninstalled(Package, string.Empty);
        }

        private void SkipInstall()
        {
            // A skip leaves ExitCode unchanged.
            _result = InstallResult.Skipped;
            Counter.SetProgress(Counter.Total, Counter.Total);
            Events.OnPackageSkipped(Package, string.Empty);
        }

        private void FailInstall()
        {
            FailInstall("Installation of '{0}' failed.", Package.Path);
        }

        private void FailInstall(string message, params object[] args)
        {
            _result = InstallResult.Failed;
            Counter.SetProgress(Counter.Total, Counter.Total);
            // The message goes to the error log and is also passed, unformatted and with its
            // arguments, to the failed event.
            VelbeliaLog.Instance.Write(LogCategory.Error, message, args);
            Events.OnPackageFailed(Package, message, args);
        }

        private bool PackagePathIsValid()
        {
            string file = Path.GetFullPath(Package.Path);
            // A relative path is resolved against the process's current directory before the
            // existence check.
            if (!File.Exists(file))
            {
                string errorInfo = string.Format(CultureInfo.InvariantCulture, "Failed to find package at path specified: {0}", file);
                VelbeliaLog.Instance.Write(LogCategory.Error, errorInfo);
                return false;
            }
            return true;
        }

        #region msi event handling and status updates
        void SetupMsiHandlers()
        {
            if(null == _installer)
            {
                return;
            }
            // Each subscription added here has a matching removal in TearDownMsiHandlers. Keeping
            // the two lists equal prevents duplicate handlers after the provider is swapped.
            _installer.Progress += mp_Progress;
            _installer.Information += mp_Information;
            _installer.Initialize += mp_Initialize;
            _installer.Terminate += mp_Terminate;
            _installer.MessageBox += mp_MessageBox;
            _installer.ActionData += mp_ActionData;
            _installer.ActionStart += mp_ActionStart;
        }

        void TearDownMsiHandlers()
        {
            if (null == _installer)
            {
                return;
            }
            _installer.Progress -= mp_Progress;
            _installer.Information -= mp_Information;
            _installer.Initialize -= mp_Initialize;
            _installer.Terminate -= mp_Terminate;
            _installer.MessageBox -= mp_MessageBox;
            _installer.ActionData -= mp_ActionData;
            _installer.ActionStart -= mp_ActionStart;
        }

        void mp_ActionStart(object sender, InstallerActionStartEventArgs e)
        {
            StringBuilder statusText = new StringBuilder();
            statusText.Append(e.Description);
            // The status text goes to any subscriber, keyed by package id, and is also stored on
            // the counter.
            if (null != OnStatusTextUpdate)
            {
                OnStatusTextUpdate(Package.Id, statusText.ToString());
            }
            Counter.StatusText = statusText.ToString();
        }

        void mp_ActionData(object sender, InstallerActionDataEventArgs e)
        {
        }

        void mp_MessageBox(object sender, InstallerMessageBoxEventArgs e)
        {
            VelbeliaLog.Instance.Write(LogCategory.Log, "Windows Installer Message Box [{0}]: {1}", e.Icon.ToString(), e.Text);
            // Any message box other than an informational one, or one with no icon, raises a
            // package-failed event. It does not change _result, so the returned result still comes
            // from the exit code.
            if (e.Icon != InstallMessageBoxIcon.Information && e.Icon != InstallMessageBoxIcon.None)
            {
                Events.OnPackageFailed(Package, e.Text);
            }
        }

        void mp_Information(object sender, InstallerInformationEventArgs e)
        {
        }

        void mp_Initialize(object sender, InstallerEventArgs e)
        {
            string msiname = Path.GetFileName(Package.Path);
            string fullpath = Path.GetFullPath(Package.Path);
            // This logs the package's own command line, not the one with the reboot and hiding
            // properties appended.
            string startmsg = string.Format(CultureInfo.InvariantCulture, "=== Installing {0} ===\r\nPackage: {1} \r\nCommand line arguments: {2}\r\n", msiname, fullpath, Package.CommandLine);
            VelbeliaLog.Instance.Write(LogCategory.Log, startmsg);
        }

        /// <summary>
        /// Raw value and total from the provider go through the filter rather than straight to the
        /// counter.
        /// </summary>
        void mp_Progress(object sender, InstallerProgressEventArgs e)
        {
            // get the tick amout from the value and the total.
            _progressFilter.SetProgress(e.Value, e.Total);
        }

        void mp_Terminate(object sender, InstallerEventArgs e)
        {
            string msiname = Path.GetFileName(Package.Path);
            // This exit line is written whenever the provider reports termination, whatever the
            // outcome.
            VelbeliaLog.Instance.Write(LogCategory.Log, "=== " + msiname + " Installation exited. ===");
        }
        #endregion
    }
}
