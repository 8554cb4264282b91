using System.Windows;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.Internal
{
    internal sealed class DialogOwnerProvider : IDialogOwnerProvider
    {
        public Window Owner
        {
            // Safe to read from any thread; the lookup always runs on the UI thread.
            get { return GetActiveWindow(); }
        }

        // Caches the last known active window, so that it can provide it when asked the second time
        private Window _curOwner;

        private Window GetActiveWindow()
        {
            var app = Application.Current;

            // Needs a running WPF Application; Application.Current is null otherwise.
            if (app.Dispatcher.CheckAccess())
            {
                // Check the last known good window
                if (_curOwner != null && _curOwner.IsActive)
                {
                    return _curOwner;
                }

                // Last known window is no longer the active one, lets find the active one...
                Window owner = null;

                var windows = new Window[app.Windows.Count];
                app.Windows.CopyTo(windows, 0);

                foreach (var window in windows)
                {
                    if (window.IsActive)
                    {
                        owner = window;
                        break;
                    }
                }

                // Cache the active window it was found
                if (owner != null)
                {
                    _curOwner = owner;
                }

                // If no window is active, returns the last cached window even though inactive, or
                // null if none was ever found.
                return _curOwner;
            }

            // The application is running in a different thread, lets use the dispatcher ...
            return app.Dispatcher.Invoke(new System.Func<Window>(GetActiveWindow));
        }
    }
}
