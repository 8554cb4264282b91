/*
 * Declares the user32 and kernel32 entry points and constants for changing a window's style bits,
 * enabling windows, visiting the windows of the current thread, and asking whether a screen reader
 * is running. Style changes go through GetWindowLong and SetWindowLong at GWL_STYLE, and
 * EnumThreadWindows takes the id from GetCurrentThreadId and calls back once for each window.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// The Windows calls that NativeWindow and ScreenReader make.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Index of the window style in GetWindowLong and SetWindowLong.
        /// </summary>
        internal const Int32 GWL_STYLE = -16;
        /// <summary>
        /// Style bits; clearing one, as in style &amp; ~WS_MAXIMIZEBOX, removes that button from
        /// the title bar.
        /// </summary>
        internal const Int32 WS_MAXIMIZEBOX = 0x00010000;
        internal const Int32 WS_MINIMIZEBOX = 0x00020000;
        internal const Int32 WS_SYSMENU = 0x00080000;

        /// <summary>
        /// Called once for each window of a thread; returning true continues the enumeration.
        /// </summary>
        internal delegate bool EnumThreadWindowsCallback(IntPtr hWnd, IntPtr lParam);

        /// <summary>
        /// SystemParametersInfo actions.
        /// </summary>
        internal enum SPI : uint
        {
            /// <summary>
            /// With this action SystemParametersInfo writes into value whether a screen reader is
            /// active.
            /// </summary>
            GetScreenReader = 0x0046,
        }

        /// <summary>
        /// SystemParametersInfo flags.
        /// </summary>
        [Flags]
        internal enum SPIF : uint
        {
            None = 0,
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool EnableWindow(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool enable);

        [DllImport("user32.dll")]
        internal static extern Int32 GetWindowLong(IntPtr hWnd, Int32 index);

        /// <summary>
        /// Returns the previous value, or zero on failure.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern Int32 SetWindowLong(IntPtr hWnd, Int32 index, Int32 newLong);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsWindowEnabled(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool EnumThreadWindows(Int32 threadId, EnumThreadWindowsCallback callback, IntPtr lParam);

        /// <summary>
        /// A native thread id, which is what EnumThreadWindows takes; managed thread ids differ.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern Int32 GetCurrentThreadId();

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SystemParametersInfo(SPI action, uint param, [MarshalAs(UnmanagedType.Bool)] ref bool value, SPIF flags);
    }
}
