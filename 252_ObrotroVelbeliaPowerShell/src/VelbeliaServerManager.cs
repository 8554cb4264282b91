using System;
using System.Management.Automation;
using System.Text;
using Obrotro.Velbelia.Common;
using Microsoft.Win32;

namespace Obrotro.Velbelia.PowerShell
{
    /// <summary>
    /// Uses VelbeliaPowerShell to manage server role and feature installation through use of Powershell's ServerManager module.
    /// </summary>
    public class VelbeliaServerManager : IVelbeliaServerManager
    {
        const string ControlProductOptionsKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\ProductOptions";
        const string ProductTypeValue = @"ProductType";


        /// <summary>
        /// This is true only on Windows version 6.1 or higher, and only when the registry reports a
        /// server product type.
        /// </summary>
        protected bool RunningOnR2 { get; set; }
        IVelbeliaPowerShell _shell;


        /// <summary>
        /// Gets or sets a method to handle progress change notifications.
        /// </summary>
        public Action<double, double, string> ProgressChanged { get; set; }


        /// <summary>
        /// Gets a flag that is set to true if a reboot is pending after installing a particular server role or feature. Feature and role installations _can_ support this.
        /// </summary>
        public bool RebootPending { get; private set; }


        /// <summary>
        /// Creates a new instance of VelbeliaServerManager on the given shell.
        /// </summary>
        /// <param name="shell">The VelbeliaPowerShell instance to run cmdlets on.</param>
        public VelbeliaServerManager(IVelbeliaPowerShell shell)
        {
            // Windows 2008 R2 server manager PowerShell support here.
            this.RunningOnR2 = (VersionIs61OrHigher() && IsServer());

            _shell = shell;
            // The handler is attached with +=. Dispose removes it by constructing a new delegate
            // for the same method, which delegate equality matches.
            _shell.ProgressChanged += new Action<int, string>(ShellProgress);

            if (RunningOnR2)
            {
                VelbeliaLog.Instance.Write(LogCategory.Debug, "VelbeliaServerManager detected Windows 2008 R2 or higher.");

                // The ServerManager module has to be loaded into the shared runspace before
                // Get-WindowsFeature and Add-WindowsFeature can be used.
                VelbeliaPSResult results = _shell.Command("Import-Module").With("Name", "ServerManager").Execute();

                if (!results.Success)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(this.GetType().Name);
                    sb.AppendLine(" : an error occured while importing the PowerShell ServerManager module.");

                    foreach (var line in results.Error)
                    {
                        sb.AppendLine(line.ToString());
                    }

                    // If the import fails, construction fails and no manager instance is ever
                    // returned.
                    throw new VelbeliaException(sb.ToString(), results.ThrownException);
                }
            }
            else
            {
                VelbeliaLog.Instance.Write(LogCategory.Debug, "VelbeliaServerManager did not detect at least Windows 2008 R2. Some features may not function as expected.");
            }
        }


        /// <summary>
        /// Tests for whether or not the given feature(s) are installed..
        /// </summary>
        /// <param name="featureName">One or more names of features to check for.</param>
        /// <returns>True if all features are installed; false otherwise.</returns>
        public bool FeatureIsInstalled(string[] featureName)
        {
            // On a system that is not supported, this returns false rather than throwing.
            if (!RunningOnR2)
            {
                VelbeliaLog.Instance.Write(LogCategory.Debug, "Cannot detect installed Windows features. VelbeliaServerManager is only supported on Windows 2008 R2.");
                return false;
            }

            VelbeliaPSResult results = _shell.Command("Get-WindowsFeature").With("Name", featureName).Execute();
            // If no objects come back, for example when no names match, the result stays false.
            bool installStatus = false;

            LogDetectionResult(results);

            if (results.Success)
            {
                foreach (VelbeliaPSObject obj in results.Output)
                {
                    // A missing or non-boolean Installed property reads as false, which makes the
                    // whole check false.
                    if (!obj.Get<bool>("Installed"))
                    {
                        installStatus = false;
                        break;
                    }

                    installStatus = true;
                }
            }

            return installStatus;
        }


