/*
 * An exception type that adds no fields or behaviour beyond Exception, so callers can tell it
 * apart only by its type.
 */
using System;

namespace Obrotro.DeliveryServices.ClusterService.Service.Exceptions
{
    [Serializable]
    public class RemoteHostVersionIncompatible : Exception
    {
        public RemoteHostVersionIncompatible()
        {
        }

        public RemoteHostVersionIncompatible( string message )
            : base( message )
        {
        }

        /// <summary>
        /// Keeps the caught cause reachable through InnerException.
        /// </summary>
        public RemoteHostVersionIncompatible( string message, Exception innerException )
            : base( message, innerException )
        {
        }
    }
}
