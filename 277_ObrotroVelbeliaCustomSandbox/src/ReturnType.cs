namespace Obrotro.Velbelia.CustomSandbox
{
    /// <summary>
    /// Here we define the various execution completetion return concepts.
    /// </summary>
    public enum ReturnType
    {
        /// <summary>
        /// Indicates a sandboxed application is to execute without
        /// generating a sandboxed exception if the process bearing the code
        /// to be executed exits without an exit code of zero. 
        ///
        /// An ASYNCHRONOUS SANDBOXED EXECUTE allows overlays of 
        /// host and guest execution.
        /// </summary>
        AsyncIgnore,
        /// <summary>
        /// Indicates a sandboxed application is to execute without
        /// generating a sandboxed exception if the process bearing the code
        /// to be executed exits without an exit code of zero.
        ///
        /// A SYNCHRONOUS SANDBOXED EXECUTE will prevent overlays of 
        /// host and guest execution.
        /// </summary>
        SyncIgnore,
        /// <summary>
        /// Indicates a sandboxed application is to execute generating a
        /// sandboxed exception if the process bearing the code
        /// to be executed exits without an exit code of zero. This 
        /// feature helps to guarantee the success of the guest execution
        /// if further execution of guest code depends on this guarantee.
        ///
        /// A SYNCHRONOUS SANDBOXED EXECUTE will prevent overlays of 
        /// host and guest execution.
        /// </summary>
        SyncCheck,
    }
}
