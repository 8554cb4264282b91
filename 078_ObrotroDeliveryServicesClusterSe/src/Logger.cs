namespace Obrotro.DeliveryServices.ClusterService.PowerShell
{
	using System;

    using Obrotro.DeliveryServices.ClusterService.PowerShell.Properties;
    using Obrotro.DeliveryServices.Diagnostics;
	using Obrotro.DeliveryServices.Logging.Attributes;
	using Obrotro.DeliveryServices.Logging.Common;

	/// <summary>
	/// Display constants of the logging library.
	/// </summary>
	[LoggingConstantsClass]
	public static class Logger
	{
		/// <summary>
		/// The logger tracer object
		/// </summary>
        private static readonly Tracer Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "ClusterService.PowerShell");

		/// <summary>
		/// Log category identifier for cluster config module
		/// </summary>
		[LoggingCategory("Obrotro Cluster Service")]
        public const short LoggingCategory = 2203;

        /// <summary>
        /// Message format version 1 id of "Deployment setup threw." message,
        /// </summary>
        public const short DeployException = 1;

        /// <summary>
        /// Log mesage Format 1 Id for  "Deployment rollback threw." message
        /// </summary>
        public const short DeployRollbackException = 2;

        /// <summary>
        /// Logs the given message with Tracelevel Error
        /// </summary>
        /// <param name="msg">Message</param>
        /// <param name="args">Arguments</param>
        public static void TraceError(string msg, params object[] args)
        {
            // Messages are format strings; braces in msg without args must be escaped.
            Tracer.WriteError(msg, args);
        }

        /// <summary>
        /// Logs the given message with tracelevel info
        /// </summary>
        /// <param name="msg">Message</param>
        /// <param name="args">Arguments</param>
        public static void TraceInfo(string msg, params object[] args)
        {
            Tracer.WriteInformation(msg, args);
        }

        /// <summary>
        /// Logs the given message with tracelevel verbose.
        /// </summary>
        /// <param name="msg">Message</param>
        /// <param name="args">Arguments</param>
        public static void TraceVerbose(string msg, params object[] args)
        {
            Tracer.WriteVerbose(msg, args);
        }

        /// <summary>
        /// Logs the given message with TraceWarning level.
        /// </summary>
        /// <param name="msg">Message</param>
        /// <param name="args">Arguments</param>
        public static void TraceWarning(string msg, params object[] args)
        {
            Tracer.WriteWarning(msg, args);
        }

        /// <summary>
        /// Logs the specified exception as Deploy Exception (1)
        /// </summary>
        /// <param name="ex">Exception</param>
        public static void LogDeployException(Exception ex)
        {
            // Code 1 pairs with the setup message so log consumers can tell setup and rollback
            // failures apart.
            LogException(DeployException, ex, Resources.ExceptionInDeployment_Error_LogMessage);
        }

        /// <summary>
        /// Logs the specified exception as Deploy Rollback Exception (2)
        /// </summary>
        /// <param name="ex">Exception</param>
        public static void LogDeployRollbackException(Exception ex)
        {
            // Code 2 marks rollback failures, which are logged but never rethrown.
            LogException(DeployRollbackException, ex, Resources.ExceptionInDeploymentRollback_Error_LogMessage);
        }

        /// <summary>
        /// Logs the Exception.
        /// </summary>
        /// <param name="code">Code of the message</param>
        /// <param name="exception">Exception</param>
        /// <param name="msg">Message</param>
        private static void LogException(short code, Exception exception, string msg)
        {
            // All exceptions are logged as errors under category 2203.
            Logging.Common.Logger.LogMessage(code, LoggingCategory, MessageType.Error, exception, msg);
        }
	}
}
