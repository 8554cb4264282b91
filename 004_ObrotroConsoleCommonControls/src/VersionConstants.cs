/// <summary>
/// The version that CommonControlsAssemblyInfo stamps on this assembly and its file.
/// </summary>
internal static class VersionConstants
{
    /// <summary>
    /// Assembly and file version.
    /// </summary>
    public const string Version = "1.0.0.0";
}
