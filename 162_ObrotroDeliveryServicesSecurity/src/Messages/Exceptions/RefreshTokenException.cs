namespace Obrotro.DeliveryServices.Security.Messages.Exceptions
{
    using System;

    /// <summary>
    /// <para>A class that describes an exception for when the refresh token provided by the client fails to verify.</para>
    /// </summary>
    public class RefreshTokenException : Exception
    {
        /// <summary>
        /// Has only the empty constructor and the one that takes a message and an inner exception.
        /// </summary>
        public RefreshTokenException()
            : base()
        {
        }

        public RefreshTokenException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
