/*
 * Exception signalling inconsistent gateway claims; every constructor forwards to Exception
 * without adding state of its own.
 */
using System;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Represents the gateway claims inconsistency
    /// </summary>
    public class GatewayClaimsInconsistentException : Exception
    {
        public GatewayClaimsInconsistentException(string message) : base(message)
        {
        }

        public GatewayClaimsInconsistentException(string message, Exception innerException) : base (message, innerException)
        {
        }

        /// <summary>
        /// Passes an empty message, so Message reads as empty text rather than the framework's
        /// generic text that the parameterless constructor leaves.
        /// </summary>
        public GatewayClaimsInconsistentException (Exception innerException) : this(string.Empty, innerException)
        {
        }

        public GatewayClaimsInconsistentException()
        {
        }

        /// <summary>
        /// Serialization constructor; the base restores message and inner exception, as this type
        /// adds no fields.
        /// </summary>
        protected GatewayClaimsInconsistentException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context)
        {
        }
    }
}
