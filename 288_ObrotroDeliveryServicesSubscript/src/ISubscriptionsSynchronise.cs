namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.ServiceModel;

    using Subscriptions = Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

    /// <summary>
    /// Defines the WCF service contract for subscription synchronisation.
    /// </summary>
    [ServiceContract(Namespace = "http://Obrotro/SubscriptionsSynchroniser")]
    public interface ISubscriptionsSynchronise
    {
        /// <summary>
        /// Gets the Subscription Key that have been updated since the given time.
        /// </summary>
        /// <param name="updatedSince">Date time from when the subscriptions are to be fetched.</param>
        /// <param name="storeName">subscription store name.</param>
        /// <returns>Subscription keys.</returns>
        [OperationContract]
        Stream GetChangedSubscriptionKeys(DateTime updatedSince, string storeName);

        /// <summary>
        /// Gets all the Subscriptions.
        /// </summary>
        /// <param name="subscriptionKeys">List of subscription keys to be fetched.</param>
        /// <param name="storeName">subscription store name.</param>
        /// <returns>List of subscription info objects with subscription value(basic mode/ advanced mode) and user name</returns>
        [OperationContract]
        IList<Subscriptions::SubscriptionInfoWithUserName> GetSubscriptions(IList<string> subscriptionKeys, string storeName);

        /// <summary>
        /// Notify remote server that synchronisation was start at DT.
        /// </summary>
        [OperationContract]
        void NotifySynchronisationStart();
    }
}
