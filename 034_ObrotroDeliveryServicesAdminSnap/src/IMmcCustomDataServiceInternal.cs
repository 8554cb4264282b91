namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    /// <summary>
    /// Service that holds state associated with a particular MMC snap-in instance.  The state is persisted
    /// to the MMC file.
    /// </summary>
    public interface IMmcCustomDataServiceInternal : IMmcCustomDataService
    {
        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <param name="propertyName">
        /// The property name.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        void SetProperty(MscDataKey propertyName, object value);

        /// <summary>
        /// Creates the custom data.
        /// </summary>
        /// <returns>
        /// The file contents.
        /// </returns>
        byte[] CreateCustomData();

        /// <summary>
        /// Initializes the specified persistence data.
        /// </summary>
        /// <param name="persistenceData">
        /// The persistence data.
        /// </param>
        void Initialize(byte[] persistenceData);
    }
}
