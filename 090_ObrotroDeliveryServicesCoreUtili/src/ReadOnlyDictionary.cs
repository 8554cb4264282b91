using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// A read-only view of a dictionary; the parameterless form, and a null dictionary, wrap an empty one.
    /// </summary>
    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary()
            : base(new Dictionary<TKey, TValue>())
        {
        }

        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary ?? new Dictionary<TKey, TValue>())
        {
        }
    }
}
