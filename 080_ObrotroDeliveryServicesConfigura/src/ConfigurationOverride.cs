using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// This class is meant to be a transient IDisposable object which enables the users can step off the config path
    ///     using the ConfigurationUtil.GetSection, and apply a configuration of their choice until ConfigurationOverride is disposed.
    ///     This is used in testing to get around locking configuration files at runtime.
    /// </summary>
    /// <example>
    /// using (var configOverride = new ConfigurationOverride(TestConfiguration)) {
    ///     ... do fun stuff
    /// } // Congifuration override is disposed
    /// </example>
    public class ConfigurationOverride : IDisposable
    {
        #region fields

        /// <summary>
        /// Whatever override was active before, possibly null, is kept here and put back on
        /// dispose, so overrides can be nested.
        /// </summary>
        private readonly System.Configuration.Configuration originalConfiguration;

        #endregion

        #region constructors

        /// <summary>
        /// Constructor to apply the provided configuration as the default which is provided from the utility class until the object is disposed off.
        /// </summary>
        /// <param name="overridingConfiguration">The configuration supplied as the default after the construction of this object.
        /// This can be originating from a file or something that is created on the fly.</param>
        public ConfigurationOverride(System.Configuration.Configuration overridingConfiguration)
        {
            // Saved before the swap; nested scopes must be disposed in reverse order, or an
            // earlier value comes back.
            this.originalConfiguration = ConfigurationUtil.OverrideConfiguration;
            ConfigurationUtil.OverrideConfiguration = overridingConfiguration;
        }
        #endregion

        #region IDisposable restores the previous configuration
        /// <summary>
        /// Implements the IDisposable member to clean up the state of this class.
        ///     The previous configuration or the default one will be restored.
        /// </summary>
        public void Dispose()
        {
            // The override is global and static, so all threads see it while this scope is active.
            ConfigurationUtil.OverrideConfiguration = this.originalConfiguration;
        }
        #endregion
    }
}
