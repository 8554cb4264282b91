/*
 * Resolves services from the process-wide Common Service Locator and turns every failure into a
 * ServiceLocatorException. Each lookup first fetches the current locator through
 * GetServiceLocator, then calls the matching IServiceLocator method. On any exception it logs
 * through ServiceLocatorLogger and rethrows with a localised message from ServiceLocatorLocaliser,
 * keeping the original as the inner exception. The GetInstanceOrDefault variants build on the
 * throwing lookups: they catch ServiceLocatorException, write a trace warning and return
 * default(T) instead.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.ServiceLocation;

namespace Obrotro.DeliveryServices.ServiceLocator
{
    public static class ServiceLocation
    {
        public static T GetInstance<T>()
        {
            // Called outside the try, so a missing locator is logged and wrapped once by
            // GetServiceLocator and is not reported a second time as a missing service.
            IServiceLocator serviceLocator = GetServiceLocator();

            try
            {
                return serviceLocator.GetInstance<T>();
            }
            catch (Exception exception)
            {
                // Logging happens before the throw, so the failure is recorded even if a caller
                // swallows the exception.
                ServiceLocatorLogger.MissingServiceOfType(typeof(T), exception);

                // Any exception type from the locator reaches callers as ServiceLocatorException,
                // with the cause kept as InnerException.
                throw new ServiceLocatorException(ServiceLocatorLocaliser.MissingServiceOfType(typeof(T)), exception);
            }
        }

        public static object GetInstance(Type type)
        {
            IServiceLocator serviceLocator = GetServiceLocator();

            try
            {
                return serviceLocator.GetInstance(type);
            }
            catch (Exception exception)
            {
                ServiceLocatorLogger.MissingServiceOfType(type, exception);

                throw new ServiceLocatorException(ServiceLocatorLocaliser.MissingServiceOfType(type), exception);
            }
        }

        /// <summary>
        /// Same flow as the unnamed lookup, but the key name is passed to the locator and into both
        /// the log entry and the message.
        /// </summary>
        public static T GetInstance<T>(string name)
        {
            IServiceLocator serviceLocator = GetServiceLocator();

            try
            {
                return serviceLocator.GetInstance<T>(name);
            }
            catch (Exception exception)
            {
                ServiceLocatorLogger.MissingNamedServiceOfType(name, typeof(T), exception);

                throw new ServiceLocatorException(ServiceLocatorLocaliser.MissingNamedServiceOfType(name, typeof(T)), exception);
            }
        }

        public static object GetInstance(Type type, string name)
        {
            IServiceLocator serviceLocator = GetServiceLocator();

            try
            {
                return serviceLocator.GetInstance(type, name);
            }
            catch (Exception exception)
            {
                ServiceLocatorLogger.MissingNamedServiceOfType(name, type, exception);

                throw new ServiceLocatorException(ServiceLocatorLocaliser.MissingNamedServiceOfType(name, type), exception);
            }
        }

        /// <summary>
        /// Wraps failures with the plural MissingServicesOfType message and log id rather than the
        /// single-service ones.
        /// </summary>
        public static IEnumerable<T> GetAllInstances<T>()
        {
            IServiceLocator serviceLocator = GetServiceLocator();

            try
            {
                return serviceLocator.GetAllInstances<T>();
            }
            catch (Exception exception)
            {
                ServiceLocatorLogger.MissingServicesOfType(typeof(T), exception);

                throw new ServiceLocatorException(ServiceLocatorLocaliser.MissingServicesOfType(typeof(T)), exception);
            }
        }

        public static IEnumerable<object> GetAllInstances(Type type)
        {
            IServiceLocator serviceLocator = GetServiceLocator();

            try
            {
                return serviceLocator.GetAllInstances(type);
            }
            catch (Exception exception)
            {
                ServiceLocatorLogger.MissingServicesOfType(type, exception);

                throw new ServiceLocatorException(ServiceLocatorLocaliser.MissingServicesOfType(type), exception);
            }
        }

        public static T GetInstanceOrDefault<T>()
        {
            try
            {
                // GetServiceLocator also throws ServiceLocatorException, so an absent locator is
                // caught here too and yields the default rather than an error.
                return GetInstance<T>();
            }
            catch (ServiceLocatorException exception)
            {
                // return null if there's no instance of T available
                ServiceLocatorTracer.Tracer.WriteWarning("Failed to lookup instance of type: {0}: {1}", typeof(T), exception);
                // For a value type T this is the type's default value, such as 0 for int, rather
                // than null.
                return default(T);
            }
        }

        public static T GetInstanceOrDefault<T>(string name)
        {
            try
            {
                // Only ServiceLocatorException is caught, and GetInstance wraps every locator
                // exception in it, so none of them reach the caller from this method.
                return GetInstance<T>(name);
            }
            catch (ServiceLocatorException exception)
            {
                // return null if there's no instance of T available
                ServiceLocatorTracer.Tracer.WriteWarning("Failed to lookup instance of type: {0} with name '{1}': {2}", typeof (T), name,
                    exception);
                return default(T);
            }
        }

        private static IServiceLocator GetServiceLocator()
        {
            try
            {
                // Any exception from reading Current is logged as a missing locator and rethrown
                // wrapped, with its own message.
                return CommonServiceLocator.ServiceLocator.Current;
            }
            catch (Exception exception)
            {
                ServiceLocatorLogger.MissingServiceLocator(exception);

                throw new ServiceLocatorException(ServiceLocatorLocaliser.MissingServiceLocator(), exception);
            }
        }
    }
}
