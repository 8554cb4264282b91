/*
 * Exception for an IIS application pool that cannot be found, carrying the pool name in
 * Exception.Data. WebApplicationDeployer throws it through the parameterless constructor with an
 * AppPoolName initializer when a named pool is missing, so its Message is the base default.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Exceptions
{
    [Serializable]
    public class AppPoolNotFoundException : Exception
    {
        public AppPoolNotFoundException(string message, string appPool)
            : base(message)
        {
            this.AppPoolName = appPool;
        }

        protected AppPoolNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private const String APP_POOL_KEY = "AppPoolName";

        public string AppPoolName
        {
            // Returns null if no name was ever set.
            get { return this.Data[APP_POOL_KEY] as string; }
            set { this.Data[APP_POOL_KEY] = value; }
        }

        public AppPoolNotFoundException() : base() { }
        public AppPoolNotFoundException(string message) : base(message) { }
        public AppPoolNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
