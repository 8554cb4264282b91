#region File Creation Information

//
// Filename: ServiceControllerBase.cs
// Description: Base class for implementing service controllers
//
// Services that want to take advantage of the common execution 
// logic can inherit from this class and implement the template adaptor 
// methods defined.
//

#endregion

namespace Obrotro.DeliveryServices.Helpers
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;

    /// <summary>
    /// Base class for implementing service controllers
    /// </summary>
    /// <typeparam name="TServiceType">The service type</typeparam>
    /// <typeparam name="TServiceContract">The service contract</typeparam>
    public abstract class ServiceControllerBase<TServiceType, TServiceContract>
    {
        /// <summary>
        /// The service close timeout
        /// </summary>
        private static readonly TimeSpan CloseTimeoutSeconds = TimeSpan.FromSeconds(5);

        /// <summary>
        /// The service open timeout
        /// </summary>
        private static readonly TimeSpan OpenTimeoutSeconds = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Gets the service URI.
        /// </summary>
        /// <value>The service URI.</value>
        public abstract Uri ServiceUri { get; }

        /// <summary>
        /// Gets the service binding.
        /// </summary>
        /// <returns>The service binding.</returns>
        public abstract Binding GetServiceBinding();

        /// <summary>
        /// Gets the service open timeout.
        /// </summary>
        /// <value>The open timeout.</value>
        public virtual TimeSpan OpenTimeOut
        {
            get { return OpenTimeoutSeconds; }
        }

        /// <summary>
        /// Gets the service close timeout.
        /// </summary>
        /// <value>The close timeout.</value>
        public virtual TimeSpan CloseTimeOut
        {
            get { return CloseTimeoutSeconds; }
        }

        /// <summary>
        /// Gets or sets the service host.
        /// </summary>
        /// <value>The host.</value>
        public virtual ServiceHost Host { get; set; }

        #region Service Methods

        /// <summary>
        /// Initializes and opens the service.
        /// </summary>
        public virtual void InitializeService()
        {
            // Logged before the host exists, so a failure while constructing, configuring or
            // opening the host still leaves a record of which address was attempted.
            ServiceLogger.InitializeService(ServiceUri);

            // The host is created from the service type, not an instance, so each call builds a
            // new host. Calling this again without terminating replaces the reference to the
            // earlier host.
            this.Host = new ServiceHost(typeof(TServiceType), ServiceUri);

            // Attach to the host events.
            Host.Faulted += HostFaulted;
            // Both handlers are attached before configuration and opening, so a fault raised
            // during Open is also logged.
            Host.Closing += this.HostClosing;

            // configure the service.
            this.ConfigureService();

            // open the service.
            Host.Open();

            // Reached only when Open returns without throwing; a failed open skips this entry and
            // the exception propagates to the caller.
            ServiceLogger.ServiceOpened(ServiceUri);
        }

        /// <summary>
        /// Allows a service to apply any customisation it requires to the service host.
        /// </summary>
        protected virtual void ConfigureService()
        {
            // Derived classes that override ConfigureService and do not call this base method must
            // add their own endpoint before the host is opened.
            Host.AddServiceEndpoint(typeof(TServiceContract), GetServiceBinding(), ServiceUri);
        }

        /// <summary>
        /// Terminates the service.
        /// </summary>
        public virtual void TerminateService()
        {
            try
            {
                ServiceLogger.ServiceTerminating();
                // Runs before the null and state checks, so it is called even when no host was
                // ever created.
                this.BeforeTerminate();

                // Shut down the StreamApp host.
                if (Host != null)
                {
                    // Close is attempted only from the Opened state; a host in any other state is
                    // aborted before the assignment below.
                    if (Host.State == CommunicationState.Opened)
                    {
                        // A TimeoutException thrown here skips the assignment to null, so Host is
                        // still set when the catch block runs.
                        Host.Close(this.CloseTimeOut);
                    }
                    else
                    {
                        Host.Abort();
                    }

                    this.Host = null;
                }
            }
            catch (TimeoutException)
            {
                // Closing host timed out. Force an abort.
                ServiceLogger.TerminationTimeout();

                if (Host != null)
                {
                    // Abort tears the host down immediately without waiting for in-flight work;
                    // the timeout is logged as a warning and is not rethrown.
                    Host.Abort();
                }
            }
            catch (Exception exception)
            {
                // Unhandled exception whilst closing.
                ServiceLogger.TerminationError(exception);
                // Other errors are logged and rethrown, but AfterTerminate in the finally block
                // still runs first.
                throw;
            }
            finally
            {
                this.AfterTerminate();
            }
        }

        /// <summary>
        /// Method invoked before the service is terminated.
        /// </summary>
        protected virtual void BeforeTerminate()
        {
        }

        /// <summary>
        /// Method invoked after the service is terminated.
        /// </summary>
        protected virtual void AfterTerminate()
        {
        }

        #endregion

        #region Host Event Handlers

        /// <summary>
        /// Handler for the host closing event.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Empty event arguments.</param>
        private void HostClosing(object sender, EventArgs e)
        {
            ServiceLogger.ServiceClosing();

            // Detaching both handlers here means a fault raised after closing begins is not logged
            // by this controller.
            Host.Faulted -= HostFaulted;
            Host.Closing -= this.HostClosing;
        }

        /// <summary>
        /// Handler for the host faulted event.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Empty event arguments.</param>
        private static void HostFaulted(object sender, EventArgs e)
        {
            ServiceLogger.ServiceFaulted();
        }

        #endregion
    }
}
