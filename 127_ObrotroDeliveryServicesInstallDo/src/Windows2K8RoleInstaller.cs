/*
 * Installs Windows server roles by running ServerManagerCmd.exe in a hidden window with "-install
 * <roles> -allsubfeatures" and waiting for it to exit. InstallServerRoles re-checks the platform
 * first, then RunServerManager builds the command line, launches the process and maps its exit
 * code. Codes 0 and 1003 count as success, while any other code or a failed launch throws. The
 * executable path is resolved once and used by both the launch and the presence check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Process = System.Diagnostics.Process;

namespace Obrotro.DeliveryServices.Install.DotNetOn2008R2
{
    public static class Windows2K8RoleInstaller
    {
        /// <summary>
        /// Expanded once when the type is initialized, so IsServerManagerPresent checks the same
        /// file that is later launched.
        /// </summary>
        private static readonly string RoleInstaller = Environment.ExpandEnvironmentVariables(@"%WINDIR%\system32\ServerManagerCmd.exe");

        private const string CommandLineFormat = "-install {0} -allsubfeatures";

        private const int Success = 0;
        /// <summary>
        /// Treated like success, so installing a role that is already present does not fail the
        /// run.
        /// </summary>
        private const int AlreadyInstalled = 1003;

        public static void InstallServerRoles(IList<string> roleNames)
        {
            if (!IsCorrectPlatform())
            {
                throw new Exception("This tool can only run on Windows Server 2008 and Windows Server 2008 R2");
            }
            RunServerManager(roleNames);
        }

        private static void RunServerManager(IList<string> roleNames)
        {
            var roles = GenerateRolesString(roleNames);
            // For the single role NET-Framework-Core this gives "-install NET-Framework-Core
            // -allsubfeatures".
            var commandLineArgs = string.Format(CultureInfo.InvariantCulture, CommandLineFormat, roles);
            var exitCode = StartHiddenProcessAndWaitForExitCode(RoleInstaller, commandLineArgs);

            if (!IsSuccessOrSkipped(exitCode))
            {
                throw new Exception("Failed to install roles.");
            }
        }

        static int StartHiddenProcessAndWaitForExitCode(string filename, string arguments)
        {
            Process executingProcess = StartHiddenProcess(filename, arguments);
            // Blocks with no timeout, and ExitCode can only be read after the process has exited.
            executingProcess.WaitForExit();

            return executingProcess.ExitCode;
        }

        static Process StartHiddenProcess(string filename, string arguments)
        {
            var startInfo = new ProcessStartInfo(filename, arguments)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
            };

            var process = Process.Start(startInfo);
            // Process.Start can return null when no new process is started, so that case is turned
            // into an exception.
            if (process == null) throw new Exception("Could not start the process: " + filename);

            return process;
        }

        private static string GenerateRolesString(IList<string> roleNames)
        {
            var params2K8 = new string[roleNames.Count];
            for (var count = 0; count < roleNames.Count; count++)
            {
                params2K8[count] = roleNames[count];
            }

            // Separates the names with single spaces, and an empty list yields an empty string.
            return string.Join(" ", params2K8);
        }

        private static bool IsSuccessOrSkipped(int exitCode)
        {
            if (exitCode == Success)
            {
                Trace.WriteLine("Installed");
                return true;
            }
            if (exitCode == AlreadyInstalled)
            {
                Trace.WriteLine("Already Installed");
                return true;
            }
            Trace.WriteLine("Error, unexpected return code: " + exitCode);
            return false;
        }

        static bool IsCorrectPlatform()
        {
            return IsServerManagerPresent() && Utils.WindowsVersionDetection.IsWindowsServer2008R2();
        }

        public static bool IsServerManagerPresent()
        {
            return File.Exists(RoleInstaller);
        }
    }
}
