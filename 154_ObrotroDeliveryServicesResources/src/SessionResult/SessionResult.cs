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
        Success,

        // The names other versions of the callers use for the same members.
        Failed = Failure,
        CompleteFailure = Failure,
        PartialFailure = Partial,

        // Outcomes that only some callers name.
        RetryNeeded = 3,
        Timeout = 4
    }

    public class SessionResult
    {
        public SessionResultStatus Status { get; set; }
    }
}
