/*
 * Builds a dictionary of directory attribute serializers from the configured elements, keyed by
 * attribute name. Each element's type name is instantiated through ObjectFactory. If creation
 * throws, the exception is traced, and any element that yields no ISerializer stops the whole
 * build with a ConfigurationErrorsException.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Properties;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration
{
    /// <summary>
    /// Collection containing SerializerElements
    /// </summary>
    [ConfigurationCollection(typeof(SerializerElement))]
    public class SerializerCollection : ConfigurationElementCollection<string, SerializerElement>
    {
        /// <summary>
        /// Gets the configured serializers keyed by directory attribute name
        /// </summary>
        /// <exception cref="ConfigurationErrorsException">Thrown if any of the serializer types cannot be instantiated</exception>
        public IDictionary<string, ISerializer> Serializers
        {
            // Each read creates a new dictionary and new serializer instances.
            get
            {
                var serializers = new Dictionary<string, ISerializer>(Count);
                foreach (SerializerElement element in this)
                {
                    ISerializer serializer = null;

                    try
                    {
                        // The as cast yields null when the created object does not implement
                        // ISerializer, so that case reaches the throw below rather than the catch.
                        serializer = ObjectFactory.CreateObjectOfType(element.SerializerType) as ISerializer;
                    }
                    catch (Exception e)
                    {
                        // The exception is only traced here; the throw below still reports the
                        // failure to the caller.
                        DirectoryClaimTracer.Tracer.WriteError(string.Format("Failed to create directory property serializer: {0}\r\nException was:\r\n{1}", element.SerializerType, e));
                    }

                    if (serializer != null)
                    {
                        // Dictionary.Add throws ArgumentException if an attribute name repeats.
                        serializers.Add(element.AttributeName, serializer);
                    }
                    else
                    {
                        throw new ConfigurationErrorsException(string.Format(Resources.UnableToCreateSerializerFormat, element.SerializerType));
                    }
                }
                return serializers;
            }
        }
    }
}
