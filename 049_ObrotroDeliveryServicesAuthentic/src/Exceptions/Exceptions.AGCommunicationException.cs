using System;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions
{
    /// <summary>
    ///     Indicates that there was a communication issue with the Obrotro AG Web Service
    /// </summary>
    public class AGCommunicationException : Exception
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the AGCommunicationException class.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        /// <param name="inner">
        /// The inner exception.
        /// </param>
        public AGCommunicationException(string message, Exception inner)
            : base(message, inner)
        {
        }

        #endregion Constructors
    }
}
