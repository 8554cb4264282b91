namespace Obrotro.ICA.CdmPolicies
{
    /// <summary>
    /// Represents policy state.
    /// </summary>
    public enum State
    {
        /// <summary>
        /// Policy is not configured.
        /// </summary>
        NotConfigured = 0,

        /// <summary>
        /// Policy is enabled.
        /// </summary>
        Enabled,

        /// <summary>
        /// Policy is disabled.
        /// </summary>
        Disabled
    };

    /// <summary>
    /// Represents policy state.
    /// </summary>
    public enum StateAllowed
    {
        /// <summary>
        /// Policy is not configured.
        /// </summary>
        NotConfigured = 0,

        /// <summary>
        /// Policy is allowed.
        /// </summary>
        Allowed,

        /// <summary>
        /// Policy is prohibited.
        /// </summary>
        Prohibited
    };
}
