namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces
{
    /// <summary>
    /// Encapsulates windows feature management functionality.
    /// </summary>
    public interface IWindowsFeatureBL
    {
        /// <summary>
        /// Determines whether a feature is installed and enabled.
        /// </summary>
        /// <param name="featureName">Should be the result of Windows.GetFeatures().</param>
        /// <returns>True if it is installed.</returns>
        bool IsFeatureInstalled(string featureName);

        /// <summary>
        /// Adds the specified feature.
        /// </summary>
        /// <param name="featureName">Should be the result of Windows.GetFeatures().</param>
        FeatureOperationResult AddFeature(string featureName);

        /// <summary>
        /// Removes the specified feature.
        /// </summary>
        /// <param name="featureName">Should be the result of Windows.GetFeatures().</param>
        FeatureOperationResult RemoveFeature(string featureName);
    }
}
