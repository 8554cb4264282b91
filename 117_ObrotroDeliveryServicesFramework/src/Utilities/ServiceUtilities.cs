/*
 * Static helpers that find, start, stop, restart and remove Windows services, and that read or
 * change their start mode. Every lookup goes through GetService, a case-insensitive scan of
 * ServiceController.GetServices; the caller must dispose the controller it returns. Start mode is
 * read and written through WMI Win32_Service objects on the local machine. Delayed start and the
 * DeleteFlag marker are values under the service's HKLM registry key. StopService chooses its path
 * from both sources: a service that is Disabled and flagged for delete is stopped and then polled
 * until it disappears, and any other service is shut down and then checked for Stopped.
 */
namespace Obrotro.DeliveryServices.Framework.Utilities
{
    #region Namespaces

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;
    using System.ServiceProcess;
    using Microsoft.Win32;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
    using Obrotro.DeliveryServices.Framework.Feature.Abstractions;

    using Resources = Obrotro.DeliveryServices.Framework.Properties.Resources;
    using Trace = System.Diagnostics.Trace;

    #endregion

    public static class ServiceUtilities
    {
        #region Constants

        /// <summary>
        ///     The default time to wait for the Service to start.
        /// </summary>
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(360);

        /// <summary>
        ///     The default time to wait for the Service to stop.
        /// </summary>
        public static readonly TimeSpan StopTimeoutPeriod = TimeSpan.FromSeconds(120);

        /// <summary>
        /// The canonical spellings accepted by SetServiceStartMode, matched ignoring case, so
        /// manual becomes Manual. The entries are const strings declared further down. That works
        /// because constants are compile-time values and do not depend on static initializer order.
        /// </summary>
        private static readonly string[] ValidStartModes = new[]
                                                                   {
                                                                       StartMode_Boot, StartMode_System, StartMode_Automatic,
                                                                       StartMode_Manual, StartMode_Disabled, StartMode_AutomaticDelayed
                                                                   };

        #endregion

        #region Utilities

        /// <summary>
        /// Stop and remove a service from the service control manager database.
        /// </summary>
        /// <param name="serviceName">the name of the service to remove</param>
        /// <returns></returns>
        public static bool RemoveService(string serviceName)
        {
            // An absent service counts as already removed, so repeated calls succeed. A null or
            // empty name throws ArgumentNullException from GetService.
            if (!IsServiceInstalled(serviceName))
            {
                return true;
            }

            // Stop the service.
            StopService(serviceName);

            // This point is reached only after StopService returned. StopService rethrows on any
            // stop failure, so a service that will not stop is never removed here.
            Trace.WriteLine(string.Format("RemoveService::Attempting to remove service: {0}", serviceName));
            // The bool result comes directly from Native.RemoveService, so that method defines
            // what false means.
            return Native.RemoveService(serviceName);
        }

        #endregion Utilities

        /// <summary>
        /// The names accepted by SetServiceStartMode. AutomaticDelayed is never passed to WMI; it
        /// becomes Automatic plus a DelayedAutostart registry value.
        /// </summary>
        public const string StartMode_Boot = "Boot";
        public const string StartMode_System = "System";
        public const string StartMode_Automatic = "Automatic";
        public const string StartMode_Manual = "Manual";
        public const string StartMode_Disabled = "Disabled";
        public const string StartMode_AutomaticDelayed = "AutomaticDelayed";


        /// <summary>
        /// The input parameter name filled in for the WMI ChangeStartMode call.
        /// </summary>
        private const string StartModeIndex = "startmode";
        /// <summary>
        /// The output property read back from ChangeStartMode. SetServiceStartMode treats any value
        /// other than zero as failure.
        /// </summary>
        private const string ReturnValueIndex = "ReturnValue";

        /// <summary>
        /// The Win32_Service property read by GetServiceStartMode.
        /// </summary>
        private const string StartModePropertyKey = "StartMode";

        /// <summary>
        /// Check to see if a service is installed in SCM on this computer.
        ///  This will check for a service, regardless of permissions.
        /// </summary>
        /// <param name="serviceName">the name of the service to check for.</param>
        /// <returns></returns>
        public static bool IsServiceInstalled(string serviceName)
        {
            // GetService returns an open controller. Only existence matters here, so the
            // controller is disposed at once.
            var service = GetService(serviceName);
            if (service == null)
            {
                return false;
            }

            service.Dispose();

            return true;
        }

