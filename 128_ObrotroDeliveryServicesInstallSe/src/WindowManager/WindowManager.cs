using System.Windows;

namespace Obrotro.DeliveryServices.Install.ServerSetup.WindowManager
{
    /// <summary>
    /// Brings a window of the setup to the front of the desktop.
    /// </summary>
    public static class WindowManager
    {
        public static void FocusWindow(Window window)
        {
            // Topmost for a moment lifts the window over the ones that hold the foreground.
            window.Topmost = true;
            window.Activate();
            window.Topmost = false;
            window.Focus();
        }
    }
}
