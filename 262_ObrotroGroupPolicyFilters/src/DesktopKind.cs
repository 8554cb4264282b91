namespace Obrotro.GroupPolicy.Filters
{
    /// <summary>
    /// Indicates what kind of desktop group is selected.
    /// </summary>
    public enum DesktopKind
    {
        /// <summary>
        /// None is first, so it is the default of an unset DesktopKind.
        /// </summary>
        None,
        Private,
        Shared,
        PrivateApp,
        SharedApp
    }
}
