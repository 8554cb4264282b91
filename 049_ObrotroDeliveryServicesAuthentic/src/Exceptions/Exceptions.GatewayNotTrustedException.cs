using System;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions
{
    /// <summary>
    /// This represents the exception that is given when a request does not appear to be from a trusted gateway
    /// </summary>
    public class GatewayNotTrustedException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the GatewayNotTrustedException class.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public GatewayNotTrustedException(string message)
            : base(message)
        {
        }

        #endregion Constructors
    }
}
