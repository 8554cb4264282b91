using System;
using System.Web;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Web.Route;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.WebApplication
{
    /// <summary>
    /// Default MVC application implementation.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        /// <summary>
        /// Tracer name for this code library.
        /// </summary>
        public static readonly string WebApplicationTracerName = TracerManager.OBROTRO_PREFIX + "WebApplication";

        #region Tracing

        /// <summary>
        /// Instance of Tracer for the class.
        /// </summary>
        private static readonly Tracer tracer = TracerManager.GetTracer(MvcApplication.WebApplicationTracerName);

        #endregion Tracing

        /// <summary>
        /// Handles the application start.
        /// </summary>
        protected void Application_Start()
        {
            try
            {
                tracer.WriteInformation("Application_Start Starts");

                #region windsor_registration

                // Set up the Service Locator container first.

                tracer.WriteInformation("Set up container...");
                // The container must exist before any startup module runs, because modules
                // register their components into the container behind the locator.
                WindsorServiceLocatorInitializer.Initialize();
               
                // Applied once at startup, this stops MVC adding its version header to every
                // response.
                System.Web.Mvc.MvcHandler.DisableMvcResponseHeader = true;

                // Run any registered startup modules. Startup modules ARE PROHIBITED from USING ANY
                // lib stuff that, in turn, is using the ServiceLocator.
                try
                {
                    // Modules register components here; if one fails, the failure is logged twice,
                    // once by the module error and once as a startup initialization error, and
                    // then rethrown.
                    StartupModulesHelper.RunStartupModules();
                }
                catch (StartupModuleException ex)
                {
                    // Log the startup exception. The reason we're doing it here is that we want to log both
                    // the startup module error and more generally that initialization failed, so that
                    // we stand a good chance of finding the issue when scouring ILM messages.
                    WebApplicationLogger.StartupInitializationError(ex);
                    // Rethrowing keeps startup from continuing with a half-registered container.
                    throw;
                }
                tracer.WriteInformation("Container set up");

                #endregion windsor_registration

                #region logging_and_routing

                // So our container is alive, PARTY! LETS LOG.
                WebApplicationLogger.ApplicationStarted();

                // Register our routes
                try
                {
                    // Routes are mapped only after the application-start log, so a route failure
                    // is logged against a running logger and then rethrown to abort startup.
                    RouteHelper.MapAllRoutes();
                }
                catch (Exception ex) 
                {
                    WebApplicationLogger.FailedToParseRoutes(ex);
                    throw;
                }
                #endregion logging_and_routing

                #region configuration_events

                // Initialize user-provided components
                try
                {
                    // Module initialization runs after routes are mapped, so modules can rely on
                    // both registered services and routes.
                    StartupModulesHelper.Initialize();
                }
                catch (StartupModuleException ex)
                {
                    // Log the startup exception. The reason we're doing it here is that we want to log both
                    // the startup module error and more generally that initialization failed, so that
                    // we stand a good chance of finding the issue when scouring ILM messages.
                    WebApplicationLogger.StartupInitializationError(ex);
                    throw;
                }
                #endregion configuration_events

                tracer.WriteInformation("Application_Start complete");
            }
            catch (Exception ex)
            {
                // Every failure above, whether already logged or not, is also traced here before
                // being rethrown, so the tracer records startup failures even if the logger itself
                // failed.
                tracer.WriteError("Application_Start encountered an exception: {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Handles the application end.
        /// </summary>
        protected void Application_End()
        {
            WebApplicationLogger.ApplicationStopping();
        }

        /// <summary>
        /// The Session_OnStart event is raised when a session begins (when a new client request
        ///   does not send a cookie for an existing session). This is used to trace new sessions in the system.
        /// </summary>
        protected void Session_OnStart()
        {
            // The session id is read only for tracing; nothing else depends on it.
            string sessionId = this.Session.SessionID;
            tracer.WriteVerbose("Started Session: {0}", sessionId);
        }

        /// <summary>
        /// The Session_OnEnd event is raised when a session ends. This can happen either explicitly (for example,
        ///   in the case of user logout) or implicitly (when the session times out from inactivity). This is
        ///   used to trace ended sessions in the system.
        /// </summary>
        protected void Session_OnEnd()
        {
            // Ending sessions are traced the same way as starting ones, so start and end can be
            // matched by id.
            string sessionId = this.Session.SessionID;
            tracer.WriteVerbose("Ended Session: {0}", sessionId);
        }
    }
}
