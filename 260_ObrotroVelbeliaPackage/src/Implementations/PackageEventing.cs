/*
 * Sets a package's InstallState for each lifecycle step and broadcasts a matching engine event
 * carrying the package Id, a formatted message and the package itself. Install and uninstall
 * starts share the package_start event, so listeners tell them apart by the package's state. A
 * skipped package takes a reboot-related state when the property store flags a pending reboot.
 */
namespace Obrotro.Velbelia.Package.Implementations
{
    using System.Collections.Generic;
    using System.Globalization;
    using Obrotro.Velbelia.Common;

    internal class PackageEventing : IPackageEventing
    {
        private IVelbeliaEngine _engine;

        private const string RebootPendingKey = "RebootPending";
        private const string RebootPendingPackageKey = "RebootPending.Package";

        public PackageEventing(IVelbeliaEngine engine)
        {
            _engine = engine;
        }

        /// <summary>
        /// The state is set before the broadcast, so listeners already see the new state on the
        /// Item.
        /// </summary>
        public void OnPackageFailed(IPackage package, string message, params object[] args)
        {
            package.InstallState = PackageState.InstallFailed;

            var result = CreateEventArgs(package, message, args);
            _engine.BroadcastEvent("package_failed", result);
        }

        public void OnPackageInstalling(IPackage package, string message, params object[] args)
        {
            package.InstallState = PackageState.Installing;

            var result = CreateEventArgs(package, message, args);
            _engine.BroadcastEvent("package_start", result);
        }

        public void OnPackageInstalled(IPackage package, string message, params object[] args)
        {
            package.InstallState = PackageState.Installed;

            var result = CreateEventArgs(package, message, args);
            _engine.BroadcastEvent("package_installed", result);
        }

        public void OnPackageSkipped(IPackage package, string message, params object[] args)
        {
            // With RebootPending set to "1", the package named by RebootPending.Package becomes
            // RebootRequired and any other skipped package RebootPending; otherwise the state is
            // Skipped.
            if (RebootPending())
            {
                package.InstallState = IsTargetPackage(package)
                                    ? PackageState.RebootRequired
                                    : PackageState.RebootPending;
            }
            else
            {
                package.InstallState = PackageState.Skipped;
            }

            var result = CreateEventArgs(package, message, args);
            _engine.BroadcastEvent("package_skipped", result);
        }

        private bool RebootPending()
        {
            // Only the exact string "1" counts, and a missing key means no reboot is pending.
            return _engine.PropertyStore.ContainsKey(RebootPendingKey)
                && _engine.PropertyStore[RebootPendingKey] == "1";			
        }

        private bool IsTargetPackage(IPackage package)
        {
            // The stored Id must equal the package Id exactly, including case.
            return _engine.PropertyStore.ContainsKey(RebootPendingPackageKey)
                && _engine.PropertyStore[RebootPendingPackageKey] == package.Id;			
        }
		
        public void OnPackageUninstalling(IPackage package, string message, params object[] args)
        {
            package.InstallState = PackageState.Uninstalling;

            var result = CreateEventArgs(package, message, args);
            _engine.BroadcastEvent("package_start", result);
        }

        public void OnPackageUninstalled(IPackage package, string message, params object[] args)
        {
            package.InstallState = PackageState.NotInstalled;

            var result = CreateEventArgs(package, message, args);
            _engine.BroadcastEvent("package_uninstalled", result);
        }

        private Dictionary<string, object> CreateEventArgs(IPackage package, string message, params object[] args)
        {
            var result = new Dictionary<string, object>();
            result["Id"] = package.Id;
            // message is used as a composite format string with the invariant culture, so literal
            // braces must be doubled and a placeholder beyond args makes string.Format throw
            // FormatException.
            result["Message"] = string.Format(CultureInfo.InvariantCulture, message, args);
            result["Item"] = package;
            return result;
        }
    }
}
