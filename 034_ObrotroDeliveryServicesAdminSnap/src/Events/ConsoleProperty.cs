/*
 * Names console properties; ConsoleEnabled aliases IsEnabled, both value 0.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public enum ConsoleProperty
    {
        IsEnabled,
        Mode,
        ConsoleEnabled = IsEnabled
    }
}
