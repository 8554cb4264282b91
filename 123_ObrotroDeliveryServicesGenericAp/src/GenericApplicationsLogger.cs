/*
 * Turns Generic Applications error conditions into event log entries. Each public method fills a
 * resource string with one argument and passes it to Logger.LogMessage. Every entry is logged as
 * an Error under Category, with its own event code and an exception that may be null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.GenericApplications.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.GenericApplications
{
    /// <summary>
    /// Every event code and log call sits in this one class, so a new error needs a constant here
    /// and a matching method.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "The logging must be in one place.")]
    [LoggingConstantsClass]
    public static class GenericApplicationsLogger
    {
        #region Constants

        /// <summary>
        /// Every log call below pairs this category with one of the codes 1 to 4.
        /// </summary>
        [LoggingCategory("Generic Applications")]
        internal const short Category = 2004;

        /// <summary>
        /// The codes are told apart only within Category, so a new error needs a value not yet used
        /// here.
        /// </summary>
        internal const short MissingGenericApplicationsConfigurationCode = 1;
        internal const short InvalidGenericApplicationsConfigurationCode = 2;
        internal const short InvalidImageLocationCode = 3;
        internal const short InvalidIcoFileCode = 4;

        #endregion Constants

        #region Public Methods

        /// <summary>
        ///   Logs the missing configuration error.
        /// </summary>
        /// <param name="sectionName">Name of the Generic Application Section.</param>
        /// <param name="exception">The exception. This may be null.</param>
        public static void LogMissingConfigurationError(string sectionName, Exception exception)
        {
            // The resource text supplies the wording, and sectionName fills its first placeholder.
            var message = string.Format(Resources.MissingGenericApplicationsConfiguration, sectionName);
            Logger.LogMessage(MissingGenericApplicationsConfigurationCode, Category,
                MessageType.Error, exception, message);
        }

        /// <summary>
        /// GenericApplicationsManager calls this both when reading the section throws and when the
        /// section has the wrong type. Only the first case passes an exception.
        /// </summary>
        public static void LogInvalidConfigurationError(string sectionName, Exception exception)
        {
            var message = string.Format(Resources.InvalidGenericApplicationsConfiguration, sectionName);
            Logger.LogMessage(InvalidGenericApplicationsConfigurationCode, Category,
                MessageType.Error, exception, message);
        }

        /// <summary>
        /// GenericApplicationsSource passes an empty string when no location is configured, and the
        /// unmapped relative location when no icon could be read.
        /// </summary>
        public static void LogInvalidImageLocationError(string imageLocation, Exception exception)
        {
            var message = string.Format(Resources.InvalidImageLocation, imageLocation);
            Logger.LogMessage(InvalidImageLocationCode, Category,
                MessageType.Error, exception, message);
        }

        /// <summary>
        /// ImageFileReader passes the mapped physical path here, not the configured relative
        /// location.
        /// </summary>
        public static void LogInvalidIcoFileError(string path, Exception exception)
        {
            var message = string.Format(Resources.InvalidIcoFile, path);
            Logger.LogMessage(InvalidIcoFileCode, Category,
                MessageType.Error, exception, message);
        }

        #endregion Public Methods
    }
}
