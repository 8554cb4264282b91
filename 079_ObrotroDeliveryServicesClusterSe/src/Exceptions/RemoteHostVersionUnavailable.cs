/*
 * A second Exception subclass with the same three constructors, differing from the first only in
 * type, so catch blocks can tell them apart.
 */
using System;

namespace Obrotro.DeliveryServices.ClusterService.Service.Exceptions
{
    [Serializable]
    public class RemoteHostVersionUnavailable : Exception
    {
        public RemoteHostVersionUnavailable()
        {
        }

        public RemoteHostVersionUnavailable( string message )
            : base( message )
        {
        }

        public RemoteHostVersionUnavailable( string message, Exception innerException )
            : base( message, innerException )
        {
        }
    }
}
