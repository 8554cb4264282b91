/*
 * Switches the installer's built-in UI level and owner window for as long as an instance lives,
 * and restores the previous pair on Dispose or finalization.
 */
using System;

namespace Obrotro.WindowsInstaller
{
    public sealed class InternalUIContext : IDisposable
    {
        private InstallUILevel _level;
        private IntPtr _windowHandle;
        private InstallUILevel _originalLevel;
        private IntPtr _originalWindowHandle;
        private bool _disposed;

        public InternalUIContext(InstallUILevel level, IntPtr windowHandle)
        {
            _level = level;
            _windowHandle = windowHandle;

            IntPtr original = windowHandle;
            // MsiSetInternalUI returns the level that was in effect and writes the previous window
            // handle into original, so both can be restored later.
            _originalLevel = (InstallUILevel)UnsafeNativeMethods.MsiSetInternalUI((UnsafeNativeMethods.INSTALLUILEVEL)level, ref original);
            _originalWindowHandle = original;
        }

        ~InternalUIContext()
        {
            Dispose(false);
        }

        public InstallUILevel Level
        {
            get { return _level; }
        }

        public IntPtr WindowHandle
        {
            get { return _windowHandle; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            try
            {
                try
                {
                    IntPtr handle = _originalWindowHandle;
                    // Restores the saved level and window. Errors are traced and swallowed, so
                    // _disposed is still set.
                    UnsafeNativeMethods.MsiSetInternalUI((UnsafeNativeMethods.INSTALLUILEVEL)_originalLevel, ref handle);
                }
                catch (Exception exception)
                {
                    LocalTrace.WriteLine(exception.ToString());
                }
            }
            finally
            {
                // Level and WindowHandle keep reporting the requested values after disposal; only
                // the saved originals are cleared.
                _originalLevel = InstallUILevel.Default;
                _originalWindowHandle = IntPtr.Zero;

                _disposed = true;
            }
        }
    }
}
