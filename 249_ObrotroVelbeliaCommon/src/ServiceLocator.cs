using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// Provides a simple service locator that can associate types (usually interfaces) with class instances of
    /// those types that can then be requested at runtime.  [Signleton]
    /// </summary>
    public sealed class ServiceLocator
    {
        private const string LoggingName = "ServiceLocator";
        /// <summary>
        /// Static map shared by the whole process; one instance is kept per type key.
        /// </summary>
        private static Dictionary<Type, Object> _services = new Dictionary<Type, Object>();

        /// <summary>
        /// given a service, this method registers the service with its type 
        /// for later retrieval.
        /// </summary>
        /// <typeparam name="T">An service that can be associated with a type.</typeparam>
        /// <param name="service">The service object to register.</param>
        public static void RegisterService<T>(T service)
        {
            // The key is the static type T, not the runtime type, so register under the interface
            // that callers will ask for.
            Type t = typeof(T);
            RegisterService(t, service);
        }


        public static void RegisterService(Type type, Object o)
        {
            // Registering a type again replaces the earlier instance and logs it at Information
            // level.
            if (_services.ContainsKey(type))
            {
                VelbeliaLog.Instance.Write(LogCategory.Information,
                    "[{0}] A service of the type {1} has already be registered. Overwriting it.",
                    LoggingName, type.Name);
            }
            _services[type] = o;
        }

        /// <summary>
        /// Retrieves the implementation registered for the requested 
        /// type.
        /// </summary>
        /// <typeparam name="T">The type to retrieve.</typeparam>
        /// <returns>The service associated with the type.</returns>
        public static T GetService<T>()
        {
            // check for a service
            if (!_services.ContainsKey(typeof (T)))
            {
                // An unregistered type yields default(T), which is null for interfaces, rather
                // than throwing.
                return default(T);
            }

            // The cast throws if the object stored under a Type key is not of that type.
            return (T) _services[typeof (T)];
        }

        /// <summary>
        /// Private constructor; the class is used only through its static members.
        /// </summary>
        private ServiceLocator() {}
    }
}
