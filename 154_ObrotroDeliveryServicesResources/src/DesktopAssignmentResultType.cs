namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    /// <summary>
    /// Success is 0, so an unassigned value of this type reads as Success.
    /// </summary>
    public enum DesktopAssignmentResultType
    {
        Success,
        Unavailable,
        Failed,

        // The names other versions of the callers use for the same members.
        NoReservation = Unavailable,
        Error = Failed,
    }
}
