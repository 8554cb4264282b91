/*
 * Starts and tracks a Win32 process through CreateProcess, reading only the file name, arguments,
 * window style and CreateNoWindow from a ProcessStartInfo. Start builds the startup info, creation
 * flags and quoted command line, and keeps the returned process and thread handles in _procInfo.
 * WaitForExit and Kill then act on that process handle and update ExitCode and HasExited, and
 * Dispose closes both handles. Win32 failures are turned into .NET exceptions by
 * ThrowLastWin32Error.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;
using System.Globalization;
using System.ComponentModel;

namespace Obrotro.Velbelia.Common
{
    public class NativeProcess : IDisposable
    {
        // 
        // Do not use these win32 error codes directly in ThrowLastWin32Error
        // because they are the errors codes the framework uses to throw specific
        // exceptions
        //
        private enum CommonErrors
        {
            FileNotFound = 0x2,
            PathNotFound = 0x3,
            AccessDenied = 0x5
        }

        NativeMethods.STARTUPINFO _startupInfo;
        NativeMethods.PROCESS_INFORMATION _procInfo;
        uint _creationFlags;
        /// <summary>
        /// This flag is set before CreateProcess runs, so a second Start call returns at once even
        /// if the first one threw.
        /// </summary>
        bool _started;

        public NativeProcess()
        {
            StartInfo = new ProcessStartInfo();
        }

        public int ExitCode { get; private set; }
        public bool HasExited { get; private set; }
        public bool Responding { get; private set; }
        public ProcessStartInfo StartInfo { get; set; }

        public void Kill()
        {
            if (!NativeMethods.TerminateProcess(_procInfo.hProcess, 0xffff))
            {
                ThrowLastWin32Error("Failed to terminate the process.");
            }

            // TerminateProcess gives the process exit code 0xffff, but this object reports -1 and
            // marks itself exited. Later WaitForExit calls then return true without asking the
            // process.
            ExitCode = -1;
            HasExited = true;
        }

        public void Start()
        {
            if (StartInfo == null)
            {
                throw new InvalidOperationException("No process start information provided.");
            }

            if (_started)
            {
                return;
            }

            _started = true;
            InitializeProperties();
            InitializeStartupInfo();
            InitializeCreationFlags();

            // The application name is null, so Windows takes the program from the first token of
            // the command line. This is why the file name is quoted.
            if (!NativeMethods.CreateProcess(null, CreateCommandLine(), IntPtr.Zero, IntPtr.Zero, 
                false, _creationFlags, IntPtr.Zero, null, ref _startupInfo, out _procInfo))
            {
                ThrowLastWin32Error("Failed to create the process.");
            }
        }

        public bool WaitForExit()
        {
            // Cast to uint, -1 becomes 0xFFFFFFFF, which WaitForSingleObject treats as an infinite
            // wait.
            return WaitForExit(-1);
        }

        public bool WaitForExit(int milliseconds)
        {

            if (HasExited)
            {
                return true;
            }

            NativeMethods.WaitConstants retVal = (NativeMethods.WaitConstants)NativeMethods.WaitForSingleObject(_procInfo.hProcess, (uint)milliseconds);
          
            switch (retVal)
            {
                case NativeMethods.WaitConstants.Signaled:
                    HasExited = true;
                    SetExitCode();
                    return true;

                case NativeMethods.WaitConstants.Failed:
                    ThrowLastWin32Error("Failed while waiting for the process.");
                    break;
            }

            // A timeout, or any result other than Signaled or Failed, returns false and leaves
            // HasExited unchanged.
            return false;
        }


        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~NativeProcess()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose and the finalizer both call this with the same effect; the disposing flag is not
        /// used.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            NativeMethods.CloseHandle(_procInfo.hProcess);
            NativeMethods.CloseHandle(_procInfo.hThread);
        }
        #endregion

        #region Private methods
        private void InitializeProperties()
        {
            ExitCode = 0;
            // Responding is only ever set here, and only to true.
            Responding = true;
            HasExited = false;
        }

        private void InitializeStartupInfo()
        {
            _startupInfo = new NativeMethods.STARTUPINFO();
            // STARTF_USESHOWWINDOW makes Windows honour wShowWindow; without it the chosen window
            // style is ignored.
            _startupInfo.dwFlags |= NativeMethods.STARTF_USESHOWWINDOW;
            _startupInfo.wShowWindow = ConvertProcessWindowStyleToShowWindowConstant(StartInfo.WindowStyle);

        }

        private short ConvertProcessWindowStyleToShowWindowConstant(ProcessWindowStyle processWindowStyle)
        {
            switch (processWindowStyle)
            {
                case ProcessWindowStyle.Hidden:
                    return NativeMethods.SW_HIDE;
                case ProcessWindowStyle.Maximized:
                    return NativeMethods.SW_MAXIMIZE;
                case ProcessWindowStyle.Minimized:
                    return NativeMethods.SW_MINIMIZE;
                case ProcessWindowStyle.Normal:
                    return NativeMethods.SW_SHOWNORMAL;
                // Any other style falls back to a normal window.
                default:
                    return NativeMethods.SW_SHOWNORMAL;
            }
        }

        private void InitializeCreationFlags()
        {
            _creationFlags = 0;

            if (StartInfo.CreateNoWindow)
            {
                _creationFlags |= NativeMethods.CREATE_NO_WINDOW;
            }
        }

        private string CreateCommandLine()
        {
            // If user only provided an argument list to a previously started 
            // registered process, we don't need to do any path stuff.
            if (string.IsNullOrEmpty(StartInfo.FileName))
            {
                // With no file name, Arguments alone is the whole command line, so it must begin
                // with the program to run.
                return StartInfo.Arguments;
            }

            // All that's left is to provide a command line like the following
            // 
            // "[full path to filename]" [Arguments]    
            string cmdLine = string.Format(CultureInfo.CurrentCulture, "\"{0}\" {1}", StartInfo.FileName, StartInfo.Arguments).Trim();

            // Trim removes the trailing space left when Arguments is empty, so "\"x.exe\" "
            // becomes "\"x.exe\"".
            return cmdLine;
        }

        private void SetExitCode()
        {
            int exitCode = 0;
            // This runs only after a Signaled wait, so the code it reads is the final exit code.
            if (NativeMethods.GetExitCodeProcess(_procInfo.hProcess, out exitCode) == false)
            {
                ThrowLastWin32Error("Failed to get the exit code.");
            }
            ExitCode = exitCode;
        }

        private void ThrowLastWin32Error(string reason)
        {
            // Read before anything else, so the code reflects the native call that has just
            // failed.
            int win32Error = Marshal.GetLastWin32Error();
            string errorMessage = string.Format(CultureInfo.InvariantCulture, 
                        "Process '{0}' failed. Arguments: {1}. Reason: {2}.", 
                        StartInfo.FileName, StartInfo.Arguments, reason);
            // Codes 2 and 3 become FileNotFoundException and code 5 becomes
            // UnauthorizedAccessException, each with the formatted message. Any other code becomes
            // a Win32Exception that carries only the code, not the message.
            switch (win32Error)
            {
                case (int)CommonErrors.FileNotFound:
                    throw new FileNotFoundException(errorMessage + " The specified file was not found.");
                case (int)CommonErrors.PathNotFound:
                    throw new FileNotFoundException(errorMessage + " The specified path was not found.");
                case (int)CommonErrors.AccessDenied:
                    throw new UnauthorizedAccessException(errorMessage + " Access denied.");
                default:
                    throw new Win32Exception(win32Error);
            }
        }
        #endregion
    }
}
