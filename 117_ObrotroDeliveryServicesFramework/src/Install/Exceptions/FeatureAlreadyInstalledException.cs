/*
 * Exception for a second install of a feature class whose type is already installed; it carries
 * only a message and an inner exception, through the standard constructors, including the
 * protected one used when deserializing.
 */
using System;

using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Exceptions
{
    /// <summary>
    /// A feature class of the same type is already installed.
    /// </summary>
    [Serializable]
    public class FeatureAlreadyInstalledException : Exception
    {

        protected FeatureAlreadyInstalledException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public FeatureAlreadyInstalledException() { }

        public FeatureAlreadyInstalledException(string message) : base(message) { }

        public FeatureAlreadyInstalledException(string message, Exception innerException) : base(message, innerException) { }
    }
}
