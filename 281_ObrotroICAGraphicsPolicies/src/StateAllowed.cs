namespace Obrotro.ICA.GraphicsPolicies
{
    /// <summary>
    /// Same numbering as State, with Allowed and Prohibited in place of Enabled and Disabled.
    /// </summary>
    public enum StateAllowed
    {
        /// Policy setting state not configured
        NotConfigured = 0,
        /// Policy usage state is allowed
        Allowed = 1,
        /// Policy usage state is prohibited
        Prohibited = 2,
    }
}
