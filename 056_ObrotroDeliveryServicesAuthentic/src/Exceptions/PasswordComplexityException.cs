using System;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Exceptions
{
    /// <summary>
    /// An exception indicating that a password did not meet Complexity requirements.
    /// </summary>
    public class PasswordComplexityException : Exception
    {
        /// <summary>
        /// Thrown by ExplicitBL for a null password, or for an empty one when zero-length passwords
        /// are disallowed; mapped to ComplexityError.
        /// </summary>
        public PasswordComplexityException()
        {
        }

        public PasswordComplexityException(string message) : base(message)
        {
        }

        public PasswordComplexityException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
