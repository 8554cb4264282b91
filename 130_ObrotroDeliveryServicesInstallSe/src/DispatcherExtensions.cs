using System;
using System.Windows.Threading;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    /// <summary>
    /// Runs an action on a dispatcher's thread: at once when called there, else through the
    /// dispatcher (not at all once it is shutting down).
    /// </summary>
    static internal class DispatcherExtensions
    {
        public static void SafeInvoke(this Dispatcher dispatcher, Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else if (!dispatcher.HasShutdownStarted)
            {
                dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
        }

        public static void SafeInvoke<T>(this Dispatcher dispatcher, Action<T> action, T argument)
        {
            dispatcher.SafeInvoke(() => action(argument));
        }
    }
}
