namespace Obrotro.DeliveryServices.Authentication.Kerberos.Exceptions
{
    using System;

    /// <summary>
    /// The Kerberos Authentication Exception
    /// </summary>
    public class KerberosAuthenticationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KerberosAuthenticationException"/> class.
        /// </summary>
        public KerberosAuthenticationException()
        {
        }

        public KerberosAuthenticationException(string message)
            : base(message)
        {
        }

        public KerberosAuthenticationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
