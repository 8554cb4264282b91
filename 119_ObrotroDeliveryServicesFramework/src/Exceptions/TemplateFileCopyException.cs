/*
 * Defines an exception that wraps a failure raised while copying template files.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    [Serializable]
    public class TemplateFileCopyException : Exception
    {
        /// <summary>
        /// Reuses the wrapped exception's message as its own, so inner must not be null because its
        /// Message is read first.
        /// </summary>
        public TemplateFileCopyException(Exception inner) : base(inner.Message, inner) { }
        
        protected TemplateFileCopyException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public TemplateFileCopyException() {}

        public TemplateFileCopyException(string message) : base(message) {}

        public TemplateFileCopyException(string message, Exception innerException) : base(message, innerException) {}
    }
}
