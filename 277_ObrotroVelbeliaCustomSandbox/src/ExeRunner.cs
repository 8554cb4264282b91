using System;
using System.Text;
using System.Security.Principal;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.ComponentModel;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.CustomSandbox
{
    /// <summary>
    /// -----------------------------------------------------------------------------
    /// Project: ExeRunner
    /// Module: ExeRunner
    ///
    /// This class handles the running of a specified EXE.
    /// </summary>
    /// -----------------------------------------------------------------------------
    public class ExeRunner: MarshalByRefObject
    {
        /// <summary>
        /// By default the runner waits for the process and checks its exit code.
        /// </summary>
        public ExeRunner()
        {
            // Without this default a new runner would be AsyncIgnore, the enum's first value, and
            // exit codes would go unchecked.
            ReturnType = ReturnType.SyncCheck;  // default return type
        }

        /// <summary>
        /// Launch the process
        /// </summary>
        public void Start()
        {
            ProcessStartInfo psi = new ProcessStartInfo();

            // Checked up front so a missing executable reports its path in a VelbeliaException rather
            // than a generic launch failure.
            if (!File.Exists(FileName))
            {
                StringBuilder sb = new StringBuilder("ExeRunner::Start() attempting to execute a file that does not exist.");
                sb.AppendLine();  sb.Append("Non-existent filename:");  sb.Append(FileName);
                throw new VelbeliaException(sb.ToString());
            }

            psi.FileName = FileName;
            psi.Arguments = Arguments;
            psi.WindowStyle = Silent ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal;
            // Hidden window style alone does not suppress a console window, so both settings
            // follow Silent.
            psi.CreateNoWindow = Silent;
            NativeProcess np = new NativeProcess();
            np.StartInfo = psi;
            np.Start();

            // AsyncIgnore returns right after launch and never reads the exit code, so the caller
            // keeps running alongside the process.
            if (ReturnType == ReturnType.SyncCheck || ReturnType == ReturnType.SyncIgnore)
            {
                np.WaitForExit();
            }

            // Only reached after WaitForExit, because ExitCode is not available while the process
            // is still running.
            if ((ReturnType == ReturnType.SyncCheck) && (np.ExitCode != 0))
            {
                var errorMessage = string.Format(CultureInfo.InvariantCulture, 
                                        "'{0}' exited with error code {1}.",
                                        np.StartInfo.FileName,
                                        np.ExitCode);
                // The exit code is also wrapped as a Win32 error so the inner exception carries a
                // system message for it; this only reads well when the program returns Win32 error
                // numbers.
                var processException = new VelbeliaExeRunnerException(errorMessage, new Win32Exception(np.ExitCode));
                processException.ProcessExitCode = np.ExitCode;
                 throw processException;
            }
        }

        /// <summary>
        /// The absolute filename of the executable to be run in a sandbox.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Arguments for the executable.
        /// </summary>
        public string Arguments { get; set; }

        /// <summary>
        /// Silently indicates a hidden window is to be used.
        /// </summary>
        public bool Silent { get; set; }

        /// <summary>
        /// Indicates if the executable is async or synchornous to the original App Domain thread.
        /// The original App Domain thread specifies the execution of this application.
        /// </summary>
        public ReturnType ReturnType { get; set; }
    }
}
