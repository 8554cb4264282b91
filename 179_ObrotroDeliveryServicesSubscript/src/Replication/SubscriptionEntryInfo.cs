/*
 * Pairs a key with its sequence number; ordering compares keys only, ordinally, so sorting ignores
 * the sequence value.
 */
using System;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Replication
{
    [Serializable]
    public struct SubscriptionEntryInfo : IComparable<SubscriptionEntryInfo>
    {
        public String Key;
        public UInt32 Sequence;

        public int CompareTo(SubscriptionEntryInfo other)
        {
            return String.CompareOrdinal(this.Key, other.Key);
        }
    }
}
