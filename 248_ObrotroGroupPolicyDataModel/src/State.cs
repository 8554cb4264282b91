namespace Obrotro.GroupPolicy.DataModel
{
    /// <summary>
    /// The numeric values 0 to 2 are fixed; NotConfigured is the default value.
    /// </summary>
    public enum State
    {
        NotConfigured = 0,
        Enabled = 1,
        Disabled = 2,
        /// <summary>
        /// The state of a setting whose type is not installed.
        /// </summary>
        Uninstalled = 3
    }
}
