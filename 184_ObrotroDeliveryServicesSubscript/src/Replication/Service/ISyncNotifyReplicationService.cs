/*
 * Defines a WCF contract, also named as its own callback contract, with one operation that pushes
 * a synchronisation state change notification.
 */
using System.ServiceModel;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication.Service
{
    [ServiceContract(CallbackContract = typeof (ISyncNotifyReplicationService),
        Namespace = "http://Obrotro/Obrotro-Subscriptions-Synchroniser-Notificaion/ReplicationService")]
    public interface ISyncNotifyReplicationService
    {
        /// <summary>
        /// Because the operation is one-way, the sender does not wait for any reply.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void NotifySynchronisationStateChange(SynchronisationNotificationEventArgs notification);
    }
}
