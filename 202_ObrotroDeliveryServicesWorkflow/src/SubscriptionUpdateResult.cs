using Obrotro.DeliveryServices.DazzleResources.Workflow;

namespace Obrotro.DeliveryServices.Workflow
{
    /// <summary>
    /// NoChange and TransitionDisallowed are separate outcomes from UpdateFailed, so callers can
    /// tell a rejected or redundant update from an error.
    /// </summary>
    public enum SubscriptionUpdateResult
    {
        Updated,
        UpdateFailed,
        TransitionDisallowed,
        SubscriptionNotFound,
        SecurityDataMismatch,
        NoChange,

        // The names the NFuse workflow uses for the same outcomes.
        Success = Updated,
        Failed = UpdateFailed,
        Complete = NoChange
    }
}
