using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.WebApplication.Properties;

namespace Obrotro.DeliveryServices.WebApplication
{
    /// <summary>
    /// Logger class for the Web Application.
    /// </summary>
    [LoggingConstantsClassAttribute()]
    public static class WebApplicationLogger
    {
        /// <summary>
        /// The Web Application category. Category ID is 1.
        /// </summary>
        [LoggingCategoryAttribute("Web Application")]
        public static readonly short WebApplicationCategory = 1;

        /// <summary>
        /// ApplicationStarting Id.
        /// </summary>
        public static readonly short ApplicationStartingId = 1;

        /// <summary>
        /// ApplicationStopping Id.
        /// </summary>
        public static readonly short ApplicationStoppingId = 2;

        /// <summary>
        /// FailedToParseRoutes Id.
        /// </summary>
        public static readonly short FailedToParseRoutesId = 3;

        /// <summary>
        /// The startup initialization error id. This is logged on the back of a related exception being
        ///   thrown, allowing us to correlate a MVC startup module exception with startup failing for original issue
        ///   inside a startup module.
        /// </summary>
        public static readonly short StartupInitializationErrorId = 4;

        /// <summary>
        /// Application has started.
        /// </summary>
        internal static void ApplicationStarted()
        {
            // Written only once the container exists, since the startup host calls this after
            // service locator setup and the first round of startup modules; calling it earlier
            // would log before those services are ready.
            Logger.LogMessage(WebApplicationLogger.ApplicationStartingId, WebApplicationLogger.WebApplicationCategory, MessageType.Information, null, Resources.WebApplicationStarting);
        }

        /// <summary>
        /// Application is stopping.
        /// </summary>
        internal static void ApplicationStopping()
        {
            // No exception is passed for an informational stop message, so the null argument is
            // expected here.
            Logger.LogMessage(WebApplicationLogger.ApplicationStoppingId, WebApplicationLogger.WebApplicationCategory, MessageType.Information, null, Resources.WebApplicationStopping);
        }

        /// <summary>
        /// Failed to parse routing configuration information.
        /// </summary>
        /// <param name="ex">The exception.</param>
        internal static void FailedToParseRoutes(Exception ex)
        {
            // The exception is attached so the route parse failure is logged with its cause; the
            // caller rethrows after this, so logging is the only handling.
            Logger.LogMessage(WebApplicationLogger.FailedToParseRoutesId, WebApplicationLogger.WebApplicationCategory, MessageType.Error, ex, Resources.FailedToParseRoutes);
        }

        /// <summary>
        /// Logs a startup initialization error.
        /// </summary>
        /// <param name="ex">The exception.</param>
        internal static void StartupInitializationError(Exception ex)
        {
            // Shares the Web Application category with the other ids; the ids in this class must
            // stay distinct so each message can be told apart.
            Logger.LogMessage(WebApplicationLogger.StartupInitializationErrorId, WebApplicationLogger.WebApplicationCategory, MessageType.Error, ex, Resources.StartupInitializationError);
        }
    }
}
