namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// Specifies the FilterFlags that uses the <see cref="Dsop_UPLEVEL_FILTER_FLAGS"/> enumerated type.
    /// </summary>
    public enum DsopFilterMode
    {
        /// <summary>
        /// None values returned.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Native raise values.
        /// </summary>
        Native = 1 << 0,

        /// <summary>
        /// Mixed raise values.
        /// </summary>
        Mixed = 1 << 1, 

        /// <summary>
        /// Both the native and mixed raise values.
        /// </summary>
        Both = Native | Mixed,
    }
}
