namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Names used when reading the install configuration.
    /// </summary>
    internal static class XmlConstants
    {
        public const string VelbeliaNamespace = PackageExtension.VelbeliaNamespace;
    }
}
