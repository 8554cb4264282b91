/*
 * Signals that the feature metadata file could not be read or written; it has no state of its own,
 * and its four constructors only pass message, inner exception or serialization data to Exception.
 */
using System;

using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Exceptions
{
    /// <summary>
    /// The feature metadata file could not be read or written.
    /// </summary>
    [Serializable]
    public class FeatureMetadataException : Exception
    {

        protected FeatureMetadataException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public FeatureMetadataException() { }

        public FeatureMetadataException(string message) : base(message) { }

        public FeatureMetadataException(string message, Exception innerException) : base(message, innerException) { }
    }
}
