namespace Obrotro.DeliveryServices.Security.Tokens.Exceptions
{
    using System;

    using Obrotro.DeliveryServices.Security.Properties;

    /// <summary>
    /// This indicates the signature is not verified.
    /// </summary>
    public class SignatureNotVerifiedException : Exception
    {
        /// <summary>
        /// Without a message use the default message. 
        /// </summary>
        public SignatureNotVerifiedException()
            : base(Resources.TokenSignatureNotVerified)
        {
        }

        /// <summary>
        /// May supply an additional exception message.
        /// </summary>
        /// <param name="message">
        /// A custom message.
        /// </param>
        public SignatureNotVerifiedException(string message)
            : base(message)
        {
        }
    }
}
