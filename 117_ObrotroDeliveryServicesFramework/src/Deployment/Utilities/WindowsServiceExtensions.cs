using System;
using System.ServiceProcess;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Utilities
{
    /// <summary>
    /// Extensions methods on the <see cref="ServiceController"/> to enable better interaction with services
    /// </summary>
    /// <remarks>
    /// These methods are based upon the articles written here: http://msdn.microsoft.com/en-us/library/windows/desktop/ee156618(v=vs.85).aspx.
    /// </remarks>
    public static class WindowsServiceExtensions
    {
        /// <summary>
        /// The controller of the service, or null if the service isnt registered on the system
        /// </summary>
        public static ServiceController GetService(this string serviceName)
        {
            // ServiceUtilities.GetService throws for a null or empty name; here that is no service.
            return string.IsNullOrEmpty(serviceName) ? null : ServiceUtilities.GetService(serviceName);
        }

        /// <summary>
        /// Gets the service status
        /// </summary>
        /// <param name="serviceName">The name of the service</param>
        /// <returns>The service status, or null if the service isnt registered on the system</returns>
        public static ServiceControllerStatus? GetServiceStatus(this string serviceName)
        {
            // GetService is expected to return null for an unregistered service; the controller is
            // disposed on every path, including the early null return.
            using (var serviceController = serviceName.GetService())
            {
                // A missing service is reported as a null status rather than an exception, so
                // callers must treat null as "not installed".
                if (serviceController == null)
                {
                    Trace.WriteLine(String.Format("WindowsServiceExtensions:GetServiceStatus Service {0} not found", serviceName));
                    return null;
                }

                return serviceController.Status;
            }
        }

        /// <summary>
        /// Shuts down the specified service 
        /// </summary>
        /// <param name="serviceName">The name of the windows service to shut down</param>
        /// <param name="timeOutPeriod">The TimeSpan to wait while the service performs the operation. This operation will wait indefinetely if this value is negative</param>
        /// <remarks>
        /// Attempting to shutdown a service that is in an already stopped state will perform no operation
        /// </remarks>
        public static void ShutDownService(this string serviceName, TimeSpan timeOutPeriod)
        {
            using (var serviceController = serviceName.GetService())
            {
                // Stopping a service that is not registered is a silent no-op here, unlike
                // StartService, which throws.
                if(serviceController == null)
                {
                    Trace.WriteLine(String.Format("WindowsServiceExtensions:ShutDownService Service {0} not found", serviceName));
                    return;
                }
                serviceController.ShutDownService(timeOutPeriod);
            }
        }

        /// <summary>
        /// Shuts down the specified service 
        /// </summary>
        /// <param name="serviceController">The windows service controller to shut down</param>
        /// <param name="timeOutPeriod">The TimeSpan to wait while the service performs the operation. This operation will wait indefinetely if this value is negative</param>
        /// <remarks>
        /// Attempting to shutdown a service that is in an already stopped state will perform no operation
        /// </remarks>
        public static void ShutDownService(this ServiceController serviceController, TimeSpan timeOutPeriod)
        {
            // An already stopped service returns before Stop is called, so repeated shutdowns are
            // harmless.
            if (serviceController.Status == ServiceControllerStatus.Stopped)
            {
                Trace.WriteLine(String.Format("The service: {0} is already in the stopped state.", serviceController.ServiceName));
                return;
            }

            // A service that does not accept stop requests is left running without an error;
            // callers cannot tell this apart from success.
            if (!serviceController.CanStop)
            {
                Trace.WriteLine(String.Format("The service {0} cannot be stopped", serviceController.ServiceName));
                return;
            }

            Trace.WriteLine(String.Format("Attempting to stop the service: {0} with a timeout period of: {1}",
                                          serviceController.ServiceName,
                                          timeOutPeriod < TimeSpan.Zero ? "infinite" : timeOutPeriod.ToString()));
            // Stop only sends the request; the wait below is what makes this call block until the
            // service reports Stopped.
            serviceController.Stop();
            try
            {
                // A negative timeout selects the overload without a timeout, which waits for as
                // long as the service takes.
                if(timeOutPeriod < TimeSpan.Zero) //Block indefinetely
                {
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                }
                else //Block until timeout
                {
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeOutPeriod);
                }

            }
            catch (System.ServiceProcess.TimeoutException)
            {
                Trace.WriteLine(String.Format("The service: {0} failed to stop within a timeout period of: {1}",
                                              serviceController.ServiceName,
                                              timeOutPeriod));

                // The library timeout is replaced with a ServiceOperationTimeOutException carrying
                // the expected state, name and timeout, so callers catch one type for every
                // operation.
                throw new ServiceOperationTimeOutException
                              {
                                  ExpectedState = ServiceControllerStatus.Stopped,
                                  ServiceName = serviceController.ServiceName,
                                  Timeout = timeOutPeriod
                              };
            }
        }

        /// <summary>
        /// Starts a service
        /// </summary>
        /// <param name="serviceName">The name of the service</param>
        /// <param name="timeOutPeriod">The TimeSpan to wait while the service performs the operation. This operation will wait indefinetely if this value is negative</param>
        /// <remarks>
        /// Attempting to start a service that is already running will perform no operation
        /// </remarks>
        public static void StartService(this string serviceName, TimeSpan timeOutPeriod)
        {
            using (var serviceController = serviceName.GetService())
            {
                // Unlike ShutDownService, starting a service that is not registered is treated as
                // a caller error.
                if (serviceController == null)
                {
                    throw new ArgumentOutOfRangeException("serviceName");
                }
                serviceController.StartService(timeOutPeriod);
            }
        }

        /// <summary>
        /// Starts a service
        /// </summary>
        /// <param name="serviceController">The service to start</param>
        /// <param name="timeOutPeriod">The TimeSpan to wait while the service performs the operation. This operation will wait indefinetely if this value is negative</param>
        /// <remarks>
        /// Attempting to start a service that is already running will perform no operation
        /// </remarks>
        public static void StartService(this ServiceController serviceController, TimeSpan timeOutPeriod)
        {
            // Only Running short-circuits; a service that is Paused or StartPending still goes to
            // Start, which may fail for those states.
            if (serviceController.Status == ServiceControllerStatus.Running)
            {
                Trace.WriteLine(String.Format("The service: {0} is already in the running state.", serviceController.ServiceName));
                return;
            }

            Trace.WriteLine(String.Format("Attempting to start the service: {0} with a timeout period of: {1}",
                                          serviceController.ServiceName,
                                          timeOutPeriod < TimeSpan.Zero ? "infinite" : timeOutPeriod.ToString()));
            serviceController.Start();
            try
            {
                if(timeOutPeriod < TimeSpan.Zero) //Block indefinetely
                {
                    serviceController.WaitForStatus(ServiceControllerStatus.Running);
                }
                else //Block until timeout
                {
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, timeOutPeriod);
                }
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                Trace.WriteLine(String.Format("The service: {0} failed to start within a timeout period of: {1}",
                                              serviceController.ServiceName,
                                              timeOutPeriod));

                throw new ServiceOperationTimeOutException
                              {
                                  ExpectedState = ServiceControllerStatus.Running,
                                  ServiceName = serviceController.ServiceName,
                                  Timeout = timeOutPeriod
                              };
            }
        }

        /// <summary>
        /// Pauses this service, allowing it to be continued at some later time
        /// </summary>
        /// <param name="serviceController">The service object representing the running service controller</param>
        /// <param name="timeOutPeriod">The TimeSpan to wait while the service performs the operation</param>
        public static void PauseService(this ServiceController serviceController, TimeSpan timeOutPeriod)
        {
            // Pause has no negative-timeout branch; the timeout is passed straight to
            // WaitForStatus.
            if (serviceController.Status == ServiceControllerStatus.Paused)
            {
                Trace.WriteLine(String.Format("The service: {0} is already in the paused state.", serviceController.ServiceName));
                return;
            }

            Trace.WriteLine(String.Format("Attempting to Pause the service: {0} with a timeout period of: {1}", serviceController.ServiceName, timeOutPeriod));
            serviceController.Pause();
            try
            {
                // The wait ends at Paused, so this call also blocks through any PausePending
                // state.
                serviceController.WaitForStatus(ServiceControllerStatus.Paused, timeOutPeriod);
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                Trace.WriteLine(String.Format("The service: {0} failed to pause within a timeout period of: {1}",
                                              serviceController.ServiceName,
                                              timeOutPeriod));

                throw new ServiceOperationTimeOutException
                              {
                                  ExpectedState = ServiceControllerStatus.Paused,
                                  ServiceName = serviceController.ServiceName,
                                  Timeout = timeOutPeriod
                              };
            }
        }

        /// <summary>
        /// Continues a paused windows service
        /// </summary>
        /// <param name="serviceController">The service object representing the paused service controller</param>
        /// <param name="timeOutPeriod">The TimeSpan to wait while the service performs the operation</param>
        public static void ContinueService(this ServiceController serviceController, TimeSpan timeOutPeriod)
        {
            // Only Running short-circuits; Continue is sent in any other state, including Stopped.
            if (serviceController.Status == ServiceControllerStatus.Running)
            {
                Trace.WriteLine(String.Format("The service: {0} is already in the running state.", serviceController.ServiceName));
                return;
            }

            Trace.WriteLine(String.Format("Attempting to contine the service: {0} with a timeout period of: {1}", serviceController.ServiceName, timeOutPeriod));
            serviceController.Continue();
            try
            {
                // As with Pause, a negative timeout is not treated as infinite here.
                serviceController.WaitForStatus(ServiceControllerStatus.Running, timeOutPeriod);
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                Trace.WriteLine(String.Format("The service: {0} failed to continue within a timeout period of: {1}",
                                              serviceController.ServiceName,
                                              timeOutPeriod));

                throw new ServiceOperationTimeOutException
                              {
                                  ExpectedState = ServiceControllerStatus.Running,
                                  ServiceName = serviceController.ServiceName,
                                  Timeout = timeOutPeriod
                              };
            }
        }
    }
}
