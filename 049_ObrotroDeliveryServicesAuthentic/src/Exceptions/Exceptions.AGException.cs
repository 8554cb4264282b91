using System;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions
{
    /// <summary>
    ///     This represents the exception that is given for generic Access Gateway issues
    /// </summary>
    public class AGException : Exception
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the AGException class.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public AGException(string message)
            : base(message)
        {
        }

        #endregion Constructors
    }
}
