/*
 * Exception type thrown by the wallet proxy when the wallet service cannot be resolved or a
 * retrieved password cannot be decoded or decrypted; its constructors only pass their arguments to
 * Exception.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations.CredentialWallet
{
    using System;
    using System.Runtime.Serialization;

    public class CredentialWalletException : Exception
    {
        public CredentialWalletException()
        {
        }

        public CredentialWalletException(string message) : base(message)
        {
        }

        public CredentialWalletException(string message, Exception exception) : base(message, exception)
        {
        }

        public CredentialWalletException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