        /// <summary>
        /// Attempts to install a feature or set of features using a PowerShell cmdlet, if the given feature is not already installed.
        /// </summary>
        /// <param name="featureName">The feature(s) to install.</param>
        /// <returns>True if the installation was successful; false otherwise.</returns>
        public bool InstallFeature(string[] featureName)
        {
            if (!RunningOnR2)
            {
                VelbeliaLog.Instance.Write(LogCategory.Debug, "Cannot install Windows features. VelbeliaServerManager is only supported on Windows 2008 R2.");
                return false;
            }

            // Skipping the install when everything is already present leaves RebootPending
            // unchanged, and still reports 100% progress.
            if (FeatureIsInstalled(featureName))
            {
                ShellProgress(100, "");
                return true;
            }

            bool success = false;
            // Only features returned by Get-WindowsFeature are piped on to Add-WindowsFeature.
            VelbeliaPSResult ret = _shell.Command("Get-WindowsFeature").With("Name", featureName).PipeTo("Add-WindowsFeature").Execute();

            LogInstallResult(featureName, ret);

            if (ret.Success && ret.Output != null && ret.Output.Count > 0)
            {
                // Only the first output object is read, so Success and RestartNeeded describe that
                // one result.
                success = ret.Output[0].Get<bool>("Success");
                // This is a string comparison, so only the exact text "Yes" sets the flag.
                RebootPending = (ret.Output[0].Get("RestartNeeded") == "Yes");
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(this.GetType().Name);
                sb.AppendLine(" : installation encountered the following errors...");

                foreach (object msg in ret.Error)
                {
                    sb.AppendLine("\t" + msg.ToString());
                }

                VelbeliaLog.Instance.Write(sb.ToString());
            }

            return success;
        }


        /// <summary>
        /// Destroys the current instance of the VelbeliaServerManager and frees any resources used by it.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }


        protected virtual void Dispose(bool disposeMode)
        {
            // The handler must be removed before the shell is disposed, so that the shell no
            // longer refers back to this instance.
            _shell.ProgressChanged -= new Action<int, string>(ShellProgress);
            _shell.Dispose();
            _shell = null;
        }


        /// <summary>
        /// Checks to see if the OS is Windows 2008 R2 or higher.
        /// </summary>
        /// <returns>True if the OS version is 6.1 or higher.</returns>
        private bool VersionIs61OrHigher()
        {
            // Major 6 with minor 1 or above passes, and so does any major above 6. For example,
            // 6.0 fails and 6.2 passes.
            return ((Environment.OSVersion.Version.Major > 6) ||
                    (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 1));
        }


        /// <summary>
        /// Checks if the OS is a Windows Server OS.
        /// </summary>
        /// <returns>True if the OS is a server.</returns>
        private bool IsServer()
        {
            // If no registry service is registered, the OS is treated as not being a server.
            IRegistry registry = ServiceLocator.GetService<IRegistry>();

            if (registry != null)
            {
                string value = (string)registry.GetValue(ControlProductOptionsKey, ProductTypeValue, string.Empty);

                if (!string.IsNullOrEmpty(value))
                {
                    // The comparison is case-sensitive. Any other product type, including an empty
                    // one, counts as not a server.
                    return (value.Equals("ServerNT") || value.Equals("LanmanNT"));
                }
            }

            return false;
        }


        /// <summary>
        /// Handles progress changes from VelbeliaPowerShell/VelbeliaPowerShellHost.
        /// </summary>
        /// <param name="percentDone">The percentage of the operation that is complete.</param>
        /// <param name="status">The description of the current activity.</param>
        private void ShellProgress(int percentDone, string status)
        {
            if (ProgressChanged != null)
            {
                // The maximum is always 100, so percentDone is reported against a fixed range of 0
                // to 100.
                ProgressChanged(percentDone, 100, status);
            }
        }


        #region Logging


        /// <summary>
        /// Logs the result of a windows feature detection.
        /// </summary>
        /// <param name="result">The result of the detection.</param>
        private void LogDetectionResult(VelbeliaPSResult result)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Detecting installed Windows roles & features...");

            // If the command failed, Output is empty and only the header line is logged.
            foreach (VelbeliaPSObject obj in result.Output)
            {
                sb.AppendLine("\t\tName: " + obj.Get("Name") + "\tInstalled: " + obj.Get("Installed"));
            }

            VelbeliaLog.Instance.Write(LogCategory.Debug, sb.ToString());
        }


        /// <summary>
        /// Logs the result of a windows feature installation.
        /// </summary>
        /// <param name="featureName">The name of the feature that was installed.</param>
        /// <param name="result">The result of the installation.</param>
        private void LogInstallResult(string[] featureName, VelbeliaPSResult result)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(this.GetType().Name + " : installation complete.");
            sb.AppendLine("\tFeatures attempted: ");

            foreach (string feature in featureName)
            {
                sb.AppendLine("\t\tName: " + feature);
            }

            sb.AppendLine("\tOutput: ");

            foreach (VelbeliaPSObject ps in result.Output)
            {
                sb.AppendLine("\t\tSuccess: " + ps.Get("Success"));
                sb.AppendLine("\t\tRestartNeeeded: " + ps.Get("RestartNeeded"));
                sb.AppendLine("\t\tExitCode: " + ps.Get("ExitCode"));
            }

            VelbeliaLog.Instance.Write(LogCategory.Debug, sb.ToString());
        }
        #endregion
    }
}
