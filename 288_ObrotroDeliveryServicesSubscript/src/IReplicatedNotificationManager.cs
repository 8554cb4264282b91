namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract
{
    using System.ServiceModel;

    /// <summary>
    /// Interface to handle notification change in AC when the synchronisation starts.
    /// </summary>
    public interface IReplicatedNotificationManager
    {
        /// <summary>
        /// Trigger notification to AC once the synchronisation starts.
        /// </summary>
        /// <param name="notification"> Notification type. </param>
        [OperationContract(IsOneWay = true)]
        void NotifySynchronisationStateChange(SynchronisationNotificationEventArgs notification);
    }
}
