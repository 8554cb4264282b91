/*
 * Routes Windows Installer UI messages to a MessageProcessor for as long as an instance lives. The
 * constructor registers Handler through MsiSetExternalUI and keeps the handler it replaced.
 * Dispose, or the finalizer, puts that handler back. Because each instance restores whatever was
 * registered before it, contexts created inside one another should be disposed in reverse order of
 * creation.
 */
using System;

namespace Obrotro.WindowsInstaller
{
    public sealed class ExternalUIContext : IDisposable
    {
        private MessageProcessor _messageProcessor;
        /// <summary>
        /// Holding the delegate in a field keeps it reachable while native code can still call it;
        /// a delegate collected by the garbage collector could not be called back safely.
        /// </summary>
        private UnsafeNativeMethods.INSTALLUI_HANDLER _handler;
        private UnsafeNativeMethods.INSTALLUI_HANDLER _originalHandler;
        private bool _disposed;

        public ExternalUIContext(MessageProcessor messageProcessor)
        {
            _messageProcessor = messageProcessor;

            // These are the message kinds the installer is asked to deliver to Handler; kinds not
            // in this set are not forwarded.
            UnsafeNativeMethods.INSTALLLOGMODE mode = UnsafeNativeMethods.INSTALLLOGMODE.INSTALLLOGMODE_FATALEXIT | UnsafeNativeMethods.INSTALLLOGMODE.INSTALLLOGMODE_ERROR |
                UnsafeNativeMethods.INSTALLLOGMODE.INSTALLLOGMODE_WARNING | UnsafeNativeMethods.INSTALLLOGMODE.INSTALLLOGMODE_USER |
                UnsafeNativeMethods.INSTALLLOGMODE.INSTALLLOGMODE_INFO | UnsafeNativeMethods.INSTALLLOGMODE.INSTALLLOGMODE_OUTOFDISKSPACE |
                UnsafeNativeMethods.INSTALLLOGMODE.INSTALLLOGMODE_ACTIONSTART | UnsafeNativeMethods.INSTALLLOGMODE.INSTALLLOGMODE_ACTIONDATA |
                UnsafeNativeMethods.INSTALLLOGMODE.INSTALLLOGMODE_COMMONDATA | UnsafeNativeMethods.INSTALLLOGMODE.INSTALLLOGMODE_PROPERTYDUMP |
                UnsafeNativeMethods.INSTALLLOGMODE.INSTALLLOGMODE_VERBOSE | UnsafeNativeMethods.INSTALLLOGMODE.INSTALLLOGMODE_EXTRADEBUG |
                UnsafeNativeMethods.INSTALLLOGMODE.INSTALLLOGMODE_LOGONLYONERROR;

            _handler = new UnsafeNativeMethods.INSTALLUI_HANDLER(this.Handler);
            _originalHandler = UnsafeNativeMethods.MsiSetExternalUI(_handler, (int)mode, IntPtr.Zero);
        }

        ~ExternalUIContext()
        {
            Dispose(false);
        }

        public MessageProcessor MessageProcessor
        {
            get { return _messageProcessor; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private int Handler(IntPtr pvContext, int iMessageType, string szMessage)
        {
            // After Dispose clears the processor, any late callback returns 0 without tracing or
            // processing the message.
            if (_messageProcessor == null)
                return 0;

            LocalTrace.WriteLine("Message - Type = {0}, Message = {1}", ((UnsafeNativeMethods.INSTALLMESSAGE)iMessageType).ToString(), szMessage);

            // The processor's return value goes straight back to the installer as the callback
            // result.
            return _messageProcessor.ProcessMessage(iMessageType, szMessage);
        }

        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            try
            {
                try
                {
                    // Registering the saved handler with mode 0 restores the previous
                    // registration. Failures are only traced, so disposal still completes.
                    UnsafeNativeMethods.MsiSetExternalUI(_originalHandler, /*INSTALLLOGMODE_NULL*/0, IntPtr.Zero);
                }
                catch (Exception exception)
                {
                    LocalTrace.WriteLine(exception.ToString());
                }
            }
            finally
            {
                _messageProcessor = null;
                _handler = null;
                _originalHandler = null;

                _disposed = true;
            }
        }
    }
}
