namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// The name that the WING and resource code give the concurrent cache: a value, once created
    /// for a key, is what every later GetOrCreate of that key returns.
    /// </summary>
    public class SetOnceCache<TKey, TValue> : ConcurrentCache<TKey, TValue>
        where TValue : class
    {
    }
}
