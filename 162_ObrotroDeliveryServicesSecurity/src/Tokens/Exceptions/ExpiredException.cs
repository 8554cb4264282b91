namespace Obrotro.DeliveryServices.Security.Tokens.Exceptions
{
    using System;

    using Obrotro.DeliveryServices.Security.Properties;

    /// <summary>
    /// Used to indicate an issue with a token when verifying it is expired
    /// (i.e. using the token Start/Expiry values).
    /// </summary>
    public class ExpiredException : Exception
    {
        /// <summary>
        /// Without a message use the default message. 
        /// </summary>
        public ExpiredException()
            : base(Resources.TokenExpired)
        {
        }

        /// <summary>
        /// May supply an additional exception message.
        /// </summary>
        /// <param name="message">
        /// A custom message.
        /// </param>
        public ExpiredException(string message)
            : base(message)
        {
        }
    }
}
