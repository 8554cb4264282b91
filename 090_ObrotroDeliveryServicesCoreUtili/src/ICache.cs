using System;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// A keyed store of values that are created on first use.
    /// </summary>
    public interface ICache<TKey, TValue>
        where TValue : class
    {
        bool TryGetValue(TKey key, out TValue value);

        TValue this[TKey key] { get; set; }

        TValue GetOrCreate(TKey key, Func<TKey, TValue> creator);

        void Remove(TKey key);
    }
}
