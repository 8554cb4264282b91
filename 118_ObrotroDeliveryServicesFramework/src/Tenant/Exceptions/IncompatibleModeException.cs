/*
 * Exception thrown by Set-DSMultipleTenancyMode when the stored admin console operation mode is
 * neither MultipleTenant nor FirstUse. It has only the standard constructors, including the
 * protected serialization one.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant.Exceptions
{
    [Serializable]
    public class IncompatibleModeException : Exception
    {
        protected IncompatibleModeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public IncompatibleModeException() { }

        public IncompatibleModeException(string message)
            : base(message) { }

        public IncompatibleModeException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
