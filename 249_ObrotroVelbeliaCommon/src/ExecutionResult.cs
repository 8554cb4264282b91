namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// Result of running a workflow item.
    /// </summary>
    public enum ExecutionResult
    {
        Completed,
        Canceled,
        Error
    }
}
