namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// Result of running a workflow item.
    /// </summary>
    public enum ExecutionResult
    {
        Completed,
        Canceled,
        Error,
        // Names that other versions of the workflow items use for the results above.
        Success = Completed,
        Succeeded = Completed,
        Abort = Canceled,
        Failure = Error,
        Failed = Error
    }
}
