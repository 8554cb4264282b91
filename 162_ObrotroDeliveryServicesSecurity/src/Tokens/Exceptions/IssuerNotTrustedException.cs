namespace Obrotro.DeliveryServices.Security.Tokens.Exceptions
{
    using System;

    using Obrotro.DeliveryServices.Security.Properties;

    /// <summary>
    /// Represent an untrusted issuer.
    /// </summary>
    /// <remarks>
    /// This is when a the issuer information in the token was not trusted
    /// by the service receiving the token.
    /// </remarks>
    public class IssuerNotTrustedException : Exception
    {
        /// <summary>
        /// Without a message use the default message. 
        /// </summary>
        public IssuerNotTrustedException()
            : base(Resources.TokenIssuerNotTrusted)
        {
        }

        /// <summary>
        /// May supply an additional exception message.
        /// </summary>
        /// <param name="message">
        /// A custom message.
        /// </param>
        public IssuerNotTrustedException(string message)
            : base(message)
        {
        }
    }
}
