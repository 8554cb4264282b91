namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Identifies the type of package.
    /// </summary>
    public enum PackageType
    {
        /// <summary>
        /// An MSI Installer package.
        /// </summary>
        Msi,

        /// <summary>
        /// An executable package.
        /// </summary>
        Exe,

        /// <summary>
        /// A testing package.
        /// </summary>
        Test,

        /// <summary>
        /// An unknown package type.
        /// </summary>
        Unknown
    }
}
