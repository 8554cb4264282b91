/*
 * Wraps a native window handle and reads or changes its enabled state and its minimize, maximize
 * and system-menu style bits through NativeMethods. Instances come from a WPF Window, or from
 * enumerating the visible, enabled windows of one thread or of every thread in the current
 * process. Each instance method first checks that the handle still names a window, and does
 * nothing or reports false if it does not. The symbol defined here keeps the SuppressMessage
 * attribute below, which is compiled in only when CODE_ANALYSIS is defined.
 */
#define CODE_ANALYSIS
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Interop;
using Obrotro.Console.Common;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// This class provices a convenient interface for working with native windows.
    /// </summary>
    public class NativeWindow
    {
        private readonly IntPtr _handle;
        private NativeWindow(IntPtr handle)
        {   
            _handle = handle;
        }
        private NativeWindow(Window window)
        {
            // WindowInteropHelper.Handle is IntPtr.Zero until the window's source has been
            // created, e.g. before the window is shown; the instance then refers to no window.
            _handle = new WindowInteropHelper(window).Handle;
        }

        public void SetEnabled(Boolean enabled)
        {
            if (!IsWindow)
                return;
            NativeMethods.EnableWindow(_handle, enabled);
        }

        public Boolean MinimizeBox
        {
            get { return HasStyleFlags(NativeMethods.WS_MINIMIZEBOX); }
            set { SetStyleFlags(value, NativeMethods.WS_MINIMIZEBOX); }
        }

        public Boolean MaximizeBox
        {
            get { return HasStyleFlags(NativeMethods.WS_MAXIMIZEBOX); }
            set { SetStyleFlags(value, NativeMethods.WS_MAXIMIZEBOX); }
        }

        public Boolean SysMenu
        {
            get { return HasStyleFlags(NativeMethods.WS_SYSMENU); }
            set { SetStyleFlags(value, NativeMethods.WS_SYSMENU); }
        }

        private Boolean HasStyleFlags(Int32 flags)
        {
            if (!IsWindow)
                return false;

            Int32 style = NativeMethods.GetWindowLong(_handle, NativeMethods.GWL_STYLE);
            // True only when every bit in flags is set. Example: flags 0b110 and style 0b100 give
            // 0b100, which differs from 0b110, so the result is false.
            return (style & flags) == flags;
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId="Obrotro.Console.CommonControls.NativeMethods.SetWindowLong(System.IntPtr,System.Int32,System.Int32)")]
        private void SetStyleFlags(Boolean set, Int32 flags)
        {
            if (!IsWindow)
                return;

            Int32 oldStyle = NativeMethods.GetWindowLong(_handle, NativeMethods.GWL_STYLE);
            // Read-modify-write, so other style bits are kept. Example: old 0b0101 with flags
            // 0b0100 gives 0b0001 when clearing and 0b0101 when setting.
            Int32 style = set ? (oldStyle | flags) : (oldStyle & ~flags);
            NativeMethods.SetWindowLong(_handle, NativeMethods.GWL_STYLE, style);
        }

        /// <summary>
        /// Checked on every call, so a window destroyed after it was wrapped is skipped.
        /// </summary>
        private Boolean IsWindow { get { return NativeMethods.IsWindow(_handle); } }



        public static NativeWindow GetWindowFromWpf(Window window)
        {
            return new NativeWindow(window);
        }

        public static IList<NativeWindow> GetEnabledThreadWindows()
        {
            return GetEnabledWindows(NativeMethods.GetCurrentThreadId());
        }

        public static IList<NativeWindow> GetAllEnabledWindows()
        {
            // Each thread of the current process is enumerated in turn, and the results are
            // concatenated in thread order.
            var process = System.Diagnostics.Process.GetCurrentProcess();
            System.Diagnostics.ProcessThreadCollection threads = process.Threads;

            IList<NativeWindow> result = new List<NativeWindow>();
            foreach (System.Diagnostics.ProcessThread thread in threads)
            {
                IList<NativeWindow> threadWindows = GetEnabledWindows(thread.Id);
                ListUtilities.AddRange(result, threadWindows);
            }
            return result;
        }



        private static IList<NativeWindow> GetEnabledWindows(Int32 threadId)
        {
            List<NativeWindow> windows = new List<NativeWindow>();
            NativeMethods.EnumThreadWindows(threadId, delegate(IntPtr hWnd, IntPtr lparam)
            {
                if (NativeMethods.IsWindowVisible(hWnd) && NativeMethods.IsWindowEnabled(hWnd))
                {
                    windows.Add(new NativeWindow(hWnd));
                }

                // Returning true continues the enumeration, so every window of the thread is
                // visited.
                return true;
            }, IntPtr.Zero);

            return windows;
        }

        /// <summary>
        /// Applies the same enabled state to each wrapped window; windows that no longer exist are
        /// skipped by SetEnabled.
        /// </summary>
        public static void SetEnabled(IEnumerable<NativeWindow> windows, Boolean enabled)
        {
            foreach (var window in windows)
            {
                window.SetEnabled(enabled);
            }
        }

    }


}
