namespace Obrotro.Velbelia.Package.WindowsInstaller
{
    /// <summary>
    /// Identifies the state of an installed package.
    /// </summary>
    public enum MsiState
    {
        /// <summary>
        /// The package is absent.
        /// </summary>
        Absent = 0,

        /// <summary>
        /// The package is advertised.
        /// </summary>
        Advertised = 1,

        /// <summary>
        /// The package is configured to default.
        /// </summary>
        Default = 2,

        /// <summary>
        /// The package is invalid.
        /// </summary>
        Invalid = 3,

        /// <summary>
        /// The package is unkown.
        /// </summary>
        Unknown = 4
    }
}
