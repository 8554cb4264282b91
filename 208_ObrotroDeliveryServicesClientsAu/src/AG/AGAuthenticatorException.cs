/*
 * Exception raised for authentication errors; each constructor passes its message and optional
 * inner exception straight to the base Exception.
 */
#region Using Namespace Statements
#region Java & .Net Specific
using System;
#endregion
#endregion

namespace Obrotro.DeliveryServicesClients.Authentication.AG
{
    /// <summary>
    /// This is custom exception for authentication.
    /// </summary>
    public class AGAuthenticatorException : Exception
    {
        /// <summary>
        /// Passes an empty string rather than null, so Message is empty instead of the runtime's
        /// default text.
        /// </summary>
        public AGAuthenticatorException()
            : base(String.Empty)
        {
        }

        public AGAuthenticatorException(string message)
            : base(message)
        {
        }

        public AGAuthenticatorException(string message, Exception inner)
            : base(message, inner)
        {
        }

    }
}
