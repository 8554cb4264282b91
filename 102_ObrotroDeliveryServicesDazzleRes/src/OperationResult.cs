namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    /// <summary>
    /// Result of a change; the manager methods document Success and Missing as outcomes.
    /// </summary>
    public enum OperationResult
    {
        Success,
        Missing,
        AlreadyExists
    }
}
