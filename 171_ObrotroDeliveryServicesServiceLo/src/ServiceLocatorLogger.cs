/*
 * Reports service-location failures in two ways: a verbose trace line with the raw exception, then
 * an error log entry carrying the localised message. Each of the four methods pairs with one
 * failure kind in ServiceLocation and uses its own event id. All of them log under Category 3, so
 * entries can be told apart by id.
 */
using System;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.ServiceLocator
{
    [LoggingConstantsClassAttribute]
    public class ServiceLocatorLogger
    {
        /// <summary>
        /// Event ids 1 to 4, one per method below; each method passes only its own id.
        /// </summary>
        private const short MissingServiceLocatorId = 1;
        private const short MissingServiceOfTypeId = 2;
        private const short MissingNamedServiceOfTypeId = 3;
        private const short MissingServicesOfTypeId = 4;

        [LoggingCategory("Service Locator")]
        public static readonly short Category = 3;

        private static readonly Tracer tracer;

        /// <summary>
        /// Caches the shared tracer once, when this class is first used.
        /// </summary>
        static ServiceLocatorLogger()
        {
            tracer = ServiceLocatorTracer.Tracer;
        }

        public static void MissingServiceLocator(Exception exception)
        {
            tracer.WriteVerbose("Error accessing current ServiceLocator: {0}", exception);

            string message = ServiceLocatorLocaliser.MissingServiceLocator();

            // The exception is handed to the logger alongside the message, so the entry keeps the
            // cause that the argument-free localised text cannot include.
            Logger.LogMessage(MissingServiceLocatorId, Category, MessageType.Error, exception, message);
        }

        public static void MissingServiceOfType(Type type, Exception exception)
        {
            tracer.WriteVerbose("Error looking up service of type '{0}': {1}", type, exception);

            string message = ServiceLocatorLocaliser.MissingServiceOfType(type);

            Logger.LogMessage(MissingServiceOfTypeId, Category, MessageType.Error, exception, message);
        }

        public static void MissingNamedServiceOfType(string name, Type type, Exception exception)
        {
            tracer.WriteVerbose("Error looking up service of type '{0}' with name '{1}': {2}", type, name, exception);

            string message = ServiceLocatorLocaliser.MissingNamedServiceOfType(name, type);

            Logger.LogMessage(MissingNamedServiceOfTypeId, Category, MessageType.Error, exception, message);
        }

        public static void MissingServicesOfType(Type type, Exception exception)
        {
            tracer.WriteVerbose("Error looking up services of type '{0}': {1}", type, exception);

            string message = ServiceLocatorLocaliser.MissingServicesOfType(type);

            Logger.LogMessage(MissingServicesOfTypeId, Category, MessageType.Error, exception, message);
        }
    }
}
