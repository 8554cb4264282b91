namespace Obrotro.ICA.IOPolicies
{
    /// <summary>
    /// Not configured, allow or disallow.
    /// </summary>
    public enum State
    {
        /// <summary>
        /// Indicates that the value has not been set from the default.
        /// </summary>
        NotConfigured = 0,

        /// <summary>
        /// Indication that the policy is explicitly allowing the specified value.
        /// </summary>
        Enabled = 1,

        /// <summary>
        /// Indication that the policy is explicitly disallowing the specified value.
        /// </summary>
        Disabled = 2
    };
}
