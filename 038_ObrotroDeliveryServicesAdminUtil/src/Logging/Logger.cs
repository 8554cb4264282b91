using System;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Utils.Logging
{
    /// <summary>
    /// Static class intended to unify logging from source common between
    /// winforms and powershell cmdlets projects. Use Logger.SetLogger to 
    /// specify the logging strategy and call Info, Warning, Error, or 
    /// LogException to implement the logging.
    /// </summary>
    /// <remarks>
    /// Defaults to writing to the Obrotro Delivery Services Event Log if SetLogger if not called
    /// </remarks>
    public static class Logger
    {
        /// <summary>
        /// Defaults to Obrotro Delivery Services Event Log
        /// </summary>
        static ILogger loggingComponent = new EventLogLogger();


        /// <summary>
        /// Log an exception. The complete exception stack is agregated
        /// in the log. 
        /// Example of logged string:
        /// Source Message
        /// Inner exception message
        /// Inner Inner exception message
        /// </summary>
        public static void LogException(Exception e, [Localizable(true)]string message)
        {
            // Event ID is always 0 for entries written through this class.
            loggingComponent.LogException(e, message, 0);
            // Traces the inner exception, which may be null, with the outer message as its
            // heading.
            TraceException(e.InnerException, e.Message);
        }


        /// <summary>
        /// Log an error message
        /// </summary>
        public static void Error([Localizable(true)] string message)
        {
            loggingComponent.Error(message, 0);
        }

        /// <summary>
        /// Throws FormatException if messageFormat has placeholders that args do not fill.
        /// </summary>
        public static void Error([Localizable(true)] string messageFormat, params object[] args)
        {
            loggingComponent.Error(string.Format(messageFormat, args), 0);
        }

        /// <summary>
        /// Log a warning message
        /// </summary>
        public static void Warning([Localizable(true)] string message)
        {
            loggingComponent.Warning(message, 0);
        }

        public static void Warning([Localizable(true)] string messageFormat, params object[] args)
        {
            loggingComponent.Warning(string.Format(messageFormat, args), 0);
        }

        /// <summary>
        /// Log a informational message
        /// </summary>
        public static void Info([Localizable(true)] string message)
        {
            loggingComponent.Info(message, 0);
        }

        /// <summary>
        /// Log a informational message
        /// </summary>
        public static void Info([Localizable(true)] string messageFormat, params object[] args)
        {
            loggingComponent.Info(string.Format(messageFormat, args), 0);
        }

        /// <summary>
        /// Define the logging strategy.
        /// </summary>
        public static void SetLogger(ILogger logger)
        {
            // Replaces the logger for the whole process. Passing null makes every later call throw
            // NullReferenceException.
            Logger.loggingComponent = logger;
        }


        /// <summary>
        /// Trace methods go to the logger's trace output, never to the event log, so their text is
        /// left unlocalised.
        /// </summary>
        public static void TraceException(Exception e, [Localizable(false)] string message)
        {
            loggingComponent.TraceException(e, message);
        }


        public static void TraceException(Exception e, [Localizable(false)] string messageFormat, params object[] args)
        {
            TraceException(e, string.Format(messageFormat, args));
        }

        public static void TraceError([Localizable(false)] string message)
        {
            loggingComponent.TraceError(message);
        }

        public static void TraceError([Localizable(false)] string messageFormat, params object[] args)
        {
            TraceError(string.Format(messageFormat, args));
        }

        public static void TraceInfo([Localizable(false)] string message)
        {
            loggingComponent.TraceInfo(message);
        }

        public static void TraceInfo([Localizable(false)] string messageFormat, params object[] args)
        {
            TraceInfo(string.Format(messageFormat, args));
        }

        public static void TraceWarning(string message)
        {
            loggingComponent.TraceWarning(message);
        }

        public static void TraceWarning([Localizable(false)] string messageFormat, params object[] args)
        {
            TraceWarning(string.Format(messageFormat, args));
        }
    }
}