        /// <summary>
        /// Gets a ServiceController object that reference the service passed in.
        /// </summary>
        /// <param name="serviceName">the name of the service to retrieve.</param>
        /// <returns>ServiceController object or null of the service could not be found</returns>
        public static ServiceController GetService(string serviceName)
        {
            // An empty name is rejected in the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            // Each controller passed over before the match is disposed. The match itself is
            // returned open and becomes the caller's to dispose, as the using blocks elsewhere in
            // this class do.
            foreach (var serviceController in ServiceController.GetServices())
            {
                // Compares the short ServiceName, not the display name, ordinally and ignoring
                // case, so w3svc finds W3SVC.
                if (string.Equals(serviceController.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase))
                {
                    return serviceController;
                }
                serviceController.Dispose();
            }
            // A missing service is signalled by null, not by an exception, and every caller in
            // this class checks for it.
            return null;
        }

        #region Start Service

        /// <summary>
        /// Used to start a service from the Service Control Manager.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        public static void StartService(string serviceName)
        {
            // Uses the 360-second StartTimeoutPeriod.
            StartService(serviceName, StartTimeoutPeriod);
        }

        /// <summary>
        /// A missing service is only traced, not thrown. Any exception from the lookup or the start
        /// is traced and then rethrown unchanged.
        /// </summary>
        public static void StartService(string serviceName, TimeSpan startTimeout)
        {
            Trace.WriteLine("ServiceUtilities::StartService");
            try
            {
                using (var sc = GetService(serviceName))
                {
                    if (null != sc)
                    {
                        Trace.WriteLine(string.Format("Service found for name: {0}", serviceName));

                        // if it is already started, there is nothing to do - we're done
                        if (sc.Status != ServiceControllerStatus.Running)
                        {
                            // The Status checked above is the snapshot taken when GetService built
                            // the controller. The controller-level StartService called here
                            // receives the timeout.
                            sc.StartService(startTimeout);
                        }
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("No Service found for name: {0}. No further action possible.", serviceName));
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("The service {0} start failed due to exception: {1}", serviceName, ex));
                throw;
            }
            Trace.WriteLine("ServiceUtilities::StartService ends");
        }

        /// <summary>
        /// An extension entry point. WindowsServiceName gives the service behind the feature
        /// instance. A null or empty name means the instance is not a service, so the method
        /// returns after a trace instead of throwing.
        /// </summary>
        public static void StartService(this Feature.Interfaces.IFeatureInstance featureInstance, bool startDependantServices) {
            var serviceName = featureInstance.WindowsServiceName();
            if (string.IsNullOrEmpty(serviceName)) {
                Trace.WriteLine(string.Format("Feature Instance: {0} is not a Windows Service and cannot be started", featureInstance.Id));
                return;
            }

            // Goes to the bool overload, which starts the service before any of its dependents.
            StartService(serviceName, startDependantServices);
        }

        public static void StopService(this Feature.Interfaces.IFeatureInstance featureInstance) {
            var serviceName = featureInstance.WindowsServiceName();
            if (string.IsNullOrEmpty(serviceName)) {
                Trace.WriteLine(string.Format("Feature Instance: {0} is not a Windows Service and cannot be stopped", featureInstance.Id));
                return;
            }

            // Uses the single-name StopService, so dependents are not stopped one by one first.
            StopService(serviceName);
        }

        public static void StartService(string serviceName, bool startDependantServices)
        {
            // Start the service first to mimic the SERVICE_CONTROL_START behaviour.
            StartService(serviceName);

            // Dependents are started only after the service itself is running. Each one gets the
            // default start timeout. Only direct dependents are covered, because
            // StartService(string) does not recurse. A fresh controller is looked up here, so
            // DependentServices reflects the current registration.
            if (startDependantServices)
            {
                using (var serviceController = GetService(serviceName))
                {
                    if (null != serviceController)
                    {
                        foreach (var dependantService in serviceController.DependentServices)
                        {
                            Trace.WriteLine("Starting dependent service {0}.", dependantService.ServiceName);
                            StartService(dependantService.ServiceName);
                        }
                    }
                }
            }
        }

