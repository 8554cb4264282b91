namespace Obrotro.DeliveryServices.Features.DesktopAppliance.Installer
{
    /// <summary>
    /// Constants used in this assembly.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The name of the event source that this appliance adds
        /// to the machine the first time it is installed.
        /// </summary>
        public const string DesktopApplianceEventSource = "Obrotro Desktop Appliance";
    }
}
