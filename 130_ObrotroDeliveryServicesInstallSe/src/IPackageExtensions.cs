using Obrotro.Velbelia.Common;
using System;
using System.Windows;
using System.Windows.Threading;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    static internal class IPackageExtensions
    {
        /// <summary>
        /// Executes an action now if the package is installed, and again each time it becomes installed.
        /// </summary>
        public static void WhenInstalled(this IPackage package, Action<IPackage> action)
        {
            // Runs on every InstallState notification that finds the package installed, so a
            // repeated notification while installed runs the action again.
            if (package.InstallState == PackageState.Installed)
            {
                _dispatcher.SafeInvoke(action, package);
            }
            package.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "InstallState" && package.InstallState == PackageState.Installed)
                {
                    _dispatcher.SafeInvoke(action, package);
                }
            };
        }

        /// <summary>
        /// Executes an action now if the package is not installed, and again each time its install state changes to anything but installed.
        /// </summary>
        public static void WhenNotInstalled(this IPackage package, Action<IPackage> action)
        {
            // Any state other than Installed counts here, including failed or in-progress states.
            if (package.InstallState != PackageState.Installed)
            {
                _dispatcher.SafeInvoke(action, package);
            }
            package.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "InstallState" && package.InstallState != PackageState.Installed)
                {
                    _dispatcher.SafeInvoke(action, package);
                }
            };
        }

        /// <summary>
        /// Executes an action now if the package is enabled, and again each time it becomes enabled.
        /// </summary>
        public static void WhenEnabled(this IPackage package, Action<IPackage> action)
        {
            if (package.IsEnabled)
            {
                _dispatcher.SafeInvoke(action, package);
            }
            package.PropertyChanged += (sender, e) =>
            {
                // Only IsEnabled notifications are considered; other property changes never
                // trigger the action.
                if (e.PropertyName == "IsEnabled" && package.IsEnabled)
                {
                    _dispatcher.SafeInvoke(action, package);
                }
            };
        }

        /// <summary>
        /// Executes an action now if the package is disabled, and again each time it becomes disabled.
        /// </summary>
        public static void WhenDisabled(this IPackage package, Action<IPackage> action)
        {
            if (!package.IsEnabled)
            {
                _dispatcher.SafeInvoke(action, package);
            }
            package.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsEnabled" && !package.IsEnabled)
                {
                    _dispatcher.SafeInvoke(action, package);
                }
            };
        }

        /// <summary>
        /// Set when the class is first initialized, so it is the dispatcher of that thread; every
        /// action is passed to SafeInvoke on it, whatever thread raises the change.
        /// </summary>
        private static Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
    }
}
