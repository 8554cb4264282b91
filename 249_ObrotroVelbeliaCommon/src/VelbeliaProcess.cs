using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.IO;

namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// A system process.
    /// </summary>
    public class VelbeliaProcess
    {
        /// <summary>
        /// Milliseconds between polls of a synchronous process.
        /// </summary>
        private const int UPDATE_INTERVAL = 500;

        /// <summary>
        /// Empty initializer
        /// </summary>
        public VelbeliaProcess()
        {
            // By default Start waits for exit and checks the exit code.
            ReturnType = ProcessReturnType.SyncCheck;
        }

        /// <summary>
        /// Filepath to the executable file that is to be launched.
        /// </summary>
        public String FileName { get; set; }

        /// <summary>
        /// Command-line arguments passed to the file when launched.
        /// </summary>
        public string Arguments { get; set; }

        /// <summary>
        /// True to start the process without creating a new window.
        /// </summary>
        public bool CreateNoWindow { get; set; }

        /// <summary>
        /// The type of return type (synchronous or asynchronous)
        /// </summary>
        public ProcessReturnType ReturnType { get; set; }

        /// <summary>
        /// Delegate to call on each polling interval while the process is responding.
        /// </summary>
        /// <remarks>Only used if the return type is synchronous.</remarks>
        public Action DoWhenPolling { get; set; }

        /// <summary>
        /// Delegate to call if the process becomes unresponsive.
        /// </summary>
        public Action DoWhenUnresponsive { get; set; }

        /// <summary>
        /// Delegate to call if the process returns a non-zero exit code.
        /// </summary>
        /// <remarks>Only used if SyncCheck is the return type.</remarks>
        public Action DoWhenFails { get; set; }

        /// <summary>
        /// Delegate to call if the process executes successfully.
        /// </summary>
        /// <remarks>Only used if SyncCheck is the return type.</remarks>
        public Action DoWhenSucceeds { get; set; }

        /// <summary>
        /// Process exit code returned by the process.
        /// </summary>
        /// <remarks>Only used if SyncCheck is the return type.</remarks>
        public int ExitCode { get; set; }

        /// <summary>
        /// Zero always counts as success. AddGoodReturnCode can only add codes to this list.
        /// </summary>
        List<int> _allowedReturnCodes = new List<int>() { 0 };

        /// <summary>
        /// Launches and monitors a process
        /// </summary>
        public void Start()
        {

            NativeProcess process = new NativeProcess();
            process.StartInfo = CreateStartInfo();
            process.Start();

            using (process)
            {

                // Asynchronous types skip polling, and the process object is disposed while the
                // program keeps running.
                if (Synchronous()) Poll(process);
                // Only SyncCheck reads the exit code and runs the fail or succeed callbacks.
                CheckReturnCode(process);

            }

        }

        /// <summary>
        /// Adds a return code to the list of return codes.  All error codes must be added before calling Start
        /// </summary>
        /// <param name="retCode">The return type that denotes success.</param>
        public void AddGoodReturnCode(int retCode)
        {
            _allowedReturnCodes.Add(retCode);
        }

        /// <summary>
        /// Creates a new ProcessStartInfo with the current info
        /// </summary>
        /// <returns>A new ProcessStartInfo with current information</returns>
        private ProcessStartInfo CreateStartInfo()
        {

            // An empty name skips the existence check and is passed on to the start info as is.
            if (!string.IsNullOrEmpty(FileName))
            {
                ValidateFileName();
            }

            return new ProcessStartInfo()
            {
                FileName           = this.FileName,
                Arguments          = this.Arguments,
                CreateNoWindow     = this.CreateNoWindow,
                WindowStyle        = ProcessWindowStyle.Hidden,
            };

        }

        /// <summary>
        /// Validates the FileName.  Throws an exception if the file is not found.
        /// </summary>
        /// <exception cref="VelbeliaException">Thrown if the file name cannot be found.</exception>
        private void ValidateFileName()
        {
            // A relative name is checked against the current directory, not against PATH.
            if (!File.Exists(FileName))
            {
                StringBuilder message = new StringBuilder("VelbeliaProcess: attempting to execute a file that does not exist.");
                message.AppendLine();
                message.Append("Non-existent filename:");
                message.Append(FileName);

                throw new VelbeliaException(message.ToString());
            }
        }

        /// <summary>
        /// Polls the process
        /// </summary>
        /// <param name="process">The process to poll</param>
        private void Poll(NativeProcess process)
        {

            // DoWhenPolling runs once before the first wait, then after each interval of up to
            // UPDATE_INTERVAL while the process keeps running.
            do
            {

                if (!process.HasExited)
                {

                    if (process.Responding)
                    {
                        if (DoWhenPolling != null)
                            DoWhenPolling();
                    }
                    else
                    {
                        // An unresponsive process ends polling after a single callback. The
                        // process is not stopped here.
                        if (DoWhenUnresponsive != null)
                            DoWhenUnresponsive();
                        return;
                    }

                }
                else
                {
                    return;
                }

            } while (!process.WaitForExit(UPDATE_INTERVAL));
        }



        /// <summary>
        /// True if the process needs to be run synchronously.
        /// </summary>
        /// <returns>True if the process needs to be run synchronously.</returns>
        private bool Synchronous()
        {
            // SyncIgnore waits for the process but never looks at its exit code.
            return ReturnType == ProcessReturnType.SyncCheck || ReturnType == ProcessReturnType.SyncIgnore;
        }

        /// <summary>
        /// Checks the return code of the process.
        /// </summary>
        /// <param name="process">The process to check the return code of.</param>
        private void CheckReturnCode(NativeProcess process)
        {

            if (ShouldCheckReturnCode())
            {
                ExitCode = process.ExitCode;

                // Both callbacks are optional. With none set, a disallowed code shows only in
                // ExitCode.
                if (!ReturnCodeIsAllowed(ExitCode))
                {
                    if (DoWhenFails != null)
                    {
                        DoWhenFails();
                    }
                        
                }
                else if (DoWhenSucceeds != null)
                {
                    DoWhenSucceeds();
                }
            }
        }

        /// <summary>
        /// Checks to see if the return code should be checked.
        /// </summary>
        /// <returns>True if the return code should be checked.</returns>
        private bool ShouldCheckReturnCode()
        {
            return ReturnType == ProcessReturnType.SyncCheck;
        }

        /// <summary>
        /// Returns true if the return value is allowed.
        /// </summary>
        /// <param name="retCode">The return code to check.</param>
        /// <returns>True if a return code is one of the process's return codes.</returns>
        private bool ReturnCodeIsAllowed(int retCode)
        {
            return _allowedReturnCodes.Contains(retCode);
        }
    }
}