        #endregion Start Service

        #region Stop Service

        public static void StopService(string serviceName, bool stopDependentServices)
        {
            // Direct dependents are stopped before the service itself, each through
            // StopService(string), which runs the full stop logic. A dependent that fails to stop
            // throws, so the parent is then never stopped.
            if (stopDependentServices)
            {
                using (var serviceController = GetService(serviceName))
                {
                    if (null != serviceController)
                    {
                        foreach (var dependantService in serviceController.DependentServices)
                        {
                            Trace.WriteLine("Stopping dependent service {0}.", dependantService.ServiceName);
                            StopService(dependantService.ServiceName);
                        }
                    }
                }
            }
            // Runs whether or not dependents were stopped, using the 120-second StopTimeoutPeriod.
            StopService(serviceName, StopTimeoutPeriod);
        }

        public static void StopService(string serviceName)
        {
            // Uses the 120-second StopTimeoutPeriod and does not stop dependents first.
            StopService(serviceName, StopTimeoutPeriod);
        }

        /// <summary>
        /// Used to stop a service from the Service Control Manager
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        /// <param name="timeoutPeriod">period to wait for the service to shutdown.</param>
        public static void StopService(string serviceName, TimeSpan timeoutPeriod)
        {
            Trace.WriteLine("ServiceUtilities::StopService");
            try
            {
                var controller = GetService(serviceName);
                // A missing service returns quietly, so stopping an absent service does not fail.
                if (null == controller)
                {
                    Trace.WriteLine(string.Format("Service: {0} not found", serviceName));
                    return;
                }

                // The question is - why is ANYBODY attempting to stop a service in the disabled state
                using (controller)
                {
                    // An already stopped service returns early, which skips the WMI and registry
                    // checks below.
                    if (controller.Status == ServiceControllerStatus.Stopped)
                    {
                        Trace.WriteLine(
                            string.Format("Stop Service: {0}, the service is already in in the stopped state", serviceName));
                        return;
                    }

                    // Get the Current Service Start Mode
                    var startMode = GetServiceStartMode(controller.ServiceName);

                    // Is the Service in the Disabled Start Mode State
                    var isServiceStartModeDisabled = startMode.Equals(StartMode_Disabled,
                                                                      StringComparison.OrdinalIgnoreCase);

                    // Is the Service in the Delete Pending State
                    var isServiceMarkedForDelete = IsMarkedForDelete(controller.ServiceName);

                    // Only a service that is both Disabled and flagged for delete takes this path.
                    // Its DeleteFlag value is removed, it is told to stop, and success means it
                    // vanishes from the service list rather than reaching Stopped. For example,
                    // with the 120-second default the loop checks about 240 times, 500 ms apart,
                    // before it throws.
                    if (isServiceStartModeDisabled && isServiceMarkedForDelete)
                    {
                        // Clear the Delete Flag 
                        SetMarkedForDeleteFlag(controller.ServiceName, false);

                        Trace.WriteLine(string.Format("Service: {0} attempting stop", serviceName));
                        controller.Stop();

                        Trace.WriteLine(string.Format("Service: {0} waiting for stop and delete", serviceName));
                        // Polls every 500 ms until the service control manager has removed the
                        // service, throwing once timeoutPeriod has passed.
                        var deadline = DateTime.UtcNow + timeoutPeriod;
                        // Each pass builds a new controller, because the outer one cannot show
                        // removal. Every controller found is disposed before the next check.
                        for (var svc = GetService(serviceName);
                             null != svc;
                             svc = GetService(serviceName))
                        {
                            Trace.WriteLine(string.Format("Service: {0} still exists", serviceName));

                            // Dispose the Service
                            svc.Dispose();

                            if (DateTime.UtcNow >= deadline)
                            {
                                // Thrown inside the try, so the catch below traces it and then
                                // rethrows it.
                                throw new Exception(string.Format(Resources.WindowsServiceNotStoppedFormat, serviceName));
                            }

                            Trace.WriteLine(string.Format("Service: {0} waiting", serviceName));
                            System.Threading.Thread.Sleep(500);
                        }
                    }
                    else
                    {
                        // Any other running service, including a Disabled one not flagged for
                        // delete, goes through the ShutDownService extension with the same
                        // timeout.
                        controller.ShutDownService(timeoutPeriod);

                        // No need for this to be wrapped because WindowsServiceExtensions.ShutdownService does it
                        controller.Refresh();

                        // The Refresh above matters because Status is a cached snapshot. Without
                        // it, the check below would see the state from before the shutdown.
                        Trace.WriteLine(string.Format("Service: {0} now in state: {1}", serviceName, controller.Status));

                        // Check the Service Status Once Again
                        if (controller.Status != ServiceControllerStatus.Stopped)
                        {
                            // Thrown for any state other than Stopped after the shutdown, such as
                            // StopPending.
                            throw new Exception(string.Format(Resources.WindowsServiceNotStoppedFormat, serviceName));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the not-stopped exceptions thrown above, is traced with
                // the service name and rethrown with its stack kept.
                Trace.WriteLine(string.Format("The service: {0} failed to stop due to exception: {1}", serviceName, ex));
                throw;
            }
            Trace.WriteLine("ServiceUtilities::StopService End StopService");
        }

        /// <summary>
        /// Retrieves the dependent services and their running status.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns></returns>
        public static Dictionary<string, bool> DependsOnServices(string serviceName)
        {
            Trace.WriteLine("ServiceUtilities::DependsOnServices");
            // A missing service returns this empty map instead of throwing.
            var ret = new Dictionary<string, bool>();
            try
            {
                var controller = GetService(serviceName);
                if (null != controller)
                {
                    Trace.WriteLine(string.Format("Getting dependencies for service: {0}", serviceName));
                    // Despite the loop variable's name, ServicesDependedOn lists the services this
                    // one relies on. ServiceDependencies covers the opposite direction.
                    foreach (var dependentService in controller.ServicesDependedOn)
                    {
                        var childController = GetService(dependentService.ServiceName);
                        // Each name is looked up again, and one that GetService cannot find is
                        // left out. For example, if A relies on B, which is running, and C, which
                        // is stopped, the result is B true and C false.
                        if (null != childController)
                        {
                            ret.Add(dependentService.ServiceName,
                                    childController.Status ==
                                    ServiceControllerStatus.Running);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Traces the error and stack, then rethrows, so the partly built map is discarded.
                Trace.WriteLine(String.Format("The service dependencies could not be aquired for: {0}, {1}", serviceName,
                                              ex));
                Trace.WriteLine(ex.StackTrace);
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Retrieves the service dependency and their running status.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        /// <returns></returns>
        public static Dictionary<string, bool> ServiceDependencies(string serviceName)
        {
            Trace.WriteLine("ServiceUtilities::ServiceDependencies");
            var ret = new Dictionary<string, bool>();
            try
            {
                var controller = GetService(serviceName);
                if (null != controller)
                {
                    Trace.WriteLine(string.Format("Getting dependencies for service: {0}", serviceName));
                    // Here DependentServices lists the services that rely on this one.
                    foreach (var dependentService in controller.DependentServices)
                    {
                        var childController = GetService(dependentService.ServiceName);
                        if (null != childController)
                        {
                            // Dependents that are Disabled or flagged for delete are dropped. Each
                            // check costs one WMI query and one registry read. This keeps
                            // RestartService from trying to start them.
                            if (!CanControlService(childController.ServiceName))
                            {
                                continue;
                            }

                            // Each value records whether that dependent was Running when it was
                            // listed.
                            ret.Add(dependentService.ServiceName,
                                    childController.Status ==
                                    ServiceControllerStatus.Running);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("The service dependencies could not be acquired for: {0}, {1}", serviceName,
                                              ex));
                Trace.WriteLine(ex.StackTrace);
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Returns true only when the start mode, compared ignoring case, is not Disabled and the
        /// DeleteFlag value is not 1.
        /// </summary>
        private static bool CanControlService(string serviceName)
        {
            var startMode = GetServiceStartMode(serviceName);
            var isServiceStartModeDisabled = startMode.Equals(StartMode_Disabled, StringComparison.OrdinalIgnoreCase);
            var isServiceMarkedForDelete = IsMarkedForDelete(serviceName);

            return !isServiceStartModeDisabled && !isServiceMarkedForDelete;
        }

        /// <summary>
        ///     Restarts a service by stopping it and starting it again.
        /// </summary>
        /// <param name="serviceName">Name of the service to restart.</param>
        /// <param name="restartDependents">Indicates whether or not to restart dependent services (they must already exist) default is true.</param>
        public static void RestartService(string serviceName, bool restartDependents = true)
        {
            // Without dependents, a restart is a plain stop followed by a start, both with the
            // default timeouts.
            if (!restartDependents)
            {
                StopService(serviceName);
                StartService(serviceName);
                return;
            }

            // The controllable dependents are captured before the stop. After the restart, every
            // one in the list is started. Only the names are used, so a dependent that was stopped
            // before the restart is started as well.
            var dependentServices = ServiceDependencies(serviceName);

            StopService(serviceName);
            StartService(serviceName);
            if (0 == dependentServices.Count)
            {
                return;
            }

            foreach (var dependantService in dependentServices)
            {
                // StartService leaves a dependent that is already Running untouched, so dependents
                // that came back with the service are not started twice.
                StartService(dependantService.Key);
            }
        }

        #endregion Stop Service

        /// <summary>
        ///     Func that determines if an item in a container is a valid StartMode.
        /// </summary>
        /// <param name="startMode">Start Mode value to be compared to.</param>
        /// <returns></returns>
        private static Func<string, bool> ValidStartMode(string startMode)
        {
            // Returns a predicate that compares a candidate to startMode with invariant-culture,
            // ignore-case matching. FirstOrDefault then yields the canonical constant or null.
            return mode => mode.Equals(startMode, StringComparison.InvariantCultureIgnoreCase);
        }

        public static void SetServiceStartMode(string serviceName, string startMode)
        {
            // Both arguments must be non-empty, and an empty string throws ArgumentNullException
            // just as null does.
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            if (string.IsNullOrEmpty(startMode))
            {
                throw new ArgumentNullException("startMode");
            }

            // Maps the input to its canonical spelling. For example, automaticdelayed gives
            // AutomaticDelayed, which the next step turns into Automatic with delayed set to true.
            var result = ValidStartModes.FirstOrDefault(ValidStartMode(startMode));

            // No match leaves null, which is reported as ArgumentOutOfRangeException carrying the
            // rejected value.
            if (string.IsNullOrEmpty(result))
            {
                throw new ArgumentOutOfRangeException("startMode", startMode, Resources.ServiceValidStartModes);
            }

            var delayed = false;
            if (result.Equals(StartMode_AutomaticDelayed, StringComparison.InvariantCultureIgnoreCase))
            {
                delayed = true;
                result = StartMode_Automatic;
            }

            // Binds to the Win32_Service object on this machine. The service name is inserted
            // between the single quotes of the path unchanged.
            var serviceControllerPath = new ManagementPath
            {
                Server = Environment.MachineName,
                NamespacePath = @"root\CIMV2",
                RelativePath = string.Format("Win32_Service.Name='{0}'", serviceName)
            };

            using (var managementObject = new ManagementObject(serviceControllerPath))
            {
                // GetMethodParameters returns the input object for ChangeStartMode, and its
                // startmode entry receives the canonical value.
                var methodParameters = managementObject.GetMethodParameters("ChangeStartMode");
                methodParameters[StartModeIndex] = result;

                var startModeReturnCode = managementObject.InvokeMethod("ChangeStartMode",
                                                                        methodParameters,
                                                                        null);
                // A null result from InvokeMethod counts as failure and is reported with code -1.
                // Otherwise ReturnValue is unboxed as a uint, and any value other than zero throws
                // with that code and the service name.
                if (null != startModeReturnCode)
                {
                    var returnCode = (uint) startModeReturnCode.Properties[ReturnValueIndex].Value;

                    if (returnCode != 0)
                    {
                        throw new Exception(string.Format(Resources.ServiceChangeStartModeFailedFormat, returnCode,
                                                          serviceName));
                    }

                    Trace.WriteLine(string.Format("Windows Service: {0} start mode set to: {1}", serviceName, result));
                }
                else
                {
                    throw new Exception(string.Format(Resources.ServiceChangeStartModeFailedFormat, -1, serviceName));
                }
            }
            // The registry is touched only for AutomaticDelayed, and only after the WMI call
            // succeeded. Any other mode returns here and leaves an existing DelayedAutostart value
            // as it was.
            if (!delayed)
            {
                return;
            }

            // Open the registry editor
            var registry = string.Format(@"SYSTEM\CurrentControlSet\Services\{0}", serviceName);
            using (var key = Registry.LocalMachine.OpenSubKey(registry, true))
            {
                if (null != key)
                {
                    Trace.WriteLine(string.Format("Setting service: {0} to delayed start", serviceName));
                    // A DWORD of 1 in DelayedAutostart under the service key adds the delay on top
                    // of the Automatic mode set above.
                    key.SetValue("DelayedAutostart", 1, RegistryValueKind.DWord);
                }
                else
                {
                    // The method still returns normally here, and the service stays at plain
                    // Automatic.
                    Trace.WriteLine(string.Format("Failed to set service: {0} to delayed start. Registry key was not found: {1}", serviceName, registry));
                }
            }
        }

        /// <summary>
        /// Reads the StartMode property through the same Win32_Service path that
        /// SetServiceStartMode uses. It returns whatever string WMI gives rather than one of the
        /// constants above, and callers compare it with StartMode_Disabled ignoring case.
        /// </summary>
        public static String GetServiceStartMode(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            var serviceControllerPath = new ManagementPath
            {
                Server = Environment.MachineName,
                NamespacePath = @"root\CIMV2",
                RelativePath = string.Format("Win32_Service.Name='{0}'", serviceName)
            };

            using (var managementObject = new ManagementObject(serviceControllerPath))
            {
                var startMode = (string) managementObject[StartModePropertyKey];
                Trace.WriteLine(string.Format("Windows Service: {0} start mode : {1}", serviceName, startMode));
                return startMode;
            }
        }

        /// <summary>
        /// Determines if the service is marked for delete
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static Boolean IsMarkedForDelete(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            // Open the registry editor
            var registry = string.Format(@"SYSTEM\CurrentControlSet\Services\{0}", serviceName);
            // Opens the service key read-only. A missing key, meaning no such service entry,
            // returns false.
            using (var key = Registry.LocalMachine.OpenSubKey(registry, false))
            {
                if (null != key)
                {
                    // A missing value defaults to 0. The int cast fits because a DWORD value comes
                    // back as an int, and only exactly 1 counts as marked.
                    var deleteFlag = (int) key.GetValue("DeleteFlag", 0);

                    Trace.WriteLine(string.Format("Service {0} DeleteFlag {1}", serviceName, deleteFlag));

                    return (deleteFlag == 1);
                }
                Trace.WriteLine(string.Format("Service {0} not found", serviceName));
                return false;
            }
        }

        /// <summary>
        /// Sets the services delete flag to removed or not.  
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        /// <param name="markedForDelete">True to delete, False to remove</param>
        public static void SetMarkedForDeleteFlag(string serviceName, bool markedForDelete)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            // Open the registry editor
            var registry = string.Format(@"SYSTEM\CurrentControlSet\Services\{0}", serviceName);
            // Clearing removes only the DeleteFlag value from the service key.
            if (!markedForDelete) {

                Trace.WriteLine(string.Format("Service {0} Removing DeleteFlag", serviceName));

                // A missing key is skipped silently here, unlike the set path below, which traces
                // it.
                using (var key = Registry.LocalMachine.OpenSubKey(registry, true)) {
                    if (null != key) {
                        // The false argument means a missing value does not throw.
                        key.DeleteValue("DeleteFlag", false);
                    }
                }

            }
            else {

                using (var key = Registry.LocalMachine.OpenSubKey(registry, true)) {

                    if (null != key) {

                        Trace.WriteLine(string.Format("Service {0} Set DeleteFlag {1}", serviceName, 1));

                        // Writes the DWORD 1 that IsMarkedForDelete reads as true.
                        key.SetValue("DeleteFlag", 1, RegistryValueKind.DWord);

                    }
                    else {

                        Trace.WriteLine(string.Format("Service {0} not found", serviceName));

                    }

                }

            }

        }

    }
}
