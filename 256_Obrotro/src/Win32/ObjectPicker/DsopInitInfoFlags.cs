namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// Contains the flags used in the DSOP_INIT_INFO structure.
    /// </summary>
    internal enum DsopInitInfoFlags : uint
    {
        /// <summary>
        /// Allow the user to select multiple objects.
        /// </summary>
        Multiselect = 1 << 0,

        /// <summary>
        /// Do not call the DsGetDCName function to query for a computer.
        /// </summary>
        SkipTargetComputerDCCheck = 1 << 1,
    }
}
