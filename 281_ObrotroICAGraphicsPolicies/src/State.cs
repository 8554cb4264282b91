namespace Obrotro.ICA.GraphicsPolicies
{
    /// <summary>
    /// Zero is NotConfigured, so a default-initialized State means the setting is unset.
    /// </summary>
    public enum State
    {
        /// Policy setting state not configured
        NotConfigured = 0,
        /// Policy usage state is enabled
        Enabled = 1,
        /// Policy usage state is disabled
        Disabled = 2,
    }
}
