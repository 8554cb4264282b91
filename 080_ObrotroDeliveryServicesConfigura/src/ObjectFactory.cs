using System;
using System.Configuration;
using System.Diagnostics;
using Obrotro.DeliveryServices.Configuration.Interfaces;
using Obrotro.DeliveryServices.Configuration.Properties;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// Creates instances of Configured Objects, Services, or allocates new objects of a certain type.
    /// </summary>
    public static class ObjectFactory
    {
        /// <summary>
        /// This function creates the configured object with a factory object.
        /// </summary> 
        public static Object CreateObjectFromFactory(String factoryType)
        {
            return CreateObjectFromFactory(factoryType, null);
        }

        /// <summary>
        /// This function creates the configured object with a factory object.
        /// </summary>
        /// <param name="factoryType">The factory type.</param>
        /// <param name="config">Configuration element of the configured object created from factory.</param>
        public static Object CreateObjectFromFactory(String factoryType, ConfigurationElement config)
        {
            // Checked here so a missing type gives an argument error instead of a type-not-found
            // error.
            if (String.IsNullOrEmpty(factoryType))
                throw new ArgumentOutOfRangeException("factoryType");

            var factory = CreateObjectFactory(factoryType);
            // The factory gets the element as given, which may be null.
            return factory.CreateObject(config);
        }

        /// <summary>
        /// This function creates the configured object with a factory object. The configuration element of the configured
        /// object being built will be found by crawling the first property of your configElement.
        /// </summary>
        /// <typeparam name="T">The type of configured element held by the containing element </typeparam>
        /// <param name="factoryType">The type of the factory to use</param>
        /// <param name="configElement">The configuration element that houses the ConfigurationElement (type:T) property</param>
        /// <param name="property">The name of the property to look for ('element')</param>
        /// <returns>A new instance of a configured object, or null</returns>
        public static Object CreateObjectFromFactory(String factoryType, ConfigurationElement configElement, String property)
        {
            // A missing property gives a null element, which is handed on to the factory.
            var element = ConfigurationUtil.GetElement<ConfigurationElement>(configElement, property);
            return CreateObjectFromFactory(factoryType, element);
        }

        /// <summary>
        /// This function creates the configured object with a factory object. The ConfigurationElement object of the resultant configured object
        /// will be looked for in the ConfigurationElementCollection 'property' which should be supplied on the 'configElement' ConfigurationElement.
        /// </summary>
        /// <param name="factoryType">The type of the factory to use to create the configured object</param>
        /// <param name="configElement">a ConfigurationElement that contains a Collection of elements representing configured objects</param>
        /// <param name="property">The name of the ConfigurationElement Collection</param>
        /// <param name="index">The index into the ConfigurationElement Collection that represents the ConfigurationElement for this object.</param>
        /// <returns>A new instance of the configured object, or null</returns>
        public static Object CreateObjectFromFactory(String factoryType, ConfigurationElement configElement, String property, String index)
        {
            if (property == null)
                throw new ArgumentNullException("property");

            if (index == null)
                throw new ArgumentNullException("index");

            // Throws a NullReferenceException when configElement is null, since it is not checked.
            var pi = configElement.ElementInformation.Properties[property];
            if (pi == null)
            {
                Trace.TraceError("{0} property is not present in element type: {1}", property, configElement.ElementInformation.Type);
                throw new ConfigurationErrorsException(String.Format(Resources.PropertyNotInElementFormat, property, configElement.ElementInformation.Type));
            }

            var cec = pi.Value as ConfigurationElementCollection;
            if (null == cec)
            {
                Trace.TraceError("{0} is not a ConfigurationElementCollection", property);
                throw new ConfigurationErrorsException(String.Format(Resources.PropertyNotConfigurationElementCollectionFormat, property));
            }

            // The index is matched against the key property of the collection's items, not used as
            // a position.
            var ce = ConfigurationUtil.GetElementFromCollection(cec, index);
            if (null == ce)
            {
                Trace.TraceError("{0}: {1}[{2}] could not be found.", configElement.ElementInformation.Type, property, index);
                throw new ConfigurationErrorsException(String.Format(Resources.PropertyIndexNotFoundFormat, configElement.ElementInformation.Type, property, index));
            }

            return CreateObjectFromFactory(factoryType, ce);
        }

        /// <summary>
        /// This function creates the configured object with a default (parameter-less) constructor
        /// </summary>
        public static Object CreateObjectOfType(String typeDef)
        {
            var type = CreateType(typeDef);
            // The type needs a public parameterless constructor.
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// Creates a service object, retrieved from the main service manager,
        /// </summary>
        public static Object CreateServiceObject(String serviceTypeDef, String serviceName)
        {
            var t = CreateType(serviceTypeDef);
            // An empty service name gets the default registration for the type.
            return !String.IsNullOrEmpty(serviceName) ? ServiceLocation.GetInstance(t, serviceName) : ServiceLocation.GetInstance(t);
        }

        #region Private helper methods

        private static Type CreateType(String typeDef)
        {
            Type type = null;
            if (!String.IsNullOrEmpty(typeDef))
            {
                try
                {
                    // Type.GetType returns null for an unknown type, and that case also ends in
                    // the error below.
                    type = Type.GetType(typeDef);
                }
                catch (TypeLoadException ex)
                {
                    // A load failure is traced and then reported as type not found.
                    Trace.TraceError("Error loading type '{0}' : {1}", typeDef, ex);
                }
            }

            if (type == null)
                throw new ConfigurationErrorsException(String.Format(Resources.TypeNotFound, typeDef));
            return type;
        }


        /// <summary>
        /// A new factory is created on every call, so factories should not hold shared state.
        /// </summary>
        private static IConfiguredObjectFactory CreateObjectFactory(String factoryType)
        {
            var result = CreateObjectOfType(factoryType);
            var factory = result as IConfiguredObjectFactory;
            if (factory == null)
            {
                Trace.TraceError("{0} does not implement IConfiguredObjectFactory", factoryType);
                throw new ConfigurationErrorsException(String.Format(Resources.NotConfiguredObjectFactoryFormat, factoryType));
            }

            return factory;
        }

        #endregion
    }
}
