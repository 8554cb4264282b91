/*
 * Exception reporting that an IIS application pool already exists. The pool name is kept in the
 * exception's Data dictionary rather than in a field, so the serialization constructor needs no
 * extra code to restore it.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions
{
    [Serializable]
    public class AppPoolAlreadyExistsException : Exception
    {
        public AppPoolAlreadyExistsException(string message, string appPool)
            : base(message)
        {
            this.AppPoolName = appPool;
        }

        protected AppPoolAlreadyExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private const String APP_POOL_KEY = "AppPoolName";

        public string AppPoolName
        {
            // Returns null when the key was never set or holds a value that is not a string.
            get { return this.Data[APP_POOL_KEY] as string; }
            set { this.Data[APP_POOL_KEY] = value; }
        }

        public AppPoolAlreadyExistsException() : base() { }
        public AppPoolAlreadyExistsException(string message) : base(message) { }
        public AppPoolAlreadyExistsException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
