namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces
{
    /// <summary>
    /// Interface to collect and return HMAC settings.
    /// </summary>
    public interface IHmacSettings
    {
        #region Public Properties

        /// <summary>
        /// Gets the key to hash with.
        /// </summary>
        string Key { get; }

        #endregion
    }
}
