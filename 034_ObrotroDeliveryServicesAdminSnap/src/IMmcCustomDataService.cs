namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    /// <summary>
    /// Service that holds state associated with a particular MMC snap-in instance.  The state is persisted
    /// to the MMC file.
    /// </summary>
    public interface IMmcCustomDataService
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="propertyName">
        /// The property name.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        object GetValue(MscDataKey propertyName);
    }
}
