using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.Logging.Common.Properties;
using Microsoft.Practices.ServiceLocation;

namespace Obrotro.DeliveryServices.Logging.Common
{
	/// <summary>
	/// A logger implementation.
	/// </summary>
	public static class Logger
	{
		/// <summary>
		/// The logging category of the logger itself.
		/// </summary>
		[LoggingCategory("Obrotro Logger")]
		public const ushort LoggingCategory = 1; 

		/// <summary>
		/// Event codes are numbered apart from categories; sharing the value 1 with LoggingCategory
		/// is allowed.
		/// </summary>
		public const ushort WriteEventFailedCode = 1;
		public const ushort GeneralErrorCode = 2;
		public const ushort GeneralMessageCode = 3;

		#region Properties

		/// <summary>
		/// Public and writable, so callers can replace the fallback logger that the Default*
		/// methods write to.
		/// </summary>
		public static ILogger DefaultEventLog = new DefaultEventLogger();
        
        #endregion

		#region static methods

		/// <summary>
		/// Logs the failed to write to log.
		/// </summary>
		/// <param name="ex">The ex.</param>
		public static void FailedToWriteToLog(Exception ex)
		{
		    DefaultEventLog.LogMessage(GeneralErrorCode, LoggingCategory, MessageType.ERROR, ex, Resources.ErrorWritingToEventLog);
		}

		/// <summary>
		/// Logs an exception message to the default event log.
		/// </summary>
		/// <param name="exception">The exception.</param>
		/// <param name="message">The message.</param>
		public static void DefaultLogException(Exception exception, string message)
		{
			DefaultEventLog.LogMessage(GeneralErrorCode, LoggingCategory, MessageType.ERROR, exception, message);
		}

		/// <summary>
		/// Common method for logging text messages.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="messageType">Type of the message.</param>
		public static void DefaultLogMessage(string message, MessageType messageType)
		{
            DefaultEventLog.LogMessage(GeneralMessageCode, LoggingCategory, messageType, null, message);
		}

        /// <summary>
        /// Negative ids are rejected before the cast, so the ushort conversion never wraps a
        /// negative value into a large one.
        /// </summary>
        public static void LogMessage(short eventId, short categoryId, MessageType severity, Exception ex, string message)
        {
            if (eventId < 0)
            {
                throw new ArgumentOutOfRangeException("eventId");
            }

            if (categoryId < 0)
            {
                throw new ArgumentOutOfRangeException("categoryId");
            }

            LogMessageInternal((ushort)eventId, (ushort)categoryId, severity, ex, message);
        }

        private static void LogMessageInternal(ushort eventId, ushort categoryId, MessageType severity, Exception ex, string message)
        {
            try
            {
                // The logger is looked up on every call, so a registration change takes effect on
                // the next message.
                var eventLog = ServiceLocator.Current.GetInstance<ILogger>();
                eventLog.LogMessage(eventId, categoryId, severity, ex, message);
            }
            catch (Exception e)
            {
                // The failure is logged first, then the original message goes to a new default
                // logger, so neither is lost. The exception is then rethrown, so callers still see
                // that the locator or the resolved logger failed.
                ILogger eventLogger = new DefaultEventLogger();
                FailedToWriteToLog(e);
                eventLogger.LogMessage(eventId, categoryId, severity, ex, message);
                throw;
            }
        }

        #endregion
    }
}
