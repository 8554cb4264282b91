/*
 * Declares the kernel32 entry points and structures for starting a process, waiting on it, reading
 * its exit code, ending it and closing its handles. A successful CreateProcess fills
 * PROCESS_INFORMATION with a process handle and a thread handle; WaitForSingleObject,
 * GetExitCodeProcess and TerminateProcess then take the process handle, and CloseHandle releases
 * each handle afterwards. On failure the Boolean calls return false, and because SetLastError is
 * true the reason can be read with Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// The kernel32 process calls that NativeProcess makes.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// wShowWindow is honoured only when this flag is set in STARTUPINFO.dwFlags.
        /// </summary>
        internal const int STARTF_USESHOWWINDOW = 0x00000001;
        internal const short SW_HIDE = 0;
        internal const short SW_SHOWNORMAL = 1;
        internal const short SW_MAXIMIZE = 3;
        internal const short SW_MINIMIZE = 6;
        /// <summary>
        /// A dwCreationFlags value that runs a console process without a console window.
        /// </summary>
        internal const uint CREATE_NO_WINDOW = 0x08000000;

        /// <summary>
        /// Results of WaitForSingleObject; Failed (0xFFFFFFFF) means the last Win32 error holds the
        /// reason.
        /// </summary>
        internal enum WaitConstants : uint
        {
            Signaled = 0x00000000,
            Abandoned = 0x00000080,
            Timeout = 0x00000102,
            Failed = 0xFFFFFFFF
        }

        /// <summary>
        /// cb must be set to Marshal.SizeOf of this structure before CreateProcess is called.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        /// <summary>
        /// The caller owns both handles after a successful call, and each must be passed to
        /// CloseHandle.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool CreateProcess(string lpApplicationName, string lpCommandLine,
            IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags,
            IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo,
            out PROCESS_INFORMATION lpProcessInformation);

        /// <summary>
        /// A dwMilliseconds of 0xFFFFFFFF waits without a time limit.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool GetExitCodeProcess(IntPtr hProcess, out int lpExitCode);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool TerminateProcess(IntPtr hProcess, uint uExitCode);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr hObject);
    }
}
