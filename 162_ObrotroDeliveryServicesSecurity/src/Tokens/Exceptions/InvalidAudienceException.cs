namespace Obrotro.DeliveryServices.Security.Tokens.Exceptions
{
    using System;

    using Obrotro.DeliveryServices.Security.Properties;

    /// <summary>
    /// Represent an invalid audience in a token.
    /// </summary>
    /// <remarks>
    /// This is when the audience in the AppliesTo element of a token
    /// does not match.
    /// </remarks>
    public class InvalidAudienceException : Exception
    {
        /// <summary>
        /// Without a message use the default message. 
        /// </summary>
        public InvalidAudienceException()
            : base(Resources.TokenInvalidAudience)
        {
        }

        /// <summary>
        /// May supply an additional exception message.
        /// </summary>
        /// <param name="message">
        /// A custom message.
        /// </param>
        public InvalidAudienceException(string message)
            : base(message)
        {
        }
    }
}
