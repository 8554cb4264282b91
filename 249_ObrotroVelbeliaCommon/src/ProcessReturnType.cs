namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// Whether a started process is waited on and whether its return code is checked.
    /// </summary>
    public enum ProcessReturnType
    {
        /// <summary>
        /// Discards the return code and does not wait for the termination when invoked. (default)
        /// </summary>
        AsyncIgnore,

        /// <summary>
        /// Discards the return code and waits for termination when invoked.
        /// </summary>
        SyncIgnore,

        /// <summary>
        /// Verifies the return code is in the <see cref="ProcessStartInfo.SuccessReturnCodes"/> list and waits for termination when invoked.
        /// </summary>
        SyncCheck
    }
}
