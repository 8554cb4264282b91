using System;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsStore
{
    /// <summary>
    /// Database representation of subscription.
    /// </summary>
    [Serializable]
    public struct SubscriptionEntry
    {
        public string SubscriptionId;
        public uint Sequence;
        public string ResourceId;
        public string Status;
        public string Properties;
        public DateTime? DeletedDate;
        public DateTime? UpdatedDate;

        /// <summary>
        /// An entry counts as deleted only when DeletedDate has a value; the record itself still
        /// exists.
        /// </summary>
        public bool IsDeleted()
        {
            return this.DeletedDate.HasValue;
        }
    }

    /// <summary>
    /// Extensions methods for <see cref="SubscriptionEntry"/>
    /// </summary>
    public static class SubscriptionEntryExtensions
    {
        /// <summary>
        /// Keys are user + separator + resource, e.g. user "u1" and resource "r7" give "u1::::r7".
        /// </summary>
        private const string separator = "::::";

        /// <summary>
        /// Updates value of the subscription entry with new data
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="updateData">Update data</param>
        /// <returns></returns>
        public static SubscriptionEntry Update(this SubscriptionEntry entry, SubscriptionUpdateData updateData)
        {
            // The entry is a struct passed by value, so these changes reach only the returned
            // copy; callers must store the result.
            entry.Properties = GetUpdatedProperties(entry.Properties, updateData.Properties, updateData.Merge);
            //If Status is null then it is not updated. Right now it is not possible to reset value to null.
            if (updateData.Status != null)
            {
                entry.Status = updateData.Status;
            }

            // Increase the revision number 
            entry.Sequence++;
            // Sequence has just been raised by one; as a uint it wraps from 4294967295 to 0 under
            // default unchecked arithmetic. The timestamp is UTC.
            entry.UpdatedDate = DateTime.UtcNow;
            return entry;
        }

        /// <summary>
        /// Serialize DB representation of subscription into entity representation.
        /// </summary>
        /// <param name="dbSubscription">Subscription in database format</param>
        /// <returns>Subscription entity</returns>
        public static SubscriptionInfo FromDbSubscription(this SubscriptionEntry dbSubscription)
        {
            var subscriptionInfo = new SubscriptionInfo()
                {
                    ResourceId = dbSubscription.ResourceId,
                    SubscriptionId = dbSubscription.SubscriptionId,
                    Status = dbSubscription.Status,
                    Properties = FromDbProperties(dbSubscription.Properties)
                };
            return subscriptionInfo;
        }

        /// <summary>
        /// Key created for subscription entry is composition of user name and resource id.
        /// </summary>
        /// <param name="userName">User name</param>
        /// <param name="resourceId">Resource id</param>
        /// <returns>Key</returns>
        public static string GetKey(string userName, string resourceId)
        {
            return userName + separator + resourceId;
        }

        public static string GetUserNameFromKey(string key)
        {
            // A null or empty key, or one without the separator, yields null rather than throwing.
            if (String.IsNullOrEmpty(key))
            {
                return null;
            }

            // Splits at the first separator, so "a::::b::::c" yields the user "a".
            var separatorIndex = key.IndexOf(separator, StringComparison.OrdinalIgnoreCase);
            if (separatorIndex == -1)
            {
                return null;
            }
            
            var userName = key.Substring(0, separatorIndex);
            return userName;
        }

        /// <summary>
        /// Create a prefix used to search for all keys and all their subscriptions for the given user
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static string GetKeyPrefix(string userName)
        {
            // The trailing separator keeps the prefix for "u1" from matching keys of "u10".
            return userName + separator;
        }

        /// <summary>
        /// Creates DB representation of subscription with value <see cref="SubscriptionInfo"/>
        /// </summary>
        /// <param name="resourceId">Id of resource.</param>
        /// <param name="subscriptionId">Id of subscription.</param>
        /// <param name="status">Status of subscription.</param>
        /// <param name="properties">Properties of subscriptions.</param>
        /// <returns></returns>
        public static SubscriptionEntry CreateDbSubscription(
            string resourceId, string subscriptionId, string status, SubscriptionProperties properties)
        {
            // New entries start at sequence 0 with no DeletedDate, so the first Update gives 1.
            var subscriptionEntry = new SubscriptionEntry()
                {
                    Sequence = 0,
                    ResourceId = resourceId,
                    SubscriptionId = subscriptionId,
                    Status = status,
                    Properties = ToDbProperties(properties),
                    UpdatedDate = DateTime.UtcNow
                };
            return subscriptionEntry;
        }

        private static string GetUpdatedProperties(string dbProperties, SubscriptionProperties updateProperties, bool merge)
        {
            // Null update properties keep the stored string unchanged. A non-null but empty set
            // still replaces it when merge is false.
            if (updateProperties == null)
            {
                return dbProperties;
            }
            SubscriptionProperties finalProperties;
            if (merge)
            {
                // Deserialize the value of the of the subscription without recreating the DB object, that would update the last updated time.
                finalProperties = FromDbProperties(dbProperties);
                // Merge adds the new properties onto the stored ones. Without merge, the update
                // replaces the whole set.
                finalProperties.AddProperties(updateProperties.Properties);
            }
            else
            {
                finalProperties = updateProperties;
            }

            return ToDbProperties(finalProperties);
        }

        private static SubscriptionProperties FromDbProperties(string propertiesString)
        {
            return XmlParser<SubscriptionProperties>.Parse(propertiesString);
        }

        /// <summary>
        /// Serializes properties into a string
        /// </summary>
        /// <param name="properties"> </param>
        /// <returns>
        /// The properties that has been encoded.
        /// </returns>
        public static string ToDbProperties(this SubscriptionProperties properties)
        {
            
            // Properties are stored as XML text and read back by FromDbProperties, so both must
            // use the same SubscriptionProperties shape.
            return XmlFormatter<SubscriptionProperties>.Format(properties);
        }
    }
}
