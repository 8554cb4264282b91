namespace Obrotro.DeliveryServices.Admin.Cluster.Model
{
    /// <summary>
    /// The outcome of a member's configuration synchronisation, as the console shows it.
    /// </summary>
    public enum SynchronizationStatus
    {
        Success,
        InProgress,
        Error
    }
}
