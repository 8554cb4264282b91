using System;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    /// <summary>
    /// Exception class to indicate that we've known errors occured while performing authentication related tasks
    /// </summary>
    public class ExplicitAuthenticationException : Exception
    {
        /// <summary>
        /// The type Authenticate turns into Failure, and that the change-password methods wrap
        /// other errors in.
        /// </summary>
        public ExplicitAuthenticationException()
        {
        }

        public ExplicitAuthenticationException(string message) : base(message)
        {
        }

        public ExplicitAuthenticationException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
