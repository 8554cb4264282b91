namespace Obrotro.XenAppPolicy.VirtualIP
{
    /// <summary>
    /// Indicates the state of a policy setting.
    /// </summary>
    public enum State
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
        /// Indicates that the policy setting is disabled.
        /// </summary>
        Disabled
    }
}
