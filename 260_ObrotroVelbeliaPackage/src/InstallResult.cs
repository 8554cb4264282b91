namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Represents the result of an install operation.
    /// </summary>
    public enum InstallResult
    {
        /// <summary>
        /// The result is not specified.
        /// </summary>
        NotSpecified = 0,

        /// <summary>
        /// The install was skipped.
        /// </summary>
        Skipped,

        /// <summary>
        /// The install was successful.
        /// </summary>
        Success,

        /// <summary>
        /// The install was successful and a reboot is requested.
        /// </summary>
        SuccessRebootRequested,

        /// <summary>
        /// The install was successful and a reboot is required.
        /// </summary>
        SuccessRebootRequired,

        /// <summary>
        /// The install failed.
        /// </summary>
        Failed
    }
}
