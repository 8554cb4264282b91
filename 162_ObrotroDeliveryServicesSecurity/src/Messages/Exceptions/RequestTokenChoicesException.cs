namespace Obrotro.DeliveryServices.Security.Messages.Exceptions
{
    using System;

    /// <summary>
    /// <para>This class contains the RequestTokenChoicesException which is thrown when there are errors with the Request Token Choices request.</para>
    /// </summary>
    public class RequestTokenChoicesException : Exception
    {
        /// <summary>
        /// Has only the empty constructor and the one that takes a message and an inner exception.
        /// </summary>
        public RequestTokenChoicesException()
            : base()
        {
        }

        public RequestTokenChoicesException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
