/*
 * Exception raised when creating an IIS application pool fails. The pool name is kept under the
 * "AppPoolName" key of Exception.Data, which the base serialization constructor restores.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Exceptions
{
    [Serializable]
    public class AppPoolCreationFailedException : Exception
    {
        /// <summary>
        /// AppPoolName is set after the base constructor sets the message, so the thrown instance
        /// carries both.
        /// </summary>
        public AppPoolCreationFailedException(string message, string appPool)
            : base(message)
        {
            this.AppPoolName = appPool;
        }

        protected AppPoolCreationFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private const String APP_POOL_KEY = "AppPoolName";

        public string AppPoolName
        {
            get { return this.Data[APP_POOL_KEY] as string; }
            set { this.Data[APP_POOL_KEY] = value; }
        }

        public AppPoolCreationFailedException() : base() { }
        public AppPoolCreationFailedException(string message) : base(message) { }
        public AppPoolCreationFailedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
