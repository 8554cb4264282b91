using System;
namespace Obrotro.Velbelia.PowerShell
{
    /// <summary>
    /// Disposing the manager also disposes the shell it was given.
    /// </summary>
    public interface IVelbeliaServerManager : IDisposable
    {
        /// <summary>
        /// Attempts to install a feature or set of features using a PowerShell cmdlet, if the given feature is not already installed.
        /// </summary>
        /// <param name="featureName">The feature(s) to install.</param>
        /// <returns>True if the installation was successful; false otherwise.</returns>
        bool InstallFeature(string[] featureName);


        /// <summary>
        /// Tests for whether or not the given feature(s) are installed..
        /// </summary>
        /// <param name="featureName">One or more names of features to check for.</param>
        /// <returns>True if all features are installed; false otherwise.</returns>
        bool FeatureIsInstalled(string[] featureName);


        /// <summary>
        /// Gets a flag that is set to true if a reboot is pending after installing a particular server role or feature. Feature and role installations _can_ support this.
        /// </summary>
        bool RebootPending { get; }


        /// <summary>
        /// Gets or sets a method to handle progress change notifications.
        /// </summary>
        Action<double, double, string> ProgressChanged { get; set; }
    }
}
