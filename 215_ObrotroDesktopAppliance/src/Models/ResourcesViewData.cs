/*
 * A plain bag of values that the resources pages render; nothing in it is computed. LaunchStatus,
 * Restartable and Recoverable are held as strings, while Success and IcoLaunch are booleans and
 * PollIntervalSeconds is a whole number of seconds.
 */
namespace Obrotro.DesktopAppliance.Models
{
    /// <summary>
    /// What the resources pages show: the desktops, the launch status and any message.
    /// </summary>
    public class ResourcesViewData
    {
        public EnumerationData Desktops { get; set; }
        public string LaunchStatus { get; set; }
        public string LauncherUrl { get; set; }
        public string LaunchUrl { get; set; }
        public string LaunchErrorUrl { get; set; }
        public int PollIntervalSeconds { get; set; }
        public string Restartable { get; set; }
        public string IconId { get; set; }
        public string CsrfToken { get; set; }
        public bool Success { get; set; }
        public bool IcoLaunch { get; set; }
        public string MessageKey { get; set; }
        public string Message { get; set; }
        public string Recoverable { get; set; }
    }
}
