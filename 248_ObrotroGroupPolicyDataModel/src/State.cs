namespace Obrotro.GroupPolicy.DataModel
{
    /// <summary>
    /// The numeric values 0 to 2 are fixed; NotConfigured is the default value.
    /// </summary>
    public enum State
    {
        NotConfigured = 0,
        Enabled = 1,
        Disabled = 2
    }
}
