namespace Obrotro.DeliveryServices.Security.Tokens.Exceptions
{
    using System;

    using Obrotro.DeliveryServices.Security.Properties;

    /// <summary>
    /// Represent an invalid or missing relying party.
    /// </summary>
    /// <remarks>
    /// This is when the AppliesTo URI has changed, or the
    /// Relying Party certificates were not found.
    /// </remarks>
    public class RelyingPartyNotFoundException : Exception
    {
        /// <summary>
        /// Without a message use the default message. 
        /// </summary>
        public RelyingPartyNotFoundException()
            : base(Resources.TokenRelyingPartyNotFound)
        {
        }

        /// <summary>
        /// May supply an additional exception message.
        /// </summary>
        /// <param name="message">
        /// A custom message.
        /// </param>
        public RelyingPartyNotFoundException(string message)
            : base(message)
        {
        }
    }
}
