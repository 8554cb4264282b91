namespace Obrotro.DeliveryServices.Security.Tokens.Exceptions
{
    using System;

    using Obrotro.DeliveryServices.Security.Properties;

    /// <summary>
    /// Indicates the token is not for this service.
    /// </summary>
    /// <remarks>
    /// This is when the token is not encrypted for the certificate that
    /// this service may decrypt.
    /// </remarks>
    public class NotForServiceException : Exception
    {
        /// <summary>
        /// Without a message use the default message. 
        /// </summary>
        public NotForServiceException()
            : base(Resources.TokenNotForService)
        {
        }

        /// <summary>
        /// May supply an additional exception message.
        /// </summary>
        /// <param name="message">
        /// A custom message.
        /// </param>
        public NotForServiceException(string message)
            : base(message)
        {
        }
    }
}
