namespace Obrotro.DeliveryServices.ResourcesCommon.Models.SessionResult
{
    /// <summary>
    /// No explicit values: Failure is 0, so a new SessionResult reports Failure until Status is
    /// set.
    /// </summary>
    public enum SessionResultStatus
    {
        Failure,
        Partial,
        Success
    }

    public class SessionResult
    {
        public SessionResultStatus Status { get; set; }
    }
}
