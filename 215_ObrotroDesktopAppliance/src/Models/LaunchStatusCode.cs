namespace Obrotro.DesktopAppliance.Models
{
    /// <summary>
    /// Where the launch of the user's desktop stands; the launch status page reports it.
    /// </summary>
    public enum LaunchStatusCode
    {
        None,
        Done,
        Delayed,
        Restarting,
        Error
    }
}
