using System;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Client
{
    /// <summary>
    /// The client factory for the Access Gateway Authentication service client
    /// </summary>
    public class AGClientFactory : IAGClientFactory
    {
        #region Implement IAGClientFactory

        /// <summary>
        /// Gets an Access Gateway Authentication service client
        /// </summary>
        /// <param name="url">The endpoint url of the AG service</param>
        public IAGClient GetClient(Uri url)
        {
            // A fresh client is returned on every call; the constructor throws
            // ArgumentNullException for a null url.
            return new AGClient(url);
        }

        #endregion
    }
}
