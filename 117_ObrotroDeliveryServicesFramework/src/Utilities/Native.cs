using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Framework.Utilities
{
    /// <summary>
    /// Static wrapper over the service control manager API in advapi32. Every public method opens
    /// its own manager and service handles and closes them in a finally block, so no handle
    /// outlives a call.
    /// </summary>
    public static class Native
    {
        #region Constants

        /// <summary>
        /// Info-level codes passed to ChangeServiceConfig2. Each ChangeServiceConfig2 overload
        /// below expects the structure that matches one of these levels, so the level and the
        /// argument type must be changed together.
        /// </summary>
        public const int SERVICE_CONFIG_DESCRIPTION = 1;
        public const int SERVICE_CONFIG_FAILURE_ACTIONS = 2;
        public const int SERVICE_CONFIG_DELAYED_AUTO_START_INFO = 3;
        public const int SERVICE_CONFIG_FAILURE_ACTIONS_FLAG = 4;
        public const int SERVICE_CONFIG_SERVICE_SID_INFO = 5;
        public const int SERVICE_CONFIG_REQUIRED_PRIVILEGES_INFO = 6;
        public const int SERVICE_CONFIG_PRESHUTDOWN_INFO = 7;
        public const int SERVICE_CONFIG_TRIGGER_INFO = 8;
        public const int SERVICE_CONFIG_PREFERRED_NODE = 9;

        /// <summary>
        /// Passed for the type, start and error-control arguments of ChangeServiceConfig so that
        /// those settings keep their current values.
        /// </summary>
        private const uint SERVICE_NO_CHANGE = 0xffffffff;
        private const uint SERVICE_QUERY_CONFIG = 0x00000001;
        private const uint SERVICE_CHANGE_CONFIG = 0x00000002;
        private const uint SERVICE_QUERY_STATUS = 0x00000004;
        private const uint SERVICE_ENUMERATE_DEPENDENTS = 0x00000008;
        private const uint SERVICE_START = 0x00000010;
        private const uint SERVICE_STOP = 0x00000020;
        private const uint SERVICE_PAUSE_CONTINUE = 0x00000040;
        private const uint SERVICE_INTERROGATE = 0x00000080;
        private const uint SERVICE_USER_DEFINED_CONTROL = 0x00000100;
        private const uint STANDARD_RIGHTS_REQUIRED = 0xF0000;
        /// <summary>
        /// Combines the standard required rights with all nine service-specific bits, which gives
        /// 0xF01FF.
        /// </summary>
        private const uint SERVICE_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED |
                                         SERVICE_QUERY_CONFIG |
                                         SERVICE_CHANGE_CONFIG |
                                         SERVICE_QUERY_STATUS |
                                         SERVICE_ENUMERATE_DEPENDENTS |
                                         SERVICE_START |
                                         SERVICE_STOP |
                                         SERVICE_PAUSE_CONTINUE |
                                         SERVICE_INTERROGATE |
                                         SERVICE_USER_DEFINED_CONTROL);

        /// <summary>
        /// Values for dwServiceSidType. Only the unrestricted value is used, in
        /// EnablePerServiceSid.
        /// </summary>
        public const int SERVICE_SID_TYPE_NONE = 0;
        public const int SERVICE_SID_TYPE_UNRESTRICTED = 1;
        public const int SERVICE_SID_TYPE_RESTRICTED = 3;

        /// <summary>
        /// Full rights on the manager. Every public method opens the manager with these rights,
        /// even when it only needs to open an existing service.
        /// </summary>
        public const int SC_MANAGER_ALL_ACCESS = 0xF003F;
        public const int SERVICE_WIN32_OWN_PROCESS = 0x00000010;
        public const int SERVICE_WIN32_SHARE_PROCESS = 0x00000020;
        /// <summary>
        /// New services are always created disabled, so installing one never lets it start until
        /// its start type is changed.
        /// </summary>
        public const int SERVICE_DISABLED = 0x00000004;
        public const int SERVICE_ERROR_NORMAL = 0x00000001;
        /// <summary>
        /// The only right RemoveService requests on the service, because marking a service for
        /// deletion needs no other right.
        /// </summary>
        public const int DELETE = 0x00010000;

        #endregion

        #region Structs

        /// <summary>
        /// The description field is a raw pointer rather than a string so that SetServiceDesription
        /// controls the memory's allocation and release.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SERVICE_DESCRIPTION
        {
            public IntPtr description;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SERVICE_SID_INFO
        {
            public int dwServiceSidType;
        }

        /// <summary>
        /// Field order and widths must match the native failure-actions layout, because the
        /// structure is copied into unmanaged memory with StructureToPtr. lpsaActions points to a
        /// contiguous block of SC_ACTION entries built by MarshalServiceControlActions.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SERVICE_FAILURE_ACTIONS
        {
            [MarshalAs(UnmanagedType.U4)]
            public uint dwResetPeriod;

            [MarshalAs(UnmanagedType.LPStr)]
            public string lpRebootMsg;

            [MarshalAs(UnmanagedType.LPStr)]
            public string lpCommand;

            [MarshalAs(UnmanagedType.U4)]
            public uint cActions;

            public IntPtr lpsaActions;

            /// <summary>
            /// Computed once per type so that each allocation does not have to measure the layout
            /// again.
            /// </summary>
            public static readonly int Size;

            static SERVICE_FAILURE_ACTIONS()
            {
                Size = Marshal.SizeOf(typeof(SERVICE_FAILURE_ACTIONS));
            }
        }

        /// <summary>
        /// Values must keep these numbers, because they are written as 32-bit integers into the
        /// native action array.
        /// </summary>
        public enum SC_ACTION_TYPE : uint
        {
            SC_ACTION_NONE = 0,
            SC_ACTION_RESTART = 1,
            SC_ACTION_REBOOT = 2,
            SC_ACTION_RUN_COMMAND = 3
        }

        /// <summary>
        /// Two 32-bit fields, Type and Delay in milliseconds. MarshalServiceControlActions steps
        /// through the native array in units of Size, so adding a field changes the stride.
        /// </summary>
        public struct SC_ACTION
        {
            [MarshalAs(UnmanagedType.U4)]
            public SC_ACTION_TYPE Type;

            [MarshalAs(UnmanagedType.U4)]
            public uint Delay;

            public static readonly int Size;

            static SC_ACTION()
            {
                Size = Marshal.SizeOf(typeof(SC_ACTION));
            }
        }

        #endregion

        #region Native Methods
        /// <summary>
        /// This method is used to open a handle to the Service Control Manager (SCM) database.
        /// </summary>
        /// <param name="machineName">Name of the computer, if null, defaults to local computer</param>
        /// <param name="databaseName">NAme of the database. If null, the method opens the Services.exe database. Only the SERVICES_ACTIVE_DATABASE database is supported in Windows XP/2000/NT; therefore this parameter should be null</param>
        /// <param name="accessControl">Specify the access rights to be associated with the returned SCM database handle</param>
        /// <returns></returns>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr OpenSCManager(string machineName, string databaseName, int accessControl);

        /// <summary>
        /// Creates a service object and adds it to the specified service control manager database.
        /// </summary>
        /// <param name="serviceManagerPtr">Handle to the service control manager database</param>
        /// <param name="lpSvcName">Name of the service to install</param>
        /// <param name="lpDisplayName">Display name for the service</param>
        /// <param name="dwDesiredAccess">Access to the service</param>
        /// <param name="dwServiceType">Service type</param>
        /// <param name="dwStartType">When to start the service</param>
        /// <param name="dwErrorControl">Severity of error if this service fails to start</param>
        /// <param name="lpPathName">Fully qualified path to the service binary file</param>
        /// <param name="lpLoadOrderGroup">Load ordering group name</param>
        /// <param name="lpdwTagId">Unique tag value for this service in the group</param>
        /// <param name="lpDependencies">Array of names of services or load ordering groups that must start before this service</param>
        /// <param name="lpServiceStartName">The account name of the account the service is running under</param>
        /// <param name="lpPassword">Password of the account the service is running under</param>
        /// <returns></returns>
        [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr
        CreateService(
            IntPtr serviceManagerPtr,
            string lpSvcName,
            string lpDisplayName,
            uint dwDesiredAccess,
            int dwServiceType,
            int dwStartType,
            int dwErrorControl,
            string lpPathName,
            string lpLoadOrderGroup,
            IntPtr lpdwTagId,
            string lpDependencies,
            string lpServiceStartName,
            string lpPassword);

        /// <summary>
        /// This method closes a handle to the service control manager database or service object
        /// </summary>
        /// <param name="servicePtr">Handle to the service control manager database or service object to close</param>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern void CloseServiceHandle(IntPtr servicePtr);

        /// <summary>
        /// This method opens handle to an existing service.
        /// </summary>
        /// <param name="serviceManagerPtr">Handle to the service control manager database</param>
        /// <param name="serviceName">Name of service</param>
        /// <param name="accessControl">Access to the service</param>
        /// <returns></returns>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr OpenService(IntPtr serviceManagerPtr, string serviceName, uint accessControl);

        /// <summary>
        /// This method marks the specified service for deletion from the service control manager database
        /// </summary>
        /// <param name="servicePtr">The handle of the service</param>
        /// <returns></returns>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool DeleteService(IntPtr servicePtr);

        /// <summary>
        /// Returns last error code.
        /// </summary>
        /// <returns>Last error code</returns>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int GetLastError();

        /// <summary>
        /// The ChangeServiceConfig2 function changes the description of a service. This string is purely informational and should not be used to determine whether a service is running.
        /// </summary>
        /// <param name="serviceHandle">Handle to the service</param>
        /// <param name="infoLevel">Code that identifies the configuration of information to change. Value is SERVICE_CONFIG_DESCRIPTION</param>
        /// <param name="serviceDescription">The new service description</param>
        /// <returns>True if the function succeeds, otherwise false</returns>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool ChangeServiceConfig2(IntPtr serviceHandle, uint infoLevel, ref SERVICE_DESCRIPTION serviceDescription);

        /// <summary>
        /// The ChangeServiceConfig function changes the configuration parameters of a service.
        /// </summary>
        /// <param name="hService">Handle to the service</param>
        /// <param name="lpDependencies">Null separated list of services this service depends on, terminated by a double null</param>
        /// <returns>True if the function succeeds, otherwise false</returns>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool
        ChangeServiceConfig(
            IntPtr hService,
            uint nServiceType,
            uint nStartType,
            uint nErrorControl,
            string lpBinaryPathName,
            string lpLoadOrderGroup,
            IntPtr lpdwTagId,
            [In] char[] lpDependencies,
            string lpServiceStartName,
            string lpPassword,
            string lpDisplayName
        );

        /// <summary>
        /// The ChangeServiceConfig2 function changes the SID type of a service. 
        /// </summary>
        /// <param name="serviceHandle">Handle to the service</param>
        /// <param name="infoLevel">Code that identifies the configuration of information to change. Value is SERVICE_CONFIG_SERVICE_SID_INFO</param>
        /// <param name="serviceSidLevel">The new service sid type</param>
        /// <returns>True if the function succeeds, otherwise false</returns>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool ChangeServiceConfig2(IntPtr serviceHandle, uint infoLevel, ref SERVICE_SID_INFO serviceSidLevel);

        /// <summary>
        /// The ChangeServiceConfig2 function changes the recovery actions of a service upon failure
        /// </summary>
        /// <param name="serviceHandle">Handle to the service</param>
        /// <param name="infoLevel">Code that identifies the configuration of information to change. Value is SERVICE_CONFIG_FAILURE_ACTIONS</param>
        /// <param name="serviceFailureActions">A pointer to the new service failure actions</param>
        /// <returns>True if the function succeeds, otherwise false</returns>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool ChangeServiceConfig2(IntPtr serviceHandle, uint infoLevel, IntPtr serviceFailureActions);

        #endregion

        #region Properties

        /// <summary>
        /// This is the default recovery action set on installed services
        /// </summary>
        public static readonly SC_ACTION[] DefaultRecoveryActions = new[]
        {
            new SC_ACTION
                {
                    // The first failure restarts the service after one minute (60000 ms). Later
                    // failures take no action. The failure count resets after one day, as set in
                    // SetRecoveryOptions.
                    Type = SC_ACTION_TYPE.SC_ACTION_RESTART,
                    Delay = (uint) TimeExtensions.Minutes(1).TotalMilliseconds
                },
            new SC_ACTION
                {
                    Type = SC_ACTION_TYPE.SC_ACTION_NONE,
                    Delay = (uint) TimeExtensions.Minutes(1).TotalMilliseconds
                }
        };

        #endregion

        #region service install/uninstall helper methods

        /// <summary>
        /// Gives the service an unrestricted per-service SID. A failure is only traced, and
        /// installation goes on.
        /// </summary>
        private static void EnablePerServiceSid(IntPtr servicePtr)
        {
            var serviceSid = new SERVICE_SID_INFO
                {
                    dwServiceSidType = SERVICE_SID_TYPE_UNRESTRICTED
                };

            // The trace reports the SID type that was requested. The value is not read back from
            // the service.
            Trace.WriteLine(ChangeServiceConfig2(servicePtr, SERVICE_CONFIG_SERVICE_SID_INFO, ref serviceSid)
                                ? $"InstallServiceStep: Service Sid Info was set to: {serviceSid.dwServiceSidType}" :
                                    "InstallServiceStep: Service Sid info was NOT set.");
        }

        /// <summary>
        /// Copies the description into unmanaged Unicode memory and frees it in every case,
        /// including when the native call throws.
        /// </summary>
        private static void SetServiceDesription(IntPtr servicePtr, string description)
        {
            // A null description yields IntPtr.Zero, which the finally block skips. Install only
            // calls this method with a non-empty string.
            var ptrStrDesc = Marshal.StringToHGlobalUni(description);
            try
            {
                var desc = new SERVICE_DESCRIPTION
                    {
                        description = ptrStrDesc
                    };

                Trace.WriteLine(ChangeServiceConfig2(servicePtr, SERVICE_CONFIG_DESCRIPTION, ref desc)
                                    ? $"SetServiceDescription: Service description was set to: {description}" :
                                        "SetServiceDescription: Service description was NOT set.");
            }
            finally
            {
                if (ptrStrDesc != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrStrDesc);
                }
            }
        }

        /// <summary>
        /// Builds the native failure-actions structure in unmanaged memory and applies it. Returns
        /// false on a failed allocation or a failed native call. An exception from
        /// MarshalServiceControlActions still reaches the caller, after the finally block has freed
        /// whatever was allocated.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "See documentation for wrapping methods for justification.")]
        private static bool SetRecoveryOptions(IntPtr servicePtr, SC_ACTION[] actions)
        {
            // Both pointers start at zero so that the finally block can tell which blocks were
            // actually allocated.
            var actionsPtr = IntPtr.Zero;
            var failureActionsPtr = IntPtr.Zero;
            try
            {
                failureActionsPtr = Marshal.AllocHGlobal(SERVICE_FAILURE_ACTIONS.Size);
                if (failureActionsPtr == IntPtr.Zero)
                {
                    Trace.WriteLine($"Error allocating memory, so unable to set the recovery options for service. Error provided was: 0x{Marshal.GetLastWin32Error():X}");
                    return false;
                }

                // A null or empty array gives IntPtr.Zero with cActions set to 0, which asks for
                // an empty action list.
                actionsPtr = MarshalServiceControlActions(actions);

                var failureActions = new SERVICE_FAILURE_ACTIONS
                    {
                        dwResetPeriod = (uint)TimeExtensions.Days(1).TotalSeconds,
                        lpRebootMsg = null,
                        lpCommand = null,
                        cActions = actions == null ? 0u : (uint)actions.Length,
                        lpsaActions = actionsPtr
                    };

                // fDeleteOld is false because the block is freshly allocated and holds no earlier
                // structure that would need freeing.
                Marshal.StructureToPtr(failureActions, failureActionsPtr, false);

                if (!ChangeServiceConfig2(servicePtr, SERVICE_CONFIG_FAILURE_ACTIONS, failureActionsPtr))
                {
                    Trace.WriteLine($"Error setting the recovery options for service. Error provided was: 0x{Marshal.GetLastWin32Error():X}");
                    return false;
                }
            }
            finally
            {
                // Freed only after the native call, because the structure points into actionsPtr
                // and both blocks must stay alive until ChangeServiceConfig2 returns.
                if (failureActionsPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(failureActionsPtr);
                }

                if (actionsPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(actionsPtr);
                }
            }

            return true;
        }

        /// <summary>
        /// Lays the actions end to end in one block that the caller must free. For example, two
        /// actions take 2 * SC_ACTION.Size bytes, and the second one starts at offset Size. Returns
        /// IntPtr.Zero for null or empty input.
        /// </summary>
        private static IntPtr MarshalServiceControlActions(SC_ACTION[] actions)
        {
            if (actions == null || actions.Length == 0)
            {
                return IntPtr.Zero;
            }

            //Allocate the memory for the SC_ACTION array.
            var actionsPtr = Marshal.AllocHGlobal(SC_ACTION.Size * actions.Length);
            // Throws rather than returning zero, because IntPtr.Zero already means "no actions" to
            // the caller.
            if (actionsPtr == IntPtr.Zero)
            {
                throw new Exception($"Unable to allocate memory for service action, error was: 0x{Marshal.GetLastWin32Error():X}");
            }

            //Serialize each of the service action structures.
            var currentActionPtr = actionsPtr;
            // Each entry is written at the previous address plus Size. The arithmetic uses 64-bit
            // values so that the address is not truncated in a 64-bit process.
            foreach (var a in actions)
            {
                Marshal.StructureToPtr(a, currentActionPtr, false);

                // ReSharper disable PossibleNullReferenceException
                currentActionPtr = (IntPtr)(currentActionPtr.ToInt64() + SC_ACTION.Size);
                // ReSharper restore PossibleNullReferenceException
            }

            return actionsPtr;
        }

        #endregion

        /// <summary>
        /// This method wraps lpDependencies so at that dependencies can be set properly. It creates a character array with
        /// a series of strings separated by a terminating null character and then a final null character after all the strings.
        /// </summary>
        /// <param name="dependencies">A list of services that this service depends on</param>
        [System.ComponentModel.Localizable(false)]
        private static Char[] GetDependencyCharArray(IEnumerable<string> dependencies)
        {
            // Null and empty input both give the double-null string, which replaces the current
            // dependencies with an empty list.
            if (dependencies == null)
            {
                return "\0\0".ToCharArray();
            }

            var dependenciesList = dependencies.ToList();
            // Every name is followed by its own null, and one more null ends the list. For
            // example, {"A","B"} becomes "A\0B\0\0".
            var ret = dependenciesList.Any()
                        ? dependenciesList.Aggregate(string.Empty, (current, dependency) => current + $"{dependency}\0") + "\0"
                        : "\0\0";

            return ret.ToCharArray();
        }

        /// <summary>
        /// This method install the service with the specified parameters. It does not start the service.
        /// </summary>
        /// <param name="binaryPath">Path to the service binary</param>
        /// <param name="serviceName">Service Name</param>
        /// <param name="displayName">The name that appears for the service in the services console</param>
        /// <param name="description">The description for the service</param>
        /// <param name="username">
        /// The name of the account under which the service will run.
        /// If you specify an account name other than NT Authority\LocalService, NT Authority\NetworkService, or LocalSystem, the account must have the “Log on as a service” right.
        /// This account specified here is typically a domain\user account. This account does not need to be a member of the Administrators group.
        /// </param>
        /// <param name="password">Password for account</param>
        /// <returns>True on success, otherwise false</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "See documentation for wrapping methods for justification.")]
        public static bool Install(string binaryPath, string serviceName, string displayName, string description, string username, string password)
        {
            // An empty string is rejected in the same way as null, and both cases throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(binaryPath))
            {
                throw new ArgumentNullException("binaryPath");
            }

            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            var servicePtr = IntPtr.Zero;
            var servicePtrs = IntPtr.Zero;
            try
            {
                // The local machine and the active database are used, because both arguments are
                // null.
                servicePtrs = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
                if (servicePtrs == IntPtr.Zero)
                {
                    Trace.WriteLine($"Error connecting to Service Control Manager, so unable to create service {serviceName}. Error provided was: 0x{Marshal.GetLastWin32Error():X}");
                    return false;
                }

                // Creates a disabled, own-process service with normal error control, no load-order
                // group, no tag and no dependencies. Null username and password are passed through
                // unchanged to the native call.
                servicePtr = CreateService(
                    servicePtrs,
                    serviceName,
                    displayName,
                    SERVICE_ALL_ACCESS,
                    SERVICE_WIN32_OWN_PROCESS,
                    SERVICE_DISABLED,
                    SERVICE_ERROR_NORMAL,
                    binaryPath,
                    null,
                    IntPtr.Zero,
                    null,
                    username,
                    password
                    );

                if (servicePtr == IntPtr.Zero)
                {
                    Trace.WriteLine($"Failed to install service: {serviceName} Last Error was: 0x{GetLastError():X}");
                    return false;
                }

                // The SID, description and recovery steps run only after the service exists. Their
                // failures are traced but do not change the result, so true means only that the
                // service was created.
                EnablePerServiceSid(servicePtr);

                if (!string.IsNullOrEmpty(description))
                {
                    SetServiceDesription(servicePtr, description);
                }
                else
                {
                    Trace.WriteLine("Service Install: Service description was not supplied.");
                }

                if (SetRecoveryOptions(servicePtr, DefaultRecoveryActions))
                {
                    Trace.WriteLine($"Service Install: Default recovery options set for service: {serviceName}.");
                }
                else
                {
                    Trace.WriteLine($"Service Install: Failed to set the default recovery options set for service: {serviceName}.");
                }

                return true;
            }
            finally
            {
                // The service handle is closed before the manager handle it was opened from.
                if (servicePtr != IntPtr.Zero)
                {
                    CloseServiceHandle(servicePtr);
                }

                if (servicePtrs != IntPtr.Zero)
                {
                    CloseServiceHandle(servicePtrs);
                }
            }
        }

        /// <summary>
        /// This method sets the service dependencies
        /// </summary>
        /// <param name="serviceName">Name of service to set dependencies to</param>
        /// <param name="dependencies">List of services that this service will depend on</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "See documentation for wrapping methods for justification.")]
        public static bool SetServiceDependencies(string serviceName, IEnumerable<string> dependencies)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            var servicePtrs = IntPtr.Zero;
            var servicePtr = IntPtr.Zero;
            try
            {
                servicePtrs = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
                if (servicePtrs == IntPtr.Zero)
                {
                    Trace.WriteLine($"Error connecting to Service Control Manager. Error provided was: 0x{Marshal.GetLastWin32Error():X}");
                    return false;
                }

                // Only query and change rights are requested, which is the least that
                // ChangeServiceConfig needs.
                servicePtr = OpenService(servicePtrs, serviceName, SERVICE_QUERY_CONFIG | SERVICE_CHANGE_CONFIG);
                if (servicePtr == IntPtr.Zero)
                {
                    Trace.WriteLine($"Failed to open service: {serviceName} Error provided was: 0x{GetLastError():X}");
                    return false;
                }

                // The dependency list is always sent, so callers cannot leave the existing
                // dependencies untouched. Null replaces them with an empty list.
                var ret = ChangeServiceConfig(
                    servicePtr,
                    SERVICE_NO_CHANGE,      //No service type change
                    SERVICE_NO_CHANGE,      //No start type change
                    SERVICE_NO_CHANGE,      //No error control change
                    null,                   //Don't care to change binary path
                    null,                   //Don't care to change load order group
                    IntPtr.Zero,            //Don't care to change tag id
                    GetDependencyCharArray(dependencies),
                    null,                   //Don't care to change service start name
                    null,                   //Don't care to change service password
                    null                    //Don't care to change service display name
                );

                if (ret == false)
                {
                    Trace.WriteLine($"Failed to change service dependenices for service {serviceName}. Error provided was: 0x{GetLastError():X}");
                    return false;
                }
            }
            finally
            {
                if (servicePtr != IntPtr.Zero)
                {
                    CloseServiceHandle(servicePtr);
                }

                if (servicePtrs != IntPtr.Zero)
                {
                    CloseServiceHandle(servicePtrs);
                }
            }

            return true;
        }

        /// <summary>
        /// This method sets the service recovery options of an existing service
        /// </summary>
        /// <param name="serviceName">Name of service to set recovery options to</param>
        /// <param name="actions">List of recovery actions in priority order</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "See documentation for wrapping methods for justification.")]
        public static void SetServiceRecoveryOptions(string serviceName, SC_ACTION[] actions)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            var servicePtrs = IntPtr.Zero;
            var servicePtr = IntPtr.Zero;
            try
            {
                // Failures are traced and the method returns without a result, so callers cannot
                // tell whether the recovery options were applied.
                servicePtrs = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
                if (servicePtrs == IntPtr.Zero)
                {
                    Trace.WriteLine($"Error connecting to Service Control Manager, so unable to set the recovery options. Error provided was: 0x{Marshal.GetLastWin32Error():X}");
                    return;
                }

                servicePtr = OpenService(servicePtrs, serviceName, SERVICE_ALL_ACCESS);
                if (servicePtr == IntPtr.Zero)
                {
                    Trace.WriteLine($"Error opening service {serviceName} for modification, so unable to set the recovery options. Error provided was: 0x{Marshal.GetLastWin32Error():X}");
                    return;
                }

                // The boolean result of SetRecoveryOptions is discarded here. Null or empty
                // actions set an empty action list with a one-day reset period.
                SetRecoveryOptions(servicePtr, actions);
            }
            finally
            {
                if (servicePtr != IntPtr.Zero)
                {
                    CloseServiceHandle(servicePtr);
                }

                if (servicePtrs != IntPtr.Zero)
                {
                    CloseServiceHandle(servicePtrs);
                }
            }
        }

        /// <summary>
        /// Returns false when the manager or the service cannot be opened, without tracing.
        /// Otherwise it returns the result of DeleteService, which only marks the service for
        /// deletion.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "See documentation for wrapping methods for justification.")]
        public static bool RemoveService(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            var servicePtr = IntPtr.Zero;
            var servicePtrs = IntPtr.Zero;
            try
            {
                servicePtrs = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
                if (servicePtrs == IntPtr.Zero)
                {
                    return false;
                }

                servicePtr = OpenService(servicePtrs, serviceName, DELETE);
                if (servicePtr == IntPtr.Zero)
                {
                    return false;
                }

                return DeleteService(servicePtr);
            }
            finally
            {
                if (servicePtr != IntPtr.Zero)
                {
                    CloseServiceHandle(servicePtr);
                }

                if (servicePtrs != IntPtr.Zero)
                {
                    CloseServiceHandle(servicePtrs);
                }
            }
        }
    }
}
