namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    /// <summary>
    /// Result of a change; the manager methods document Success and Missing as outcomes.
    /// </summary>
    public enum OperationResult
    {
        Success,
        Missing,
        AlreadyExists,
        Conflict,

        // The names the managers and controllers of other versions use for the same outcomes.
        OperationSuccessful = Success,
        Successful = Success,
        InstanceDoesNotExist = Missing,
        NotFound = Missing
    }
}
