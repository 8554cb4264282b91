/*
 * The exception TokenClaimsEnumerator raises when fetching a token's claims fails, with the
 * underlying failure kept as the inner exception.
 */
using System;

namespace Obrotro.DeliveryServicesClients.TokenValidation
{
    public class TokenClaimsEnumerationException : Exception
    {
        public TokenClaimsEnumerationException()
            : base()
        { }

        public TokenClaimsEnumerationException(String message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// The message is empty, so the detail comes only from the inner exception.
        /// </summary>
        public TokenClaimsEnumerationException(Exception inner)
            : base("", inner)
        { }
    }
}
