namespace Obrotro.XenAppPolicy.VirtualIP
{
    /// <summary>
    /// Indicates the state of a policy setting or the state can be set to use the default settings. This enumeration is intended for use in multi-settings policies.
    /// </summary>
    public enum StateDefault
    {
        /// <summary>
        /// Indicates that the policy setting is not configured.
        /// </summary>
        NotConfigured = 0,

        /// <summary>
        /// Indicates that the policy setting is enabled.
        /// </summary>
        Enabled,

        /// <summary>
        /// Indicates that the policy setting uses the default settings.
        /// </summary>
        UseDefault,
    }
}
