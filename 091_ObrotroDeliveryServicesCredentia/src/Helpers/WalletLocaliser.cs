namespace Obrotro.DeliveryServices.CredentialWallet.Helpers
{
    using System;
    using System.Runtime.CompilerServices;

    using Obrotro.DeliveryServices.CredentialWallet.Properties;

    /// <summary>
    /// Known textString
    /// </summary>
    public static class WalletLocaliser
    {
        /// <summary>
        /// Returns the invalid Uri error message
        /// </summary>
        /// <param name="uri">
        /// The uri.
        /// </param>
        /// <returns>
        /// The error message
        /// </returns>
        public static string InvalidUri(Uri uri)
        {
            // The uri is passed to string.Format as an object, so a null uri gives an empty
            // placeholder rather than an exception.
            return string.Format(Resources.InvalidServiceUriFormat, uri);
        }
    }
}
