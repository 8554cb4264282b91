/*
 * Declares the handler signature for events that carry synchronisation notification arguments.
 */
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication
{
    public delegate void NotificationEventHandler(object sender, SynchronisationNotificationEventArgs e);
}
